/*
 * Gathers the plug-in's settings from a StructuresData instance into public fields and turns the
 * raw picked input into model objects. The constructor copies most values one to one. It builds
 * the five slab definition rows through GetSlabDefinition, which share one flag, and parses the
 * cutout texts into lists. Read-only properties expose some of the same values under second names,
 * several of them backed by private fields that only the constructor assigns. SetInput later sorts
 * the picked inputs into lists and single objects and decides IsInputComplete, reading
 * LeftMainObjects, RightMainObjects, MainLeftSlab and MainRightSlab as it goes.
 */
using System.Collections;
using System.Collections.Generic;

using Tekla.Structures;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;

namespace ObnoLia
{
    //Plugin settings read from StructuresData (fields in StructuresData order) and the picked input
    public class PluginSettings
    {
        #region Fields

        public double LeftLeftDist, LeftRightDist, MainLeftDist, MainRightDist, RightLeftDist, RightRightDist;
        public double LeftSlabAngle;
        public int LeftSlabAngleType;
        public double RightSlabAngle;
        public int RightSlabAngleType, MainLeftSlab, MainRightSlab, LeftSecondaryObjects;
        public string LeftSecondaryClasses, LeftSecondaryNames, LeftSecondaryFilter;
        public int LeftMainObjects;
        public string LeftMainClasses, LeftMainNames, LeftMainFilter;
        public int RightMainObjects;
        public string RightMainClasses, RightMainNames, RightMainFilter;
        public int RightSecondaryObjects;
        public string RightSecondaryClasses, RightSecondaryNames, RightSecondaryFilter;
        public int SlabProfileThickness, SlabProfileWidth;
        public string SlabPrefix, SlabPrefix2;
        public int SlabStartNum, SlabStartNum2;
        public string SlabMaterial, SlabName, SlabClass, SlabComment, SlabComment2, SlabFinish, SlabUserField1, SlabUserField2, SlabUserField3, SlabUserField4;
        /// <summary>
        /// Private and assigned only in the constructor; outside code reads it through the Spacing
        /// property.
        /// </summary>
        private double playBetweenSlabs;
        /// <summary>
        /// Read from outside only through filigreeType.
        /// </summary>
        private int slabType;
        public string SlabBeamPrefix;
        public int SlabJoin, UnifySlabs;
        public double UnifyBiggerTolerance, UnifySmallerTolerance, UnifyAngleTolerance;
        /// <summary>
        /// Converted from the stored integer by Constants in the constructor and exposed as
        /// slabShape; rightAnglesShapeStartValue below is exposed as angleForShape.
        /// </summary>
        private Constants.SlabRightAnglesShape rightAnglesStart;
        private double rightAnglesShapeStartValue;
        /// <summary>
        /// Rows 1 to 5 are built in that order, and the order matters for the adjustment flag they
        /// share.
        /// </summary>
        public Constants.SlabDefinition SlabDefinition1, SlabDefinition2, SlabDefinition3, SlabDefinition4, SlabDefinition5;
        /// <summary>
        /// Each class list is paired by number with the offset list below it, and both are parsed
        /// from separate data texts.
        /// </summary>
        public List<string> CutoutClasses1;
        public List<double> CutoutOffsets1;
        public List<string> CutoutClasses2;
        public List<double> CutoutOffsets2;
        public List<string> CutoutClasses3;
        public List<double> CutoutOffsets3;
        public int LeftBorder;
        public string LeftBorderProfile, LeftBorderPrefix, LeftBorderPrefix2;
        public int LeftBorderStartNum, LeftBorderStartNum2;
        public string LeftBorderName, LeftBorderClass, LeftBorderComment, LeftBorderFinish;
        public int LeftBorderRotation, RightBorder;
        public string RightBorderProfile, RightBorderPrefix, RightBorderPrefix2;
        public int RightBorderStartNum, RightBorderStartNum2;
        public string RightBorderName, RightBorderClass, RightBorderComment, RightBorderFinish;
        public int RightBorderRotation, BorderPosition;

