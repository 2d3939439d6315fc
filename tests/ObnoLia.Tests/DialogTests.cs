/*
 * Exercises the plugin dialog by reaching its private controls through TestHost.Field and treating
 * every combo box by its SelectedIndex and every other control by its Text. The first test fills
 * six controls, presses Apply, and reads the written ObnoLia.inp back through
 * Program.ReadAttributes. It then blanks the controls and presses Get to check that each value
 * comes back. The theory checks that picking a list entry switches the Visible or Enabled state of
 * the controls tied to that entry.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tekla.Structures.Plugins;
using Xunit;

namespace ObnoLia.Tests
{
	public class DialogTests
	{
		static Control Of(ObnoLiaForm form, string name) { return (Control)TestHost.Field(form, name); }

		/// <summary>
		/// Combo boxes report their index as text, so a selection compares equal to the same string
		/// Set was given, for example "4".
		/// </summary>
		static string ValueOf(Control control) { return control is ComboBox ? ((ComboBox)control).SelectedIndex.ToString() : control.Text; }

		static void Set(Control control, string value)
		{
			if (control is ComboBox)
				((ComboBox)control).SelectedIndex = int.Parse(value);
			else
				control.Text = value;
		}

		static void Click(Control parent, string text)
		{
			// Presses every button at this level whose caption matches, then recurses into child
			// containers, so buttons nested inside panels or tabs are found too.
			parent.Controls.OfType<Button>().Where(b => b.Text == text).ToList().ForEach(b => b.PerformClick());
			foreach (Control child in parent.Controls)
				Click(child, text);
		}

		[Fact]
		public void ApplyWritesTheAttributesAndGetReadsThemBack()
		{
			// The host's constructor sets its folder as the model path, and the attribute file is
			// read back from that folder after Apply.
			TestHost host = new TestHost();
			string[] names = { "comboBox3", "textBox14", "textBox4", "textBox35", "textBox42", "imageListComboBox5" };
			// Paired by index with names: the combo boxes take indexes ("4", "1"), and the text
			// boxes take raw text.
			string[] values = { "4", "MAIN_LEFT SECONDARY", "-120.5", "70", "C35/45", "1" };
			using (ObnoLiaForm form = new ObnoLiaForm())
			{
				form.Show();
				for (int i = 0; i < names.Length; i++)
					Set(Of(form, names[i]), values[i]);
				Click(form, "Apply");
				StructuresData data = Program.ReadAttributes(Path.Combine(host.Folder, "ObnoLia.inp"));
				// The file is parsed back into typed values, so "4" and "70" must read as ints and
				// "-120.5" as a double.
				Assert.Equal(new object[] { 4, "MAIN_LEFT SECONDARY", -120.5, 70, "C35/45", 1 },
					new object[] { data.LeftMainObjects, data.LeftMainNames, data.MainLeftDist, data.SlabProfileThickness, data.SlabMaterial, data.UnifySlabs });
				for (int i = 0; i < names.Length; i++)
					Set(Of(form, names[i]), names[i].Contains("ombo") ? "0" : "");
				Click(form, "Get");
				Assert.Equal(values, names.Select(n => ValueOf(Of(form, n))));
			}
		}

		// Choosing an entry in a list shows or enables the controls that belong to it (set from another entry first).
		[Theory]
		[InlineData("comboBox4", 5, 4, "Visible", "label10 checkBox13 textBox8 label9 checkBox14 textBox7", "checkBox43 comboBox7")]
		[InlineData("comboBox3", 4, 5, "Visible", "checkBox46 comboBox10", "label16 checkBox20 textBox14 label15 checkBox19 textBox13")]
		[InlineData("comboBox1", 4, 0, "Visible", "", "label14 checkBox17 textBox12 label13 checkBox18 textBox11 checkBox45 comboBox9")]
		[InlineData("comboBox2", 5, 4, "Visible", "label12 checkBox16 textBox10 label11 checkBox15 textBox9", "checkBox44 comboBox8")]
		[InlineData("imageListComboBox2", 0, 1, "Enabled", "checkBox10 comboBox4 textBox8 textBox7 comboBox7 textBox1 textBox6", "")]
		[InlineData("imageListComboBox1", 1, 0, "Enabled", "", "checkBox8 comboBox2 textBox10 textBox9 comboBox8 textBox3 textBox2")]
		[InlineData("imageListComboBox4", 0, 1, "Enabled", "mainProfileText mainProfileCatalog textBox18 textBox21 textBox23 comboBox6 checkBox42", "")]
		[InlineData("imageListComboBox3", 1, 0, "Enabled", "", "secondProfileText profileCatalog2 secondWidthText mainCoverText mainLengthText comboBox5 checkBox32")]
		[InlineData("imageListComboBox5", 0, 1, "Enabled", "checkBox48 textBox33 textBox47 textBox46 imageListComboBox6 textBox55", "")]
		[InlineData("comboBox17", 2, 0, "Enabled", "", "checkBox78 fourthProfileText checkBox79 fourthTextA")]
		[InlineData("comboBox20", 0, 1, "Enabled", "checkBox85 fifthProfileText", "checkBox86 fifthTextA")]
		[InlineData("comboBox23", 0, 4, "Enabled", "checkBox92 sixthProfileText checkBox93 sixthTextA", "")]
		[InlineData("comboBox26", 2, 1, "Enabled", "checkBox99 seventhProfileText", "checkBox100 seventhTextA")]
		[InlineData("comboBox29", 1, 7, "Enabled", "checkBox106 eighthProfileText checkBox107 eighthTextA", "")]
		public void ListChoiceShowsItsControls(string list, int before, int index, string property, string on, string off)
		{
			new TestHost();
			using (ObnoLiaForm form = new ObnoLiaForm())
			{
				form.Show();
				ComboBox box = (ComboBox)Of(form, list);
				// Setting a different index first makes the next assignment a real change, so the
				// handler runs even when the target index is already selected.
				box.SelectedIndex = before;
				box.SelectedIndex = index;
				// RemoveEmptyEntries allows an empty on or off list. Each control must show the
				// property true exactly when it is named in on, and its name is passed as the
				// failure message.
				foreach (string name in (on + " " + off).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
					Assert.True(on.Split(' ').Contains(name) == (bool)TestHost.Field(Of(form, name), property), name);
			}
		}
	}
}
