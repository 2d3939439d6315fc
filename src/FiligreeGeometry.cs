/*
 * Static geometry helpers for a filigree slab tool on the Tekla Structures API. They pull points
 * from model objects, clip X-ordered point lists between a start plane and an end plane, and
 * derive a slab's plane, coordinate system and span direction from its contour. They also raise or
 * lower polygon corners to heights found by intersecting neighbouring part or filler solids,
 * insert cut and fitting booleans, draw debug graphics, parse text lists and combine up to six
 * slab definitions. ComputeSlabPlane drives ComputeEdgePlane, FindFirstPointBelow,
 * ReduceToFourPoints and AdjustEndHeights in that order. Most helpers change the lists and Point
 * objects passed in rather than copying them.
 */
using System;
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using System.Linq;
using System.Windows.Forms;
using cs_net_lib;
using static cs_net_lib.Intersect;
using ObnoLia;
using Constants = ObnoLia.Constants;

internal static class FiligreeGeometry
{
    /// <summary>
    /// Beams and control lines give two points, polybeams and contour plates give their contour
    /// points in contour order, and a control point gives one point. Any other object type gives an
    /// empty list, so callers must handle a count of zero.
    /// </summary>
    public static List<Point> GetObjectPoints(ModelObject modelObject)
    {
        List<Point> list = new List<Point>();
        if (modelObject as Beam != null)
        {
            Beam beam = modelObject as Beam;
            list.Add(beam.StartPoint);
            list.Add(beam.EndPoint);
        }
        else if (modelObject is PolyBeam)
        {
            PolyBeam polyBeam = modelObject as PolyBeam;
            for (int i = 0; i < polyBeam.Contour.ContourPoints.Count; i++)
            {
                // ContourPoint derives from Point, so the cast keeps each element rather than
                // producing null.
                list.Add(polyBeam.Contour.ContourPoints[i] as Point);
            }
        }
        else if (modelObject is ContourPlate)
        {
            ContourPlate contourPlate = modelObject as ContourPlate;
            for (int j = 0; j < contourPlate.Contour.ContourPoints.Count; j++)
            {
                list.Add(contourPlate.Contour.ContourPoints[j] as Point);
            }
        }
        else if (modelObject is ControlLine)
        {
            ControlLine controlLine = modelObject as ControlLine;
            list.Add(controlLine.Line.Point1);
            list.Add(controlLine.Line.Point2);
        }
        else if (modelObject is ControlPoint)
        {
            list.Add((modelObject as ControlPoint).Point);
        }
        return list;
    }

    /// <summary>
    /// Clips an X-ordered point list at startPlane on its low-X end and at endPlane on its high-X
    /// end, and returns the same list instance after duplicate removal. The X range of bounds,
    /// widened by 100 on each side, only decides which leading or trailing points may be dropped
    /// before the real cut. With cutPairs the list is treated as two strands: the segments 0-1 and
    /// 2-3 (and the last four points at the end) are each clipped by moving a point onto the plane
    /// instead of removing points.
    /// </summary>
    public static List<Point> TrimPolygonToBounds(List<Point> points, double yOffset, GeometricPlane startPlane, GeometricPlane endPlane, bool cutPairs, Constants.PolygonProperties bounds)
    {
        // Widening by 100 means points up to 100 beyond the bounds are never dropped outright and
        // are only handled by the plane cut.
        double maxLimit = bounds.maxX + 100.0;
        double minLimit = bounds.minX - 100.0;
        if (points.Count > 0 && Compare.NZ(yOffset))
        {
            // This writes into the caller's Point objects, so the Y shift shows through every
            // other reference to these points.
            points.ForEach(delegate(Point point)
            {
                point.Y += yOffset;
            });
        }
        Point cut = null;
        Point pairCut = null;
        if (points.Count > 1)
        {
            // The Count > 2 guard leaves at least two points for the segment intersections below.
            // Example with bounds.minX = 0 and a start plane at X = 0: X values -500, -300, 50,
            // 200 lose -500, then the loop stops because 50 is not below -100.
            while (points.Count > 2 && Compare.LT(points[0].X, minLimit) && Compare.LT(points[1].X, minLimit))
            {
                cut = Intersection.LineToPlane(new Line(points[0], points[1]), startPlane);
                // If the plane meets the first segment at or before one of its two points, the
                // segment straddles the plane and must be clipped rather than dropped.
                if (cut != null && (!Compare.LT(points[0].X, cut.X) || !Compare.LT(points[1].X, cut.X)))
                {
                    break;
                }
                points.RemoveAt(0);
            }
            // LineToPlane gives null when no intersection is found, and then the start side is
            // left uncut.
            cut = Intersection.LineToPlane(new Line(points[0], points[1]), startPlane);
            if (cutPairs && points.Count > 7)
            {
                // The second strand is cut only when there are more than seven points.
                pairCut = Intersection.LineToPlane(new Line(points[2], points[3]), startPlane);
            }
        }
        else if (points.Count == 1)
        {
            // With one point, a line running 100 along +X through it is intersected with the
            // plane.
            cut = Intersection.LineToPlane(new Line(points[0], new Point(points[0].X + 100.0, points[0].Y, points[0].Z)), startPlane);
        }
        if (cut != null && points.Count > 1)
        {
            if (!cutPairs)
            {
                // Continuing the example above, -300 is removed and the cut point at X = 0 is
                // inserted, giving 0, 50, 200.
                while (points.Count > 0 && Compare.LT(points[0].X, cut.X))
                {
                    points.RemoveAt(0);
                }
                points.Insert(0, cut);
            }
            else
            {
                // In pair mode, point 0 is moved onto the cut only if it lies before the cut. The
                // point count stays the same, so the strand indices stay valid.
                if (Compare.LT(points[0].X, cut.X))
                {
                    // If point 1 already sits on the cut, moving point 0 there would give a
                    // zero-length segment, so point 1 is first pushed one segment length further
                    // along.
                    if (object.Equals(points[1], cut))
                    {
                        Vector vector = new Vector(points[1] - points[0]);
                        points[1] = points[1] + vector;
                    }
                    points[0] = new Point(cut);
                }
                if (points.Count > 7 && pairCut != null && Compare.LT(points[2].X, pairCut.X))
                {
                    if (object.Equals(points[3], pairCut))
                    {
                        Vector vector2 = new Vector(points[3] - points[2]);
                        points[3] = points[3] + vector2;
                    }
                    points[2] = new Point(pairCut);
                }
            }
        }
        cut = null;
        pairCut = null;
        if (points.Count > 1)
        {
            // This mirrors the start-side loop: trailing points are dropped while the last two
            // both lie beyond maxLimit and the end plane does not fall between them.
            while (points.Count > 2 && Compare.GT(points[points.Count - 2].X, maxLimit) && Compare.GT(points[points.Count - 1].X, maxLimit))
            {
                cut = Intersection.LineToPlane(new Line(points[points.Count - 2], points[points.Count - 1]), endPlane);
                if (cut != null && (!Compare.GT(points[points.Count - 2].X, cut.X) || !Compare.GT(points[points.Count - 1].X, cut.X)))
                {
                    break;
                }
                points.RemoveAt(points.Count - 1);
            }
            cut = Intersection.LineToPlane(new Line(points[points.Count - 2], points[points.Count - 1]), endPlane);
            if (cutPairs && points.Count > 7)
            {
                // At the tail, the second strand is the segment between the third-last and
                // fourth-last points.
                pairCut = Intersection.LineToPlane(new Line(points[points.Count - 3], points[points.Count - 4]), endPlane);
            }
        }
        else if (points.Count == 1)
        {
            cut = Intersection.LineToPlane(new Line(points[0], new Point(points[0].X + 100.0, points[0].Y, points[0].Z)), endPlane);
        }
        if (cut != null)
        {
            if (!cutPairs)
            {
                // With no pair mode, every trailing point past the cut is removed and the cut is
                // appended. For a single point this can replace that point with the cut.
                while (points.Count > 0 && Compare.GT(points[points.Count - 1].X, cut.X))
                {
                    points.RemoveAt(points.Count - 1);
                }
                points.Add(cut);
            }
            else
            {
                if (Compare.GT(points[points.Count - 1].X, cut.X))
                {
                    // This is the tail version of the zero-length guard: the second-last point is
                    // pushed back along the segment before the last point is moved onto the cut.
                    if (points.Count > 1 && object.Equals(points[points.Count - 2], cut))
                    {
                        Vector vector3 = new Vector(points[points.Count - 2] - points[points.Count - 1]);
                        int index = points.Count - 2;
                        points[index] = points[index] + vector3;
                    }
                    points[points.Count - 1] = new Point(cut);
                }
                if (points.Count > 7 && pairCut != null && Compare.GT(points[points.Count - 3].X, pairCut.X))
                {
                    if (object.Equals(points[points.Count - 4], pairCut))
                    {
                        Vector vector4 = new Vector(points[points.Count - 4] - points[points.Count - 3]);
                        int index2 = points.Count - 4;
                        points[index2] = points[index2] + vector4;
                    }
                    points[points.Count - 3] = new Point(pairCut);
                }
            }
        }
        // Moving points onto cuts can create coincident points, which are removed here.
        PolygonGeometry.RemoveDuplicatePoints(ref points);
        return points;
    }

