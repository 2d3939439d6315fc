/*
 * A Tekla Structures plugin dialog built on PluginFormBase that collects many attribute values
 * across six tab pages and passes them to the plugin through the base-class Apply, Modify, Get and
 * ToggleSelection calls. The constructor binds the form to the plugin and then sets up position,
 * help and localization. It then connects to the open model and fills four template drop-downs
 * with the names of .RTO files found in the model's ATTACHMENTS folder and in the folders listed
 * in three advanced options. The remaining handlers respond to drop-down changes by showing or
 * hiding one of four control groups, or by enabling or disabling them. The model field is shared
 * state: it must be assigned before LoadListOptions runs, because both LoadListOptions and
 * GetUniqueFileNames read the model path from it.
 */
using System;
using System.Windows.Forms;
using Tekla.Structures.Dialog;
using Tekla.Structures.Dialog.UIControls;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;

namespace ObnoLia {
public partial class ObnoLiaForm : PluginFormBase {

	/// <summary>
	/// Created in the constructor from a localization file and applied once to the whole form;
	/// nothing else in this class reads it afterwards.
	/// </summary>
	private cs_net_lib.CSLocalization localization;
	/// <summary>
	/// Opened in the constructor before LoadListOptions runs, because building the template lists
	/// reads ModelPath from it twice.
	/// </summary>
	private Tekla.Structures.Model.Model model;
	private IContainer components;
	private TableLayoutPanel mainLayout;
	private SaveLoad saveLoad;
	private TableLayoutPanel buttonLayout;
	private OkApplyModifyGetOnOffCancel actionButtons;
	private HelpProvider helpProvider;
	private TabControl mainTabs;
	private TabPage firstTab;
	private TextBox textBox1;
	private TabPage secondTab;
	private Label label1;
	private Label label2;
	private Label label3;
	private PictureBox pictureBox1;
	private ImageListComboBox imageListComboBox1;
	private ImageList imageList1;
	private PictureBox pictureBox2;
	private ImageList imageList2;
	private TabPage thirdTab;
	private ImageListComboBox imageListComboBox2;
	private CheckBox checkBox1;
	private CheckBox checkBox2;
	private TextBox textBox2;
	private CheckBox checkBox3;
	private TextBox textBox3;
	private CheckBox checkBox4;
	private TextBox textBox4;
	private CheckBox checkBox5;
	private TextBox textBox5;
	private CheckBox checkBox6;
	private TextBox textBox6;
	private ComboBox comboBox1;
	private CheckBox checkBox7;
	private CheckBox checkBox8;
	private ComboBox comboBox2;
	private ComboBox comboBox3;
	private CheckBox checkBox9;
	private CheckBox checkBox10;
	private ComboBox comboBox4;
	private Label label4;
	private Label label5;
	private Label label6;
	private Label label7;
	private Label label8;
	private CheckBox checkBox11;
	private CheckBox checkBox12;
	private CheckBox checkBox13;
	private Label label9;
	private Label label10;
	private TextBox textBox7;
	private CheckBox checkBox14;
	private TextBox textBox8;
	private TextBox textBox9;
	private CheckBox checkBox15;
	private TextBox textBox10;
	private CheckBox checkBox16;
	private Label label11;
	private Label label12;
	private TextBox textBox11;
	private CheckBox checkBox18;
	private TextBox textBox12;
	private CheckBox checkBox17;
	private Label label13;
	private Label label14;
	private TextBox textBox13;
	private CheckBox checkBox19;
	private TextBox textBox14;
	private CheckBox checkBox20;
	private Label label15;
	private Label label16;
	private Label label17;
	private Label label18;
	private Label label19;
	private Label label20;
	private Label label21;
	private ImageListComboBox imageListComboBox3;
	private ImageList imageList3;
	private ImageListComboBox imageListComboBox4;
	private ImageList imageList4;
	private PictureBox pictureBox3;
	private ProfileCatalog mainProfileCatalog;
	private Label label22;
	private TextBox mainProfileText;
	private CheckBox checkBox21;
	private TextBox textBox16;
	private CheckBox checkBox22;
	private TextBox textBox17;
	private CheckBox checkBox23;
	private Label label23;
	private TextBox textBox18;
	private CheckBox checkBox24;
	private TextBox textBox19;
	private CheckBox checkBox25;
	private CheckBox checkBox26;
	private CheckBox checkBox27;
	private TextBox textBox20;
	private TextBox textBox21;
	private CheckBox checkBox28;
	private CheckBox checkBox29;
	private Label label24;
	private Label label25;
	private TextBox textBox22;
	private CheckBox checkBox30;
	private Label label26;
	private TextBox textBox23;
	private CheckBox checkBox31;
	private Label label27;
	private Label label28;
	private ComboBox comboBox5;
	private CheckBox checkBox32;
	private TextBox mainLengthText;
	private CheckBox checkBox33;
	private Label label29;
	private TextBox mainWidthText;
	private CheckBox checkBox34;
	private Label label30;
	private TextBox mainDepthText;
	private TextBox mainCoverText;
	private CheckBox checkBox35;
	private CheckBox checkBox36;
	private Label label31;
	private Label label32;
	private ProfileCatalog profileCatalog2;
	private Label label33;
	private TextBox secondProfileText;
	private CheckBox checkBox37;
	private TextBox secondLengthText;
	private CheckBox checkBox38;
	private TextBox secondWidthText;
	private CheckBox checkBox39;
	private Label label34;
	private TextBox secondDepthText;
	private CheckBox checkBox40;
	private TextBox secondCoverText;
	private CheckBox checkBox41;
	private Label label35;
	private ComboBox comboBox6;
	private CheckBox checkBox42;
	private ComboBox comboBox7;
	private CheckBox checkBox43;
	private ComboBox comboBox8;
	private CheckBox checkBox44;
	private ComboBox comboBox9;
	private CheckBox checkBox45;
	private ComboBox comboBox10;
	private CheckBox checkBox46;
	private TabPage fourthTab;
	private CheckBox checkBox47;
	private Label label36;
	private TextBox textBox33;
	private CheckBox checkBox48;
	private Label label37;
	private Label label38;
	private TextBox textBox32;
	private CheckBox checkBox49;
	private ComboBox comboBox11;
	private CheckBox checkBox50;
	private ComboBox comboBox12;
	private CheckBox checkBox51;
	private Label label39;
	private Label label40;
	private TextBox textBox34;
	private CheckBox checkBox52;
	private Label label41;
	private CheckBox checkBox53;
	private TextBox textBox35;
	private TextBox textBox36;
	private CheckBox checkBox54;
	private Label label42;
	private MaterialCatalog materialCatalog;
	private TextBox textBox37;
	private CheckBox checkBox55;
	private TextBox textBox38;
	private CheckBox checkBox56;
	private TextBox textBox39;
	private TextBox textBox40;
	private TextBox textBox41;
	private CheckBox checkBox57;
	private CheckBox checkBox58;
	private CheckBox checkBox59;
	private Label label43;
	private Label label44;
	private Label label45;
	private Label label46;
	private Label label47;
	private Label label48;
	private Label label49;
	private TextBox textBox42;
	private CheckBox checkBox60;
	private Label label50;
	private TextBox textBox43;
	private CheckBox checkBox61;
	private TextBox textBox44;
	private CheckBox checkBox62;
	private CheckBox checkBox63;
	private TextBox textBox45;
	private Label label51;
	private ImageListComboBox imageListComboBox5;
	private ImageList imageList5;
	private PictureBox pictureBox4;
	private TextBox textBox46;
	private CheckBox checkBox64;
	private Label label52;
	private TextBox textBox47;
	private CheckBox checkBox65;
	private Label label53;
	private Label label54;
	private PictureBox pictureBox5;
	private Label label55;
	private CheckBox checkBox66;
	private ComboBox comboBox13;
	private ComboBox comboBox14;
	private CheckBox checkBox67;
	private TextBox textBox48;
	private CheckBox checkBox68;
	private ComboBox comboBox15;
	private CheckBox checkBox69;
	private TextBox textBox49;
	private CheckBox checkBox70;
	private TextBox textBox50;
	private Label label56;
	private CheckBox checkBox71;
	private TextBox textBox51;
	private Label label57;
	private CheckBox checkBox72;
	private TextBox textBox52;
	private Label label58;
	private CheckBox checkBox73;
	private TextBox textBox53;
	private Label label59;
	private CheckBox checkBox74;
	private TextBox textBox54;
	private CheckBox checkBox75;
	private PictureBox pictureBox6;
	private ImageList imageList6;
	private ImageListComboBox imageListComboBox6;
	private TextBox textBox55;
	private CheckBox checkBox76;
	private CheckBox checkBox77;
	private PictureBox pictureBox7;
	private Label label60;
	private TabPage fifthTab;
	private ProfileCatalog fourthProfileCatalog;
	private Label label61;
	private Label label62;
	private Label label63;
	private Label label64;
	private Label label65;
	private CheckBox checkBox78;
	private TextBox fourthProfileText;
	private CheckBox checkBox79;
	private TextBox fourthTextA;
	private CheckBox checkBox80;
	private TextBox textBox58;
	private CheckBox checkBox81;
	private TextBox textBox59;
	private CheckBox checkBox82;
	private ComboBox comboBox16;
	private CheckBox checkBox83;
	private ComboBox comboBox17;
	private CheckBox checkBox84;
	private ComboBox comboBox18;
	private Label label66;
	private Label label67;
	private ProfileCatalog fifthProfileCatalog;
	private CheckBox checkBox85;
	private TextBox fifthProfileText;
	private CheckBox checkBox86;
	private TextBox fifthTextA;
	private CheckBox checkBox87;
	private TextBox textBox62;
	private CheckBox checkBox88;
	private TextBox textBox63;
	private CheckBox checkBox89;
	private ComboBox comboBox19;
	private CheckBox checkBox90;
	private ComboBox comboBox20;
	private CheckBox checkBox91;
	private ComboBox comboBox21;
	private ProfileCatalog profileCatalog5;
	private CheckBox checkBox92;
	private TextBox sixthProfileText;
	private CheckBox checkBox93;
	private TextBox sixthTextA;
	private CheckBox checkBox94;
	private TextBox textBox66;
	private CheckBox checkBox95;
	private TextBox textBox67;
	private CheckBox checkBox96;
	private ComboBox comboBox22;
	private CheckBox checkBox97;
	private ComboBox comboBox23;
	private CheckBox checkBox98;
	private ComboBox comboBox24;
	private ProfileCatalog profileCatalog6;
	private CheckBox checkBox99;
	private TextBox seventhProfileText;
	private CheckBox checkBox100;
	private TextBox seventhTextA;
	private CheckBox checkBox101;
	private TextBox textBox70;
	private CheckBox checkBox102;
	private TextBox textBox71;
	private CheckBox checkBox103;
	private ComboBox comboBox25;
	private CheckBox checkBox104;
	private ComboBox comboBox26;
	private CheckBox checkBox105;
	private ComboBox comboBox27;
	private ProfileCatalog eighthProfileCatalog;
	private CheckBox checkBox106;
	private TextBox eighthProfileText;
	private CheckBox checkBox107;
	private TextBox eighthTextA;
	private CheckBox checkBox108;
	private TextBox textBox74;
	private CheckBox checkBox109;
	private TextBox textBox75;
	private CheckBox checkBox110;
	private ComboBox comboBox28;
	private CheckBox checkBox111;
	private ComboBox comboBox29;
	private CheckBox checkBox112;
	private ComboBox comboBox30;
	private TabPage sixthTab;
	private CheckBox checkBox113;
	private TextBox textBox76;
	private CheckBox checkBox114;
	private TextBox textBox77;
	private CheckBox checkBox115;
	private TextBox textBox78;
	private CheckBox checkBox116;
	private TextBox textBox79;
	private Label label68;
	private CheckBox checkBox117;
	private TextBox textBox80;
	private Label label69;
	private CheckBox checkBox118;
	private TextBox textBox81;
	private PictureBox pictureBox8;
	private PictureBox pictureBox9;
	private PictureBox pictureBox10;
	private PictureBox pictureBox11;

