// Replaces cs_net_lib's dialog helpers: CSLocalization (texts from a translation file
// <Localization><Text Key="key">text</Text>...</Localization>), UIPosition and UIHelp.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Tekla.Structures.Dialog.UIControls;

namespace cs_net_lib
{
    public class CSLocalization
    {
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        // The file is looked for beside this library, then in the program's folder; without it every key stays itself.
        public CSLocalization(string fileName)
        {
            string library = typeof(CSLocalization).Assembly.Location;
            string path = new[] { string.IsNullOrEmpty(library) ? null : Path.GetDirectoryName(library), AppDomain.CurrentDomain.BaseDirectory }
                .Where(folder => folder != null).Select(folder => Path.Combine(folder, fileName)).FirstOrDefault(File.Exists);
            if (path == null) return;
            foreach (XElement text in XDocument.Load(path).Root.Elements("Text").Where(t => t.Attribute("Key") != null))
                texts[text.Attribute("Key").Value] = text.Value;
        }

        public string GetText(string key)
        {
            return key != null && texts.TryGetValue(key, out string text) ? text : key;
        }

        // Replaces the text of the form and of every control in it that is a key of the file.
        public void Localize(Control control)
        {
            if (control.Text != null && texts.TryGetValue(control.Text, out string text)) control.Text = text;
            foreach (Control child in control.Controls) Localize(child);
        }
    }

    // Keeps the dialog's place (and size, when withSize) on closing and puts it back when the dialog opens again.
    public class UIPosition
    {
        private static readonly Dictionary<string, Rectangle> Places = new Dictionary<string, Rectangle>();

        public UIPosition(Form form, bool withSize)
        {
            string key = form.GetType().FullName;
            form.Load += delegate
            {
                if (!Places.TryGetValue(key, out Rectangle place)) return;
                form.StartPosition = FormStartPosition.Manual;
                form.Location = place.Location;
                if (withSize) form.Size = place.Size;
            };
            form.FormClosing += delegate { Places[key] = form.Bounds; };
        }
    }

    // Help for the dialog: there is no help host here, so F1 and the help button have no topic to open.
    public class UIHelp
    {
        public UIHelp(Form form, HelpProvider helpProvider, SaveLoad saveLoad, string topic) { }
    }
}
