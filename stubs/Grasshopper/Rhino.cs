// Stand-in for the host program (RhinoCommon and GH_IO): only the members the plug-in calls. A
// renderer is not rebuilt: a document has four named viewports, and a capture is a plain bitmap of
// the viewport's size or the size asked for.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Display;

namespace Rhino
{
    public class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; set; } = new RhinoDoc();

        public ViewTable Views { get; } = new ViewTable();
    }
}

namespace Rhino.Display
{
    public class ViewTable
    {
        private readonly List<RhinoView> _views = new List<RhinoView>
        {
            new RhinoView("Perspective"), new RhinoView("Top"), new RhinoView("Front"), new RhinoView("Right")
        };

        public RhinoView ActiveView => _views[0];

        public RhinoView Find(string mainViewportName, bool compareCase)
        {
            var comparison = compareCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            return _views.Find(v => string.Equals(v.Name, mainViewportName, comparison));
        }
    }

    public class RhinoView
    {
        internal RhinoView(string name) { Name = name; }

        public string Name { get; }
        public Size Size { get; } = new Size(640, 480);

        public Bitmap CaptureToBitmap() => CaptureToBitmap(Size);

        public Bitmap CaptureToBitmap(Size size)
        {
            var bitmap = new Bitmap(size.Width, size.Height);
            using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.FromArgb(190, 190, 190));
            return bitmap;
        }
    }
}

// Present only because plug-in files import these namespaces.
namespace Rhino.Geometry
{
    public struct Point3d { }
}

namespace GH_IO.Serialization
{
    public interface GH_IWriter { }
}
