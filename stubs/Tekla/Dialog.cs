// Stand-in for Tekla Structures' Open API namespaces Tekla.Structures.Dialog (plug-in dialog base with attribute binding)
// and Tekla.Structures.Dialog.UIControls, as plain WinForms. The bound controls keep the values; OK/Apply/Modify/Get and
// SaveLoad write and read them as "Name=Value" lines: <ModelPath>/<plug-in>.inp and <ModelPath>/attributes/<set>.<plug-in>.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tekla.Structures.Plugins;

namespace Tekla.Structures.Dialog
{
    /// <summary>
    /// StructuresExtender records, per control, the attribute name, type, bound property and filter
    /// flag. PluginFormBase walks those bindings, turning each control's value into an
    /// invariant-culture string when writing and parsing it back in the current culture when
    /// reading. SaveLoad calls the form's WriteFile and ReadFile for named sets.
    /// </summary>
    public class StructuresExtender
    {
        internal class Binding
        {
            public string Name, Type, Property;
            public bool IsFilter;
        }

        internal readonly Dictionary<Control, Binding> Bindings = new Dictionary<Control, Binding>();

        private Binding Of(Control control)
        {
            if (!Bindings.TryGetValue(control, out Binding binding))
                Bindings[control] = binding = new Binding();
            return binding;
        }

        public void SetAttributeName(Control control, string value) { Of(control).Name = value; }
        public void SetAttributeTypeName(Control control, string value) { Of(control).Type = value; }
        public void SetBindPropertyName(Control control, string value) { Of(control).Property = value; }
        public void SetIsFilter(Control control, bool value) { Of(control).IsFilter = value; }
    }

    public class PluginFormBase : Form
    {
        protected StructuresExtender structuresExtender = new StructuresExtender();

        // The plug-in whose [PluginUserInterface] names this form.
        internal string PluginName
        {
            get
            {
                foreach (Type type in GetType().Assembly.GetTypes())
                    if (type.GetCustomAttributes(typeof(PluginUserInterfaceAttribute), false).Any(a => ((PluginUserInterfaceAttribute)a).Description == GetType().FullName))
                        return ((PluginAttribute)type.GetCustomAttributes(typeof(PluginAttribute), false)[0]).Name;
                return GetType().Name;
            }
        }

        internal string AttributeFolder { get { return Path.Combine(new Model.Model().GetInfo().ModelPath, "attributes"); } }
        private string InputFile { get { return Path.Combine(new Model.Model().GetInfo().ModelPath, PluginName + ".inp"); } }

        public void Apply() { WriteFile(InputFile, false); }
        /// <summary>
        /// Tekla's Modify changes the selected plug-in objects in the model; this stub only
        /// rewrites the ticked values into the .inp file.
        /// </summary>
        public void Modify() { WriteFile(InputFile, true); }
        /// <summary>
        /// Tekla's Get loads the values of a plug-in selected in the model; this stub rereads the
        /// .inp file instead.
        /// </summary>
        public void Get() { ReadFile(InputFile); }

        // Like Tekla, the dialog opens with the "standard" set when there is one.
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ReadFile(Path.Combine(AttributeFolder, "standard." + PluginName));
        }

        public void ToggleSelection()
        {
            List<CheckBox> filters = structuresExtender.Bindings.Where(b => b.Value.IsFilter).Select(b => (CheckBox)b.Key).ToList();
            bool on = filters.Any(f => !f.Checked);
            foreach (CheckBox filter in filters)
                filter.Checked = on;
        }

        public void SetAttributeValue(Control control, object value)
        {
            var property = control.GetType().GetProperty(structuresExtender.Bindings[control].Property);
            property.SetValue(control, Convert.ChangeType(value, property.PropertyType, CultureInfo.CurrentCulture));
        }

        // The control's value in invariant culture, or null when it is unset (empty text, no list choice) or not a number.
        private static string ValueOf(Control control, StructuresExtender.Binding binding)
        {
            string text = Convert.ToString(control.GetType().GetProperty(binding.Property).GetValue(control), CultureInfo.CurrentCulture);
            switch (binding.Type)
            {
                case "Integer":
                    return int.TryParse(text, out int i) && (i >= 0 || binding.Property != "SelectedIndex") ? i.ToString(CultureInfo.InvariantCulture) : null;
                case "Double":
                case "Distance":
                    return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double d) ? d.ToString("R", CultureInfo.InvariantCulture) : null;
                default:
                    return text;
            }
        }

        private static Dictionary<string, string> ReadValues(string path)
        {
            var values = new Dictionary<string, string>();
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                    if (line.IndexOf('=') > 0)
                        values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
            return values;
        }

        // All values, or (onlyTicked) those whose filter box is ticked, merged into the file's other values.
        internal void WriteFile(string path, bool onlyTicked)
        {
            Dictionary<string, string> values = onlyTicked ? ReadValues(path) : new Dictionary<string, string>();
            foreach (var bound in structuresExtender.Bindings)
            {
                if (bound.Value.IsFilter || onlyTicked && structuresExtender.Bindings.Any(b => b.Value.IsFilter && b.Value.Name == bound.Value.Name && !((CheckBox)b.Key).Checked))
                    continue;
                string value = ValueOf(bound.Key, bound.Value);
                if (value == null)
                    values.Remove(bound.Value.Name);
                else
                    values[bound.Value.Name] = value;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, values.Select(v => v.Key + "=" + v.Value));
        }

        internal void ReadFile(string path)
        {
            Dictionary<string, string> values = ReadValues(path);
            foreach (var bound in structuresExtender.Bindings.ToList())
                if (!bound.Value.IsFilter && values.TryGetValue(bound.Value.Name, out string value))
                    SetAttributeValue(bound.Key, bound.Value.Type == "Double" || bound.Value.Type == "Distance" ? double.Parse(value, CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture) : value);
        }
    }
}

