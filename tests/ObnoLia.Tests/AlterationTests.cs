using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Xunit;

namespace ObnoLia.Tests
{
	public class AlterationTests
	{
		// Set 1 alters the 2nd slab of its direction: profile 80*1000 (width 1000) in a slot of 1200, class 9.
		const string Set = "slabNumList1=2;slabProfile1=80*1000;slabProfWidth1=1200;slabClass1=9;slabDirection1=";
		/// <summary>
		/// Only the left border gets naming, numbering, class, comment and finish; the right one
		/// has just its profile and name, which the border test relies on.
		/// </summary>
		const string Borders = "leftBorder=1;leftBorderProf=100*200;leftBorderPrefix=LB;leftBorderPrefix2=LBA;leftBorStartNum=5;leftBorStartNum2=6;" +
			"leftBorderName=LEFTB;leftBorderClass=11;leftBorderComnt=hello;leftBorderFinish=PAINT;rightBorder=1;rightBorderProf=120*150;rightBorderName=RIGHTB";
		// The sample with a column (line 10, class 20) through the slab between X 2395 and 4795.
		static readonly string Column = File.ReadAllText(Path.Combine(TestHost.Sample, "model.txt")) + "\nBeam COLUMN 20 400*400 C30/37 3000,4000,-3000 3000,4000,3000";

		// Main beams 8 m apart, the left one rising by the given amount over its 10 m; picks "1/2/3/4/5/6/7".
		static string Rising(int rise)
		{
			return "Beam L 3 300*300 C30/37 0,8000,0 10000," + (8000 + rise) + ",0\nBeam R 3 300*300 C30/37 0,0,0 10000,0,0\n" +
				"Beam S 4 200*200 C30/37 0,6500,0 10000," + (6500 + rise) + ",0\nBeam S 4 200*200 C30/37 0,1500,0 10000,1500,0\n" +
				"ControlLine 0,0,0 0,9000,0\nControlLine 10000,0,0 10000,9000,0\nControlLine 4800,0,0 4800,9000,0";
		}

		static double[] XRange(Part part)
		{
			Solid solid = part.GetSolid();
			return new[] { solid.MinimumPoint.X, solid.MaximumPoint.X };
		}

		static void Near(double expected, double actual)
		{
			// This allows a tolerance of 1 mm either way, for geometry that comes out of sloped
			// lines.
			Assert.InRange(actual, expected - 1, expected + 1);
		}

		// The slab starting at X: the top (largest Y) of its solid at its two ends, then its bottom.
		static double[] Ends(List<Part> slabs, double minX)
		{
			// Single throws unless exactly one slab has its minimum X within 1 mm of minX.
			List<Point> points = cs_net_lib.Intersect.GetPartFacesPoints(slabs.Single(p => System.Math.Abs(XRange(p)[0] - minX) < 1), Solid.SolidCreationTypeEnum.NORMAL).SelectMany(l => l).ToList();
			double maxX = points.Max(p => p.X);
			// End points are those within 1 mm of the smallest and largest X.
			return new[] { points.Where(p => p.X < minX + 1).Max(p => p.Y), points.Where(p => p.X > maxX - 1).Max(p => p.Y), points.Min(p => p.Y) };
		}

		// The hole in a slab at mid-thickness: min X, max X, min Y, max Y (none: empty).
		static double[] Hole(Part slab)
		{
			// The cut is at Z 30, half of the 60 mm slab thickness (Z 0..60), so a hole shows as
			// an inner loop of the section.
			IEnumerator polygons = slab.GetSolid().IntersectAllFaces(new Point(0, 0, 30), new Point(1, 0, 30), new Point(0, 1, 30));
			while (polygons.MoveNext())
				foreach (ArrayList loop in ((ArrayList)polygons.Current).Cast<ArrayList>().Skip(1))
				{
					List<Point> points = loop.Cast<Point>().ToList();
					return new[] { points.Min(p => p.X), points.Max(p => p.X), points.Min(p => p.Y), points.Max(p => p.Y) };
				}
			return new double[0];
		}

		[Fact]
		public void AlterationSetGivesItsColumnTheSetsProfileAndClass()
		{
			List<Part> slabs = new TestHost(Set + "0;slabAdjustType1=1").Run();
			Part altered = Assert.Single(slabs, p => p.Class == "9");
			Assert.Equal("80*1000", altered.Profile.ProfileString);
			// The slab before the set keeps 0..2400, and the layout goes on after the altered slab
			// (class 7 from X 3620).
			Assert.Equal(new[] { 2510.0, 3510 }, XRange(altered));
			Assert.Equal(new[] { 0.0, 2400 }, XRange(slabs.Single(p => XRange(p)[0] < 1)));
			Assert.Contains(slabs, p => p.Class == "7" && XRange(p)[0] == 3620);
		}