	/// <summary>
	/// PluginInitialize runs first so the base class is set up before the helper objects attach to
	/// the form. Because label1 is assigned after Localize, the version string is what stays in it.
	/// The model is created just before LoadListOptions, which depends on it.
	/// </summary>
	public ObnoLiaForm() {
		PluginInitialize();
		new cs_net_lib.UIPosition(this, true);
		new cs_net_lib.UIHelp(this, helpProvider, saveLoad, "0_ug_concrete");
		localization = new cs_net_lib.CSLocalization("ObnoLia_05.xml");
		localization.Localize(this);
		label1.Text = cs_net_lib.Constants.GetProtectedVersion();
		model = new Tekla.Structures.Model.Model();
		LoadListOptions();
	}

	/// <summary>
	/// The match is by Name rather than by reference, so any control sharing a name with an
	/// excluded one also counts as excluded. An empty list returns false.
	/// </summary>
	private bool ContainsControlNamed(Control control, List<Control> controls) {
		bool found = false;
		foreach (Control item in controls)
			if (item.Name == control.Name) {
				found = true;
				break;
			}
		return found;
	}

	/// <summary>
	/// A tab character moves focus forward among tab-stop controls, descending into containers and
	/// wrapping from the last control to the first.
	/// </summary>
	private void HandleTabKeyPress(object sender, KeyPressEventArgs e) {
		if (e.KeyChar == '\t')
			SelectNextControl(ActiveControl, true, true, true, true);
	}

