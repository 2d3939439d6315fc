using System.Collections;
using System.Collections.Generic;
using cs_net_lib;
using ObnoLia;
using Constants = ObnoLia.Constants;
using T3D = Tekla.Structures.Geometry3d;
using TSM = Tekla.Structures.Model;

internal static class PolygonGeometry
{
    #region Points Functions
    /// <summary>
    /// Checks if the angle of three points is neither a zero angle nor a straight angle.
    /// </summary>
    /// <param name="first">First point</param>
    /// <param name="vertex">Second point</param>
    /// <param name="third">Third point</param>
    /// <returns>If angle is inside the criteria -> true, otherwise -> false</returns>
    public static bool IsNonStraightAngle(T3D.Point first, T3D.Point vertex, T3D.Point third)
    {
        bool answer = false;

        double angle = GetAngleDegrees(first, vertex, third);

        if (!IsWithinTolerance(angle, 180, Constants.lineAngleTolerance) && !IsWithinTolerance(angle, 0, Constants.lineAngleTolerance))
        {
            answer = true;
        }
        else if (Compare.NZ(angle) && Compare.NE(angle, 180))
        {
            // Inside the tolerance band the angle still counts, so the result is false only when
            // Compare finds the angle equal to 0 or 180. Angles above 180 also count as
            // non-straight.
            answer = true;
        }

        return answer;
    }

    /// <summary>
    /// Check if polygon points are on the ground plane.
    /// </summary>
    /// <param name="points">Polygon points</param>
    /// <param name="initial">Must be True when check the initial polygon points; then one point must also lie on X = 0.</param>
    /// <returns>If polygon points are on the ground plane -> true, otherwise -> false</returns>
    public static bool IsValidBottomProfile(List<T3D.Point> points, bool initial)
    {
        bool answer = true;
        bool hasPointAtZeroX = false;
        int i = 0;

        while (i < points.Count && answer)
        {
            bool isPointAboveGround = Compare.NZ(points[i].Z);

            if (isPointAboveGround)
            {
                answer = false;
            }

            if (initial && Compare.ZR(points[i].X))
            {
                hasPointAtZeroX = true;
            }

            i++;
        }

        // An initial profile also needs one point on X = 0. An empty list fails in that case and
        // passes otherwise.
        if (initial && answer && !hasPointAtZeroX)
        {
            answer = false;
        }

        return answer;
    }

    /// <summary>        
    /// Shift points by 2 indexes in the loop back 
    /// </summary>
    /// <param name="points">Polygon points</param>
    public static void RotatePointsByTwo(ref List<T3D.Point> points)
    {
        // Needs at least four points and keeps only the first four, as copies: [a, b, c, d]
        // becomes [c, d, a, b]. The ref is pointed at a new list, so the caller's original list
        // object is not changed.
        List<T3D.Point> rotated = new List<T3D.Point>();

        rotated.Add(new T3D.Point(points[2]));
        rotated.Add(new T3D.Point(points[3]));
        rotated.Add(new T3D.Point(points[0]));
        rotated.Add(new T3D.Point(points[1]));
        points = rotated;
    }

    /// <summary>
    /// Check if polygon points are on the same height.
    /// </summary>
    /// <param name="points">Polygon points</param>
    /// <returns>If polygon points are on the same height -> true, otherwise -> false</returns>
    public static bool AllZEqual(List<T3D.Point> points)
    {
        bool answer = false;

        if (points == null)
        {
            return answer;
        }

        int numberOfPoints = points.Count;
        if (numberOfPoints > 0)
        {
            // Every Z is compared with the first point's Z. Null or empty input returns false.
            double pointZ = points[0].Z;
            answer = true;
            for (int j = 1; j < points.Count; j++)
            {
                if (Compare.NE(pointZ, points[j].Z))
                {
                    answer = false;
                    break;
                }
            }
        }

        return answer;
    }

    /// <summary>
    /// Check if the two given doubles are on the given range.
    /// </summary>
    /// <param name="value">First double</param>
    /// <param name="target">Second double</param>
    /// <param name="tolerance">Tolerance</param>
    /// <returns>If the two given doubles are on the given range -> true, otherwise -> false</returns>
    public static bool IsWithinTolerance(double value, double target, double tolerance)
    {
        // Both bounds are inclusive: 92 against 90 with tolerance 2 is within.
        return Compare.LE(value, target + tolerance) && Compare.GE(value, target - tolerance);
    }

    /// <summary>
    /// Check if the two given vectors are on the given range, both scaled to the length of 100.
    /// Both vectors are left normalized.
    /// </summary>
    /// <param name="a">First vector</param>
    /// <param name="c">Second vector</param>
    /// <param name="tolerance">Tolerance</param>
    /// <param name="withoutSign">If true, numbers will be without sign</param>
    /// <returns>If the two given vectors are on the given range -> true, otherwise -> false</returns>
    public static bool AreVectorsNear(T3D.Vector a, T3D.Vector c, double tolerance, bool withoutSign = false)
    {
        // Normalize changes the caller's vectors, and they are left at unit length after the call.
        // Scaling to 100 makes tolerance a fraction of the length. Example: 0.01 allows 1 unit per
        // component.
        a.Normalize(100);
        c.Normalize(100);
        tolerance = tolerance * 100;
        bool answer = false;

        if (withoutSign)
        {
            // Only X and Y are compared. Absolute values let opposite or mirrored directions
            // match, for example (1, 1) and (-1, 1).
            answer = (Compare.LE(System.Math.Abs(a.X), System.Math.Abs(c.X) + tolerance) && Compare.GE(System.Math.Abs(a.X), System.Math.Abs(c.X) - tolerance)) &&
                             (Compare.LE(System.Math.Abs(a.Y), System.Math.Abs(c.Y) + tolerance) && Compare.GE(System.Math.Abs(a.Y), System.Math.Abs(c.Y) - tolerance));
        }
        else
        {
            answer = (Compare.LE(a.X, c.X + tolerance) && Compare.GE(a.X, c.X - tolerance)) &&
                             (Compare.LE(a.Y, c.Y + tolerance) && Compare.GE(a.Y, c.Y - tolerance));
        }

        a.Normalize();
        c.Normalize();

        return answer;
    }

