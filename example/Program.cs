// Host program: does Tekla Structures' part for the ObnoLia plug-in (model file, attribute file, picks, run; or the dialog).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ObnoLia;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;

/// <summary>
/// Runs the ObnoLia plug-in outside Tekla Structures on a model kept in one folder. Main sets the
/// model path, then does one of two things. It either shows ObnoLiaForm, or it loads model.txt,
/// builds the plug-in from ObnoLia.inp, runs it when DefineInput returns a list and prints every
/// model object as a line of type, ID, part texts and points.
/// </summary>
public static class Program
{
	[STAThread]
	static int Main(string[] args)
	{
		bool dialog = args.Length == 2 && args[0] == "--dialog";
		// The arguments must be either '--dialog' followed by the folder, or the folder alone.
		// Anything else, such as two arguments without '--dialog', exits with 1.
		if (args.Length != (dialog ? 2 : 1))
		{
			Console.Error.WriteLine("usage: ObnoLia.Example.exe [--dialog] <model folder>");
			return 1;
		}
		string folder = Path.GetFullPath(args[args.Length - 1]);
		Model model = new Model();
		// This is set before either branch because the dialog writes its files under this path,
		// and ObnoLia.inp is read from the same folder.
		model.GetInfo().ModelPath = folder;
		if (dialog)
		{
			Application.Run(new ObnoLiaForm());
			return 0;
		}
		LoadModel(Path.Combine(folder, "model.txt"));
		ObnoLiaPlugin plugin = new ObnoLiaPlugin(ReadAttributes(Path.Combine(folder, "ObnoLia.inp")));
		List<InputDefinition> input = plugin.DefineInput();
		if (input != null)
		{
			// A definition holds one Identifier or an ArrayList of them; a single one is wrapped
			// so both cases print as space-separated IDs.
			Console.WriteLine("Input: " + string.Join(" | ", input.Select(d => string.Join(" ", (d.GetInput() as ArrayList ?? new ArrayList { d.GetInput() }).Cast<Identifier>().Select(id => id.ID)))));
			plugin.Run(input);
		}
		ModelObjectEnumerator all = model.GetModelObjectSelector().GetAllObjects();
		while (all.MoveNext())
		{
			ModelObject mo = all.Current;
			Part part = mo as Part;
			string[] text = part == null ? new string[0] : new[] { part.Name, part.Class, part.Profile.ProfileString };
			// Only parts add name, class and profile, with empty ones shown as '-'. For example, a
			// part might print as 'Beam 5 B1 - HEA200 0,0,0 6000,0,0'.
			Console.WriteLine(string.Join(" ", new[] { mo.GetType().Name, mo.Identifier.ID.ToString() }
				.Concat(text.Select(s => string.IsNullOrEmpty(s) ? "-" : s)).Concat(PointsOf(mo).Select(p =>
				string.Format(CultureInfo.InvariantCulture, "{0:0.##},{1:0.##},{2:0.##}", p.X, p.Y, p.Z)))));
		}
		return 0;
	}

	// One object per line: type name class profile material x,y,z x,y,z ... ("-" = empty); control lines and points: type and points only.
	public static List<ModelObject> LoadModel(string file)
	{
		List<ModelObject> loaded = new List<ModelObject>();
		foreach (string line in File.ReadAllLines(file))
		{
			string[] t = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (t.Length == 0 || t[0].StartsWith("#"))
				continue;
			// Every token with a comma is a point, taken in file order, and only its first three
			// numbers are used.
			List<Point> points = t.Where(s => s.Contains(",")).Select(s => s.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray())
				.Select(v => new Point(v[0], v[1], v[2])).ToList();
			// The remaining tokens are the text fields by position, with '-' meaning empty, so
			// 'Beam B1 - HEA200 S235 0,0,0 6000,0,0' gives an empty class.
			string[] text = t.Skip(1).Where(s => !s.Contains(",")).Select(s => s == "-" ? string.Empty : s).ToArray();
			ModelObject mo;
			// Beam and ControlLine use the first two points and ControlPoint uses the first;
			// PolyBeam and ContourPlate take all of them as contour points below.
			switch (t[0])
			{
				case "Beam": mo = new Beam(points[0], points[1]); break;
				case "PolyBeam": mo = new PolyBeam(); break;
				case "ContourPlate": mo = new ContourPlate(); break;
				case "ControlLine": mo = new ControlLine { Line = new LineSegment(points[0], points[1]) }; break;
				case "ControlPoint": mo = new ControlPoint(points[0]); break;
				default: throw new FormatException("unknown object type: " + line);
			}
			if (ContourOf(mo) != null)
				points.ForEach(p => ContourOf(mo).ContourPoints.Add(new ContourPoint(p, null)));
			Part part = mo as Part;
			if (part != null)
			{
				part.Name = text[0];
				part.Class = text[1];
				part.Profile.ProfileString = text[2];
				part.Material.MaterialString = text[3];
			}
			mo.Insert();
			loaded.Add(mo);
		}
		return loaded;
	}

	// Attribute file: one "name=value" line per [StructuresField] name (invariant culture); absent fields stay 0 / empty.
	public static StructuresData ReadAttributes(string file)
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		// Each line is split at its first '=' only, lines without one are skipped, and a repeated
		// name keeps its last value.
		if (File.Exists(file))
			foreach (string[] pair in File.ReadAllLines(file).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2))
				values[pair[0].Trim()] = pair[1].Trim();
		StructuresData data = new StructuresData();
		foreach (FieldInfo field in typeof(StructuresData).GetFields())
		{
			StructuresFieldAttribute attribute = field.GetCustomAttribute<StructuresFieldAttribute>();
			string value;
			if (field.FieldType == typeof(string))
				field.SetValue(data, string.Empty);
			// Empty values reach only string fields. A numeric field whose line reads 'name='
			// keeps its default, since an empty string cannot be converted.
			if (attribute != null && values.TryGetValue(attribute.AttributeName, out value) && (value.Length > 0 || field.FieldType == typeof(string)))
				field.SetValue(data, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
		}
		return data;
	}

	static Contour ContourOf(ModelObject mo)
	{
		return mo is PolyBeam ? ((PolyBeam)mo).Contour : (mo as ContourPlate)?.Contour;
	}

	static IEnumerable<Point> PointsOf(ModelObject mo)
	{
		if (mo is Beam)
			return new[] { ((Beam)mo).StartPoint, ((Beam)mo).EndPoint };
		if (ContourOf(mo) != null)
			return ContourOf(mo).ContourPoints.Cast<Point>();
		if (mo is ControlLine)
			return new[] { ((ControlLine)mo).Line.Point1, ((ControlLine)mo).Line.Point2 };
		if (mo is ControlPoint)
			return new[] { ((ControlPoint)mo).Point };
		return new Point[0];
	}
}
