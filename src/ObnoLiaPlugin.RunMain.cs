/*
 * Builds a local coordinate system from the reference seam and boundary objects, then shapes the
 * filigree slab ends and their border and middle parts inside a temporary work plane.
 * ComputeReferenceCoordinateSystem runs first because it fills baseLine and endBoundaryLine, which
 * RunMain and SortObjectLists read. RunMain then loads filler objects, builds cut planes, trims
 * and sorts the main and secondary point lists, measures the slab bounds and collects the parts
 * inside them. ModifyShapes may run twice: a refresh pass that only updates the shared shape
 * lists, and a final pass that modifies each part and appends it to partGroups. The groups are
 * then connected and offset slabs created, and the saved transformation plane is restored and
 * temporary parts deleted even when a step throws.
 */
using System;
using System.Collections.Generic;
using cs_net_lib;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;

namespace ObnoLia
{
    public partial class ObnoLiaPlugin : PluginBase
    {
        /// <summary>
        /// Shape settings for the end of the filigree beam.
        /// </summary>
        /// <param name="shapes">Shape Structure</param>
        /// <param name="refresh">A flag indicating the need to update the shape structure. Default = false.</param>
        void ModifyShapes(ref List<Constants.ShapeStruct> shapes, bool refresh = false)
        {
            // The angle setting is converted once here, so every shaped ModifyBeam and ModifySlab
            // call below gets the same value, while the calls on the default-shape path pass 0
            // instead.
            double angleForShape = settings.angleForShape * cs_net_lib.Constants.DEG_TO_RAD;

            // Starts from the user's shape, but only the main-slab loop uses this local copy; the
            // two middle-slab loops pass settings.slabShape directly.
            Constants.SlabRightAnglesShape shapeSlab = settings.slabShape;

            List<int> intersectionPointsStartIndexes = new List<int>();

            // When a non-default shape is chosen and the main, left-middle and right-middle lists
            // are all non-empty, the main slabs are forced to PerpendicularHalfPosition; that case
            // leaves the index list empty.
            if (shapeSlab != Constants.SlabRightAnglesShape.Default && filigreeObjects.Count > 0 && leftMiddleFiligrees.Count > 0 && rightMiddleFiligrees.Count > 0)
            {
                shapeSlab = Constants.SlabRightAnglesShape.PerpendicularHalfPosition;
            }

            // Processing of the main slabs
            for (int i = 0; i < filigreeObjects.Count; i++)
            {
                // Null entries are skipped, but the index i still lines up the main list, both
                // middle lists and partGroups, so slot i of each refers to the same position.
                if (filigreeObjects[i] != null)
                {
                    FiligreeObject element = filigreeObjects[i];

                    // Only elements in a shape group with exactly four intersection points take
                    // the shaped path; all others fall to the default-shape branch, and only on
                    // the final pass.
                    if (settings.shapeRefreshing == 1 && element.shapeGroupIndex >= 0 && element.intersectionPoints.Count == 4)
                    {
                        // Cleared for each element so a pair chosen for the previous element is
                        // not reused.
                        intersectionPointsStartIndexes.Clear();

                        // Default and PerpendicularHalfPosition leave the index list empty; any
                        // other shape picks which pair of the four intersection points faces a
                        // middle neighbour.
                        switch (shapeSlab)
                        {
                            case Constants.SlabRightAnglesShape.Default:
                                break;
                            case Constants.SlabRightAnglesShape.PerpendicularHalfPosition:
                                break;
                            default:
                                // Example: startDir true with a left middle slab at the same index
                                // gives {1,2}; startDir false with only a left middle slab gives
                                // {0,3}. If both neighbours exist at i, the first test holds for
                                // either direction, so {1,2} is chosen.
                                if ((leftMiddleFiligrees.Count > i && leftMiddleFiligrees[i] != null && element.startDir) ||
                                     (rightMiddleFiligrees.Count > i && rightMiddleFiligrees[i] != null && !element.startDir))
                                {
                                    intersectionPointsStartIndexes = new List<int>() { 1, 2 };
                                }
                                else if ((leftMiddleFiligrees.Count > i && leftMiddleFiligrees[i] != null && !element.startDir) ||
                                          (rightMiddleFiligrees.Count > i && rightMiddleFiligrees[i] != null && element.startDir))
                                {
                                    intersectionPointsStartIndexes = new List<int>() { 0, 3 } ;
                                }
                                break;
                        }

                        if (refresh)
                        {
                            // A middle slab's points are passed as the link side or the right side
                            // depending on direction: with startDir the left neighbour is the link
                            // and the right neighbour is the right side, and the roles swap
                            // otherwise. A missing neighbour leaves null.
                            List<Tekla.Structures.Geometry3d.Point> rightIntersectionPoints = null;
                            List<Tekla.Structures.Geometry3d.Point> linkIntersectionPoints = null;

                            if (leftMiddleFiligrees.Count > i && leftMiddleFiligrees[i] != null)
                            {
                                if (element.startDir)
                                {
                                    linkIntersectionPoints = leftMiddleFiligrees[i].intersectionPoints;
                                }
                                else
                                {
                                    rightIntersectionPoints = leftMiddleFiligrees[i].intersectionPoints;
                                }
                            }

                            if (rightMiddleFiligrees.Count > i && rightMiddleFiligrees[i] != null)
                            {
                                if (element.startDir)
                                {
                                    rightIntersectionPoints = rightMiddleFiligrees[i].intersectionPoints;
                                }
                                else
                                {
                                    linkIntersectionPoints = rightMiddleFiligrees[i].intersectionPoints;
                                }
                            }

                            // The refresh pass updates the shared mainShapes field by reference,
                            // not the shapes parameter, so results carry over to the final pass.
                            element.RefreshShapes(model, ref mainShapes, linkIntersectionPoints, rightIntersectionPoints,
                                pointTolerance, dimensions, useDefaultProcedure);
                        }
                        else
                        {
                            // Beam handling is used when filigreeType is 0 or the part is a Beam,
                            // whatever filigreeType says; any other part goes through the slab
                            // routine.
                            if (settings.filigreeType == 0 || element.beam is Beam)
                            {
                                // The shaped path uses the mainShapes field, the possibly
                                // overridden shapeSlab and the pair of indexes chosen above.
                                element.ModifyBeam(model, mainShapes, shapeSlab, angleForShape, intersectionPointsStartIndexes,
                                                  RightMainFillerObjectList, LeftMainFillerObjectList, useDefaultProcedure);
                            }
                            else
                            {
                                element.ModifySlab(model, mainShapes, shapeSlab, angleForShape, intersectionPointsStartIndexes,
                                                      RightMainFillerObjectList, LeftMainFillerObjectList, useDefaultProcedure);
                            }
                        }
                    }
                    else if (!refresh)
                    {
                        // Elements outside the shaped criteria get the default shape, zero angle
                        // and null indexes, with the shapes argument, which RunMain passes as
                        // null.
                        if (settings.filigreeType == 0 || element.beam is Beam)
                        {
                            element.ModifyBeam(model, shapes, Constants.SlabRightAnglesShape.Default, 0,
                                               null, RightMainFillerObjectList, LeftMainFillerObjectList, useDefaultProcedure);
                        }
                        else
                        {
                            element.ModifySlab(model, shapes, Constants.SlabRightAnglesShape.Default, 0,
                                               null, RightMainFillerObjectList, LeftMainFillerObjectList, useDefaultProcedure);
                        }
                    }

                    // Parts are collected only on the non-refresh pass, so a run that calls
                    // ModifyShapes twice adds each element and its border beams to partGroups
                    // once.
                    if (!refresh)
                    {
                        List<Part> partList = new List<Part>();
                        filigreeObjects[i] = element;
                        partList.Add(element.beam);
                        CreateBorderBeams(element, ref partList);
                        // partGroups must hold at least as many entries as each of the three
                        // filigree lists. The middle loops add to the same partGroups[i], so a
                        // main slab and its middle neighbours at index i end up in one group for
                        // ConnectParts.
                        partGroups[i].AddRange(partList);
                    }
                }
            }

            // Processing of the left middle slabs
            for (int i = 0; i < leftMiddleFiligrees.Count; i++)
            {
                if (leftMiddleFiligrees[i] != null)
                {
                    FiligreeObject element = leftMiddleFiligrees[i];

                    if (settings.shapeRefreshing == 1 && element.shapeGroupIndex >= 0 && element.intersectionPoints.Count == 4)
                    {
                        // Middle slabs share the primaryShapes and endShapes fields rather than
                        // mainShapes; a left middle slab with startDir uses endShapes.
                        List<Constants.ShapeStruct> Shapes = primaryShapes;

                        intersectionPointsStartIndexes.Clear();

                        if (element.startDir)
                        {
                            Shapes = endShapes;
                        }

                        if (refresh)
                        {
                            List<Tekla.Structures.Geometry3d.Point> leftIntersectionPoints = null;
                            List<Tekla.Structures.Geometry3d.Point> linkIntersectionPoints = null;

                            // The index pair depends on whether a main slab exists at i: with
                            // startDir the main slab's points are the left side and {1,2} is used,
                            // otherwise they are the link side and {0,3} is used.
                            if (filigreeObjects.Count > i && filigreeObjects[i] != null)
                            {
                                if (element.startDir)
                                {
                                    leftIntersectionPoints = filigreeObjects[i].intersectionPoints;
                                    intersectionPointsStartIndexes = new List<int>() { 1, 2 };
                                }
                                else
                                {
                                    linkIntersectionPoints = filigreeObjects[i].intersectionPoints;
                                    intersectionPointsStartIndexes = new List<int>() { 0, 3 };
                                }
                            }

                            // RefreshShapes can replace the list through ref, so the result is
                            // written back below to the same field it was read from.
                            element.RefreshShapes(model, ref Shapes, linkIntersectionPoints, leftIntersectionPoints,
                                pointTolerance, dimensions, useDefaultProcedure);

                            if (element.startDir)
                            {
                                endShapes = Shapes;
                            }
                            else
                            {
                                primaryShapes = Shapes;
                            }  
                        }
                        else
                        {
                            // The local index list is not kept between the two ModifyShapes calls,
                            // so the final pass works out the same pairs as the refresh pass.
                            intersectionPointsStartIndexes.Clear();

                            if (filigreeObjects.Count > i && filigreeObjects[i] != null)
                            {
                                if (element.startDir)
                                {
                                    intersectionPointsStartIndexes = new List<int>() { 1, 2 };
                                }
                                else
                                {
                                    intersectionPointsStartIndexes = new List<int>() { 0, 3 };
                                }
                            }

                            if (settings.filigreeType == 0 || element.beam is Beam)
                            {
                                // Unlike the main loop, this passes settings.slabShape as chosen
                                // by the user, plus leftSlabAngle as an extra argument.
                                element.ModifyBeam(model, Shapes, settings.slabShape, angleForShape, intersectionPointsStartIndexes,
                                                   RightMainFillerObjectList, LeftMainFillerObjectList, useDefaultProcedure, leftSlabAngle);
                            }
                            else
                            {
                                element.ModifySlab(model, Shapes, settings.slabShape, angleForShape, intersectionPointsStartIndexes,
                                                       RightMainFillerObjectList, LeftMainFillerObjectList, useDefaultProcedure, leftSlabAngle);
                            }
                        }
                    }
                    else if (!refresh)
                    {
                        if (settings.filigreeType == 0 || element.beam is Beam)
                        {
                            // On the default path the beam routine gets the shapes argument, while
                            // the slab routine below gets null for its shapes.
                            element.ModifyBeam(model, shapes, Constants.SlabRightAnglesShape.Default, 0, null,
                                               RightMainFillerObjectList, LeftMainFillerObjectList, useDefaultProcedure, leftSlabAngle);
                        }
                        else
                        {
                            element.ModifySlab(model, null, Constants.SlabRightAnglesShape.Default, 0, null,
                                               RightMainFillerObjectList, LeftMainFillerObjectList, useDefaultProcedure, leftSlabAngle);
                        }
                    }

                    if (!refresh)
                    {
                        List<Part> partList = new List<Part>();
                        partList.Add(element.beam);
                        // true together with leftBorderPoints selects the left side; the right
                        // loop passes false with rightBorderPoints.
                        CreateMiddleBeam(element, ref partList, true, element.leftBorderPoints);
                        partGroups[i].AddRange(partList);
                    }
                }
            }

            // Processing of the right middle slabs
            for (int i = 0; i < rightMiddleFiligrees.Count; i++)
            {
                if (rightMiddleFiligrees[i] != null)
                {
                    FiligreeObject element = rightMiddleFiligrees[i];

                    if (settings.shapeRefreshing == 1 && element.shapeGroupIndex >= 0 && element.intersectionPoints.Count == 4)
                    {
                        // This mirrors the left loop: a right middle slab uses endShapes when
                        // startDir is false and primaryShapes otherwise.
                        List<Constants.ShapeStruct> Shapes = primaryShapes;

                        if (!element.startDir)
                        {
                            Shapes = endShapes;
                        }

                        if (refresh)
                        {
                            List<Tekla.Structures.Geometry3d.Point> rightIntersectionPoints = null;
                            List<Tekla.Structures.Geometry3d.Point> leftIntersectionPoints = null;

                            // Cleared so a pair left from the main or left loop is not passed on
                            // when there is no main slab at i.
                            intersectionPointsStartIndexes.Clear();

                            if (filigreeObjects.Count > i && filigreeObjects[i] != null)
                            {
                                if (element.startDir)
                                {
                                    leftIntersectionPoints = filigreeObjects[i].intersectionPoints;
                                    // With startDir the main slab's points are passed as the left
                                    // side with {0,3}; otherwise as the right side with {2,1},
                                    // which lists its indexes in descending order, unlike the left
                                    // loop's {1,2}.
                                    intersectionPointsStartIndexes = new List<int>() { 0, 3 };
                                }
                                else
                                {
                                    rightIntersectionPoints = filigreeObjects[i].intersectionPoints;
                                    intersectionPointsStartIndexes = new List<int>() { 2, 1 };
                                }
                            }

                            // Here the left-side points go into the link argument, so the main
                            // slab's points reach RefreshShapes in the link position when startDir
                            // is true.
                            element.RefreshShapes(model, ref Shapes, leftIntersectionPoints, rightIntersectionPoints,
                                pointTolerance, dimensions, useDefaultProcedure);

                            if (!element.startDir)
                            {
                                endShapes = Shapes;
                            }
                            else
                            {
                                primaryShapes = Shapes;
                            }  
                        }
                        else
                        {
                            intersectionPointsStartIndexes.Clear();

                            if (filigreeObjects.Count > i && filigreeObjects[i] != null)
                            {
                                if (element.startDir)
                                {
                                    intersectionPointsStartIndexes = new List<int>() { 0, 3 };
                                }
                                else
                                {
                                    intersectionPointsStartIndexes = new List<int>() { 2, 1 };
                                }
                            }

                            if (settings.filigreeType == 0 || element.beam is Beam)
                            {
                                // rightSlabAngle takes the place of the left loop's leftSlabAngle;
                                // the other arguments follow the same pattern.
                                element.ModifyBeam(model, Shapes, settings.slabShape, angleForShape, intersectionPointsStartIndexes,
                                                   RightMainFillerObjectList, LeftMainFillerObjectList, useDefaultProcedure, rightSlabAngle);                                
                            }
                            else
                            {
                                element.ModifySlab(model, Shapes, settings.slabShape, angleForShape, intersectionPointsStartIndexes,
                                                       RightMainFillerObjectList, LeftMainFillerObjectList, useDefaultProcedure, rightSlabAngle);                                
                            }
                        }
                    }
                    else if (!refresh)
                    {
                        if (settings.filigreeType == 0 || element.beam is Beam)
                        {
                            element.ModifyBeam(model, shapes, Constants.SlabRightAnglesShape.Default, 0, null,
                                               RightMainFillerObjectList, LeftMainFillerObjectList, useDefaultProcedure, rightSlabAngle);
                        }
                        else
                        {
                            element.ModifySlab(model, null, Constants.SlabRightAnglesShape.Default, 0, null,
                                               RightMainFillerObjectList, LeftMainFillerObjectList, useDefaultProcedure, rightSlabAngle);
                        }
                    }

                    if (!refresh)
                    {
                        List<Part> partList = new List<Part>();
                        partList.Add(element.beam);
                        // false with rightBorderPoints marks this middle beam as the right-hand
                        // one.
                        CreateMiddleBeam(element, ref partList, false, element.rightBorderPoints);
                        partGroups[i].AddRange(partList);
                    }
                }
            }
        }

