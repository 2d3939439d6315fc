// Stand-in for Tekla Structures' Open API namespace Tekla.Structures.Geometry3d (points, vectors, lines, planes,
// coordinate systems, distances, projections, intersections, matrices), written from the calls in src/.
using System;

namespace Tekla.Structures.Geometry3d
{
    /// <summary>
    /// Points compare equal within 0.0001 on each axis, and vectors add length, dot, cross and
    /// normalising. Distances, projections and intersections are worked out from dot and cross
    /// products. FromCoordinateSystem maps local points to global ones and ToCoordinateSystem does
    /// the reverse, both built from the system's axes made orthonormal.
    /// </summary>
    public class Point
    {
        internal const double Epsilon = 0.0001;

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Point() { }
        public Point(double x, double y, double z = 0.0) { X = x; Y = y; Z = z; }
        public Point(Point point) : this(point.X, point.Y, point.Z) { }

        public static bool AreEqual(Point point1, Point point2)
        {
            return Math.Abs(point1.X - point2.X) < Epsilon && Math.Abs(point1.Y - point2.Y) < Epsilon && Math.Abs(point1.Z - point2.Z) < Epsilon;
        }

        public override bool Equals(object obj) { return obj is Point point && AreEqual(this, point); }
        public override int GetHashCode() { return 0; }

        public static Point operator +(Point p1, Point p2) { return new Point(p1.X + p2.X, p1.Y + p2.Y, p1.Z + p2.Z); }
        public static Point operator -(Point p1, Point p2) { return new Point(p1.X - p2.X, p1.Y - p2.Y, p1.Z - p2.Z); }

        public static bool operator ==(Point p1, Point p2)
        {
            if (ReferenceEquals(p1, p2)) return true;
            if (p1 is null || p2 is null) return false;
            return AreEqual(p1, p2);
        }

        public static bool operator !=(Point p1, Point p2) { return !(p1 == p2); }
    }

    public class Vector : Point
    {
        public Vector() { }
        public Vector(double x, double y, double z) : base(x, y, z) { }
        public Vector(Point point) : base(point) { }

        public double GetLength() { return Math.Sqrt(X * X + Y * Y + Z * Z); }

        public double Normalize() { return Normalize(1.0); }

        public double Normalize(double length)
        {
            double current = GetLength();
            if (current == 0.0) return 0.0;
            double factor = length / current;
            X *= factor; Y *= factor; Z *= factor;
            return length;
        }

        public double Dot(Vector vector) { return X * vector.X + Y * vector.Y + Z * vector.Z; }

        public Vector Cross(Vector vector)
        {
            return new Vector(Y * vector.Z - Z * vector.Y, Z * vector.X - X * vector.Z, X * vector.Y - Y * vector.X);
        }

        public Vector GetNormal()
        {
            Vector normal = new Vector(this);
            normal.Normalize();
            return normal;
        }

        public double GetAngleBetween(Vector vector) { return Math.Atan2(Cross(vector).GetLength(), Dot(vector)); }

        public static Vector operator *(double factor, Vector vector) { return new Vector(factor * vector.X, factor * vector.Y, factor * vector.Z); }
        public static Vector operator *(Vector vector, double factor) { return factor * vector; }
    }

    public class LineSegment
    {
        public Point Point1 { get; set; }
        public Point Point2 { get; set; }

        public LineSegment() : this(new Point(), new Point()) { }
        public LineSegment(Point point1, Point point2) { Point1 = new Point(point1); Point2 = new Point(point2); }

        public Vector GetDirectionVector() { return new Vector(Point2 - Point1); }
    }

    public class Line
    {
        public Point Origin { get; set; }
        public Vector Direction { get; set; }

        public Line(Point point1, Point point2) { Origin = new Point(point1); Direction = new Vector(point2 - point1); }
        public Line(Point origin, Vector direction) { Origin = new Point(origin); Direction = new Vector(direction); }
    }

    public class CoordinateSystem
    {
        public Point Origin { get; set; }
        public Vector AxisX { get; set; }
        public Vector AxisY { get; set; }

        public CoordinateSystem() : this(new Point(), new Vector(1, 0, 0), new Vector(0, 1, 0)) { }
        public CoordinateSystem(Point origin, Vector axisX, Vector axisY) { Origin = new Point(origin); AxisX = new Vector(axisX); AxisY = new Vector(axisY); }
    }

    public class GeometricPlane
    {
        public Point Origin { get; set; }
        public Vector Normal { get; set; }

        public GeometricPlane() : this(new Point(), new Vector(0, 0, 1)) { }
        public GeometricPlane(Point origin, Vector normal) { Origin = new Point(origin); Normal = normal.GetNormal(); }
        public GeometricPlane(Point origin, Vector axisX, Vector axisY) : this(origin, axisX.Cross(axisY)) { }
        public GeometricPlane(CoordinateSystem coordinateSystem) : this(coordinateSystem.Origin, coordinateSystem.AxisX, coordinateSystem.AxisY) { }

        public Vector GetNormal() { return Normal.GetNormal(); }
    }

    public static class Distance
    {
        public static double PointToPoint(Point point1, Point point2) { return new Vector(point2 - point1).GetLength(); }

        public static double PointToLine(Point point, Line line) { return PointToPoint(point, Projection.PointToLine(point, line)); }

