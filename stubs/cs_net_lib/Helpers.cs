// Replaces the small parts of cs_net_lib: Constants, Connection, Extensions.Extensions, Input, UI and the namespace
// cs_net_lib.Object_tekla (imported by the plug-in, no type of it used).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Color = Tekla.Structures.Model.UI.Color;

namespace cs_net_lib
{
    public class Constants
    {
        public const double DEG_TO_RAD = Math.PI / 180.0;

        public enum ConnectionType
        {
            CREATE_NO_CONNECTION,
            CAST_UNIT
        }

        // The version text the dialog shows: the version of the plug-in assembly that asks.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetProtectedVersion()
        {
            return "Version " + System.Reflection.Assembly.GetCallingAssembly().GetName().Version;
        }
    }

    public class Connection
    {
        // CAST_UNIT: the secondary part joins the main part's cast unit. CREATE_NO_CONNECTION leaves the parts apart.
        public static bool ConnectPartToPart(Part mainPart, Part secondaryPart, Constants.ConnectionType type, ModelObject weld)
        {
            if (type != Constants.ConnectionType.CAST_UNIT) return true;
            Assembly castUnit = mainPart.GetAssembly();
            return castUnit.Add(secondaryPart) && castUnit.Modify();
        }
    }

    public static class Input
    {
        // Items separated by white space.
        public static void ParseStringList(string text, ref List<string> result)
        {
            result = (text ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        public static void ParseIntList(string text, ref List<int> result)
        {
            var items = new List<string>();
            ParseStringList(text, ref items);
            result = new List<int>();
            foreach (string item in items)
                if (int.TryParse(item, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)) result.Add(value);
        }
    }

    public static class UI
    {
        // No graphics host here: nothing is drawn.
        public static void DrawPoint(Point point, string text, Color color) { }
    }
}

namespace cs_net_lib.Extensions
{
    public static class Extensions
    {
        // The global coordinate system, given in the coordinates of the current work plane.
        public static CoordinateSystem GetGlobal(this Model model)
        {
            Matrix toLocal = model.GetWorkPlaneHandler().GetCurrentTransformationPlane().TransformationMatrixToLocal;
            Point origin = toLocal.Transform(new Point());
            return new CoordinateSystem(origin, new Vector(toLocal.Transform(new Point(1, 0, 0)) - origin), new Vector(toLocal.Transform(new Point(0, 1, 0)) - origin));
        }
    }
}

namespace cs_net_lib.Object_tekla
{
    public static class TeklaObjects { }
}