        void RunMain()
        {
            // The current plane is saved before anything changes it, so the finally block can
            // restore it whether the run succeeds or throws.
            WorkPlaneHandler workPlaneHandle = model.GetWorkPlaneHandler();
            TransformationPlane currTransformationPlane = workPlaneHandle.GetCurrentTransformationPlane();

            // This runs outside the try block and also sets baseLine and endBoundaryLine, which
            // are registered with the plane below.
            CoordinateSystem seamCoordSyst = ComputeReferenceCoordinateSystem();

            // Starts empty so the finally block can test Count even if an exception is thrown
            // before CollectFillerContours replaces it through out.
            List<Part> insertedParts = new List<Part>();

            try
            {
                #region Transformtion plane settings
                // The point lists, boundary points and any user lines are registered before Begin,
                // so all of them move into the seam coordinate system together; setPlane is passed
                // on to CollectFillerContours as well.
                SetPlane setPlane = new SetPlane(model);

                setPlane.Add(LeftMainObjList);
                setPlane.Add(RightMainObjList);

                setPlane.Add(LeftSecObjList);
                setPlane.Add(RightSecObjList);

                setPlane.Add(baseLine.Point1, baseLine.Point2, endBoundaryLine.Point1, endBoundaryLine.Point2);

                // User-defined upper and lower lines are registered only when they have points.
                if (settings.userMainUpperLine.Count > 0)
                {
                    setPlane.Add(settings.userMainUpperLine);
                }

                if (settings.userMainLowerLine.Count > 0)
                {
                    setPlane.Add(settings.userMainLowerLine);
                }

                setPlane.Begin(seamCoordSyst);

                LoadFillerObjects();

                BuildCutPlanes();

                bool leftPlateCorners = false;
                bool rightPlateCorners = false;

                // Z bounds start from the left main points and are widened by the right ones; the
                // result limits GetPartsInBox and CreateOffsetSlabs.
                Constants.PolygonProperties mainLineHeights = PolygonGeometry.GetZBounds(LeftMainObjList);
                FiligreeGeometry.UpdateBounds(RightMainObjList, ref mainLineHeights, true);

                // The corner flags from this call decide how SortObjectLists trims the inner-side
                // lists, so the call order must stay as it is.
                CollectFillerContours(ref setPlane, out insertedParts, out leftPlateCorners, out rightPlateCorners);

                SortObjectLists(leftPlateCorners, rightPlateCorners);

                // Called after SortObjectLists, so the bounds come from the trimmed lists; minX
                // and maxX become the beam line limits for SetupSlabPlanes.
                Constants.PolygonProperties slabBoundPoints = GetMainPolygonProperties();

                double minBeamLineX = slabBoundPoints.minX;
                double maxBeamLineX = slabBoundPoints.maxX;
                List<Part> filigreeBeamList = GetPartsInBox(slabBoundPoints, mainLineHeights);

                BuildPointLists();

                SetupSlabPlanes(minBeamLineX, maxBeamLineX);

                List<Constants.ShapeStruct> shapes = null;

                if (settings.shapeRefreshing == 1) // If you choose to manually adjust the form of the end of the plate filigree, then the beams are not processed now, but later
                {
                    // On this pass shapes is still null, but the refresh branches read only the
                    // mainShapes, primaryShapes and endShapes fields, and no parts are added to
                    // partGroups.
                    ModifyShapes(ref shapes, true);
                }

                // Called between the two ModifyShapes passes, so angles are computed after the
                // shape lists are refreshed and before the parts are modified.
                ComputeAngles();

                // This is the final pass that modifies parts and fills partGroups; it runs whether
                // or not the refresh pass ran.
                ModifyShapes(ref shapes, false);

                // Fittings are deleted from last to first after both passes have used the model.
                if (fittings.Count > 0)
                {
                    for (int i = fittings.Count - 1; i >= 0; i--)
                    {
                        fittings[i].Delete();
                    }
                }

                // Combining into a list of lists with the result of processing plates and their components.
                List<Part> allParts = new List<Part>();
                // Stores the offset where each group starts in the flat list. Example: groups of
                // 3, 0 and 2 parts give offsets 0, 3 and 3, and allParts holds 5 parts.
                List<int> unionStartIndex = new List<int>();
                // Collects the identifier of every part in every group so CreateOffsetSlabs gets
                // the full set of IDs.
                List<int> partIds = new List<int>();

                for (int i = 0; i < partGroups.Count; i++)
                {
                    unionStartIndex.Add(allParts.Count);
                    allParts.AddRange(partGroups[i]);
                    partGroups[i].ForEach(x => partIds.Add(x.Identifier.ID));
                }

                // ConnectParts receives the flat list and the group offsets, which let it tell the
                // groups apart.
                ConnectParts(allParts, unionStartIndex);

                CreateOffsetSlabs(filigreeBeamList, partIds, mainLineHeights);
                #endregion

                // End is reached only on success; on an exception the finally block restores the
                // saved plane instead.
                setPlane.End();
            }
            catch (Exception Exc)
            {
                // The string is not kept; throw rethrows the same exception with its stack trace,
                // and the finally block still runs on the way out.
                Exc.ToString();
                throw;
            }
            finally
            {
                // Restores the plane saved at entry, on both the success and the failure path.
                workPlaneHandle.SetCurrentTransformationPlane(currTransformationPlane);

                if (insertedParts.Count > 0)
                {
                    // Parts inserted for contour collection are deleted from last to first, on
                    // both the success and the failure path.
                    for (int i = insertedParts.Count - 1; i >= 0; i--)
                    {
                        insertedParts[i].Delete();
                    }
                }
            }
        }

