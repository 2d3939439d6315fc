/*
 * Lays out filigree slab pieces and the beams along their edges in a Tekla model.
 * BuildPlaneFiligree and BuildSlabLayout clean and project a piece's polygon, derive a loft axis
 * through its middle, and create either a profiled beam with an outline or a contour plate. They
 * wrap the result in a FiligreeObject, or store null, in filigreeObjects or in the left/right
 * middle lists. CreateBorderBeams and CreateMiddleBeam then take such an object and append
 * left/right edge beams to the caller's parts list, taking their height from the beams already in
 * it. All four share settings, model and the SetPlane Begin/End pattern for working in a local
 * coordinate system.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using cs_net_lib;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;

namespace ObnoLia
{
    public partial class ObnoLiaPlugin : PluginBase
    {
        /// <summary>
        /// Adds border beams for the pieces that ask for them at position 0. Their Z comes from the
        /// last beam in parts or from the lowest intersection point. Each new beam is appended to
        /// parts, so the right beam's height lookup has to step past a left beam created just
        /// before it.
        /// </summary>
        private void CreateBorderBeams(FiligreeObject filigreeObject, ref System.Collections.Generic.List<Part> parts)
        {
          // Nothing is created unless at least one side has its beam switched on at position 0 and
          // has two or more border points to run along.
          if (settings.createLeftBeam == 1 && settings.leftBeamPosition == 0 && filigreeObject.leftBorderPoints.Count > 1 || settings.createRightBeam == 1 && settings.rightBeamPosition == 0 && filigreeObject.rightBorderPoints.Count > 1)
          {
            // Sign applied to beamOffset; it turns to -1 below when the offset point falls under Z
            // 0 in the filigree system.
            int num1 = 1;
            Point point1 = new Point(filigreeObject.filigreeCoordinate.Origin);
            // Reference point lifted by beamOffset above the coordinate origin; only its Z sign
            // after Begin is used.
            Point point2 = point1 + (Point) new Vector(0.0, 0.0, settings.beamOffset);
            // The cut line defaults to intersectLine, with its second point 100 units along the
            // direction. A middle line with a non-zero direction replaces it.
            Point origin = new Point(filigreeObject.intersectLine.Origin);
            Point point3 = filigreeObject.intersectLine.Origin + (Point) (100.0 * filigreeObject.intersectLine.Direction);
            if (filigreeObject.middleLine != null && (Point) filigreeObject.middleLine.Direction != (Point) new Vector())
            {
              origin = new Point(filigreeObject.middleLine.Origin);
              point3 = filigreeObject.middleLine.Origin + (Point) (100.0 * filigreeObject.middleLine.Direction);
            }
            // Every point and part read or created below is registered before Begin, so their
            // coordinates are used in the filigree coordinate system until End.
            SetPlane setPlane = new SetPlane(model);
            setPlane.Add((IList) filigreeObject.intersectionPoints);
            setPlane.Add((IList) filigreeObject.leftBorderPoints);
            setPlane.Add((IList) filigreeObject.rightBorderPoints);
            setPlane.Add(new Point[2]
            {
              origin,
              point3
            });
            setPlane.Add(new Point[1] { point2 });
            setPlane.Add((IList) parts);
            setPlane.Begin(filigreeObject.filigreeCoordinate);
            // Lowest Z of the intersection polygon, the fallback height when no earlier beam gives
            // one.
            Double minZ = PolygonGeometry.GetPolygonBounds(filigreeObject.intersectionPoints).minZ;
            // Example: with beamOffset 50, if point2 lands at Z -50 in the local system, num1
            // becomes -1 and the beams are lowered by 50 instead of raised.
            if (Compare.LT(point2.Z, 0.0))
              num1 = -1;
            if (settings.createLeftBeam == 1 && settings.leftBeamPosition == 0 && filigreeObject.leftBorderPoints.Count > 1)
            {
              Point point4 = new Point(filigreeObject.leftBorderPoints[0]);
              Point point5 = new Point(filigreeObject.leftBorderPoints[1]);
              // For beam-type slabs the border beam sits at the EndPoint Z of the last part. This
              // entry is read as a Beam. Plate-type slabs always use minZ.
              if (settings.filigreeType == 0 || filigreeObject.beam is Beam)
              {
                if (parts.Count > 0)
                {
                  point4.Z = (parts[parts.Count - 1] as Beam).EndPoint.Z;
                  point5.Z = (parts[parts.Count - 1] as Beam).EndPoint.Z;
                }
                else
                {
                  point4.Z = minZ;
                  point5.Z = minZ;
                }
              }
              else
              {
                point4.Z = minZ;
                point5.Z = minZ;
              }
              // With offset type 0 the offset is added to the height here and the beam is later
              // set to depth FRONT. Otherwise the height is left alone and depth BEHIND is used.
              if (settings.beamOffsetType == 0)
              {
                point4.Z += settings.beamOffset * (Double) num1;
                point5.Z += settings.beamOffset * (Double) num1;
              }
              // The left beam uses plane LEFT when startDir is true and RIGHT otherwise; the right
              // beam below uses the opposite choice.
              Tekla.Structures.Model.Position.PlaneEnum planeEnum = Position.PlaneEnum.LEFT;
              if (!filigreeObject.startDir)
                planeEnum = Position.PlaneEnum.RIGHT;
              Beam beam;
              // After the beam is cut by the intersection polygon and cut line, End is called with
              // the beam registered, then Position is changed and Modify applied. Begin is then
              // called again so the right beam is computed in the same local system.
              if (this.CreateLeftBorderBeam(point4, point5, out beam, planeEnum))
              {
                FiligreeGeometry.InsertCutBooleans(ref beam, filigreeObject.intersectionPoints, origin, point3);
                setPlane.Add(new ModelObject[1] { (ModelObject) beam });
                setPlane.End();
                if (settings.beamOffsetType == 0)
                  beam.Position.Depth = Position.DepthEnum.FRONT;
                else
                  beam.Position.Depth = Position.DepthEnum.BEHIND;
                beam.Position.Plane = planeEnum;
                beam.Modify();
                parts.Add((Part) beam);
                setPlane.Begin(filigreeObject.filigreeCoordinate);
              }
            }
            if (settings.createRightBeam == 1 && settings.rightBeamPosition == 0 && filigreeObject.rightBorderPoints.Count > 1)
            {
              Point point4 = new Point(filigreeObject.rightBorderPoints[0]);
              Point point5 = new Point(filigreeObject.rightBorderPoints[1]);
              if (settings.filigreeType == 0 || filigreeObject.beam is Beam)
              {
                if (parts.Count > 0)
                {
                  // With two or more parts the second-to-last one is the source, so a left border
                  // beam appended just above is not used for the right side's height. The right
                  // side reads StartPoint rather than EndPoint.
                  Int32 index = parts.Count - 1;
                  if (parts.Count > 1)
                    index = parts.Count - 2;
                  point4.Z = (parts[index] as Beam).StartPoint.Z;
                  point5.Z = (parts[index] as Beam).StartPoint.Z;
                }
                else
                {
                  point4.Z = minZ;
                  point5.Z = minZ;
                }
              }
              else
              {
                point4.Z = minZ;
                point5.Z = minZ;
              }
              if (settings.beamOffsetType == 0)
              {
                point4.Z += settings.beamOffset * (Double) num1;
                point5.Z += settings.beamOffset * (Double) num1;
              }
              Tekla.Structures.Model.Position.PlaneEnum planeEnum = Position.PlaneEnum.LEFT;
              if (filigreeObject.startDir)
                planeEnum = Position.PlaneEnum.RIGHT;
              Beam beam;
              if (this.CreateRightBorderBeam(point4, point5, out beam, planeEnum))
              {
                FiligreeGeometry.InsertCutBooleans(ref beam, filigreeObject.intersectionPoints, origin, point3);
                setPlane.Add(new ModelObject[1] { (ModelObject) beam });
                setPlane.End();
                if (settings.beamOffsetType == 0)
                  beam.Position.Depth = Position.DepthEnum.FRONT;
                else
                  beam.Position.Depth = Position.DepthEnum.BEHIND;
                beam.Position.Plane = planeEnum;
                beam.Modify();
                parts.Add((Part) beam);
                setPlane.Begin(filigreeObject.filigreeCoordinate);
              }
            }
            // Closes the SetPlane session left open by the last Begin.
            setPlane.End();
          }
        }

        /// <summary>
        /// Builds one main filigree piece from a polygon. It returns the plane and loft direction
        /// through out parameters and rewrites slopedCoordination.AxisX. Most paths append one
        /// entry, an object or null, to filigreeObjects. A tiny three-point sliver returns without
        /// appending anything.
        /// </summary>
        private void BuildPlaneFiligree(List<Point> points, out GeometricPlane plane, Line intersectLine, Line endLine, Line currentMiddleLine, ref List<Part> _LocalPart, GeometricPlane currentGeometryPlane, ref CoordinateSystem slopedCoordination, out Vector loftTopVector, Boolean startDir, List<Point> leftBorderPoints, List<Point> rightBorderPoints, Constants.SlabDefinition currentSlabDefinition, List<List<Int32>> rightFillerIndices, List<List<Int32>> leftFillerIndices)
        {
          // Defaults when no geometric plane is given: an empty plane and a loft direction along
          // global Y.
          plane = new GeometricPlane();
          loftTopVector = new Vector(0.0, 1.0, 0.0);
          if (currentGeometryPlane != null)
          {
            plane = currentGeometryPlane;
            loftTopVector = slopedCoordination.AxisY;
          }
          if (points.Count > 2)
          {
            // Duplicates are removed both before and after redundant-point removal.
            PolygonGeometry.RemoveDuplicatePoints(ref points);
            PolygonGeometry.RemoveRedundantPoints(ref points);
            PolygonGeometry.RemoveDuplicatePoints(ref points);
            if (currentGeometryPlane != null)
            {
              plane = currentGeometryPlane;
              // The polygon and each border with at least two points are projected onto the plane.
              // The reassigned border lists are the ones later stored in the FiligreeObject.
              points = this.ProjectPointsToPlane(points, currentGeometryPlane, intersectLine, endLine);
              if (leftBorderPoints.Count > 1)
                leftBorderPoints = this.ProjectPointsToPlane(leftBorderPoints, currentGeometryPlane, intersectLine, endLine);
              if (rightBorderPoints.Count > 1)
                rightBorderPoints = this.ProjectPointsToPlane(rightBorderPoints, currentGeometryPlane, intersectLine, endLine);
            }
            // A three-point polygon whose two edges from the middle point are both at most 15 long
            // is dropped. Example: points 10 and 12 away from points[1] return here, and
            // filigreeObjects gets no entry.
            if (points.Count == 3 && Compare.LE(Distance.PointToPoint(points[0], points[1]), 15.0) && Compare.LE(Distance.PointToPoint(points[2], points[1]), 15.0))
              return;
            if (points.Count > 2)
            {
              // In the sloped system, two points are placed at the X midpoint of the bounds, at
              // minimum and maximum Y and at minimum Z. End then brings them back into model
              // coordinates.
              SetPlane setPlane1 = new SetPlane(model);
              setPlane1.Add((IList) points);
              setPlane1.Begin(slopedCoordination);
              Constants.PolygonProperties polygonProperties1 = PolygonGeometry.GetPolygonBounds(points);
              Double num1 = (polygonProperties1.minX + polygonProperties1.maxX) / 2.0;
              Point point1 = new Point(num1, polygonProperties1.minY, polygonProperties1.minZ);
              Point point2 = new Point(num1, polygonProperties1.maxY, polygonProperties1.minZ);
              setPlane1.Add(new Point[2] { point1, point2 });
              setPlane1.End();
              // Bounds are taken again once End has run, and point3/point4 reuse the mid X and the
              // Y extremes with the Z values of point1/point2.
              Constants.PolygonProperties polygonProperties2 = PolygonGeometry.GetPolygonBounds(points);
              Double num2 = (polygonProperties2.minX + polygonProperties2.maxX) / 2.0;
              Point point3 = new Point(num2, polygonProperties2.minY, point1.Z);
              Point point4 = new Point(num2, polygonProperties2.maxY, point2.Z);
              // If point2 is nearer to point3 than point1 is, the Y ends are swapped, so that the
              // axis start is chosen by distance to point1 and point2.
              if (Compare.LT(Distance.PointToPoint(point2, point3), Distance.PointToPoint(point1, point3)))
              {
                point3.Y = polygonProperties2.maxY;
                point4.Y = polygonProperties2.minY;
              }
              // When a middle line with a non-zero direction exists, the axis end points are moved
              // onto it.
              if (currentMiddleLine != null && (Point) currentMiddleLine.Direction != (Point) new Vector())
              {
                point3 = Projection.PointToLine(point3, currentMiddleLine);
                point4 = Projection.PointToLine(point4, currentMiddleLine);
              }
              loftTopVector = new Vector(point4 - point3);
              loftTopVector.Normalize();
              setPlane1.Add(new Point[2] { point3, point4 });
              // In the system whose Y axis is the loft direction, (y, -x, 0) of the axis vector
              // gives a perpendicular. After End it is in model space, and AxisX becomes the unit
              // vector from it to the origin.
              setPlane1.Begin(slopedCoordination.Origin, slopedCoordination.AxisX, loftTopVector);
              Vector vector = new Vector(point4 - point3);
              Vector oldPoint = new Vector(vector.Y, -vector.X, 0.0);
              setPlane1.Add(new Point[1] { oldPoint });
              setPlane1.End();
              Vector axisX = new Vector(slopedCoordination.Origin - (Point) oldPoint);
              axisX.Normalize();
              slopedCoordination.AxisX = axisX;
              // A profiled beam is built when filigreeType is 0 or the slab definition is not
              // DefaultSlab; otherwise a contour plate is built.
              if (settings.filigreeType == 0 || currentSlabDefinition.slabAdjustmentType != Constants.SlabAdjustmentType.DefaultSlab)
              {
                setPlane1.Begin(slopedCoordination.Origin, slopedCoordination.AxisX, loftTopVector);
                CoordinateSystem coordinateSystem = new CoordinateSystem(slopedCoordination.Origin, slopedCoordination.AxisX, loftTopVector);
                Beam beam;
                List<Point> list;
                if (this.CreateBeamWithOutline(point3, point4, out beam, out list, currentSlabDefinition, Position.PlaneEnum.MIDDLE))
                {
                  // The beam's outline points are stored with the piece. The plate path below
                  // stores an empty list in this position.
                  FiligreeObject filigreeObject = new FiligreeObject(points, coordinateSystem, beam, list, intersectLine, currentMiddleLine, leftBorderPoints, rightBorderPoints, startDir, settings.UnifyAngleTolerance, currentSlabDefinition.slabProfileWidth, rightFillerIndices, leftFillerIndices);
                  this.RegisterShapeGroup(points, ref filigreeObject);
                  filigreeObjects.Add(filigreeObject);
                }
                else
                  filigreeObjects.Add((FiligreeObject) null);
                setPlane1.End();
                // Returns straight after End, so the plate path is never reached for beam-type
                // pieces.
                return;
              }
              ContourPlate baseContourPlate;
              // The third argument is true only for startDir pieces of filigreeType 1 that are not
              // four-point polygons with shape grouping on.
              if (this.CreatePlate(points, out baseContourPlate, startDir && settings.filigreeType == 1 && (settings.groupSameShapes == 0 || !(points.Count == 4))))
              {
                setPlane1.Add(new ModelObject[1] { (ModelObject) baseContourPlate });
                setPlane1.Begin(slopedCoordination.Origin, slopedCoordination.AxisX, loftTopVector);
                CoordinateSystem coordinateSystem = new CoordinateSystem(slopedCoordination.Origin, slopedCoordination.AxisX, loftTopVector);
                FiligreeObject filigreeObject = new FiligreeObject(points, coordinateSystem, baseContourPlate, new List<Point>(), intersectLine, currentMiddleLine, leftBorderPoints, rightBorderPoints, startDir, settings.UnifyAngleTolerance, currentSlabDefinition.slabProfileWidth, rightFillerIndices, leftFillerIndices);
                this.RegisterShapeGroup(points, ref filigreeObject);
                filigreeObjects.Add(filigreeObject);
              }
              else
              {
                // On failed plate creation a null keeps a slot in filigreeObjects.
                filigreeObjects.Add((FiligreeObject) null);
                return;
              }
              setPlane1.End();
            }
            else
              filigreeObjects.Add((FiligreeObject) null);
          }
          else
            filigreeObjects.Add((FiligreeObject) null);
        }

        /// <summary>
        /// Adds one edge beam for a middle piece at position 1, on the side given by isLeft and
        /// along mainBorder. The beam is cut like a border beam and appended to parts.
        /// </summary>
        private void CreateMiddleBeam(FiligreeObject filigreeObject, ref System.Collections.Generic.List<Part> parts, Boolean isLeft, System.Collections.Generic.List<Point> mainBorder)
        {
          if ((isLeft && settings.createLeftBeam == 1 && settings.leftBeamPosition == 1 || !isLeft && settings.createRightBeam == 1 && settings.rightBeamPosition == 1) && mainBorder.Count > 1)
          {
            Beam beam;
            // Sign for beamOffset, worked out from the lifted origin's Z as in CreateBorderBeams
            // but in the sloped coordinate system.
            Int32 num1 = 1;
            Point point1 = new Point(filigreeObject.slopedCoordination.Origin);
            Point point2 = point1 + (Point) new Vector(0.0, 0.0, settings.beamOffset);
            // The cut line always comes from middleLine here, with its second point 100 units
            // along the direction.
            Point point3 = new Point(filigreeObject.middleLine.Origin);
            Point point4 = new Point(filigreeObject.middleLine.Origin + (Point) (100.0 * filigreeObject.middleLine.Direction));
            SetPlane setPlane = new SetPlane(model);
            setPlane.Add((IList) filigreeObject.intersectionPoints);
            setPlane.Add((IList) filigreeObject.beamPoints);
            setPlane.Add((IList) mainBorder);
            setPlane.Add(new Point[2]
            {
              point3,
              point4
            });
            setPlane.Add(new Point[1] { point2 });
            setPlane.Add((IList) parts);
            setPlane.Begin(filigreeObject.slopedCoordination);
            Constants.PolygonProperties polygonProperties = PolygonGeometry.GetPolygonBounds(filigreeObject.intersectionPoints);
            if (Compare.LT(point2.Z, 0.0))
              num1 = -1;
            Point point5 = new Point(mainBorder[0]);
            Point point6 = new Point(mainBorder[1]);
            Double minZ = polygonProperties.minZ;
            // Height source: for beam-type pieces, the last part's EndPoint Z on the left or
            // StartPoint Z on the right. For plates with existing parts and at least two
            // beamPoints, beamPoints[1] on the left or beamPoints[0] on the right. Otherwise the
            // polygon's lowest Z.
            if (settings.filigreeType == 0 || filigreeObject.beam is Beam)
            {
              if (parts.Count > 0)
              {
                minZ = (parts[parts.Count - 1] as Beam).EndPoint.Z;
                if (!isLeft)
                  minZ = (parts[parts.Count - 1] as Beam).StartPoint.Z;
                point5.Z = minZ;
                point6.Z = minZ;
              }
              else
              {
                point5.Z = polygonProperties.minZ;
                point6.Z = polygonProperties.minZ;
              }
            }
            else if (parts.Count > 0 && filigreeObject.beamPoints.Count >= 2)
            {
              minZ = filigreeObject.beamPoints[1].Z;
              if (!isLeft)
                minZ = filigreeObject.beamPoints[0].Z;
              point5.Z = minZ;
              point6.Z = minZ;
            }
            else
            {
              point5.Z = polygonProperties.minZ;
              point6.Z = polygonProperties.minZ;
            }
            if (settings.beamOffsetType == 0)
            {
              point5.Z += settings.beamOffset * (Double) num1;
              point6.Z += settings.beamOffset * (Double) num1;
            }
            Tekla.Structures.Model.Position.PlaneEnum planeEnum = Position.PlaneEnum.LEFT;
            // RIGHT is chosen when startDir differs from isLeft, LEFT when they match.
            if (!filigreeObject.startDir && isLeft || filigreeObject.startDir && !isLeft)
              planeEnum = Position.PlaneEnum.RIGHT;
            // Short-circuiting means only the creator for the requested side is called.
            if (isLeft && this.CreateLeftBorderBeam(point5, point6, out beam, planeEnum) || !isLeft && this.CreateRightBorderBeam(point5, point6, out beam, planeEnum))
            {
              // After the cuts, End returns the beam from the local system before its depth and
              // plane are set. Begin then runs again so the final End below is balanced.
              FiligreeGeometry.InsertCutBooleans(ref beam, filigreeObject.intersectionPoints, point3, point4);
              setPlane.Add(new ModelObject[1] { (ModelObject) beam });
              setPlane.End();
              if (settings.beamOffsetType == 0)
                beam.Position.Depth = Position.DepthEnum.FRONT;
              else
                beam.Position.Depth = Position.DepthEnum.BEHIND;
              beam.Position.Plane = planeEnum;
              beam.Modify();
              parts.Add((Part) beam);
              setPlane.Begin(filigreeObject.slopedCoordination);
            }
            setPlane.End();
          }
        }

        /// <summary>
        /// Builds one middle filigree piece for the left or right side. Every path appends exactly
        /// one entry, an object or null, to leftMiddleFiligrees or rightMiddleFiligrees. The
        /// piece's position in that list therefore matches the call order.
        /// </summary>
        private void BuildSlabLayout(List<Point> points, GeometricPlane plane, Line intersectLine, Line endLine, Line currentMiddleLine, ref List<Part> _LocalPart, CoordinateSystem slopedCoordination, Vector loftTopVector, Boolean isLeftSide, Boolean startDir, List<Point> mainBorder, Constants.SlabDefinition currentSlabDefinition, List<List<Int32>> rightFillerIndices, List<List<Int32>> leftFillerIndices)
        {
          // Fewer than three points cannot form a slab, so a null keeps the list position.
          if (points.Count <= 2)
          {
            if (isLeftSide)
              leftMiddleFiligrees.Add((FiligreeObject) null);
            else
              rightMiddleFiligrees.Add((FiligreeObject) null);
            return;
          }
          PolygonGeometry.RemoveDuplicatePoints(ref points);
          PolygonGeometry.RemoveRedundantPoints(ref points);
          PolygonGeometry.RemoveDuplicatePoints(ref points);
          points = this.ProjectPointsToPlane(points, plane, intersectLine, endLine);
          // Copies of the coordinate system, plane and lines are made so the offset adjustment
          // below changes only these copies and not the caller's objects.
          CoordinateSystem filigreeCoordiante = new CoordinateSystem(new Point(slopedCoordination.Origin), new Vector(slopedCoordination.AxisX), new Vector(slopedCoordination.AxisY));
          GeometricPlane geometricPlane = new GeometricPlane(new Point(plane.Origin), new Vector(plane.Normal));
          Line line1 = null;
          Line line2 = null;
          Line line3 = null;
          if (intersectLine != null)
            line1 = new Line(new Point(intersectLine.Origin), new Vector(intersectLine.Direction));
          if (endLine != null)
            line2 = new Line(new Point(endLine.Origin), new Vector(endLine.Direction));
          if (currentMiddleLine != null)
            line3 = new Line(new Point(currentMiddleLine.Origin), new Vector(currentMiddleLine.Direction));
          // The first main filler part on each side, or null when that list is empty, is the
          // reference for the offset adjustment.
          Part _Part = LeftMainFillerObjectList.Count <= 0 ? (Part) null : LeftMainFillerObjectList[0].Part;
          Part _Part1 = RightMainFillerObjectList.Count <= 0 ? (Part) null : RightMainFillerObjectList[0].Part;
          Double offsetHeight;
          // When AdjustPlaneOffset reports a change, the line origins are shifted by offsetHeight
          // along the filigree system's Z. The polygon is then projected onto the adjusted plane.
          if (FiligreeGeometry.AdjustPlaneOffset(ref points, isLeftSide ? _Part : _Part1, model, startDir, ref geometricPlane, ref filigreeCoordiante, isLeftSide, out offsetHeight))
          {
            SetPlane setPlane = new SetPlane(model);
            if (line1 != null)
              setPlane.Add(new Point[1] { line1.Origin });
            if (line2 != null)
              setPlane.Add(new Point[1] { line2.Origin });
            if (line3 != null)
              setPlane.Add(new Point[1] { line3.Origin });
            setPlane.Begin(filigreeCoordiante);
            if (line1 != null)
              line1.Origin.Z += offsetHeight;
            if (line2 != null)
              line2.Origin.Z += offsetHeight;
            if (line3 != null)
              line3.Origin.Z += offsetHeight;
            setPlane.End();
            points = this.ProjectPointsToPlane(points, geometricPlane, line1, line2);
          }
          // The border is projected onto the possibly adjusted plane so the middle beam later
          // follows the same surface.
          if (mainBorder.Count > 1)
            mainBorder = this.ProjectPointsToPlane(mainBorder, geometricPlane, line1, line2);
          // Projection can collapse the polygon, so the point count is checked again.
          if (points.Count <= 2)
          {
            if (isLeftSide)
              leftMiddleFiligrees.Add((FiligreeObject) null);
            else
              rightMiddleFiligrees.Add((FiligreeObject) null);
            return;
          }
          // As in BuildPlaneFiligree, a mid-X axis at the Y extremes is built in the local system,
          // here with the loft direction as Y axis.
          SetPlane setPlane1 = new SetPlane(model);
          setPlane1.Add((IList) points);
          setPlane1.Begin(filigreeCoordiante.Origin, filigreeCoordiante.AxisX, loftTopVector);
          Constants.PolygonProperties polygonProperties1 = PolygonGeometry.GetPolygonBounds(points);
          Double num1 = (polygonProperties1.minX + polygonProperties1.maxX) / 2.0;
          Point point1 = new Point(num1, polygonProperties1.minY, polygonProperties1.minZ);
          Point point2 = new Point(num1, polygonProperties1.maxY, polygonProperties1.minZ);
          setPlane1.Add(new Point[2] { point1, point2 });
          setPlane1.End();
          Constants.PolygonProperties polygonProperties2 = PolygonGeometry.GetPolygonBounds(points);
          Double num2 = (polygonProperties2.minX + polygonProperties2.maxX) / 2.0;
          Point point3 = new Point(num2, polygonProperties2.minY, point1.Z);
          Point point4 = new Point(num2, polygonProperties2.maxY, point2.Z);
          // Unlike BuildPlaneFiligree, the swap compares how far point1 and point2 lie in Y from
          // the maximum Y. If point1 is closer, the axis runs from maximum to minimum Y.
          if (Compare.LT(Math.Abs(polygonProperties2.maxY - point1.Y), Math.Abs(polygonProperties2.maxY - point2.Y)))
          {
            point3.Y = polygonProperties2.maxY;
            point4.Y = polygonProperties2.minY;
          }
          if (line3 != null && (Point) line3.Direction != (Point) new Vector())
          {
            point3 = Projection.PointToLine(point3, line3);
            point4 = Projection.PointToLine(point4, line3);
          }
          setPlane1.Add(new Point[2] { point3, point4 });
          // Keeps the longest middle-slab axis seen so far on each side. Example: an axis of 4200
          // against a stored 3900 updates the stored value.
          Double num3 = Distance.PointToPoint(point3, point4);
          if (isLeftSide && Compare.GT(num3, leftMiddleSlabLength))
            leftMiddleSlabLength = num3;
          else if (!isLeftSide && Compare.GT(num3, rightMiddleSlabLength))
            rightMiddleSlabLength = num3;
          if (settings.filigreeType == 0 || currentSlabDefinition.slabAdjustmentType != Constants.SlabAdjustmentType.DefaultSlab)
          {
            setPlane1.Begin(filigreeCoordiante.Origin, filigreeCoordiante.AxisX, loftTopVector);
            CoordinateSystem coordinateSystem = new CoordinateSystem(filigreeCoordiante.Origin, filigreeCoordiante.AxisX, loftTopVector);
            Beam beam;
            List<Point> list;
            if (this.CreateBeamWithOutline(point3, point4, out beam, out list, currentSlabDefinition, Position.PlaneEnum.MIDDLE))
            {
              if (isLeftSide)
              {
                // The left piece stores mainBorder as its left border with an empty right border;
                // the right piece below does the reverse.
                FiligreeObject filigreeObject = new FiligreeObject(points, coordinateSystem, beam, list, line1, line3, mainBorder, new List<Point>(), startDir, settings.UnifyAngleTolerance, currentSlabDefinition.slabProfileWidth, rightFillerIndices, leftFillerIndices);
                this.AssignShapeGroup(points, startDir, isLeftSide, ref filigreeObject);
                leftMiddleFiligrees.Add(filigreeObject);
              }
              else
              {
                FiligreeObject filigreeObject = new FiligreeObject(points, coordinateSystem, beam, list, line1, line3, new List<Point>(), mainBorder, startDir, settings.UnifyAngleTolerance, currentSlabDefinition.slabProfileWidth, rightFillerIndices, leftFillerIndices);
                this.AssignShapeGroup(points, startDir, isLeftSide, ref filigreeObject);
                rightMiddleFiligrees.Add(filigreeObject);
              }
            }
            else if (isLeftSide)
              leftMiddleFiligrees.Add((FiligreeObject) null);
            else
              rightMiddleFiligrees.Add((FiligreeObject) null);
            setPlane1.End();
            return;
          }
          // Plates are styled only for filigreeType 1, for pieces that are not four-point polygons
          // under shape grouping, and when startDir equals isLeftSide.
          Boolean hasStyle = settings.filigreeType == 1 && (settings.groupSameShapes == 0 || points.Count != 4) && startDir == isLeftSide;
          ContourPlate baseContourPlate;
          if (this.CreatePlate(points, out baseContourPlate, hasStyle))
          {
            setPlane1.Add(new ModelObject[1] { (ModelObject) baseContourPlate });
            setPlane1.Begin(filigreeCoordiante.Origin, filigreeCoordiante.AxisX, loftTopVector);
            CoordinateSystem coordinateSystem = new CoordinateSystem(filigreeCoordiante.Origin, filigreeCoordiante.AxisX, loftTopVector);
            if (isLeftSide)
            {
              // For plates the axis end points go where the beam path passes its outline.
              // CreateMiddleBeam's plate branch reads heights from beamPoints.
              FiligreeObject filigreeObject = new FiligreeObject(points, coordinateSystem, baseContourPlate, new List<Point>()
              {
                point3,
                point4
              }, line1, line3, mainBorder, new List<Point>(), startDir, settings.UnifyAngleTolerance, currentSlabDefinition.slabProfileWidth, rightFillerIndices, leftFillerIndices);
              this.AssignShapeGroup(points, startDir, isLeftSide, ref filigreeObject);
              leftMiddleFiligrees.Add(filigreeObject);
            }
            else
            {
              FiligreeObject filigreeObject = new FiligreeObject(points, coordinateSystem, baseContourPlate, new List<Point>()
              {
                point3,
                point4
              }, line1, line3, new List<Point>(), mainBorder, startDir, settings.UnifyAngleTolerance, currentSlabDefinition.slabProfileWidth, rightFillerIndices, leftFillerIndices);
              this.AssignShapeGroup(points, startDir, isLeftSide, ref filigreeObject);
              rightMiddleFiligrees.Add(filigreeObject);
            }
            setPlane1.End();
          }
          else if (isLeftSide)
            leftMiddleFiligrees.Add((FiligreeObject) null);
          else
            rightMiddleFiligrees.Add((FiligreeObject) null);
        }

        /// <summary>
        /// Gives four-point polygons a shape-group index in mainShapes when grouping is on. Other
        /// polygons keep whatever group the FiligreeObject had.
        /// </summary>
        private void RegisterShapeGroup(List<Point> points, ref FiligreeObject filigreeObject)
        {
          if (settings.groupSameShapes != 1)
            return;
          if (points.Count != 4)
            return;
          Constants.ShapeStruct shape;
          // A negative index means no similar shape was found. Example: with two stored shapes, a
          // new one is appended and gets index 2; a match at index 1 replaces the stored shape
          // with the returned one and reuses 1.
          Int32 shapeIndex = filigreeObject.FindSimilarShapeInList(mainShapes, dimensions, pointTolerance, out shape, null);
          if (shapeIndex < 0)
          {
            mainShapes.Add(shape);
            filigreeObject.SetShapeGroup(mainShapes.Count - 1, FiligreeObject.ListType.Main);
          }
          else
          {
            mainShapes[shapeIndex] = shape;
            filigreeObject.SetShapeGroup(shapeIndex, FiligreeObject.ListType.Main);
          }
        }
    }
}
