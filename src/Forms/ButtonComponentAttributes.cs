/*
 * Grows the component's canvas box by a strip for the button, paints the owner's ButtonLabel in
 * that strip, and turns a left click inside it into ButtonComponent.Press, which runs one solution
 * with the trigger set. Layout has to run before any click is tested, because Layout is what sets
 * the button rectangle.
 */
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Attributes;

namespace SheetsConnect.Forms
{
    /// <summary>
    /// Canvas attributes of a ButtonComponent: the button sits under the component, shows
    /// ButtonLabel, and a left click on it presses the component.
    /// </summary>
    public class ButtonComponentAttributes : GH_ComponentAttributes
    {
        /// <summary>
        /// The strip added under the component. The button fills all of it except 2 pixels at the
        /// bottom.
        /// </summary>
        private const int ButtonHeight = 22;
        private RectangleF _buttonBounds;

        public ButtonComponentAttributes(ButtonComponent owner) : base(owner)
        {
        }

        protected override void Layout()
        {
            base.Layout();
            RectangleF bounds = Bounds;
            bounds.Height += ButtonHeight;
            // For example, base bounds of height 46 at y 0 become height 68. The button then
            // starts at y 46, is 20 high, and is inset 2 pixels on the left and on the right.
            _buttonBounds = new RectangleF(bounds.X + 2, bounds.Bottom - ButtonHeight, bounds.Width - 4, ButtonHeight - 2);
            Bounds = bounds;
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            // The button is painted only on the objects channel, on top of whatever the base
            // attributes drew.
            if (channel != GH_CanvasChannel.Objects) return;

            graphics.FillRectangle(Brushes.DimGray, _buttonBounds);
            var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            graphics.DrawString(((ButtonComponent)Owner).ButtonLabel, SystemFonts.DefaultFont, Brushes.White, _buttonBounds, format);
        }

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            // A right click, or a left click outside the strip, falls through to the base
            // attributes and does not press.
            if (e.Button == MouseButtons.Left && _buttonBounds.Contains(e.CanvasLocation))
            {
                ((ButtonComponent)Owner).Press();
                return GH_ObjectResponse.Handled;
            }
            return base.RespondToMouseDown(sender, e);
        }
    }
}
