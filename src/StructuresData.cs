/*
 * Holds the plugin's input values. Each public field is bound by its StructuresField attribute to
 * a named attribute, and the plugin framework fills the field from the value stored under that
 * name. The fields fall into groups: part distances and angles, selection of main and secondary
 * objects by class, name and filter, slab numbering and properties, unify tolerances, an
 * angle-shape start, five parallel two-part slab sets, three cutout sets, and left and right
 * border beams with a shared border position. The class has no methods; it only carries data.
 */
using Tekla.Structures.Datatype;
using Tekla.Structures.Plugins;

namespace ObnoLia
{
    /// <summary>
    /// Field names and attribute keys differ in places, for example LeftSlabAngle is bound to
    /// "leftAngle", so the attribute string, not the field name, ties a field to its stored value.
    /// </summary>
    public class StructuresData
    {
        #region Fields

        //PartsTab
        [StructuresField("leftLeftDist")]
        public double LeftLeftDist;
        /// <summary>
        /// The six distance fields form left, main and right pairs, each with a left and a right
        /// distance.
        /// </summary>
        [StructuresField("leftRightDist")]
        public double LeftRightDist;
        [StructuresField("mainLeftDist")]
        public double MainLeftDist;
        [StructuresField("mainRightDist")]
        public double MainRightDist;
        [StructuresField("rightLeftDist")]
        public double RightLeftDist;
        [StructuresField("rightRightDist")]
        public double RightRightDist;
        [StructuresField("leftAngle")]
        public double LeftSlabAngle;
        /// <summary>
        /// Angle types are ints kept beside their double angle values, so each side's angle and its
        /// type are separate inputs.
        /// </summary>
        [StructuresField("leftAngleType")]
        public int LeftSlabAngleType;
        [StructuresField("rightAngle")]
        public double RightSlabAngle;
        [StructuresField("rightAngleType")]
        public int RightSlabAngleType;
        [StructuresField("mainLeft")]
        public int MainLeftSlab;
        [StructuresField("mainRight")]
        public int MainRightSlab;
        /// <summary>
        /// Left secondary, left main, right main and right secondary each have an int option plus
        /// three strings for classes, names and a filter, giving four selection groups with the
        /// same layout.
        /// </summary>
        [StructuresField("leftSecondObj")]
        public int LeftSecondaryObjects;
        [StructuresField("leftSecondClass")]
        public string LeftSecondaryClasses;
        [StructuresField("leftSecondName")]
        public string LeftSecondaryNames;
        [StructuresField("leftSecondFilter")]
        public string LeftSecondaryFilter;
        [StructuresField("leftMainObjects")]
        public int LeftMainObjects;
        [StructuresField("leftMainClass")]
        public string LeftMainClasses;
        [StructuresField("leftMainName")]
        public string LeftMainNames;
        [StructuresField("leftMainFilter")]
        public string LeftMainFilter;
        [StructuresField("rightMainObjects")]
        public int RightMainObjects;
        [StructuresField("rightMainClass")]
        public string RightMainClasses;
        [StructuresField("rightMainName")]
        public string RightMainNames;
        [StructuresField("rightMainFilter")]
        public string RightMainFilter;
        [StructuresField("rightSecondObj")]
        public int RightSecondaryObjects;
        [StructuresField("rightSecondClass")]
        public string RightSecondaryClasses;
        [StructuresField("rightSecondName")]
        public string RightSecondaryNames;
        /// <summary>
        /// This key is shortened to "rightSecondFilt", unlike the other filter keys, and stored
        /// values are matched by this exact spelling.
        /// </summary>
        [StructuresField("rightSecondFilt")]
        public string RightSecondaryFilter;
        // Slab
        [StructuresField("slabProfileThick")]
        public int SlabProfileThickness;
        /// <summary>
        /// Slab thickness and width are ints here, while the per-set profile widths further down
        /// are doubles.
        /// </summary>
        [StructuresField("slabProfileWid")]
        public int SlabProfileWidth;
        [StructuresField("slabPrefix")]
        public string SlabPrefix;
        [StructuresField("slabPrefix2")]
        public string SlabPrefix2;
        [StructuresField("slabStartNum")]
        public int SlabStartNum;
        [StructuresField("slabStartNum2")]
        public int SlabStartNum2;
        [StructuresField("slabMaterial")]
        public string SlabMaterial;
        [StructuresField("slabName")]
        public string SlabName;
        [StructuresField("slabClass")]
        public string SlabClass;
        [StructuresField("slabComment")]
        public string SlabComment;
        [StructuresField("slabComment2")]
        public string SlabComment2;
        [StructuresField("slabFinish")]
        public string SlabFinish;
        [StructuresField("userField1")]
        public string SlabUserField1;
        [StructuresField("userField2")]
        public string SlabUserField2;
        [StructuresField("userField3")]
        public string SlabUserField3;
        [StructuresField("userField4")]
        public string SlabUserField4;
        [StructuresField("playBetweenSlab")]
        public double PlayBetweenSlabs;
        [StructuresField("slabType")]
        public int SlabType;
        /// <summary>
        /// SlabBeamPrefix is bound to its own key, separate from slabPrefix and slabPrefix2.
        /// </summary>
        [StructuresField("slabBeamPrefix")]
        public string SlabBeamPrefix;
        [StructuresField("slabJoin")]
        public int SlabJoin;