        CoordinateSystem ComputeReferenceCoordinateSystem()
        {
            #region Coordinate system settings
            // Each branch below replaces this system with one derived from the reference seam
            // object, which may be a ControlLine, a ContourPlate, or otherwise is treated as a
            // Beam.
            CoordinateSystem coordinateSystem = new CoordinateSystem();

            if (ReferenceSeamObject is ControlLine)
            {
                ControlLine controlLine = ReferenceSeamObject as ControlLine;

                // The line direction becomes the first X axis, and world Z becomes the Y axis in
                // the constructor (origin, X, Y).
                Vector dirX = new Vector(controlLine.Line.Point2 - controlLine.Line.Point1);

                dirX.Normalize();

                coordinateSystem = new CoordinateSystem(controlLine.Line.Point1, dirX, new Vector(0, 0, 1));

                SetPlane setPlane = new SetPlane(model);

                setPlane.Add(ReferenceSeamObject);

                setPlane.Begin(coordinateSystem);

                // Probe points 100 units along the local X, Y and Z axes are registered; after End
                // the code treats them as outer coordinates and derives the new axes by
                // subtracting the origin.
                Tekla.Structures.Geometry3d.Point r = new Tekla.Structures.Geometry3d.Point(100, 0, 0);
                Tekla.Structures.Geometry3d.Point b = new Tekla.Structures.Geometry3d.Point(0, 100, 0);
                Tekla.Structures.Geometry3d.Point t = new Tekla.Structures.Geometry3d.Point(0, 0, 100);

                setPlane.Add(r, b, t);

                setPlane.End();

                // Example: for a line from (0,0,0) to (1000,0,0), X is (1,0,0) and Y is (0,0,1),
                // so local Z is (0,-1,0). The new X then points along that horizontal normal, and
                // Y becomes the line direction with its Z dropped.
                coordinateSystem.AxisY = new Vector(dirX.X, dirX.Y, 0);

                coordinateSystem.AxisX = new Vector(t - coordinateSystem.Origin);

                coordinateSystem.AxisX.Normalize();
            }
            else if (ReferenceSeamObject is ContourPlate)
            {
                // For a plate, the new X follows the plate's local Z. Y becomes whichever of the r
                // and b probes has the smaller vertical offset from the origin, and r is chosen on
                // a tie.
                coordinateSystem = (ReferenceSeamObject as ContourPlate).GetCoordinateSystem();

                SetPlane setPlane = new SetPlane(model);

                setPlane.Add(ReferenceSeamObject);

                setPlane.Begin(coordinateSystem);

                Tekla.Structures.Geometry3d.Point r = new Tekla.Structures.Geometry3d.Point(100, 0, 0);
                Tekla.Structures.Geometry3d.Point b = new Tekla.Structures.Geometry3d.Point(0, 100, 0);
                Tekla.Structures.Geometry3d.Point t = new Tekla.Structures.Geometry3d.Point(0, 0, 100);

                setPlane.Add(r, b, t);

                setPlane.End();

                coordinateSystem.AxisX = new Vector(t - coordinateSystem.Origin);

                coordinateSystem.AxisX.Normalize();

                if (Compare.GT(Math.Abs(new Vector(r - coordinateSystem.Origin).Z * 100), Math.Abs(new Vector(b - coordinateSystem.Origin).Z * 100)))
                {
                    coordinateSystem.AxisY = new Vector(b - coordinateSystem.Origin);
                }
                else 
                {
                    coordinateSystem.AxisY = new Vector(r - coordinateSystem.Origin);
                }

                coordinateSystem.AxisY.Normalize();                
            }
            else 
            {
                // For a beam, the beam's own X axis is kept. Y becomes whichever of b and t has
                // the smaller vertical offset, and t is chosen on a tie, so Y stays as close to
                // horizontal as the beam's axes allow.
                coordinateSystem = (ReferenceSeamObject as Beam).GetCoordinateSystem();

                SetPlane setPlane = new SetPlane(model);

                setPlane.Add(ReferenceSeamObject);

                setPlane.Begin(coordinateSystem);

                Tekla.Structures.Geometry3d.Point b = new Tekla.Structures.Geometry3d.Point(0, 100, 0);
                Tekla.Structures.Geometry3d.Point t = new Tekla.Structures.Geometry3d.Point(0, 0, 100);

                setPlane.Add(b, t);

                setPlane.End();

                if (Compare.GT(Math.Abs(new Vector(t - coordinateSystem.Origin).Z * 100), Math.Abs(new Vector(b - coordinateSystem.Origin).Z * 100)))
                {
                    coordinateSystem.AxisY = new Vector(b - coordinateSystem.Origin);
                }
                else
                { 
                    coordinateSystem.AxisY = new Vector(t - coordinateSystem.Origin);
                }

                coordinateSystem.AxisY.Normalize();                
            }

            // baseLine is taken from the start boundary object: a control line's own line, the
            // first two contour points of a plate, or a beam's start and end points.
            if (BoundaryStartObject is ControlLine)
            {
                baseLine = (BoundaryStartObject as ControlLine).Line;
            }
            else if (BoundaryStartObject is ContourPlate)
            {
                ContourPlate boundaryStartObject = BoundaryStartObject as ContourPlate;

                baseLine.Point1 = boundaryStartObject.Contour.ContourPoints[0] as Tekla.Structures.Geometry3d.Point;
                baseLine.Point2 = boundaryStartObject.Contour.ContourPoints[1] as Tekla.Structures.Geometry3d.Point;

                // If the first two contour points coincide in plan, the third is used, with its Z
                // set to the first point's Z. Example: (0,0,0), (0,0,300) and (2000,0,300) give a
                // line from (0,0,0) to (2000,0,0).
                if (Compare.EQ(baseLine.Point1.X, baseLine.Point2.X) && Compare.EQ(baseLine.Point1.Y, baseLine.Point2.Y))
                {
                    baseLine.Point2 = boundaryStartObject.Contour.ContourPoints[2] as Tekla.Structures.Geometry3d.Point;
                    baseLine.Point2.Z = baseLine.Point1.Z;
                }
            }
            else
            {
                baseLine.Point1 = (BoundaryStartObject as Beam).StartPoint;
                baseLine.Point2 = (BoundaryStartObject as Beam).EndPoint;
            }

            if (BoundaryEndObject is ControlLine)
            {
                endBoundaryLine = (BoundaryEndObject as ControlLine).Line;
            }
            else if (BoundaryEndObject is ContourPlate)
            {
                ContourPlate boundaryEndObject = BoundaryEndObject as ContourPlate;

                endBoundaryLine.Point1 = boundaryEndObject.Contour.ContourPoints[0] as Tekla.Structures.Geometry3d.Point;
                endBoundaryLine.Point2 = boundaryEndObject.Contour.ContourPoints[1] as Tekla.Structures.Geometry3d.Point;

                // The same plan-coincidence fallback as for the start boundary applies to the end
                // boundary plate.
                if (Compare.EQ(endBoundaryLine.Point1.X, endBoundaryLine.Point2.X) && Compare.EQ(endBoundaryLine.Point1.Y, endBoundaryLine.Point2.Y))
                {
                    endBoundaryLine.Point2 = boundaryEndObject.Contour.ContourPoints[2] as Tekla.Structures.Geometry3d.Point;
                    endBoundaryLine.Point2.Z = endBoundaryLine.Point1.Z;
                }
            }
            else
            {
                endBoundaryLine.Point1 = (BoundaryEndObject as Beam).StartPoint;
                endBoundaryLine.Point2 = (BoundaryEndObject as Beam).EndPoint;
            }

            bool boundariesReversed = false;
            bool leftBelowRight = false;

            List<Tekla.Structures.Geometry3d.Point> leftList;
            List<Tekla.Structures.Geometry3d.Point> rightList;
            // When the user picked plates for a side, the points of the first selected object
            // stand in for that side's main list in the orientation test.
            if (settings.userMainUpperLineType != SelectPlates)
            {
                leftList = LeftMainObjList;
            }
            else 
            {
                leftList = FiligreeGeometry.GetObjectPoints(settings.userMainUpperLine[0]);
            }

            if (settings.userMainLowerLineType != SelectPlates)
            {
                rightList = RightMainObjList;
            }
            else 
            {
                rightList = FiligreeGeometry.GetObjectPoints(settings.userMainLowerLine[0]);
            }

            SetPlane testPlane = new SetPlane(model);

            testPlane.Add(leftList);
            testPlane.Add(rightList);
            testPlane.Add(baseLine.Point1, endBoundaryLine.Point1);

            // Inside the candidate system the lists are sorted by X, and the boundaries and sides
            // are compared by their local X and Y values.
            testPlane.Begin(coordinateSystem);

            leftList.Sort(PolygonGeometry.CompareByX);
            rightList.Sort(PolygonGeometry.CompareByX);

            // The boundaries count as reversed when the base line starts at a positive X or the
            // end boundary at a negative X. Example: base at X=500 and end at X=-3000 sets the
            // flag.
            if (Compare.GT(baseLine.Point1.X, 0) || Compare.LT(endBoundaryLine.Point1.X, 0))
            {
                boundariesReversed = true;
            }

            // Only the smallest-X point of each list is compared, so the side test rests on one
            // point per side.
            if (Compare.LT(leftList[0].Y, rightList[0].Y))
            {
                leftBelowRight = true;
            }

            testPlane.End();

            // Four outcomes: reversed with left above swaps the two boundary lines; reversed with
            // left below flips X and then Y; not reversed with left below flips Y, swaps the lines
            // and flips X; neither changes nothing.
            if (boundariesReversed)
            {
                if (!leftBelowRight)
                {
                    LineSegment temp = new LineSegment(baseLine.Point1, baseLine.Point2);

                    baseLine = new LineSegment(endBoundaryLine.Point1, endBoundaryLine.Point2);

                    endBoundaryLine = temp;
                }
                else
                {
                    coordinateSystem.AxisX *= -1;
                }
            }

            if (leftBelowRight)
            {
                coordinateSystem.AxisY *= -1;

                if (!boundariesReversed)
                {
                    LineSegment temp = new LineSegment(baseLine.Point1, baseLine.Point2);

                    baseLine = new LineSegment(endBoundaryLine.Point1, endBoundaryLine.Point2);

                    endBoundaryLine = temp;

                    coordinateSystem.AxisX *= -1;
                }
            }

            // When any point list has content, the origin is moved next to the points. For a
            // control-line reference the X axis may also be tilted first.
            if (LeftMainObjList.Count > 0 ||
                RightMainObjList.Count > 0 ||
                LeftSecObjList.Count > 0 ||
                RightSecObjList.Count > 0)
            {
                boundariesReversed = false;

                testPlane.Add(LeftMainObjList);
                testPlane.Add(RightMainObjList);
                testPlane.Add(LeftSecObjList);
                testPlane.Add(RightSecObjList);

                testPlane.Begin(coordinateSystem);

                Tekla.Structures.Geometry3d.Point point = new Tekla.Structures.Geometry3d.Point(1, 0, 0);

                // Only a control-line reference whose sorted left main points span more than 1000
                // gets a tilt: the Z component of that span's direction, taken again after End, is
                // added to X and X is normalized. Example: a direction of (0.995,0,0.0995) adds
                // 0.0995 to X's Z.
                if (ReferenceSeamObject is ControlLine)
                {
                    LeftMainObjList.Sort(PolygonGeometry.CompareByX);

                    if (Compare.GT(Tekla.Structures.Geometry3d.Distance.PointToPoint(LeftMainObjList[0], LeftMainObjList[LeftMainObjList.Count - 1]), 1000))
                    {
                        boundariesReversed = true;

                        Vector dir = new Vector(LeftMainObjList[LeftMainObjList.Count - 1] - LeftMainObjList[0]);

                        dir.Normalize();

                        point = dir;

                        testPlane.Add(point);

                        testPlane.End();

                        dir = new Vector(LeftMainObjList[LeftMainObjList.Count - 1] - LeftMainObjList[0]);

                        dir.Normalize();

                        coordinateSystem.AxisX.Z += dir.Z;

                        coordinateSystem.AxisX.Normalize();

                        testPlane.Begin(coordinateSystem);
                    }
                }

                // The bounds start at the int extremes so the first GetBoundingBox call replaces
                // them; each call widens them with one list.
                double minY = int.MaxValue;
                double minZ = minY;

                double maxZ = int.MinValue;
                double minX = minY;

                PolygonGeometry.GetBoundingBox(LeftMainObjList, ref minY, ref minZ, ref maxZ, ref minX);
                PolygonGeometry.GetBoundingBox(RightMainObjList, ref minY, ref minZ, ref maxZ, ref minX);

                if (LeftSecObjList.Count > 0)
                {
                    PolygonGeometry.GetBoundingBox(LeftSecObjList, ref minY, ref minZ, ref maxZ, ref minX);
                }

                if (RightSecObjList.Count > 0)
                {
                    PolygonGeometry.GetBoundingBox(RightSecObjList, ref minY, ref minZ, ref maxZ, ref minX);
                }

                // The new origin sits at local X 0 and at the smallest Y and Z of all lists. It is
                // registered before End and assigned as Origin after End. Example: minY -250 and
                // minZ -100 give the local point (0,-250,-100).
                Tekla.Structures.Geometry3d.Point originPoint = new Tekla.Structures.Geometry3d.Point(0, minY, minZ);

                testPlane.Add(originPoint);

                testPlane.End();

                coordinateSystem.Origin = originPoint;
            }
            #endregion

            return coordinateSystem;
        }

