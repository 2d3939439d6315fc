/*
 * Drives the plugin's DefineInput with typed picks and checks the input definitions, the settings
 * fields, the printed prompts and the message boxes. Picks are written as in TestHost.Pick, with
 * "/" between prompts and spaces between objects, each object named by its line in the model file.
 * Lines maps the picked identifiers back to those line numbers through host.Loaded, so expected
 * results read as line lists such as "3 4".
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tekla.Structures;
using Tekla.Structures.Model;
using Xunit;

namespace ObnoLia.Tests
{
	public class InputTests
	{
		// The sample and 10: a poly beam, 11: a plate, 12: a control point, 13..108: 96 beams named MANY.
		static readonly string Model = File.ReadAllText(Path.Combine(TestHost.Sample, "model.txt")) +
			"PolyBeam SECONDARY 4 200*200 C30/37 0,3000,0 5000,3000,0 5000,3500,0\n" +
			"ContourPlate PLATE 5 200 C30/37 0,4000,0 1000,4000,0 1000,5000,0\n" +
			"ControlPoint 2000,4000,0\n" +
			string.Concat(Enumerable.Range(0, 96).Select(i => "Beam MANY 9 200*200 C30/37 " + i + ",100,0 " + i + ",200,0\n"));

		// The line numbers in the model file of the picked objects.
		static string Lines(TestHost host, object input)
		{
			// An input is either one Identifier or an ArrayList of them, so a single one is
			// wrapped first. FindIndex is zero-based, hence the +1, and an unknown ID would print
			// as 0.
			return string.Join(" ", (input as ArrayList ?? new ArrayList { input }).Cast<Identifier>()
				.Select(id => host.Loaded.FindIndex(o => o.Identifier.ID == id.ID) + 1));
		}

		[Fact]
		public void PicksBecomeTheInputAndTheSettings()
		{
			TestHost host = new TestHost();
			// The default picks give seven definitions, one per prompt, and each holds exactly the
			// lines typed for it.
			Assert.Equal(new[] { "1", "2", "3 4", "5 6", "7", "8", "9" }, host.Pick().Select(d => Lines(host, d.GetInput())));
			// The same seven groups read from the settings, where a field holds either one
			// ModelObject or a sequence of them.
			Assert.Equal(new[] { "1", "2", "3 4", "5 6", "7", "8", "9" }, new[] { "LeftMainObjectList", "RightMainObjectList", "LeftSecondaryObjectList", "RightSecondaryObjectList", "BoundaryStart", "BoundaryEnd", "ReferenceSeam" }
				.Select(name => TestHost.Field(host.Settings, name)).Select(v => string.Join(" ",
				(v as IEnumerable<ModelObject> ?? new[] { (ModelObject)v }).Select(o => Lines(host, o.Identifier)))));
			Assert.True((bool)TestHost.Field(host.Settings, "IsInputComplete"));
			// Index 0 is the first prompt and index 6 is the seventh, the seam prompt.
			string[] printed = host.Printed.ToString().Split('\n');
			Assert.Equal("Pick the left main objects - middle mouse button ends the selection", printed[0]);
			Assert.Equal("Pick the reference seam object (control line, contour plate or beam)", printed[6]);
		}

		// Nothing picked, a wrong object or a wrong setting: the error box, closed with OK as a user does, and no input; too many objects
		// (by name and class: each name match is looked for among all the class matches): the warning.
		[Theory]
		[InlineData("", "", "ObnoLia Error", "No left main objects selected.\n")]
		[InlineData("", "1/2/3 4/11", "ObnoLia Error", "No right secondary objects selected.\n")]
		[InlineData("", "1/2/3 4/5 6/10/8/9", "ObnoLia Error", "The boundary start object must be a control line, contour plate or beam.\n")]
		[InlineData("", "1/2/3 4/5 6/7/8/", "ObnoLia Error", "The reference seam object must be a control line, contour plate or beam.\n")]
		[InlineData("leftMainObjects=4;leftMainName=MANY", "1/2/3 4/5 6/7/8/9", "ObnoLia Warning", "The limit of 95 objects was reached; the other objects are ignored.\n")]
		[InlineData("leftMainObjects=4;leftMainName=MAIN_LEFT MANY;leftMainClass=9", "1/2/3 4/5 6/7/8/9", "ObnoLia Warning", "The limit of 95 objects was reached; the other objects are ignored.\n")]
		[InlineData("leftMainObjects=4;leftMainClass=X", "1/2/3 4/5 6/7/8/9", "ObnoLia Error", "Input string was not in a correct format.\n")]
		public void MessageBoxTellsWhatIsWrong(string attributes, string picks, string title, string message)
		{
			// The attribute pairs are appended after the sample's, one per line, for example
			// "leftMainObjects=4" and "leftMainName=MANY".
			TestHost host = new TestHost(attributes, Model);
			string shown = null;
			using (Timer timer = new Timer { Interval = 50 })
			{
				// Polls every 50 ms while DefineInput waits on its box. The first time a form is
				// open, it records that form's title, presses OK, and stops, so only one box is
				// handled.
				timer.Tick += delegate
				{
					Form box = Application.OpenForms.Cast<Form>().LastOrDefault();
					if (box == null)
						return;
					timer.Stop();
					shown = box.Text;
					box.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
				};
				timer.Start();
				host.Pick(picks);
			}
			Assert.Equal(title, shown);
			// The title picks which message field to check, "ObnoLia Error" giving errorMessages.
			Assert.Equal(message, TestHost.Field(host.Plugin, title.EndsWith("Error") ? "errorMessages" : "warningMessages"));
			// An error leaves no input and the settings incomplete, while a warning keeps both.
			Assert.Equal(title.EndsWith("Error"), host.Input == null);
			Assert.Equal(title.EndsWith("Error"), !(bool)TestHost.Field(host.Settings, "IsInputComplete"));
			if (host.Input != null)
				Assert.Equal(95, ((ArrayList)host.Input[0].GetInput()).Count);
		}

		// Each group keeps what its selection mode allows of the picks 1 (beam), 7 (control line), 10 (poly beam), 11 (plate), 12 (control point),
		// or selects from the model by name and class or by a filter file; the other groups stay in mode 0.
		[Theory]
		[InlineData(0, "leftMainObjects=1", "12")]
		[InlineData(1, "rightMainObjects=2", "1 10")]
		[InlineData(2, "leftSecondObj=3", "7")]
		[InlineData(3, "rightSecondObj=4;rightSecondName=MAIN_RIGHT SECONDARY;rightSecondClass=3", "2")]
		[InlineData(0, "leftMainObjects=4;leftMainClass=4", "3 4 5 6 10")]
		[InlineData(1, "rightMainObjects=5;rightMainFilter=SECONDARIES", "3 4 5 6")]
		[InlineData(0, "leftMainObjects=6", "1 10 11")]
		[InlineData(3, "rightSecondObj=6", "1 10 11")]
		public void SelectionModeKeepsItsObjects(int group, string attributes, string expected)
		{
			TestHost host = new TestHost(attributes, Model);
			Directory.CreateDirectory(Path.Combine(host.Folder, "attributes"));
			// Filter file for the rightMainFilter=SECONDARIES case, selecting class 4.
			File.WriteAllText(Path.Combine(host.Folder, "attributes", "SECONDARIES.PObjGrp"), "Class=4\n");
			// Each of the four groups gets the same five picks. Take(4) keeps only those group
			// definitions and drops the boundary and seam ones.
			string[] kept = host.Pick("1 7 10 11 12/1 7 10 11 12/1 7 10 11 12/1 7 10 11 12/7/8/9").Take(4).Select(d => Lines(host, d.GetInput())).ToArray();
			Assert.Equal(Enumerable.Range(0, 4).Select(g => g == group ? expected : "1 7 10 12"), kept);
			// For the main groups, mode 6 stores the result in userMainUpperLine or
			// userMainLowerLine instead of the object list, for example group 0 with
			// leftMainObjects=6.
			bool plates = group < 2 && attributes.Contains("Objects=6");
			object settingsList = TestHost.Field(host.Settings, plates ? new[] { "userMainUpperLine", "userMainLowerLine" }[group] : new[] { "LeftMainObjectList", "RightMainObjectList", "LeftSecondaryObjectList", "RightSecondaryObjectList" }[group]);
			Assert.Equal(expected, string.Join(" ", ((IEnumerable<ModelObject>)settingsList).Select(o => Lines(host, o.Identifier))));
		}
	}
}