        // Unificator
        [StructuresField("unifySlabs")]
        public int UnifySlabs;
        /// <summary>
        /// The two unify tolerances and the angle tolerance are doubles; UnifySlabs is an int
        /// option rather than a bool.
        /// </summary>
        [StructuresField("unifyBigToler")]
        public double UnifyBiggerTolerance;
        [StructuresField("unifySmallToler")]
        public double UnifySmallerTolerance;
        [StructuresField("unifyAngleToler")]
        public double UnifyAngleTolerance;

        // Slab Angle Shapes - Slab shape
        [StructuresField("rightAngleStart")]
        public int RightAnglesStart;
        [StructuresField("rightAngleStVal")]
        public double RightAnglesShapeStartValue;

        // Two-part slabs
        // there are five possible sets:
        [StructuresField("slabDirection1")]
        public int SlabDirection1;
        /// <summary>
        /// Each set's column number list is held as a single string, not as a numeric list.
        /// </summary>
        [StructuresField("slabNumList1")]
        public string SlabColumnNumberList1;
        /// <summary>
        /// Each of the five sets repeats the same seven fields (direction, column number list,
        /// adjustment type, profile, profile width, position and class), with the set number as the
        /// key suffix.
        /// </summary>
        [StructuresField("slabAdjustType1")]
        public int SlabAdjustmentType1;
        [StructuresField("slabProfile1")]
        public string SlabProfile1;
        [StructuresField("slabProfWidth1")]
        public double SlabProfileWidth1;
        [StructuresField("slabPosition1")]
        public int SlabPosition1;
        [StructuresField("slabClass1")]
        public string SlabClass1;
        
        /// <summary>
        /// Sets 2 to 5 mirror set 1 field for field, differing only in the numeric suffix of names
        /// and keys.
        /// </summary>
        [StructuresField("slabDirection2")]
        public int SlabDirection2;
        [StructuresField("slabNumList2")]
        public string SlabColumnNumberList2;
        [StructuresField("slabAdjustType2")]
        public int SlabAdjustmentType2;
        [StructuresField("slabProfile2")]
        public string SlabProfile2;
        [StructuresField("slabProfWidth2")]
        public double SlabProfileWidth2;
        [StructuresField("slabPosition2")]
        public int SlabPosition2;
        [StructuresField("slabClass2")]
        public string SlabClass2;
        
        [StructuresField("slabDirection3")]
        public int SlabDirection3;
        [StructuresField("slabNumList3")]
        public string SlabColumnNumberList3;
        [StructuresField("slabAdjustType3")]
        public int SlabAdjustmentType3;
        [StructuresField("slabProfile3")]
        public string SlabProfile3;
        [StructuresField("slabProfWidth3")]
        public double SlabProfileWidth3;
        [StructuresField("slabPosition3")]
        public int SlabPosition3;
        [StructuresField("slabClass3")]
        public string SlabClass3;
        