        //Picked input
        public bool IsInputComplete;
        /// <summary>
        /// Created once with the instance; SetInput clears and refills these same list objects, so
        /// a reference held elsewhere sees the newest pick.
        /// </summary>
        public List<ModelObject> LeftMainObjectList = new List<ModelObject>();
        /// <summary>
        /// Filled from input 0 instead of LeftMainObjectList, and only while LeftMainObjects is 6;
        /// only Part objects are kept.
        /// </summary>
        public List<Part> userMainUpperLine = new List<Part>();
        /// <summary>
        /// Filled from input 1 instead of RightMainObjectList, and only while RightMainObjects is
        /// 6.
        /// </summary>
        public List<Part> userMainLowerLine = new List<Part>();
        public List<ModelObject> RightMainObjectList = new List<ModelObject>();
        public List<ModelObject> LeftSecondaryObjectList = new List<ModelObject>();
        public List<ModelObject> RightSecondaryObjectList = new List<ModelObject>();
        /// <summary>
        /// Taken from inputs 4, 5 and 6; each stays null when its input is absent or resolves to no
        /// object.
        /// </summary>
        public ModelObject BoundaryStart, BoundaryEnd, ReferenceSeam;

        #endregion

        #region Other names of the same values

        /// <summary>
        /// Each alias reads its field on every access, so a later change to the public field shows
        /// through.
        /// </summary>
        public int useMiddleLeftSlabInput => MainLeftSlab;
        public int useMiddleRightSlabInput => MainRightSlab;
        public int userMainUpperLineType => LeftMainObjects;
        public int userMainLowerLineType => RightMainObjects;
        public double Spacing => playBetweenSlabs;
        public int filigreeType => slabType;
        /// <summary>
        /// Both groupSameShapes and shapeRefreshing return UnifySlabs, so they can never differ.
        /// </summary>
        public int groupSameShapes => UnifySlabs;
        public int shapeRefreshing => UnifySlabs;
        public Constants.SlabRightAnglesShape slabShape => rightAnglesStart;
        public double angleForShape => rightAnglesShapeStartValue;
        public Constants.SlabDefinition SlabAlteration1 => SlabDefinition1;
        public Constants.SlabDefinition SlabAlteration2 => SlabDefinition2;
        public Constants.SlabDefinition SlabAlteration3 => SlabDefinition3;
        public Constants.SlabDefinition SlabAlteration4 => SlabDefinition4;
        public Constants.SlabDefinition SlabAlteration5 => SlabDefinition5;
        public int createLeftBeam => LeftBorder;
        public int createRightBeam => RightBorder;
        //border beam along the middle slab when there is one, else along the main slab
        public int leftBeamPosition => MainLeftSlab == 1 ? 1 : 0;
        public int rightBeamPosition => MainRightSlab == 1 ? 1 : 0;
        //border beams lie on the slab top when the border position is front
        public double beamOffset => SlabProfileThickness;
        public int beamOffsetType => BorderPosition;

        #endregion

