using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Xunit;

namespace ObnoLia.Tests
{
	public class LayoutTests
	{
		// Main lines 8 m apart and secondary lines 1.5 m outside them, boundaries and seam across (X 0, 10000, 4800),
		// turned by atan(3/4) about (1000, 2000) and drawn every which way. Picks "1/2/3/4/5/6/7".
		const string Turned = "Beam L 3 300*300 C30/37 4200,14400,0 -3800,8400,0\nBeam R 3 300*300 C30/37 1000,2000,0 9000,8000,0\n" +
			"Beam S 4 200*200 C30/37 -4700,9600,0 3300,15600,0\nBeam S 4 200*200 C30/37 1900,800,0 9900,6800,0\n" +
			"ControlLine -4700,9600,0 1900,800,0\nControlLine 3300,15600,0 9900,6800,0\nControlLine -860,12480,0 5740,3680,0";
		const string Supports = "leftLeftDist=50;leftRightDist=30;rightLeftDist=20;rightRightDist=40;mainLeftDist=70;mainRightDist=-60;";
		/// <summary>
		/// Slabs are 2400 wide with 10 mm gaps, laid out from the seam at 4800 (4795 | 4805) and
		/// clipped to 0 and 10000.
		/// </summary>
		static readonly int[] Starts = { 0, 2395, 4805, 7215, 9625 }, Ends = { 2385, 4795, 7205, 9615, 10000 };

		// The sample's slab columns spanning the given Y range, in plan.
		static IEnumerable<string> Layout(int minY, int maxY)
		{
			// The format must match the one Boxes prints.
			return Starts.Select((x, i) => x + "," + minY + ".." + Ends[i] + "," + maxY);
		}

		static string[] Sorted(IEnumerable<string> boxes)
		{
			// Ordering by numeric min X, then by text, makes the result independent of the order
			// the parts were created in.
			return boxes.OrderBy(b => int.Parse(b.Split(',')[0])).ThenBy(b => b).ToArray();
		}

		// Plan extents of the parts in the current work plane.
		static string[] Boxes(IEnumerable<Part> parts)
		{
			// Extents are rounded to whole millimetres, so sub-millimetre noise from the turn does
			// not matter.
			return Sorted(parts.Select(p => p.GetSolid()).Select(s => string.Format("{0:0},{1:0}..{2:0},{3:0}", s.MinimumPoint.X, s.MinimumPoint.Y, s.MaximumPoint.X, s.MaximumPoint.Y)));
		}

		// Reads the turned model's parts in its own frame.
		static List<Part> RunTurned(string attributes, string picks = "1/2/3/4/5/6/7")
		{
			List<Part> parts = new TestHost(attributes, Turned).Run(picks);
			// The turned frame is set after the run so GetSolid reports local coordinates; the
			// next TestHost resets the plane to global.
			new Model().GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane(new Point(1000, 2000, 0), new Vector(0.8, 0.6, 0), new Vector(-0.6, 0.8, 0)));
			return parts;
		}

		[Theory]
		[InlineData(0, "Beam", "60*2400", "User_Defined_Attributes")]
		[InlineData(1, "ContourPlate", "H60", "COMMENT")]
		public void DefaultLayoutLaysSlabsFromBoundaryStartToEnd(int slabType, string type, string profile, string commentKey)
		{
			List<Part> slabs = new TestHost("slabType=" + slabType + ";slabFinish=PAINT;slabComment=c1;slabBeamPrefix=BP;slabStartNum=5;slabStartNum2=7").Run();
			Assert.Equal(Layout(100, 7900), Boxes(slabs));
			foreach (Part slab in slabs)
			{
				Hashtable attributes = new Hashtable();
				slab.GetAllUserProperties(ref attributes);
				// Z 0..60 is the 60 mm slab thickness.
				Assert.Equal(new object[] { type, "FILIGREE", "7", profile, "C30/37", "BP", 5, "FA", 7, "PAINT", "c1", 0.0, 60.0 },
					new object[] { slab.GetType().Name, slab.Name, slab.Class, slab.Profile.ProfileString, slab.Material.MaterialString, slab.PartNumber.Prefix,
						slab.PartNumber.StartNumber, slab.AssemblyNumber.Prefix, slab.AssemblyNumber.StartNumber, slab.Finish, attributes[commentKey],
						Math.Round(slab.GetSolid().MinimumPoint.Z, 3), Math.Round(slab.GetSolid().MaximumPoint.Z, 3) });
			}
		}

		// A line of one point past the end boundary, cut in pairs: the point moves onto the boundary.
		[Fact]
		public void OnePointLineIsTrimmedToTheEndBoundary()
		{
			GeometricPlane start = new GeometricPlane(new Point(0, 0, 0), new Vector(1, 0, 0)), end = new GeometricPlane(new Point(10000, 0, 0), new Vector(1, 0, 0));
			object[] args = { new List<Point> { new Point(10500, 100, 0) }, 0.0, start, end, true, new Constants.PolygonProperties { minX = 0, maxX = 10000 } };
			List<Point> trimmed = (List<Point>)typeof(ObnoLiaPlugin).Assembly.GetType("FiligreeGeometry").GetMethod("TrimPolygonToBounds").Invoke(null, args);
			Assert.Equal(new[] { new Point(10000, 100, 0) }, trimmed);
		}

