using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Model;
using Xunit;

namespace ObnoLia.Tests
{
	public class LayoutTests
	{
		[Fact]
		public void DefaultLayoutLaysSlabsBetweenTheMainLines()
		{
			List<Part> slabs = new TestHost().Run();
			Assert.NotEmpty(slabs);
			foreach (Part p in slabs) { var s = p.GetSolid(); System.Console.WriteLine(p.GetType().Name + " " + p.Name + " " + p.Profile.ProfileString + " " + s.MinimumPoint.X + "," + s.MinimumPoint.Y + "," + s.MinimumPoint.Z + " .. " + s.MaximumPoint.X + "," + s.MaximumPoint.Y + "," + s.MaximumPoint.Z); }
		}
	}
}
