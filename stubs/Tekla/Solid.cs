// Stand-in for Tekla Structures' Open API: a part's solid (Tekla.Structures.Model.Solid) and the face, loop and vertex
// enumerators of namespace Tekla.Structures.Solid. A solid is a prism (a 2D region extruded in layers; layers differ
// where boolean cuts removed material) clipped by the half-spaces of fittings and cut planes. Faces and plane sections
// are computed with Clipper2 in each plane's own 2D frame. Kept global, reported in the plane current at GetSolid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;
using Tekla.Structures.Geometry3d;
using Brep = Tekla.Structures.Solid;

namespace Tekla.Structures.Model
{
    public class Solid
    {
        public enum SolidCreationTypeEnum { NORMAL, HIGH_ACCURACY }

        private readonly Matrix toLocal = Model.ToLocal, toGlobal = Model.ToGlobal;
        private readonly Body body;
        private List<List<List<Point>>> faces;

        internal Solid(Part part) { body = Body.Of(part); }

        private List<List<List<Point>>> Faces { get { return faces ?? (faces = body.Faces()); } }

        private List<List<Point>> Local(List<List<Point>> loops) { return loops.Select(loop => loop.Select(toLocal.Transform).ToList()).ToList(); }

        internal List<Point> Vertices() { return Faces.SelectMany(Local).SelectMany(loop => loop).ToList(); }

        private Point Corner(Func<IEnumerable<double>, double> pick)
        {
            List<Point> points = Vertices();
            return points.Count == 0 ? new Point() : new Point(pick(points.Select(p => p.X)), pick(points.Select(p => p.Y)), pick(points.Select(p => p.Z)));
        }

        public Point MinimumPoint { get { return Corner(Enumerable.Min); } }
        public Point MaximumPoint { get { return Corner(Enumerable.Max); } }

        // One item per section polygon: an ArrayList of point ArrayLists, the outer loop first, then its holes.
        public IEnumerator IntersectAllFaces(Point point1, Point point2, Point point3)
        {
            Point origin = toGlobal.Transform(point1);
            Vector axisX = new Vector(toGlobal.Transform(point2) - origin).GetNormal();
            Vector axisY = axisX.Cross(new Vector(toGlobal.Transform(point3) - origin)).Cross(axisX).GetNormal();
            return body.Clip(origin, axisX, axisY, body.Section(origin, axisX, axisY), -1, false)
                .Select(polygon => new ArrayList(Local(polygon).Select(loop => new ArrayList(loop)).ToList())).GetEnumerator();
        }

        public Brep.FaceEnumerator GetFaceEnumerator() { return new Brep.FaceEnumerator(Faces.Select(face => new Brep.Face(Local(face))).ToList()); }
    }

    // Global geometry of a solid: layers Z[i]..Z[i+1] of regions R[i] in the frame O + u*U + v*V + z*N, clipped by
    // half-spaces (kept where (p - Q).Normal >= 0). A beam keeps its box (box axes and bounds) until a boolean cut.
    internal class Body
    {
        private const int Precision = 6;
        private const double Eps = Point.Epsilon, Parallel = 1e-9;

        internal Point O;
        internal Vector U, V, N;
        private List<double> Z = new List<double>();
        private List<PathsD> R = new List<PathsD>();
        private readonly List<Tuple<Point, Vector>> clips = new List<Tuple<Point, Vector>>();
        private Vector[] axes;
        private double[] low, high;

        private Point At(double u, double v, double z) { return new Point(O.X + u * U.X + v * V.X + z * N.X, O.Y + u * U.Y + v * V.Y + z * N.Y, O.Z + u * U.Z + v * V.Z + z * N.Z); }
        private static Point At(Point o, Vector a, double s, Vector b, double t) { return new Point(o.X + s * a.X + t * b.X, o.Y + s * a.Y + t * b.Y, o.Z + s * a.Z + t * b.Z); }
        private static double Dot(Point p, Point q, Vector n) { return new Vector(p - q).Dot(n); }
        private static PathsD Clean(PathsD paths) { return Clipper.Union(paths, new PathsD(), FillRule.NonZero, Precision); }