        public PluginSettings(ObnoLiaPlugin plugin, StructuresData data)
        {
            LeftLeftDist = data.LeftLeftDist; LeftRightDist = data.LeftRightDist; MainLeftDist = data.MainLeftDist;
            MainRightDist = data.MainRightDist; RightLeftDist = data.RightLeftDist; RightRightDist = data.RightRightDist;
            LeftSlabAngle = data.LeftSlabAngle; LeftSlabAngleType = data.LeftSlabAngleType;
            RightSlabAngle = data.RightSlabAngle; RightSlabAngleType = data.RightSlabAngleType;
            MainLeftSlab = data.MainLeftSlab; MainRightSlab = data.MainRightSlab;
            LeftSecondaryObjects = data.LeftSecondaryObjects; LeftSecondaryClasses = data.LeftSecondaryClasses; LeftSecondaryNames = data.LeftSecondaryNames; LeftSecondaryFilter = data.LeftSecondaryFilter;
            LeftMainObjects = data.LeftMainObjects; LeftMainClasses = data.LeftMainClasses; LeftMainNames = data.LeftMainNames; LeftMainFilter = data.LeftMainFilter;
            RightMainObjects = data.RightMainObjects; RightMainClasses = data.RightMainClasses; RightMainNames = data.RightMainNames; RightMainFilter = data.RightMainFilter;
            RightSecondaryObjects = data.RightSecondaryObjects; RightSecondaryClasses = data.RightSecondaryClasses; RightSecondaryNames = data.RightSecondaryNames; RightSecondaryFilter = data.RightSecondaryFilter;
            SlabProfileThickness = data.SlabProfileThickness; SlabProfileWidth = data.SlabProfileWidth;
            SlabPrefix = data.SlabPrefix; SlabPrefix2 = data.SlabPrefix2; SlabStartNum = data.SlabStartNum; SlabStartNum2 = data.SlabStartNum2;
            SlabMaterial = data.SlabMaterial; SlabName = data.SlabName; SlabClass = data.SlabClass;
            SlabComment = data.SlabComment; SlabComment2 = data.SlabComment2; SlabFinish = data.SlabFinish;
            SlabUserField1 = data.SlabUserField1; SlabUserField2 = data.SlabUserField2; SlabUserField3 = data.SlabUserField3; SlabUserField4 = data.SlabUserField4;
            playBetweenSlabs = data.PlayBetweenSlabs; slabType = data.SlabType; SlabBeamPrefix = data.SlabBeamPrefix; SlabJoin = data.SlabJoin;
            UnifySlabs = data.UnifySlabs; UnifyBiggerTolerance = data.UnifyBiggerTolerance; UnifySmallerTolerance = data.UnifySmallerTolerance; UnifyAngleTolerance = data.UnifyAngleTolerance;
            rightAnglesStart = Constants.GetSlabRightAnglesType(data.RightAnglesStart, Constants.SlabRightAnglesShape.PerpendicularHalfPosition);
            rightAnglesShapeStartValue = data.RightAnglesShapeStartValue;

            //only the first rest slab row counts
            bool wasAdjustRest = false;
            // wasAdjustRest goes by reference through all five calls in row order, so whatever row
            // 1 leaves in it is seen by row 2 and so on; swapping two calls changes which row the
            // flag favours.
            SlabDefinition1 = GetSlabDefinition(data.SlabDirection1, data.SlabColumnNumberList1, data.SlabAdjustmentType1, data.SlabProfile1, data.SlabProfileWidth1, data.SlabPosition1, data.SlabClass1, ref wasAdjustRest);
            SlabDefinition2 = GetSlabDefinition(data.SlabDirection2, data.SlabColumnNumberList2, data.SlabAdjustmentType2, data.SlabProfile2, data.SlabProfileWidth2, data.SlabPosition2, data.SlabClass2, ref wasAdjustRest);
            SlabDefinition3 = GetSlabDefinition(data.SlabDirection3, data.SlabColumnNumberList3, data.SlabAdjustmentType3, data.SlabProfile3, data.SlabProfileWidth3, data.SlabPosition3, data.SlabClass3, ref wasAdjustRest);
            SlabDefinition4 = GetSlabDefinition(data.SlabDirection4, data.SlabColumnNumberList4, data.SlabAdjustmentType4, data.SlabProfile4, data.SlabProfileWidth4, data.SlabPosition4, data.SlabClass4, ref wasAdjustRest);
            SlabDefinition5 = GetSlabDefinition(data.SlabDirection5, data.SlabColumnNumberList5, data.SlabAdjustmentType5, data.SlabProfile5, data.SlabProfileWidth5, data.SlabPosition5, data.SlabClass5, ref wasAdjustRest);

            // Offsets are parsed as doubles and classes as strings; the two lists are built
            // independently of each other.
            CutoutClasses1 = FiligreeGeometry.ParseStrings(data.cutoutClass1);
            CutoutOffsets1 = FiligreeGeometry.ParseDoubles(data.cutoutOffset1);
            CutoutClasses2 = FiligreeGeometry.ParseStrings(data.cutoutClass2);
            CutoutOffsets2 = FiligreeGeometry.ParseDoubles(data.cutoutOffset2);
            CutoutClasses3 = FiligreeGeometry.ParseStrings(data.cutoutClass3);
            CutoutOffsets3 = FiligreeGeometry.ParseDoubles(data.cutoutOffset3);

            LeftBorder = data.LeftBorder; LeftBorderProfile = data.LeftBorderProfile; LeftBorderPrefix = data.LeftBorderPrefix; LeftBorderPrefix2 = data.LeftBorderPrefix2;
            LeftBorderStartNum = data.LeftBorderStartNum; LeftBorderStartNum2 = data.LeftBorderStartNum2; LeftBorderName = data.LeftBorderName; LeftBorderClass = data.LeftBorderClass;
            LeftBorderComment = data.LeftBorderComment; LeftBorderFinish = data.LeftBorderFinish; LeftBorderRotation = data.LeftBorderRotation;
            RightBorder = data.RightBorder; RightBorderProfile = data.RightBorderProfile; RightBorderPrefix = data.RightBorderPrefix; RightBorderPrefix2 = data.RightBorderPrefix2;
            RightBorderStartNum = data.RightBorderStartNum; RightBorderStartNum2 = data.RightBorderStartNum2; RightBorderName = data.RightBorderName; RightBorderClass = data.RightBorderClass;
            RightBorderComment = data.RightBorderComment; RightBorderFinish = data.RightBorderFinish; RightBorderRotation = data.RightBorderRotation;
            BorderPosition = data.BorderPosition;
        }