    /// <summary>
    /// Intersects the infinite line through start and end with the plane. The hit is kept only if
    /// Geo.IsPointInLineSegment2D places it on the segment in 2D; otherwise null is returned.
    /// </summary>
    public static Point GetSegmentPlaneIntersection(Point start, Point end, GeometricPlane plane, bool checkSegment)
    {
        Point result = null;
        Point point = Intersection.LineToPlane(new Line(start, end), plane);
        if (point != null && Geo.IsPointInLineSegment2D(start, end, point))
        {
            result = point;
        }
        return result;
    }

    /// <summary>
    /// Returns the index of the point just before the first point, from index 1 on, whose X is at
    /// or past point.X. That is the start of the segment spanning that X in an X-ordered list.
    /// Example: X values 0, 100, 200 and point.X = 150 give 1. point.X = 500 finds nothing and
    /// gives 0, which wrap turns into 2. An empty list gives -1.
    /// </summary>
    public static int FindCrossingIndex(Point point, List<Point> points, bool wrap = false)
    {
        int index = 0;
        if (points.Count <= 0)
        {
            return -1;
        }
        for (int i = 1; i < points.Count; i++)
        {
            if (Compare.GE(points[i].X, point.X))
            {
                index = i - 1;
                break;
            }
        }
        // Index 0 results both when nothing was found and when the crossing is at index 1; wrap
        // maps both cases to the last index.
        if (wrap && index == 0)
        {
            index = points.Count - 1;
        }
        return index;
    }

    /// <summary>
    /// Finds the slab's plane, its local coordinate system and its span direction from the contour
    /// points. Defaults are a horizontal plane and an X/Y system at the first point, or at
    /// secondPlane's origin when there are no points, with direction +X. Four or more points take
    /// the edge-based path, which can reduce the points to four and adjust their heights. Exactly
    /// three points use the triangle directly. One or two points keep the defaults.
    /// </summary>
    public static GeometricPlane ComputeSlabPlane(GeometricPlane firstPlane, GeometricPlane secondPlane, List<Point> points, out CoordinateSystem coordinateSystem, out Vector direction, Part rightPart, Part leftPart, Model model, bool reversed)
    {
        GeometricPlane geometricPlane = new GeometricPlane();
        coordinateSystem = new CoordinateSystem();
        direction = new Vector(1.0, 0.0, 0.0);
        Vector defaultDirection = direction;
        GeometricPlane defaultPlane = new GeometricPlane(secondPlane.Origin, new Vector(0.0, 0.0, 1.0));
        CoordinateSystem defaultSystem = new CoordinateSystem(secondPlane.Origin, direction, new Vector(0.0, 1.0, 0.0));
        if (points.Count > 0)
        {
            defaultPlane = new GeometricPlane(points[0], new Vector(0.0, 0.0, 1.0));
            defaultSystem = new CoordinateSystem(points[0], direction, new Vector(0.0, 1.0, 0.0));
        }
        if (points.Count > 3)
        {
            // Ties go to the later index because the comparison is less-or-equal.
            int lowestIndex = 0;
            for (int i = 1; i < points.Count; i++)
            {
                if (Compare.LE(points[i].Z, points[lowestIndex].Z))
                {
                    lowestIndex = i;
                }
            }
            CoordinateSystem edgeSystem;
            Vector edgeDirection;
            GeometricPlane edgePlane = ComputeEdgePlane(firstPlane, secondPlane, points, lowestIndex, out edgeSystem, out edgeDirection);
            if (edgeSystem != null)
            {
                // If any point lies below the system built from the lowest point, the plane is
                // rebuilt from the first such point. This keeps all points on or above the chosen
                // edge.
                int belowIndex = FindFirstPointBelow(points, edgeSystem, model);
                if (lowestIndex != belowIndex && belowIndex >= 0)
                {
                    edgePlane = ComputeEdgePlane(firstPlane, secondPlane, points, belowIndex, out edgeSystem, out edgeDirection);
                    lowestIndex = belowIndex;
                }
                // && binds tighter than ||. The effect is that AxisX is flipped to point toward -X
                // when reversed and toward +X otherwise. An AxisX with an X component of zero is
                // never flipped.
                if (Compare.GT(edgeSystem.AxisX.X, 0.0) && reversed || (Compare.LT(edgeSystem.AxisX.X, 0.0) && !reversed))
                {
                    edgeSystem.AxisX *= -1.0;
                }
                geometricPlane = edgePlane;
                coordinateSystem = edgeSystem;
                direction = edgeDirection;
            }
            if (points.Count > 4)
            {
                // Extra points are removed so the rest of the code can index exactly four corners.
                ReduceToFourPoints(ref points, edgeSystem, model);
            }
            // AdjustEndHeights runs only when exactly four points remain, thanks to
            // short-circuiting. It rewrites corner Z values in place, so a true result forces the
            // plane to be rebuilt from the moved corners.
            if (points.Count == 4 && AdjustEndHeights(ref points, rightPart, leftPart, model, reversed, geometricPlane, edgeSystem))
            {
                int belowIndex2 = FindFirstPointBelow(points, edgeSystem, model);
                if (lowestIndex != belowIndex2 && belowIndex2 >= 0)
                {
                    lowestIndex = belowIndex2;
                }
                edgePlane = ComputeEdgePlane(firstPlane, secondPlane, points, lowestIndex, out edgeSystem, out edgeDirection);
                if (Compare.GT(edgeSystem.AxisX.X, 0.0) && reversed || (Compare.LT(edgeSystem.AxisX.X, 0.0) && !reversed))
                {
                    edgeSystem.AxisX *= -1.0;
                }
                geometricPlane = edgePlane;
                coordinateSystem = edgeSystem;
                direction = edgeDirection;
            }
        }
        else if (points.Count == 3)
        {
            // In the three-point case both edges run from the middle point. The reference corner
            // is the one whose edge has the larger |X| component; both sides are scaled by 100
            // before the tolerant comparison.
            Vector firstAxis = new Vector(points[0] - points[1]);
            Vector secondAxis = new Vector(points[2] - points[1]);
            firstAxis.Normalize();
            secondAxis.Normalize();
            int referenceIndex;
            if (Compare.GT(Math.Abs(firstAxis.X * 100.0), Math.Abs(secondAxis.X * 100.0)))
            {
                referenceIndex = 0;
            }
            else
            {
                referenceIndex = 2;
            }
            geometricPlane = new GeometricPlane(new Point(points[1]), firstAxis, secondAxis);
            firstAxis = new Vector(Intersection.PlaneToPlane(geometricPlane, firstPlane).Direction);
            direction = new Vector(firstAxis);
            Line line = Intersection.PlaneToPlane(geometricPlane, secondPlane);
            secondAxis = new Vector(line.Direction);
            // The foot point is the line origin plus the dot-product distance along the line
            // direction. firstAxis then runs from that foot to the reference corner.
            double distance = secondAxis.Dot(new Vector(points[referenceIndex] - line.Origin));
            Point point = new Point(line.Origin + distance * secondAxis);
            firstAxis = new Vector(points[referenceIndex] - point);
            firstAxis.Normalize();
            secondAxis.Normalize();
            // If firstAxis collapsed to zero or matches the second axis in either sense, it cannot
            // span a plane with it. The direction from the firstPlane intersection is used
            // instead.
            if (firstAxis.Equals(new Vector()) || firstAxis.Equals(secondAxis) || firstAxis.Equals(secondAxis * -1.0))
            {
                firstAxis = direction;
            }
            firstAxis.Normalize();
            coordinateSystem = new CoordinateSystem(new Point(points[1]), firstAxis, secondAxis);
            geometricPlane = new GeometricPlane(new Point(points[1]), firstAxis, secondAxis);
        }
        // If direction ended up as the zero vector, all three outputs go back to the defaults set
        // up at the start.
        if (new Point(direction) == new Point(new Vector()))
        {
            direction = defaultDirection;
            geometricPlane = defaultPlane;
            coordinateSystem = defaultSystem;
        }
        return geometricPlane;
    }