        // Layer bounds of a section extent e: FRONT (and RIGHT) [0, e], MIDDLE [-e/2, e/2], BEHIND (and LEFT) [-e, 0].
        private static double Lower(int place, double e) { return place == 0 ? -e / 2 : place == 1 ? 0 : -e; }

        // X along the beam, Y "up" (global Z; global X for a vertical beam), Z = X x Y.
        internal static Vector[] BeamAxes(Point start, Point end)
        {
            Vector x = new Vector(end - start).GetNormal();
            Vector up = Math.Abs(x.Z) > 1 - Parallel ? new Vector(1, 0, 0) : new Vector(0, 0, 1);
            Vector y = new Vector(up - up.Dot(x) * x).GetNormal();
            return new[] { x, y, x.Cross(y) };
        }

        // The profile's extents across the beam (Y, Z) after the rotation, and their lower bounds by depth and plane.
        private static double[] Extent(Part part, out double y0, out double z0)
        {
            double[] size = part.Profile.Size();
            bool turned = part.Position.Rotation == Position.RotationEnum.TOP || part.Position.Rotation == Position.RotationEnum.BELOW;
            double[] extent = turned ? new[] { size[1], size[0] } : size;
            y0 = Lower((int)part.Position.Depth, extent[0]);
            z0 = Lower(part.Position.Plane == Position.PlaneEnum.LEFT ? 2 : part.Position.Plane == Position.PlaneEnum.RIGHT ? 1 : 0, extent[1]);
            return extent;
        }

        internal static Body OfBeam(Beam beam)
        {
            double y0, z0;
            double[] extent = Extent(beam, out y0, out z0);
            Body body = new Body { axes = BeamAxes(beam.StartPoint, beam.EndPoint), O = beam.StartPoint };
            body.low = new[] { 0, y0, z0 };
            body.high = new[] { Distance.PointToPoint(beam.StartPoint, beam.EndPoint), y0 + extent[0], z0 + extent[1] };
            body.Adopt(body.Along(0));
            return body;
        }

        // A plate: its contour (projected on its plane) extruded by the thickness; the normal follows the contour's order
        // (right hand: counterclockwise seen from above = up), so FRONT is above a counterclockwise contour.
        internal static Body OfPlate(ContourPlate plate)
        {
            List<Point> points = plate.Contour.ContourPoints.Cast<Point>().ToList();
            Vector n = new Vector();
            for (int i = 0; i < points.Count; i++)
            {
                Point p = points[i], q = points[(i + 1) % points.Count];
                n = new Vector(n.X + (p.Y - q.Y) * (p.Z + q.Z), n.Y + (p.Z - q.Z) * (p.X + q.X), n.Z + (p.X - q.X) * (p.Y + q.Y));
            }
            n = n.GetNormal();
            Vector edge = new Vector(points[1] - points[0]);
            Vector u = new Vector(edge - edge.Dot(n) * n).GetNormal();
            double t = plate.Profile.Size()[0], z0 = Lower((int)plate.Position.Depth, t);
            Body body = new Body { O = points[0], U = u, V = n.Cross(u), N = n, Z = { z0, z0 + t } };
            body.R.Add(Clean(new PathsD { new PathD(points.Select(p => new PointD(Dot(p, body.O, u), Dot(p, body.O, body.V)))) }));
            return body;
        }

        // A poly beam as a flat strip (mitred joints) in the plane across the first segment's Y axis, extruded along Y.
        internal static Body OfPolyBeam(PolyBeam beam)
        {
            List<Point> points = beam.Contour.ContourPoints.Cast<Point>().ToList();
            double y0, z0;
            double[] extent = Extent(beam, out y0, out z0);
            Vector[] axes = BeamAxes(points[0], points[1]);
            Body body = new Body { O = points[0], U = axes[0], V = axes[1].Cross(axes[0]), N = axes[1], Z = { y0, y0 + extent[0] } };
            List<PointD> line = points.Select(p => new PointD(Dot(p, body.O, body.U), Dot(p, body.O, body.V))).ToList();
            List<PointD> sides = new List<PointD>();
            foreach (double w in new[] { z0, z0 + extent[1] })
            {
                PathD side = new PathD();
                for (int i = 0; i < line.Count; i++)
                {
                    PointD a = Across(line[Math.Max(i - 1, 0)], line[Math.Max(i, 1)]), b = Across(line[Math.Min(i, line.Count - 2)], line[Math.Min(i + 1, line.Count - 1)]);
                    double f = w / (1 + a.x * b.x + a.y * b.y);
                    side.Add(new PointD(line[i].x + f * (a.x + b.x), line[i].y + f * (a.y + b.y)));
                }
                if (sides.Count > 0) side.Reverse();
                sides.AddRange(side);
            }
            body.R.Add(Clean(new PathsD { new PathD(sides) }));
            return body;
        }

