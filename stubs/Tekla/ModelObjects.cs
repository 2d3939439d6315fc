// Stand-in for Tekla Structures' Open API: the model objects of Tekla.Structures.Model (parts, contours, control
// objects, fittings, cuts, assemblies). Values stay on the instance until Insert/Modify store a copy in global
// coordinates; Select and the enumerators read the stored copy back in the current work plane.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    public abstract class ModelObject
    {
        internal int FatherId;

        public Identifier Identifier { get; set; } = new Identifier();

        internal static Point Map(Matrix matrix, Point point) { return point == null ? null : matrix.Transform(point); }
        internal static Vector Map(Matrix matrix, Vector vector) { return vector == null ? null : new Vector(matrix.Transform(vector) - matrix.Transform(new Point())); }

        // Deep-copies the values of source into this instance, mapping its geometry by the matrix.
        internal virtual void CopyFrom(ModelObject source, Matrix matrix) { }
        internal virtual ModelObject FatherObject { get { return null; } }

        internal ModelObject Clone(Matrix matrix)
        {
            ModelObject copy = (ModelObject)MemberwiseClone();
            copy.Identifier = new Identifier(Identifier.ID);
            copy.CopyFrom(this, matrix);
            return copy;
        }

        internal ModelObject Stored { get { ModelObject stored; return Model.Objects.TryGetValue(Identifier.ID, out stored) ? stored : null; } }

        // The object as the model holds it (the instance's values in global coordinates while it is not inserted).
        internal ModelObject Global { get { return Stored ?? Clone(Model.ToGlobal); } }

        // Inserting an object that is already in the model inserts a copy with a new identifier.
        public virtual bool Insert()
        {
            if (FatherObject != null && FatherObject.Stored == null) return false;
            Identifier = new Identifier(++Model.LastId);
            return Store();
        }

        public virtual bool Modify() { return Stored != null && Store(); }

        private bool Store()
        {
            FatherId = FatherObject == null ? 0 : FatherObject.Identifier.ID;
            Model.Objects[Identifier.ID] = Clone(Model.ToGlobal);
            return true;
        }

        // Deleting a part also deletes its fittings and cuts.
        public virtual bool Delete()
        {
            if (!Model.Objects.Remove(Identifier.ID)) return false;
            foreach (ModelObject child in Model.Objects.Values.Where(o => o.FatherId == Identifier.ID).ToList()) Model.Objects.Remove(child.Identifier.ID);
            return true;
        }

        public bool Select()
        {
            if (Stored == null) return false;
            CopyFrom(Stored, Model.ToLocal);
            return true;
        }

        internal virtual CoordinateSystem GlobalCoordinateSystem() { return new CoordinateSystem(); }

        public CoordinateSystem GetCoordinateSystem()
        {
            CoordinateSystem global = Global.GlobalCoordinateSystem();
            return new CoordinateSystem(Map(Model.ToLocal, global.Origin), Map(Model.ToLocal, global.AxisX), Map(Model.ToLocal, global.AxisY));
        }

        public override bool Equals(object obj) { return obj is ModelObject other && other.Identifier.ID == Identifier.ID; }
        public override int GetHashCode() { return Identifier.ID; }
    }

    public abstract class Part : ModelObject
    {
        private Hashtable userProperties = new Hashtable();

        public string Name { get; set; } = string.Empty;
        public string Class { get; set; } = string.Empty;
        public string Finish { get; set; } = string.Empty;
        public Profile Profile { get; set; } = new Profile();
        public Material Material { get; set; } = new Material();
        public NumberingSeries PartNumber { get; set; } = new NumberingSeries();
        public NumberingSeries AssemblyNumber { get; set; } = new NumberingSeries();
        public Position Position { get; set; } = new Position();

        internal override void CopyFrom(ModelObject source, Matrix matrix)
        {
            Part part = (Part)source;
            Name = part.Name;
            Class = part.Class;
            Finish = part.Finish;
            Profile = new Profile { ProfileString = part.Profile.ProfileString };
            Material = new Material { MaterialString = part.Material.MaterialString };
            PartNumber = new NumberingSeries(part.PartNumber.Prefix, part.PartNumber.StartNumber);
            AssemblyNumber = new NumberingSeries(part.AssemblyNumber.Prefix, part.AssemblyNumber.StartNumber);
            Position = new Position { Depth = part.Position.Depth, Plane = part.Position.Plane, Rotation = part.Position.Rotation };
            userProperties = new Hashtable(part.userProperties);
        }

        // The solid as the model holds it (the instance's values while it is not inserted), with its fittings and cuts.
        internal abstract Body GlobalBody();

        public Solid GetSolid() { return GetSolid(Solid.SolidCreationTypeEnum.NORMAL); }
        public Solid GetSolid(Solid.SolidCreationTypeEnum solidCreationType) { return new Solid((Part)Global); }

        // Written to the model at once, as in Tekla.
        public bool SetUserProperty(string name, string value)
        {
            userProperties[name] = value;
            if (Stored is Part stored) stored.userProperties[name] = value;
            return true;
        }

        public bool GetAllUserProperties(ref Hashtable values) { values = new Hashtable(userProperties); return true; }

        // Report properties "WIDTH" and "HEIGHT" (also "PROFILE.WIDTH", ...): the profile's dimensions.
        public bool GetReportProperty(string name, ref double value)
        {
            double[] size = Profile.Size();
            if (name.EndsWith("WIDTH")) value = size[1];
            else if (name.EndsWith("HEIGHT")) value = size[0];
            else return false;
            return true;
        }

        public Assembly GetAssembly()
        {
            Assembly assembly = Model.Objects.Values.OfType<Assembly>().FirstOrDefault(a => a.Parts.Contains(Identifier.ID));
            return assembly != null ? (Assembly)assembly.Clone(Model.ToLocal) : new Assembly { Parts = { Identifier.ID } };
        }
    }

    public class Beam : Part
    {
        public Beam(Point startPoint, Point endPoint) { StartPoint = startPoint; EndPoint = endPoint; }

        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }

        internal override void CopyFrom(ModelObject source, Matrix matrix)
        {
            base.CopyFrom(source, matrix);
            StartPoint = Map(matrix, ((Beam)source).StartPoint);
            EndPoint = Map(matrix, ((Beam)source).EndPoint);
        }

        // Origin at the start point, X toward the end point, Y "up" (global Z, or global X for a vertical beam).
        internal override CoordinateSystem GlobalCoordinateSystem()
        {
            Vector[] axes = Body.BeamAxes(StartPoint, EndPoint);
            return new CoordinateSystem(StartPoint, axes[0], axes[1]);
        }

        internal override Body GlobalBody() { return Body.OfBeam(this); }
    }

    public class PolyBeam : Part
    {
        public Contour Contour { get; set; } = new Contour();

        internal override void CopyFrom(ModelObject source, Matrix matrix)
        {
            base.CopyFrom(source, matrix);
            Contour = ((PolyBeam)source).Contour.Copy(matrix);
        }

        internal override Body GlobalBody() { return Body.OfPolyBeam(this); }
    }

    public class ContourPlate : Part
    {
        public Contour Contour { get; set; } = new Contour();

        public bool AddContourPoint(ContourPoint contourPoint) { Contour.AddContourPoint(contourPoint); return true; }

        internal override void CopyFrom(ModelObject source, Matrix matrix)
        {
            base.CopyFrom(source, matrix);
            Contour = ((ContourPlate)source).Contour.Copy(matrix);
        }

        // Origin at the first contour point, X along the first edge, Z the plate normal.
        internal override CoordinateSystem GlobalCoordinateSystem()
        {
            Body body = Body.OfPlate(this);
            Point origin = (Point)Contour.ContourPoints[0];
            Vector axisX = new Vector((Point)Contour.ContourPoints[1] - origin).GetNormal();
            return new CoordinateSystem(origin, axisX, body.N.Cross(axisX));
        }

        internal override Body GlobalBody() { return Body.OfPlate(this); }
    }

    public class Contour
    {
        public ArrayList ContourPoints { get; set; } = new ArrayList();

        public void AddContourPoint(ContourPoint contourPoint) { ContourPoints.Add(contourPoint); }

        internal Contour Copy(Matrix matrix)
        {
            Contour copy = new Contour();
            foreach (Point point in ContourPoints)
            {
                Chamfer chamfer = (point as ContourPoint)?.Chamfer;
                copy.ContourPoints.Add(new ContourPoint(ModelObject.Map(matrix, point), chamfer == null ? null : new Chamfer { DZ1 = chamfer.DZ1 }));
            }
            return copy;
        }
    }

    public class ContourPoint : Point
    {
        public ContourPoint(Point point, Chamfer chamfer) : base(point) { Chamfer = chamfer ?? new Chamfer(); }

        public Chamfer Chamfer { get; set; }
    }

    // Only the Z offset is kept; the stand-in's solids do not chamfer.
    public class Chamfer
    {
        public double DZ1 { get; set; }
    }

    public class Polygon
    {
        public ArrayList Points { get; set; } = new ArrayList();
    }

    public class ControlLine : ModelObject
    {
        public LineSegment Line { get; set; } = new LineSegment();

        internal override void CopyFrom(ModelObject source, Matrix matrix)
        {
            LineSegment line = ((ControlLine)source).Line;
            Line = new LineSegment(Map(matrix, line.Point1), Map(matrix, line.Point2));
        }
    }

    public class ControlPoint : ModelObject
    {
        public ControlPoint(Point point) { Point = point; }

        public Point Point { get; set; }

        internal override void CopyFrom(ModelObject source, Matrix matrix) { Point = Map(matrix, ((ControlPoint)source).Point); }
    }

    public class Position
    {
        public enum DepthEnum { MIDDLE, FRONT, BEHIND }
        public enum PlaneEnum { MIDDLE, LEFT, RIGHT }
        public enum RotationEnum { FRONT, TOP, BACK, BELOW }

        public DepthEnum Depth { get; set; }
        public PlaneEnum Plane { get; set; }
        public RotationEnum Rotation { get; set; }
    }

    // "A*B" = height*width, one number = square; a leading name ("PL", "H") is skipped.
    public class Profile
    {
        public string ProfileString { get; set; } = string.Empty;

        internal double[] Size()
        {
            double[] numbers = new string(ProfileString.SkipWhile(c => !char.IsDigit(c) && c != '.').ToArray()).Split('*', 'X', 'x')
                .Select(s => { double d; return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0; }).ToArray();
            return new[] { numbers[0], numbers.Length > 1 ? numbers[1] : numbers[0] };
        }
    }

    public class Material
    {
        public string MaterialString { get; set; } = string.Empty;
    }

    public class NumberingSeries
    {
        public NumberingSeries() { }
        public NumberingSeries(string prefix, int startNumber) { Prefix = prefix; StartNumber = startNumber; }

        public string Prefix { get; set; } = string.Empty;
        public int StartNumber { get; set; } = 1;
    }

    // The plane of a fitting or cut: normal = AxisX x AxisY.
    public class Plane
    {
        public Point Origin { get; set; } = new Point();
        public Vector AxisX { get; set; } = new Vector(1, 0, 0);
        public Vector AxisY { get; set; } = new Vector(0, 1, 0);

        internal Plane Copy(Matrix matrix)
        {
            return new Plane { Origin = ModelObject.Map(matrix, Origin), AxisX = ModelObject.Map(matrix, AxisX), AxisY = ModelObject.Map(matrix, AxisY) };
        }
    }

    // Fits the father's end nearer to the plane onto the plane (cutting or extending a beam).
    public class Fitting : ModelObject
    {
        public Plane Plane { get; set; } = new Plane();
        public ModelObject Father { get; set; }

        internal override ModelObject FatherObject { get { return Father; } }
        internal override void CopyFrom(ModelObject source, Matrix matrix) { Plane = ((Fitting)source).Plane.Copy(matrix); }
    }

    // Removes the father's material on the side the plane's normal (AxisX x AxisY) points to.
    public class CutPlane : ModelObject
    {
        public Plane Plane { get; set; } = new Plane();
        public ModelObject Father { get; set; }

        internal override ModelObject FatherObject { get { return Father; } }
        internal override void CopyFrom(ModelObject source, Matrix matrix) { Plane = ((CutPlane)source).Plane.Copy(matrix); }
    }

    // Subtracts the operative part's solid (as it is at Insert) from the father; the cut stays when the operative part is deleted.
    public class BooleanPart : ModelObject
    {
        public const string BooleanOperativeClassName = "BlOpCl";

        public enum BooleanTypeEnum { BOOLEAN_CUT }

        internal Body Cutter;

        public ModelObject Father { get; set; }
        public BooleanTypeEnum Type { get; set; }
        public Part OperativePart { get; private set; }

        public bool SetOperativePart(Part part) { OperativePart = part; return true; }

        internal override ModelObject FatherObject { get { return Father; } }

        public override bool Insert()
        {
            if (OperativePart == null) return false;
            Cutter = ((Part)OperativePart.Global).GlobalBody();
            return base.Insert();
        }
    }

    // A cast unit: its parts, the main part first.
    public class Assembly : ModelObject
    {
        internal List<int> Parts = new List<int>();

        public bool Add(ModelObject modelObject)
        {
            if (!Parts.Contains(modelObject.Identifier.ID)) Parts.Add(modelObject.Identifier.ID);
            return true;
        }

        public ModelObject GetMainPart() { return Model.Get(Parts[0]); }

        // Parts added here leave their former assemblies; an added main part brings its whole assembly.
        public override bool Modify()
        {
            foreach (Assembly other in Model.Objects.Values.OfType<Assembly>().Where(a => a.Identifier.ID != Identifier.ID).ToList())
            {
                if (Parts.Contains(other.Parts[0])) Parts.AddRange(other.Parts.Except(Parts).ToList());
                other.Parts.RemoveAll(Parts.Contains);
                if (other.Parts.Count == 0) Model.Objects.Remove(other.Identifier.ID);
            }
            return Stored == null ? Insert() : base.Modify();
        }

        internal override void CopyFrom(ModelObject source, Matrix matrix) { Parts = new List<int>(((Assembly)source).Parts); }
    }
}