        [StructuresField("slabDirection4")]
        public int SlabDirection4;
        [StructuresField("slabNumList4")]
        public string SlabColumnNumberList4;
        [StructuresField("slabAdjustType4")]
        public int SlabAdjustmentType4;
        [StructuresField("slabProfile4")]
        public string SlabProfile4;
        [StructuresField("slabProfWidth4")]
        public double SlabProfileWidth4;
        [StructuresField("slabPosition4")]
        public int SlabPosition4;
        [StructuresField("slabClass4")]
        public string SlabClass4;
        
        /// <summary>
        /// Set 5 is the last; there is no sixth set of keys.
        /// </summary>
        [StructuresField("slabDirection5")]
        public int SlabDirection5;
        [StructuresField("slabNumList5")]
        public string SlabColumnNumberList5;
        [StructuresField("slabAdjustType5")]
        public int SlabAdjustmentType5;
        [StructuresField("slabProfile5")]
        public string SlabProfile5;
        [StructuresField("slabProfWidth5")]
        public double SlabProfileWidth5;
        [StructuresField("slabPosition5")]
        public int SlabPosition5;
        [StructuresField("slabClass5")]
        public string SlabClass5;

        // 3 Cutout sets
        [StructuresField("cutoutClass1")]
        public string cutoutClass1;
        /// <summary>
        /// Cutout offsets are strings, not numbers, in all three cutout sets.
        /// </summary>
        [StructuresField("cutoutOffset1")]
        public string cutoutOffset1;
        
        [StructuresField("cutoutClass2")]
        public string cutoutClass2;
        [StructuresField("cutoutOffset2")]
        public string cutoutOffset2;
        
        [StructuresField("cutoutClass3")]
        public string cutoutClass3;
        [StructuresField("cutoutOffset3")]
        public string cutoutOffset3;
        
        // Border Beams
        [StructuresField("leftBorder")]
        public int LeftBorder;
        /// <summary>
        /// The left and right border groups each have eleven fields with the same layout: an int
        /// option, profile, two prefixes, two start numbers, name, class, comment, finish and an
        /// int rotation.
        /// </summary>
        [StructuresField("leftBorderProf")]
        public string LeftBorderProfile;
        [StructuresField("leftBorderPrefix")]
        public string LeftBorderPrefix;
        [StructuresField("leftBorderPrefix2")]
        public string LeftBorderPrefix2;
        [StructuresField("leftBorStartNum")]
        public int LeftBorderStartNum;
        [StructuresField("leftBorStartNum2")]
        public int LeftBorderStartNum2;
        [StructuresField("leftBorderName")]
        public string LeftBorderName;
        [StructuresField("leftBorderClass")]
        public string LeftBorderClass;
        [StructuresField("leftBorderComnt")]
        public string LeftBorderComment;
        [StructuresField("leftBorderFinish")]
        public string LeftBorderFinish;
        [StructuresField("leftBorderRotat")]
        public int LeftBorderRotation;

        [StructuresField("rightBorder")]
        public int RightBorder;
        [StructuresField("rightBorderProf")]
        public string RightBorderProfile;
        /// <summary>
        /// Several right-side keys are shortened (rightBorderPref, rightBStartNum, rightBorderFin)
        /// where the left-side keys are spelled out, so a right key cannot be derived from its left
        /// counterpart by swapping the side word.
        /// </summary>
        [StructuresField("rightBorderPref")]
        public string RightBorderPrefix;
        [StructuresField("rightBorderPref2")]
        public string RightBorderPrefix2;
        [StructuresField("rightBStartNum")]
        public int RightBorderStartNum;
        [StructuresField("rightBStartNum2")]
        public int RightBorderStartNum2;
        [StructuresField("rightBorderName")]
        public string RightBorderName;
        [StructuresField("rightBorderClass")]
        public string RightBorderClass;
        [StructuresField("rightBorderComnt")]
        public string RightBorderComment;
        [StructuresField("rightBorderFin")]
        public string RightBorderFinish;
        /// <summary>
        /// BorderPosition below is a single value shared by both border groups rather than one per
        /// side.
        /// </summary>
        [StructuresField("rightBorderRotat")]
        public int RightBorderRotation;

        // border position
        [StructuresField("borderPosition")]
        public int BorderPosition;
        #endregion
    }
}