        // Unit vector of the beam's local Z for a segment p->q in the (U, V) plane (Z = X x N).
        private static PointD Across(PointD p, PointD q)
        {
            double length = Math.Sqrt((q.x - p.x) * (q.x - p.x) + (q.y - p.y) * (q.y - p.y));
            return new PointD((q.y - p.y) / length, (p.x - q.x) / length);
        }

        // The part's body with its fittings, boolean cuts and cut planes (model objects whose father it is).
        internal static Body Of(Part part)
        {
            Body body = part.GlobalBody();
            List<ModelObject> cuts = part.Identifier.ID == 0 ? new List<ModelObject>() : Model.Objects.Values.Where(o => o.FatherId == part.Identifier.ID).ToList();
            foreach (Fitting fitting in cuts.OfType<Fitting>()) body.Fit(fitting.Plane);
            foreach (BooleanPart cut in cuts.OfType<BooleanPart>()) body.Subtract(cut.Cutter);
            foreach (CutPlane cut in cuts.OfType<CutPlane>()) body.Cut(cut.Plane.Origin, cut.Plane.AxisY.Cross(cut.Plane.AxisX));
            return body;
        }

        // The box as a prism along its axis k.
        private Body Along(int k)
        {
            int i = (k + 1) % 3, j = (k + 2) % 3;
            return new Body { O = O, U = axes[i], V = axes[j], N = axes[k], Z = { low[k], high[k] }, R = { new PathsD { Rectangle(low[i], low[j], high[i], high[j]) } } };
        }

        private void Adopt(Body form) { O = form.O; U = form.U; V = form.V; N = form.N; Z = form.Z; R = form.R; }

        private IEnumerable<Body> Forms() { return axes == null ? new[] { this } : Enumerable.Range(0, 3).Select(Along); }

        private IEnumerable<Point> Corners() { return R.SelectMany((region, i) => region.SelectMany(path => path.SelectMany(p => new[] { At(p.x, p.y, Z[i]), At(p.x, p.y, Z[i + 1]) }))); }

        private void Cut(Point origin, Vector normal)
        {
            normal = normal.GetNormal();
            if (!clips.Any(c => c.Item2.Dot(normal) > 1 - Parallel && Math.Abs(Dot(origin, c.Item1, normal)) < Eps)) clips.Add(Tuple.Create(origin, normal));
        }

        // A fitting moves a beam's nearer end onto the plane (cutting or extending it); other parts are cut, keeping their middle.
        private void Fit(Plane plane)
        {
            Vector n = plane.AxisX.Cross(plane.AxisY).GetNormal();
            Point keep;
            if (axes != null)
            {
                Point start = At(O, axes[0], low[0], axes[1], 0), end = At(O, axes[0], high[0], axes[1], 0);
                bool nearStart = Math.Abs(Dot(start, plane.Origin, n)) <= Math.Abs(Dot(end, plane.Origin, n));
                keep = nearStart ? end : start;
                double along = axes[0].Dot(n);
                if (Math.Abs(along) > Parallel)
                {
                    foreach (double y in new[] { low[1], high[1] })
                        foreach (double z in new[] { low[2], high[2] })
                        {
                            double x = Dot(plane.Origin, At(O, axes[1], y, axes[2], z), n) / along;
                            if (nearStart) low[0] = Math.Min(low[0], x); else high[0] = Math.Max(high[0], x);
                        }
                    Adopt(Along(0));
                }
            }
            else
            {
                List<Point> corners = Corners().ToList();
                keep = new Point(corners.Average(p => p.X), corners.Average(p => p.Y), corners.Average(p => p.Z));
            }
            Cut(plane.Origin, Dot(keep, plane.Origin, n) >= 0 ? n : -1 * n);
        }

