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

        private double brc, brd, bre, brf, brg, brh;
        public double bri;
        public int brj;
        public double brk;
        public int brl, brm, brn, bro;
        public string brp, brq, brr;
        public int brs;
        public string brt, bru, brv;
        public int brw;
        public string brx, bry, brz;
        public int bsa;
        public string bsb, bsc, bsd;
        public int bse, bsf;
        public string bsg, bsh;
        public int bsi, bsj;
        public string bsk, bsl, bsm, bsn, bso, bsp, bsq, bsr, bss, bst;
        private double bsu;
        private int bsv;
        public string bsw;
        public int bsx, bsy;
        private double bsz, bta, btb;
        private Constants.SlabRightAnglesShape btc;
        private double btd;
        public Constants.SlabDefinition bte, btf, btg, bth, bti;
        public List<string> btj;
        public List<double> btk;
        public List<string> btl;
        public List<double> btm;
        public List<string> btn;
        public List<double> bto;
        public int btp;
        public string btq, btr, bts;
        public int btt, btu;
        public string btv, btw, btx, bty;
        public int btz, bua;
        public string bub, buc, bud;
        public int bue, buf;
        public string bug, buh, bui, buj;
        public int buk, bul;

        //Picked input
        public bool bum;
        public List<ModelObject> bup = new List<ModelObject>();
        public List<Part> buq = new List<Part>();
        public List<Part> bur = new List<Part>();
        public List<ModelObject> bus = new List<ModelObject>();
        public List<ModelObject> but = new List<ModelObject>();
        public List<ModelObject> buu = new List<ModelObject>();
        public ModelObject buv, buw, bux;

        #endregion

        #region Other names of the same values

        public double aSecFmin => brc;
        public double aSecInFmin => brd;
        public double aMainFmin => bre;
        public double dMainFplus => brf;
        public double dSecInFplus => brg;
        public double dSecFplus => brh;
        public double Filler_Side__Keep_Mid_Left1_Contour => brd;
        public double Filler_Side__Keep_Main_Left_Contour => bre;
        public double Filler_Side__Keep_Main_Right_Contour => brf;
        public double Filler_Side__Keep_Mid_Right1_Contour => brg;
        public int useMiddleLeftSlabInput => brm;
        public int useMiddleRightSlabInput => brn;
        public int userMainUpperLineType => brs;
        public int userMainLowerLineType => brw;
        public int SlabProfileThickness => bse;
        public string SlabPrefix => bsg;
        public string SlabPrefix2 => bsh;
        public int SlabStartNum => bsi;
        public int SlabStartNum2 => bsj;
        public string SlabMaterial => bsk;
        public string SlabName => bsl;
        public string SlabClass => bsm;
        public string SlabComment => bsn;
        public string SlabComment2 => bso;
        public string SlabFinish => bsp;
        public string SlabUserField1 => bsq;
        public string SlabUserField2 => bsr;
        public string SlabUserField3 => bss;
        public string SlabUserField4 => bst;
        public double Spacing => bsu;
        public double Main_Column__spacer_between_slabs => bsu;
        public int filigreeType => bsv;
        public int beamSide => bsv;
        public string SlabBeamPrefix => bsw;
        public int groupSameShapes => bsy;
        public int shapeRefreshing => bsy;
        public double UnifyBiggerTolerance => bsz;
        public double UnifySmallerTolerance => bta;
        public double filigreeGap => btb;
        public Constants.SlabRightAnglesShape slabShape => btc;
        public double angleForShape => btd;
        public Constants.SlabDefinition SlabDefinition1 => bte;
        public Constants.SlabDefinition SlabDefinition2 => btf;
        public Constants.SlabDefinition SlabDefinition3 => btg;
        public Constants.SlabDefinition SlabDefinition4 => bth;
        public Constants.SlabDefinition SlabDefinition5 => bti;
        public Constants.SlabDefinition SlabAlteration1 => bte;
        public Constants.SlabDefinition SlabAlteration2 => btf;
        public Constants.SlabDefinition SlabAlteration3 => btg;
        public Constants.SlabDefinition SlabAlteration4 => bth;
        public Constants.SlabDefinition SlabAlteration5 => bti;
        public int createLeftBeam => btp;
        public int createRightBeam => bua;
        //border beam along the middle slab when there is one, else along the main slab
        public int leftBeamPosition => brm == 1 ? 1 : 0;
        public int rightBeamPosition => brn == 1 ? 1 : 0;
        //border beams lie on the slab top when the border position is front
        public double beamOffset => bse;
        public int beamOffsetType => bul;
        public List<Part> userMainUpperLine => buq;
        public List<Part> userMainLowerLine => bur;

        #endregion

        public PluginSettings(ObnoLiaPlugin plugin, StructuresData data)
        {
            brc = data.LeftLeftDist; brd = data.LeftRightDist; bre = data.MainLeftDist;
            brf = data.MainRightDist; brg = data.RightLeftDist; brh = data.RightRightDist;
            bri = data.LeftSlabAngle; brj = data.LeftSlabAngleType;
            brk = data.RightSlabAngle; brl = data.RightSlabAngleType;
            brm = data.MainLeftSlab; brn = data.MainRightSlab;
            bro = data.LeftSecondaryObjects; brp = data.LeftSecondaryClasses; brq = data.LeftSecondaryNames; brr = data.LeftSecondaryFilter;
            brs = data.LeftMainObjects; brt = data.LeftMainClasses; bru = data.LeftMainNames; brv = data.LeftMainFilter;
            brw = data.RightMainObjects; brx = data.RightMainClasses; bry = data.RightMainNames; brz = data.RightMainFilter;
            bsa = data.RightSecondaryObjects; bsb = data.RightSecondaryClasses; bsc = data.RightSecondaryNames; bsd = data.RightSecondaryFilter;
            bse = data.SlabProfileThickness; bsf = data.SlabProfileWidth;
            bsg = data.SlabPrefix; bsh = data.SlabPrefix2; bsi = data.SlabStartNum; bsj = data.SlabStartNum2;
            bsk = data.SlabMaterial; bsl = data.SlabName; bsm = data.SlabClass;
            bsn = data.SlabComment; bso = data.SlabComment2; bsp = data.SlabFinish;
            bsq = data.SlabUserField1; bsr = data.SlabUserField2; bss = data.SlabUserField3; bst = data.SlabUserField4;
            bsu = data.PlayBetweenSlabs; bsv = data.SlabType; bsw = data.SlabBeamPrefix; bsx = data.SlabJoin;
            bsy = data.UnifySlabs; bsz = data.UnifyBiggerTolerance; bta = data.UnifySmallerTolerance; btb = data.UnifyAngleTolerance;
            btc = Constants.GetSlabRightAnglesType(data.RightAnglesStart, Constants.SlabRightAnglesShape.PerpendicularHalfPosition);
            btd = data.RightAnglesShapeStartValue;

            //only the first rest slab row counts
            bool wasAdjustRest = false;
            bte = GetSlabDefinition(data.SlabDirection1, data.SlabColumnNumberList1, data.SlabAdjustmentType1, data.SlabProfile1, data.SlabProfileWidth1, data.SlabPosition1, data.SlabClass1, ref wasAdjustRest);
            btf = GetSlabDefinition(data.SlabDirection2, data.SlabColumnNumberList2, data.SlabAdjustmentType2, data.SlabProfile2, data.SlabProfileWidth2, data.SlabPosition2, data.SlabClass2, ref wasAdjustRest);
            btg = GetSlabDefinition(data.SlabDirection3, data.SlabColumnNumberList3, data.SlabAdjustmentType3, data.SlabProfile3, data.SlabProfileWidth3, data.SlabPosition3, data.SlabClass3, ref wasAdjustRest);
            bth = GetSlabDefinition(data.SlabDirection4, data.SlabColumnNumberList4, data.SlabAdjustmentType4, data.SlabProfile4, data.SlabProfileWidth4, data.SlabPosition4, data.SlabClass4, ref wasAdjustRest);
            bti = GetSlabDefinition(data.SlabDirection5, data.SlabColumnNumberList5, data.SlabAdjustmentType5, data.SlabProfile5, data.SlabProfileWidth5, data.SlabPosition5, data.SlabClass5, ref wasAdjustRest);

            btj = FiligreeGeometry.ParseStrings(data.cutoutClass1);
            btk = FiligreeGeometry.ParseDoubles(data.cutoutOffset1);
            btl = FiligreeGeometry.ParseStrings(data.cutoutClass2);
            btm = FiligreeGeometry.ParseDoubles(data.cutoutOffset2);
            btn = FiligreeGeometry.ParseStrings(data.cutoutClass3);
            bto = FiligreeGeometry.ParseDoubles(data.cutoutOffset3);

            btp = data.LeftBorder; btq = data.LeftBorderProfile; btr = data.LeftBorderPrefix; bts = data.LeftBorderPrefix2;
            btt = data.LeftBorderStartNum; btu = data.LeftBorderStartNum2; btv = data.LeftBorderName; btw = data.LeftBorderClass;
            btx = data.LeftBorderComment; bty = data.LeftBorderFinish; btz = data.LeftBorderRotation;
            bua = data.RightBorder; bub = data.RightBorderProfile; buc = data.RightBorderPrefix; bud = data.RightBorderPrefix2;
            bue = data.RightBorderStartNum; buf = data.RightBorderStartNum2; bug = data.RightBorderName; buh = data.RightBorderClass;
            bui = data.RightBorderComment; buj = data.RightBorderFinish; buk = data.RightBorderRotation;
            bul = data.BorderPosition;
        }

        //Slab direction 0 = end direction (true), 1 = start direction
        private static Constants.SlabDefinition GetSlabDefinition(int direction, string columns, int adjustment, string profile, double width, int position, string slabClass, ref bool wasAdjustRest)
        {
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
        public void amd(List<InputDefinition> input)
        {
            bup.Clear(); buq.Clear(); bur.Clear(); bus.Clear(); but.Clear(); buu.Clear();
            ModelObject[] single = new ModelObject[3];
            List<ModelObject>[] groups = { bup, bus, but, buu };
            Model model = new Model();

            for (int i = 0; input != null && i < input.Count && i < 7; i++)
            {
                object value = input[i].GetInput();
                foreach (object id in value as ArrayList ?? new ArrayList { value })
                {
                    ModelObject mo = id is Identifier ? model.SelectModelObject((Identifier)id) : null;
                    if (mo == null)
                        continue;
                    if (i >= 4)
                        single[i - 4] = mo;
                    else if (i < 2 && (i == 0 ? brs : brw) == 6)
                    {
                        if (mo is Part)
                            (i == 0 ? buq : bur).Add((Part)mo);
                    }
                    else
                        groups[i].Add(mo);
                }
            }

            buv = single[0];
            buw = single[1];
            bux = single[2];
            bum = input != null && input.Count == 7 && bup.Count + buq.Count > 0 && bus.Count + bur.Count > 0 &&
                  buv != null && buw != null && bux != null && (brm != 1 || but.Count > 0) && (brn != 1 || buu.Count > 0);
        }
    }
}
