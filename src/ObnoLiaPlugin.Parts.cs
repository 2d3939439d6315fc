/*
 * Builds slab-related parts in a Tekla model and reworks their geometry. Slab beams and left and
 * right border beams are created from point pairs. Corner points are read off contour plates, and
 * points are projected onto a plane. Four-point slab outlines are sorted into the shared endShapes
 * and primaryShapes lists. Existing parts are cut with temporary contour plates, and parts are
 * joined. CreateOffsetSlabs first calls BuildOutlinePolygons and then hands the outlines to
 * CreateContourPlates. The methods share the settings, model and partGroups fields and the corner
 * polygons cornerPointsA and cornerPointsB.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using TS = Tekla.Structures.Model.Position;

using Connection = cs_net_lib.Connection;
using cs_net_lib;

namespace ObnoLia
{
    public partial class ObnoLiaPlugin : PluginBase
    {
        //≈≈≈≈≈≈≈≈≈SlabPlate Adjustment≈≈≈≈≈≈≈≈≈≈
        private void AssignShapeGroup(List<Point> points, bool isFirst, bool isLeftSide, ref FiligreeObject filigree)
        {
            // The side picks which list the filigree is tagged with. That choice is made in both
            // branches below, whether or not shape grouping happens.
            FiligreeObject.ListType listType;

            if (isLeftSide)
                listType = FiligreeObject.ListType.Left;
            else
                listType = FiligreeObject.ListType.Right;

            // Shapes are grouped only when UnifySlabs is 1 and the outline has exactly four
            // points. Any other outline just gets its list type.
            if (settings.UnifySlabs == 1 && points.Count == 4)
            {
                // The end-shape list serves the first slab on the left side and every non-first
                // slab on the right side. For example, isLeftSide true with isFirst false uses
                // primaryShapes.
                bool useEndShapes = (isLeftSide && isFirst) || (!isLeftSide && !isFirst);
                List<Constants.ShapeStruct> shapes;
                if (useEndShapes)
                    shapes = endShapes;
                else
                    shapes = primaryShapes;
                filigree.SetListType(listType);
                Constants.ShapeStruct shape;
                // A negative index means no stored shape matched within the dimension and point
                // tolerances. The out shape is used in both branches.
                int index = filigree.FindSimilarShapeInList(shapes, dimensions, pointTolerance, out shape, null);

                if (index < 0)
                {
                    // A new shape is appended, so its group number is its position: the last
                    // index, Count - 1.
                    shapes.Add(shape);
                    filigree.SetShapeGroup(shapes.Count - 1, listType);
                }
                else
                {
                    // A matched entry is overwritten with the shape just returned, and the group
                    // number stays the matched index.
                    shapes[index] = shape;
                    filigree.SetShapeGroup(index, listType);
                }

                if (useEndShapes)
                    endShapes = shapes;
                else
                    primaryShapes = shapes;
            }
            else
            {
                filigree.SetListType(listType);
            }
        }

        private List<Point> ProjectPointsToPlane(List<Point> points, GeometricPlane plane, Line firstLine, Line secondLine)
        {
            // Returns a new list with the same count and order as the input. Each point is copied,
            // so the caller's points are never changed.
            List<Point> result = new List<Point>();

            for (int i = 0; i < points.Count; i++)
            {
                // The distance is multiplied by 1000 before it is compared with zero. Points
                // already on the plane are copied unchanged in the else branch.
                if (Compare.GT(Distance.PointToPlane(points[i], plane) * 1000, 0))
                {
                    Point projected;

                    if (firstLine != null && secondLine != null)
                    {
                        // With both lines given, the point goes onto the nearer line. When the
                        // distances compare as not greater, the first line wins.
                        if (Compare.GT(Distance.PointToLine(points[i], firstLine), Distance.PointToLine(points[i], secondLine)))
                            projected = Projection.PointToLine(points[i], secondLine);
                        else
                            projected = Projection.PointToLine(points[i], firstLine);
                    }
                    else
                    {
                        // With only one line, the projection onto that line is kept only if it
                        // leaves X unchanged. Otherwise it falls back to the plane. For example, a
                        // point at X=500 landing at X=520 on the line is projected onto the plane
                        // instead. With no line at all, the plane projection is used.
                        bool projectToPlane = true;
                        projected = Projection.PointToPlane(points[i], plane);

                        if (firstLine != null)
                        {
                            projected = Projection.PointToLine(points[i], firstLine);
                            projectToPlane = Compare.NE(projected.X, points[i].X);
                        }
                        else if (secondLine != null)
                        {
                            projected = Projection.PointToLine(points[i], secondLine);
                            projectToPlane = Compare.NE(projected.X, points[i].X);
                        }

                        if (projectToPlane)
                            projected = Projection.PointToPlane(points[i], plane);
                    }

                    // A point near either corner polygon overrides the choice above. It is
                    // projected onto the plane and keeps its original X, so corner positions do
                    // not slide along X.
                    if (FiligreeGeometry.IsNearPolygonPoint(cornerPointsA, points[i]) || FiligreeGeometry.IsNearPolygonPoint(cornerPointsB, points[i]))
                    {
                        projected = Projection.PointToPlane(points[i], plane);
                        projected.X = points[i].X;
                    }
                    result.Add(new Point(projected));
                }
                else
                {
                    result.Add(new Point(points[i]));
                }
            }
            return result;
        }

        private void CreateOffsetSlabs(List<Part> parts, List<int> cutPartIds, Constants.PolygonProperties properties)
        {
            // An empty part list creates no plates and no cuts.
            if (parts.Count > 0)
            {
                // The height is the Z span of the polygon. A span thinner than the slab profile
                // thickness is replaced by 1000.
                double height = properties.maxZ - properties.minZ;

                if (Compare.LT(height, settings.SlabProfileThickness))
                    height = 1000;

                // Outlines are placed at mid-height, minZ + height / 2, before the height is
                // enlarged for the cutting plate.
                List<List<Point>> outlines = BuildOutlinePolygons(parts, properties.minZ + height / 2);

                // The plate is twice the height, and 1.5 times that again when either slab angle
                // is nonzero. For example, 300 gives 600 and then 900, which is rounded to a whole
                // number for the profile.
                height *= 2;
                if (Compare.NZ(settings.LeftSlabAngle) || Compare.NZ(settings.RightSlabAngle))
                    height *= 1.5;

                CreateContourPlates(parts, outlines, cutPartIds, Math.Round(height, 0));
            }
        }

        private void CreateContourPlates(List<Part> parts, List<List<Point>> outlines, List<int> cutPartIds, double thickness)
        {
            // outlines must line up index for index with parts, since outlines[i] is read for
            // parts[i].
            for (int i = 0; i < parts.Count; i++)
            {
                double margin = 0;
                List<double> margins = new List<double>();
                // The class lists are checked in order 1, 2, 3, and the first match wins. A class
                // in none of them gets margin 0 and no offset list, so the reduction below uses
                // zero.
                bool isPrimaryClass = settings.CutoutClasses1.Contains(parts[i].Class);

                if (isPrimaryClass)
                {
                    if (settings.CutoutOffsets1.Count > 0)
                    {
                        margin = settings.CutoutOffsets1[0];
                        margins = settings.CutoutOffsets1;
                    }
                }
                else if (settings.CutoutClasses2.Contains(parts[i].Class))
                {
                    if (settings.CutoutOffsets2.Count > 0)
                    {
                        margin = settings.CutoutOffsets2[0];
                        margins = settings.CutoutOffsets2;
                    }
                }
                else if (settings.CutoutClasses3.Contains(parts[i].Class) && settings.CutoutOffsets3.Count > 0)
                {
                    margin = settings.CutoutOffsets3[0];
                    margins = settings.CutoutOffsets3;
                }

                Polygon outline = Geo.ConvertPolygon(outlines[i]);
                // With more than one offset value, the whole list goes to PolygonOffset on a
                // separate copy of the outline. The result replaces the outline only if it still
                // has at least three points.
                if (margins.Count > 1)
                {
                    Polygon offsetOutline = Geo.ConvertPolygon(outlines[i]);

                    PolygonOperation.PolygonOffset(offsetOutline, margins, false, true);

                    if (offsetOutline != null && offsetOutline.Points.Count > 2)
                    {
                        outline = offsetOutline;
                    }
                }
                else
                {
                    // With one offset value or none, the outline is reduced by the first value.
                    // The first resulting polygon is used if it has at least three points;
                    // otherwise the unchanged outline stays.
                    List<Polygon> reduced = PolygonOperation.ReduseSizePolygon(outlines[i], margin);
                    if (reduced != null && reduced.Count > 0 && reduced[0].Points.Count > 2)
                    {
                        outline = reduced[0];
                    }
                }

                ContourPlate plate = new ContourPlate();
                foreach (Point point in outline.Points)
                {
                    plate.AddContourPoint(new ContourPoint(point, null));
                }
                // The profile text ends with the rounded thickness. MIDDLE depth centres the plate
                // on the outline's elevation.
                plate.Profile.ProfileString = ReportCodes.GetString(3318) + thickness.ToString();
                plate.Position.Depth = TS.DepthEnum.MIDDLE;
                plate.Material.MaterialString = ReportCodes.GetString(3315);
                plate.Insert();
                plate.Class = BooleanPart.BooleanOperativeClassName;

                Solid solid = plate.GetSolid();

                // The plate's solid bounding box limits the search. Only parts whose ID is in
                // cutPartIds get a boolean cut; other parts in the box are left alone.
                ModelObjectEnumerator objects = model.GetModelObjectSelector().GetObjectsByBoundingBox(solid.MinimumPoint, solid.MaximumPoint);

                while (objects.MoveNext())
                {
                    Part part = objects.Current as Part;

                    if (part != null && cutPartIds.Contains(part.Identifier.ID))
                    {
                        BooleanPart cut = new BooleanPart
                        {
                            Father = part
                        };

                        cut.SetOperativePart(plate);
                        cut.Type = BooleanPart.BooleanTypeEnum.BOOLEAN_CUT;
                        cut.Insert();
                    }
                }
                // The temporary plate is deleted after the loop has inserted the cuts for every
                // matching part found in the box.
                plate.Delete();
            }
        }

        // Slab polygon creation
        private List<List<Point>> BuildOutlinePolygons(List<Part> parts, double elevation)
        {
            // Each part yields one outline, possibly empty, so the result stays index-aligned with
            // parts.
            List<List<Point>> outlines = new List<List<Point>>();
            // The parts and, later, the outline lists are added to setPlane between Begin and End.
            // The outlines must be added before End.
            SetPlane setPlane = new SetPlane(model);

            setPlane.Add(parts);

            setPlane.Begin(cs_net_lib.Extensions.Extensions.GetGlobal(model));
            for (int i = 0; i < parts.Count; i++)
            {
                // Only the first base polygon's contour is used. A part with no base polygon
                // contributes an empty list.
                List<BasePolygonCreator.ClipperPolygon> basePolygons = BasePolygonCreator.MakeBaseOutline(parts[i]);
                List<Point> points = new List<Point>();

                if (basePolygons.Count > 0)
                {
                    basePolygons[0].Contour.ForEach(delegate (ClipperLib.IntPoint n)
                    {
                        points.Add(BasePolygonCreator.ToPoint(n));
                    });
                }
                outlines.Add(points);
            }
            setPlane.Add(outlines);

            setPlane.End();

            // The elevation is added after End, shifting every outline point in place.
            for (int i = 0; i < outlines.Count; i++)
            {
                outlines[i].ForEach(delegate (Point n)
                {
                    n.Z += elevation;
                });
            }
            return outlines;
        }

        private void ConnectParts(List<Part> parts, List<int> skippedIndexes)
        {
            // Every ordered pair i≠j is visited, so each pair is joined in both directions. With
            // SlabJoin 0 all pairs are joined. With SlabJoin 1, pairs whose first index is in
            // skippedIndexes are left out. Any other value joins nothing here.
            for (int i = 0; i < parts.Count; i++)
            {
                for (int j = 0; j < parts.Count; j++)
                {
                    if (i != j && (settings.SlabJoin == 0 || (settings.SlabJoin == 1 && !skippedIndexes.Contains(i))))
                    {
                        Connection.ConnectPartToPart(parts[i], parts[j], cs_net_lib.Constants.ConnectionType.CREATE_NO_CONNECTION, null);
                    }
                }
            }

            // With SlabJoin 1 and any main-slab or border flag on, each group in partGroups with
            // at least two parts becomes a cast unit, with its first part as the main part. The
            // parts parameter is reused for each group.
            if (settings.SlabJoin == 1 && (settings.MainLeftSlab == 1 || settings.MainRightSlab == 1 || settings.LeftBorder == 1 || settings.RightBorder == 1))
            {
                for (int i = 0; i < partGroups.Count; i++)
                {
                    parts = partGroups[i];
                    if (parts != null && parts.Count > 1)
                        for (int j = 1; j < parts.Count; j++)
                        {
                            Connection.ConnectPartToPart(parts[0], parts[j], cs_net_lib.Constants.ConnectionType.CAST_UNIT, null);
                        }
                }
            }
        }

        private List<Point> GetPlateCorners(ContourPlate plate, bool fromLeft, GeometricPlane plane)
        {
            // The method finds the contour point with the smallest X when fromLeft is set,
            // otherwise the largest X. Both values are multiplied by 100 before comparing, and a
            // tie keeps the earlier index.
            ArrayList contourPoints = plate.Contour.ContourPoints;
            List<Point> corners = new List<Point>();
            int extremeIndex = 0;
            int farIndex = contourPoints.Count - 2;
            double extremeX = ((ContourPoint)contourPoints[0]).X;

            for (int i = 1; i < contourPoints.Count; i++)
            {
                double x = ((ContourPoint)contourPoints[i]).X;

                if (fromLeft && Compare.LT(x * 100, extremeX * 100))
                {
                    extremeX = x;
                    extremeIndex = i;
                }
                else if (!fromLeft && Compare.GT(x * 100, extremeX * 100))
                {
                    extremeX = x;
                    extremeIndex = i;
                }
            }

            // The neighbours of the extreme point wrap around the closed contour.
            int nextIndex = extremeIndex + 1;
            int previousIndex = extremeIndex - 1;

            if (nextIndex >= contourPoints.Count)
                nextIndex = 0;
            if (previousIndex < 0)
                previousIndex = contourPoints.Count - 1;

            ContourPoint extremePoint = contourPoints[extremeIndex] as ContourPoint;
            ContourPoint nextPoint = contourPoints[nextIndex] as ContourPoint;
            Vector direction = new Vector(extremePoint - nextPoint);

            direction.Normalize();
            // When the edge to the next point runs more along Y than X, next and previous are
            // swapped. The new nextIndex always equals the old previousIndex, so far moves one
            // step past the new previous. For example, with 4 points and extreme 2: next becomes
            // 1, previous 3, and far 4, which wraps to 0.
            if (Compare.GT(Math.Abs(direction.Y), Math.Abs(direction.X)))
            {
                nextIndex = extremeIndex - 1;
                if (nextIndex < 0)
                    nextIndex = contourPoints.Count - 1;
                if (nextIndex == previousIndex)
                {
                    previousIndex = extremeIndex + 1;
                    if (previousIndex >= contourPoints.Count)
                        previousIndex = 0;
                    farIndex = previousIndex + 1;
                }
            }

            // The two neighbours coincide only for a contour of two points, since each is one step
            // away in opposite directions.
            if (nextIndex == previousIndex)
            {
                previousIndex = extremeIndex - 1;
                if (previousIndex < 0)
                    previousIndex = contourPoints.Count - 1;
                farIndex = previousIndex - 1;
            }

            if (farIndex >= contourPoints.Count)
                farIndex = 0;
            else if (farIndex < 0)
                farIndex = contourPoints.Count - 1;

            // The profile string must be a plain integer, or int.Parse throws. The full thickness
            // is used for FRONT depth, half for MIDDLE and none for BEHIND.
            double offset = Int32.Parse(plate.Profile.ProfileString);

            if (plate.Position.Depth == TS.DepthEnum.BEHIND)
                offset = 0;
            else if (plate.Position.Depth == TS.DepthEnum.MIDDLE)
                offset /= 2;

            SetPlane setPlane = new SetPlane(model);
            setPlane.Add(contourPoints);

            // The corner points are built in the plate's coordinate system. Each one adds the
            // depth offset and the point's chamfer DZ1 to Z. They are added to setPlane before
            // End, together with the contour points.
            setPlane.Begin(plate.GetCoordinateSystem());
            ContourPoint contourPoint = contourPoints[extremeIndex] as ContourPoint;
            Point first = new Point(contourPoint.X, contourPoint.Y, contourPoint.Z + offset + contourPoint.Chamfer.DZ1);

            contourPoint = contourPoints[nextIndex] as ContourPoint;
            Point second = new Point(contourPoint.X, contourPoint.Y, contourPoint.Z + offset + contourPoint.Chamfer.DZ1);

            contourPoint = contourPoints[previousIndex] as ContourPoint;
            Point third = new Point(contourPoint.X, contourPoint.Y, contourPoint.Z + offset + contourPoint.Chamfer.DZ1);

            contourPoint = contourPoints[farIndex] as ContourPoint;
            Point fourth = new Point(contourPoint.X, contourPoint.Y, contourPoint.Z + offset + contourPoint.Chamfer.DZ1);

            setPlane.Add(new Point[] { first, second, third, fourth });
            setPlane.End();

            // If the extreme-to-next edge meets the plane somewhere other than at first, that
            // intersection pairs with first. Otherwise the pair is first and second. Each pair is
            // sorted by X, so the result is always four points: two X-ordered pairs.
            Point intersection = Intersection.LineToPlane(new Line(first, second), plane);

            if (intersection != null && !Point.AreEqual(intersection, first))
            {
                corners.Add(intersection);
                corners.Add(first);
            }
            else
            {
                corners.Add(first);
                corners.Add(second);
            }
            corners.Sort(PolygonGeometry.CompareByX);

            intersection = Intersection.LineToPlane(new Line(third, fourth), plane);
            List<Point> otherCorners = new List<Point>();

            if (intersection != null && !Point.AreEqual(intersection, third))
            {
                otherCorners.Add(intersection);
                otherCorners.Add(third);
            }
            else
            {
                otherCorners.Add(third);
                otherCorners.Add(fourth);
            }

            otherCorners.Sort(PolygonGeometry.CompareByX);

            corners.AddRange(otherCorners);
            return corners;
        }

        private bool CreateBeamWithOutline(Point start, Point end, out Beam beam, out List<Point> outline, Constants.SlabDefinition slab, TS.PlaneEnum plane = TS.PlaneEnum.MIDDLE)
        {
            // The later SlabBeamPrefix assignment overrides SlabPrefix as the part number prefix.
            bool inserted = false;

            beam = new Beam(start, end);

            beam.Name = settings.SlabName;
            beam.Class = settings.SlabClass;
            beam.Profile.ProfileString = settings.SlabProfileThickness + "*" + settings.SlabProfileWidth;
            beam.Material.MaterialString = settings.SlabMaterial;
            beam.PartNumber.Prefix = settings.SlabPrefix;
            beam.PartNumber.StartNumber = settings.SlabStartNum;
            beam.AssemblyNumber.Prefix = settings.SlabPrefix2;
            beam.AssemblyNumber.StartNumber = settings.SlabStartNum2;
            beam.Finish = settings.SlabFinish;
            beam.Position.Depth = TS.DepthEnum.FRONT;
            beam.PartNumber.Prefix = settings.SlabBeamPrefix;
            beam.Position.Plane = plane;

            // A slab definition other than DefaultSlab overrides the class, profile and rotation
            // taken from settings.
            if (slab.slabAdjustmentType != Constants.SlabAdjustmentType.DefaultSlab)
            {
                beam.Class = slab.slabClass;
                beam.Profile.ProfileString = slab.slabProfile;
                beam.Position.Rotation = FiligreeGeometry.ToRotation(slab.slabPosition);
            }

            outline = new List<Point>();

            // A zero-length beam is never inserted. In that case the outline stays empty and false
            // is returned, but the out beam is still set.
            if (!Point.AreEqual(start, end) && beam.Insert())
            {
                // Only non-empty setting strings become user attributes, and a single Modify
                // afterwards stores them all.
                if (settings.SlabComment != string.Empty)
                    beam.SetUserProperty("User_Defined_Attributes", settings.SlabComment);
                if (settings.SlabComment2 != string.Empty)
                    beam.SetUserProperty("concrete_strength_(fck)", settings.SlabComment2);//betonin lujuus
                if (settings.SlabUserField1 != string.Empty)
                    beam.SetUserProperty("DistK1", settings.SlabUserField1);//suoja-etaisyys
                if (settings.SlabUserField2 != string.Empty)
                    beam.SetUserProperty("FilSizeN1", settings.SlabUserField2);
                if (settings.SlabUserField3 != string.Empty)
                    beam.SetUserProperty("GdivQ2", settings.SlabUserField3);
                if (settings.SlabUserField4 != string.Empty)
                    beam.SetUserProperty("HdivR2", settings.SlabUserField4);

                beam.Modify();
                inserted = true;
                // The outline is the footprint of the solid's bounding box at its minimum Z. It
                // runs from min, to (minX, maxY), to max, to (maxX, minY).
                Point minimum = beam.GetSolid().MinimumPoint;
                Point maximum = beam.GetSolid().MaximumPoint;

                outline.Add(minimum);
                outline.Add(new Point(minimum.X, maximum.Y, minimum.Z));
                outline.Add(new Point(maximum.X, maximum.Y, minimum.Z));
                outline.Add(new Point(maximum.X, minimum.Y, minimum.Z));
            }
            return inserted;
        }

        private bool CreateLeftBorderBeam(Point start, Point end, out Beam beam, TS.PlaneEnum plane = TS.PlaneEnum.MIDDLE)
        {
            // Left border beams follow the same insert pattern as slab beams, using the
            // left-border settings but the slab material. BorderPosition 0 means FRONT depth; any
            // other value means BEHIND.
            bool created = false;

            beam = new Beam(start, end);

            beam.Name = settings.LeftBorderName;
            beam.Class = settings.LeftBorderClass;
            beam.Profile.ProfileString = settings.LeftBorderProfile;
            beam.Material.MaterialString = settings.SlabMaterial;
            beam.PartNumber.Prefix = settings.LeftBorderPrefix;
            beam.PartNumber.StartNumber = settings.LeftBorderStartNum;
            beam.AssemblyNumber.Prefix = settings.LeftBorderPrefix2;
            beam.AssemblyNumber.StartNumber = settings.LeftBorderStartNum2;
            beam.Finish = settings.LeftBorderFinish;
            beam.Position.Rotation = FiligreeGeometry.ToRotation(settings.LeftBorderRotation);

            if (settings.BorderPosition == 0)
                beam.Position.Depth = TS.DepthEnum.FRONT;
            else
                beam.Position.Depth = TS.DepthEnum.BEHIND;

            beam.Position.Plane = plane;

            if (!Point.AreEqual(start, end) && beam.Insert())
            {
                // Modify is called only when there is a comment to store. Insert has already saved
                // the other properties.
                if (settings.LeftBorderComment != string.Empty)
                {
                    beam.SetUserProperty("User_Defined_Attributes", settings.LeftBorderComment);
                    beam.Modify();
                }
                created = true;
            }
            return created;
        }

        private bool CreateRightBorderBeam(Point start, Point end, out Beam beam, TS.PlaneEnum plane = TS.PlaneEnum.MIDDLE)
        {
            // This mirrors CreateLeftBorderBeam with the right-border settings. It gives the same
            // depth rule and returns false for equal start and end points.
            bool created = false;

            beam = new Beam(start, end);

            beam.Name = settings.RightBorderName;
            beam.Class = settings.RightBorderClass;
            beam.Profile.ProfileString = settings.RightBorderProfile;
            beam.Material.MaterialString = settings.SlabMaterial;
            beam.PartNumber.Prefix = settings.RightBorderPrefix;
            beam.PartNumber.StartNumber = settings.RightBorderStartNum;
            beam.AssemblyNumber.Prefix = settings.RightBorderPrefix2;
            beam.AssemblyNumber.StartNumber = settings.RightBorderStartNum2;
            beam.Finish = settings.RightBorderFinish;
            beam.Position.Rotation = FiligreeGeometry.ToRotation(settings.RightBorderRotation);

            if (settings.BorderPosition == 0)
                beam.Position.Depth = TS.DepthEnum.FRONT;
            else
                beam.Position.Depth = TS.DepthEnum.BEHIND;

            beam.Position.Plane = plane;

            if (!Point.AreEqual(start, end) && beam.Insert())
            {
                if (settings.RightBorderComment != string.Empty)
                {
                    beam.SetUserProperty("User_Defined_Attributes", settings.RightBorderComment);
                    beam.Modify();
                }
                created = true;
            }
            return created;
        }
    }
}
