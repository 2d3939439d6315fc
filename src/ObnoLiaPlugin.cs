/*
 * Collects picked model objects as input for a Tekla Structures plugin and, on each run, turns
 * them into point lists for the slab layout steps that follow. DefineInput walks a fixed pick
 * sequence: four multi-object groups, each filtered by SelectObjects using that group's selection
 * type, then three single objects. It collects their identifiers into inputDefinitions and hands
 * the same list to settings, which exposes the resolved objects. Run asks cs_net_lib for
 * permission, adopts the input passed in when the field is null, and calls
 * LoadMainAndSecondaryPoints and then RunMain only when settings reports the input complete. Error
 * and warning texts build up in two message strings shared by these methods and are shown in
 * message boxes at the end of DefineInput.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Tekla.Structures.Plugins;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Geometry3d;
using cs_net_lib;
using cs_net_lib.Object_tekla;

namespace ObnoLia
{
    [Plugin("ObnoLia")]
    [PluginUserInterface("ObnoLia.ObnoLiaForm")]
    [InputObjectDependency(PluginBase.InputObjectDependency.NOT_DEPENDENT)]

    //The code that will execute form input.
    public partial class ObnoLiaPlugin : PluginBase
    {
        //INPUT
        #region Fields

        //Object selection types
        private const int SelectBeamsAndControlLines = 0;
        /// <summary>
        /// Selection-type codes compared with the selectionType argument of SelectObjects;
        /// DefineInput passes settings.LeftMainObjects and the three similar group settings as that
        /// argument, and a value outside 0 to 6 falls to the default case and yields an empty list.
        /// </summary>
        private const int SelectControlPoints = 1;
        private const int SelectBeams = 2;
        private const int SelectControlLines = 3;
        private const int SelectNameAndClass = 4;
        private const int SelectNamedFilter = 5;
        private const int SelectPlates = 6;

        //cs_net_lib Localization
        private CSLocalization localization;

        //Plugin settings
        private PluginSettings settings;

        //declarations
        private List<InputDefinition> inputDefinitions;        //Input list
        
        /// <summary>
        /// Created once in the constructor; the named-filter and name-and-class cases of
        /// SelectObjects query through fresh Model instances of their own instead of this one.
        /// </summary>
        private Model model;                                   //The Tekla model
        
        /// <summary>
        /// Accumulates error texts, each followed by the same separator string; DefineInput treats
        /// any non-empty value as failure, shows it in a dialog and returns null instead of the
        /// picked input.
        /// </summary>
        private string errorMessages;                          //input error messages
        /// <summary>
        /// Filled by SelectObjects when a group reaches its 95-object cap; shown as a warning after
        /// picking but, unlike errors, it does not discard the input.
        /// </summary>
        private string warningMessages;                        //input warning messages

        /// <summary>
        /// Main and secondary point lists are replaced on each run by LoadMainAndSecondaryPoints,
        /// which appends the points of every object of a group in the order settings lists them.
        /// </summary>
        private List<Point> leftMainObjPoints;
        /// <summary>
        /// Reset to empty lists in LoadMainAndSecondaryPoints; LoadFillerObjects replaces them with
        /// fillers built from the user line lists when those lists have entries.
        /// </summary>
        private List<Constants.FillerObject> leftMainFillerObjects;
        private List<List<Point>> leftMainFillerContours;
        private List<Point> rightMainObjPoints;
        private List<Constants.FillerObject> rightMainFillerObjects;
        private List<List<Point>> rightMainFillerContours;
        private List<Point> leftSecObjPoints;
        private List<Point> leftSecInObjPoints;
        private List<Point> rightSecObjPoints;
        private List<Point> rightSecInObjPoints;
        /// <summary>
        /// Copied from settings at the end of LoadMainAndSecondaryPoints, so each run picks up the
        /// objects settings resolved from the current input.
        /// </summary>
        private ModelObject boundaryStartObject;
        private ModelObject boundaryEndObject;
        private ModelObject referenceSeamObject;
        /// <summary>
        /// Starts as an empty list in the constructor, assigned through the SlabLayoutDefinition
        /// property.
        /// </summary>
        private List<Constants.SlabDefinition> slabLayoutDefinitions;

        public bool useDefaultProcedure;

        /// <summary>
        /// Fallback slab built in the constructor from the settings class, profile thickness and
        /// width, with slabDirection true, position 1 and an empty column number list.
        /// </summary>
        private Constants.SlabDefinition defaultSlabDefinition;
        /// <summary>
        /// Result of FiligreeGeometry.SelectSlabDefinition over the five slab definitions in
        /// settings, with defaultSlabDefinition passed as its last argument.
        /// </summary>
        private Constants.SlabDefinition generatedSlabDefinition;

        /// <summary>
        /// The two line segments are created in the constructor, while their planes are initialised
        /// here at declaration.
        /// </summary>
        private LineSegment baseLine;
        private GeometricPlane baseLinePlane = new GeometricPlane();
        private LineSegment endBoundaryLine;
        private GeometricPlane endBoundaryPlane = new GeometricPlane();

        /// <summary>
        /// Part groups, corner points, fittings and the filigree and shape lists all start as empty
        /// lists in the constructor.
        /// </summary>
        private List<List<Part>> partGroups;
        private List<Point> cornerPointsA;
        private List<Point> cornerPointsB;

        private List<FiligreeObject> filigreeObjects;
        private List<Constants.ShapeStruct> mainShapes;
        private List<FiligreeObject> leftMiddleFiligrees;
        private List<Constants.ShapeStruct> primaryShapes;
        private List<FiligreeObject> rightMiddleFiligrees;
        private List<Constants.ShapeStruct> endShapes;

        private List<Fitting> fittings;

        private Constants.PointTolerance pointTolerance;
        private List<double> dimensions;

        /// <summary>
        /// The middle slab lengths start at zero and the two slab angles are copied from settings
        /// when the plugin is constructed.
        /// </summary>
        private double leftMiddleSlabLength;
        private double rightMiddleSlabLength;
        private double leftSlabAngle;
        private double rightSlabAngle;

        #endregion

        #region properties

        /// <summary>
        /// Left main contour point list
        /// </summary>
        public List<Point> LeftMainObjList
        {
            get { return leftMainObjPoints; }
            // The setter is private, so outside code can read the list but only this class can
            // replace it; LoadMainAndSecondaryPoints assigns a new list on each run, so a
            // reference taken earlier keeps the previous points.
            private set { leftMainObjPoints = value; }
        }
        
        /// <summary>
        /// Left main contour filler object point list
        /// </summary>
        public List<Constants.FillerObject> LeftMainFillerObjectList
        {
            get { return leftMainFillerObjects; }
            // Replaced wholesale by LoadFillerObjects rather than appended to, so its contents are
            // either the empty reset list or the latest CreateFillers result.
            private set { leftMainFillerObjects = value; }
        }

        /// <summary>
        /// Left main area opening point list
        /// </summary>
        public List<List<Point>> LeftMainFillerContourList
        {
            get { return leftMainFillerContours; }
            private set { leftMainFillerContours = value; }
        }
        
        /// <summary>
        /// Right main contour point list
        /// </summary>
        public List<Point> RightMainObjList
        {
            get { return rightMainObjPoints; }
            private set { rightMainObjPoints = value; }
        }
        
        /// <summary>
        /// Right main contour filler object point list
        /// </summary>
        public List<Constants.FillerObject> RightMainFillerObjectList
        {
            get { return rightMainFillerObjects; }
            private set { rightMainFillerObjects = value; }
        }
        
        /// <summary>
        /// Right main area opening point list
        /// </summary>
        public List<List<Point>> RightMainFillerContourList
        {
            get { return rightMainFillerContours; }
            private set { rightMainFillerContours = value; }
        }

        /// <summary>
        /// Left secondary point list
        /// </summary>
        public List<Point> LeftSecObjList
        {
            get { return leftSecObjPoints; }
            private set { leftSecObjPoints = value; }
        }
        
        /// <summary>
        /// Left secondary area opening point list
        /// </summary>
        public List<Point> LeftSecInObjList
        {
            get { return leftSecInObjPoints; }
            private set { leftSecInObjPoints = value; }
        }
        
        /// <summary>
        /// Right secondary point list
        /// </summary>
        public List<Point> RightSecObjList
        {
            get { return rightSecObjPoints; }
            private set { rightSecObjPoints = value; }
        }
        
        /// <summary>
        /// Right secondary area opening point list
        /// </summary>
        public List<Point> RightSecInObjList
        {
            get { return rightSecInObjPoints; }
            private set { rightSecInObjPoints = value; }
        }
        
        /// <summary>
        /// Boundary start object
        /// </summary>
        public ModelObject BoundaryStartObject
        {
            get { return boundaryStartObject; }
            // Holds whatever settings.BoundaryStart returned when LoadMainAndSecondaryPoints last
            // ran.
            private set { boundaryStartObject = value; }
        }
        
        /// <summary>
        /// Boundary end object
        /// </summary>
        public ModelObject BoundaryEndObject
        {
            get { return boundaryEndObject; }
            private set { boundaryEndObject = value; }
        }

        /// <summary>
        /// reference seam object beam/ controlline
        /// </summary>
        public ModelObject ReferenceSeamObject
        {
            get { return referenceSeamObject; }
            // Holds whatever settings.ReferenceSeam returned when LoadMainAndSecondaryPoints last
            // ran.
            private set { referenceSeamObject = value; }
        }
        
        /// <summary>
        /// Slab Layout Definition list
        /// </summary>
        public List<Constants.SlabDefinition> SlabLayoutDefinition
        {
            get { return slabLayoutDefinitions; }
            // Backed by slabLayoutDefinitions; the constructor assigns it an empty list through
            // this setter.
            private set { slabLayoutDefinitions = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Build ObnoLiaPlugin class
        /// </summary>
        /// <param name="data">Plugin data from Tekla Structures</param>
        public ObnoLiaPlugin(StructuresData data)
        {
            //Set variables
            settings = new PluginSettings(this, data);

            //initialize variables
            localization = new CSLocalization(ReportCodes.GetString(10060));

            // settings is built first in the constructor because the slab angles and both slab
            // definitions below read from it.
            model = new Model();   //Tekla model loading class

            // Both strings must start empty, because DefineInput decides failure and warnings by
            // comparing them with string.Empty.
            errorMessages = string.Empty;
            warningMessages = string.Empty;

            baseLine = new LineSegment();
            endBoundaryLine = new LineSegment();

            partGroups = new List<List<Part>>();
            cornerPointsA = new List<Point>();
            cornerPointsB = new List<Point>();

            fittings = new List<Fitting>();

            filigreeObjects = new List<FiligreeObject>();
            mainShapes = new List<Constants.ShapeStruct>();

            leftMiddleFiligrees = new List<FiligreeObject>();
            primaryShapes = new List<Constants.ShapeStruct>();

            rightMiddleFiligrees = new List<FiligreeObject>();
            endShapes = new List<Constants.ShapeStruct>();

            //Initialize tolerances
            InitializeTolerances();

            //Set default procedure slab start values
            leftMiddleSlabLength = 0;
            rightMiddleSlabLength = 0;

            leftSlabAngle = settings.LeftSlabAngle;
            rightSlabAngle = settings.RightSlabAngle;

            // The default slab that follows takes its profile as thickness text, then a separator
            // string, then width text, so a thickness of 60 and a width of 2400 give "60", the
            // separator, then "2400".
            SlabLayoutDefinition = new List<Constants.SlabDefinition>();

            //Define default procedure slab
            defaultSlabDefinition = new Constants.SlabDefinition
            {
                slabDirection = true,
                slabColumnNumberList = new List<int>(),
                slabAdjustmentType = Constants.SlabAdjustmentType.DefaultSlab,
                slabClass = settings.SlabClass,
                slabProfile = settings.SlabProfileThickness.ToString() + ReportCodes.GetString(3631) + settings.SlabProfileWidth.ToString(),
                slabPosition = 1,
                slabProfileWidth = settings.SlabProfileWidth,
            };

            //Default procedure slab
            generatedSlabDefinition = FiligreeGeometry.SelectSlabDefinition(settings.SlabDefinition1, settings.SlabDefinition2, settings.SlabDefinition3, settings.SlabDefinition4, settings.SlabDefinition5, defaultSlabDefinition);
        }

        #endregion

        #region Override DefineInput

        /// <summary>
        /// Called by Tekla to collect input. Identifiers go into inputDefinitions in pick order:
        /// four ArrayLists for the groups, then three single identifiers, so a group's position in
        /// the list follows that order. It returns null when any error was recorded and the list
        /// otherwise; in both cases the result is passed to settings.SetInput first.
        /// </summary>
        public override List<InputDefinition> DefineInput()
        {
            // A new list on each call, so input from an earlier call on this instance never
            // carries over into this one.
            inputDefinitions = new List<InputDefinition>();    //Initialize new input object list

            try
            {
                Picker picker = new Picker();

                //Selection hint added to the prompts
                string pickHint = localization.GetText(ReportCodes.GetString(3625));

                //Group1 --------------------------
                #region Group1 Link Definition list

                while (true)
                {
                    // The outer loop body ends with an unconditional break, so it runs once; the
                    // inner loop is also left on every path and lets any failed step stop the
                    // remaining picks with break.
                    string prompt = localization.GetText(ReportCodes.GetString(3668));

                    while (true)
                    {
                        //Get Selected modelobjectEnumerator
                        ModelObjectEnumerator modelObjectEnumerator = picker.PickObjects(Picker.PickObjectsEnum.PICK_N_OBJECTS, prompt + ReportCodes.GetString(3682) + pickHint);

                        //Obtain identifiers of the selected objects
                        ArrayList linkDef1 = SelectObjects(modelObjectEnumerator, settings.LeftMainObjects, settings.LeftMainNames, settings.LeftMainClasses, settings.LeftMainFilter);
                        // The group is added before its emptiness is checked, so a failed group
                        // still takes a slot; the whole list is then dropped anyway because the
                        // error makes DefineInput return null.
                        inputDefinitions.Add(new InputDefinition(linkDef1));

                        //Stop if no part is selected
                        if (linkDef1.Count == 0)
                        {
                            // An empty group ends the pick sequence at once, and the later groups
                            // are never prompted.
                            errorMessages = errorMessages + localization.GetText(ReportCodes.GetString(3708)) + ReportCodes.GetString(3728);
                            break;
                        }

                        // The right main group, then the two secondary groups, follow the same
                        // pattern: prompt, filter with that group's own settings, add, and stop
                        // when empty.
                        prompt = localization.GetText(ReportCodes.GetString(3730));

                        //Get Selected modelobjectEnumerator
                        modelObjectEnumerator = picker.PickObjects(Picker.PickObjectsEnum.PICK_N_OBJECTS, prompt + ReportCodes.GetString(3682) + pickHint);

                        ArrayList linkDef2 = SelectObjects(modelObjectEnumerator, settings.RightMainObjects, settings.RightMainNames, settings.RightMainClasses, settings.RightMainFilter);
                        inputDefinitions.Add(new InputDefinition(linkDef2));

                        //Stop if no part is selected
                        if (linkDef2.Count == 0)
                        {
                            errorMessages = errorMessages + localization.GetText(ReportCodes.GetString(3771)) + ReportCodes.GetString(3728);
                            break;
                        }

                        prompt = localization.GetText(ReportCodes.GetString(3822));

                        //Get Selected modelobjectEnumerator
                        modelObjectEnumerator = picker.PickObjects(Picker.PickObjectsEnum.PICK_N_OBJECTS, prompt + ReportCodes.GetString(3682) + pickHint);

                        //Obtain identifiers of the selected objects
                        ArrayList linkDef3 = SelectObjects(modelObjectEnumerator, settings.LeftSecondaryObjects, settings.LeftSecondaryNames, settings.LeftSecondaryClasses, settings.LeftSecondaryFilter);
                        inputDefinitions.Add(new InputDefinition(linkDef3));

                        //Stop if no part is selected
                        if (linkDef3.Count == 0)
                        {
                            errorMessages = errorMessages + localization.GetText(ReportCodes.GetString(3827)) + ReportCodes.GetString(3728);
                            break;
                        }

                        prompt = localization.GetText(ReportCodes.GetString(3362));

                        //Get Selected modelobjectEnumerator
                        modelObjectEnumerator = picker.PickObjects(Picker.PickObjectsEnum.PICK_N_OBJECTS, prompt + ReportCodes.GetString(3682) + pickHint);

                        //Obtain identifiers of the selected objects
                        ArrayList linkDef4 = SelectObjects(modelObjectEnumerator, settings.RightSecondaryObjects, settings.RightSecondaryNames, settings.RightSecondaryClasses, settings.RightSecondaryFilter);
                        inputDefinitions.Add(new InputDefinition(linkDef4));

                        //Stop if no part is selected
                        if (linkDef4.Count == 0)
                        {
                            errorMessages = errorMessages + localization.GetText(ReportCodes.GetString(3398)) + ReportCodes.GetString(3728);
                            break;
                        }

                        //first pick object
                        prompt = localization.GetText(ReportCodes.GetString(3440));
                        // The three single picks accept only a ControlLine, ContourPlate or Beam;
                        // any other type, or a null result, fails the is checks, records an error
                        // and ends the sequence.
                        ModelObject Mo = picker.PickObject(Picker.PickObjectEnum.PICK_ONE_OBJECT, prompt);

                        if (Mo is ControlLine || Mo is ContourPlate || Mo is Beam)
                        {
                            // Stored as a single-identifier InputDefinition, unlike the groups,
                            // which are stored as ArrayLists of identifiers.
                            inputDefinitions.Add(new InputDefinition(Mo.Identifier));

                            //second pick object
                            prompt = localization.GetText(ReportCodes.GetString(3500));
                            Mo = picker.PickObject(Picker.PickObjectEnum.PICK_ONE_OBJECT, prompt);

                            if (Mo is ControlLine || Mo is ContourPlate || Mo is Beam)
                            {
                                inputDefinitions.Add(new InputDefinition(Mo.Identifier));

                                //third pick object
                                prompt = localization.GetText(ReportCodes.GetString(3534));
                                Mo = picker.PickObject(Picker.PickObjectEnum.PICK_ONE_OBJECT, prompt);

                                if (Mo is ControlLine || Mo is ContourPlate || Mo is Beam)
                                {
                                    inputDefinitions.Add(new InputDefinition(Mo.Identifier));
                                    // All seven picks succeeded; leaving here adds no error,
                                    // though SelectObjects may already have added warnings.
                                    break;
                                }
                                else
                                {
                                    errorMessages = errorMessages + localization.GetText(ReportCodes.GetString(3579)) + ReportCodes.GetString(3728);
                                    break;
                                }
                            }
                            else
                            {
                                errorMessages = errorMessages + localization.GetText(ReportCodes.GetString(3104)) + ReportCodes.GetString(3728);
                                break;
                            }
                        }
                        else
                        {
                            errorMessages = errorMessages + localization.GetText(ReportCodes.GetString(3166)) + ReportCodes.GetString(3728);
                            break;
                        }
                    }
                    break;
                }
                #endregion Group1 Link Definition list
            }
            catch (Exception ex)
            {
                // Any exception inside the pick sequence, including a FormatException from a
                // non-numeric class token in SelectObjects, becomes an error message instead of
                // propagating.
                errorMessages = errorMessages + ex.Message + ReportCodes.GetString(3728);
            }

            // Errors take precedence over whatever was picked: the dialog is shown and
            // inputDefinitions becomes null, which also makes Run adopt the input Tekla passes in
            // if it later runs on this instance.
            if (errorMessages != string.Empty)
            {
                System.Windows.Forms.MessageBox.Show(errorMessages, ReportCodes.GetString(3190), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                inputDefinitions = null;
            }

            // Warnings are checked separately, so both dialogs can appear; a warning on its own
            // keeps the picked input.
            if (warningMessages != string.Empty)
            {
                System.Windows.Forms.MessageBox.Show(warningMessages, ReportCodes.GetString(3212), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }

            //Write inputfields to the settings
            settings.SetInput(inputDefinitions);

            return inputDefinitions;
        }

        #endregion

        #region Override Run

        /// <summary>
        /// Requests permission through cs_net_lib.Security, settles the input, loads geometry and
        /// then calls RunMain. It returns false only when an exception is thrown; a refused
        /// permission or incomplete input still returns true with nothing done.
        /// </summary>
        public override bool Run(List<InputDefinition> input)
        {

            try
            {
                // The program name and version strings are set on the instance from
                // Security.GetInstance before ObtainPermission is called, and its result decides
                // whether anything else runs.
                cs_net_lib.Security itemName = Security.GetInstance();
                itemName.SecretProgramNameString = ReportCodes.GetString(3204);
                itemName.SecretVersionNumberString = ReportCodes.GetString(3284);

                var boolean = itemName.ObtainPermission(true);

                if (boolean == true)
                {
                    //read input 
                    if (inputDefinitions == null)
                    {
                        // A null field means DefineInput did not run on this instance or ended
                        // with errors, so the list supplied by Tekla is used and handed to
                        // settings.
                        inputDefinitions = input;
                        settings.SetInput(inputDefinitions);
                    }

                    // Point loading and RunMain are skipped unless settings.IsInputComplete is
                    // true after SetInput.
                    if (settings.IsInputComplete)
                    {
                        //Get the geometry of the selected model objects
                        LoadMainAndSecondaryPoints();

                        RunMain();
                    }
                }

            }
            catch (Exception Exc)
            {
                // Any exception from the permission check, loading or RunMain ends the run here
                // with false.
                Exc.ToString();
                return false;
            }

            return true;
        }
        #endregion

        #region Get object string from ModelObjectEnumerator

        /// <summary>
        /// Either reads the picked objects from the enumerator or ignores it and queries the model,
        /// depending on selectionType, and returns an ArrayList of identifiers of the accepted
        /// types. Every case counts accepted objects and stops after the 95th, appending one
        /// warning, so the result never holds more than 95 entries. mainPartName and mainClass are
        /// used only by the name-and-class case, and filterName only by the named-filter case.
        /// </summary>
        private ArrayList SelectObjects(ModelObjectEnumerator modelObjectEnumerator, int selectionType, string mainPartName, string mainClass, string filterName)
        {
            ArrayList arrayList = new ArrayList();
            // Counts only accepted objects, so skipped objects of other types do not use up the 95
            // slots.
            int arrayCount = 0;

            switch (selectionType)
            {
                case SelectBeamsAndControlLines:
                    while (modelObjectEnumerator.MoveNext())
                    {
                        ModelObject mo = modelObjectEnumerator.Current;

                        // Mixed case: beams, polybeams, control lines and control points are all
                        // accepted; anything else is skipped without a message.
                        if (mo is Beam || mo is PolyBeam || mo is ControlLine || mo is ControlPoint)
                        {
                            arrayList.Add(mo.Identifier);
                            arrayCount++;
                        }

                        // Checked after each object rather than before adding, so the 95th
                        // accepted object is kept and enumeration stops right after it with the
                        // warning appended.
                        if (arrayCount == 95)
                        {
                            warningMessages = warningMessages + localization.GetText(ReportCodes.GetString(3286)) + ReportCodes.GetString(3728);
                            break;
                        }
                    }
                    break;
                // Only control points are accepted from the pick.
                case SelectControlPoints:
                    while (modelObjectEnumerator.MoveNext())
                    {
                        ModelObject mo = modelObjectEnumerator.Current;

                        if (mo is ControlPoint)
                        {
                            arrayList.Add(mo.Identifier);
                            arrayCount++;
                        }

                        if (arrayCount == 95)
                        {
                            warningMessages = warningMessages + localization.GetText(ReportCodes.GetString(3286)) + ReportCodes.GetString(3728);
                            break;
                        }
                    }
                    break;
                // Beams and polybeams only; plates and control objects in the pick are dropped.
                case SelectBeams:
                    while (modelObjectEnumerator.MoveNext())
                    {
                        ModelObject mo = modelObjectEnumerator.Current;
                        
                        if (mo is Beam || mo is PolyBeam)
                        {
                            arrayList.Add(mo.Identifier);
                            arrayCount++;
                        }

                        if (arrayCount == 95)   //-> max 95 selections to solve table header size
                        {
                            warningMessages = warningMessages + localization.GetText(ReportCodes.GetString(3286)) + ReportCodes.GetString(3728);
                            break;
                        }
                    }
                    break;
                // Only control lines are accepted from the pick.
                case SelectControlLines:
                    while (modelObjectEnumerator.MoveNext())
                    {
                        ModelObject mo = modelObjectEnumerator.Current;

                        if (mo is ControlLine)
                        {
                            arrayList.Add(mo.Identifier);
                            arrayCount++;
                        }

                        if (arrayCount == 95)
                        {
                            warningMessages = warningMessages + localization.GetText(ReportCodes.GetString(3286)) + ReportCodes.GetString(3728);
                            break;
                        }
                    }
                    break;
                // This case accepts beams and polybeams as well as contour plates.
                case SelectPlates:
                    while (modelObjectEnumerator.MoveNext())
                    {
                        ModelObject mo = modelObjectEnumerator.Current;

                        if (mo is Beam || mo is PolyBeam || mo is ContourPlate )
                        {
                            arrayList.Add(mo.Identifier);
                            arrayCount++;
                        }

                        if (arrayCount == 95)
                        {
                            warningMessages = warningMessages + localization.GetText(ReportCodes.GetString(3286)) + ReportCodes.GetString(3728);
                            break;
                        }
                    }
                    break;
                // Ignores the picked objects and asks a new Model for every object matching the
                // selection filter named filterName; only objects that are Beam are taken from it.
                case SelectNamedFilter:

                    foreach (ModelObject mo in new Model().GetModelObjectSelector().GetObjectsByFilterName(filterName))
                    {
                        if (mo is Beam)
                        {
                            arrayList.Add(mo.Identifier);
                            arrayCount++;
                        }

                        if (arrayCount == 95)
                        {
                            warningMessages = warningMessages + localization.GetText(ReportCodes.GetString(3286)) + ReportCodes.GetString(3728);
                            break;
                        }
                    }
                    break;
                // Also ignores the picked objects: it builds model-wide filters from the
                // space-separated name and class lists and keeps Beam and PolyBeam results.
                case SelectNameAndClass:
                    {
                        // With both lists empty no query runs, and the empty result makes
                        // DefineInput record an error for this group.
                        if (mainPartName == string.Empty && mainClass == string.Empty)
                        {
                            break;
                        }

                        Model m = new Model();
                        ModelObjectEnumerator modelEnumList = null;

                        // Each space-separated token becomes a Name IS_EQUAL condition joined with
                        // OR, so "B1 B2" matches parts named exactly B1 or exactly B2.
                        if (mainPartName != string.Empty )
                        {
                            Tekla.Structures.Filtering.Categories.PartFilterExpressions.Name nameExpression = new Tekla.Structures.Filtering.Categories.PartFilterExpressions.Name();            //Expression
                            Tekla.Structures.Filtering.BinaryFilterExpressionCollection binaryFilterExpressionCollection = new Tekla.Structures.Filtering.BinaryFilterExpressionCollection();  //Expression item collection

                            //Split string by spaces
                            string[] mainName = mainPartName.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                            // A string of only spaces yields no tokens, leaves modelEnumList null
                            // and so behaves as if no name was given.
                            if (mainName.Length != 0)
                            {
                                for (int i = 0; i < mainName.Length; ++i)
                                {
                                    Tekla.Structures.Filtering.StringConstantFilterExpression stringConstantFilterExpression = new Tekla.Structures.Filtering.StringConstantFilterExpression(mainName[i]); //String
                                    Tekla.Structures.Filtering.BinaryFilterExpression binaryFilterExpression1 = new Tekla.Structures.Filtering.BinaryFilterExpression(nameExpression, Tekla.Structures.Filtering.StringOperatorType.IS_EQUAL, stringConstantFilterExpression);
                                    binaryFilterExpressionCollection.Add(new Tekla.Structures.Filtering.BinaryFilterExpressionItem(binaryFilterExpression1, Tekla.Structures.Filtering.BinaryFilterOperatorType.BOOLEAN_OR));
                                }

                                modelEnumList = m.GetModelObjectSelector().GetObjectsByFilter(binaryFilterExpressionCollection);
                            }
                        }

                        if (mainClass != string.Empty)
                        {
                            Tekla.Structures.Filtering.Categories.PartFilterExpressions.Class classExpression = new Tekla.Structures.Filtering.Categories.PartFilterExpressions.Class();            //Expression
                            Tekla.Structures.Filtering.BinaryFilterExpressionCollection binaryFilterExpressionCollection = new Tekla.Structures.Filtering.BinaryFilterExpressionCollection();  //Expression item collection

                            //Split string by spaces
                            string[] mainClassArray = mainClass.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                            if (mainClassArray.Length != 0)
                            {
                                for (int i = 0; i < mainClassArray.Length; ++i)
                                {
                                    // Tokens are parsed with int.Parse, so "3 7" gives class 3 OR
                                    // class 7, while a token such as "3a" throws FormatException,
                                    // which the catch in DefineInput turns into an error.
                                    Tekla.Structures.Filtering.NumericConstantFilterExpression numericConstantFilterExpression = new Tekla.Structures.Filtering.NumericConstantFilterExpression(int.Parse(mainClassArray[i])); //Number
                                    Tekla.Structures.Filtering.BinaryFilterExpression binaryFilterExpression1 = new Tekla.Structures.Filtering.BinaryFilterExpression(classExpression, Tekla.Structures.Filtering.NumericOperatorType.IS_EQUAL, numericConstantFilterExpression);
                                    binaryFilterExpressionCollection.Add(new Tekla.Structures.Filtering.BinaryFilterExpressionItem(binaryFilterExpression1, Tekla.Structures.Filtering.BinaryFilterOperatorType.BOOLEAN_OR));
                                }

                                ModelObjectEnumerator modelObjectEnumeratorClass = m.GetModelObjectSelector().GetObjectsByFilter(binaryFilterExpressionCollection);

                                //Vergelijk lijsten
                                if (modelEnumList != null)
                                {
                                    // Both criteria given: each Beam or PolyBeam from the name
                                    // results is kept only if Equals finds it in the class
                                    // results, which are reset and rescanned for every candidate.
                                    foreach (ModelObject modelObject in modelEnumList)
                                    {
                                        if ( modelObject is Beam || modelObject is PolyBeam)
                                        {
                                            modelObjectEnumeratorClass.Reset();
                                            foreach (ModelObject modelObjectClass in modelObjectEnumeratorClass)
                                            {
                                                if (modelObject.Equals(modelObjectClass))
                                                {
                                                    arrayList.Add(modelObject.Identifier);
                                                    arrayCount++;
                                                    break;
                                                }
                                            }
                                        }

                                        if (arrayCount == 95)   //-> max 95 selections to solve table header size
                                        {
                                            warningMessages = warningMessages + localization.GetText(ReportCodes.GetString(3286)) + ReportCodes.GetString(3728);
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Class criterion only: the class results go straight to the
                                    // step below.
                                    modelEnumList = modelObjectEnumeratorClass;
                                }
                            }
                        }

                        // Fills the result from modelEnumList whenever nothing has been collected
                        // yet, which is how the single-criterion case produces its Beam and
                        // PolyBeam identifiers.
                        if (arrayList.Count == 0 && modelEnumList != null)
                        {
                            foreach (ModelObject mo in modelEnumList)
                            {
                                if (mo is Beam || mo is PolyBeam)
                                {
                                    arrayList.Add(mo.Identifier);
                                    arrayCount++;
                                }

                                if (arrayCount == 95)   //-> max 95 selections to solve table header size
                                {
                                    warningMessages = warningMessages + localization.GetText(ReportCodes.GetString(3286)) + ReportCodes.GetString(3728);
                                    break;
                                }
                            }
                        }
                    }
                    break;
                // Unknown selection types return an empty list.
                default:
                    break;
            }

            return arrayList;
        }
        #endregion

        #region Read selected model objects

        /// <summary>
        /// Rebuilds the main and secondary point lists from the objects resolved by settings. For
        /// each main side the selected object list comes first; the userMainUpperLine (left) or
        /// userMainLowerLine (right) objects are used only when that list is empty, and if both are
        /// empty the side stays an empty list. Secondary sides have no such fallback. Both filler
        /// lists are reset to empty here.
        /// </summary>
        private void LoadMainAndSecondaryPoints()
        {
            //Left main points
            LeftMainObjList = new List<Point>();
            LeftMainFillerObjectList = new List<Constants.FillerObject>();

            if (settings.LeftMainObjectList.Count > 0)
            {
                for (int i = 0; i < settings.LeftMainObjectList.Count; i++)
                {
                    // Points of all objects are concatenated in list order, so two objects giving
                    // 2 and 3 points yield a 5-point list with the first object's points first.
                    LeftMainObjList.AddRange(FiligreeGeometry.GetObjectPoints(settings.LeftMainObjectList[i]));
                }
            }
            else if (settings.userMainUpperLine.Count > 0)
            {
                for (int i = 0; i < settings.userMainUpperLine.Count; i++)
                {
                    LeftMainObjList.AddRange(FiligreeGeometry.GetObjectPoints(settings.userMainUpperLine[i]));
                }
            }

            //Right main points
            RightMainObjList = new List<Point>();
            RightMainFillerObjectList = new List<Constants.FillerObject>();

            if (settings.RightMainObjectList.Count > 0)
            {
                for (int i = 0; i < settings.RightMainObjectList.Count; i++)
                {
                    RightMainObjList.AddRange(FiligreeGeometry.GetObjectPoints(settings.RightMainObjectList[i]));
                }
            }
            else if (settings.userMainLowerLine.Count > 0)
            {
                for (int i = 0; i < settings.userMainLowerLine.Count; i++)
                {
                    RightMainObjList.AddRange(FiligreeGeometry.GetObjectPoints(settings.userMainLowerLine[i]));
                }
            }

            //Left secondary points
            LeftSecObjList = new List<Point>();

            if (settings.LeftSecondaryObjectList.Count > 0)
            {
                for (int i = 0; i < settings.LeftSecondaryObjectList.Count; i++)
                {
                    LeftSecObjList.AddRange(FiligreeGeometry.GetObjectPoints(settings.LeftSecondaryObjectList[i]));
                }
            }

            //Right secondary points
            RightSecObjList = new List<Point>();

            if (settings.RightSecondaryObjectList.Count > 0)
            {
                for (int i = 0; i < settings.RightSecondaryObjectList.Count; i++)
                {
                    RightSecObjList.AddRange(FiligreeGeometry.GetObjectPoints(settings.RightSecondaryObjectList[i]));
                }
            }

            //Boundary and reference objects
            BoundaryStartObject = settings.BoundaryStart;
            // Copied together with BoundaryStart, so each call refreshes all three single objects
            // from settings.
            BoundaryEndObject = settings.BoundaryEnd;
            ReferenceSeamObject = settings.ReferenceSeam;
        }

        /// <summary>
        /// Builds filler objects from the user line lists when they have entries and otherwise
        /// leaves the filler lists as they are. It must run after LoadMainAndSecondaryPoints,
        /// because that method resets both filler lists to empty.
        /// </summary>
        private void LoadFillerObjects()
        {
            if (settings.userMainUpperLine.Count > 0)
            {
                LeftMainFillerObjectList = FiligreeGeometry.CreateFillers(settings.userMainUpperLine);
            }

            if (settings.userMainLowerLine.Count > 0)
            {
                RightMainFillerObjectList = FiligreeGeometry.CreateFillers(settings.userMainLowerLine);
            }
        }

        #endregion

    }
}