        public static double PointToLineSegment(Point point, LineSegment lineSegment)
        {
            Vector direction = lineSegment.GetDirectionVector();
            double lengthSquared = direction.Dot(direction);
            double t = lengthSquared == 0.0 ? 0.0 : Math.Max(0.0, Math.Min(1.0, direction.Dot(new Vector(point - lineSegment.Point1)) / lengthSquared));
            return PointToPoint(point, lineSegment.Point1 + t * direction);
        }

        public static double PointToPlane(Point point, GeometricPlane plane)
        {
            return Math.Abs(plane.GetNormal().Dot(new Vector(point - plane.Origin)));
        }
    }

    public static class Projection
    {
        public static Point PointToLine(Point point, Line line)
        {
            double lengthSquared = line.Direction.Dot(line.Direction);
            if (lengthSquared == 0.0) return new Point(line.Origin);
            return line.Origin + line.Direction.Dot(new Vector(point - line.Origin)) / lengthSquared * line.Direction;
        }

        public static Point PointToPlane(Point point, GeometricPlane plane)
        {
            Vector normal = plane.GetNormal();
            return point - normal.Dot(new Vector(point - plane.Origin)) * normal;
        }
    }

    public static class Intersection
    {
        private const double ParallelTolerance = 1e-10;

        // Line parameter t of Origin + t * direction where it meets the plane, or NaN when parallel.
        private static double PlaneParameter(Point origin, Vector direction, GeometricPlane plane)
        {
            Vector normal = plane.GetNormal();
            double denominator = normal.Dot(direction);
            if (Math.Abs(denominator) <= ParallelTolerance * direction.GetLength()) return double.NaN;
            return normal.Dot(new Vector(plane.Origin - origin)) / denominator;
        }

        public static Point LineToPlane(Line line, GeometricPlane plane)
        {
            double t = PlaneParameter(line.Origin, line.Direction, plane);
            return double.IsNaN(t) ? null : line.Origin + t * line.Direction;
        }

        public static Point LineSegmentToPlane(LineSegment lineSegment, GeometricPlane plane)
        {
            Vector direction = lineSegment.GetDirectionVector();
            double t = PlaneParameter(lineSegment.Point1, direction, plane);
            double tolerance = Point.Epsilon / direction.GetLength();
            if (double.IsNaN(t) || t < -tolerance || t > 1.0 + tolerance) return null;
            return lineSegment.Point1 + t * direction;
        }

        public static Line PlaneToPlane(GeometricPlane plane1, GeometricPlane plane2)
        {
            Vector n1 = plane1.GetNormal(), n2 = plane2.GetNormal();
            Vector direction = n1.Cross(n2);
            double crossSquared = direction.Dot(direction);
            if (crossSquared <= ParallelTolerance * ParallelTolerance) return null;
            double d1 = n1.Dot(new Vector(plane1.Origin)), d2 = n2.Dot(new Vector(plane2.Origin)), n12 = n1.Dot(n2);
            Point origin = new Point() + (d1 - d2 * n12) / crossSquared * n1 + (d2 - d1 * n12) / crossSquared * n2;
            direction.Normalize();
            return new Line(origin, direction);
        }
    }

    public class Matrix
    {
        // Row-vector convention: rows 0-2 multiply X, Y, Z; row 3 is the translation.
        private readonly double[,] values = new double[4, 3];

        internal Matrix(Vector row0, Vector row1, Vector row2, Point row3)
        {
            Point[] rows = { row0, row1, row2, row3 };
            for (int row = 0; row < 4; row++)
            {
                values[row, 0] = rows[row].X;
                values[row, 1] = rows[row].Y;
                values[row, 2] = rows[row].Z;
            }
        }

        public Point Transform(Point point)
        {
            double[] result = new double[3];
            for (int column = 0; column < 3; column++)
                result[column] = point.X * values[0, column] + point.Y * values[1, column] + point.Z * values[2, column] + values[3, column];
            return new Point(result[0], result[1], result[2]);
        }
    }

    public static class MatrixFactory
    {
        // Orthonormal right-handed axes of a coordinate system: X along AxisX, Z = AxisX x AxisY, Y = Z x X.
        private static Vector[] Axes(CoordinateSystem coordinateSystem)
        {
            Vector axisX = coordinateSystem.AxisX.GetNormal();
            Vector axisZ = axisX.Cross(coordinateSystem.AxisY).GetNormal();
            return new[] { axisX, axisZ.Cross(axisX), axisZ };
        }

        public static Matrix FromCoordinateSystem(CoordinateSystem coordinateSystem)
        {
            Vector[] axes = Axes(coordinateSystem);
            return new Matrix(axes[0], axes[1], axes[2], coordinateSystem.Origin);
        }

        public static Matrix ToCoordinateSystem(CoordinateSystem coordinateSystem)
        {
            Vector[] axes = Axes(coordinateSystem);
            Vector origin = new Vector(coordinateSystem.Origin);
            return new Matrix(new Vector(axes[0].X, axes[1].X, axes[2].X), new Vector(axes[0].Y, axes[1].Y, axes[2].Y),
                new Vector(axes[0].Z, axes[1].Z, axes[2].Z), new Point(-origin.Dot(axes[0]), -origin.Dot(axes[1]), -origin.Dot(axes[2])));
        }
    }
}