	/// <summary>
	/// Only the direct children of the given collection are visited; controls nested inside panels
	/// or tab pages keep their state. Labels and picture boxes are skipped by an exact type check,
	/// so a subclass of either would still be switched.
	/// </summary>
	private void SetControlsEnabled(Control.ControlCollection controls, bool enabled, params Control[] excluded) {
		List<Control> excludedList = new List<Control>();
		// Exclusions are compared by name through ContainsControlNamed, so the params array may be
		// empty, which switches every eligible child.
		excludedList.AddRange(excluded);
		foreach (Control control in controls)
			if (!ContainsControlNamed(control, excludedList) && control.GetType() != typeof(Label) && control.GetType() != typeof(PictureBox))
				control.Enabled = enabled;
	}

	/// <summary>
	/// Apply runs before Close so the dialog values reach the plugin while the form still exists.
	/// </summary>
	private void ApplyAndClose(object sender, EventArgs e) {
		Apply();
		this.Close();
	}

	private void ApplyClick(object sender, EventArgs e) {
		Apply();
	}

	private void ModifyClick(object sender, EventArgs e) {
		Modify();
	}

	private void GetClick(object sender, EventArgs e) {
		Get();
	}

	private void ToggleSelectionClick(object sender, EventArgs e) {
		ToggleSelection();
	}

