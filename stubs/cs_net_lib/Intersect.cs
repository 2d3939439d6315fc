// Replaces cs_net_lib.Intersect: sections of a part's solid by a plane or a line, worked out from the solid's face
// loops in the current work plane, and the XY intersection of two line segments.
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TSS = Tekla.Structures.Solid;

namespace cs_net_lib
{
    public class Intersect
    {
        private const double Tolerance = 1e-6;
        private const double SamePoint = 1e-4;

        public class PlaneSolidIntersect
        {
            public PlaneSolidIntersect(Model model) { }

            public List<List<Point>> PlaneIntersectList(Part part, Point point1, Point point2, Point point3, Solid.SolidCreationTypeEnum type)
            {
                return PlaneIntersectList(GetPartFacesPoints(part, type), point1, point2, point3);
            }

            // The closed section polygons of the solid bounded by the face loops, cut by the plane through the three
            // points, largest first. Each face gives the pieces of its cut line inside it (even-odd over its loops).
            public List<List<Point>> PlaneIntersectList(List<List<Point>> faces, Point point1, Point point2, Point point3)
            {
                Vector normal = new Vector(point2 - point1).Cross(new Vector(point3 - point1)).GetNormal();
                // A plane touching the solid's face gives that face whichever way the plane points.
                if (faces.All(f => f == null || f.All(p => normal.Dot(new Vector(p - point1)) >= -Tolerance))) normal = -1 * normal;
                var segments = new List<Point[]>();
                foreach (List<List<Point>> face in Faces(faces))
                {
                    Vector along = normal.Cross(Newell(face[0]).GetNormal());
                    if (along.GetLength() < Tolerance) continue;
                    var hits = new List<Point>();
                    foreach (List<Point> loop in face)
                        for (int i = 0; i < loop.Count; i++)
                        {
                            Point a = loop[i], b = loop[(i + 1) % loop.Count];
                            double da = normal.Dot(new Vector(a - point1)), db = normal.Dot(new Vector(b - point1));
                            if (da >= -Tolerance != db >= -Tolerance) hits.Add(a + da / (da - db) * new Vector(b - a));
                        }
                    hits = hits.OrderBy(p => along.Dot(new Vector(p))).ToList();
                    for (int i = 0; i + 1 < hits.Count; i += 2)
                        if (Distance.PointToPoint(hits[i], hits[i + 1]) > SamePoint) segments.Add(new[] { hits[i], hits[i + 1] });
                }
                return Chain(segments).OrderByDescending(p => Newell(p).GetLength()).ToList();
            }
        }

        public class LineSolidIntersect
        {
            public LineSolidIntersect(Model model) { }

            // Points where the line meets the faces of the part's solid, in the line's direction.
            public List<Point> LineIntersect(Part part, Line line, Solid.SolidCreationTypeEnum type)
            {
                var result = new List<Point>();
                Vector direction = line.Direction.GetNormal();
                foreach (List<List<Point>> face in Faces(GetPartFacesPoints(part, type)))
                {
                    Vector normal = Newell(face[0]).GetNormal();
                    double denominator = normal.Dot(direction);
                    if (Math.Abs(denominator) < Tolerance) continue;
                    Point hit = line.Origin + normal.Dot(new Vector(face[0][0] - line.Origin)) / denominator * direction;
                    if (InFace(face, hit, normal) && !result.Any(p => Distance.PointToPoint(p, hit) <= SamePoint)) result.Add(hit);
                }
                return result.OrderBy(p => direction.Dot(new Vector(p - line.Origin))).ToList();
            }
        }

        // One vertex list per loop of every face of the part's solid, in the current work plane.
        public static List<List<Point>> GetPartFacesPoints(Part part, Solid.SolidCreationTypeEnum type)
        {
            var result = new List<List<Point>>();
            TSS.FaceEnumerator faces = part.GetSolid(type).GetFaceEnumerator();
            while (faces.MoveNext())
            {
                if (faces.Current == null) continue;
                TSS.LoopEnumerator loops = faces.Current.GetLoopEnumerator();
                while (loops.MoveNext())
                {
                    if (!(loops.Current is TSS.Loop loop)) continue;
                    var points = new List<Point>();
                    TSS.VertexEnumerator vertices = loop.GetVertexEnumerator();
                    while (vertices.MoveNext())
                        if (vertices.Current is Point point) points.Add(new Point(point));
                    result.Add(points);
                }
            }
            return result;
        }