        // Subtracts the cutter's prism where its extrusion is parallel to one of ours (else the cut is not made).
        private void Subtract(Body cutter)
        {
            foreach (Body form in cutter.Forms())
            {
                Body along = Forms().FirstOrDefault(f => Math.Abs(f.N.Dot(form.N)) > 1 - Parallel);
                if (along == null) continue;
                Adopt(along);
                axes = null;
                double sign = form.N.Dot(N) > 0 ? 1 : -1, offset = Dot(form.O, O, N);
                for (int j = 0; j < form.R.Count; j++)
                {
                    double a = offset + sign * form.Z[j], b = offset + sign * form.Z[j + 1];
                    if (a > b) { double swap = a; a = b; b = swap; }
                    Split(a);
                    Split(b);
                    PathsD hole = new PathsD(form.R[j].Select(path => new PathD(path.Select(p =>
                    {
                        Point point = form.At(p.x, p.y, 0);
                        return new PointD(Dot(point, O, U), Dot(point, O, V));
                    }))));
                    for (int i = 0; i < R.Count; i++)
                        if (Z[i] >= a - Eps && Z[i + 1] <= b + Eps) R[i] = Clipper.Difference(R[i], hole, FillRule.NonZero, Precision);
                }
                for (int i = R.Count - 1; i > 0; i--)
                    if (Clipper.Xor(R[i], R[i - 1], FillRule.NonZero, Precision).Count == 0)
                    {
                        R.RemoveAt(i);
                        Z.RemoveAt(i);
                    }
                return;
            }
        }

        private void Split(double z)
        {
            int i = Z.FindIndex(bound => bound > z + Eps);
            if (i <= 0 || Z[i - 1] >= z - Eps) return;
            Z.Insert(i, z);
            R.Insert(i, R[i - 1]);
        }

        // Faces: the layers' horizontal faces, their side faces and the caps of the clipping planes, all clipped.
        internal List<List<List<Point>>> Faces()
        {
            var faces = new List<List<List<Point>>>();
            for (int i = 0; i <= R.Count; i++)
            {
                PathsD below = i > 0 ? R[i - 1] : new PathsD(), above = i < R.Count ? R[i] : new PathsD();
                Point origin = At(0, 0, Z[i]);
                faces.AddRange(Clip(origin, U, V, Clipper.Difference(below, above, FillRule.NonZero, Precision), -1));
                faces.AddRange(Clip(origin, V, U, new PathsD(Clipper.Difference(above, below, FillRule.NonZero, Precision).Select(path => new PathD(path.Select(p => new PointD(p.y, p.x))))), -1));
            }
            for (int i = 0; i < R.Count; i++)
                foreach (PathD path in R[i])
                    for (int k = 0; k < path.Count; k++)
                    {
                        PointD p = path[k], q = path[(k + 1) % path.Count];
                        Vector edge = new Vector(At(q.x, q.y, 0) - At(p.x, p.y, 0));
                        double length = edge.GetLength();
                        faces.AddRange(Clip(At(p.x, p.y, 0), edge.GetNormal(), N, new PathsD { Rectangle(0, Z[i], length, Z[i + 1]) }, -1));
                    }
            List<Point> corners = Corners().ToList();
            for (int j = 0; j < clips.Count; j++)
            {
                if (corners.All(p => Dot(p, clips[j].Item1, clips[j].Item2) >= -Eps)) continue;
                Vector normal = -1 * clips[j].Item2, a = Perpendicular(normal), b = normal.Cross(a);
                faces.AddRange(Clip(clips[j].Item1, a, b, Clipper.Intersect(Section(clips[j].Item1, a, b, -1), Section(clips[j].Item1, a, b, 1), FillRule.NonZero, Precision), j));
            }
            return faces;
        }

        private static PathD Rectangle(double x0, double y0, double x1, double y1) { return new PathD { new PointD(x0, y0), new PointD(x1, y0), new PointD(x1, y1), new PointD(x0, y1) }; }

