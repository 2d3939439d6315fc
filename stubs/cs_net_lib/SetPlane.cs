// Replaces cs_net_lib.SetPlane: a local work-plane scope. Begin switches the model's work plane to the given
// coordinate system (given in the current plane) and converts every registered point into it, in place; End converts
// them back and restores the plane that was current before. Registered model objects are re-read (Select) after
// each switch. Lists stay registered as lists, so points put into them later follow the plane they were made in.
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace cs_net_lib
{
    public class SetPlane
    {
        private readonly Model model;
        private readonly List<object> registered = new List<object>();
        private TransformationPlane previous;
        private TransformationPlane local;

        public SetPlane(Model model)
        {
            this.model = model;
        }

        public void Add(IList list) { registered.Add(list); }

        public void Add(params Point[] points) { registered.Add(points); }

        public void Add(params ModelObject[] objects) { registered.Add(objects); }

        public void Begin(CoordinateSystem coordinateSystem)
        {
            Begin(coordinateSystem.Origin, coordinateSystem.AxisX, coordinateSystem.AxisY);
        }

        public void Begin(Point origin, Vector axisX, Vector axisY)
        {
            previous = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
            Matrix toGlobal = previous.TransformationMatrixToGlobal;
            Point globalOrigin = toGlobal.Transform(origin);
            local = new TransformationPlane(globalOrigin, new Vector(toGlobal.Transform(origin + axisX) - globalOrigin),
                new Vector(toGlobal.Transform(origin + axisY) - globalOrigin));
            Switch(previous, local);
        }

        public void End()
        {
            if (local == null) return;
            Switch(local, previous);
            local = null;
        }

        private void Switch(TransformationPlane from, TransformationPlane to)
        {
            var seen = new HashSet<object>(Identity.Instance);
            var objects = new List<ModelObject>();
            Matrix toGlobal = from.TransformationMatrixToGlobal, toLocal = to.TransformationMatrixToLocal;
            Convert(registered, seen, objects, toGlobal, toLocal);
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(to);
            foreach (ModelObject modelObject in objects) modelObject.Select();
        }

        private static void Convert(IList list, HashSet<object> seen, List<ModelObject> objects, Matrix toGlobal, Matrix toLocal)
        {
            foreach (object item in list)
            {
                if (!seen.Add(item)) continue;
                if (item is Point point)
                {
                    Point converted = toLocal.Transform(toGlobal.Transform(point));
                    point.X = converted.X;
                    point.Y = converted.Y;
                    point.Z = converted.Z;
                }
                else if (item is ModelObject modelObject) objects.Add(modelObject);
                else if (item is IList inner) Convert(inner, seen, objects, toGlobal, toLocal);
            }
        }

        private class Identity : IEqualityComparer<object>
        {
            public static readonly Identity Instance = new Identity();

            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }

            public int GetHashCode(object obj) { return RuntimeHelpers.GetHashCode(obj); }
        }
    }
}
