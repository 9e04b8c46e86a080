// The host's part, played from the command line: loads the built plug-in from file, lists what it
// offers, or creates one component, feeds its inputs, presses its button, runs one solution and
// prints its outputs and messages.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

/// <summary>
/// Exit codes: 0 after listing, printing a value list or solving, and 1 for an unknown name or a
/// malformed argument.
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        // example/bin/<configuration>/net48/ -> src/bin/<configuration>/net48/SheetsConnect.dll
        string here = AppDomain.CurrentDomain.BaseDirectory;
        // With base directory example/bin/Debug/net48/, the parent directory is Debug. The
        // configuration name is taken from there, so the example loads the plug-in built in the
        // same configuration.
        string configuration = new DirectoryInfo(here).Parent.Name;
        // The four ".." steps climb out of net48, Debug, bin and example to reach the folder that
        // holds src.
        string pluginPath = Path.GetFullPath(Path.Combine(here, "..", "..", "..", "..", "src", "bin", configuration, "net48", "SheetsConnect.dll"));
        // As the canvas does, assemblies that the plug-in brings are found beside it.
        AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
        {
            // The handler is registered before the plug-in loads, so references are resolved
            // during the load and the instantiation below. Returning null for a missing file lets
            // the runtime report the failure as usual.
            string candidate = Path.Combine(Path.GetDirectoryName(pluginPath), new AssemblyName(e.Name).Name + ".dll");
            return File.Exists(candidate) ? Assembly.LoadFrom(candidate) : null;
        };
        Assembly plugin = Assembly.LoadFrom(pluginPath);
        // Every exported, non-abstract document object is instantiated once through its
        // parameterless constructor. Components and value lists both end up in this list, which
        // serves both listing and lookup.
        var objects = plugin.GetExportedTypes()
            .Where(t => !t.IsAbstract && typeof(GH_DocumentObject).IsAssignableFrom(t))
            .Select(t => (GH_DocumentObject)Activator.CreateInstance(t))
            .ToList();

        if (args.Length == 0)
        {
            // First throws if the plug-in exports no assembly-info type.
            var info = (GH_AssemblyInfo)Activator.CreateInstance(plugin.GetExportedTypes().First(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t)));
            Console.WriteLine(info.Name + " - " + info.Description);
            // The groups are sorted ordinally by the raw subcategory, so the leading spaces in the
            // plug-in's group names set the printed order. The Trim below hides those spaces.
            foreach (var group in objects.GroupBy(o => o.SubCategory).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                Console.WriteLine();
                Console.WriteLine("[" + group.Key.Trim() + "]");
                foreach (var o in group)
                    Console.WriteLine("  " + o.Name + " (" + o.NickName + ") icon " + o.Icon_24x24.Width + "x" + o.Icon_24x24.Height);
            }
            return 0;
        }

        // Name and nickname are both matched, case-insensitively. When several objects match, the
        // first one in exported-type order wins.
        var found = objects.FirstOrDefault(o => string.Equals(o.Name, args[0], StringComparison.OrdinalIgnoreCase)
                                             || string.Equals(o.NickName, args[0], StringComparison.OrdinalIgnoreCase));
        if (found == null)
        {
            Console.Error.WriteLine("No component or value list named " + args[0]);
            return 1;
        }
        // A value list is not solved. Its items are printed instead.
        if (found is GH_ValueList list)
        {
            foreach (var item in list.ListItems) Console.WriteLine(item.Name + " = " + item.Value);
            return 0;
        }

        // This cast throws if the matched object is neither a value list nor a component.
        var component = (GH_Component)found;
        foreach (string arg in args.Skip(1))
        {
            // Input=value, or Input{i}=value for branch i of a tree input.
            int eq = arg.IndexOf('=');
            // The first argument without an = stops the run before anything is solved.
            if (eq < 0) { Console.Error.WriteLine("Expected Input=value: " + arg); return 1; }
            string key = arg.Substring(0, eq), text = arg.Substring(eq + 1);
            // Branch 0 is used unless a brace is given, so plain inputs all go to path {0}.
            int branch = 0, brace = key.IndexOf('{');
            if (brace >= 0)
            {
                // For Count{2}=5, the text after the brace is "2}", which is trimmed to 2, and the
                // key becomes Count. A non-numeric index makes int.Parse throw.
                branch = int.Parse(key.Substring(brace + 1).TrimEnd('}'));
                key = key.Substring(0, brace);
            }
            var input = component.Params.Input.FirstOrDefault(p => string.Equals(p.Name, key, StringComparison.OrdinalIgnoreCase)
                                                                 || string.Equals(p.NickName, key, StringComparison.OrdinalIgnoreCase));
            if (input == null) { Console.Error.WriteLine("No input named " + key); return 1; }
            // The text is converted by the input's declared type. Integer and boolean inputs are
            // parsed, and a parse failure throws. Every other input receives the raw text.
            object value = input.Type == typeof(GH_Integer) ? int.Parse(text)
                         : input.Type == typeof(GH_Boolean) ? (object)bool.Parse(text)
                         : text;
            input.AddVolatileData(new GH_Path(branch), value);
        }

        // Click where a button sits, under the component; a component without one ignores the
        // click and is solved directly.
        var attributes = component.Attributes;
        // Layout must come first. ButtonComponentAttributes computes its button rectangle there,
        // and without it the click would miss.
        attributes.PerformLayout();
        RectangleF bounds = attributes.Bounds;
        // The click lands at the horizontal centre, 5 above the bottom. The button strip spans
        // from Bottom - 22 to Bottom - 2, so this point falls inside it.
        var click = new GH_CanvasMouseEvent(new PointF(bounds.X + bounds.Width / 2, bounds.Bottom - 5), MouseButtons.Left);
        // Handled means Press has already run one solution with IsTriggered set. Any other
        // response solves once here with the trigger off.
        if (attributes.RespondToMouseDown(new GH_Canvas(), click) != GH_ObjectResponse.Handled)
            component.ExpireSolution(true);

        foreach (var output in component.Params.Output)
        {
            Console.WriteLine(output.Name + ":");
            // Paths and items are printed in the order the output data yields them. Only tree
            // outputs prefix each item with its path, as in "{0} value".
            foreach (var path in output.VolatileData.Paths)
                foreach (var item in output.VolatileData.get_Branch(path))
                    Console.WriteLine("  " + (output.Access == GH_ParamAccess.tree ? path + " " : "") + item);
        }
        // Messages are printed for every message level, in the enum's declared order.
        foreach (GH_RuntimeMessageLevel level in Enum.GetValues(typeof(GH_RuntimeMessageLevel)))
            foreach (string message in component.RuntimeMessages(level))
                Console.WriteLine(level + ": " + message);
        // The exit code is 0 even when the component reported warnings or errors.
        return 0;
    }
}