	private void CloseClick(object sender, EventArgs e) {
		this.Close();
	}

	/// <summary>
	/// Copies the catalog's selected material into its text box, then passes that text through
	/// SetAttributeValue so the base form records it for the bound field and does not rely on the
	/// typed text alone.
	/// </summary>
	private void MaterialSelectionChanged(object sender, EventArgs e) {
		textBox42.Text = materialCatalog.SelectedMaterial;
		SetAttributeValue(textBox42, textBox42.Text);
	}

	/// <summary>
	/// Index 4 of comboBox4 shows the two label, check box and text box rows; index 5 shows the
	/// template list comboBox7 with its check box. Any other index, including -1 when nothing is
	/// selected, hides both sets. For example, index 5 gives showFields false and showList true, so
	/// label9, label10, textBox7 and textBox8 are hidden and comboBox7 appears.
	/// </summary>
	private void UpdateFirstGroupVisibility(object sender, EventArgs e) {
		bool showFields = false;
		bool showList = false;
		if (comboBox4.SelectedIndex == 4)
			showFields = true;
		else if (comboBox4.SelectedIndex == 5)
			showList = true;
		label10.Visible = showFields;
		checkBox13.Visible = showFields;
		textBox8.Visible = showFields;
		label9.Visible = showFields;
		checkBox14.Visible = showFields;
		textBox7.Visible = showFields;
		checkBox43.Visible = showList;
		comboBox7.Visible = showList;
	}