		// Slabs that fit the bounds exactly: no empty slab after the last one stops the layout.
		[Fact]
		public void SlabsFittingTheBoundsExactlyFillThemOnBothSides()
		{
			List<Part> slabs = new TestHost("playBetweenSlab=0;slabProfileWid=1200").Run();
			// The ninth slab would reach 10800 and is clipped to 10000.
			Assert.Equal(Enumerable.Range(0, 9).Select(i => i * 1200 + ",100.." + Math.Min(i * 1200 + 1200, 10000) + ",7900"), Boxes(slabs));
		}

		// The main slab spans the main lines, the middle slabs a main line and its secondary line, each with its two support distances.
		[Theory]
		[InlineData(1, 1)]
		[InlineData(1, 0)]
		[InlineData(0, 1)]
		public void MiddleSlabsLieBetweenMainAndSecondaryLines(int left, int right)
		{
			List<Part> slabs = RunTurned(Supports + "mainLeft=" + left + ";mainRight=" + right);
			// Main slab: 8000 + 70 and 0 + 60; left middle: 8000 - 30 to 9500 - 50; right middle:
			// -1500 + 40 to 0 + 20.
			IEnumerable<string> expected = Layout(60, 8070).Concat(left == 1 ? Layout(7970, 9450) : new string[0]).Concat(right == 1 ? Layout(-1460, 20) : new string[0]);
			Assert.Equal(Sorted(expected), Boxes(slabs));
		}

		// Left angle in degrees, right in slope %: each 1500 mm middle slab turns up about its main line, the main slabs stay flat.
		[Fact]
		public void AnglesTiltTheMiddleSlabs()
		{
			List<Part> slabs = new TestHost("mainLeft=1;mainRight=1;leftAngle=10;leftAngleType=1;rightAngle=5;rightAngleType=0").Run();
			Assert.Equal(15, slabs.Count);
			foreach (Solid solid in slabs.Select(p => p.GetSolid()))
			{
				// Y above 8000 is the left middle slab and below 0 the right one; 5 % is
				// atan(0.05), about 2.86°.
				double middleY = (solid.MinimumPoint.Y + solid.MaximumPoint.Y) / 2, angle = middleY > 8000 ? 10 * Math.PI / 180 : middleY < 0 ? Math.Atan(0.05) : 0;
				Assert.Equal(0, solid.MinimumPoint.Z, 1.0);
				// The top of a tilted slab is 1500 sin a + 60 cos a, about 319.6 at 10° and 134.8
				// at 5 %.
				Assert.Equal(1500 * Math.Sin(angle) + 60 * Math.Cos(angle), solid.MaximumPoint.Z, 1.0);
			}
		}

		// Join 1: each main slab and its middle slabs form one cast unit; join 0: every slab stays alone.
		[Theory]
		[InlineData(1, 3)]
		[InlineData(0, 1)]
		public void SlabJoinDecidesTheCastUnits(int join, int partsPerUnit)
		{
			List<Part> slabs = RunTurned("mainLeft=1;mainRight=1;slabJoin=" + join);
			Assert.Equal(15, slabs.Count);
			// Cast units are grouped by the main part of each slab's assembly.
			Assert.All(slabs.GroupBy(p => p.GetAssembly().GetMainPart().Identifier.ID), unit => Assert.Equal(partsPerUnit, unit.Count()));
		}

		// The left main object is a contour plate (mode 6) with a notch at X 6000: its inner edge, less the support distance, bounds the slabs,
		// whichever way the boundaries at the plate's ends are drawn.
		[Theory]
		[InlineData("0,-1500,0 0,9500,0", "10000,-1500,0 10000,9500,0")]
		[InlineData("0,9500,0 0,-1500,0", "10000,9500,0 10000,-1500,0")]
		public void FillerPlateBoundsTheSlabs(string start, string end)
		{
			// The plate's inner edge is at Y 8000 up to X 6000 and at 7500 after it; less 100 this
			// gives the slab tops 7900 and 7400.
			string model = "ContourPlate F 5 200 C30/37 0,8000,-100 6000,8000,-100 6000,7500,-100 10000,7500,-100 10000,8300,-100 0,8300,-100\n" +
				"Beam R 3 300*300 C30/37 0,0,0 10000,0,0\nBeam S 4 200*200 C30/37 0,-1500,0 10000,-1500,0\nControlLine 4800,-1500,0 4800,9500,0\n" +
				"ControlLine " + start + "\nControlLine " + end;
			List<Part> slabs = new TestHost("leftMainObjects=6", model).Run("1/2/3/3/5/6/4");
			Assert.Equal(new[] { "0,100..2385,7900", "2395,100..4795,7900", "4805,100..7205,7900", "7215,100..9615,7400", "9625,100..10000,7400" }, Boxes(slabs));
		}

		// The frame comes from the seam and the boundaries: left/right and start/end picked the other way round give the same layout.
		[Theory]
		[InlineData("2/1/4/3/5/6/7")]
		[InlineData("1/2/3/4/6/5/7")]
		[InlineData("2/1/4/3/6/5/7")]
		public void TurnedModelGivesTheSampleLayoutTurned(string picks)
		{
			Assert.Equal(Layout(100, 7900), Boxes(RunTurned("", picks)));
		}
	}
}