        private static Vector Perpendicular(Vector n)
        {
            Vector other = Math.Abs(n.X) < 0.9 ? new Vector(1, 0, 0) : new Vector(0, 1, 0);
            return new Vector(other - other.Dot(n) * n).GetNormal();
        }

        // Sutherland-Hodgman: the convex polygon cut to f >= 0.
        private static PathD Convex(PathD polygon, Func<PointD, double> f)
        {
            PathD result = new PathD();
            for (int i = 0; i < polygon.Count; i++)
            {
                PointD p = polygon[i], q = polygon[(i + 1) % polygon.Count];
                double fp = f(p), fq = f(q);
                if (fp >= 0) result.Add(p);
                if (fp >= 0 != fq >= 0) result.Add(new PointD(p.x + fp / (fp - fq) * (q.x - p.x), p.y + fp / (fp - fq) * (q.y - p.y)));
            }
            return result;
        }

        private static PathD Bounds(PathsD region)
        {
            IEnumerable<PointD> points = region.SelectMany(path => path);
            return Rectangle(points.Min(p => p.x) - 1, points.Min(p => p.y) - 1, points.Max(p => p.x) + 1, points.Max(p => p.y) + 1);
        }

        // The region (in the frame o + s*a + t*b) cut by every clipping half-space but the one skipped: polygons as
        // global loops, the outer loop first, then its holes. A face (outward normal a x b) lying in a clipping plane
        // is dropped when its material is on the removed side.
        internal List<List<List<Point>>> Clip(Point o, Vector a, Vector b, PathsD region, int skip, bool face = true)
        {
            var polygons = new List<List<List<Point>>>();
            if (region.Count == 0) return polygons;
            PathD window = Bounds(region);
            for (int j = 0; j < clips.Count && window.Count > 2; j++)
            {
                double c = Dot(o, clips[j].Item1, clips[j].Item2), da = a.Dot(clips[j].Item2), db = b.Dot(clips[j].Item2);
                if (j == skip) continue;
                if (Math.Abs(da) >= Parallel || Math.Abs(db) >= Parallel) window = Convex(window, p => c + da * p.x + db * p.y);
                else if (c < -Eps || c <= Eps && face && a.Cross(b).Dot(clips[j].Item2) > 0) return polygons;
            }
            if (window.Count < 3) return polygons;
            ClipperD clipper = new ClipperD(Precision);
            clipper.AddSubject(region);
            clipper.AddClip(window);
            PolyTreeD tree = new PolyTreeD();
            clipper.Execute(ClipType.Intersection, FillRule.NonZero, tree);
            Collect(tree, polygons, path => path.Select(p => At(o, a, p.x, b, p.y)).ToList());
            return polygons;
        }

        private static void Collect(PolyPathD node, List<List<List<Point>>> polygons, Func<PathD, List<Point>> lift)
        {
            for (int i = 0; i < node.Count; i++)
            {
                var loops = new List<List<Point>> { lift(node[i].Polygon) };
                for (int k = 0; k < node[i].Count; k++)
                {
                    loops.Add(lift(node[i][k].Polygon));
                    Collect(node[i][k], polygons, lift);
                }
                polygons.Add(loops);
            }
        }