	/// <summary>
	/// Same pattern as the first group: comboBox3 index 4 shows the textBox13 and textBox14 rows,
	/// and index 5 shows the template list comboBox10.
	/// </summary>
	private void UpdateSecondGroupVisibility(object sender, EventArgs e) {
		bool showFields = false;
		bool showList = false;
		if (comboBox3.SelectedIndex == 4)
			showFields = true;
		else if (comboBox3.SelectedIndex == 5)
			showList = true;
		label16.Visible = showFields;
		checkBox20.Visible = showFields;
		textBox14.Visible = showFields;
		label15.Visible = showFields;
		checkBox19.Visible = showFields;
		textBox13.Visible = showFields;
		checkBox46.Visible = showList;
		comboBox10.Visible = showList;
	}

	/// <summary>
	/// Same pattern: comboBox1 index 4 shows the textBox11 and textBox12 rows, and index 5 shows
	/// the template list comboBox9.
	/// </summary>
	private void UpdateThirdGroupVisibility(object sender, EventArgs e) {
		bool showFields = false;
		bool showList = false;
		if (comboBox1.SelectedIndex == 4)
			showFields = true;
		else if (comboBox1.SelectedIndex == 5)
			showList = true;
		label14.Visible = showFields;
		checkBox17.Visible = showFields;
		textBox12.Visible = showFields;
		label13.Visible = showFields;
		checkBox18.Visible = showFields;
		textBox11.Visible = showFields;
		checkBox45.Visible = showList;
		comboBox9.Visible = showList;
	}

	/// <summary>
	/// Same pattern: comboBox2 index 4 shows the textBox9 and textBox10 rows, and index 5 shows the
	/// template list comboBox8.
	/// </summary>
	private void UpdateFourthGroupVisibility(object sender, EventArgs e) {
		bool showFields = false;
		bool showList = false;
		if (comboBox2.SelectedIndex == 4)
			showFields = true;
		else if (comboBox2.SelectedIndex == 5)
			showList = true;
		label12.Visible = showFields;
		checkBox16.Visible = showFields;
		textBox10.Visible = showFields;
		label11.Visible = showFields;
		checkBox15.Visible = showFields;
		textBox9.Visible = showFields;
		checkBox44.Visible = showList;
		comboBox8.Visible = showList;
	}