    /// <summary>
    /// Builds a plane from three consecutive points, starting one after startIndex and wrapping
    /// around the list, with the middle one as the corner. Example with four points and startIndex
    /// 3: next 0, corner 1, after 2. The axes are then refined from the lines where this plane
    /// meets firstPlane and secondPlane. If either intersection is null, coordinateSystem stays
    /// null, direction stays +X, and the plane through the three points is returned.
    /// </summary>
    public static GeometricPlane ComputeEdgePlane(GeometricPlane firstPlane, GeometricPlane secondPlane, List<Point> points, int startIndex, out CoordinateSystem coordinateSystem, out Vector direction)
    {
        coordinateSystem = null;
        direction = new Vector(1.0, 0.0, 0.0);
        int nextIndex = (startIndex + 1) % points.Count;
        int cornerIndex = (startIndex + 2) % points.Count;
        int afterIndex = (startIndex + 3) % points.Count;
        Vector firstAxis = new Vector(points[nextIndex] - points[cornerIndex]);
        Vector secondAxis = new Vector(points[afterIndex] - points[cornerIndex]);
        firstAxis.Normalize();
        secondAxis.Normalize();
        int referenceIndex;
        // The reference point is the neighbour whose edge from the corner has the larger |X|
        // component. It fixes which side firstAxis points to after the projection below.
        if (Compare.GT(Math.Abs(firstAxis.X * 100.0), Math.Abs(secondAxis.X * 100.0)))
        {
            referenceIndex = nextIndex;
        }
        else
        {
            referenceIndex = afterIndex;
        }
        GeometricPlane geometricPlane = new GeometricPlane(new Point(points[cornerIndex]), firstAxis, secondAxis);
        Line line = Intersection.PlaneToPlane(geometricPlane, firstPlane);
        if (line != null)
        {
            firstAxis = new Vector(line.Direction);
            direction = new Vector(firstAxis);
            Line line2 = Intersection.PlaneToPlane(geometricPlane, secondPlane);
            if (line2 != null)
            {
                secondAxis = new Vector(line2.Direction);
                double distance = secondAxis.Dot(new Vector(points[referenceIndex] - line2.Origin));
                Point point = new Point(line2.Origin + distance * secondAxis);
                firstAxis = new Vector(points[referenceIndex] - point);
                firstAxis.Normalize();
                secondAxis.Normalize();
                if (firstAxis.Equals(new Vector()) || firstAxis.Equals(secondAxis) || firstAxis.Equals(secondAxis * -1.0))
                {
                    firstAxis = direction;
                }
                firstAxis.Normalize();
                coordinateSystem = new CoordinateSystem(new Point(points[cornerIndex]), firstAxis, secondAxis);
                geometricPlane = new GeometricPlane(new Point(points[cornerIndex]), firstAxis, secondAxis);
            }
        }
        return geometricPlane;
    }

    /// <summary>
    /// For each polygon edge, from the previous vertex to the current one, builds a plane at the
    /// current vertex with AxisX along the edge and a vertical AxisY. It then inserts a Fitting, a
    /// CutPlane or nothing, with the beam as father. The polygon is treated as closed, so vertex 0
    /// pairs with the last vertex.
    /// </summary>
    public static void InsertCutBooleans(ref Beam beam, List<Point> polygon, Point start, Point end)
    {
        int axisSign = -1;
        Vector vector = new Vector(end - start);
        // Both this vector and the plane's AxisX are scaled to length 100, so the parallel check
        // below compares vectors of the same length.
        vector.Normalize(100.0);
        // The fitting AxisY points down (-Z) unless the beam's position plane is RIGHT. Cut planes
        // take their vertical sign from the polygon orientation instead.
        if (beam.Position.Plane == Position.PlaneEnum.RIGHT)
        {
            axisSign = 1;
        }
        int orientation = -1;
        if (PolygonOperation.GetPolygonOrientation(polygon))
        {
            orientation = 1;
        }
        for (int i = 0; i < polygon.Count; i++)
        {
            int index = i - 1;
            if (i == 0)
            {
                index = polygon.Count - 1;
            }
            Plane plane = new Plane();
            Fitting fitting = new Fitting();
            CutPlane cutPlane = new CutPlane();
            plane.Origin = polygon[i];
            plane.AxisX = new Vector(polygon[index] - polygon[i]);
            plane.AxisY = new Vector(0.0, 0.0, axisSign * 100);
            plane.AxisX.Normalize(100.0);
            bool currentAligned = IsAtSegmentEnd(polygon[i], beam.StartPoint, beam.EndPoint);
            bool previousAligned = IsAtSegmentEnd(polygon[index], beam.StartPoint, beam.EndPoint);
            // An edge with exactly one end at a beam end point (matched in XY) becomes a fitting,
            // except when the polygon is a triangle.
            if ((currentAligned && !previousAligned) || (!currentAligned && previousAligned))
            {
                if (polygon.Count != 3)
                {
                    fitting.Plane = plane;
                    fitting.Father = beam;
                    fitting.Insert();
                    continue;
                }
            }
            // Skipped edges are those with both ends at beam end points, and, in non-triangles,
            // edges not parallel to the beam that are not steep in Y. Steep means |Y| above 1.5 ×
            // |X|: an AxisX of (60, 80, 0) is skipped since 80 ≤ 90, while (30, 95.4, 0) gets a
            // cut.
            if ((currentAligned && previousAligned) || (!plane.AxisX.Equals(vector) && !plane.AxisX.Equals(vector * -1.0) && polygon.Count != 3 && !Compare.GT(Math.Abs(plane.AxisX.Y), Math.Abs(plane.AxisX.X) * 1.5)))
            {
                continue;
            }
            plane.AxisY = new Vector(0.0, 0.0, orientation * 100);
            cutPlane.Plane = plane;
            cutPlane.Father = beam;
            cutPlane.Insert();
        }
    }

    /// <summary>
    /// Maps 0 to 3 onto FRONT, TOP, BACK and BELOW; any other value gives FRONT.
    /// </summary>
    public static Position.RotationEnum ToRotation(int value)
    {
        Position.RotationEnum result = Position.RotationEnum.FRONT;
        switch (value)
        {
            case 0:
                result = Position.RotationEnum.FRONT;
                break;
            case 1:
                result = Position.RotationEnum.TOP;
                break;
            case 2:
                result = Position.RotationEnum.BACK;
                break;
            case 3:
                result = Position.RotationEnum.BELOW;
                break;
        }
        return result;
    }