        void SortObjectLists(bool leftPlateCorners, bool rightPlateCorners)
        {
            // The slab bounds for trimming come only from the four boundary line points, not from
            // the object lists.
            Constants.PolygonProperties slabBoundPoints = PolygonGeometry.GetPolygonBounds(new List<Tekla.Structures.Geometry3d.Point>() { baseLine.Point1, baseLine.Point2, endBoundaryLine.Point1, endBoundaryLine.Point2 });

            // Sorting by X first places equal neighbours next to each other, so
            // RemoveConsecutiveDuplicates can drop them.
            LeftMainObjList.Sort(PolygonGeometry.CompareByX);

            LeftMainObjList = PolygonGeometry.RemoveConsecutiveDuplicates(LeftMainObjList);

            LeftSecInObjList = new List<Tekla.Structures.Geometry3d.Point>();

            // The inner secondary list starts as new Point copies of the deduplicated main list,
            // taken before the main list is trimmed, so each list is trimmed by its own distance
            // without affecting the other.
            LeftMainObjList.ForEach(x => LeftSecInObjList.Add(new Tekla.Structures.Geometry3d.Point(x.X, x.Y, x.Z)));

            LeftSecInObjList.Sort(PolygonGeometry.CompareByX);

            // Offset signs differ by list: left main +MainLeftDist, right main -MainRightDist,
            // left outer -LeftLeftDist, left inner -LeftRightDist, right outer +RightRightDist and
            // right inner +RightLeftDist.
            LeftMainObjList = FiligreeGeometry.TrimPolygonToBounds(LeftMainObjList, settings.MainLeftDist, baseLinePlane, endBoundaryPlane, leftPlateCorners, slabBoundPoints);

            RightMainObjList.Sort(PolygonGeometry.CompareByX);

            RightMainObjList = PolygonGeometry.RemoveConsecutiveDuplicates(RightMainObjList);

            RightSecInObjList = new List<Tekla.Structures.Geometry3d.Point>();

            RightMainObjList.ForEach(x => RightSecInObjList.Add(new Tekla.Structures.Geometry3d.Point(x.X, x.Y, x.Z)));

            RightSecInObjList.Sort(PolygonGeometry.CompareByX);

            RightMainObjList = FiligreeGeometry.TrimPolygonToBounds(RightMainObjList, -settings.MainRightDist, baseLinePlane, endBoundaryPlane, rightPlateCorners, slabBoundPoints);

            // The outer secondary lists are sorted but not deduplicated, and they are trimmed with
            // the corner flag false, while the inner copies use the side's plate-corner flag.
            LeftSecObjList.Sort(PolygonGeometry.CompareByX);

            LeftSecObjList = FiligreeGeometry.TrimPolygonToBounds(LeftSecObjList, -settings.LeftLeftDist, baseLinePlane, endBoundaryPlane, false, slabBoundPoints);

            LeftSecInObjList = FiligreeGeometry.TrimPolygonToBounds(LeftSecInObjList, -settings.LeftRightDist, baseLinePlane, endBoundaryPlane, leftPlateCorners, slabBoundPoints);

            RightSecObjList.Sort(PolygonGeometry.CompareByX);

            RightSecObjList = FiligreeGeometry.TrimPolygonToBounds(RightSecObjList, settings.RightRightDist, baseLinePlane, endBoundaryPlane, false, slabBoundPoints);

            RightSecInObjList = FiligreeGeometry.TrimPolygonToBounds(RightSecInObjList, settings.RightLeftDist, baseLinePlane, endBoundaryPlane, rightPlateCorners, slabBoundPoints);
        }

        Constants.PolygonProperties GetMainPolygonProperties()
        {
            // The bounds start from the left main list and are widened by the other five lists,
            // passing false where RunMain's Z-bound update passes true.
            Constants.PolygonProperties slabBoundPoints = PolygonGeometry.GetPolygonBounds(LeftMainObjList);

            FiligreeGeometry.UpdateBounds(RightMainObjList, ref slabBoundPoints, false);

            FiligreeGeometry.UpdateBounds(LeftSecInObjList, ref slabBoundPoints, false);

            FiligreeGeometry.UpdateBounds(LeftSecObjList, ref slabBoundPoints, false);

            FiligreeGeometry.UpdateBounds(RightSecInObjList, ref slabBoundPoints, false);

            FiligreeGeometry.UpdateBounds(RightSecObjList, ref slabBoundPoints, false);

            return slabBoundPoints;
        }
    }
}
