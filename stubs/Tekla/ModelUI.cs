// Stand-in for Tekla Structures' Open API namespace Tekla.Structures.Model.UI (picking, temporary graphics).
// Picking reads the picked object ids from standard input (see Picker).
using System;
using System.Linq;

namespace Tekla.Structures.Model.UI
{
    // Prints the prompt on its own line and reads one line of object ids (separated by spaces or commas);
    // an empty line or the end of input picks nothing; unknown ids are ignored.
    public class Picker
    {
        public enum PickObjectsEnum { PICK_N_OBJECTS }
        public enum PickObjectEnum { PICK_ONE_OBJECT }

        public ModelObjectEnumerator PickObjects(PickObjectsEnum Enum, string Prompt)
        {
            Console.WriteLine(Prompt);
            string line = Console.ReadLine() ?? string.Empty;
            return new ModelObjectEnumerator(line.Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.TryParse(s, out int id) ? id : 0).Where(Model.Objects.ContainsKey));
        }

        public ModelObject PickObject(PickObjectEnum Enum, string Prompt)
        {
            ModelObjectEnumerator picked = PickObjects(PickObjectsEnum.PICK_N_OBJECTS, Prompt);
            return picked.MoveNext() ? picked.Current : null;
        }
    }

    public class Color
    {
        public Color(double Red, double Green, double Blue) { }
    }

    // Temporary graphics are not shown here.
    public class GraphicsDrawer
    {
        public bool DrawLineSegment(Geometry3d.LineSegment LineSegment, Color Color) { return true; }
    }
}
