// Stand-in for the host program (Grasshopper's value list, component attributes and canvas): only
// the members the plug-in and the host example call. Nothing is drawn on a screen; the example
// lays a component out and clicks it through RespondToMouseDown, as the canvas does.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Special
{
    public class GH_ValueListItem
    {
        public GH_ValueListItem(string name, string expression)
        {
            Name = name;
            Expression = expression;
        }

        public string Name { get; }
        public string Expression { get; }

        /// <summary>What the expression gives: a quoted text gives that text, a whole number an
        /// integer, true or false a boolean; anything else cannot be evaluated here.</summary>
        public IGH_Goo Value
        {
            get
            {
                string e = Expression.Trim();
                if (e.Length >= 2 && e.StartsWith("\"") && e.EndsWith("\"")) return new GH_String(e.Substring(1, e.Length - 2));
                if (int.TryParse(e, out int i)) return new GH_Integer(i);
                if (bool.TryParse(e, out bool b)) return new GH_Boolean(b);
                return null;
            }
        }
    }

    public abstract class GH_ValueList : GH_DocumentObject
    {
        protected GH_ValueList()
        {
            ListItems.Add(new GH_ValueListItem("One", "1"));
            ListItems.Add(new GH_ValueListItem("Two", "2"));
        }

        public List<GH_ValueListItem> ListItems { get; } = new List<GH_ValueListItem>();
    }
}

namespace Grasshopper.Kernel.Attributes
{
    /// <summary>Where a component sits on the canvas, how it is drawn and how it takes a click.</summary>
    public class GH_ComponentAttributes
    {
        public GH_ComponentAttributes(GH_Component owner) { Owner = owner; }

        public GH_Component Owner { get; }
        public RectangleF Bounds { get; set; }

        public void PerformLayout() => Layout();

        protected virtual void Layout()
        {
            int rows = System.Math.Max(Owner.Params.Input.Count, Owner.Params.Output.Count);
            Bounds = new RectangleF(0, 0, 120, 20 * System.Math.Max(rows, 1) + 6);
        }

        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel) { }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
            => GH_ObjectResponse.Ignore;
    }
}

namespace Grasshopper.GUI.Canvas
{
    public class GH_Canvas { }

    public enum GH_CanvasChannel { Wires, Objects, Overlay }

    public enum GH_ObjectResponse { Ignore, Handled, Capture, Release }
}

namespace Grasshopper.GUI
{
    public class GH_CanvasMouseEvent
    {
        public GH_CanvasMouseEvent(PointF canvasLocation, MouseButtons button)
        {
            CanvasLocation = canvasLocation;
            Button = button;
        }

        public PointF CanvasLocation { get; }
        public MouseButtons Button { get; }
    }
}
