/*
 * Holds one filigree element's outline, given in a local coordinate system, and reshapes the Tekla
 * part it belongs to (a Beam or a ContourPlate) to match a shape group chosen from a shared list
 * of ShapeStruct entries. The constructor normalises the outline against its minimum corner, so
 * groups can be compared apart from position. SetShapeGroup must assign a group before ModifyBeam,
 * ModifySlab or RefreshShapes read it. Those methods move the group shape onto the element, can
 * tilt it by a slope angle, adjust filler heights and write the result back to the part. They
 * finish with SetLine, which snaps the shared border points to the new outline, while foundIndexes
 * keeps the group search from returning an index already taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using cs_net_lib;
using Tekla.Structures.Dialog;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Filtering.Categories;
using Tekla.Structures.Plugins;

namespace ObnoLia
{
    /// <summary>
    /// Instances are mutable and never reset: intersectionPoints, the border point lists,
    /// beamPoints and slopedCoordination change with each Modify or Refresh call.
    /// </summary>
    public class FiligreeObject
    {
        #region Fields

        /// <summary>
        /// Indices into the shape-group list already assigned to this object; the public search
        /// skips them, so repeated RefreshShapes iterations never pick the same group twice.
        /// </summary>
        private List<int> foundIndexes;
        /// <summary>
        /// Chooses mainShape (Main) or minShape (Left/Right) and, together with startDir, the move
        /// side and slope direction; it is Main until SetShapeGroup or SetListType changes it.
        /// </summary>
        private ListType listType;
        /// <summary>
        /// Offset between the outline and its normalised copy: beginningShape is intersectionPoints
        /// shifted by minus this vector, and group shapes are shifted back by it before they are
        /// applied.
        /// </summary>
        private Vector cornerVector;
        private Vector outlineVector;
        /// <summary>
        /// Compared with ShapeStruct.width by exact equality, so only elements of identical width
        /// can share a group.
        /// </summary>
        private double width;
        /// <summary>
        /// The outer lists are copied in the constructor, but the inner index lists stay shared
        /// with the caller; both are handed on to AdjustFillerHeights.
        /// </summary>
        private List<List<int>> rightIndexes;
        private List<List<int>> leftIndexes;

        #endregion

        #region Properties

        /// <summary>
        /// Current outline in the filigree coordinate system; every change assigns a new list
        /// rather than editing the old one.
        /// </summary>
        public List<Point> intersectionPoints { get; protected set; }
        /// <summary>
        /// The filler step can raise this system's Origin.Z, because it works on this object by
        /// reference.
        /// </summary>
        public CoordinateSystem filigreeCoordinate { get; protected set; }
        public Part beam { get; protected set; }
        public List<Point> beamPoints { get; protected set; }
        public Line intersectLine { get; protected set; }
        public Line middleLine { get; protected set; }
        public List<Point> leftBorderPoints { get; protected set; }
        public List<Point> rightBorderPoints { get; protected set; }
        public bool startDir { get; protected set; }
        public List<Point> originShape { get; protected set; }
        public List<Point> beginningShape { get; protected set; }
        /// <summary>
        /// Stays -1 until SetShapeGroup or the shape search assigns a group; reading the group with
        /// -1 throws.
        /// </summary>
        public int shapeGroupIndex { get; protected set; }
        /// <summary>
        /// Starts with the same origin and axes as filigreeCoordinate; the slope branches overwrite
        /// its origin and Y axis, and the filler step always builds its GeometricPlane from it.
        /// </summary>
        public CoordinateSystem slopedCoordination { get; protected set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The two border lists and beamShapePoints are kept by reference, so SetLine and
        /// UpdateBeamPoints change the caller's lists too. GenerateVector runs here because it
        /// derives cornerVector, beginningShape and originShape from intersectPoints before any
        /// group is chosen.
        /// </summary>
        public FiligreeObject(List<Point> intersectPoints, CoordinateSystem coord, Part part, List<Point> beamShapePoints, Line intersectLine,
                        Line middleLine, List<Point> leftBorderPt, List<Point> rightBorderPt, bool startDir, double angleTolerance, double width,
                            List<List<int>> rightIndexes, List<List<int>> leftIndexes)
        {
            this.intersectionPoints = intersectPoints;
            this.filigreeCoordinate = coord;
            this.beam = part;
            this.beamPoints = beamShapePoints;
            this.intersectLine = intersectLine;
            this.middleLine = middleLine;
            this.leftBorderPoints = leftBorderPt;
            this.rightBorderPoints = rightBorderPt;
            this.startDir = startDir;

            this.GenerateVector(angleTolerance);
            this.shapeGroupIndex = -1;
            
            foundIndexes = new List<int>();

            // A separate CoordinateSystem instance, so the slope branches can assign fresh Origin
            // and AxisY objects to it without touching filigreeCoordinate's properties.
            slopedCoordination = new CoordinateSystem(coord.Origin, coord.AxisX, coord.AxisY);
            this.width = width;

            // Copied into new outer lists, so later additions to the caller's outer lists do not
            // show up here.
            this.rightIndexes = new List<List<int>>();
            this.rightIndexes.AddRange(rightIndexes);
            this.leftIndexes = new List<List<int>>();
            this.leftIndexes.AddRange(leftIndexes);
        }
        /// <summary>
        /// Main takes the group's mainShape; Left and Right take minShape and, combined with
        /// startDir, pick the move side and the slope direction.
        /// </summary>
        public enum ListType : int
        {
            Main,
            Left,
            Right,
        }
        #endregion

        #region Shape modification

        /// <summary>
        /// Only quadrilaterals are moved: any other point count returns the input list unchanged.
        /// For Main the move side stays at the enum's default value. For side lists, Right with
        /// startDir or Left without it gives Move03, and the other two combinations give Move12;
        /// for example Left with startDir true gives Move12. ComputeMovedPolygon receives
        /// beginningShape, this element's own normalised outline, together with the group shape.
        /// </summary>
        private List<Point> GetShapeWithMoveApply(List<Point> result, bool isSlope = false)
        {
            if (result.Count != 4)
                return result;

            Constants.MoveSide moveSide = default(Constants.MoveSide);

            if (listType != ListType.Main)
            {
                if ((startDir && listType == ListType.Right) ||
                    (!startDir && listType == ListType.Left))
                {
                    moveSide = Constants.MoveSide.Move03;
                }
                else
                {
                    moveSide = Constants.MoveSide.Move12;
                }
            }

            return PolygonGeometry.ComputeMovedPolygon(beginningShape, result, moveSide, isSlope);
        }

        /// <summary>
        /// Applies the assigned group shape to a Beam. A valid shapeGroupIndex is needed whenever
        /// shapeStructList is not null, and the slope branch casts beam to Beam without a check, so
        /// it needs a Beam part. The order matters: the shape is computed and written in the
        /// filigree system, the optional slope then tilts it about one beam end, cut planes are
        /// inserted, fillers adjust heights, and SetLine and the FRONT depth come last.
        /// </summary>
        public void ModifyBeam(Model model, List<Constants.ShapeStruct> shapeStructList, Constants.SlabRightAnglesShape shapeType,
                                double edgeAngle, List<int> halfOnlyPointIndex,
                                List<Constants.FillerObject> rightFillerList,
                                List<Constants.FillerObject> leftFillerList, bool useDefaultProcedure, double angle = 0.0)
        {
            // Without a group shape, the current outline is what receives the cut planes and the
            // filler adjustments.
            List<Point> finalResult = intersectionPoints;
            List<Point> result = null;

            if (shapeStructList != null)
            {
                result = GetShapeFromShapeStructListByShapeGroupIndex(shapeStructList);
            }

            bool somethingChanged = false;
            // Objects registered with Add take part in the coordinate change made by Begin and
            // undone by End; finalResult is registered once it is computed, so it follows the same
            // change.
            cs_net_lib.SetPlane assistantPlane = new cs_net_lib.SetPlane(model);
            assistantPlane.Add(beam);
            assistantPlane.Add(intersectionPoints);
            assistantPlane.Add(rightFillerList);
            assistantPlane.Add(leftFillerList);

            assistantPlane.Begin(filigreeCoordinate);
            {
                if (result != null)
                {
                    // A non-default shapeType adjusts the corners and then runs the move a second
                    // time with isSlope true.
                    finalResult = GetShapeWithMoveApply(result);
                    if (shapeType != Constants.SlabRightAnglesShape.Default)
                    {
                        PolygonGeometry.AdjustRightAngles(ref finalResult, shapeType, edgeAngle, halfOnlyPointIndex);
                        finalResult = GetShapeWithMoveApply(finalResult, true);
                    }

                    // Shifts the normalised group shape back by cornerVector so it lies where this
                    // element's outline lies.
                    finalResult = PolygonGeometry.TranslatePoints(finalResult, cornerVector, false);

                    // Nothing is passed here; the filler step later aligns the endpoints again
                    // with the MoveSide returned by AdjustFillerHeights.
                    Constants.MoveSide beamPosSide = Constants.MoveSide.Nothing;

                    if (beam as Beam != null)
                    {
                        Point firstPoint = (beam as Beam).StartPoint;
                        Point secondPoint = (beam as Beam).EndPoint;

                        // The beam is modified and beamPoints rebuilt from its new solid only when
                        // the endpoints actually change.
                        if (PolygonGeometry.AlignEndpointsToBounds(ref firstPoint, ref secondPoint, finalResult, beamPosSide))
                        {
                            (beam as Beam).StartPoint = new Point(firstPoint);
                            (beam as Beam).EndPoint = new Point(secondPoint);
                            beam.Modify();
                            UpdateBeamPoints();
                        }
                    }

                    assistantPlane.Add(finalResult);
                    // Stored as a new list, so later edits to finalResult do not resize
                    // intersectionPoints.
                    intersectionPoints = new List<Point>(finalResult);
                    beam.Modify();
                    somethingChanged = true;
                }
                assistantPlane.End();

                // A slope is applied only to side lists with a non-zero angle; Main elements and
                // zero angles take the flat branch and get their cut planes in the filigree
                // system.
                bool slopeApplied = false;
                if (Compare.NZ(angle) && listType != ListType.Main)
                {
                    cs_net_lib.SetPlane cnPlane = new cs_net_lib.SetPlane(model);
                    // Points from EndPoint to StartPoint; the first branch uses its negation as
                    // the local Y axis, and the second uses it as it is.
                    Vector beamVector = new Vector((beam as Beam).StartPoint - (beam as Beam).EndPoint);
                    // Right with startDir, or Left without it, tilts around the start point and
                    // moves the end point. The other two combinations tilt around the end point,
                    // move the start point and reverse the sign of the tilt's Z part.
                    if ((listType == ListType.Left && !startDir) || (listType == ListType.Right && startDir))
                    {
                        Point nextSlopePoint;
                        Point movedPoint = new Point((beam as Beam).EndPoint);
                        cnPlane.Add(movedPoint);
                        cnPlane.Add(beam);
                        cnPlane.Add(finalResult);
                        cnPlane.Add(beamPoints);
                        cnPlane.Begin((beam as Beam).StartPoint, filigreeCoordinate.AxisX, -1 * beamVector);
                        {
                            // The local Y axis turned about X by angle; for an angle of 0.1 rad
                            // this is (0, 0.995, -0.0998).
                            Vector moveVector = new Vector(0, Math.Cos(angle), -1 * Math.Sin(angle));
                            cs_net_lib.SetPlane assistPlane = new cs_net_lib.SetPlane(model);
                            assistPlane.Begin(new Point(), new Vector(1, 0, 0), moveVector);
                            assistPlane.Add(finalResult);
                            assistPlane.Add(beamPoints);
                            assistPlane.Add(movedPoint);

                            (beam as Beam).EndPoint = movedPoint;
                            beam.Modify();
                            UpdateBeamPoints();
                            // Cut planes are inserted while the shape and beamPoints are still
                            // expressed in this local frame.
                            InsertCutPlanes(finalResult, beamPoints);
                            intersectionPoints = new List<Point>(finalResult);
                            assistPlane.End();

                            // The tip of the unit tilted Y axis, registered so that it leaves the
                            // frame in the same system as the beam's end points, ready for
                            // building slopedCoordination.
                            nextSlopePoint = new Point(0, moveVector.Y, moveVector.Z);
                            cnPlane.Add(nextSlopePoint);
                        }
                        cnPlane.End();

                        // The sloped Y axis runs from the moved end toward the tilted tip and is
                        // normalised, so it has length 1 whatever the beam length.
                        slopedCoordination.Origin = new Point((beam as Beam).StartPoint);
                        slopedCoordination.AxisY = new Vector(nextSlopePoint - (beam as Beam).EndPoint);
                        slopedCoordination.AxisY.Normalize();
                    }
                    else
                    {
                        Point nextSlopePoint;
                        Point movedPoint = new Point((beam as Beam).StartPoint);
                        cnPlane.Add(movedPoint);
                        cnPlane.Add(beam);
                        cnPlane.Add(finalResult);
                        cnPlane.Add(beamPoints);
                        cnPlane.Begin((beam as Beam).EndPoint, filigreeCoordinate.AxisX, beamVector);
                        {
                            // The Z part is positive here, mirroring the negative one in the other
                            // branch, because this frame's Y axis points the other way along the
                            // beam.
                            Vector moveVector = new Vector(0, Math.Cos(angle), Math.Sin(angle));
                            cs_net_lib.SetPlane assistPlane = new cs_net_lib.SetPlane(model);
                            assistPlane.Begin(new Point(), new Vector(1, 0, 0), moveVector);
                            assistPlane.Add(finalResult);
                            assistPlane.Add(beamPoints);
                            assistPlane.Add(movedPoint);

                            (beam as Beam).StartPoint = movedPoint;
                            beam.Modify();
                            UpdateBeamPoints();
                            InsertCutPlanes(finalResult, beamPoints);
                            intersectionPoints = new List<Point>(finalResult);
                            assistPlane.End();

                            nextSlopePoint = new Point(0, moveVector.Y, moveVector.Z);
                            cnPlane.Add(nextSlopePoint);
                        }
                        cnPlane.End();

                        // The origin is the end point this time, matching the point this frame was
                        // built around.
                        slopedCoordination.Origin = new Point((beam as Beam).EndPoint);
                        slopedCoordination.AxisY = new Vector(nextSlopePoint - (beam as Beam).StartPoint);
                        slopedCoordination.AxisY.Normalize();
                    }

                    somethingChanged = true;
                    slopeApplied = true;
                }
                else
                {
                    // Flat case: the cut planes follow the outline in the filigree system.
                    assistantPlane.Begin(filigreeCoordinate);
                    InsertCutPlanes(finalResult, beamPoints);
                    assistantPlane.End();
                }

                // Filler heights are adjusted only for quadrilaterals and only when either filler
                // list has entries; an empty list on one side is allowed.
                if (intersectionPoints.Count == 4)
                {
                    if (rightFillerList.Count > 0 || leftFillerList.Count > 0)
                    {
                        bool modifyBeam = (beam as Beam != null);
                        
                        // usedCoordSystem refers to the same object, not a copy, so the Origin.Z
                        // change below stays on filigreeCoordinate or slopedCoordination.
                        CoordinateSystem usedCoordSystem = filigreeCoordinate;
                        Vector lookingDir = new Vector(filigreeCoordinate.AxisX);

                        if (slopeApplied)
                        {
                            usedCoordSystem = slopedCoordination;
                            lookingDir = new Vector(slopedCoordination.AxisX);

                            // The looking direction is reversed for the same side combinations
                            // that tilt around the start point.
                            if ((listType == ListType.Left && !startDir) || (listType == ListType.Right && startDir))
                                lookingDir *= -1;
                        }

                        assistantPlane.Add(usedCoordSystem.Origin);
                        assistantPlane.Begin(usedCoordSystem.Origin, lookingDir, usedCoordSystem.AxisY);

                        if (Compare.NZ(intersectionPoints[0].Z))
                        {
                            usedCoordSystem.Origin.Z = intersectionPoints[0].Z;

                            assistantPlane.End();
                            assistantPlane.Begin(usedCoordSystem.Origin, lookingDir, usedCoordSystem.AxisY);
                        }

                        // Passed by ref, so AdjustFillerHeights may edit this list in place or
                        // hand back another one; either way the result is copied into a fresh
                        // intersectionPoints below.
                        finalResult = intersectionPoints;

                        // The plane is always built from slopedCoordination, which keeps its
                        // constructor value unless a slope was applied in this call or an earlier
                        // one. The returned MoveSide is reused for the endpoint alignment below.
                        Constants.MoveSide moveSide = FiligreeGeometry.AdjustFillerHeights(ref finalResult, rightFillerList, leftFillerList,
                            model, startDir, new GeometricPlane(slopedCoordination), listType, useDefaultProcedure, rightIndexes, leftIndexes);

                        if (modifyBeam)
                        {
                            Point firstPoint = (beam as Beam).StartPoint;
                            Point secondPoint = (beam as Beam).EndPoint;

                            if (PolygonGeometry.AlignEndpointsToBounds(ref firstPoint, ref secondPoint, finalResult, moveSide))
                            {
                                (beam as Beam).StartPoint = new Point(firstPoint);
                                (beam as Beam).EndPoint = new Point(secondPoint);
                                beam.Modify();
                                UpdateBeamPoints();
                            }
                        }
                        
                        intersectionPoints = new List<Point>(finalResult);
                        beam.Modify();
                        somethingChanged = true;

                        assistantPlane.End();
                    }
                }
            }
            // SetLine runs only when the outline changed, snapping the border points to it.
            if (somethingChanged)
                SetLine();

            // Depth is set to FRONT and the beam modified on every call, even when nothing else
            // changed.
            beam.Position.Depth = Position.DepthEnum.FRONT;
            beam.Modify();
        }

        /// <summary>
        /// The ContourPlate counterpart of ModifyBeam: contour points are rewritten instead of beam
        /// endpoints, and the first two beamPoints act as the slope axis. Unlike ModifyBeam it
        /// reads a group only from a non-empty list, registers beamPoints with the outer plane,
        /// inserts no cut planes and sets no depth. The slope branch casts beam to ContourPlate
        /// without a check and needs at least two beamPoints.
        /// </summary>
        public void ModifySlab(Model model, List<Constants.ShapeStruct> shapeStructList, Constants.SlabRightAnglesShape shapeType,
                                double edgeAngle, List<int> halfOnlyPointIndex,
                                List<Constants.FillerObject> rightFillerList,
                                List<Constants.FillerObject> leftFillerList, bool useDefaultProcedure, double angle = 0.0)
        {
            List<Point> finalResult = intersectionPoints;
            List<Point> result = null;

            if (shapeStructList != null && shapeStructList.Count > 0)
            {
                result = GetShapeFromShapeStructListByShapeGroupIndex(shapeStructList);
            }

            bool somethingChanged = false;
            cs_net_lib.SetPlane assistantPlane = new cs_net_lib.SetPlane(model);
            assistantPlane.Add(beam);
            assistantPlane.Add(intersectionPoints);
            assistantPlane.Add(beamPoints);
            assistantPlane.Add(rightFillerList);
            assistantPlane.Add(leftFillerList);

            assistantPlane.Begin(filigreeCoordinate);
            {
                if (result != null)
                {
                    finalResult = GetShapeWithMoveApply(result);

                    if (shapeType != Constants.SlabRightAnglesShape.Default)
                    {
                        PolygonGeometry.AdjustRightAngles(ref finalResult, shapeType, edgeAngle, halfOnlyPointIndex);
                        finalResult = GetShapeWithMoveApply(finalResult, true);
                    }

                    finalResult = PolygonGeometry.TranslatePoints(finalResult, cornerVector, false);

                    Constants.MoveSide beamPosSide = Constants.MoveSide.Nothing;


                    if (beam as ContourPlate != null)
                    {
                        ArrayList contour = (beam as ContourPlate).Contour.ContourPoints;

                        // UpdateContourPoints reports whether it changed the contour; only then is
                        // the contour written back and the plate modified.
                        if (PolygonGeometry.UpdateContourPoints(ref contour, finalResult))
                        {
                            (beam as ContourPlate).Contour.ContourPoints = contour;
                            beam.Modify();
                        }
                        // For side lists the first two beamPoints are aligned to the new outline;
                        // Main slabs keep them as they are.
                        if (listType != ListType.Main && beamPoints.Count >= 2)
                        {
                            Point cnPt1 = beamPoints[0];
                            Point cnPt2 = beamPoints[1];

                            if (PolygonGeometry.AlignEndpointsToBounds(ref cnPt1, ref cnPt2, finalResult, beamPosSide))
                            {
                                beamPoints[0] = cnPt1;
                                beamPoints[1] = cnPt2;
                            }
                        }
                    }

                    assistantPlane.Add(finalResult);
                    intersectionPoints = new List<Point>(finalResult);
                    somethingChanged = true;
                    beam.Modify();
                }
                assistantPlane.End();

                bool slopeApplied = false;
                if (Compare.NZ(angle) &&
                    listType != ListType.Main &&
                    beamPoints.Count >= 2)
                {
                    cs_net_lib.SetPlane cnPlane = new cs_net_lib.SetPlane(model);
                    // A copy of the contour is registered with the planes and assigned back to the
                    // plate inside the tilted frame.
                    ArrayList contour = new ArrayList((beam as ContourPlate).Contour.ContourPoints);
                    if ((listType == ListType.Left && !startDir) || (listType == ListType.Right && startDir))
                    {
                        Point nextSlopePoint;
                        cnPlane.Add(beam);
                        cnPlane.Add(beamPoints);
                        cnPlane.Add(contour);
                        cnPlane.Add(finalResult);
                        // The frame sits at beamPoints[0] with its Y axis reversed for Right with
                        // startDir or Left without it; the other branch starts at beamPoints[1]
                        // with Y unreversed.
                        cnPlane.Begin(beamPoints[0], filigreeCoordinate.AxisX, -1 * filigreeCoordinate.AxisY);
                        {
                            Vector moveVector = new Vector(0, Math.Cos(angle), -1 * Math.Sin(angle));
                            cs_net_lib.SetPlane assistPlane = new cs_net_lib.SetPlane(model);
                            assistPlane.Begin(new Point(), new Vector(1, 0, 0), moveVector);
                            {
                                // beamPoints[0] is this frame's origin, so only beamPoints[1]
                                // takes the aligned value; the other branch updates only
                                // beamPoints[0].
                                if (listType != ListType.Main && beamPoints.Count >= 2)
                                {
                                    Point cnPt1 = beamPoints[0];
                                    Point cnPt2 = beamPoints[1];

                                    Constants.MoveSide beamPosSide = Constants.MoveSide.Nothing;
                                    if (PolygonGeometry.AlignEndpointsToBounds(ref cnPt1, ref cnPt2, finalResult, beamPosSide))
                                    {
                                        beamPoints[1] = cnPt2;
                                    }

                                }

                                assistPlane.Add(beamPoints[1]);
                                intersectionPoints = new List<Point>(finalResult);
                                assistPlane.Add(intersectionPoints);

                                (beam as ContourPlate).Contour.ContourPoints = contour;
                                beam.Modify();

                                assistPlane.Add((beam as ContourPlate).Contour.ContourPoints);
                            }
                            assistPlane.End();
                            nextSlopePoint = new Point(0, moveVector.Y, moveVector.Z);

                            cnPlane.Add(nextSlopePoint);
                        }
                        cnPlane.End();

                        // The origin and Y axis mirror the beam version, with beamPoints[0] and
                        // [1] in place of the beam's start and end.
                        slopedCoordination.Origin = new Point(beamPoints[0]);
                        slopedCoordination.AxisY = new Vector(nextSlopePoint - beamPoints[1]);
                        slopedCoordination.AxisY.Normalize();
                    }
                    else
                    {
                        Point nextSlopePoint;
                        cnPlane.Add(beam);
                        cnPlane.Add(beamPoints);
                        cnPlane.Add(contour);
                        cnPlane.Add(finalResult);
                        cnPlane.Begin(beamPoints[1], filigreeCoordinate.AxisX, filigreeCoordinate.AxisY);
                        {
                            Vector moveVector = new Vector(0, Math.Cos(angle), Math.Sin(angle));
                            cs_net_lib.SetPlane assistPlane = new cs_net_lib.SetPlane(model);
                            assistPlane.Begin(new Point(), new Vector(1, 0, 0), moveVector);
                            {
                                if (listType != ListType.Main && beamPoints.Count >= 2)
                                {
                                    Point cnPt1 = beamPoints[0];
                                    Point cnPt2 = beamPoints[1];
                                    Constants.MoveSide beamPosSide = Constants.MoveSide.Nothing;
                                    if (PolygonGeometry.AlignEndpointsToBounds(ref cnPt1, ref cnPt2, finalResult, beamPosSide))
                                    {
                                        beamPoints[0] = cnPt1;
                                    }
                                }

                                assistPlane.Add(beamPoints[0]);
                                intersectionPoints = new List<Point>(finalResult);
                                assistPlane.Add(intersectionPoints);

                                (beam as ContourPlate).Contour.ContourPoints = new ArrayList(contour);
                                beam.Modify();
                                assistPlane.Add((beam as ContourPlate).Contour.ContourPoints);
                            }
                            assistPlane.End();

                            nextSlopePoint = new Point(0, moveVector.Y, moveVector.Z);

                            cnPlane.Add(nextSlopePoint);
                        }
                        cnPlane.End();

                        slopedCoordination.Origin = new Point(beamPoints[1]);
                        slopedCoordination.AxisY = new Vector(nextSlopePoint - beamPoints[0]);
                        slopedCoordination.AxisY.Normalize();
                    }

                    somethingChanged = true;
                    slopeApplied = true;
                }

                // The same filler step as in ModifyBeam; afterwards the contour and, for side
                // lists, beamPoints are realigned with the returned MoveSide.
                if (intersectionPoints.Count == 4)
                {
                    if (rightFillerList.Count > 0 || leftFillerList.Count > 0)
                    {
                        CoordinateSystem usedCoordSystem = filigreeCoordinate;
                        Vector lookingDir = new Vector(filigreeCoordinate.AxisX);

                        if (slopeApplied)
                        {
                            usedCoordSystem = slopedCoordination;
                            lookingDir = new Vector(slopedCoordination.AxisX);

                            if ((listType == ListType.Left && !startDir) || (listType == ListType.Right && startDir))
                                lookingDir *= -1;
                        }

                        assistantPlane.Add(usedCoordSystem.Origin);
                        assistantPlane.Begin(usedCoordSystem.Origin, lookingDir, usedCoordSystem.AxisY);

                        if (Compare.NZ(intersectionPoints[0].Z))
                        {
                            usedCoordSystem.Origin.Z = intersectionPoints[0].Z;

                            assistantPlane.End();
                            assistantPlane.Begin(usedCoordSystem.Origin, lookingDir, usedCoordSystem.AxisY);
                        }

                        finalResult = intersectionPoints;

                        Constants.MoveSide moveSide = FiligreeGeometry.AdjustFillerHeights(ref finalResult, rightFillerList, leftFillerList,
                            model, startDir, new GeometricPlane(slopedCoordination), listType, useDefaultProcedure, rightIndexes, leftIndexes);

                        if (beam as ContourPlate != null)
                        {
                            ArrayList contour = (beam as ContourPlate).Contour.ContourPoints;

                            if (PolygonGeometry.UpdateContourPoints(ref contour, finalResult))
                            {
                                (beam as ContourPlate).Contour.ContourPoints = contour;
                                beam.Modify();
                            }

                            if (listType != ListType.Main && beamPoints.Count >= 2)
                            {
                                Point cnPt1 = beamPoints[0];
                                Point cnPt2 = beamPoints[1];

                                if (PolygonGeometry.AlignEndpointsToBounds(ref cnPt1, ref cnPt2, finalResult, moveSide))
                                {
                                    beamPoints[0] = cnPt1;
                                    beamPoints[1] = cnPt2;
                                }
                            }
                        }

                        intersectionPoints = new List<Point>(finalResult);
                        somethingChanged = true;
                        beam.Modify();

                        assistantPlane.End();
                    }
                }
            }
            if (somethingChanged)
                SetLine();
        }

        /// <summary>
        /// Re-reads the assigned group and keeps switching groups while the resulting outline
        /// overlaps startShapePoints or endShapePoints and an unused matching group exists. Each
        /// switch records a new index in foundIndexes and the search skips recorded indices, so the
        /// loop ends within one pass per list entry: either no overlap remains or no match is left
        /// and a new group is appended. A null list returns at once; otherwise the group index must
        /// already be valid.
        /// </summary>
        public void RefreshShapes(Model model, ref List<Constants.ShapeStruct> shapeStructList, List<Point> startShapePoints, 
                                        List<Point> endShapePoints, Constants.PointTolerance originTolerances, List<double> originBigTolerances, bool useDefaultProcedure)
        {
            if (shapeStructList == null)
                return;

            bool somethingChanged = false;
            cs_net_lib.SetPlane setPlane = new cs_net_lib.SetPlane(model);
            setPlane.Add(beam);
            setPlane.Add(intersectionPoints);
            // Neighbouring profiles are brought into this system only when IsValidBottomProfile
            // rejects them; accepted ones are used in their current coordinates.
            if (startShapePoints != null && PolygonGeometry.IsValidBottomProfile(startShapePoints, listType == ListType.Main) == false)
                setPlane.Add(startShapePoints);
            if (endShapePoints != null && PolygonGeometry.IsValidBottomProfile(endShapePoints, listType == ListType.Main) == false)
                setPlane.Add(endShapePoints);

            setPlane.Begin(filigreeCoordinate);
            List<Point> result = GetShapeFromShapeStructListByShapeGroupIndex(shapeStructList);
            if (result != null)
            {
                List<Point> finalResult = GetShapeWithMoveApply(result);
                finalResult = PolygonGeometry.TranslatePoints(finalResult, cornerVector, false);
                // shapeStructList is passed by ref and may gain an entry; after each switch the
                // new group's shape is moved and shifted again before the next overlap check.
                while (FindSimilarShapeInList(ref shapeStructList, finalResult, startShapePoints, endShapePoints, originTolerances, originBigTolerances) == true)
                {
                    result = GetShapeFromShapeStructListByShapeGroupIndex(shapeStructList);
                    finalResult = GetShapeWithMoveApply(result);
                    finalResult = PolygonGeometry.TranslatePoints(finalResult, cornerVector, false);
                }

                setPlane.Add(finalResult);
                intersectionPoints = new List<Point>(finalResult);
                somethingChanged = true;
            }
            setPlane.End();

            if (somethingChanged)
                SetLine();
        }
        #endregion

        /// <summary>
        /// Projects each side onto the Y axis, with X forced to 0, and checks whether a side of the
        /// current outline overlaps the matching side of a neighbouring shape along Y. The
        /// neighbour side whose first point (index 0 or 2) lies nearer referenceX is paired with
        /// actRightSegment, and only the first overlapping side is handled. When more than one
        /// intersection point comes back, that side's big tolerances (indices 2 and 3 for right, 0
        /// and 1 for left) are capped at the distances from the next outline's side endpoints to
        /// the neighbour side. Returns true on any overlap, even if no tolerance was lowered.
        /// </summary>
        private static bool LimitTolerancesByShape(List<Point> shapePoints, double referenceX, LineSegment actRightSegment, LineSegment actLeftSegment,
                                                             LineSegment nextRightSegment, LineSegment nextLeftSegment, ref List<double> tolerances)
        {
            bool overlaps = false;
            // A triangle has no fourth point, so its second side collapses to point 2 alone.
            int lastIndex = shapePoints.Count >= 4 ? 3 : 2;

            LineSegment shapeRightSegment = new LineSegment(new Point(0.0, shapePoints[0].Y), new Point(0.0, shapePoints[1].Y));
            LineSegment shapeLeftSegment = new LineSegment(new Point(0.0, shapePoints[2].Y), new Point(0.0, shapePoints[lastIndex].Y));

            // Example: with referenceX 0, point 0 at X 3000 and point 2 at X 0, 3000 > 0 holds, so
            // the side at points 2 and lastIndex is treated as the right one.
            if (Compare.GT(Math.Abs(referenceX - shapePoints[0].X), Math.Abs(referenceX - shapePoints[2].X)))
            {
                LineSegment tmpSegment = shapeRightSegment;
                shapeRightSegment = shapeLeftSegment;
                shapeLeftSegment = tmpSegment;
            }


            List<Point> tmpPoints = new List<Point>();

            if (Intersect.IntersectLineSegmentToLineSegment2D(actRightSegment, shapeRightSegment, ref tmpPoints, false))
            {
                overlaps = true;
                if (tmpPoints.Count > 1)
                {
                    double firstPointTolerance = Distance.PointToLineSegment(nextRightSegment.Point1, shapeRightSegment);
                    double secondPointTolerance = Distance.PointToLineSegment(nextRightSegment.Point2, shapeRightSegment);
                    LowerTolerance(ref tolerances, 2, firstPointTolerance);
                    LowerTolerance(ref tolerances, 3, secondPointTolerance);
                }
            }
            else if (Intersect.IntersectLineSegmentToLineSegment2D(actLeftSegment, shapeLeftSegment, ref tmpPoints, false))
            {
                overlaps = true;
                if (tmpPoints.Count > 1)
                {
                    double firstPointTolerance = Distance.PointToLineSegment(nextLeftSegment.Point1, shapeLeftSegment);
                    double secondPointTolerance = Distance.PointToLineSegment(nextLeftSegment.Point2, shapeLeftSegment);
                    LowerTolerance(ref tolerances, 0, firstPointTolerance);
                    LowerTolerance(ref tolerances, 1, secondPointTolerance);
                }
            }

            return overlaps;
        }

        /// <summary>
        /// Only ever lowers a value: with a tolerance of 50, a value of 20 sets it to 20, while 80
        /// leaves it at 50. The list is changed in place.
        /// </summary>
        private static void LowerTolerance(ref List<double> tolerances, int index, double value)
        {
            if (Compare.GT(tolerances[index], value))
                tolerances[index] = value;
        }

        /// <summary>
        /// Builds count entries (4 by default), each pairing tolerances[i] as the bigger limit with
        /// one shared smaller limit; tolerances must hold at least count values.
        /// </summary>
        private static List<Constants.PointTolerance> ToPointTolerances(List<double> tolerances, double maxSmallerTolerance, int count = 4)
        {
            List<Constants.PointTolerance> finalResult = new List<Constants.PointTolerance>();

            for (int i = 0; i < count; i++)
            {
                finalResult.Add(new Constants.PointTolerance()
                {
                    maxBiggerTolerance = tolerances[i],
                    maxSmallerTolerance = maxSmallerTolerance
                });
            }

            return finalResult;
        }
        /// <summary>
        /// Decides whether RefreshShapes should switch group. If the candidate outline pointList
        /// overlaps neither neighbour, it returns false and leaves the group as it is. Otherwise it
        /// searches for an unused matching group. On a match it stores the updated entry, takes its
        /// index and returns true. With no match it appends a new entry, takes the last index and
        /// returns false, which ends the caller's loop. Both pointList and intersectionPoints need
        /// four points.
        /// </summary>
        private bool FindSimilarShapeInList(ref List<Constants.ShapeStruct> originList, List<Point> pointList, List<Point> startShapePoints, List<Point> endShapePoints,
                                            Constants.PointTolerance originTolerances, List<double> originBigTolerances)
        {
            bool overlaps = false;
            Constants.ShapeStruct shapeStruct;
            // tolerances refers to the caller's originBigTolerances list, so values lowered here
            // stay lowered for later iterations and later calls.
            List<double> tolerances = originBigTolerances;

            LineSegment actLeftSegment = new LineSegment(new Point(0.0, pointList[0].Y), new Point(0.0, pointList[1].Y));
            LineSegment actRightSegment = new LineSegment(new Point(0.0, pointList[2].Y), new Point(0.0, pointList[3].Y));
            LineSegment nextLeftSegment = new LineSegment(new Point(0.0, intersectionPoints[0].Y), new Point(0.0, intersectionPoints[1].Y));
            LineSegment nextRightSegment = new LineSegment(new Point(0.0, intersectionPoints[2].Y), new Point(0.0, intersectionPoints[3].Y));

            // Pairs the next outline's sides with the candidate's: if pointList[2] is farther in X
            // from intersectionPoints[2] than from intersectionPoints[0], the two next segments
            // swap, so nextRight is the side nearer pointList[2]. Example: X values of 0, 3000 and
            // 0 give 3000 > 0, so they swap.
            if (Compare.GT(Math.Abs(pointList[2].X - intersectionPoints[2].X), Math.Abs(pointList[2].X - intersectionPoints[0].X)))
            {
                LineSegment tmpSegment = nextRightSegment;
                nextRightSegment = nextLeftSegment;
                nextLeftSegment = tmpSegment;
            }

            if (startShapePoints != null)
            {
                overlaps = LimitTolerancesByShape(startShapePoints, pointList[2].X, actRightSegment, actLeftSegment,
                                                                    nextRightSegment, nextLeftSegment, ref tolerances);
            }
            if (endShapePoints != null)
            {
                // The |= keeps an overlap found against the start shape even when the end shape
                // shows none.
                overlaps |= LimitTolerancesByShape(endShapePoints, pointList[2].X, actRightSegment, actLeftSegment,
                                                                    nextRightSegment, nextLeftSegment, ref tolerances);
            }

            if (!overlaps)
                return overlaps;

            int foundIndex = FindSimilarShapeInList(originList, tolerances, originTolerances, out shapeStruct, foundIndexes);
            if (foundIndex < 0)
            {
                originList.Add(shapeStruct);
                shapeGroupIndex = originList.Count - 1;
                foundIndexes.Add(shapeGroupIndex);
                return false;
            }

            // Written back so the list holds the entry with the tolerances updated by the search.
            originList[foundIndex] = shapeStruct;
            shapeGroupIndex = foundIndex;
            foundIndexes.Add(foundIndex);

            return overlaps;
        }

        /// <summary>
        /// Adds vertical cut planes along the edges of shapePoints that leave the beam outline
        /// beamShapePoints; direction is +1 or -1 from the orientation test and sets the sign of
        /// each plane's vertical axis. For each vertex, the edge to the previous vertex is skipped
        /// when an end and its midpoint pass the inclusive inside test; otherwise a plane through
        /// that edge is inserted. The edge to the next vertex gets a second plane, with the
        /// opposite vertical sign, when both ends and its midpoint pass the non-inclusive test.
        /// </summary>
        private void InsertCutPlanes(List<Point> shapePoints, List<Point> beamShapePoints)
        {
            int direction = -1;
            if (PolygonOperation.GetPolygonOrientation(shapePoints))
                direction = 1;

            for (int i = 0; i < shapePoints.Count; i++)
            {
                int neighbourIndex = i - 1;
                if (i == 0)
                    neighbourIndex = shapePoints.Count - 1;

                // Triangles never take this skip, so each of their edges gets a plane, and the
                // second plane below is never made for them.
                if ((PolygonGeometry.IsPointOnOrInsidePolygon(shapePoints[i], beamShapePoints, true) ||
                     PolygonGeometry.IsPointOnOrInsidePolygon(shapePoints[neighbourIndex], beamShapePoints, true)) &&
                    PolygonGeometry.IsPointOnOrInsidePolygon(Geo.GetCenterPoint2D(shapePoints[i], shapePoints[neighbourIndex]), beamShapePoints, true) &&
                    shapePoints.Count != 3)
                {
                    continue;
                }

                Plane plane = new Plane();
                plane.Origin = shapePoints[i];
                plane.AxisX = new Vector(shapePoints[neighbourIndex] - shapePoints[i]);
                // The plane spans the edge and a vertical axis 100 long, whose sign flips with
                // direction.
                plane.AxisY = new Vector(0, 0, 100 * direction);

                CutPlane cutPlane = new CutPlane();
                cutPlane.Plane = plane;
                cutPlane.Father = beam;
                cutPlane.Insert();

                neighbourIndex = i + 1;
                if (i == shapePoints.Count - 1)
                    neighbourIndex = 0;

                if (!PolygonGeometry.IsPointOnOrInsidePolygon(shapePoints[neighbourIndex], beamShapePoints, false) ||
                    !PolygonGeometry.IsPointOnOrInsidePolygon(shapePoints[i], beamShapePoints, false) ||
                    !PolygonGeometry.IsPointOnOrInsidePolygon(Geo.GetCenterPoint2D(shapePoints[i], shapePoints[neighbourIndex]), beamShapePoints, false) ||
                    shapePoints.Count <= 3)
                {
                    continue;
                }

                plane = new Plane();
                plane.Origin = shapePoints[i];
                plane.AxisX = new Vector(shapePoints[neighbourIndex] - shapePoints[i]);
                plane.AxisY = new Vector(0, 0, -100 * direction);

                cutPlane.Plane = plane;
                cutPlane.Father = beam;
                cutPlane.Insert();
            }
        }

        /// <summary>
        /// Looks for the first group that meets all of these: its width equals this element's width
        /// exactly, its index is not in oldIndexes, and both its mainShape and minShape match
        /// originShape within the entry's point tolerances and the given big tolerances. On a match
        /// it returns the index and puts the entry, with tolerances updated from originShape, in
        /// shapeStruct; the list itself is not written. With no match it returns -1 and a fresh
        /// entry built from copies of originShape. The comparison always uses originShape.
        /// </summary>
        public int FindSimilarShapeInList(List<Constants.ShapeStruct> originList, List<double> tolerances, Constants.PointTolerance originTolerances,
                                          out Constants.ShapeStruct shapeStruct, List<int> oldIndexes = null)
        {
            int foundIndex = -1;
            List<Point> pointList = originShape;

            for (int i = 0; i < originList.Count && foundIndex < 0; i++)
            {
                // Exact double comparison: widths of 200 and 200.0001 never share a group.
                if (width != originList[i].width)
                    continue;

                if (oldIndexes == null || !oldIndexes.Contains(i))
                {
                    if (PolygonGeometry.ArePolygonsMatchingWithTolerance(originList[i].mainShape, pointList, originList[i].pointTolerances, tolerances) &&
                        PolygonGeometry.ArePolygonsMatchingWithTolerance(originList[i].minShape, pointList, originList[i].pointTolerances, tolerances))
                    {
                        foundIndex = i;
                    }
                }
            }

            if (foundIndex < 0)
            {
                shapeStruct = new Constants.ShapeStruct()
                {
                    mainShape = new List<Point>(pointList),
                    minShape = new List<Point>(pointList),
                    pointTolerances = ToPointTolerances(tolerances, originTolerances.maxSmallerTolerance, 4),
                    width = width
                };
                return foundIndex;
            }

            shapeStruct = originList[foundIndex];
            // Passed by ref, so the tolerance update lands in the returned value; the private
            // overload stores it back into the list.
            PolygonGeometry.UpdateShapeTolerances(ref shapeStruct, pointList);

            return foundIndex;
        }

        /// <summary>
        /// For each border list with at least two points, finds the outline point nearest to each
        /// of its first two points and replaces that border point with a copy when it is farther
        /// than 1e-05. These are the lists given to the constructor, so the caller sees the change,
        /// and both border points can snap to the same outline point. Example: a left border point
        /// at (0,0,0) whose nearest outline point is (5,0,0) is replaced, since 5 exceeds the
        /// tolerance.
        /// </summary>
        private void SetLine()
        {
            // int.MaxValue acts as infinity, so the first point examined always becomes the
            // nearest; with an empty outline the indices stay -1 and nothing is replaced.
            double minLeftFirstDistance = int.MaxValue;
            double minLeftSecondDistance = int.MaxValue;
            double minRightFirstDistance = int.MaxValue;
            double minRightSecondDistance = int.MaxValue;
            int leftFirstIndex = -1;
            int leftSecondIndex = -1;
            int rightFirstIndex = -1;
            int rightSecondIndex = -1;

            for (int i = 0; i < intersectionPoints.Count; i++)
            {
                if (leftBorderPoints != null && leftBorderPoints.Count >= 2)
                {
                    double distance = Distance.PointToPoint(intersectionPoints[i], leftBorderPoints[0]);
                    if (Compare.LT(distance, minLeftFirstDistance))
                    {
                        minLeftFirstDistance = distance;
                        leftFirstIndex = i;
                    }

                    distance = Distance.PointToPoint(intersectionPoints[i], leftBorderPoints[1]);
                    if (Compare.LT(distance, minLeftSecondDistance))
                    {
                        minLeftSecondDistance = distance;
                        leftSecondIndex = i;
                    }
                }

                if (rightBorderPoints != null && rightBorderPoints.Count >= 2)
                {
                    double distance = Distance.PointToPoint(intersectionPoints[i], rightBorderPoints[0]);
                    if (Compare.LT(distance, minRightFirstDistance))
                    {
                        minRightFirstDistance = distance;
                        rightFirstIndex = i;
                    }

                    distance = Distance.PointToPoint(intersectionPoints[i], rightBorderPoints[1]);
                    if (Compare.LT(distance, minRightSecondDistance))
                    {
                        minRightSecondDistance = distance;
                        rightSecondIndex = i;
                    }
                }
            }

            double tolerance = 1e-05;

            if (leftFirstIndex >= 0 && Compare.GT(minLeftFirstDistance, tolerance))
                leftBorderPoints[0] = new Point(intersectionPoints[leftFirstIndex]);

            if (leftSecondIndex >= 0 && Compare.GT(minLeftSecondDistance, tolerance))
                leftBorderPoints[1] = new Point(intersectionPoints[leftSecondIndex]);

            if (rightFirstIndex >= 0 && Compare.GT(minRightFirstDistance, tolerance))
                rightBorderPoints[0] = new Point(intersectionPoints[rightFirstIndex]);

            if (rightSecondIndex >= 0 && Compare.GT(minRightSecondDistance, tolerance))
                rightBorderPoints[1] = new Point(intersectionPoints[rightSecondIndex]);
        }

        /// <summary>
        /// Assigns the group and the list type together and records the index so the searches skip
        /// it; this must be called before the Modify and Refresh methods read the group.
        /// </summary>
        public void SetShapeGroup(int number, ListType type)
        {
            shapeGroupIndex = number;
            this.listType = type;
            foundIndexes.Add(number);
        }

        /// <summary>
        /// Changes only the list type; the group index stays as it was.
        /// </summary>
        public void SetListType(ListType type)
        {
            this.listType = type;
        }
        /// <summary>
        /// Returns a new list, so edits to the result do not resize the group's shape lists; the
        /// index must be valid, and -1 throws.
        /// </summary>
        private List<Point> GetShapeFromShapeStructListByShapeGroupIndex(List<Constants.ShapeStruct> list)
        {
            List<Point> resultList;

            if (listType == ListType.Main)
                resultList = new List<Point>(list[shapeGroupIndex].mainShape);
            else
                resultList = new List<Point>(list[shapeGroupIndex].minShape);

            return resultList;
        }

        /// <summary>
        /// Rebuilds beamPoints in place as the bounding rectangle of the beam's solid at its
        /// minimum Z, in the order: min corner, (minX,maxY), (maxX,maxY), (maxX,minY). The shared
        /// list keeps its identity for the caller.
        /// </summary>
        private void UpdateBeamPoints()
        {
            Point minPoint = beam.GetSolid().MinimumPoint;
            Point maxPoint = beam.GetSolid().MaximumPoint;

            beamPoints.Clear();
            beamPoints.Add(minPoint);
            beamPoints.Add(new Point(minPoint.X, maxPoint.Y, minPoint.Z));
            beamPoints.Add(new Point(maxPoint.X, maxPoint.Y, minPoint.Z));
            beamPoints.Add(new Point(maxPoint.X, minPoint.Y, minPoint.Z));
        }
        #region more abstract operations

        /// <summary>
        /// Builds the normalised outlines from intersectionPoints. beginningShape is the outline
        /// offset by minus cornerVector. originShape is a snapped outline from
        /// ComputeSnappedOutline when angleTolerance is positive, and a point-by-point copy of
        /// beginningShape when it is zero or negative. The group search compares originShape, while
        /// the moves start from beginningShape.
        /// </summary>
        private void GenerateVector(double angleTolerance)
        {
            cornerVector = PolygonGeometry.GetMinCornerVector(intersectionPoints);

            outlineVector = new Vector();

            beginningShape = PolygonGeometry.OffsetPolygon(intersectionPoints, -1 * cornerVector);

            if (Compare.GT(angleTolerance, 0))
            {
                originShape = PolygonGeometry.ComputeSnappedOutline(angleTolerance, beginningShape, out outlineVector);
            }
            else
            {
                originShape = new List<Point>();
                // New Point objects, so later changes to beginningShape's points do not reach
                // originShape.
                beginningShape.ForEach(a => originShape.Add(new Point(a)));
            }
        }
        #endregion
    }
}