	/// <summary>
	/// The three advanced options are read into empty strings, so an unset option still splits into
	/// one empty entry. Looking up that entry as a directory fails and is skipped by the catch in
	/// GetUniqueFileNames.
	/// </summary>
	private void LoadListOptions() {
		string templateDirectory = string.Empty;
		string rebarTemplateDirectory = string.Empty;
		string rebarTemplateDirectoryExtra = string.Empty;
		Tekla.Structures.TeklaStructuresSettings.GetAdvancedOption("template_dir", ref templateDirectory);
		Tekla.Structures.TeklaStructuresSettings.GetAdvancedOption("rebar_template_dir", ref rebarTemplateDirectory);
		Tekla.Structures.TeklaStructuresSettings.GetAdvancedOption("rebar_template_dir_extra", ref rebarTemplateDirectoryExtra);
		List<string> folders = new List<string>();
		// The model's ATTACHMENTS folder is searched first, followed by every semicolon-separated
		// folder from the three options.
		folders.Add(model.GetInfo().ModelPath + "\\ATTACHMENTS");
		folders.AddRange(templateDirectory.Split(';'));
		folders.AddRange(rebarTemplateDirectory.Split(';'));
		folders.AddRange(rebarTemplateDirectoryExtra.Split(';'));
		comboBox7.Items.Clear();
		comboBox10.Items.Clear();
		comboBox9.Items.Clear();
		comboBox8.Items.Clear();
		// "none" is added first in each list so it always sits at the top, ahead of the sorted
		// file names.
		comboBox7.Items.Add("none");
		comboBox10.Items.Add("none");
		comboBox9.Items.Add("none");
		comboBox8.Items.Add("none");
		// GetUniqueFileNames sorts and deduplicates the folders list in place, so this list
		// changes after the call.
		List<string> names = GetUniqueFileNames(folders);
		// Drops a template file literally named none so that "none" does not appear twice in each
		// list.
		names.Remove("none");
		comboBox7.Items.AddRange(names.ToArray());
		comboBox10.Items.AddRange(names.ToArray());
		comboBox9.Items.AddRange(names.ToArray());
		comboBox8.Items.AddRange(names.ToArray());
		// Each list starts with "none" selected, so no template is chosen until the user or loaded
		// attributes pick one.
		SelectItemSafely(comboBox7, "none");
		SelectItemSafely(comboBox10, "none");
		SelectItemSafely(comboBox9, "none");
		SelectItemSafely(comboBox8, "none");
	}

	/// <summary>
	/// Any exception from the first assignment triggers a second attempt with "none". A failure
	/// there is ignored, and the combo box keeps its previous selection.
	/// </summary>
	private void SelectItemSafely(ComboBox comboBox, string item) {
		try {
			comboBox.SelectedItem = item;
		} catch {
			try {
				comboBox.SelectedItem = "none";
			} catch { }
		}
	}

	/// <summary>
	/// Get unique file names
	/// </summary>
	private List<string> GetUniqueFileNames(List<string> folders) {
		// Sorting brings equal strings next to each other. Each entry is then compared with the
		// one after it, with the last entry wrapping to index 0. On a match, entry i is removed
		// and i is stepped back so the shifted entry is checked again. Trace ["a","a","b"]: at i=0
		// the two "a" entries match and one is removed, leaving ["a","b"]. i returns to 0, "a"
		// differs from "b", and at i=1 next wraps to 0, "b" differs from "a", and the loop ends. A
		// single entry is never removed, because next equals i.
		List<string> names = new List<string>();
		// remove duplicates
		folders.Sort();
		int next = 0;
		for (int i = 0; i < folders.Count; i++) {
			next = i + 1;
			if (next == folders.Count)
				next = 0;
			if (folders[i] == folders[next] && i != next) {
				folders.RemoveAt(i);
				i--;
			}
		}
		// loop folders
		foreach (string folder in folders) {
			// Folders that are missing, empty-named or unreadable throw inside this try and are
			// skipped silently, so a bad path in an option never stops the scan of the others.
			try {
				// loop all files in folder
				foreach (string file in Directory.GetFiles(folder)) {
					// The extension test is case-insensitive through ToUpper, but the names kept
					// are compared case-sensitively, so "Beam" and "beam" both remain.
					if (Path.GetExtension(file).ToUpper() == ".RTO")
						names.Add(Path.GetFileNameWithoutExtension(file));
				}
			} catch { }
		}
		// The attachments folder is also first in the folder list, so its names can be added twice
		// here; the second deduplication pass below removes those repeats.
		try {
			// current model attachments
			foreach (string file in Directory.GetFiles(model.GetInfo().ModelPath + "\\ATTACHMENTS")) {
				if (Path.GetExtension(file).ToUpper() == ".RTO")
					names.Add(Path.GetFileNameWithoutExtension(file));
			}
		} catch { }
		// remove duplicates
		names.Sort();
		// Same sort-and-compare pass as for the folders. Here it runs on file names, so the same
		// template stored in several folders appears once.
		next = 0;
		for (int i = 0; i < names.Count; i++) {
			next = i + 1;
			if (next == names.Count)
				next = 0;
			if (names[i] == names[next] && i != next) {
				names.RemoveAt(i);
				i--;
			}
		}
		return names;
	}