		[Theory]
		[InlineData(0, 2, 0, 2610, 3610)] // cut left: the profile's 1000 at the slot's right side
		[InlineData(0, 3, 0, 2410, 3410)] // cut right
		[InlineData(0, 4, 0, 2510, 3510)] // cut both: centred
		[InlineData(1, 2, 0, 6390, 7390)] // start direction: counted back from the end boundary
		[InlineData(0, 1, 1, 2970, 3050)] // position 1 (TOP) turns the profile
		public void AdjustmentTypePlacesTheAlteredSlabInItsSlot(int direction, int type, int position, double minX, double maxX)
		{
			List<Part> slabs = new TestHost(Set + direction + ";slabAdjustType1=" + type + ";slabPosition1=" + position).Run();
			Assert.Equal(new[] { minX, maxX }, XRange(Assert.Single(slabs, p => p.Class == "9")));
		}

		[Theory]
		[InlineData(0, 5, 9500)]
		[InlineData(0, 6, 10140)]
		[InlineData(0, 7, 9820)]
		[InlineData(1, 5, 500)]
		[InlineData(1, 6, -140)]
		[InlineData(1, 7, 180)]
		public void RestSlabFillsTheRestUpToTheBoundary(int direction, int type, double lineX)
		{
			// List1=5 alters the last slab of the direction, so the slab count stays 5.
			List<Part> slabs = new TestHost(Set.Replace("List1=2", "List1=5") + direction + ";slabAdjustType1=" + type).Run();
			Beam rest = (Beam)Assert.Single(slabs, p => p.Class == "9");
			Assert.Equal(5, slabs.Count);
			// The start point is compared to one decimal place.
			Assert.Equal(lineX, rest.StartPoint.X, 1);
			// The rest slab is 360 wide: 9640..10000 at the end boundary, 0..360 at the start.
			Assert.Equal(direction == 0 ? new[] { 9640.0, 10000 } : new[] { 0.0, 360 }, XRange(rest));
		}

		[Theory]
		[InlineData("slabAdjustType1=1;slabProfile1=80*1000;slabClass1=9")]
		[InlineData("slabNumList1=2;slabProfile1=80*1000;slabClass1=9")]
		public void EmptySetChangesNothing(string set)
		{
			// Each set lacks either slabNumList1 or slabAdjustType1, so its layout must equal the
			// default layout.
			string[] layout = new TestHost().Run().Select(p => p.Class + p.Profile.ProfileString + XRange(p)[0]).ToArray();
			Assert.Equal(layout, new TestHost(set).Run().Select(p => p.Class + p.Profile.ProfileString + XRange(p)[0]));
		}

		// Left main line rising 20 mm: the two full slabs after the seam end 4.8 mm apart.
		[Theory]
		[InlineData("unifySlabs=1", true)]
		[InlineData("unifySlabs=1;unifyBigToler=2;unifySmallToler=2", false)]
		[InlineData("unifySlabs=0", false)]
		public void UnifiedSlabsShareOneShapeWithinTheTolerances(string attributes, bool same)
		{
			List<Part> slabs = new TestHost(attributes, Rising(20)).Run("1/2/3/4/5/6/7");
			// A difference under 0.5 mm counts as one shared shape; tolerances of 2 are smaller
			// than the 4.8 mm gap.
			Assert.Equal(same, System.Math.Abs(Ends(slabs, 4805)[0] - Ends(slabs, 7215)[0]) < 0.5);
		}

		// Left main line rising 1000 mm (5.7°): the slab after the seam (X 4805..7205) and the one before it (2395..4795).
		[Theory]
		[InlineData(0, 2, 8380, 8620, 8139.5, 8379.5)] // no right angles: the ends follow the main line
		[InlineData(1, 2, 8380, 8380, 8139.5, 8139.5)] // all inside
		[InlineData(2, 2, 8620, 8620, 8379.5, 8379.5)] // all outside
		[InlineData(3, 2, 8500, 8500, 8259.5, 8259.5)] // half way
		[InlineData(1, 10, 8380, 8620, 8139.5, 8379.5)] // skew under the start value (10°): kept
		public void RightAnglesSquareTheSkewedEnds(int shape, double startValue, double near, double far, double backNear, double backFar)
		{
			// The main line rises 1000 over 10000, so 240 over a 2400 slab (8380 to 8620); half
			// way is 8500.
			List<Part> slabs = new TestHost("unifySlabs=1;rightAngleStart=" + shape + ";rightAngleStVal=" + startValue, Rising(1000)).Run("1/2/3/4/5/6/7");
			double[] after = Ends(slabs, 4805), before = Ends(slabs, 2395);
			Near(near, after[0]);
			Near(far, after[1]);
			Near(backNear, before[0]);
			Near(backFar, before[1]);
			// Squaring moves only the top ends; the bottom stays at Y 100.
			Near(100, after[2]);
			Near(100, before[2]);
		}

		// All inside, both sides skewed by 500 over 5000, side 0 kept at the half position: side 1 squared inside (+500) and side 0
		// moved half way (-250) both count in the polygon's shift.
		[Fact]
		public void RightAnglesShiftAddsBothSides()
		{
			object[] args = { new List<Point> { new Point(0, 0), new Point(0, 2400), new Point(5000, 2900), new Point(5000, 500) },
				Constants.SlabRightAnglesShape.PerpendicularAllInside, 0.01, new List<int> { 0, 3 } };
			// The helper is looked up by name through reflection, so renaming the type or method
			// fails only at run time.
			Vector shift = (Vector)typeof(ObnoLiaPlugin).Assembly.GetType("PolygonGeometry").GetMethod("AdjustRightAngles").Invoke(null, args);
			Assert.Equal(250, shift.Y, 3);
		}