namespace Tekla.Structures.Dialog.UIControls
{
    // Save / Load the set named in the list, Save as the name in the box; lists the saved sets of the plug-in.
    public class SaveLoad : UserControl
    {
        private readonly ComboBox sets = new ComboBox { Text = "standard", Width = 150 };
        private readonly TextBox saveAsName = new TextBox { Width = 150 };

        public SaveLoad()
        {
            var row = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
            row.Controls.AddRange(new Control[] { NewButton("Save", (s, e) => Form.WriteFile(SetFile(sets.Text), false)), NewButton("Load", (s, e) => Form.ReadFile(SetFile(sets.Text))), sets, NewButton("Save as", SaveAs), saveAsName });
            Controls.Add(row);
            Height = 31;
        }

        private PluginFormBase Form { get { return (PluginFormBase)FindForm(); } }
        private string SetFile(string name) { return Path.Combine(Form.AttributeFolder, name + "." + Form.PluginName); }

        private void SaveAs(object sender, EventArgs e)
        {
            Form.WriteFile(SetFile(saveAsName.Text), false);
            ListSets();
            sets.Text = saveAsName.Text;
        }

        private void ListSets()
        {
            sets.Items.Clear();
            if (Directory.Exists(Form.AttributeFolder))
                sets.Items.AddRange(Directory.GetFiles(Form.AttributeFolder, "*." + Form.PluginName).Select(Path.GetFileNameWithoutExtension).ToArray());
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ListSets();
        }

        internal static Button NewButton(string text, EventHandler click)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }
    }

    public class OkApplyModifyGetOnOffCancel : UserControl
    {
        public event EventHandler OkClicked, ApplyClicked, ModifyClicked, GetClicked, OnOffClicked, CancelClicked;

        public OkApplyModifyGetOnOffCancel()
        {
            var row = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
            row.Controls.AddRange(new Control[] {
                SaveLoad.NewButton("OK", (s, e) => OkClicked?.Invoke(this, e)), SaveLoad.NewButton("Apply", (s, e) => ApplyClicked?.Invoke(this, e)),
                SaveLoad.NewButton("Modify", (s, e) => ModifyClicked?.Invoke(this, e)), SaveLoad.NewButton("Get", (s, e) => GetClicked?.Invoke(this, e)),
                SaveLoad.NewButton("On/off", (s, e) => OnOffClicked?.Invoke(this, e)), SaveLoad.NewButton("Cancel", (s, e) => CancelClicked?.Invoke(this, e)) });
            Controls.Add(row);
            Height = 33;
        }
    }

    // A drop-down list of the images of ImageList (drawn with their index).
    public class ImageListComboBox : ComboBox
    {
        private ImageList imageList;

        public event EventHandler ImageListComboBoxSelectedIndexChanged;

        public ImageListComboBox()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public ImageList ImageList
        {
            get { return imageList; }
            set
            {
                imageList = value;
                ItemHeight = value.ImageSize.Height;
                Items.Clear();
                for (int i = 0; i < value.Images.Count; i++)
                    Items.Add(i);
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index < 0)
                return;
            imageList.Draw(e.Graphics, e.Bounds.Location, e.Index);
            TextRenderer.DrawText(e.Graphics, e.Index.ToString(), Font, new Point(e.Bounds.X + imageList.ImageSize.Width + 2, e.Bounds.Y), e.ForeColor);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            ImageListComboBoxSelectedIndexChanged?.Invoke(this, e);
        }
    }

    // The catalogs are buttons that ask for the name; SelectionDone follows a confirmed choice.
    public class ProfileCatalog : Button
    {
        public string SelectedProfile { get; set; } = "";

        public event EventHandler SelectionDone;

        public ProfileCatalog() { Text = "..."; }

        /// <summary>
        /// Tekla's control opens the profile catalog; this stub asks for the name in a plain text
        /// box instead.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            string profile = MaterialCatalog.Ask("Profile", SelectedProfile);
            if (profile == null)
                return;
            SelectedProfile = profile;
            SelectionDone?.Invoke(this, e);
        }
    }

    public class MaterialCatalog : Button
    {
        public string SelectedMaterial { get; set; } = "";

        public event EventHandler SelectionDone;

        public MaterialCatalog() { Text = "..."; }

        /// <summary>
        /// Likewise, a plain text box stands in for Tekla's material catalog.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            string material = Ask("Material", SelectedMaterial);
            if (material == null)
                return;
            SelectedMaterial = material;
            SelectionDone?.Invoke(this, e);
        }

        internal static string Ask(string title, string value)
        {
            using (var dialog = new Form { Text = title, ClientSize = new Size(240, 64), FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, StartPosition = FormStartPosition.CenterParent })
            {
                var box = new TextBox { Text = value, Bounds = new Rectangle(8, 8, 224, 20) };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(157, 34, 75, 23) };
                dialog.Controls.AddRange(new Control[] { box, ok });
                dialog.AcceptButton = ok;
                return dialog.ShowDialog() == DialogResult.OK ? box.Text : null;
            }
        }
    }
}
