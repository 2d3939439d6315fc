// Stand-in for Tekla Structures' Open API: the model (Tekla.Structures.Model.Model), its work planes, selectors and
// enumerators. Every Model instance is a handle on one shared in-memory store; objects are kept in global coordinates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tekla.Structures.Filtering;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    public class Model
    {
        internal static readonly SortedDictionary<int, ModelObject> Objects = new SortedDictionary<int, ModelObject>();
        internal static int LastId;
        internal static TransformationPlane WorkPlane = new TransformationPlane();
        private static readonly ModelInfo Info = new ModelInfo();

        internal static Matrix ToGlobal { get { return WorkPlane.TransformationMatrixToGlobal; } }
        internal static Matrix ToLocal { get { return WorkPlane.TransformationMatrixToLocal; } }

        // The stored object as a new instance in the current work plane (null when the id is unknown).
        internal static ModelObject Get(int id)
        {
            ModelObject stored;
            return Objects.TryGetValue(id, out stored) ? stored.Clone(ToLocal) : null;
        }

        public ModelInfo GetInfo() { return Info; }
        public WorkPlaneHandler GetWorkPlaneHandler() { return new WorkPlaneHandler(); }
        public ModelObjectSelector GetModelObjectSelector() { return new ModelObjectSelector(); }
        public ModelObject SelectModelObject(Identifier identifier) { return Get(identifier.ID); }
    }

    public class ModelInfo
    {
        public string ModelPath { get; set; } = Directory.GetCurrentDirectory();
    }

    public class WorkPlaneHandler
    {
        public TransformationPlane GetCurrentTransformationPlane() { return Model.WorkPlane; }
        public bool SetCurrentTransformationPlane(TransformationPlane plane) { Model.WorkPlane = plane; return true; }
    }

    // A work plane; the coordinate system given to the constructors is in global coordinates.
    public class TransformationPlane
    {
        public TransformationPlane() : this(new CoordinateSystem()) { }
        public TransformationPlane(Point origin, Vector axisX, Vector axisY) : this(new CoordinateSystem(origin, axisX, axisY)) { }
        public TransformationPlane(CoordinateSystem coordinateSystem)
        {
            TransformationMatrixToGlobal = MatrixFactory.FromCoordinateSystem(coordinateSystem);
            TransformationMatrixToLocal = MatrixFactory.ToCoordinateSystem(coordinateSystem);
        }

        public Matrix TransformationMatrixToGlobal { get; }
        public Matrix TransformationMatrixToLocal { get; }
    }

    public class ModelObjectSelector
    {
        public ModelObjectEnumerator GetAllObjects() { return new ModelObjectEnumerator(Model.Objects.Keys); }

        // Parts whose solid and control objects whose points touch the box (current work plane).
        public ModelObjectEnumerator GetObjectsByBoundingBox(Point MinPoint, Point MaxPoint)
        {
            return Select(o =>
            {
                List<Point> points = o is Part part ? part.GetSolid().Vertices() : o is ControlLine line ? new List<Point> { line.Line.Point1, line.Line.Point2 }
                    : o is ControlPoint point ? new List<Point> { point.Point } : null;
                if (points == null || points.Count == 0) return false;
                Func<Func<Point, double>, bool> overlaps = c => points.Min(c) <= c(MaxPoint) + Point.Epsilon && points.Max(c) >= c(MinPoint) - Point.Epsilon;
                return overlaps(p => p.X) && overlaps(p => p.Y) && overlaps(p => p.Z);
            });
        }

        public ModelObjectEnumerator GetObjectsByFilter(FilterExpression FilterExpression)
        {
            return Select(o => o is Part part && (bool)FilterExpression.Evaluate(part));
        }

        // A named filter is the text file <ModelPath>/attributes/<name>.PObjGrp: lines "Name=..." or "Class=...";
        // a part passes when any line matches it.
        public ModelObjectEnumerator GetObjectsByFilterName(string FilterName)
        {
            string file = Path.Combine(Path.Combine(new Model().GetInfo().ModelPath, "attributes"), FilterName + ".PObjGrp");
            string[] lines = File.Exists(file) ? File.ReadAllLines(file) : new string[0];
            return Select(o => o is Part part && lines.Any(line =>
                line.StartsWith("Name=") && part.Name == line.Substring(5).Trim() || line.StartsWith("Class=") && part.Class == line.Substring(6).Trim()));
        }

        private static ModelObjectEnumerator Select(Func<ModelObject, bool> test)
        {
            return new ModelObjectEnumerator(Model.Objects.Keys.Where(id => test(Model.Get(id))));
        }
    }

    // Single pass, as in Tekla: GetEnumerator returns the enumerator itself; Current re-reads the object in the current plane.
    public class ModelObjectEnumerator : IEnumerator, IEnumerable
    {
        private readonly List<int> ids;
        private int index = -1;

        internal ModelObjectEnumerator(IEnumerable<int> ids) { this.ids = ids.ToList(); }

        public ModelObject Current { get { return Model.Get(ids[index]); } }
        object IEnumerator.Current { get { return Current; } }
        public bool MoveNext() { return ++index < ids.Count; }
        public void Reset() { index = -1; }
        public IEnumerator GetEnumerator() { return this; }
    }
}