        // The unclipped layers' section by the plane through q spanned by a, b (orthonormal), in that plane's frame.
        // Side 1 / -1: the material just in front of / behind the plane (normal a x b), without faces lying in it.
        internal PathsD Section(Point q, Vector a, Vector b, int side = 0)
        {
            Vector m = a.Cross(b);
            double mn = m.Dot(N), um = U.Dot(m), vm = V.Dot(m), c0 = Dot(O, q, m);
            Func<Point, PointD> flat = p => new PointD(Dot(p, q, a), Dot(p, q, b));
            PathsD pieces = new PathsD();
            for (int i = 0; i < R.Count; i++)
            {
                if (Math.Abs(mn) > 1 - Parallel)
                {
                    double z = -c0 / mn, moved = z + side * Math.Sign(mn) * 2 * Eps;
                    if (side == 0 ? z >= Z[i] - Eps && z <= Z[i + 1] + Eps : moved > Z[i] && moved < Z[i + 1]) pieces.AddRange(R[i].Select(path => new PathD(path.Select(p => flat(At(p.x, p.y, z))))));
                }
                else if (Math.Abs(mn) < 1e-6)
                {
                    // The section line c0 + u*um + v*vm = 0 crosses the region in intervals s (even-odd over all edges).
                    double length = Math.Sqrt(um * um + vm * vm), du = -vm / length, dv = um / length, u0 = -c0 * um / (length * length), v0 = -c0 * vm / (length * length);
                    List<double> crossings = new List<double>();
                    foreach (PathD path in R[i])
                        for (int k = 0; k < path.Count; k++)
                        {
                            PointD p = path[k], r = path[(k + 1) % path.Count];
                            double gp = (c0 + p.x * um + p.y * vm) / length, gr = (c0 + r.x * um + r.y * vm) / length;
                            if (gp > (side < 0 ? -Eps : Eps) == gr > (side < 0 ? -Eps : Eps)) continue;
                            double t = gp / (gp - gr);
                            crossings.Add((p.x + t * (r.x - p.x)) * du + (p.y + t * (r.y - p.y)) * dv);
                        }
                    crossings.Sort();
                    for (int k = 0; k + 1 < crossings.Count; k += 2)
                    {
                        PathD piece = new PathD(new[] { crossings[k], crossings[k + 1] }.SelectMany(s => new[] { Z[i], Z[i + 1] }.Select(z => flat(At(u0 + s * du, v0 + s * dv, z)))));
                        piece = new PathD { piece[0], piece[1], piece[3], piece[2] };
                        if (Clipper.Area(piece) < 0) piece.Reverse();
                        pieces.Add(piece);
                    }
                }
                else if (R[i].Count > 0)
                {
                    Func<PointD, double> height = p => -(c0 + p.x * um + p.y * vm) / mn;
                    PathD window = Convex(Convex(Bounds(R[i]), p => height(p) - Z[i]), p => Z[i + 1] - height(p));
                    if (window.Count < 3) continue;
                    pieces.AddRange(Clipper.Intersect(R[i], new PathsD { window }, FillRule.NonZero, Precision).Select(path => new PathD(path.Select(p => flat(At(p.x, p.y, height(p)))))));
                }
            }
            return Clean(pieces);
        }
    }
}

namespace Tekla.Structures.Solid
{
    public class FaceEnumerator : IEnumerator
    {
        private readonly List<Face> faces;
        private int index = -1;

        internal FaceEnumerator(List<Face> faces) { this.faces = faces; }

        public Face Current { get { return faces[index]; } }
        object IEnumerator.Current { get { return Current; } }
        public bool MoveNext() { return ++index < faces.Count; }
        public void Reset() { index = -1; }
    }

    public class Face
    {
        private readonly List<List<Geometry3d.Point>> loops;

        internal Face(List<List<Geometry3d.Point>> loops) { this.loops = loops; }

        // The outer loop first, then the holes.
        public LoopEnumerator GetLoopEnumerator() { return new LoopEnumerator(loops.Select(loop => new Loop(loop)).ToList()); }
    }

    public class LoopEnumerator : IEnumerator
    {
        private readonly List<Loop> loops;
        private int index = -1;

        internal LoopEnumerator(List<Loop> loops) { this.loops = loops; }

        public object Current { get { return loops[index]; } }
        public bool MoveNext() { return ++index < loops.Count; }
        public void Reset() { index = -1; }
    }

    public class Loop
    {
        private readonly List<Geometry3d.Point> vertices;

        internal Loop(List<Geometry3d.Point> vertices) { this.vertices = vertices; }

        public VertexEnumerator GetVertexEnumerator() { return new VertexEnumerator(vertices); }
    }

    public class VertexEnumerator : IEnumerator
    {
        private readonly List<Geometry3d.Point> vertices;
        private int index = -1;

        internal VertexEnumerator(List<Geometry3d.Point> vertices) { this.vertices = vertices; }

        public object Current { get { return vertices[index]; } }
        public bool MoveNext() { return ++index < vertices.Count; }
        public void Reset() { index = -1; }
    }
}
