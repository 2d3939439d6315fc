/*
 * Builds a 2D footprint of a Tekla part: each face of the part's solid becomes an
 * integer-coordinate polygon with holes, and the polygons are then merged into outlines. Model
 * coordinates are scaled by Scale into Clipper's integer space by FromPoint and mapped back by
 * ToPoint. DoUnion runs Clip twice. The first pass merges overlapping polygons with Clipper unions
 * rebuilt through PolyNodeToPolygons. The second pass joins polygons that only share an edge,
 * through JoinAlongCommonEdge. Finally RemoveRedundantVertices strips collinear and spike vertices
 * from the results.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ClipperLib;
using cs_net_lib;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using static Tekla.Structures.Model.Solid;
using Tekla.Structures.Solid;

namespace ObnoLia
{

    public static class BasePolygonCreator
    {
        #region Constants
        /// <summary>
        /// Integer units per model unit, so coordinates keep six decimal places; 12.3456789 becomes
        /// 12345679 after FromPoint rounds it.
        /// </summary>
        private const double Scale = 1000000;
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns an empty list for empty input; otherwise the result may hold fewer polygons than
        /// the input, and polygons or holes that shrink to nothing are dropped.
        /// </summary>
        public static List<ClipperPolygon> DoUnion(List<ClipperPolygon> polygons)
        {
            var listPolygons = new List<ClipperPolygon>();

            if (polygons.Count == 0)
            {
                return listPolygons;
            }

            foreach (var polygon in polygons)
            {
                // Clip removes items from the list, and later steps edit contours in place, so
                // deep copies keep the caller's polygons unchanged.
                listPolygons.Add(polygon.Clone());
            }

            try
            {
                // Overlaps are merged first; only then are the remaining disjoint pieces that
                // share an edge stitched together, since the join pass skips any pair whose
                // contours overlap.
                listPolygons = Clip(Clip(listPolygons, false), true);
            }
            catch (Exception e)
            {
                e.ToString();
                throw;
            }

            var polygonsToReturn = new List<ClipperPolygon>();

            foreach (var el in listPolygons)
            {
                // A contour left empty here was degenerate, for example collapsed to a line, and
                // is not returned.
                RemoveRedundantVertices(el.Contour);
                if (el.Contour.Any())
                {
                    var cleaned = new ClipperPolygon();
                    cleaned.Contour.AddRange(el.Contour);

                    foreach (var hole in el.Holes)
                    {
                        RemoveRedundantVertices(hole);
                        if (hole.Count > 0) cleaned.Holes.Add(hole);
                    }
                    polygonsToReturn.Add(cleaned);
                }
            }

            return polygonsToReturn;
        }

        /// <summary>
        /// Drops Z, so a 3D point is projected onto the XY plane; (1.5, 2.25, 9) becomes (1500000,
        /// 2250000).
        /// </summary>
        public static IntPoint FromPoint(Point point)
        {
            return new IntPoint(Math.Round(point.X * Scale), Math.Round(point.Y * Scale));
        }

        /// <summary>
        /// Compares only outer contours and ignores holes, so a polygon lying inside another's hole
        /// still counts; an empty list on either side gives false.
        /// </summary>
        public static bool Intersects(List<ClipperPolygon> first, List<ClipperPolygon> second)
        {
            foreach (var item1 in first)
            {
                foreach (var item2 in second)
                {
                    if (IsIntersect(item1.Contour, item2.Contour))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static List<ClipperPolygon> MakeBaseOutline(Part part)
        {
            return DoUnion(GetClipperOuter(part));
        }

        public static Point ToPoint(IntPoint point)
        {
            return new Point(point.X / Scale, point.Y / Scale);
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Repeats full passes until a pass removes nothing, because removing one vertex can make
        /// its neighbours collinear. Contours of one or two points are always removed down to
        /// empty, since their neighbours coincide.
        /// </summary>
        private static void RemoveRedundantVertices(List<IntPoint> contour)
        {
            var deleteFlag = false;

            while (deleteFlag == false)
            {
                deleteFlag = true;

                var i = 0;
                while (i < contour.Count)
                {
                    int previous;
                    if (i - 1 < 0)
                    {
                        previous = contour.Count - 1;
                    }
                    else
                    {
                        previous = i - 1;
                    }

                    int next;

                    if (i + 1 >= contour.Count)
                    {
                        next = 0;
                    }
                    else
                    {
                        next = i + 1;
                    }

                    var previousPoint = contour[previous];
                    var curPoint = contour[i];
                    var nextPoint = contour[next];

                    // Removes a vertex when it is collinear with its neighbours (zero triangle
                    // area within Compare.EQ) or when its neighbours coincide, as at a spike. For
                    // (0,0),(1,0),(2,0),(2,1), the point (1,0) goes because the triangle
                    // (0,0),(1,0),(2,0) has zero area.
                    if (Compare.EQ(Area(new List<IntPoint>() { previousPoint, curPoint, nextPoint }), 0) || IsEqualNear(previousPoint, nextPoint))
                    {
                        contour.RemoveAt(i);
                        deleteFlag = false;
                    }
                    else
                    {
                        i++;
                    }
                }
            }

        }

        /// <summary>
        /// Compares in model units after undoing Scale, so Compare.EQ's tolerance applies to real
        /// coordinates rather than scaled integers.
        /// </summary>
        private static bool IsEqualNear(IntPoint firstIntPoint, IntPoint secondIntPoint)
        {
            var point1 = ToPoint(firstIntPoint);
            var point2 = ToPoint(secondIntPoint);
            if (Compare.EQ(point1.X, point2.X))
            {
                if (Compare.EQ(point1.Y, point2.Y))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The first loop of each face is taken as its outer contour and any further loops as
        /// holes. Vertices are projected to XY by FromPoint.
        /// </summary>
        private static List<ClipperPolygon> GetClipperOuter(Part part, SolidCreationTypeEnum solidCreationType = SolidCreationTypeEnum.HIGH_ACCURACY)
        {
            // Get part polygons
            var polygons = new List<ClipperPolygon>();
            var faceEnumerator = part.GetSolid(solidCreationType).GetFaceEnumerator();
            while (faceEnumerator.MoveNext())
            {
                //кольца граней
                var currentFace = faceEnumerator.Current;
                if (currentFace == null) continue;

                var loopEnumerator = currentFace.GetLoopEnumerator();
                var loops = new List<List<Point>>();
                while (loopEnumerator.MoveNext())
                {
                    if (loopEnumerator.Current is Loop loop)
                    {
                        var vertEnumerator2 = loop.GetVertexEnumerator();
                        var listVertex2 = new List<Point>();
                        while (vertEnumerator2.MoveNext())
                        {
                            if (vertEnumerator2.Current is Point point)
                            {
                                listVertex2.Add(point);
                            }
                        }
                        loops.Add(listVertex2);
                    }
                }

                // Faces whose first loop gives zero from SummaryPolygonArea2D are skipped, and
                // their holes with them.
                if (Compare.NE(0, PolygonOperation.SummaryPolygonArea2D(loops.First())))
                {
                    var tmp = new ClipperPolygon();
                    tmp.Contour.AddRange(loops.First().Select(p => FromPoint(p)));
                    loops.RemoveAt(0);

                    loops.ForEach(p => tmp.Holes.Add(p.Select(c => FromPoint(c)).ToList()));

                    polygons.Add(tmp);
                }
            }

            return polygons;
        }

        /// <summary>
        /// Is two polygon intersect
        /// </summary>
        /// <param name="first">First polygon</param>
        /// <param name="second">Second polygon</param>
        /// <returns></returns>
        private static bool IsIntersect(List<IntPoint> first, List<IntPoint> second)
        {
            var solution = new List<List<IntPoint>>();

            // Clipper returns intersection paths only where the two areas overlap, so a non-empty
            // solution means the contours overlap.
            var c = new Clipper();
            c.AddPath(first, PolyType.ptClip, true);
            c.AddPath(second, PolyType.ptSubject, true);
            c.Execute(ClipType.ctIntersection, solution);

            return solution.Count > 0;
        }

        /// <summary>
        /// Converts back to model units so that the area, and the zero test in
        /// RemoveRedundantVertices, are in real units.
        /// </summary>
        private static double Area(List<IntPoint> points)
        {
            var pointsAugmented = new List<Point>();

            foreach (var item in points)
            {
                var converted = ToPoint(item);
                pointsAugmented.Add(new Point(converted.X, converted.Y));
            }

            return GetArea(pointsAugmented);
        }

        /// <summary>
        /// Вычислить площадь полигона
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        private static double GetArea(List<Point> points)
        {
            var s = 0d;
            // Shoelace sum: for (0,0),(2,0),(0,1) the terms are 0, 2 and 0, so s is 2 and the area
            // is 1. The absolute value makes the result independent of winding.
            for (var i = 0; i < points.Count; i++)
            {
                var next = (i + 1) % points.Count;
                s = s + points[i].X * points[next].Y;
                s = s - points[i].Y * points[next].X;
            }
            return Math.Abs(s / 2);
        }

        /// <summary>
        /// Walks the Clipper tree depth first. Each outer node becomes a new polygon, and each hole
        /// is attached to the polygon of its nearest enclosing outer, given by outerIndex. The root
        /// of a PolyTree has an empty contour, so it adds nothing and passes index 0 to its
        /// children.
        /// </summary>
        private static void PolyNodeToPolygons(List<ClipperPolygon> result, PolyNode node, int outerIndex)
        {
            var childOuterIndex = outerIndex;
            // Holes are reversed when needed so their orientation is opposite to outers; the
            // node's own list is reversed and attached, not a copy.
            if (node.IsHole && node.Contour.Count > 0)
            {
                if (PolygonOperation.GetPolygonOrientation(node.Contour.Select(p => new Point(p.X, p.Y)).ToList()))
                {
                    node.Contour.Reverse();
                }
                result[outerIndex].Holes.Add(node.Contour);
            }
            else if (node.Contour.Count > 0)
            {
                if (!PolygonOperation.GetPolygonOrientation(node.Contour.Select(p => new Point(p.X, p.Y)).ToList()))
                {
                    node.Contour.Reverse();
                }
                result.Add(new ClipperPolygon());
                result.Last().Contour.AddRange(node.Contour);

                // An island inside a hole is a non-hole node, so it starts its own polygon and its
                // holes attach to it.
                childOuterIndex = result.Count - 1;
            }

            foreach (var child in node.Childs)
            {
                PolyNodeToPolygons(result, child, childOuterIndex);
            }
        }

        /// <summary>
        /// Moves the first element to the end maxShift + 1 times, so the list then starts at index
        /// maxShift + 1; [A,B,C,D] with maxShift 1 becomes [C,D,A,B].
        /// </summary>
        private static void Rotate(int maxShift, List<IntPoint> src)
        {
            for (var i = 0; i <= maxShift; i++)
            {
                var last = src[0];
                src.RemoveAt(0);
                src.Add(last);
            }
        }

        /// <summary>
        /// Делает клипинг полигона
        /// </summary>
        /// <param name="polygons">Полигон</param>
        /// <param name="joinTouching">Соединять касающиеся по общему ребру полигоны, а не объединять пересекающиеся</param>
        /// <returns></returns>
        private static List<ClipperPolygon> Clip(List<ClipperPolygon> polygons, bool joinTouching = false)
        {
            var polygonsOld = new List<ClipperPolygon>();
            polygonsOld.Add(polygons[0]);

            // Alias of the same list: polygons is consumed as items move into polygonsOld, which
            // is what ends the outer loop.
            var polygon = polygons;
            polygon.RemoveAt(0);

            var j = 0;

            // polygonsOld[j] is the polygon currently being grown. Each pass tries to absorb every
            // remaining polygon into it.
            while (polygons.Count > 0)
            {
                var merged = false;

                var i = 0;
                while (i < polygon.Count)
                {
                    if (joinTouching)
                    {
                        var joined = new List<ClipperPolygon>();
                        // Joins are tried only for pairs whose areas do not overlap; overlapping
                        // pairs leave joined empty.
                        if (!IsIntersect(polygon[i].Contour, polygonsOld[j].Contour))
                            joined = JoinAlongCommonEdge(polygon[i], polygonsOld[j]);
                        // Two results mean no common edge was found, so the pair stays separate.
                        if (joined.Count > 1 || (joined.Count == 0))
                        {
                            i++;
                            continue;
                        }
                        polygonsOld[j] = joined[0];
                        polygon.RemoveAt(i);
                        merged = true;
                    }
                    else
                    {
                        if (IsIntersect(polygon[i].Contour, polygonsOld[j].Contour))
                        {
                            // A union can split into several polygons. The first replaces the
                            // accumulator, and the rest go back into the pool to be tested again.
                            var unionParts = UnionPolygon(polygon[i], polygonsOld[j]);
                            polygonsOld[j] = unionParts.First();
                            polygon.RemoveAt(i);
                            unionParts.RemoveAt(0);
                            polygon.AddRange(unionParts);
                            merged = true;
                        }
                        else
                        {
                            i++;
                        }
                    }
                }

                // After a merge the accumulator has grown, so polygons skipped earlier in the pass
                // may now touch it and the pass is rerun.
                if (merged) continue;

                // A pass with no merge means the accumulator is finished. The next remaining
                // polygon becomes the new accumulator.
                polygonsOld.Add(polygon[0]);
                polygon.RemoveAt(0);
                j++;
            }

            return polygonsOld.Where(el => el.Contour.Count > 0).ToList();
        }

        /// <summary>
        /// Both contours and holes take part in the union, and the resulting tree is flattened back
        /// into polygons with holes.
        /// </summary>
        private static List<ClipperPolygon> UnionPolygon(ClipperPolygon subject, ClipperPolygon clip)
        {
            //Культурное объединение полигонов, если нужно без новых точек и т.д.

            var solution = new PolyTree();
            var c = new Clipper();
            c.AddPath(clip.Contour, PolyType.ptSubject, true);
            if (clip.Holes.Count > 0)
                c.AddPaths(clip.Holes, PolyType.ptSubject, true);
            c.AddPath(subject.Contour, PolyType.ptClip, true);
            if (subject.Holes.Count > 0)
                c.AddPaths(subject.Holes, PolyType.ptClip, true);
            c.Execute(ClipType.ctUnion, solution);

            var res = new List<ClipperPolygon>();

            PolyNodeToPolygons(res, solution, 0);

            return res;
        }

        /// <summary>
        /// Finds the first edge of subject that matches an edge of clip within IsEqualNear, in
        /// either direction. It then splices the two rings at that edge.
        /// </summary>
        private static List<ClipperPolygon> JoinAlongCommonEdge(ClipperPolygon subject, ClipperPolygon clip)
        {
            var res = new List<ClipperPolygon>();
            var pointers = -1;
            var oldpoint = -1;

            for (var i = 0; i < subject.Contour.Count && pointers == -1; i++)
            {
                var nextPoint = i + 1 < subject.Contour.Count ? i + 1 : 0;
                var newPoint1 = subject.Contour[i];
                var newPoint2 = subject.Contour[nextPoint];

                for (var j = 0; j < clip.Contour.Count && pointers == -1; j++)
                {
                    var nextQPoint = j + 1 == clip.Contour.Count ? 0 : j + 1;
                    var newPoint3 = clip.Contour[j];
                    var newPoint4 = clip.Contour[nextQPoint];
                    // Matching both directions covers neighbours wound the same way, whose shared
                    // edge runs opposite ways, as well as neighbours wound opposite ways.
                    if (IsEqualNear(newPoint3, newPoint1) && IsEqualNear(newPoint4, newPoint2) || IsEqualNear(newPoint3, newPoint2) && IsEqualNear(newPoint4, newPoint1))
                    {

                        pointers = i;
                        oldpoint = j;
                    }
                }
            }

            if (pointers != -1)
            {
                var union = new ClipperPolygon();
                var tmp1 = new List<IntPoint>(subject.Contour);
                var tmp2 = new List<IntPoint>(clip.Contour);
                // Each ring is rotated to start just after its shared edge, so concatenating them
                // walks one ring, crosses the shared edge and walks the other ring. For squares
                // (0,0),(1,0),(1,1),(0,1) and (1,0),(2,0),(2,1),(1,1), with i 1 and j 3, this
                // gives (1,1),(0,1),(0,0),(1,0),(1,0),(2,0),(2,1),(1,1).
                Rotate(pointers, tmp1);
                Rotate(oldpoint, tmp2);
                union.Contour.AddRange(tmp1);
                union.Contour.AddRange(tmp2);
                union.Holes.AddRange(subject.Holes);
                union.Holes.AddRange(clip.Holes);
                // Removes the doubled and collinear points where the rings meet; the example above
                // becomes the rectangle (0,1),(0,0),(2,0),(2,1).
                RemoveRedundantVertices(union.Contour);

                res.Add(union);
            }
            else
            {
                // With no common edge the inputs are returned unchanged as two items, which Clip
                // reads as no join.
                res.Add(subject);
                res.Add(clip);
            }

            return res;
        }
        #endregion

        #region Nested Types

        /// <summary>
        /// Базовый полигон для создания полигона из детали
        /// </summary>
        public class ClipperPolygon
        {
            /// <summary>
            /// Outer contour and hole rings in scaled integer coordinates; the lists are created
            /// once and edited in place by the methods above.
            /// </summary>
            private List<IntPoint> _contour;
            private List<List<IntPoint>> _holes;

            public ClipperPolygon()
            {
                this.Contour = new List<IntPoint>();
                this.Holes = new List<List<IntPoint>>();
            }

            public List<IntPoint> Contour
            {
                get { return _contour; }
                private set { _contour = value; }
            }
            public List<List<IntPoint>> Holes
            {
                get { return _holes; }
                private set { _holes = value; }
            }

            /// <summary>
            /// Copies every point into new lists, so in-place edits on the clone leave the source
            /// polygon unchanged.
            /// </summary>
            public ClipperPolygon Clone()
            {
                var clone = new ClipperPolygon();
                clone.Contour.AddRange(this.Contour.Select(p => new IntPoint(p.X, p.Y)));
                clone.Holes.AddRange(this.Holes.Select(h => h.Select(p => new IntPoint(p.X, p.Y)).ToList()));
                return clone;
            }
        }

        #endregion
    }
}
