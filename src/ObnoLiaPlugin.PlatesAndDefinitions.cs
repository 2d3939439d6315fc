/*
 * Builds slab plates from contour points and prepares state used elsewhere in the plugin.
 * CreatePlate turns a point list into a ContourPlate whose name, class, profile, material,
 * numbering and finish come from the settings, inserts it into the model, and only then writes
 * user properties and commits them with Modify. InitializeTolerances resets the shared
 * pointTolerance and dimensions fields from the unify tolerance settings. SelectSlabDefinition
 * picks the slab definition for a given height line and side. The two secondary-point helpers
 * append copies of points to the left and right point lists held on the plugin instance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;

using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Model.Operations;
using Tekla.Structures.Plugins;
using Tekla.Structures.Filtering;
using Tekla.Structures.Filtering.Categories;
using Tekla.Structures.ModelInternal;
using Tekla.Structures.Catalogs;


namespace ObnoLia
{
    public partial class ObnoLiaPlugin : PluginBase
    {
//==============================================================================================================================================================================
        // product of CreateSlabGeo: slab contour point list
        private bool CreatePlate(List<Point> contourPoints, out ContourPlate slab, bool alwaysBottom)
        {
            // The out parameter is assigned before anything can fail, so callers get a
            // ContourPlate object even when the method returns false; in that case it was never
            // inserted.
            slab = new ContourPlate();
            slab.Name = this.settings.SlabName;

            slab.Class = this.settings.SlabClass;

            // The profile string is built from the thickness setting; a thickness of 200 gives
            // "H200".
            slab.Profile.ProfileString = "H" + this.settings.SlabProfileThickness.ToString();
            slab.Material.MaterialString = this.settings.SlabMaterial;

            slab.PartNumber.Prefix = this.settings.SlabPrefix;
            slab.PartNumber.StartNumber = this.settings.SlabStartNum;

            slab.AssemblyNumber.Prefix = this.settings.SlabPrefix2;
            slab.AssemblyNumber.StartNumber = this.settings.SlabStartNum2;

            slab.Finish = this.settings.SlabFinish;
            // Depth is FRONT unless alwaysBottom is set, in which case it is switched to BEHIND
            // below.
            slab.Position.Depth = Position.DepthEnum.FRONT;

            // This assignment comes after the one from SlabPrefix, so the part number prefix the
            // slab carries is SlabBeamPrefix.
            slab.PartNumber.Prefix = this.settings.SlabBeamPrefix;

            if (alwaysBottom)
            {
                slab.Position.Depth = Position.DepthEnum.BEHIND;
            }

            // insert the contour points
            for (int i = 0; i < contourPoints.Count; i++)
            {
                 // Points are added in list order with no chamfer, so the list must already
                 // describe the contour in sequence.
                 slab.AddContourPoint(new ContourPoint(contourPoints[i], null));
            }

            // User properties are attached only after a successful Insert; if Insert fails,
            // nothing else is set and false is returned.
            if (slab.Insert())
            {
                // creation of user properties
                if (this.settings.SlabComment != string.Empty)
                {
                    // Each user property is written only when its setting differs from the empty
                    // string, so blank settings leave that property unset.
                    slab.SetUserProperty("COMMENT", this.settings.SlabComment);
                }
                if (this.settings.SlabComment2 != string.Empty)
                {
                    slab.SetUserProperty("COMMENT_1", this.settings.SlabComment2);
                }
                if (this.settings.SlabUserField1 != string.Empty)
                {
                    slab.SetUserProperty("USER_FIELD_1", this.settings.SlabUserField1);
                }
                if (this.settings.SlabUserField2 != string.Empty)
                {
                    slab.SetUserProperty("USER_FIELD_2", this.settings.SlabUserField2);
                }
                if (this.settings.SlabUserField3 != string.Empty)
                {
                    slab.SetUserProperty("USER_FIELD_3", this.settings.SlabUserField3);
                }
                if (this.settings.SlabUserField4 != string.Empty)
                {
                    slab.SetUserProperty("USER_FIELD_4", this.settings.SlabUserField4);
                }
                // Modify commits the user properties set above to the already inserted plate.
                slab.Modify();
                return true; // slab created
            }

            // slab failed to create
            return false;
        }


//==============================================================================================================================================================================
        // initializes the point tolerances and the dimension list
        private void InitializeTolerances()
        {
            // A new tolerance object replaces the shared field on every call, so values from an
            // earlier run do not carry over.
            pointTolerance = new Constants.PointTolerance();
            pointTolerance.maxSmallerTolerance = this.settings.UnifySmallerTolerance;
            pointTolerance.maxBiggerTolerance = this.settings.UnifyBiggerTolerance;

            // The list is rebuilt with exactly four entries, each equal to UnifyBiggerTolerance;
            // with a bigger tolerance of 5 it becomes [5, 5, 5, 5].
            dimensions = new List<double>();
            for (int i = 0; i < 4; i++)
            {
                dimensions.Add(this.settings.UnifyBiggerTolerance);
            }
        }

//==============================================================================================================================================================================
        // this SlabDefinition procedure alters slab parameters per line
        private Constants.SlabDefinition SelectSlabDefinition(int heightLineNumber, bool leftSlab)
        {
            // with the default procedure the default settings are returned
            if (useDefaultProcedure)
            {
                // When useDefaultProcedure is set, no alteration set is examined, whatever line
                // number or side is passed.
                return defaultSlabDefinition; // default
            }

            if (this.settings.SlabAlteration1.slabDirection == leftSlab && this.settings.SlabAlteration1.slabColumnNumberList.Contains(heightLineNumber))
            {
                return this.settings.SlabAlteration1;
            }

            else if (this.settings.SlabAlteration2.slabDirection == leftSlab && this.settings.SlabAlteration2.slabColumnNumberList.Contains(heightLineNumber))
            {
                return this.settings.SlabAlteration2;
            }
            else if (this.settings.SlabAlteration3.slabDirection == leftSlab && this.settings.SlabAlteration3.slabColumnNumberList.Contains(heightLineNumber))
            {
                return this.settings.SlabAlteration3;
            }
            else if (this.settings.SlabAlteration4.slabDirection == leftSlab && this.settings.SlabAlteration4.slabColumnNumberList.Contains(heightLineNumber))
            {
                return this.settings.SlabAlteration4;
            }
            else if (this.settings.SlabAlteration5.slabDirection == leftSlab && this.settings.SlabAlteration5.slabColumnNumberList.Contains(heightLineNumber))
            {
                return this.settings.SlabAlteration5;
            }

            // No set matched both the side and the line number, so the default definition applies.
            return defaultSlabDefinition; // default
        }

//==============================================================================================================================================================================
        // adds a point to the left secondary object point list
        private void AddLeftSecondaryPoint(Point P)
        {
            // A new Point built from P is stored rather than P itself, so later changes to the
            // caller's point do not alter the stored entry.
            this.LeftSecInObjList.Add(new Point(P));
        }
//==============================================================================================================================================================================
        // adds a point to the right secondary object point list
        private void AddRightSecondaryPoint(Point P)
        {
            // Same copying rule as the left list, applied to the right secondary points.
            this.RightSecInObjList.Add(new Point(P));
        }
        //==============================================================================================================================================================================
    }
}