	/// <summary>
	/// The first group is usable only when imageListComboBox2 is at index 1; any other index
	/// disables every listed control. This changes Enabled only, so the visibility set by
	/// UpdateFirstGroupVisibility is kept.
	/// </summary>
	private void UpdateFirstEnableState(object sender, EventArgs e) {
		bool enabled = imageListComboBox2.SelectedIndex == 1;
		checkBox10.Enabled = enabled;
		comboBox4.Enabled = enabled;
		checkBox13.Enabled = enabled;
		textBox8.Enabled = enabled;
		checkBox14.Enabled = enabled;
		textBox7.Enabled = enabled;
		checkBox43.Enabled = enabled;
		comboBox7.Enabled = enabled;
		checkBox1.Enabled = enabled;
		textBox1.Enabled = enabled;
		checkBox6.Enabled = enabled;
		textBox6.Enabled = enabled;
	}

	/// <summary>
	/// Same rule for the second group, driven by index 1 of imageListComboBox1. It covers comboBox2
	/// and the textBox9, textBox10 and comboBox8 controls it shows or hides.
	/// </summary>
	private void UpdateSecondEnableState(object sender, EventArgs e) {
		bool enabled = imageListComboBox1.SelectedIndex == 1;
		checkBox8.Enabled = enabled;
		comboBox2.Enabled = enabled;
		checkBox16.Enabled = enabled;
		textBox10.Enabled = enabled;
		checkBox15.Enabled = enabled;
		textBox9.Enabled = enabled;
		checkBox44.Enabled = enabled;
		comboBox8.Enabled = enabled;
		checkBox3.Enabled = enabled;
		textBox3.Enabled = enabled;
		checkBox2.Enabled = enabled;
		textBox2.Enabled = enabled;
	}

	/// <summary>
	/// Same rule driven by imageListComboBox4 index 1. This group includes the main profile text
	/// box and its profile catalog, so neither can be edited or picked from while another index is
	/// selected.
	/// </summary>
	private void UpdateThirdEnableState(object sender, EventArgs e) {
		bool enabled = imageListComboBox4.SelectedIndex == 1;
		mainProfileText.Enabled = enabled;
		checkBox21.Enabled = enabled;
		mainProfileCatalog.Enabled = enabled;
		textBox18.Enabled = enabled;
		textBox16.Enabled = enabled;
		checkBox24.Enabled = enabled;
		checkBox22.Enabled = enabled;
		textBox19.Enabled = enabled;
		textBox17.Enabled = enabled;
		checkBox25.Enabled = enabled;
		checkBox23.Enabled = enabled;
		textBox21.Enabled = enabled;
		checkBox29.Enabled = enabled;
		textBox20.Enabled = enabled;
		checkBox28.Enabled = enabled;
		textBox23.Enabled = enabled;
		checkBox31.Enabled = enabled;
		textBox22.Enabled = enabled;
		checkBox30.Enabled = enabled;
		comboBox6.Enabled = enabled;
		checkBox42.Enabled = enabled;
	}
}
}
