/*
 * Lays out a run of filigree slab boards, one per loop pass, along global X from a start point.
 * Each pass finds where the current user plane crosses the left and right main contours, and the
 * optional middle contours. It probes one board width ahead to work out the slab plane and its
 * orientation. It then chooses a slab definition, places the board's end, and clips the far edge
 * as well. The outlines and cut lines are handed to BuildPlaneFiligree and BuildSlabLayout, and
 * the parts gathered for each board are added to partGroups. Point, planeFromUserPoint_1, the
 * contour indices and the cut flags carry from one board to the next.
 */
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TSM = Tekla.Structures.Model;
using TSMUI = Tekla.Structures.Model.UI;
using cs_net_lib;

namespace ObnoLia
{
    public partial class ObnoLiaPlugin : PluginBase
    {
        #region Slab
        /// <summary>
        /// Walks from point toward negative X when startDir is true and toward positive X
        /// otherwise. planeFromUserPoint_1 is passed by ref, so its origin moves with each board
        /// and the caller sees where the run stopped. endPoint and PointStop bound the run.
        /// limitCount and limitCountBG cap the board count in the two directions, and
        /// useAdditionalSlab allows a rest slab past the limit.
        /// </summary>
        void BuildSlabOutline(Point point,
            bool startDir,
            ref GeometricPlane planeFromUserPoint_1,
            Point endPoint,
            int limitCount,
            int limitCountBG,
            bool useAdditionalSlab,
            bool isDiagonal = false, Point PointStop = null)
        {
            // Set when the board being built is the final rest slab; once the board is built the
            // method returns.
            bool bLastSlab = false;
            // use0 asks the clipping calls for special handling of the first board only. It is
            // true outside the default procedure when laying backward, when there is no end point,
            // or for a diagonal run. It is cleared after the first board's near edge is clipped.
            bool use0 = !useDefaultProcedure && (startDir || endPoint == null || isDiagonal);

            // Definition of the current board (type, profile, width); chosen anew each pass.
            Constants.SlabDefinition slabAdjustmentType;

            // Main fillers only affect the crossing search when laying backward outside the
            // default procedure.
            var useMainFiller = (startDir && !useDefaultProcedure);
            // Starting indices into the four contour lists where point crosses them; later
            // clipping calls advance them through ref.
            int nLM = FiligreeGeometry.FindCrossingIndex(point, LeftMainObjList, useMainFiller);
            int nRM = FiligreeGeometry.FindCrossingIndex(point, RightMainObjList, useMainFiller);
            int nLS = FiligreeGeometry.FindCrossingIndex(point, LeftSecObjList, useMainFiller);
            int nRS = FiligreeGeometry.FindCrossingIndex(point, RightSecObjList, useMainFiller);

            // The middle contour indices stay at -1 unless the matching middle input is enabled.
            int nLinS = -1;
            int nRinS = -1;
            if (settings.useMiddleLeftSlabInput == 1)
            {
                nLinS = FiligreeGeometry.FindCrossingIndex(point, LeftSecInObjList, useMainFiller);
            }
            if (settings.useMiddleRightSlabInput == 1)
            {
                nRinS = FiligreeGeometry.FindCrossingIndex(point, RightSecInObjList, useMainFiller);
            }

            // The near edge fills contourPointList and the far edge is appended, so each list ends
            // up holding one closed board outline; the temp lists collect the extra points each
            // clipping call returns.
            var contourPointList = new List<Point>();
            var leftPointListSec = new List<Point>();
            var rightPointListSec = new List<Point>();
            var tempLeft = new List<Point>();
            var tempRight = new List<Point>();
            var tempLeftSec = new List<Point>();
            var tempRightSec = new List<Point>();
            var tempPointList = new List<Point>();

            // Index 0 holds the filler indices found at the board's near edge; index 1 holds the
            // indices at the probe position, later replaced by those at the far edge.
            var numberOfMainFillerInLeft = new List<List<int>>();
            var numberOfMainFillerInRight = new List<List<int>>();

            #region For While
            GeometricPlane planeFromFirstPoint;
            int iLoopForBoard = 0;
            // The loop starts only if a main index is still inside its list in the walking
            // direction: at or above zero when going backward, below Count when going forward.
            bool Loop = (((startDir && ((nLM >= 0 || nRM >= 0))) ||
                              (!startDir && ((nLM < LeftMainObjList.Count || nRM < RightMainObjList.Count)))) &&
                              (iLoopForBoard < 200));
            // Sign of the one-width probe step along X: -1 when laying backward, +1 forward.
            int KPlusMinus = 1;
            if (startDir)
                KPlusMinus = -1;

            while (Loop == true)
            {
                iLoopForBoard++;
                // Every per-board buffer is emptied so nothing from the previous board leaks into
                // this outline.
                contourPointList.Clear();
                leftPointListSec.Clear();
                rightPointListSec.Clear();
                tempLeft.Clear();
                tempRight.Clear();
                tempLeftSec.Clear();
                tempRightSec.Clear();
                tempPointList.Clear();

                numberOfMainFillerInLeft.Clear();
                numberOfMainFillerInRight.Clear();
                // Fillers are matched by the X of the current plane origin, which is the near edge
                // of this board.
                numberOfMainFillerInLeft.Add(FiligreeGeometry.FindFillerIndices(LeftMainFillerObjectList, planeFromUserPoint_1.Origin.X));
                numberOfMainFillerInRight.Add(FiligreeGeometry.FindFillerIndices(RightMainFillerObjectList, planeFromUserPoint_1.Origin.X));

                // Stays false when there are no main fillers at all; otherwise BuildCutPoints may
                // change it through ref, and it decides at the end whether the loop goes on.
                bool BolHasSomethingInMain = true;
                var cutOnLeftMain = Constants.CutWithPlane.NoCut;
                var cutOnLeftSec = Constants.CutWithPlane.NoCut;
                var cutOnRightSec = Constants.CutWithPlane.NoCut;

                if (LeftMainFillerObjectList.Count == 0 && RightMainFillerObjectList.Count == 0)
                    BolHasSomethingInMain = false;

                #region Slab
                // Left
                if (LeftMainFillerObjectList.Count == 0)
                    contourPointList.AddRange(ClipContourByPlane(LeftMainObjList, planeFromUserPoint_1, startDir, RightMainObjList, ref nLM, ref tempLeft, use0, ref cutOnLeftMain, false));
                else
                    contourPointList.AddRange(BuildCutPoints(
                    FiligreeGeometry.GetFillerParts(LeftMainFillerObjectList, numberOfMainFillerInLeft[0]), 
                    LeftMainObjList, 
                    RightMainObjList, 
                    FiligreeGeometry.SelectPolygons(LeftMainFillerContourList, numberOfMainFillerInLeft[0]), 
                    planeFromUserPoint_1, 
                    startDir, 
                    settings.MainLeftDist, 
                    ref tempLeft, false, ref BolHasSomethingInMain, ref nLM, use0, ref cutOnLeftMain, false));

                // Right
                if (RightMainFillerObjectList.Count == 0)
                    contourPointList.AddRange(ClipContourByPlane(RightMainObjList, planeFromUserPoint_1, startDir, LeftMainObjList, ref nRM, ref tempRight, use0, ref cutOnLeftMain, true));
                else
                    contourPointList.AddRange(BuildCutPoints(
                    FiligreeGeometry.GetFillerParts(RightMainFillerObjectList, numberOfMainFillerInRight[0]), 
                    RightMainObjList, 
                    LeftMainObjList,
                    FiligreeGeometry.SelectPolygons(RightMainFillerContourList, numberOfMainFillerInRight[0]), 
                    planeFromUserPoint_1, 
                    startDir, 
                    settings.MainRightDist, 
                    ref tempRight, true, ref BolHasSomethingInMain, ref nRM, use0, ref cutOnLeftMain, true));
                #endregion

                #region Has Middle Slab
                // Middle left strip: the outer contour is clipped first, then the inner one, so
                // the near edge runs outer to inner.
                if (settings.useMiddleLeftSlabInput == 1)
                {
                    if (LeftMainFillerObjectList.Count == 0)
                    {
                        leftPointListSec.AddRange(ClipContourByPlane(LeftSecObjList, planeFromUserPoint_1, startDir, LeftSecInObjList, ref nLS, ref tempLeftSec, use0, ref cutOnLeftSec, false));
                        leftPointListSec.AddRange(ClipContourByPlane(LeftSecInObjList, planeFromUserPoint_1, startDir, LeftSecObjList, ref nLinS, ref tempPointList, use0, ref cutOnLeftSec, true));
                    }
                    else
                    {
                        // The filler cut is computed before the outer clip but appended after it,
                        // keeping the same outer-then-inner order as the branch without fillers.
                        var fillerCutPoints = BuildCutPoints(
                            FiligreeGeometry.GetFillerParts(LeftMainFillerObjectList, numberOfMainFillerInLeft[0]),
                            LeftSecInObjList,
                            LeftSecObjList,
                            FiligreeGeometry.SelectPolygons(LeftMainFillerContourList, numberOfMainFillerInLeft[0]),
                            planeFromUserPoint_1, 
                            startDir, 
                            settings.LeftRightDist, ref tempPointList, true, ref BolHasSomethingInMain, ref nLinS, use0, ref cutOnLeftSec, true);

                        leftPointListSec.AddRange(ClipContourByPlane(LeftSecObjList, planeFromUserPoint_1, startDir, LeftSecInObjList, ref nLS, ref tempLeftSec, use0, ref cutOnLeftSec, false));
                        leftPointListSec.AddRange(fillerCutPoints);
                    }
                }

                // Same near-edge clipping for the middle right strip, using its own cut flag
                // cutOnRightSec.
                if (settings.useMiddleRightSlabInput == 1)
                {
                    if (RightMainFillerObjectList.Count == 0)
                    {
                        rightPointListSec.AddRange(ClipContourByPlane(RightSecObjList, planeFromUserPoint_1, startDir, RightSecInObjList, ref nRS, ref tempRightSec, use0, ref cutOnRightSec, false));
                        rightPointListSec.AddRange(ClipContourByPlane(RightSecInObjList, planeFromUserPoint_1, startDir, RightSecObjList, ref nRinS, ref tempPointList, use0, ref cutOnRightSec, true));
                    }
                    else
                    {
                        var fillerCutPoints = BuildCutPoints(
                            FiligreeGeometry.GetFillerParts(RightMainFillerObjectList, numberOfMainFillerInRight[0]),
                            RightSecInObjList,
                            RightSecObjList,
                            FiligreeGeometry.SelectPolygons(RightMainFillerContourList,
                            numberOfMainFillerInRight[0]), planeFromUserPoint_1, 
                            startDir, 
                            settings.RightLeftDist,
                            ref tempPointList,
                            false,
                            ref BolHasSomethingInMain, ref nRinS, use0, ref cutOnRightSec, true);

                        rightPointListSec.AddRange(ClipContourByPlane(RightSecObjList, planeFromUserPoint_1, startDir, RightSecInObjList, ref nRS, ref tempRightSec, use0, ref cutOnRightSec, false));
                        rightPointListSec.AddRange(fillerCutPoints);
                    }
                }
                #endregion

                // The original use0 is kept for the later choice of cut line; from here on every
                // clipping call on this board and later boards runs with use0 false.
                bool saveUse0 = use0;
                use0 = false;
                // With an end point while laying forward, only rest-slab definitions returned by
                // SelectSlabDefinition are kept. Any other type falls back to
                // defaultSlabDefinition, and the default procedure always uses it.
                if (endPoint != null && !startDir)
                {
                    if (useDefaultProcedure)
                    {
                        slabAdjustmentType = defaultSlabDefinition;
                    }
                    else
                    {
                        slabAdjustmentType = SelectSlabDefinition(iLoopForBoard, (!startDir));
                        if (!(slabAdjustmentType.slabAdjustmentType == Constants.SlabAdjustmentType.RestSlabCutBothSides ||
                            slabAdjustmentType.slabAdjustmentType == Constants.SlabAdjustmentType.RestSlabCutLeftSide ||
                            slabAdjustmentType.slabAdjustmentType == Constants.SlabAdjustmentType.RestSlabCutRightSide))
                        {
                            slabAdjustmentType = defaultSlabDefinition;
                        }
                    }

                }
                else
                {
                    // In any other case, a rest-slab definition ends the run. Without
                    // useAdditionalSlab the method returns before building the board; with it,
                    // this board is flagged as the last.
                    slabAdjustmentType = SelectSlabDefinition(iLoopForBoard, (!startDir));
                    if ((slabAdjustmentType.slabAdjustmentType == Constants.SlabAdjustmentType.RestSlabCutBothSides ||
                        slabAdjustmentType.slabAdjustmentType == Constants.SlabAdjustmentType.RestSlabCutLeftSide ||
                        slabAdjustmentType.slabAdjustmentType == Constants.SlabAdjustmentType.RestSlabCutRightSide))
                    {
                        if (!useAdditionalSlab)
                            return;
                        bLastSlab = true;
                    }
                }

                // The probe works on a copy, so the real outline still holds only the near edge.
                List<Point> contourPointList_Save = new List<Point>(contourPointList);
                // Shifts the plane one board width along X (toward negative X when backward) to
                // sample the far side. The slab plane is derived from both edges, and the shift is
                // undone after the probe.
                Vector vecTrans = new Vector(KPlusMinus * slabAdjustmentType.slabProfileWidth, 0, 0);
                point += vecTrans; planeFromUserPoint_1.Origin = point;
                // Copies of the indices and a separate cut flag let the probe clip without
                // advancing nLM, nRM or changing cutOnLeftMain.
                int nSaveLM = nLM; int nSaveRM = nRM;
                Constants.CutWithPlane cutOnLeftMain_Save = Constants.CutWithPlane.NoCut;
                numberOfMainFillerInLeft.Add(FiligreeGeometry.FindFillerIndices(LeftMainFillerObjectList, planeFromUserPoint_1.Origin.X));
                numberOfMainFillerInRight.Add(FiligreeGeometry.FindFillerIndices(RightMainFillerObjectList, planeFromUserPoint_1.Origin.X));
                // The main contours are probed when either main index is still in range, or when
                // no middle strips exist; otherwise the probe falls back to a middle strip.
                if (((nSaveLM >= 0) && (nSaveLM < LeftMainObjList.Count)) ||
                    ((nSaveRM >= 0) && (nSaveRM < RightMainObjList.Count)) ||
                    ((settings.useMiddleLeftSlabInput == 0) && (settings.useMiddleRightSlabInput == 0)))
                {
                    #region Get 2 main slabs
                    // Right
                    if (RightMainFillerObjectList.Count == 0)
                        contourPointList_Save.AddRange(ClipContourByPlane(RightMainObjList, planeFromUserPoint_1, startDir, LeftMainObjList, ref nSaveRM, ref tempPointList, 
                            use0, ref cutOnLeftMain_Save, false));
                    else
                        contourPointList_Save.AddRange(BuildCutPoints(
                            FiligreeGeometry.GetFillerParts(RightMainFillerObjectList, numberOfMainFillerInRight[1]),
                            RightMainObjList, 
                            LeftMainObjList, 
                            FiligreeGeometry.SelectPolygons(RightMainFillerContourList, numberOfMainFillerInRight[1]),
                            planeFromUserPoint_1, 
                            startDir, 
                            settings.MainRightDist, 
                            ref tempPointList, true, ref BolHasSomethingInMain,
                            ref nSaveRM, use0, ref cutOnLeftMain_Save, false));

                    // Left
                    if (LeftMainFillerObjectList.Count == 0)
                        contourPointList_Save.AddRange(ClipContourByPlane(LeftMainObjList, planeFromUserPoint_1, startDir, RightMainObjList, ref nSaveLM, ref tempPointList,
                            use0, ref cutOnLeftMain_Save, true));
                    else
                        contourPointList_Save.AddRange(BuildCutPoints(
                            FiligreeGeometry.GetFillerParts(LeftMainFillerObjectList, numberOfMainFillerInLeft[1]),
                            LeftMainObjList, 
                            RightMainObjList, 
                            FiligreeGeometry.SelectPolygons(LeftMainFillerContourList, numberOfMainFillerInLeft[1]),
                            planeFromUserPoint_1, 
                            startDir,
                            settings.MainLeftDist,
                            ref tempPointList, false, ref BolHasSomethingInMain, ref nSaveLM, use0, ref cutOnLeftMain_Save, true));
                    #endregion
                }
                else
                {
                    #region Get slabs calculate from middle slabs
                    // The left middle strip is preferred when either of its indices is in range.
                    // Its near-edge points seed the probe outline, and its inner and outer
                    // contours stand in for the main ones.
                    if (settings.useMiddleLeftSlabInput == 1 && ((nLS >= 0 && nLS < LeftSecObjList.Count) || (nLinS >= 0 && nLinS < LeftSecInObjList.Count)))
                    {
                        nSaveLM = nLS;
                        nSaveRM = nLinS;
                        contourPointList_Save = new List<Point>(leftPointListSec);
                        if (LeftMainFillerObjectList.Count == 0)
                        {
                            contourPointList_Save.AddRange(ClipContourByPlane(LeftSecInObjList, planeFromUserPoint_1, startDir, LeftSecObjList,
                                ref nSaveRM, ref tempPointList, use0, ref cutOnLeftMain_Save, false));
                            contourPointList_Save.AddRange(ClipContourByPlane(LeftSecObjList, planeFromUserPoint_1, startDir, LeftSecInObjList,
                                ref nSaveLM, ref tempPointList, use0, ref cutOnLeftMain_Save, true));
                        }
                        else
                        {
                            var fillerCutPoints = BuildCutPoints(FiligreeGeometry.GetFillerParts(LeftMainFillerObjectList, numberOfMainFillerInLeft[1]),
                                LeftSecInObjList, LeftSecObjList, FiligreeGeometry.SelectPolygons(LeftMainFillerContourList, numberOfMainFillerInLeft[1]),
                                planeFromUserPoint_1, startDir, settings.LeftRightDist, ref tempPointList, true, ref BolHasSomethingInMain, ref nSaveRM, 
                                use0, ref cutOnLeftMain_Save, false);
                            contourPointList_Save.AddRange(fillerCutPoints);
                            contourPointList_Save.AddRange(
                            ClipContourByPlane(LeftSecObjList, planeFromUserPoint_1, startDir, LeftSecInObjList, ref nSaveLM, ref tempPointList, use0, ref cutOnLeftMain_Save, true));
                        }
                    }
                    else if (settings.useMiddleRightSlabInput == 1)
                    {
                        nSaveLM = nRS;
                        nSaveRM = nRinS;
                        contourPointList_Save = new List<Point>(rightPointListSec);
                        if (RightMainFillerObjectList.Count == 0)
                        {
                            contourPointList_Save.AddRange(ClipContourByPlane(RightSecInObjList, planeFromUserPoint_1, startDir, RightSecObjList,
                                ref nSaveRM, ref tempPointList, use0, ref cutOnLeftMain_Save, false));
                            contourPointList_Save.AddRange(ClipContourByPlane(RightSecObjList, planeFromUserPoint_1, startDir, RightSecInObjList,
                                ref nSaveLM, ref tempPointList, use0, ref cutOnLeftMain_Save, true));
                        }
                        else
                        {
                            var fillerCutPoints = BuildCutPoints(FiligreeGeometry.GetFillerParts(RightMainFillerObjectList, numberOfMainFillerInRight[1]),
                                RightSecInObjList, RightSecObjList, FiligreeGeometry.SelectPolygons(RightMainFillerContourList, numberOfMainFillerInRight[1]),
                                planeFromUserPoint_1, startDir, settings.RightLeftDist, ref tempPointList, false, ref BolHasSomethingInMain, ref nSaveRM, 
                                use0, ref cutOnLeftMain_Save, false);
                            contourPointList_Save.AddRange(fillerCutPoints);
                            contourPointList_Save.AddRange(
                                ClipContourByPlane(RightSecObjList, planeFromUserPoint_1, startDir, RightSecInObjList, ref nSaveLM, ref tempPointList, use0, ref cutOnLeftMain_Save, true));
                        }
                    }
                    #endregion
                }

                // Undoes the probe shift; planeFromFirstPoint passes through the near-edge point
                // and is spanned by global X and Z.
                point -= vecTrans;
                planeFromUserPoint_1.Origin = point;
                planeFromFirstPoint = new GeometricPlane(new Point(point), new Vector(1, 0, 0), new Vector(0, 0, 1));

                #region findSlab
                // The first filler found on each side at the near edge is passed to the plane
                // calculation; null when that side has no fillers.
                Tekla.Structures.Model.Part p4 = LeftMainFillerObjectList.Count > 0 ? LeftMainFillerObjectList[numberOfMainFillerInLeft[0][0]].Part : null;
                Tekla.Structures.Model.Part p5 = RightMainFillerObjectList.Count > 0 ? RightMainFillerObjectList[numberOfMainFillerInRight[0][0]].Part : null;
                // Fits the slab plane to the probed outline and returns its coordinate system and
                // an X direction.
                var plane_1 = FiligreeGeometry.ComputeSlabPlane(planeFromFirstPoint, planeFromUserPoint_1, contourPointList_Save, out CoordinateSystem cs, out Vector VecCsX, p5, p4, model, startDir);
                VecCsX.Normalize();

                // Flips the X direction so its global X component points the way the run goes:
                // negative when laying backward, positive when forward.
                if ((cs_net_lib.Compare.GT(VecCsX.X, 0) && startDir) || (cs_net_lib.Compare.LT(VecCsX.X, 0) && !startDir))
                {
                    VecCsX *= -1;
                }

                // The coordinate system axis gets the same flip so both agree with the laying
                // direction.
                if ((cs_net_lib.Compare.GT(cs.AxisX.X, 0) && startDir) || (cs_net_lib.Compare.LT(cs.AxisX.X, 0) && !startDir))
                {
                    cs.AxisX *= -1;
                }

                // Line where the slab plane meets the user plane at the near edge of the board.
                Line lineP5P4 = Intersection.PlaneToPlane(plane_1, planeFromUserPoint_1);
                if (lineP5P4 == null)
                {
                    lineP5P4 = Intersection.PlaneToPlane(plane_1, planeFromUserPoint_1);
                }

                Vector layingDirection = VecCsX;
                layingDirection.Normalize();
                double d2 = slabAdjustmentType.slabProfileWidth / 2;

                // Start of the following board, one full profile width ahead along the laying
                // direction.
                Point nextSlabStart = new Point(point + layingDirection * slabAdjustmentType.slabProfileWidth);

                // Moves point from the near edge to where the board's cut line lies. Example with
                // width 2500 and report value 200: CutLeftSide moves 2500 - 100 = 2400.
                // CutRightSide moves 100. Any other type, or a plain slab, moves to mid-width,
                // 1250.
                if (slabAdjustmentType.slabAdjustmentType != 0 &&
                    slabAdjustmentType.slabAdjustmentType != Constants.SlabAdjustmentType.Slab)
                {
                    double slabAdjustment = FiligreeGeometry.GetProfileReportValue(slabAdjustmentType.slabProfile, slabAdjustmentType.slabProfileWidth);

                    if (slabAdjustmentType.slabAdjustmentType == Constants.SlabAdjustmentType.CutLeftSide)
                    {
                        d2 = slabAdjustment / 2;
                        point += (layingDirection * (slabAdjustmentType.slabProfileWidth - d2));
                    }
                    else
                        if (slabAdjustmentType.slabAdjustmentType == Constants.SlabAdjustmentType.CutRightSide)
                    {
                        var ox = layingDirection * (slabAdjustment / 2);
                        point += ox;
                        d2 = slabAdjustmentType.slabProfileWidth - slabAdjustment / 2;
                    }
                    else
                    {
                        point += (layingDirection * (slabAdjustmentType.slabProfileWidth / 2));
                    }
                }
                else
                {
                    point += (layingDirection * (slabAdjustmentType.slabProfileWidth / 2));
                }

                planeFromUserPoint_1.Origin = point;
                // Cut line inside the board, taken at the position just computed.
                Line lineP4P5_1 = Intersection.PlaneToPlane(plane_1, planeFromUserPoint_1);

                // From here point is the far edge of this board.
                point = nextSlabStart;
                // Laying forward with no end point, a PointStop that the far edge passes becomes
                // the end point for this and all later boards.
                if (!useDefaultProcedure && endPoint == null && !startDir)
                {
                    if (PointStop != null)
                    {
                        if (cs_net_lib.Compare.GT(point.X, PointStop.X))
                            endPoint = PointStop;
                    }
                }

                if (endPoint != null)
                {
                    // Laying backward past the end point without an additional slab: the plane
                    // origin is pulled back half a width and the method returns without building
                    // this board.
                    if (startDir && cs_net_lib.Compare.LT(point.X, endPoint.X) && !useAdditionalSlab)
                    {
                        planeFromUserPoint_1.Origin -= (layingDirection * (slabAdjustmentType.slabProfileWidth / 2));
                        return;
                    }
                    else
                    {
                        // The far edge overshoots the end point in the walking direction.
                        if ((!startDir && cs_net_lib.Compare.GT(point.X, endPoint.X)) ||
                            (startDir && cs_net_lib.Compare.LT(point.X, endPoint.X)))
                        {
                            // The overshooting board becomes a rest slab with
                            // generatedSlabDefinition when that definition has a type and, with
                            // useAdditionalSlab, either lists no column numbers or lists this
                            // board's number.
                            if (generatedSlabDefinition.slabAdjustmentType != 0 &&
                                (!useAdditionalSlab || (useAdditionalSlab && (generatedSlabDefinition.slabColumnNumberList.Count == 0 || generatedSlabDefinition.slabColumnNumberList.Contains(iLoopForBoard)))))
                            {
                                // Returns to the near edge of the board.
                                point -= (layingDirection * slabAdjustmentType.slabProfileWidth);
                                slabAdjustmentType = generatedSlabDefinition;

                                // ds is the X gap from the near edge to the end point. If it
                                // exceeds the rest slab width it is capped there, and the far edge
                                // becomes near edge plus that width instead of the end point.
                                double ds = Distance.PointToPoint(new Point(endPoint.X, 0), new Point(point.X, 0));

                                double slabAdjustment = FiligreeGeometry.GetProfileReportValue(slabAdjustmentType.slabProfile, defaultSlabDefinition.slabProfileWidth);
                                var pSave = new Point(endPoint);
                                if (cs_net_lib.Compare.GT(ds, slabAdjustmentType.slabProfileWidth))
                                {
                                    ds = slabAdjustmentType.slabProfileWidth;
                                    pSave = new Point(point + (layingDirection * (slabAdjustmentType.slabProfileWidth)));
                                }

                                // Places the rest slab's cut line. Example with ds 1800 and report
                                // value 200: cut on both sides gives 900, cut on the left gives
                                // 1700, otherwise 100.
                                if (generatedSlabDefinition.slabAdjustmentType == Constants.SlabAdjustmentType.RestSlabCutBothSides)
                                {
                                    ds /= 2;
                                    point += (layingDirection * (ds));
                                }
                                else
                                    if (generatedSlabDefinition.slabAdjustmentType == Constants.SlabAdjustmentType.RestSlabCutLeftSide)
                                {
                                    point += (layingDirection * (ds - slabAdjustment / 2));
                                }
                                else
                                {
                                    point += (layingDirection * (slabAdjustment / 2));
                                }

                                // The cut line is recomputed at the rest slab position, and the
                                // far edge moves to pSave.
                                planeFromUserPoint_1.Origin = point;
                                lineP4P5_1 = Intersection.PlaneToPlane(plane_1, planeFromUserPoint_1);
                                point = pSave;
                                bLastSlab = true;
                            }
                            else if (!useAdditionalSlab)
                            {
                                // Overshoot with no usable rest slab and no additional slab: stop
                                // without building this board.
                                return;
                            }
                        }
                    }
                }

                // The plane now sits on the far edge. Filler indices at slot 1 are replaced by
                // those found there, so the far-edge clipping and the build calls see the fillers
                // at this edge.
                planeFromUserPoint_1.Origin = point;
                tempPointList.Clear();
                numberOfMainFillerInLeft.RemoveAt(1);
                numberOfMainFillerInRight.RemoveAt(1);
                numberOfMainFillerInLeft.Add(FiligreeGeometry.FindFillerIndices(LeftMainFillerObjectList, planeFromUserPoint_1.Origin.X));
                numberOfMainFillerInRight.Add(FiligreeGeometry.FindFillerIndices(RightMainFillerObjectList, planeFromUserPoint_1.Origin.X));
                // Far edge is clipped right first, then left, reversing the near-edge order so
                // contourPointList closes around the board. These calls advance nRM and nLM for
                // the next board.
                if (RightMainFillerObjectList.Count == 0)
                    contourPointList.AddRange(ClipContourByPlane(RightMainObjList, planeFromUserPoint_1, startDir, LeftMainObjList, ref nRM, ref tempPointList,
                        use0, ref cutOnLeftMain, false));
                else
                    contourPointList.AddRange(BuildCutPoints(FiligreeGeometry.GetFillerParts(RightMainFillerObjectList, numberOfMainFillerInRight[1])
                        , RightMainObjList, LeftMainObjList, FiligreeGeometry.SelectPolygons(RightMainFillerContourList, numberOfMainFillerInRight[1])
                    , planeFromUserPoint_1, startDir, settings.MainRightDist
                        , ref tempPointList, true, ref BolHasSomethingInMain, ref nRM, use0, ref cutOnLeftMain, false));
                // Extra points from the far-edge clipping are added to those from the near edge
                // for the same side.
                tempRight.AddRange(tempPointList);

                tempPointList.Clear();
                if (LeftMainFillerObjectList.Count == 0)
                    contourPointList.AddRange(ClipContourByPlane(LeftMainObjList, planeFromUserPoint_1, startDir, RightMainObjList, ref nLM, ref tempPointList,
                        use0, ref cutOnLeftMain, true));
                else
                    contourPointList.AddRange(BuildCutPoints(FiligreeGeometry.GetFillerParts(LeftMainFillerObjectList, numberOfMainFillerInLeft[1])
                    , LeftMainObjList, RightMainObjList, FiligreeGeometry.SelectPolygons(LeftMainFillerContourList, numberOfMainFillerInLeft[1])
                    , planeFromUserPoint_1, startDir, settings.MainLeftDist
                    , ref tempPointList, false, ref BolHasSomethingInMain, ref nLM, use0, ref cutOnLeftMain, true));
                tempLeft.AddRange(tempPointList);

                // Far edge of the middle left strip: inner first, then outer, the reverse of its
                // near edge. Only the outer contour's extra points go into tempLeftSec.
                if (settings.useMiddleLeftSlabInput == 1)
                {
                    if (LeftMainFillerObjectList.Count == 0)
                    {
                        leftPointListSec.AddRange(ClipContourByPlane(LeftSecInObjList, planeFromUserPoint_1, startDir, LeftSecObjList, 
                            ref nLinS, ref tempPointList, use0, ref cutOnLeftSec, false));
                        tempPointList.Clear();
                        leftPointListSec.AddRange(ClipContourByPlane(LeftSecObjList, planeFromUserPoint_1, startDir, LeftSecInObjList, 
                            ref nLS, ref tempPointList, use0, ref cutOnLeftSec, true));
                        tempLeftSec.AddRange(tempPointList);
                    }
                    else
                    {
                        var fillerCutPoints = BuildCutPoints(FiligreeGeometry.GetFillerParts(LeftMainFillerObjectList, numberOfMainFillerInLeft[1]),
                            LeftSecInObjList, LeftSecObjList, FiligreeGeometry.SelectPolygons(LeftMainFillerContourList, numberOfMainFillerInLeft[1]), 
                            planeFromUserPoint_1, startDir, settings.LeftRightDist, ref tempPointList, true, ref BolHasSomethingInMain,
                            ref nLinS, use0, ref cutOnLeftSec, false);
                        tempPointList.Clear();

                        leftPointListSec.AddRange(fillerCutPoints);
                        leftPointListSec.AddRange(ClipContourByPlane(LeftSecObjList, planeFromUserPoint_1, startDir, LeftSecInObjList, ref nLS, ref tempPointList, use0, ref cutOnLeftSec, true));
                        tempLeftSec.AddRange(tempPointList);
                    }
                }

                // Same far-edge clipping for the middle right strip.
                if (settings.useMiddleRightSlabInput == 1)
                {
                    if (RightMainFillerObjectList.Count == 0)
                    {
                        rightPointListSec.AddRange(
                        ClipContourByPlane(RightSecInObjList, planeFromUserPoint_1, startDir, RightSecObjList, ref nRinS, ref tempPointList, use0, ref cutOnRightSec, false));
                        tempPointList.Clear();
                        rightPointListSec.AddRange(
                        ClipContourByPlane(RightSecObjList, planeFromUserPoint_1, startDir, RightSecInObjList, ref nRS, ref tempPointList, use0, ref cutOnRightSec, true));
                        tempRightSec.AddRange(tempPointList);
                    }
                    else
                    {
                        var fillerCutPoints = BuildCutPoints(FiligreeGeometry.GetFillerParts(RightMainFillerObjectList, numberOfMainFillerInRight[1]),
                            RightSecInObjList, RightSecObjList, FiligreeGeometry.SelectPolygons(RightMainFillerContourList, numberOfMainFillerInRight[1])
                            , planeFromUserPoint_1, startDir, settings.RightLeftDist, ref tempPointList, false, ref BolHasSomethingInMain, 
                            ref nRinS, use0, ref cutOnRightSec, false);
                        tempPointList.Clear();
                        rightPointListSec.AddRange(fillerCutPoints);
                        rightPointListSec.AddRange(ClipContourByPlane(RightSecObjList, planeFromUserPoint_1, startDir, RightSecInObjList, ref nRS, ref tempPointList, use0, ref cutOnRightSec, true));
                        tempRightSec.AddRange(tempPointList);
                    }
                }

                // Line where the slab plane meets the far-edge plane.
                Line nLine = Intersection.PlaneToPlane(plane_1, planeFromUserPoint_1);
                var aPartFilter = new List<Part>();

                // When laying forward, the four-point outlines are reordered by RotatePointsByTwo.
                // Middle outlines with more than four points first go through
                // RemoveDuplicatePoints, so they can reach four.
                if (!startDir)
                {
                    if (contourPointList.Count == 4)
                    {
                        PolygonGeometry.RotatePointsByTwo(ref contourPointList);
                    }
                    if (leftPointListSec.Count > 4)
                    {
                        PolygonGeometry.RemoveDuplicatePoints(ref leftPointListSec);
                    }
                    if (leftPointListSec.Count == 4)
                    {
                        PolygonGeometry.RotatePointsByTwo(ref leftPointListSec);
                    }
                    if (rightPointListSec.Count > 4)
                    {
                        PolygonGeometry.RemoveDuplicatePoints(ref rightPointListSec);
                    }
                    if (rightPointListSec.Count == 4)
                    {
                        PolygonGeometry.RotatePointsByTwo(ref rightPointListSec);
                    }
                }


                // When a contour was cut by the plane on a side, points are filtered against the
                // far edge's X in the walking direction.
                if (cutOnLeftMain != Constants.CutWithPlane.NoCut)
                    contourPointList = PolygonGeometry.FilterPointsByThreshold(contourPointList, point.X, startDir);

                if (cutOnLeftSec != Constants.CutWithPlane.NoCut)
                    leftPointListSec = PolygonGeometry.FilterPointsByThreshold(leftPointListSec, point.X, startDir);

                if (cutOnRightSec != Constants.CutWithPlane.NoCut)
                    rightPointListSec = PolygonGeometry.FilterPointsByThreshold(rightPointListSec, point.X, startDir);

                // Builds the main board from the outline and the three cut lines. It returns
                // plane_2 and ret2, which the middle strips reuse, and adds the created parts to
                // aPartFilter.
                BuildPlaneFiligree(contourPointList, out GeometricPlane plane_2, lineP5P4, nLine, lineP4P5_1, ref aPartFilter, plane_1,
                    ref cs, out Vector ret2,
                    startDir, tempLeft, tempRight, slabAdjustmentType,
                    numberOfMainFillerInRight,
                    numberOfMainFillerInLeft);
                // The far-edge line is passed only when the first board did not use use0 and both
                // middle indices still lie inside their lists; otherwise null is passed.
                if (settings.useMiddleLeftSlabInput == 1)
                {
                    if (!saveUse0 && nLinS >= 0 && nLinS < LeftSecInObjList.Count && nLS >= 0 && nLS < LeftSecObjList.Count)
                        BuildSlabLayout(leftPointListSec, plane_2, lineP5P4, nLine, lineP4P5_1, ref aPartFilter, cs, ret2, true,
                            startDir, tempLeftSec, slabAdjustmentType,
                            numberOfMainFillerInRight,
                            numberOfMainFillerInLeft
                            );
                    else
                        BuildSlabLayout(leftPointListSec, plane_2, lineP5P4, null, lineP4P5_1, ref aPartFilter, cs, ret2, true,
                            startDir, tempLeftSec, slabAdjustmentType,
                            numberOfMainFillerInRight,
                            numberOfMainFillerInLeft
                            );
                }
                // Same rule for the middle right strip, built with the side flag set to false.
                if (settings.useMiddleRightSlabInput == 1)
                {
                    if (!saveUse0 && nRinS >= 0 && nRinS < RightSecInObjList.Count && nRS >= 0 && nRS < RightSecObjList.Count)
                        BuildSlabLayout(rightPointListSec, plane_2, lineP5P4, nLine, lineP4P5_1, ref aPartFilter, cs, ret2, false,
                            startDir, tempRightSec, slabAdjustmentType,
                            numberOfMainFillerInRight,
                            numberOfMainFillerInLeft
                            );
                    else
                        BuildSlabLayout(rightPointListSec, plane_2, lineP5P4, null, lineP4P5_1, ref aPartFilter, cs, ret2, false,
                            startDir, tempRightSec, slabAdjustmentType,
                            numberOfMainFillerInRight,
                            numberOfMainFillerInLeft
                            );
                }

                // All parts made for this board, main and middle, are stored together as one
                // group.
                partGroups.Add(aPartFilter);

                // A positive Spacing leaves a gap of that length before the next board.
                if (settings.Spacing > 0)
                {
                    VecCsX.Normalize(settings.Spacing);
                    point += VecCsX;
                    planeFromUserPoint_1.Origin = point;
                }
                // A last slab always ends the run. An adjusted slab without additional slabs also
                // ends it once the count limit is reached: limitCount forward, limitCountBG
                // backward with no column list.
                if ((bLastSlab || (slabAdjustmentType.slabAdjustmentType != 0 && !useAdditionalSlab)) && (
                    (((!startDir && iLoopForBoard >= limitCount) || (startDir && iLoopForBoard >= limitCountBG && generatedSlabDefinition.slabColumnNumberList.Count == 0)) ||
                    (bLastSlab))
                ))
                    return;

                // When BolHasSomethingInMain is still true the run stops after this board.
                // Otherwise it goes on while any main or enabled middle index remains inside its
                // list in the walking direction.
                if (BolHasSomethingInMain)
                    Loop = false;
                else
                    Loop = ((startDir && ((nLM >= 0 || nRM >= 0 || (settings.useMiddleLeftSlabInput == 1 && (nLS >= 0 || nLinS >= 0)) ||
                    (settings.useMiddleRightSlabInput == 1 && (nRinS >= 0 || nRS >= 0))))) ||
                    (!startDir && ((nLM < LeftMainObjList.Count || nRM < RightMainObjList.Count ||
                    (settings.useMiddleLeftSlabInput == 1 && (nLS < LeftSecObjList.Count || nLinS < LeftSecInObjList.Count)) ||
                    (settings.useMiddleRightSlabInput == 1 && (nRinS < RightSecInObjList.Count || nRS < RightSecObjList.Count))
                    ))));
                #endregion
            }                
            #endregion
        }
        #endregion
    }
}