		[Fact]
		public void BorderBeamsLieAlongTheSlabEdgesInTheSlabsCastUnit()
		{
			List<Part> parts = new TestHost(Borders).Run();
			List<Part> slabs = parts.Where(p => p.Name == "FILIGREE").ToList();
			Assert.Equal(5, slabs.Count);
			foreach (Part slab in slabs)
			{
				// Each slab must have exactly one left and one right border beam whose assembly
				// main part is that slab.
				Part left = parts.Single(p => p.Name == "LEFTB" && p.GetAssembly().GetMainPart().Identifier.ID == slab.Identifier.ID);
				Part right = parts.Single(p => p.Name == "RIGHTB" && p.GetAssembly().GetMainPart().Identifier.ID == slab.Identifier.ID);
				Assert.Equal(XRange(slab), XRange(left));
				// 100*200 spans 200 in Y (7700..7900, flush with the slab edge) and 100 in Z on
				// top of the 60 mm slab (60..160); 120*150 spans 150 and 120.
				Assert.Equal(new[] { 7700.0, 7900, 60, 160 }, new[] { left.GetSolid().MinimumPoint.Y, left.GetSolid().MaximumPoint.Y, left.GetSolid().MinimumPoint.Z, left.GetSolid().MaximumPoint.Z });
				Assert.Equal(new[] { 100.0, 250, 60, 180 }, new[] { right.GetSolid().MinimumPoint.Y, right.GetSolid().MaximumPoint.Y, right.GetSolid().MinimumPoint.Z, right.GetSolid().MaximumPoint.Z });
				Assert.Equal(new object[] { "11", "100*200", "C30/37", "LB", 5, "LBA", 6, "PAINT" }, new object[] { left.Class, left.Profile.ProfileString,
					left.Material.MaterialString, left.PartNumber.Prefix, left.PartNumber.StartNumber, left.AssemblyNumber.Prefix, left.AssemblyNumber.StartNumber, left.Finish });
				Hashtable properties = null;
				left.GetAllUserProperties(ref properties);
				// The border comment is stored under User_Defined_Attributes.
				Assert.Equal("hello", properties["User_Defined_Attributes"]);
			}
		}

		[Theory]
		[InlineData("borderPosition=1", 7700, 7900, -100, 0)] // behind: under the slab
		[InlineData("mainLeft=1;mainRight=1", 9300, 9500, 60, 160)] // with middle slabs: along the middle line
		public void BorderPositionPlacesTheLeftBeam(string attributes, double minY, double maxY, double minZ, double maxZ)
		{
			List<Part> beams = new TestHost(Borders + ";" + attributes).Run().Where(p => p.Name == "LEFTB").ToList();
			Assert.Equal(5, beams.Count);
			foreach (Part beam in beams)
			{
				Solid solid = beam.GetSolid();
				Assert.Equal(new[] { minY, maxY, minZ, maxZ }, new[] { solid.MinimumPoint.Y, solid.MaximumPoint.Y, solid.MinimumPoint.Z, solid.MaximumPoint.Z });
			}
		}

		[Fact]
		public void CutoutCutsTheSlabsAroundPartsOfTheListedClasses()
		{
			List<Part> slabs = new TestHost("cutoutClass1=20;cutoutOffset1=-50.5", Column).Run();
			Part cut = slabs.Single(p => Hole(p).Length > 0);
			// The column at X 3000 passes through the slab 2395..4795 only.
			Assert.Equal(new[] { 2395.0, 4795 }, XRange(cut));
			// The 400 column gives 2800..3200 by 3800..4200; the offset -50.5 widens each side, to
			// 2749.5..3250.5.
			Assert.Equal(new[] { 2749.5, 3250.5, 3749.5, 4250.5 }, Hole(cut)); // a decimal offset, read in any culture
			// The hole is a single BooleanPart on that slab, and no ContourPlate is left in the
			// model.
			Assert.Equal(cut.Identifier.ID, Assert.Single(TestHost.Objects().OfType<BooleanPart>()).Father.Identifier.ID);
			Assert.DoesNotContain(TestHost.Objects(), o => o is ContourPlate);
		}

		[Theory]
		[InlineData("cutoutClass2=20;cutoutOffset2=50 10 20 30", 2850, 3180, 3830, 4190)] // one offset an edge
		[InlineData("cutoutClass3=21 20;cutoutOffset3=0", 2800, 3200, 3800, 4200)]
		[InlineData("cutoutClass1=21;cutoutOffset1=0")] // other classes are not cut
		public void CutoutOffsetsShapeTheHole(string attributes, params double[] hole)
		{
			Part slab = new TestHost(attributes, Column).Run().Single(p => XRange(p)[0] == 2395);
			Assert.Equal(hole, Hole(slab));
		}
	}
}