    /// <summary>
    /// Compares only X and Y against the segment's end point, then its start point; Z is ignored.
    /// </summary>
    public static bool IsAtSegmentEnd(Point point, Point start, Point end)
    {
        if (Compare.EQ(point.X, end.X) && Compare.EQ(point.Y, end.Y))
        {
            return true;
        }
        if (Compare.EQ(point.X, start.X))
        {
            return Compare.EQ(point.Y, start.Y);
        }
        return false;
    }

    /// <summary>
    /// True when any vertex lies within 2.5 of the point, measured in the XY plane with Z dropped.
    /// </summary>
    public static bool IsNearPolygonPoint(List<Point> polygon, Point point)
    {
        bool result = false;
        for (int i = 0; i < polygon.Count; i++)
        {
            double tolerance = 2.5;
            if (Compare.LE(Distance.PointToPoint(new Point(point.X, point.Y), new Point(polygon[i].X, polygon[i].Y)), tolerance))
            {
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Moves polygon corner heights onto filler solids beside the slab and reports which corner
    /// pairs moved. The polygon needs at least four points. Each of rightIndices and leftIndices
    /// needs at least two index lists: element 0 selects fillers for side 0-1 and element 1 for
    /// side 2-3. Hits are taken from planes along both sides, plus lines or a plane along edge 0-3
    /// or edge 1-2. A Right list ignores left fillers, and a Left list ignores right fillers.
    /// </summary>
    public static Constants.MoveSide AdjustFillerHeights(ref List<Point> polygon, List<Constants.FillerObject> rightFillers, List<Constants.FillerObject> leftFillers, Model model, bool reversed, GeometricPlane plane, FiligreeObject.ListType listType, bool checkHeights, List<List<int>> rightIndices, List<List<int>> leftIndices)
    {
        PlaneSolidIntersect planeSolidIntersect = new PlaneSolidIntersect(model);
        LineSolidIntersect lineSolidIntersect = new LineSolidIntersect(model);
        List<Point> leftHits = new List<Point>();
        List<Point> rightHits = new List<Point>();
        // 1000 along the plane normal gives the third point of each side plane and the length of
        // each probe line.
        Vector offset = 1000.0 * plane.Normal;
        bool useFirstEdge = reversed ? listType == FiligreeObject.ListType.Right : listType == FiligreeObject.ListType.Left;
        Constants.MoveSide result = Constants.MoveSide.Nothing;
        if (listType != FiligreeObject.ListType.Right && leftFillers.Count > 0)
        {
            leftHits.AddRange(GetFillerSideHits(planeSolidIntersect, offset, polygon, GetFillerParts(leftFillers, leftIndices[0]), GetFillerParts(leftFillers, leftIndices[1])));
            // Left fillers are probed along edge 0-3 when a Main list is reversed, or when
            // useFirstEdge holds; otherwise along edge 1-2. Right fillers use 0-3 for a Main list
            // that is not reversed.
            if ((reversed && listType == FiligreeObject.ListType.Main) || useFirstEdge)
            {
                leftHits.AddRange(GetFillerEdgeHits(lineSolidIntersect, planeSolidIntersect, offset, polygon[0], polygon[3], GetFillerParts(leftFillers, leftIndices[0])));
            }
            else
            {
                leftHits.AddRange(GetFillerEdgeHits(lineSolidIntersect, planeSolidIntersect, offset, polygon[1], polygon[2], GetFillerParts(leftFillers, leftIndices[1])));
            }
        }
        if (listType != FiligreeObject.ListType.Left && rightFillers.Count > 0)
        {
            rightHits.AddRange(GetFillerSideHits(planeSolidIntersect, offset, polygon, GetFillerParts(rightFillers, rightIndices[0]), GetFillerParts(rightFillers, rightIndices[1])));
            if ((!reversed && listType == FiligreeObject.ListType.Main) || useFirstEdge)
            {
                rightHits.AddRange(GetFillerEdgeHits(lineSolidIntersect, planeSolidIntersect, offset, polygon[0], polygon[3], GetFillerParts(rightFillers, rightIndices[0])));
            }
            else
            {
                rightHits.AddRange(GetFillerEdgeHits(lineSolidIntersect, planeSolidIntersect, offset, polygon[1], polygon[2], GetFillerParts(rightFillers, rightIndices[1])));
            }
        }
        // At least two hits on one side are needed before any height is changed.
        if (leftHits.Count < 2 && rightHits.Count < 2)
        {
            return result;
        }
        Constants.PolygonProperties polygonProperties = PolygonGeometry.GetPolygonBounds(polygon);
        double leftZ = 0.0;
        double rightZ = 0.0;
        double leftPositiveZ = double.MaxValue;
        double rightPositiveZ = double.MaxValue;
        bool leftOnZero = false;
        bool rightOnZero = false;
        for (int i = 0; i < leftHits.Count; i++)
        {
            // Hits count if their Y lies in the polygon's Y range or within
            // Constants.MaxIntersectDistance of either end of it.
            bool inside = Compare.IE(leftHits[i].Y, polygonProperties.minY, polygonProperties.maxY);
            bool near = false;
            if (!inside)
            {
                near = PolygonGeometry.IsWithinTolerance(leftHits[i].Y, polygonProperties.minY, Constants.MaxIntersectDistance);
                near |= PolygonGeometry.IsWithinTolerance(leftHits[i].Y, polygonProperties.maxY, Constants.MaxIntersectDistance);
            }
            if (inside || near)
            {
                if (Compare.LT(leftHits[i].Z, 0.0))
                {
                    if (Compare.LT(leftHits[i].Z, leftZ))
                    {
                        leftZ = leftHits[i].Z;
                    }
                }
                else if (Compare.GT(leftHits[i].Z, 0.0) && Compare.LT(leftHits[i].Z, leftPositiveZ))
                {
                    leftPositiveZ = leftHits[i].Z;
                }
                else if (Compare.ZR(leftHits[i].Z))
                {
                    leftOnZero = true;
                }
            }
        }
        // The lowest negative Z wins. If there was none and no hit sat exactly at zero, the
        // smallest positive Z is used. Examples: hits at 30, -5 and -20 give -20; hits at 30 and
        // 12 give 12; hits at 30 and 0 give 0, which leaves the corners unchanged.
        if (Compare.ZR(leftZ) && !leftOnZero && Compare.NE(leftPositiveZ, double.MaxValue))
        {
            leftZ = leftPositiveZ;
        }
        // A Left list lifts all four corners. Otherwise left hits move corners 0 and 3 when
        // reversed, or 1 and 2 when not.
        if (Compare.NZ(leftZ) && listType != FiligreeObject.ListType.Right)
        {
            if (listType == FiligreeObject.ListType.Left)
            {
                polygon[0].Z = leftZ;
                polygon[3].Z = leftZ;
                polygon[1].Z = leftZ;
                polygon[2].Z = leftZ;
                result = Constants.MoveSide.Both;
            }
            else if (reversed)
            {
                polygon[0].Z = leftZ;
                polygon[3].Z = leftZ;
                result = Constants.MoveSide.Move03;
            }
            else
            {
                polygon[1].Z = leftZ;
                polygon[2].Z = leftZ;
                result = Constants.MoveSide.Move12;
            }
        }
        for (int j = 0; j < rightHits.Count; j++)
        {
            bool inside = Compare.IE(rightHits[j].Y, polygonProperties.minY, polygonProperties.maxY);
            bool near = false;
            if (!inside)
            {
                near = PolygonGeometry.IsWithinTolerance(rightHits[j].Y, polygonProperties.minY, Constants.MaxIntersectDistance);
                near |= PolygonGeometry.IsWithinTolerance(rightHits[j].Y, polygonProperties.maxY, Constants.MaxIntersectDistance);
            }
            if (inside || near)
            {
                if (Compare.LT(rightHits[j].Z, 0.0))
                {
                    if (Compare.LT(rightHits[j].Z, rightZ))
                    {
                        rightZ = rightHits[j].Z;
                    }
                }
                else if (Compare.GT(rightHits[j].Z, 0.0) && Compare.LT(rightHits[j].Z, rightPositiveZ))
                {
                    rightPositiveZ = rightHits[j].Z;
                }
                else if (Compare.ZR(rightHits[j].Z))
                {
                    rightOnZero = true;
                }
            }
        }
        if (Compare.ZR(rightZ) && !rightOnZero && Compare.NE(rightPositiveZ, double.MaxValue))
        {
            rightZ = rightPositiveZ;
        }
        // Right hits move the corner pair opposite to the one the left side uses. If the left side
        // already moved the other pair, the result becomes Both.
        if (Compare.NZ(rightZ) && listType != FiligreeObject.ListType.Left)
        {
            if (listType == FiligreeObject.ListType.Right)
            {
                polygon[0].Z = rightZ;
                polygon[3].Z = rightZ;
                polygon[1].Z = rightZ;
                polygon[2].Z = rightZ;
                result = Constants.MoveSide.Both;
            }
            else if (reversed)
            {
                polygon[1].Z = rightZ;
                polygon[2].Z = rightZ;
                if (result == Constants.MoveSide.Move03)
                {
                    result = Constants.MoveSide.Both;
                }
                else
                {
                    result = Constants.MoveSide.Move12;
                }
            }
            else
            {
                polygon[0].Z = rightZ;
                polygon[3].Z = rightZ;
                if (result == Constants.MoveSide.Move12)
                {
                    result = Constants.MoveSide.Both;
                }
                else
                {
                    result = Constants.MoveSide.Move03;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Classifies point.X against an X-ordered list that has at least two points. Inside the
    /// first-to-last range there is no cut, unless checkEnds is set and X equals the first or last
    /// X. Example with X values 0, 100, 200: 250 gives CutEndPlane and -10 gives CutStartPlane.
    /// </summary>
    public static Constants.CutWithPlane GetCutWithPlane(Point point, List<Point> points, bool checkEnds = false)
    {
        Constants.CutWithPlane result = Constants.CutWithPlane.NoCut;
        bool inside = Compare.IE(point.X, points[0].X, points[points.Count - 1].X);
        if (inside)
        {
            if (checkEnds && Compare.EQ(point.X, points[0].X))
            {
                result = Constants.CutWithPlane.CutStartPlane;
            }
            else
            {
                if (checkEnds && (Compare.EQ(point.X, points[points.Count - 1].X)))
                {
                    result = Constants.CutWithPlane.CutEndPlane;
                }
            }
        }
        else
        {
            if (Compare.GT(point.X, points[points.Count - 1].X))
            {
                result = Constants.CutWithPlane.CutEndPlane;
            }
            else
            {
                // Reached only when X is below the first point, so this branch can only match when
                // the second-last X is also below the first.
                if (Compare.GT(point.X, points[points.Count - 2].X))
                {
                    result = Constants.CutWithPlane.CutEndPlane;
                }
                else
                {
                    if (Compare.LT(point.X, points[0].X) || Compare.LT(point.X, points[1].X))
                    {
                        result = Constants.CutWithPlane.CutStartPlane;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Keeps the points whose X falls between the outer or inner end X values of either list, using
    /// IsBetweenEnds. Each of the two lists needs at least two points. The result is a new list
    /// holding the same Point objects.
    /// </summary>
    public static List<Point> FilterPointsInBounds(List<Point> points, List<Point> wholeSlab, List<Point> currentKickers)
    {
        List<Point> list = new List<Point>();
        points.ForEach(delegate(Point point)
        {
            if (IsBetweenEnds(point, wholeSlab) || IsBetweenEnds(point, currentKickers))
            {
                list.Add(point);
            }
        });
        return list;
    }

    /// <summary>
    /// Only widens bounds to take in the points and never shrinks them, so the caller must seed the
    /// bounds before the first call. With zOnly, only minZ and maxZ are touched. An empty list
    /// leaves bounds unchanged.
    /// </summary>
    public static void UpdateBounds(List<Point> points, ref Constants.PolygonProperties bounds, bool zOnly = false)
    {
        Constants.PolygonProperties current = zOnly ? PolygonGeometry.GetZBounds(points) : PolygonGeometry.GetPolygonBounds(points);
        if (points.Count <= 0)
        {
            return;
        }
        if (!zOnly)
        {
            if (Compare.LT(current.minX, bounds.minX))
            {
                bounds.minX = current.minX;
            }
            if (Compare.LT(current.minY, bounds.minY))
            {
                bounds.minY = current.minY;
            }
            if (Compare.GT(current.maxX, bounds.maxX))
            {
                bounds.maxX = current.maxX;
            }
            if (Compare.GT(current.maxY, bounds.maxY))
            {
                bounds.maxY = current.maxY;
            }
        }
        if (Compare.LT(current.minZ, bounds.minZ))
        {
            bounds.minZ = current.minZ;
        }
        if (Compare.GT(current.maxZ, bounds.maxZ))
        {
            bounds.maxZ = current.maxZ;
        }
    }

    /// <summary>
    /// Draws each point labelled with its list index. Points beyond threshold are red: X above
    /// threshold, or X below it when reversed. The rest are green.
    /// </summary>
    public static void DrawPoints(List<Point> points, double threshold, bool reversed)
    {
        int pointsDrawn = 0;
        points.ForEach(delegate(Point point)
        {
            Color color;
            if (reversed)
            {
                if (Compare.LT(point.X, threshold))
                {
                    color = new Color(1.0, 0.0, 0.0);
                }
                else
                {
                    color = new Color(0.0, 1.0, 0.0);
                }
            }
            else if (Compare.GT(point.X, threshold))
            {
                color = new Color(1.0, 0.0, 0.0);
            }
            else
            {
                color = new Color(0.0, 1.0, 0.0);
            }
            UI.DrawPoint(point, pointsDrawn.ToString(), color);
            pointsDrawn++;
        });
    }

    /// <summary>
    /// Draws a closed outline: consecutive segments, then a closing segment from the last point
    /// back to the first. A null list or fewer than two points draws nothing.
    /// </summary>
    public static void DrawPolygon(List<Point> points, Color color = null)
    {
        if (points == null)
        {
            return;
        }
        if (points.Count < 2)
        {
            return;
        }
        Point previous = points[0];
        Point current = null;
        for (int i = 1; i < points.Count; i++)
        {
            if (previous != null)
            {
                current = points[i];
                DrawLineSegment(new LineSegment(previous, current), color);
                previous = current;
            }
        }
        DrawLineSegment(new LineSegment(current, points[0]), color);
    }

    /// <summary>
    /// Each filler keeps its part together with the minimum and maximum points of the part's solid.
    /// FindFillerIndices later matches X positions against these.
    /// </summary>
    public static List<Constants.FillerObject> CreateFillers(List<Part> parts)
    {
        List<Constants.FillerObject> list = new List<Constants.FillerObject>();
        parts.ForEach(delegate(Part part)
        {
            Constants.FillerObject item = default(Constants.FillerObject);
            item.Part = part;
            Solid solid = part.GetSolid();
            item.minimumPoint = solid.MinimumPoint;
            item.maximumPoint = solid.MaximumPoint;
            list.Add(item);
        });
        return list;
    }

    /// <summary>
    /// Returns the fillers whose X extent contains x. When none does, index 0 is returned, so the
    /// list is never empty and GetFillerParts always has an index to use.
    /// </summary>
    public static List<int> FindFillerIndices(List<Constants.FillerObject> fillers, double x)
    {
        List<int> list = new List<int>();
        for (int i = 0; i < fillers.Count; i++)
        {
            if (Compare.IE(x, fillers[i].minimumPoint.X, fillers[i].maximumPoint.X))
            {
                list.Add(i);
            }
        }
        if (list.Count <= 0)
        {
            list.Add(0);
        }
        return list;
    }

    public static List<Part> GetFillerParts(List<Constants.FillerObject> fillers, List<int> indices)
    {
        List<Part> list = new List<Part>();
        for (int i = 0; i < indices.Count; i++)
        {
            list.Add(fillers[indices[i]].Part);
        }
        return list;
    }

    /// <summary>
    /// The result shares the selected inner lists with the input; nothing is copied.
    /// </summary>
    public static List<List<Point>> SelectPolygons(List<List<Point>> polygons, List<int> indices)
    {
        List<List<Point>> list = new List<List<Point>>();
        for (int i = 0; i < indices.Count; i++)
        {
            list.Add(polygons[indices[i]]);
        }
        return list;
    }

    /// <summary>
    /// Uses orange when no colour is given.
    /// </summary>
    private static void DrawLineSegment(LineSegment segment, Color color = null)
    {
        if (segment == null)
        {
            return;
        }
        if (color == null)
        {
            color = new Color(1.0, 0.5, 0.0);
        }
        GraphicsDrawer graphicsDrawer = new GraphicsDrawer();
        graphicsDrawer.DrawLineSegment(segment, color);
    }

    private static bool IsBetweenEnds(Point point, List<Point> points)
    {
        // Accepts X between the first and last X, or between the second and second-last X. The
        // list must hold at least two points.
        return Compare.IE(point.X, points[0].X, points[points.Count - 1].X) || Compare.IE(point.X, points[1].X, points[points.Count - 2].X);
    }

    /// <summary>
    /// The hit lists are taken only when the first one holds at least two points. Otherwise
    /// everything is ignored, including later lists.
    /// </summary>
    private static void AddHitLists(List<List<Point>> hitLists, List<Point> target)
    {
        if (hitLists != null && hitLists.Count > 0 && hitLists[0].Count >= 2)
        {
            hitLists.ForEach(delegate(List<Point> hits)
            {
                target.AddRange(hits);
            });
        }
    }

    /// <summary>
    /// Intersects each side of the polygon with up to two filler parts: side 0-1 with firstParts
    /// and side 2-3 with secondParts. Each cutting plane runs through the side's two points and a
    /// third point shifted by offset. Only the first two parts of each list are used, and each list
    /// must not be empty.
    /// </summary>
    private static List<Point> GetFillerSideHits(PlaneSolidIntersect planeIntersect, Vector offset, List<Point> polygon, List<Part> firstParts, List<Part> secondParts)
    {
        List<Point> list = new List<Point>();
        AddHitLists(planeIntersect.PlaneIntersectList(firstParts[0], polygon[0], polygon[1], polygon[0] + offset, Solid.SolidCreationTypeEnum.NORMAL), list);
        if (firstParts.Count > 1)
        {
            AddHitLists(planeIntersect.PlaneIntersectList(firstParts[1], polygon[0], polygon[1], polygon[0] + offset, Solid.SolidCreationTypeEnum.NORMAL), list);
        }
        AddHitLists(planeIntersect.PlaneIntersectList(secondParts[0], polygon[2], polygon[3], polygon[2] + offset, Solid.SolidCreationTypeEnum.NORMAL), list);
        if (secondParts.Count > 1)
        {
            AddHitLists(planeIntersect.PlaneIntersectList(secondParts[1], polygon[2], polygon[3], polygon[2] + offset, Solid.SolidCreationTypeEnum.NORMAL), list);
        }
        return list;
    }

    /// <summary>
    /// Casts lines along offset from both edge end points through up to two parts. If either end
    /// finds nothing, it falls back to a plane through the edge and keeps plane hits with non-zero
    /// Z whose X lies between the end points' X values.
    /// </summary>
    private static List<Point> GetFillerEdgeHits(LineSolidIntersect lineIntersect, PlaneSolidIntersect planeIntersect, Vector offset, Point start, Point end, List<Part> parts)
    {
        List<Point> list = new List<Point>();
        List<Point> hits = new List<Point>();
        hits.AddRange(lineIntersect.LineIntersect(parts[0], new Line(start, start + offset), Solid.SolidCreationTypeEnum.NORMAL));
        if (parts.Count > 1)
        {
            hits.AddRange(lineIntersect.LineIntersect(parts[1], new Line(start, start + offset), Solid.SolidCreationTypeEnum.NORMAL));
        }
        // This is captured before the same list is cleared and reused for the end point's hits.
        bool startEmpty = hits.Count == 0;
        list.AddRange(hits);
        hits.Clear();
        hits.AddRange(lineIntersect.LineIntersect(parts[0], new Line(end, end + offset), Solid.SolidCreationTypeEnum.NORMAL));
        if (parts.Count > 1)
        {
            hits.AddRange(lineIntersect.LineIntersect(parts[1], new Line(end, end + offset), Solid.SolidCreationTypeEnum.NORMAL));
        }
        list.AddRange(hits);
        if (startEmpty || hits.Count == 0)
        {
            List<List<Point>> planeHits = planeIntersect.PlaneIntersectList(parts[0], start, end, start + offset, Solid.SolidCreationTypeEnum.NORMAL);
            if (parts.Count > 1)
            {
                planeHits.AddRange(planeIntersect.PlaneIntersectList(parts[1], start, end, start + offset, Solid.SolidCreationTypeEnum.NORMAL));
            }
            if (planeHits.Count == 0)
            {
                return list;
            }
            double minX = start.X;
            double maxX = end.X;
            if (Compare.GT(minX, maxX))
            {
                double swap = minX;
                minX = maxX;
                maxX = swap;
            }
            for (int i = 0; i < planeHits.Count; i++)
            {
                List<Point> planeHitList = planeHits[i];
                for (int j = 0; j < planeHitList.Count; j++)
                {
                    if (Compare.NZ(planeHitList[j].Z) && Compare.IE(planeHitList[j].X, minX, maxX))
                    {
                        list.Add(planeHitList[j]);
                    }
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Takes the hits of the left and right parts along sides 0-1 and 2-3, read between SetPlane
    /// Begin and End with the given coordinate system. It then writes the highest positive Z per
    /// side into corners 0 and 3 (left) or 1 and 2 (right). Returns whether any corner changed.
    /// With fewer than two hits on both sides, nothing is touched.
    /// </summary>
    private static bool AdjustEndHeights(ref List<Point> polygon, Part rightPart, Part leftPart, Model model, bool reversed, GeometricPlane plane, CoordinateSystem coordinateSystem)
    {
        PlaneSolidIntersect planeSolidIntersect = new PlaneSolidIntersect(model);
        List<Point> leftHits = new List<Point>();
        List<Point> rightHits = new List<Point>();
        bool adjusted = false;
        if (leftPart != null)
        {
            AddHitLists(planeSolidIntersect.PlaneIntersectList(leftPart, polygon[0], polygon[1], polygon[0] + 100.0 * plane.Normal, Solid.SolidCreationTypeEnum.NORMAL), leftHits);
            AddHitLists(planeSolidIntersect.PlaneIntersectList(leftPart, polygon[2], polygon[3], polygon[2] + plane.Normal * 100.0, Solid.SolidCreationTypeEnum.NORMAL), leftHits);
        }
        if (rightPart != null)
        {
            AddHitLists(planeSolidIntersect.PlaneIntersectList(rightPart, polygon[2], polygon[3], polygon[2] + plane.Normal * 100.0, Solid.SolidCreationTypeEnum.NORMAL), rightHits);
            AddHitLists(planeSolidIntersect.PlaneIntersectList(rightPart, polygon[0], polygon[1], polygon[0] + 100.0 * plane.Normal, Solid.SolidCreationTypeEnum.NORMAL), rightHits);
        }
        if (leftHits.Count < 2 && rightHits.Count < 2)
        {
            return adjusted;
        }
        SetPlane setPlane = new SetPlane(model);
        setPlane.Add(leftHits);
        setPlane.Add(rightHits);
        setPlane.Add(polygon);
        setPlane.Begin(coordinateSystem);
        // Polygon bounds are taken after Begin, so the Y filters below use the same coordinates as
        // the hits.
        Constants.PolygonProperties bounds = PolygonGeometry.GetPolygonBounds(polygon);
        double leftZ = 0.0;
        double rightZ = 0.0;
        for (int i = 0; i < leftHits.Count; i++)
        {
            // The maximum starts at 0, so only hits above zero can raise a corner. The Y filter
            // depends on reversed: left hits must lie above minY when reversed and below maxY
            // otherwise, and right hits the other way round.
            if (Compare.GT(leftHits[i].Z, leftZ))
            {
                if (reversed)
                {
                    if (Compare.GT(leftHits[i].Y, bounds.minY))
                    {
                        leftZ = leftHits[i].Z;
                    }
                }
                else if (Compare.LT(leftHits[i].Y, bounds.maxY))
                {
                    leftZ = leftHits[i].Z;
                }
            }
        }
        for (int j = 0; j < rightHits.Count; j++)
        {
            if (Compare.GT(rightHits[j].Z, rightZ))
            {
                if (reversed)
                {
                    if (Compare.LT(rightHits[j].Y, bounds.maxY))
                    {
                        rightZ = rightHits[j].Z;
                    }
                }
                else if (Compare.GT(rightHits[j].Y, bounds.minY))
                {
                    rightZ = rightHits[j].Z;
                }
            }
        }
        if (Compare.NZ(leftZ))
        {
            adjusted = true;
            polygon[0].Z = leftZ;
            polygon[3].Z = leftZ;
        }
        if (Compare.NZ(rightZ))
        {
            adjusted = true;
            polygon[1].Z = rightZ;
            polygon[2].Z = rightZ;
        }
        // The new Z values are written while the polygon is still registered with SetPlane, before
        // End is called.
        setPlane.End();
        return adjusted;
    }

    /// <summary>
    /// Lowers the plane and coordinate-system origins to a part lying under the polygon, and
    /// reports the shift in offset. Hits come from side 0-1 and, for four or more points, side 2-3.
    /// They are read between SetPlane Begin and End together with the polygon and the plane origin.
    /// With fewer than two hits, nothing changes and offset stays 0.
    /// </summary>
    public static bool AdjustPlaneOffset(ref List<Point> polygon, Part part, Model model, bool reversed, ref GeometricPlane plane, ref CoordinateSystem coordinateSystem, bool mirrored, out double offset)
    {
        PlaneSolidIntersect planeSolidIntersect = new PlaneSolidIntersect(model);
        List<Point> hits = new List<Point>();
        bool adjusted = false;
        offset = 0.0;
        if (part != null)
        {
            int otherIndex = 3;
            if (polygon.Count < 4)
            {
                otherIndex = 0;
            }
            if (polygon.Count > 3)
            {
                AddHitLists(planeSolidIntersect.PlaneIntersectList(part, polygon[2], polygon[otherIndex], polygon[2] + plane.Normal * 100.0, Solid.SolidCreationTypeEnum.NORMAL), hits);
            }
            AddHitLists(planeSolidIntersect.PlaneIntersectList(part, polygon[0], polygon[1], polygon[0] + 100.0 * plane.Normal, Solid.SolidCreationTypeEnum.NORMAL), hits);
        }
        if (hits.Count < 2)
        {
            return adjusted;
        }
        SetPlane setPlane = new SetPlane(model);
        setPlane.Add(hits);
        setPlane.Add(polygon);
        setPlane.Add(new Point[] { plane.Origin });
        setPlane.Begin(coordinateSystem);
        // flipped is true when exactly one of reversed and mirrored is set. It selects which Y
        // bound the chosen hit must respect.
        bool flipped = reversed && !mirrored || !reversed && mirrored;
        Constants.PolygonProperties bounds = PolygonGeometry.GetPolygonBounds(polygon);
        double lowestZ = bounds.minZ;
        hits.Sort(PolygonGeometry.CompareByZ);
        int last = hits.Count - 1;
        // Only the element placed last by PolygonGeometry.CompareByZ is checked. It is accepted
        // only if it lies below the polygon's lowest Z and passes the Y test.
        if (Compare.LT(hits[last].Z, lowestZ))
        {
            if (flipped)
            {
                if (Compare.LT(hits[last].Y, bounds.maxY))
                {
                    lowestZ = hits[last].Z;
                }
            }
            else if (Compare.GT(hits[last].Y, bounds.minY))
            {
                lowestZ = hits[last].Z;
            }
        }
        if (Compare.NE(lowestZ, bounds.minZ))
        {
            adjusted = true;
            // The origins are shifted by lowestZ itself. Example: a minZ of 0 and an accepted hit
            // at Z -40 lower both origins by 40 and set offset to -40.
            coordinateSystem.Origin.Z += lowestZ;
            plane.Origin.Z += lowestZ;
            offset = lowestZ;
        }
        setPlane.End();
        return adjusted;
    }

    /// <summary>
    /// Returns the index of the first point with negative Z, read between SetPlane Begin and End
    /// with the given system, or -1 if there is none.
    /// </summary>
    private static int FindFirstPointBelow(List<Point> points, CoordinateSystem coordinateSystem, Model model)
    {
        SetPlane setPlane = new SetPlane(model);
        setPlane.Add(points);
        setPlane.Begin(coordinateSystem);
        int index = -1;
        for (int i = 0; i < points.Count; i++)
        {
            if (Compare.LT(points[i].Z, 0.0))
            {
                index = i;
                break;
            }
        }
        setPlane.End();
        return index;
    }

    /// <summary>
    /// Sorts a copy by PolygonGeometry.CompareByY and removes sorted elements from index 2 onward
    /// until four points remain. This keeps the first two and last two in that order. Example: six
    /// points lose sorted[2] and sorted[3]. The remaining points keep their original order in the
    /// list.
    /// </summary>
    private static void ReduceToFourPoints(ref List<Point> points, CoordinateSystem coordinateSystem, Model model)
    {
        SetPlane setPlane = new SetPlane(model);
        setPlane.Add(points);
        setPlane.Begin(coordinateSystem);
        List<Point> sorted = new List<Point>(points);
        sorted.Sort(PolygonGeometry.CompareByY);
        int index = 2;
        while (points.Count > 4)
        {
            points.Remove(sorted[index]);
            index++;
        }
        setPlane.End();
    }

    public static List<Point> GetContourPlatePoints(Part part)
    {
        ContourPlate contourPlate = part as ContourPlate;
        List<Point> list = new List<Point>();
        // int.Parse throws if the profile string is not a plain integer.
        double offset = int.Parse(part.Profile.ProfileString);
        // BEHIND adds nothing, MIDDLE adds half the profile value and any other depth adds all of
        // it. Example: profile "200" at MIDDLE with a chamfer DZ1 of 5 raises a point from Z 0 to
        // 105.
        if (part.Position.Depth == Position.DepthEnum.BEHIND)
        {
            offset = 0.0;
        }
        else if (part.Position.Depth == Position.DepthEnum.MIDDLE)
        {
            offset /= 2.0;
        }
        for (int i = 0; i < contourPlate.Contour.ContourPoints.Count; i++)
        {
            ContourPoint contourPoint = contourPlate.Contour.ContourPoints[i] as ContourPoint;
            // This changes the plate's own contour point objects in place, not copies.
            contourPoint.Z += offset + contourPoint.Chamfer.DZ1;
            list.Add(contourPoint);
        }
        return list;
    }

    /// <summary>
    /// Walks the polygon as closed, starting with the edge from the last point to the first, and
    /// collects where each edge segment meets the plane. Duplicates are dropped through
    /// List.Contains, which uses Point's Equals. This matters when a vertex on the plane is hit by
    /// both of its edges.
    /// </summary>
    public static List<Point> GetPlaneIntersectionPoints(List<Point> polygon, GeometricPlane plane)
    {
        List<Point> list = new List<Point>();
        Point previous = polygon[polygon.Count - 1];
        for (int i = 0; i < polygon.Count; i++)
        {
            Point point = Intersection.LineSegmentToPlane(new LineSegment(previous, polygon[i]), plane);
            if (point != null)
            {
                if (!list.Contains(point))
                {
                    list.Add(point);
                }
            }
            previous = polygon[i];
        }
        return list;
    }

    public static List<int> ParseIntegers(string text)
    {
        List<int> result = new List<int>();
        Input.ParseIntList(text, ref result);
        return result;
    }

    public static List<string> ParseStrings(string text)
    {
        List<string> result = new List<string>();
        Input.ParseStringList(text, ref result);
        return result;
    }

    public static List<double> ParseDoubles(string text)
    {
        List<double> list = new List<double>();
        // Decimal commas become dots before splitting, so "2,5" is read as 2.5 under the invariant
        // culture. Empty or unparsable entries are skipped without error.
        text = text.Replace(',', '.');
        List<string> parts = new List<string>();
        Input.ParseStringList(text, ref parts);
        for (int i = 0; i < parts.Count; i++)
        {
            if (parts[i] != string.Empty)
            {
                double item;
                if (double.TryParse(parts[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out item))
                {
                    list.Add(item);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// False only when all five definitions are empty, meaning DefaultSlab or no column numbers.
    /// </summary>
    public static bool HasAnySlabAdjustment(Constants.SlabDefinition first, Constants.SlabDefinition second, Constants.SlabDefinition third, Constants.SlabDefinition fourth, Constants.SlabDefinition fifth)
    {
        bool result = true;
        if (IsEmptySlab(first))
        {
            if (IsEmptySlab(second))
            {
                if (IsEmptySlab(third))
                {
                    if (IsEmptySlab(fourth))
                    {
                        if (IsEmptySlab(fifth))
                        {
                            result = false;
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the largest column number among the five definitions whose slabDirection is true,
    /// and passes out the largest among those where it is false. Either value is -1 when no such
    /// definition exists. A non-empty rest definition then caps the matching value at its first
    /// column number. Example: a maximum of 7 and a rest starting at 5 give 5.
    /// </summary>
    public static int GetMaxColumnNumber(Constants.SlabDefinition first, Constants.SlabDefinition second, Constants.SlabDefinition third, Constants.SlabDefinition fourth, Constants.SlabDefinition fifth, Constants.SlabDefinition rest, out int otherMax)
    {
        int result = -1;
        int other = -1;
        UpdateMaxColumn(first, ref result, ref other);
        UpdateMaxColumn(second, ref result, ref other);
        UpdateMaxColumn(third, ref result, ref other);
        UpdateMaxColumn(fourth, ref result, ref other);
        UpdateMaxColumn(fifth, ref result, ref other);
        if (rest.slabAdjustmentType != Constants.SlabAdjustmentType.DefaultSlab && rest.slabColumnNumberList.Count > 0)
        {
            if (rest.slabDirection)
            {
                if (result > rest.slabColumnNumberList[0])
                {
                    result = rest.slabColumnNumberList[0];
                }
            }
            else
            {
                if (other > rest.slabColumnNumberList[0])
                {
                    other = rest.slabColumnNumberList[0];
                }
            }
        }
        otherMax = other;
        return result;
    }

    /// <summary>
    /// Picks the first of the five definitions that is one of the three RestSlabCut types, in
    /// order; rest is used when none is.
    /// </summary>
    public static Constants.SlabDefinition SelectSlabDefinition(Constants.SlabDefinition first, Constants.SlabDefinition second, Constants.SlabDefinition third, Constants.SlabDefinition fourth, Constants.SlabDefinition fifth, Constants.SlabDefinition rest)
    {
        Constants.SlabDefinition result = rest;
        if (IsCutSlab(first))
        {
            result = first;
        }
        else if (IsCutSlab(second))
        {
            result = second;
        }
        else if (IsCutSlab(third))
        {
            result = third;
        }
        else if (IsCutSlab(fourth))
        {
            result = fourth;
        }
        else if (IsCutSlab(fifth))
        {
            result = fifth;
        }
        return result;
    }

    /// <summary>
    /// Folds the five definitions into one direction, stopping early once BothDirections is
    /// reached. Example: a first definition with slabDirection true gives EndDirection, and a
    /// second with false turns it into BothDirections. allCut starts true and is cleared by any
    /// definition with slabDirection true that is not a cut type.
    /// </summary>
    public static Constants.SlabDirection GetSlabDirection(Constants.SlabDefinition first, Constants.SlabDefinition second, Constants.SlabDefinition third, Constants.SlabDefinition fourth, Constants.SlabDefinition fifth, ref bool allCut)
    {
        Constants.SlabDirection result = Constants.SlabDirection.Default;
        allCut = true;
        if (UpdateSlabDirection(first, ref result, ref allCut))
        {
            if (UpdateSlabDirection(second, ref result, ref allCut))
            {
                if (UpdateSlabDirection(third, ref result, ref allCut))
                {
                    if (UpdateSlabDirection(fourth, ref result, ref allCut))
                    {
                        UpdateSlabDirection(fifth, ref result, ref allCut);
                    }
                }
            }
        }
        return result;
    }

    public static double GetProfileReportValue(string profile, double defaultValue)
    {
        double result = 0.0;
        // A temporary beam of length 100 with the given profile is inserted into the open model,
        // queried and deleted again; nothing is committed here.
        Beam beam = new Beam(new Point(0.0, 0.0, 0.0), new Point(100.0, 0.0, 0.0));
        beam.Profile.ProfileString = profile;
        beam.Position.Depth = Position.DepthEnum.MIDDLE;
        beam.Position.Plane = Position.PlaneEnum.RIGHT;
        beam.Insert();
        beam.GetReportProperty(ReportCodes.GetString(10019), ref result);
        beam.Delete();
        // A report value of zero, including one that could not be read, falls back to
        // defaultValue.
        if (Compare.ZR(result))
        {
            result = defaultValue;
        }
        return result;
    }

    private static bool IsEmptySlab(Constants.SlabDefinition slab)
    {
        return slab.slabAdjustmentType == Constants.SlabAdjustmentType.DefaultSlab || slab.slabColumnNumberList.Count <= 0;
    }

    private static void UpdateMaxColumn(Constants.SlabDefinition slab, ref int maxInDirection, ref int maxOther)
    {
        if (!IsEmptySlab(slab))
        {
            // Enumerable.Max needs a non-empty list, which the empty check above guarantees.
            int max = Enumerable.Max(slab.slabColumnNumberList);
            if (slab.slabDirection)
            {
                if (max > maxInDirection)
                {
                    maxInDirection = max;
                }
            }
            else
            {
                if (max > maxOther)
                {
                    maxOther = max;
                }
            }
        }
    }

    private static bool IsCutSlab(Constants.SlabDefinition slab)
    {
        if (slab.slabAdjustmentType == Constants.SlabAdjustmentType.RestSlabCutBothSides || slab.slabAdjustmentType == Constants.SlabAdjustmentType.RestSlabCutLeftSide)
        {
            return true;
        }
        return slab.slabAdjustmentType == Constants.SlabAdjustmentType.RestSlabCutRightSide;
    }

    /// <summary>
    /// DefaultSlab definitions are ignored and let the fold go on. A definition pointing the other
    /// way from the current direction turns it into BothDirections and returns false, so
    /// GetSlabDirection stops there.
    /// </summary>
    private static bool UpdateSlabDirection(Constants.SlabDefinition slab, ref Constants.SlabDirection direction, ref bool allCut)
    {
        bool result = true;
        if (slab.slabAdjustmentType == Constants.SlabAdjustmentType.DefaultSlab)
        {
            return result;
        }
        if (slab.slabDirection)
        {
            if (!IsCutSlab(slab))
            {
                allCut = false;
            }
            if (direction == Constants.SlabDirection.StartDirection)
            {
                direction = Constants.SlabDirection.BothDirections;
                result = false;
            }
            else
            {
                direction = Constants.SlabDirection.EndDirection;
            }
        }
        else
        {
            if (direction == Constants.SlabDirection.EndDirection)
            {
                direction = Constants.SlabDirection.BothDirections;
                result = false;
            }
            else
            {
                direction = Constants.SlabDirection.StartDirection;
            }
        }
        return result;
    }
}