    /// <summary>
    /// Check if the two given polygons are on the same range.
    /// </summary>
    /// <param name="oldPoints">First polygon points</param>
    /// <param name="newPoints">Second polyon points</param>
    /// <param name="tolerance">Tolerance</param>
    /// <param name="notHaveToSameIndex">Indexes of the points that are only checked by distance</param>
    /// <returns>If the two given polygons are on the same range -> true, otherwise -> false</returns>
    public static bool ArePolygonsMatching(List<T3D.Point> oldPoints, List<T3D.Point> newPoints, double tolerance, List<int> notHaveToSameIndex)
    {
        bool answer = false;
        int pointCount = oldPoints.Count;

        if (pointCount == newPoints.Count)
        {
            if (AreTwoPointsInTheSameLine(oldPoints[0], oldPoints[1], newPoints[0], newPoints[1]))
            {
                if (oldPoints.Count == 4 && newPoints.Count == 4 && AreTwoPointsInTheSameLine(oldPoints[2], oldPoints[3], newPoints[2], newPoints[3]))
                {
                    answer = true;

                    for (int i = 0; i < oldPoints.Count && answer; i++)
                    {
                        // Listed indexes only need to stay within tolerance. Every other point
                        // must be equal or move in a fixed Y direction.
                        if (!notHaveToSameIndex.Contains(i))
                        {
                            if (!T3D.Point.AreEqual(oldPoints[i], newPoints[i]))
                            {
                                // Points 1 and 2 may move only towards lower Y, and only within
                                // tolerance.
                                if (i == 1 || i == 2)
                                {
                                    if (Compare.LT(oldPoints[i].Y, newPoints[i].Y))
                                    {
                                        answer = false;
                                    }
                                    else if (Compare.GT(T3D.Distance.PointToPoint(oldPoints[i], newPoints[i]), tolerance))
                                    {
                                        answer = false;
                                    }
                                }
                                else
                                {
                                    // Points 0 and 3 may move only towards higher Y, within
                                    // tolerance. A move at equal or lower Y fails.
                                    if (Compare.LT(oldPoints[i].Y, newPoints[i].Y))
                                    {
                                        if (Compare.GT(T3D.Distance.PointToPoint(oldPoints[i], newPoints[i]), tolerance))
                                        {
                                            answer = false;
                                        }
                                    }
                                    else
                                    {
                                        answer = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (Compare.GT(T3D.Distance.PointToPoint(oldPoints[i], newPoints[i]), tolerance))
                            {
                                answer = false;
                            }
                        }
                    }
                }
            }
        }

        return answer;
    }

    /// <summary>
    /// Check if the two given polygons are on the same range.
    /// </summary>
    /// <param name="oldPoints">First polygon points</param>
    /// <param name="newPoints">Second polyon points</param>
    /// <param name="pointTolerances">Point number with their tolerances</param>
    /// <param name="sideTolerances">Side tolerances</param>
    /// <returns>If the two given polygons are on the same range -> true, otherwise -> false</returns>
    public static bool ArePolygonsMatchingWithTolerance(List<T3D.Point> oldPoints, List<T3D.Point> newPoints, List<Constants.PointTolerance> pointTolerances, List<double> sideTolerances)
    {
        bool answer = false;
        int pointCount = oldPoints.Count;
        
        if (pointCount == newPoints.Count)
        {
            if (AreTwoPointsInTheSameLine(oldPoints[0], oldPoints[1], newPoints[0], newPoints[1]))
            {
                if (oldPoints.Count == 4 && newPoints.Count == 4 && AreTwoPointsInTheSameLine(oldPoints[2], oldPoints[3], newPoints[2], newPoints[3]))
                {
                    answer = true;

                    for (int i = 0; i < oldPoints.Count && answer; i++)
                    {
                        // The allowed outward move is the side tolerance capped at
                        // maxBiggerTolerance. Example: side 30 and bigger 20 give 20.
                        // pointTolerances and sideTolerances each need four entries.
                        double maxDistance = sideTolerances[i];

                        if (Compare.GT(sideTolerances[i], pointTolerances[i].maxBiggerTolerance))
                        {
                            maxDistance = pointTolerances[i].maxBiggerTolerance;
                        }

                        // A point whose Y is unchanged always passes, whatever its X distance.
                        if (Compare.NE(oldPoints[i].Y, newPoints[i].Y))
                        {
                            // For points 1 and 2, a lower Y is limited by maxSmallerTolerance and
                            // a higher Y by maxDistance. Points 0 and 3 use the opposite
                            // directions.
                            if (i == 1 || i == 2)
                            {
                                if (Compare.GT(oldPoints[i].Y, newPoints[i].Y))
                                {
                                    if (Compare.GT(T3D.Distance.PointToPoint(oldPoints[i], newPoints[i]), pointTolerances[i].maxSmallerTolerance))
                                    {
                                        answer = false;
                                    }
                                }
                                else
                                {
                                    if (Compare.GT(T3D.Distance.PointToPoint(oldPoints[i], newPoints[i]), maxDistance))
                                    {
                                        answer = false;
                                    }
                                }
                            }
                            else
                            {
                                if (Compare.LT(oldPoints[i].Y, newPoints[i].Y))
                                {
                                    if (Compare.GT(T3D.Distance.PointToPoint(oldPoints[i], newPoints[i]), pointTolerances[i].maxSmallerTolerance))
                                    {
                                        answer = false;
                                    }
                                }
                                else
                                {
                                    if (Compare.GT(T3D.Distance.PointToPoint(oldPoints[i], newPoints[i]), maxDistance))
                                    {
                                        answer = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return answer;
    }

    /// <summary>
    /// Get lower points from the points that given
    /// </summary>
    /// <param name="points">Filler object points</param>
    /// <returns>Lower points</returns>
    public static T3D.Vector GetMinCornerVector(List<T3D.Point> points)
    {
        Constants.PolygonProperties polygon = GetPolygonBounds(points);
        T3D.Vector subtract = new T3D.Vector();

        // The result is (minX, minY, 0) of the bounding box, for example (-50, 120, 0).
        if (Compare.LT(polygon.minX, 0))
        {
            subtract.X = polygon.minX;
        }
        else if (Compare.GT(polygon.minX, 0))
        {
            subtract.X = polygon.minX;
        }

        if (Compare.LT(polygon.minY, 0))
        {
            subtract.Y = polygon.minY;
        }
        else if (Compare.GT(polygon.minY, 0))
        {
            subtract.Y = polygon.minY;
        }
        
        return subtract;
    }

    /// <summary>
    /// Get Minus Difference of X and Y of two Polygons
    /// </summary>
    /// <param name="oldPoints">Old polygon points</param>
    /// <param name="newPoints">New polygon points</param>
    /// <returns>Minus Difference of X and Y</returns>
    public static T3D.Vector GetMaxYOffsetVector(List<T3D.Point> oldPoints, List<T3D.Point> newPoints)
    {
        Constants.PolygonProperties old = GetPolygonBounds(oldPoints);
        Constants.PolygonProperties newone = GetPolygonBounds(newPoints);
        T3D.Vector subtract = new T3D.Vector();

        if (Compare.LT(old.minX, 0))
        {
            subtract.X = old.minX;
        }
        else if (Compare.GT(old.minX, 0))
        {
            subtract.X = old.minX;
        }
        
        // Y is how far the new polygon reaches above the old top, or zero otherwise. Example: old
        // maxY 1000 and new maxY 1200 give 200. X is the old minX.
        if (Compare.LT(old.maxY, newone.maxY))
        {
            subtract.Y = T3D.Distance.PointToPoint(new T3D.Point(0, newone.maxY), new T3D.Point(0, old.maxY));
        }
        
        return subtract;
    }

    /// <summary>
    /// Extends the lowest Y, Z and X and the highest Z by the given points
    /// </summary>
    /// <param name="points">Points</param>
    /// <param name="minY">Lower Y</param>
    /// <param name="minZ">Min Z</param>
    /// <param name="maxZ">Max Z</param>
    /// <param name="minX">Min X</param>
    public static void GetBoundingBox(List<T3D.Point> points, ref double minY, ref double minZ, ref double maxZ, ref double minX)
    {
        // Values only move outward from what the caller passes in, so they must be seeded first.
        // The X and Y maxima are not tracked, and an empty list leaves everything unchanged.
        for (int i = 0; i < points.Count; i++)
        {
            if (Compare.LT(points[i].Y, minY))
            {
                minY = points[i].Y;
            }

            if (Compare.LT(points[i].Z, minZ))
            {
                minZ = points[i].Z;
            }

            if (Compare.GT(points[i].Z, maxZ))
            {
                maxZ = points[i].Z;
            }

            if (Compare.LT(points[i].X, minX))
            {
                minX = points[i].X;
            }
        }
    }
    #endregion

    #region Angles Functions
    /// <summary>
    /// Gets the angle of three points
    /// </summary>
    /// <param name="first">First point</param>
    /// <param name="vertex">Second point</param>
    /// <param name="third">Third point</param>
    /// <returns>Angle</returns>
    public static double GetAngleDegrees(T3D.Point first, T3D.Point vertex, T3D.Point third)
    {
        T3D.Vector toFirst = new T3D.Vector(first - vertex);
        T3D.Vector toThird = new T3D.Vector(third - vertex);
        toFirst.Normalize();
        toThird.Normalize();
        double angle = toFirst.GetAngleBetween(toThird) * (180 / System.Math.PI);
        // Only the X part of the turn direction flips the result to 360 minus the angle. Example:
        // (0, 1, 0) to (0, 0, 1) gives 270, and the reverse gives 90. For points in the XY plane
        // the cross product has no X part, so the result stays between 0 and 180.
        if (Compare.GT(toFirst.GetNormal().Cross(toThird.GetNormal()).GetNormal().X, 0))
        {
            angle = 360 - angle;
        }

        return angle;
    }
    #endregion

    #region Polygon Functions
    /// <summary>
    /// Get max and min coordinates of polygons points
    /// </summary>
    /// <param name="a">Polygon points</param>
    /// <returns>Max and min coordinates of polygon points</returns>
    public static Constants.PolygonProperties GetPolygonBounds(List<T3D.Point> a)
    {
        // Get first X
        double minX = a[0].X;
        double maxX = minX;

        double minY = a[0].Y;
        double maxY = minY;

        double minZ = a[0].Z;
        double maxZ = minZ;
        // else-if is enough because max and min both start at the first point. An empty list
        // throws on a[0].
        for (int i = 1; i < a.Count; i++)
        {
            if (Compare.GT(a[i].X, maxX))
            {
                maxX = a[i].X;
            }
            else if (Compare.LT(a[i].X, minX))
            {
                minX = a[i].X;
            }
            
            if (Compare.GT(a[i].Y, maxY))
            {
                maxY = a[i].Y;
            }
            else if (Compare.LT(a[i].Y, minY))
            {
                minY = a[i].Y;
            }          

            if (Compare.LT(a[i].Z, minZ))
            {
                minZ = a[i].Z;
            }
            else if (Compare.GT(a[i].Z, maxZ))
            {
                maxZ = a[i].Z;
            }
        }

        return new Constants.PolygonProperties()
        {
            minX = minX,
            maxX = maxX,
            minY = minY,
            maxY = maxY,
            minZ = minZ,
            maxZ = maxZ
        };
    }

    /// <summary>
    /// Get min and max Z of the polygon points
    /// </summary>
    /// <param name="a">Polygon points</param>
    /// <returns>Min and max Z of the polygon points</returns>
    public static Constants.PolygonProperties GetZBounds(List<T3D.Point> a)
    {
        // Get first Z
        double minZ = a[0].Z;
        double maxZ = minZ;
        for (int i = 1; i < a.Count; i++)
        {                    
            if (Compare.LT(a[i].Z, minZ))
            {
                minZ = a[i].Z;
            }
            else if (Compare.GT(a[i].Z, maxZ))
            {
                maxZ = a[i].Z;
            }
        }

        // X and Y bounds are left at zero here, not measured.
        return new Constants.PolygonProperties()
        {
            minX = 0,
            maxX = 0,
            minY = 0,
            maxY = 0,
            minZ = minZ,
            maxZ = maxZ
        };
    }

    /// <summary>
    /// Shift polygon up, down, left, or right by the given vector.
    /// </summary>
    /// <param name="points">Polygon points</param>
    /// <param name="vector">Vector to shift</param>
    /// <returns>Shifted polygon</returns>
    public static List<T3D.Point> OffsetPolygon(List<T3D.Point> points, T3D.Vector vector)
    {
        // Rounding snaps X and Y to whole units, and Z becomes the vector's Z. The point nearest
        // the bottom-left bounding corner is then made first and the winding is set.
        List<T3D.Point> shiftedPoints = TranslatePoints(points, vector, true);

        int index = GetIndexOfTheShortestDistance(shiftedPoints);
        SetPointOrderRightWay(ref shiftedPoints, index);

        return shiftedPoints;
    }

    /// <summary>
    /// Snap the corners of the given polygon that are nearly right angles.
    /// </summary>
    /// <param name="tolerance">Angle tolerance</param>
    /// <param name="points">points</param>
    /// <param name="vector">Vector</param>
    /// <returns>Snapped polygon points</returns>
    public static List<T3D.Point> ComputeSnappedOutline(double tolerance, List<T3D.Point> points, out T3D.Vector vector)
    {
        vector = new T3D.Vector();
        List<T3D.Point> tempPoints = new List<T3D.Point>();

        points.ForEach(delegate(T3D.Point a)
        {
            tempPoints.Add(new T3D.Point(a));
        });

        // Only four-point outlines are snapped; any other outline comes back as a plain copy.
        // Working on copies leaves the caller's points untouched.
        if (tempPoints.Count == 4)
        {
            int lastIndex = tempPoints.Count - 1;
            double angle0 = GetAngleDegrees(tempPoints[lastIndex], tempPoints[0], tempPoints[1]);
            double angle1 = GetAngleDegrees(tempPoints[lastIndex - 1], tempPoints[lastIndex], tempPoints[0]);
            // Side 3-0 is squared only when both its corners are near 90 degrees but not exactly
            // 90. The point with the smaller angle takes the other point's Y, so the side becomes
            // parallel to X.
            if (Compare.NE(angle0, 90) && IsWithinTolerance(angle0, 90, tolerance) && Compare.NE(angle1, 90) && IsWithinTolerance(angle1, 90, tolerance))
            {
                if (Compare.GT(angle0, angle1))
                {
                    tempPoints[lastIndex].Y = tempPoints[0].Y;
                }
                else
                {
                    tempPoints[0].Y = tempPoints[lastIndex].Y;
                }
            }

            // Snap the corners of the opposite side
            angle0 = GetAngleDegrees(tempPoints[0], tempPoints[1], tempPoints[lastIndex - 1]);
            // These angles are read after the first snap, so side 1-2 sees the updated points.
            angle1 = GetAngleDegrees(tempPoints[1], tempPoints[lastIndex - 1], tempPoints[lastIndex]);

            if (Compare.NE(angle0, 90) && IsWithinTolerance(angle0, 90, tolerance) && Compare.NE(angle1, 90) && IsWithinTolerance(angle1, 90, tolerance))
            {
                if (Compare.GT(angle0, angle1))
                {
                    tempPoints[lastIndex - 1].Y = tempPoints[1].Y;
                }
                else
                {
                    tempPoints[1].Y = tempPoints[lastIndex - 1].Y;
                }
            }
        }

        return tempPoints;
    }

    /// <summary>
    /// Move the given polygon towards the snapped outline on the given side.
    /// </summary>
    /// <param name="snappedPoints">Snapped polygon points</param>
    /// <param name="points">Polygon points</param>
    /// <param name="moveSide">Side to move</param>
    /// <param name="toMiddle">If true, the side is moved to the middle of its snapped points</param>
    /// <returns>Moved polygon points</returns>
    public static List<T3D.Point> ComputeMovedPolygon(List<T3D.Point> snappedPoints, List<T3D.Point> points, Constants.MoveSide moveSide, bool toMiddle)
    {
        // answer refers to snappedPoints only for reading. It is replaced by a copy of points
        // before anything is moved, so snappedPoints is never changed.
        List<T3D.Point> answer = snappedPoints;
        double leftSide = 0;
        double rightSide = 0;
        double distance12 = 0;
        double distance03 = 0;
        T3D.Vector vector = new T3D.Vector();

        if (moveSide == Constants.MoveSide.Move03)
        {
            if (toMiddle)
            {
                // The target is the middle of the two snapped Y values. It is reached from
                // whichever original corner has the lower Y, or from point 0 on a tie.
                double middleY = (answer[0].Y + answer[3].Y) / 2;
                if (Compare.LE(points[0].Y, points[3].Y))
                {
                    vector = new T3D.Vector(new T3D.Point(answer[0].X, middleY, answer[0].Z) - points[0]);
                }
                else
                {
                    vector = new T3D.Vector(new T3D.Point(answer[3].X, middleY, answer[3].Z) - points[3]);
                }
            }
            else
            {
                leftSide = Geo.GetDistanceBeetveenTwoPoints2D(points[0], answer[0]);
                rightSide = Geo.GetDistanceBeetveenTwoPoints2D(points[3], answer[3]);

                // The polygon follows the corner that moved less: point 0 when its move is
                // strictly smaller, otherwise point 3.
                vector = new T3D.Vector(answer[0] - answer[1]);
                if (Compare.GT(rightSide, leftSide))
                {
                    vector = new T3D.Vector(answer[0] - points[0]);
                }
                else if (Compare.GE(leftSide, rightSide))
                {
                    vector = new T3D.Vector(answer[3] - points[3]);
                }
            }
        }
        else if (moveSide == Constants.MoveSide.Move12)
        {
            if (toMiddle)
            {
                double middleY = (answer[1].Y + answer[2].Y) / 2;
                if (Compare.LE(points[1].Y, points[2].Y))
                {
                    vector = new T3D.Vector(new T3D.Point(answer[1].X, middleY, answer[1].Z) - points[1]);
                }
                else
                {
                    vector = new T3D.Vector(new T3D.Point(answer[2].X, middleY, answer[2].Z) - points[2]);
                }
            }
            else
            {
                leftSide = Geo.GetDistanceBeetveenTwoPoints2D(points[1], answer[1]);
                rightSide = Geo.GetDistanceBeetveenTwoPoints2D(points[2], answer[2]);

                vector = new T3D.Vector(answer[1] - answer[0]);
                if (Compare.GT(rightSide, leftSide))
                {
                    vector = new T3D.Vector(answer[1] - points[1]);
                }
                else if (Compare.GE(leftSide, rightSide))
                {
                    vector = new T3D.Vector(answer[2] - points[2]);
                }
            }
        }
        else if (moveSide == Constants.MoveSide.Nothing)
        {
            // For each side, the smaller corner move counts. The polygon then shifts by half the
            // difference along the larger one. Example: 40 and 10 give a shift of 15 along side
            // 0-3's vector.
            toMiddle = false;
            leftSide = Geo.GetDistanceBeetveenTwoPoints2D(points[0], answer[0]);
            rightSide = Geo.GetDistanceBeetveenTwoPoints2D(points[3], answer[3]);
            T3D.Vector vector03 = new T3D.Vector();
            if (Compare.LT(leftSide, rightSide))
            {
                distance03 = leftSide;
                vector03 = new T3D.Vector(answer[0] - points[0]);
            }
            else
            {
                distance03 = rightSide;
                vector03 = new T3D.Vector(answer[3] - points[3]);
            }

            leftSide = Geo.GetDistanceBeetveenTwoPoints2D(points[1], answer[1]);
            rightSide = Geo.GetDistanceBeetveenTwoPoints2D(points[2], answer[2]);
            T3D.Vector vector12 = new T3D.Vector();
            if (Compare.LT(leftSide, rightSide))
            {
                distance12 = leftSide;
                vector12 = new T3D.Vector(answer[1] - points[1]);
            }
            else
            {
                distance12 = rightSide;
                vector12 = new T3D.Vector(answer[2] - points[2]);
            }

            if (Compare.NE(distance03, distance12))
            {
                if (Compare.GT(distance03, distance12))
                {
                    vector = vector03;
                    vector.Normalize();
                    vector *= (distance03 - distance12) / 2;
                }
                else
                {
                    vector = vector12;
                    vector.Normalize();
                    vector *= (distance12 - distance03) / 2;
                }
            }
        }

        answer = new List<T3D.Point>();
        points.ForEach(delegate(T3D.Point a)
        {
            answer.Add(new T3D.Point(a));
        });

        // For Move03 and Move12 both side distances stay zero, so the copy comes back unmoved
        // whenever one of the two compared corners did not move. For Nothing, leftSide and
        // rightSide hold the side 1-2 values here.
        if (!toMiddle && (Compare.ZR(leftSide) || Compare.ZR(rightSide)) && (Compare.ZR(distance12) || Compare.ZR(distance03)))
        {
            return answer;
        }

        // A polygon that does not have four points comes back as an unmoved copy.
        if (answer.Count == 4)
        {
            // TranslatePoints keeps only X and Y of each point, so every Z of the result equals
            // the vector's Z.
            answer = TranslatePoints(answer, vector, false);
        }

        return answer;
    }

    /// <summary>
    /// Intersect the slab face with the given points.
    /// </summary>
    /// <param name="slab">Concrete slab</param>
    /// <param name="pointOne">First point</param>
    /// <param name="pointTwo">Second point</param>
    /// <param name="pointThree">Third point</param>
    /// <returns>Intersected points</returns>
    public static ArrayList IntersectSolidFaces(TSM.Solid slab, T3D.Point pointOne, T3D.Point pointTwo, T3D.Point pointThree)
    {
        ArrayList returnArray = new ArrayList();
        System.Collections.IEnumerator faceEnumerator = slab.IntersectAllFaces(pointOne, pointTwo, pointThree);

        // Only the last face's result is kept. With no intersection, an empty ArrayList comes
        // back.
        while (faceEnumerator.MoveNext())
        {
            returnArray = faceEnumerator.Current as ArrayList;
        }

        return returnArray;
    }

    /// <summary>
    /// Align the given end points to the Y bounds and the heights of the given points.
    /// </summary>
    /// <param name="firstPoint">Point that is found in the beam</param>
    /// <param name="secondPoint">Point that is found in the beam</param>
    /// <param name="points">Soil points</param>
    /// <param name="updateSide">Calibrate which side</param>
    /// <returns>True if the end points have been updated, otherwise false</returns>
    public static bool AlignEndpointsToBounds(ref T3D.Point firstPoint, ref T3D.Point secondPoint, List<T3D.Point> points, Constants.MoveSide updateSide = Constants.MoveSide.Nothing)
    {
        List<T3D.Point> soilPoints = new List<T3D.Point>();
        T3D.LineSegment soilLine = new T3D.LineSegment();
        T3D.Line shoeLine = new T3D.Line(firstPoint, secondPoint);
        bool updated = false;

        Constants.PolygonProperties bounds = GetPolygonBounds(points);
        
        // Calibrate Y
        if (Compare.LT(firstPoint.Y, secondPoint.Y))
        {
            // The lower-Y end takes minY and the other end takes maxY. With equal Y, the first
            // point takes maxY.
            if (Compare.NE(bounds.minY, firstPoint.Y))
            {
                firstPoint.Y = bounds.minY;
                updated = true;
            }

            if (Compare.NE(bounds.maxY, secondPoint.Y))
            {
                secondPoint.Y = bounds.maxY;
                updated = true;
            }
        }
        else
        {
            if (Compare.NE(bounds.minY, secondPoint.Y))
            {
                secondPoint.Y = bounds.minY;
                updated = true;
            }

            if (Compare.NE(bounds.maxY, firstPoint.Y))
            {
                firstPoint.Y = bounds.maxY;
                updated = true;
            }
        }
        
        // Calibrate Z
        if (updateSide == Constants.MoveSide.Move03 || updateSide == Constants.MoveSide.Nothing)
        {
            // Move03 takes the first end's Z from points[0], Move12 takes the second end's Z from
            // points[1], and Nothing does both. The result is marked updated even when Z was
            // already equal. points needs at least two entries.
            firstPoint.Z = points[0].Z;
            updated = true;
        }

        if (updateSide == Constants.MoveSide.Move12 || updateSide == Constants.MoveSide.Nothing)
        {
            secondPoint.Z = points[1].Z;
            updated = true;
        }

        return updated;
    }

    /// <summary>
    /// Calibrate intersected points from the soil
    /// </summary>
    /// <param name="contourPoints">Concrete face points</param>
    /// <param name="points">Soil points</param>
    /// <returns>True, if it has been calibrated otherwise, false</returns>
    public static bool UpdateContourPoints(ref ArrayList contourPoints, List<T3D.Point> points)
    {
        bool updated = false;

        for (int i = 0; i < points.Count; i++)
        {
            // contourPoints needs at least as many entries as points. A differing entry becomes a
            // new ContourPoint with a null chamfer; equal entries keep their objects.
            if (!T3D.Point.AreEqual(points[i], contourPoints[i] as T3D.Point))
            {
                contourPoints[i] = new TSM.ContourPoint(points[i], null);
                updated = true;
            }
        }

        return updated;
    }

    /// <summary>
    /// Check if the given point is on or inside the given polygon.
    /// </summary>
    /// <param name="point">Point</param>
    /// <param name="points">Polygon points</param>
    /// <param name="atSameLevel">At same level</param>
    /// <returns>True if the given point is on or inside the given polygon, otherwise false</returns>
    public static bool IsPointOnOrInsidePolygon(T3D.Point point, List<T3D.Point> points, bool atSameLevel = true)
    {
        bool answer = false;

        // i trails j by one, so every edge is visited, including the closing edge from the last
        // point to the first.
        for (int i = points.Count - 1, j = 0; j < points.Count; i = j++)
        {
            if (atSameLevel)
            {
                // On the same level, lying on any edge is enough.
                if (Geo.IsPointInLineSegment2D(points[i], points[j], point))
                {
                    answer = true;
                    break;
                }
            }
            
            double distance = T3D.Distance.PointToLineSegment(point, new T3D.LineSegment(points[i], points[j]));
            // A hit needs the point to be within 1.5 of the edge and inside the polygon in 2D.
            // Without atSameLevel, the edge must also be at least 0.3 away. So a point farther
            // than 1.5 from every edge is not reported.
            if ((atSameLevel || Compare.GE(distance, 0.3)) &&
                (Compare.LE(distance, 1.5) && Geo.IsPointInsidePolygon2D(points, point, atSameLevel)))
            {
                answer = true;
                break;
            }                
        }

        return answer;
    }

    /// <summary>
    /// Get shifted points for shifting polygon
    /// </summary>
    /// <param name="points">Polygon points</param>
    /// <param name="vector">Shifting vector</param>
    /// <param name="round">Round</param>
    /// <returns>Shifted points</returns>
    public static List<T3D.Point> TranslatePoints(List<T3D.Point> points, T3D.Vector vector, bool round = false)
    {
        List<T3D.Point> shiftedPoints = new List<T3D.Point>();

        for (int i = 0; i < points.Count; i++)
        {
            // The source Z is dropped, so every result Z equals vector.Z.
            T3D.Point shiftedPoint = new T3D.Point(points[i].X, points[i].Y) + vector;

            if (round)
            {
                // Math.Round rounds halves to even: 2.5 becomes 2 and 3.5 becomes 4.
                shiftedPoint.X = System.Math.Round(shiftedPoint.X);
                shiftedPoint.Y = System.Math.Round(shiftedPoint.Y);
            }

            shiftedPoints.Add(shiftedPoint);
        }

        return shiftedPoints;
    }

    /// <summary>
    /// Remove extra points that are going to create problem while defining shed's points
    /// </summary>
    /// <param name="points">Bottom points</param>
    /// <returns>Sorted bottom points</returns>
    public static List<T3D.Point> SortAndTrimPoints(List<T3D.Point> points)
    {
        // Sorts the caller's list in place and returns that same list. CompareByZ puts the highest
        // Z first, so the top four points are kept.
        points.Sort(CompareByZ);

        while (points.Count > 4)
        {
            points.RemoveAt(4);
        }

        int index = 3;

        // Points more than 50 below the highest are dropped. Example: Z values 100, 90, 40 and 30
        // keep only 100 and 90.
        if (points.Count >= 3 && Compare.LT(points[2].Z, points[0].Z - 50))
        {
            points.RemoveAt(2);
            index--;
        }

        if (points.Count > index && Compare.LT(points[index].Z, points[0].Z - 50))
        {
            points.RemoveAt(index);
        }

        if (points.Count > 2)
        {
            // Of what remains, only the lowest and the highest Y survive.
            points.Sort(CompareByY);

            while (points.Count > 2)
            {
                points.RemoveAt(1);
            }
        }

        return points;
    }

    /// <summary>
    /// Remove empty and repeated points, also the closing point that repeats the first one
    /// </summary>
    /// <param name="points">Points</param>
    public static void RemoveDuplicatePoints(ref List<T3D.Point> points)
    {
        if (points.Count > 1)
        {
            for (int i = 1; i < points.Count; i++)
            {
                if (points[i] == null)
                {
                    points.RemoveAt(i);
                    i--;
                }
                else if (Geo.CompareTwoPoints3D(points[i], points[i - 1]))
                {
                    // A repeat of the previous point removes the earlier one. A repeat of any
                    // older point removes the later one.
                    points.RemoveAt(i - 1);
                    i--;
                }
                else if (i > 1)
                {
                    for (int j = 0; j < i; j++)
                    {
                        if (Geo.CompareTwoPoints3D(points[i], points[j]))
                        {
                            points.RemoveAt(i);
                            i--;
                            break;
                        }
                    }
                }
            }

            // A closing point that repeats the first point is removed after the scan.
            if (Geo.CompareTwoPoints3D(points[0], points[points.Count - 1]))
            {
                points.RemoveAt(points.Count - 1);
            }
        }
    }

    /// <summary>
    /// Remove points that repeat the previous point
    /// </summary>
    /// <param name="points">Points</param>
    /// <returns>Points without consecutive duplicates</returns>
    public static List<T3D.Point> RemoveConsecutiveDuplicates(List<T3D.Point> points)
    {
        List<T3D.Point> answer = new List<T3D.Point>();

        if (points.Count > 0)
        {
            answer.Add(points[0]);
            for (int i = 1; i < points.Count; i++)
            {
                // Each point is compared with the last kept point, so a run of equal points
                // collapses to its first. The kept objects are the caller's, not copies.
                if (!Geo.CompareTwoPoints3D(points[i], answer[answer.Count - 1]))
                {
                    answer.Add(points[i]);
                }
            }
        }

        return answer;
    }

    /// <summary>
    /// Remove extra points that are going to create lines that have no length
    /// </summary>
    /// <param name="points">Points</param>
    public static void RemoveRedundantPoints(ref List<T3D.Point> points)
    {
        // The library works on the passed list; the ref itself is never reassigned.
        cs_net_lib.PolygonOperation.RemoveUnnecessaryPolygonPoints(points);
    }

    /// <summary>
    /// Filter the points by their X coordinate
    /// </summary>
    /// <param name="points">Points</param>
    /// <param name="limitX">X limit</param>
    /// <param name="getCloser">If true, points at or above the limit are kept, otherwise points at or below it</param>
    /// <returns>Filtered points</returns>
    public static List<T3D.Point> FilterPointsByThreshold(List<T3D.Point> points, double limitX, bool getCloser)
    {
        List<T3D.Point> answer = new List<T3D.Point>();

        points.ForEach(delegate(T3D.Point a)
        {
            // Both limits are inclusive, and the kept points are the caller's objects.
            if ((getCloser && Compare.GE(a.X, limitX)) || (!getCloser && Compare.LE(a.X, limitX)))
            {
                answer.Add(a);
            }
        });
        
        return answer;
    }

    /// <summary>
    /// Compare two fillers. Method that sorts the slabs based on their location, from bottom left to up right.
    /// It sorts slabs based on X coordinate. Usually used together with Sort method.
    /// </summary>
    /// <param name="a">First filler object</param>
    /// <param name="c">Second filler object</param>
    /// <returns>Sorted objects</returns>
    public static int CompareFillerObjects(Constants.FillerObject a, Constants.FillerObject c)
    {
        // Only the X of minimumPoint decides. Equal X gives 0, and List.Sort is not stable, so
        // such slabs may come out in any order.
        return CompareByX(a.minimumPoint, c.minimumPoint);
    }

    /// <summary>
    /// Compare two points. Method that sorts the points based on their location, from bottom to up.
    /// It sorts points based on X coordinate. Usually used together with Sort method.
    /// </summary>
    /// <param name="a">First point</param>
    /// <param name="c">Second point</param>
    /// <returns>Sorted points</returns>
    public static int CompareByX(T3D.Point a, T3D.Point c)
    {
        int answer = 0;  // init  

        if (Compare.LT(a.X, c.X))
        {
            answer = -1;
        }
        else if (Compare.GT(a.X, c.X))
        {
            answer = 1;
        }

        return answer;
    }

    /// <summary>
    /// Compare two points. Method that sorts the points based on their location, from bottom to up.
    /// It sorts points based on Y coordinate. Usually used together with Sort method.
    /// </summary>
    /// <param name="a">First point</param>
    /// <param name="c">Second point</param>
    /// <returns>Sorted points</returns>
    public static int CompareByY(T3D.Point a, T3D.Point c)
    {
        int answer = 0;
        if (Compare.LT(a.Y, c.Y))
        {
            answer = -1;
        }
        else if (Compare.GT(a.Y, c.Y))
        {
            answer = 1;
        }

        return answer;
    }

    /// <summary>
    /// Compare two points. Method that sorts the points based on their location, from top to bottom.
    /// It sorts points based on Z coordinate. Usually used together with Sort method.
    /// </summary>
    /// <param name="a">First point</param>
    /// <param name="c">Second point</param>
    /// <returns>Sorted points</returns>
    public static int CompareByZ(T3D.Point a, T3D.Point c)
    {
        int answer = 0;
        if (Compare.LT(a.Z, c.Z))
        {
            // The signs are reversed so that sorting puts the highest Z first.
            answer = 1;
        }
        else if (Compare.GT(a.Z, c.Z))
        {
            answer = -1;
        }

        return answer;
    }

    /// <summary>
    /// Update the shape points from the given points and reduce the point tolerances by the moved distances.
    /// </summary>
    /// <param name="definitionPoints">ShapeStruct</param>
    /// <param name="virtualPoints">Virtual Points</param>
    /// <returns>True, if there has been a change, otherwise false</returns>
    public static bool UpdateShapeTolerances(ref Constants.ShapeStruct definitionPoints, List<T3D.Point> virtualPoints)
    {
        // minShape, mainShape and pointTolerances need at least as many entries as virtualPoints.
        TSM.Polygon mainShape = Geo.ConvertPolygon(definitionPoints.mainShape);
        TSM.Polygon shapeOfMin = Geo.ConvertPolygon(definitionPoints.minShape);
        bool answer = false;
        // Both polygons were converted before the loop, so moving a shape point here does not
        // change the inside tests for later points.
        for (int i = 0; i < virtualPoints.Count; i++)
        {
            Constants.PointTolerance pointTolerance = definitionPoints.pointTolerances[i];

            // A point inside the min shape uses up maxSmallerTolerance, and a point outside the
            // main shape uses up maxBiggerTolerance. A point between the two shapes changes
            // nothing. Example: remaining 20 and a move of 5 leave 15, while a move of 25 leaves
            // 0.
            if (Geo.IsPointInsidePolygon2D(shapeOfMin, virtualPoints[i], true))
            {
                double distance = T3D.Distance.PointToPoint(definitionPoints.minShape[i], virtualPoints[i]);

                if (Compare.GT(distance, pointTolerance.maxSmallerTolerance))
                {
                    pointTolerance.maxSmallerTolerance = 0;
                }                        
                else if (Compare.GT(distance, 0))
                {
                    pointTolerance.maxSmallerTolerance -= distance;
                }
                
                if (Compare.GT(distance, 0)) 
                {
                    definitionPoints.minShape[i] = new T3D.Point(virtualPoints[i]);
                    answer = true;                               
                }
            }
            else if (!Geo.IsPointInsidePolygon2D(mainShape, virtualPoints[i], true))
            {
                double distance = T3D.Distance.PointToPoint(definitionPoints.mainShape[i], virtualPoints[i]);

                if (Compare.GT(distance, pointTolerance.maxBiggerTolerance))
                {
                    pointTolerance.maxBiggerTolerance = 0;
                }                        
                else if (Compare.GT(distance, 0))
                {
                    pointTolerance.maxBiggerTolerance -= distance;
                }
                
                if (Compare.GT(distance, 0))
                {
                    definitionPoints.mainShape[i] = new T3D.Point(virtualPoints[i]);
                    answer = true;
                }
            }

            definitionPoints.pointTolerances[i] = pointTolerance;
        }

        return answer;
    }

    /// <summary>
    /// Square the skewed sides of the polygon according to the given shape.
    /// </summary>
    /// <param name="points">Polygon points</param>
    /// <param name="shape">Right angles shape</param>
    /// <param name="maxAngle">Allowed skew angle</param>
    /// <param name="halfPositionSides">Sides that are moved to the half position</param>
    /// <returns>Shift of the polygon in Y</returns>
    public static T3D.Vector AdjustRightAngles(ref List<T3D.Point> points, Constants.SlabRightAnglesShape shape, double maxAngle, List<int> halfPositionSides)
    {
        // Only four-point polygons are changed. Anything else, or a polygon whose sides are
        // already square, returns a zero vector and leaves the points untouched.
        T3D.Vector answer = new T3D.Vector();

        if (points.Count != 4)
        {
            return answer;
        }

        // shift and otherShift are the Y offsets between the ends of side 0-3 and of side 1-2, and
        // they are never negative. Example: Y0 = 0 and Y3 = 100 give 100.
        double shift = T3D.Distance.PointToPoint(new T3D.Point(0, points[0].Y), new T3D.Point(0, points[3].Y));
        double otherShift = T3D.Distance.PointToPoint(new T3D.Point(0, points[1].Y), new T3D.Point(0, points[2].Y));

        if (Compare.ZR(shift) && Compare.ZR(otherShift))
        {
            return answer;
        }

        bool isFirstSideSkewed = false;
        bool isSecondSideSkewed = false;

        if (Compare.NZ(shift))
        {
            // maxAngle is compared with Atan output, so it is in radians. Example: a shift of 100
            // over X 1000 gives atan(0.1) ≈ 0.0997 rad, about 5.7 degrees.
            isFirstSideSkewed = Compare.GT(System.Math.Abs(System.Math.Atan(shift / points[3].X)), System.Math.Abs(maxAngle));
        }

        if (Compare.NZ(otherShift))
        {
            isSecondSideSkewed = Compare.GT(System.Math.Abs(System.Math.Atan(otherShift / points[2].X)), System.Math.Abs(maxAngle));
        }

        if (!isFirstSideSkewed && !isSecondSideSkewed)
        {
            return answer;
        }

        // Sides listed in halfPositionSides (0 for side 0-3, 1 for side 1-2) are left for the
        // half-position step below.
        bool moveFirstSide = isFirstSideSkewed && !halfPositionSides.Contains(0);
        bool moveSecondSide = isSecondSideSkewed && !halfPositionSides.Contains(1);

        // All inside: side 0-3 takes the larger of its two Y values, side 1-2 takes the smaller,
        // and the returned shift records both moves.
        if (shape == Constants.SlabRightAnglesShape.PerpendicularAllInside)
        {
            if (moveFirstSide)
            {
                if (Compare.LT(points[0].Y, points[3].Y))
                {
                    points[0].Y = points[3].Y;
                }
                else
                {
                    points[3].Y = points[0].Y;
                }

                answer.Y -= shift;
            }

            if (moveSecondSide)
            {
                if (Compare.GT(points[1].Y, points[2].Y))
                {
                    points[1].Y = points[2].Y;
                }
                else
                {
                    points[2].Y = points[1].Y;
                }

                answer.Y += otherShift;
            }
        }
        else if (shape == Constants.SlabRightAnglesShape.PerpendicularAllOutside)
        {
            // All outside moves each side the other way and leaves the returned shift at zero.
            if (moveFirstSide)
            {
                if (Compare.GT(points[0].Y, points[3].Y))
                {
                    points[0].Y = points[3].Y;
                }
                else
                {
                    points[3].Y = points[0].Y;
                }
            }

            if (moveSecondSide)
            {
                if (Compare.LT(points[1].Y, points[2].Y))
                {
                    points[1].Y = points[2].Y;
                }
                else
                {
                    points[2].Y = points[1].Y;
                }
            }
        }

        moveFirstSide = halfPositionSides.Contains(0) && shape != Constants.SlabRightAnglesShape.PerpendicularHalfPosition;
        moveSecondSide = halfPositionSides.Contains(1) && shape != Constants.SlabRightAnglesShape.PerpendicularHalfPosition;

        // Without the half-position shape and with no sides listed, squaring is finished.
        if (shape != Constants.SlabRightAnglesShape.PerpendicularHalfPosition && halfPositionSides.Count <= 0)
        {
            return answer;
        }

        // Both ends move by half the offset and meet at the middle Y. Example: Y0 = 0 and Y3 = 100
        // become 50 and 50, and the result shifts by -50 in Y.
        if (Compare.NZ(shift) && isFirstSideSkewed && (shape == Constants.SlabRightAnglesShape.PerpendicularHalfPosition || moveFirstSide))
        {
            shift = shift / 2;
            if (Compare.GT(points[0].Y, points[3].Y))
            {
                points[0].Y -= shift;
                points[3].Y += shift;
            }
            else
            {
                points[0].Y += shift;
                points[3].Y -= shift;
            }

            answer.Y -= shift;
        }

        if (Compare.NZ(otherShift) && isSecondSideSkewed && (shape == Constants.SlabRightAnglesShape.PerpendicularHalfPosition || moveSecondSide))
        {
            otherShift /= 2;
            if (Compare.GT(points[1].Y, points[2].Y))
            {
                points[1].Y -= otherShift;
                points[2].Y += otherShift;
            }
            else
            {
                points[1].Y += otherShift;
                points[2].Y -= otherShift;
            }

            answer.Y += otherShift;
        }

        return answer;
    }
    #endregion

    #region Private Functions
    /// <summary>
    /// Get index of the shortests distance
    /// </summary>
    /// <param name="points">Points</param>
    /// <returns>Index of the shortests distance</returns>
    private static int GetIndexOfTheShortestDistance(List<T3D.Point> points)
    {
        Constants.PolygonProperties polygon = GetPolygonBounds(points);

        // The corner is the bounding box minimum and need not be one of the points.
        T3D.Point bottomLeftPoint = new T3D.Point(polygon.minX, polygon.minY);
        T3D.Point closestPoint = new T3D.Point(points[0]);

        bottomLeftPoint.Z = closestPoint.Z;
        double shortestDistance = T3D.Distance.PointToPoint(bottomLeftPoint, closestPoint);
        int indexNumber = 0;
        
        for (int i = 1; i < points.Count; i++)
        {
            double distance = T3D.Distance.PointToPoint(bottomLeftPoint, new T3D.Point(points[i]));
            // Only a strictly smaller distance wins, so on a tie the lower index is kept.
            if (Compare.LT(distance * 100, shortestDistance * 100))
            {
                closestPoint = points[i];
                shortestDistance = distance;
                indexNumber = i;
            }
        }

        return indexNumber;
    }

    /// <summary>
    /// Check if the points of the second line lie on the first line
    /// </summary>
    /// <param name="firstPointOne">First point of the first polygon</param>
    /// <param name="firstPointTwo">Second point of the first polygon</param>
    /// <param name="secondPointOne">First point of the second polygon</param>
    /// <param name="secondPointTwo">Second point of the second polygon</param>
    /// <returns>If the points of the second line lie on the first line -> true, otherwise -> false</returns>
    private static bool AreTwoPointsInTheSameLine(T3D.Point firstPointOne, T3D.Point firstPointTwo, T3D.Point secondPointOne, T3D.Point secondPointTwo)
    {
        bool answer = false;

        // Each point of the second pair must project onto itself on the infinite line through the
        // first pair.
        if (T3D.Point.AreEqual(T3D.Projection.PointToLine(secondPointOne, new T3D.Line(firstPointOne, firstPointTwo)), secondPointOne))
        {
            if (T3D.Point.AreEqual(T3D.Projection.PointToLine(secondPointTwo, new T3D.Line(firstPointOne, firstPointTwo)), secondPointTwo))
            {
                answer = true;
            }
        }

        return answer;
    }

    /// <summary>
    /// Reset point order after operation
    /// </summary>
    /// <param name="points">Polygon points</param>
    /// <param name="number">Index number</param>
    private static void SetPointOrderRightWay(ref List<T3D.Point> points, int number)
    {
        List<T3D.Point> updatedList = new List<T3D.Point>();
        for (int i = number; i < points.Count; i++)
        {
            updatedList.Add(points[i]);
        }

        for (int i = 0; i < number; i++)
        {
            updatedList.Add(points[i]);
        }
        
        if (updatedList.Count > 1)
        {
            T3D.Point secondPoint = updatedList[1]; 
            T3D.Point lastPoint = updatedList[updatedList.Count - 1];
            points = updatedList;

            // After rotating so that index number comes first, the order behind the first point is
            // reversed when the last point is not right of and below the second. Example: [a, b,
            // c, d] becomes [a, d, c, b]. Lists of one point or none are only rotated.
            if (Compare.LE(lastPoint.X, secondPoint.X) || 
                Compare.GE(lastPoint.Y, secondPoint.Y))
            {
                updatedList = new List<T3D.Point>();
                updatedList.Add(points[0]);
                for (int i = points.Count - 1; i > 0; i--)
                {
                    updatedList.Add(points[i]);
                }
            }
        }

        points = updatedList;
    }
    #endregion
}