        // XY intersection of two segments: the crossing point, or for overlapping parallel segments the two ends of
        // the overlap (points on segment1, Z taken along it).
        public static bool IntersectLineSegmentToLineSegment2D(LineSegment segment1, LineSegment segment2, ref List<Point> result, bool lines)
        {
            result = new List<Point>();
            Point start = segment1.Point1;
            double dx1 = segment1.Point2.X - start.X, dy1 = segment1.Point2.Y - start.Y;
            double dx2 = segment2.Point2.X - segment2.Point1.X, dy2 = segment2.Point2.Y - segment2.Point1.Y;
            double qx = segment2.Point1.X - start.X, qy = segment2.Point1.Y - start.Y;
            double length1 = Math.Sqrt(dx1 * dx1 + dy1 * dy1), length2 = Math.Sqrt(dx2 * dx2 + dy2 * dy2);
            double denominator = dx1 * dy2 - dy1 * dx2;
            if (Math.Abs(denominator) > 1e-9 * length1 * length2)
            {
                double t = (qx * dy2 - qy * dx2) / denominator, u = (qx * dy1 - qy * dx1) / denominator;
                if (Within(t, length1) && Within(u, length2)) result.Add(At(segment1, t));
            }
            else if (length1 > 0 && Compare.ZR((qx * dy1 - qy * dx1) / length1))
            {
                double t1 = (qx * dx1 + qy * dy1) / (length1 * length1), t2 = t1 + (dx2 * dx1 + dy2 * dy1) / (length1 * length1);
                double from = Math.Max(0, Math.Min(t1, t2)), to = Math.Min(1, Math.Max(t1, t2));
                if (Compare.GE((to - from) * length1, 0)) result.Add(At(segment1, from));
                if (Compare.GT((to - from) * length1, 0)) result.Add(At(segment1, to));
            }
            return result.Count > 0;
        }

        private static bool Within(double t, double length)
        {
            return Compare.GE(t * length, 0) && Compare.LE(t * length, length);
        }

        private static Point At(LineSegment segment, double t)
        {
            return segment.Point1 + t * new Vector(segment.Point2 - segment.Point1);
        }

        // Loops grouped into faces: a face's hole loops follow its outer loop and lie in its plane.
        private static List<List<List<Point>>> Faces(List<List<Point>> loops)
        {
            var faces = new List<List<List<Point>>>();
            foreach (List<Point> loop in loops.Where(l => l != null && l.Count > 2))
            {
                List<List<Point>> last = faces.LastOrDefault();
                Vector normal = last == null ? null : Newell(last[0]).GetNormal();
                if (last != null && normal.GetLength() > 0 && loop.All(p => Math.Abs(normal.Dot(new Vector(p - last[0][0]))) <= SamePoint)) last.Add(loop);
                else faces.Add(new List<List<Point>> { loop });
            }
            return faces;
        }

        // Sum of the edge cross products: normal of the loop, twice its area long.
        private static Vector Newell(List<Point> loop)
        {
            var sum = new Vector();
            for (int i = 0; i < loop.Count; i++)
            {
                Point a = loop[i], b = loop[(i + 1) % loop.Count];
                sum = new Vector(sum + new Vector(a).Cross(new Vector(b)));
            }
            return sum;
        }

        // On an edge, or inside an odd number of the face's loops (seen along the normal's main axis).
        private static bool InFace(List<List<Point>> face, Point point, Vector normal)
        {
            if (face.Any(loop => loop.Where((p, i) => Distance.PointToLineSegment(point, new LineSegment(p, loop[(i + 1) % loop.Count])) <= SamePoint).Any()))
                return true;
            double x = Math.Abs(normal.X), y = Math.Abs(normal.Y), z = Math.Abs(normal.Z);
            Func<Point, Point> flat = z >= x && z >= y ? (Func<Point, Point>)(p => p) : y >= x ? (p => new Point(p.Z, p.X)) : (p => new Point(p.Y, p.Z));
            return face.Count(loop => Geo.IsPointInsidePolygon2D(loop.Select(flat).ToList(), flat(point), false)) % 2 == 1;
        }

        // Joins segments with common ends into closed polygons (without collinear points).
        private static List<List<Point>> Chain(List<Point[]> segments)
        {
            var polygons = new List<List<Point>>();
            while (segments.Count > 0)
            {
                var chain = new List<Point>(segments[0]);
                segments.RemoveAt(0);
                bool found = true;
                while (found && Distance.PointToPoint(chain[0], chain[chain.Count - 1]) > SamePoint)
                {
                    found = false;
                    for (int i = 0; i < segments.Count && !found; i++)
                        for (int end = 0; end < 2 && !found; end++)
                            if (Distance.PointToPoint(segments[i][end], chain[chain.Count - 1]) <= SamePoint)
                            {
                                chain.Add(segments[i][1 - end]);
                                segments.RemoveAt(i);
                                found = true;
                            }
                }
                if (chain.Count > 2 && Distance.PointToPoint(chain[0], chain[chain.Count - 1]) <= SamePoint) chain.RemoveAt(chain.Count - 1);
                PolygonOperation.RemoveUnnecessaryPolygonPoints(chain);
                if (chain.Count > 2) polygons.Add(chain);
            }
            return polygons;
        }
    }
}
