// Stands in for ClipperLib (the Clipper 6 C# API): only the members ObnoLia calls,
// handing the work on to Clipper2 (even-odd fill, collinear points not kept).
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace ClipperLib
{
    /// <summary>
    /// Each call converts IntPoint lists into Clipper2 paths on the way in, and converts results
    /// back into point lists or into a PolyNode tree copied node by node.
    /// </summary>
    public enum PolyType { ptSubject, ptClip }

    public enum ClipType { ctIntersection, ctUnion }

    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y) { X = x; Y = y; }

        public IntPoint(double x, double y) { X = (long)x; Y = (long)y; }
    }

    public class PolyNode
    {
        public List<IntPoint> Contour { get; } = new List<IntPoint>();
        public List<PolyNode> Childs { get; } = new List<PolyNode>();
        public bool IsHole { get; private set; }

        internal void Fill(PolyPath64 path)
        {
            Childs.Clear();
            for (int i = 0; i < path.Count; i++)
            {
                var child = new PolyNode { IsHole = path[i].IsHole };
                child.Contour.AddRange(path[i].Polygon.Select(p => new IntPoint(p.X, p.Y)));
                child.Fill(path[i]);
                Childs.Add(child);
            }
        }
    }

    public class PolyTree : PolyNode { }

    public class Clipper
    {
        private readonly Clipper64 engine = new Clipper64 { PreserveCollinear = false };

        // Only closed paths occur in the callers.
        public bool AddPath(List<IntPoint> path, PolyType type, bool closed)
        {
            return AddPaths(new List<List<IntPoint>> { path }, type, closed);
        }

        /// <summary>
        /// The closed flag is ignored, so all paths go in closed, whereas ClipperLib 6 keeps open
        /// subject paths open.
        /// </summary>
        public bool AddPaths(List<List<IntPoint>> paths, PolyType type, bool closed)
        {
            var converted = new Paths64(paths.Select(p => new Path64(p.Select(q => new Point64(q.X, q.Y)))));
            if (type == PolyType.ptSubject) engine.AddSubject(converted);
            else engine.AddClip(converted);
            return paths.Any(p => p.Count > 2);
        }

        public bool Execute(ClipType type, List<List<IntPoint>> solution)
        {
            var result = new Paths64();
            var ok = engine.Execute(Convert(type), FillRule.EvenOdd, result);
            solution.Clear();
            solution.AddRange(result.Select(p => p.Select(q => new IntPoint(q.X, q.Y)).ToList()));
            return ok;
        }

        public bool Execute(ClipType type, PolyTree solution)
        {
            var tree = new PolyTree64();
            var ok = engine.Execute(Convert(type), FillRule.EvenOdd, tree);
            solution.Fill(tree);
            return ok;
        }

        private static Clipper2Lib.ClipType Convert(ClipType type)
        {
            return type == ClipType.ctUnion ? Clipper2Lib.ClipType.Union : Clipper2Lib.ClipType.Intersection;
        }
    }
}
