/*
 * Lets tests drive a component without a canvas, in the order Feed, then Click, then read the
 * outputs. Feed writes volatile data straight into the inputs. Click lays out the attributes and
 * sends a left mouse-down near the bottom centre, and Run falls back to one expired solution when
 * no click is handled. Out, One and Json read outputs back as text, flattening all branches in
 * path order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Newtonsoft.Json.Linq;

namespace SheetsConnect.Tests
{
    /// <summary>Drives a component as the canvas does: feeds inputs by nickname ("V{1}" for tree
    /// branch 1; an array for several items), clicks where a button sits and, when nothing takes
    /// the click, runs one solution.</summary>
    internal static class Host
    {
        /// <summary>
        /// Returns the same component so calls can be chained. A handled click counts as the run,
        /// so no extra solution is forced after it.
        /// </summary>
        public static T Run<T>(T component, params (string input, object value)[] data) where T : GH_Component
        {
            Feed(component, data);
            if (!Click(component)) component.ExpireSolution(true);
            return component;
        }

        public static void Feed(GH_Component component, params (string input, object value)[] data)
        {
            foreach (var (key, value) in data)
            {
                string name = key;
                // A key like V{1} splits into input V and branch 1; with no brace, the whole key
                // names the input and branch 0 is used.
                int branch = 0, brace = key.IndexOf('{');
                if (brace >= 0)
                {
                    branch = int.Parse(key.Substring(brace + 1).TrimEnd('}'));
                    name = key.Substring(0, brace);
                }
                var input = component.Params.Input.Single(p => p.NickName == name);
                // Strings are enumerable but are kept as one item, so only arrays and other
                // non-string collections add several items.
                var items = value is IEnumerable list && !(value is string) ? list.Cast<object>() : new[] { value };
                foreach (object item in items) input.AddVolatileData(new GH_Path(branch), item);
            }
        }

        public static bool Click(GH_Component component)
        {
            var attributes = component.Attributes;
            attributes.PerformLayout();
            // The point is the horizontal centre of the bounds, 5 pixels above the lower edge.
            RectangleF b = attributes.Bounds;
            var click = new GH_CanvasMouseEvent(new PointF(b.X + b.Width / 2, b.Bottom - 5), MouseButtons.Left);
            return attributes.RespondToMouseDown(new GH_Canvas(), click) == GH_ObjectResponse.Handled;
        }

        /// <summary>Every item of an output, as text.</summary>
        public static List<string> Out(GH_Component component, string nickname)
        {
            var data = component.Params.Output.Single(p => p.NickName == nickname).VolatileData;
            // Branches are read in the order of their paths and concatenated; a null item yields
            // null.
            return data.Paths.SelectMany(p => data.get_Branch(p)).Select(g => g?.ToString()).ToList();
        }

        /// <summary>
        /// Returns null when the output is empty and throws when it holds more than one item.
        /// </summary>
        public static string One(GH_Component component, string nickname) => Out(component, nickname).SingleOrDefault();

        public static JObject Json(GH_Component component, string nickname, int index = 0)
            => JObject.Parse(Out(component, nickname)[index]);

        public static IList<string> Messages(GH_Component component, GH_RuntimeMessageLevel level)
            => component.RuntimeMessages(level);
    }
}