        //Slab direction 0 = end direction (true), 1 = start direction
        private static Constants.SlabDefinition GetSlabDefinition(int direction, string columns, int adjustment, string profile, double width, int position, string slabClass, ref bool wasAdjustRest)
        {
            // Only direction 0 gives slabDirection true, and any other number, not just 1, gives
            // false. The column text becomes an integer list, and the adjustment conversion may
            // update the shared flag.
            return new Constants.SlabDefinition
            {
                slabDirection = direction == 0,
                slabColumnNumberList = FiligreeGeometry.ParseIntegers(columns),
                slabAdjustmentType = Constants.GetSlabAdjustmentType(adjustment, ref wasAdjustRest),
                slabProfile = profile,
                slabProfileWidth = width,
                slabPosition = position,
                slabClass = slabClass,
            };
        }

        /// <summary>
        /// Writes the picked input (4 object groups, boundary start, boundary end, reference seam) to the settings
        /// </summary>
        public void SetInput(List<InputDefinition> input)
        {
            // Clearing first keeps a repeated call from piling new picks onto old ones; the three
            // single objects are replaced below from a fresh array.
            LeftMainObjectList.Clear(); userMainUpperLine.Clear(); userMainLowerLine.Clear(); RightMainObjectList.Clear(); LeftSecondaryObjectList.Clear(); RightSecondaryObjectList.Clear();
            // Holds inputs 4 to 6 at index i - 4, so an input that is absent leaves its slot null.
            ModelObject[] single = new ModelObject[3];
            // The array position equals the input index 0 to 3: left main, right main, left
            // secondary, right secondary.
            List<ModelObject>[] groups = { LeftMainObjectList, RightMainObjectList, LeftSecondaryObjectList, RightSecondaryObjectList };
            Model model = new Model();

            // A null input list runs no iterations, and inputs past the seventh are ignored.
            for (int i = 0; input != null && i < input.Count && i < 7; i++)
            {
                object value = input[i].GetInput();
                // A multi-object pick arrives as an ArrayList of identifiers. A single value is
                // wrapped in a one-element list so the same loop handles both.
                foreach (object id in value as ArrayList ?? new ArrayList { value })
                {
                    // Entries that are not Identifiers, or that the model cannot resolve, are
                    // skipped without affecting the others.
                    ModelObject mo = id is Identifier ? model.SelectModelObject((Identifier)id) : null;
                    if (mo == null)
                        continue;
                    // For the single inputs, a later resolved object overwrites an earlier one, so
                    // the last one wins.
                    if (i >= 4)
                        single[i - 4] = mo;
                    else if (i < 2 && (i == 0 ? LeftMainObjects : RightMainObjects) == 6)
                    {
                        // In line mode, objects that are not parts are dropped and do not fall
                        // back into the group list.
                        if (mo is Part)
                            (i == 0 ? userMainUpperLine : userMainLowerLine).Add((Part)mo);
                    }
                    else
                        groups[i].Add(mo);
                }
            }

            BoundaryStart = single[0];
            BoundaryEnd = single[1];
            ReferenceSeam = single[2];
            // Completeness needs exactly seven inputs, at least one object on each main side from
            // either its list or its line, and all three single objects. Secondary objects are
            // required only on a side whose main slab setting is 1. For example, with MainLeftSlab
            // 0 an empty LeftSecondaryObjectList still passes, but with MainLeftSlab 1 it fails.
            IsInputComplete = input != null && input.Count == 7 && LeftMainObjectList.Count + userMainUpperLine.Count > 0 && RightMainObjectList.Count + userMainLowerLine.Count > 0 &&
                  BoundaryStart != null && BoundaryEnd != null && ReferenceSeam != null && (MainLeftSlab != 1 || LeftSecondaryObjectList.Count > 0) && (MainRightSlab != 1 || RightSecondaryObjectList.Count > 0);
        }
    }
}
