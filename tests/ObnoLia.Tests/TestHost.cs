// Test host: loads a model and attributes as the example does, feeds the picks on standard input,
// and tries Run's work behind the licence check (SetInput, LoadMainAndSecondaryPoints, RunMain), as Run does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ObnoLia;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObnoLia.Tests
{
	public class TestHost
	{
		public static readonly string Sample = FindSample();
		public List<ModelObject> Loaded;
		public ObnoLiaPlugin Plugin;
		public List<InputDefinition> Input;
		public string Folder;
		public StringWriter Printed;

		static string FindSample()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "example", "sample")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			return Path.Combine(dir, "example", "sample");
		}

		// A model folder: the sample's model (or the given lines) and attributes, with the given attribute lines after the sample's.
		public TestHost(string attributes = "", string modelText = null)
		{
			Model model = new Model();
			// All objects from earlier tests are deleted; ?. skips null entries.
			Objects().ForEach(o => o?.Delete());
			// The plane is reset to global because RunTurned leaves a turned work plane current.
			model.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane());
			// A unique folder per host keeps each test's attributes, filter files and ObnoLia.inp
			// apart.
			Folder = Path.Combine(Path.GetTempPath(), "obnolia-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			File.WriteAllText(Path.Combine(Folder, "model.txt"), modelText ?? File.ReadAllText(Path.Combine(Sample, "model.txt")));
			File.WriteAllText(Path.Combine(Folder, "ObnoLia.inp"), File.ReadAllText(Path.Combine(Sample, "ObnoLia.inp")) + "\n" + attributes.Replace(";", "\n"));
			// The model path is where the form's Apply writes and where filter files under
			// attributes are looked up.
			model.GetInfo().ModelPath = Folder;
			Loaded = Program.LoadModel(Path.Combine(Folder, "model.txt"));
			Plugin = new ObnoLiaPlugin(Program.ReadAttributes(Path.Combine(Folder, "ObnoLia.inp")));
		}

		// Picks as the user types them, one line a prompt, objects named by their line in the model file (1, 2, ...).
		public List<InputDefinition> Pick(string picks = "1/2/3 4/5 6/7/8/9")
		{
			string typed = string.Join("\n", picks.Split('/').Select(line => string.Join(" ",
				line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(n => Loaded[int.Parse(n) - 1].Identifier.ID))));
			TextReader oldIn = Console.In;
			TextWriter oldOut = Console.Out;
			try
			{
				// The final newline ends the last prompt's line.
				Console.SetIn(new StringReader(typed + "\n"));
				Console.SetOut(Printed = new StringWriter());
				return Input = Plugin.DefineInput();
			}
			finally
			{
				Console.SetIn(oldIn);
				Console.SetOut(oldOut);
			}
		}

		public object Settings { get { return Field(Plugin, "settings"); } }

		public static object Field(object target, string name)
		{
			FieldInfo field = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (field != null)
				return field.GetValue(target);
			// This falls back to a property of that name; it throws if there is neither.
			return target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
		}

		static void Call(object target, string name, params object[] args)
		{
			target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
		}

		// What Run does once the licence check lets it through; returns the parts it created.
		public List<Part> Run(string picks = "1/2/3 4/5 6/7/8/9")
		{
			Pick(picks);
			Call(Settings, "SetInput", Input);
			Assert.True((bool)Field(Settings, "IsInputComplete"));
			// New parts are recognised by IDs above every loaded object's ID.
			int lastId = Loaded.Max(o => o.Identifier.ID);
			Call(Plugin, "LoadMainAndSecondaryPoints");
			Call(Plugin, "RunMain");
			return Objects().OfType<Part>().Where(p => p.Identifier.ID > lastId).ToList();
		}

		public static List<ModelObject> Objects()
		{
			List<ModelObject> objects = new List<ModelObject>();
			ModelObjectEnumerator all = new Model().GetModelObjectSelector().GetAllObjects();
			while (all.MoveNext())
				objects.Add(all.Current);
			return objects;
		}
	}
}
