/*
 * On a button press, captures a Rhino viewport to a bitmap, redraws it into a 32-bit ARGB bitmap,
 * encodes that as PNG and writes it to a path chosen from the File Path input, then outputs the
 * saved path. Solves without a press return at once with no output. Missing documents or views,
 * failed captures and I/O errors become error messages rather than exceptions, and the captured
 * bitmap is disposed on every path past the capture.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Grasshopper.Kernel;
using Rhino;

namespace SheetsConnect
{
    public class CaptureRhinoViewComponent : ButtonComponent
    {
        public CaptureRhinoViewComponent()
          : base("Capture Rhino View", "Capture",
                 "Captures the active (or named) Rhino viewport to a PNG file and outputs its file path. Does not upload anywhere — host the file yourself (or via Get Image URL) and feed the resulting URL into Insert Image.",
                 PluginUtilities.TabName,
                 PluginUtilities.CategoryAJInsert)
        { }

        public override string ButtonLabel => "Capture";

        /// <summary>
        /// Only View Name and File Path are marked optional; Width and Height fall back to their
        /// default of 0.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("View Name", "VN", "Named Rhino viewport to capture (blank = the currently active viewport).", GH_ParamAccess.item, "");
            pManager.AddTextParameter("File Path", "FP", "Where to save the PNG — a full file path, or a folder to save an auto-named file inside it (blank = a temp folder).", GH_ParamAccess.item, "");
            pManager.AddIntegerParameter("Width", "W", "Capture width in pixels (0 = current viewport size).", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Height", "H", "Capture height in pixels (0 = current viewport size).", GH_ParamAccess.item, 0);

            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("File Path", "FP", "Path of the saved PNG file.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Without a press nothing is read or captured and the output stays empty, so ordinary
            // recomputes never write files.
            if (!IsTriggered) return;

            string viewName = "";
            string filePath = "";
            int width = 0;
            int height = 0;
            DA.GetData(0, ref viewName);
            DA.GetData(1, ref filePath);
            DA.GetData(2, ref width);
            DA.GetData(3, ref height);

            var doc = RhinoDoc.ActiveDoc;
            if (doc == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No active Rhino document.");
                return;
            }

            // A blank name picks the active view; the second argument to Find turns off
            // case-sensitive name matching.
            var view = string.IsNullOrWhiteSpace(viewName)
                ? doc.Views.ActiveView
                : doc.Views.Find(viewName, false);
            if (view == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.IsNullOrWhiteSpace(viewName)
                    ? "No active Rhino viewport found."
                    : $"No viewport named \"{viewName}\" found.");
                return;
            }

            // The requested size is used only when both sides are positive. Example: Width 800
            // with Height 0 captures at the viewport's own size and ignores the 800.
            Bitmap captured = width > 0 && height > 0
                ? view.CaptureToBitmap(new System.Drawing.Size(width, height))
                : view.CaptureToBitmap();

            // A null or zero-size bitmap is disposed (if present) before returning, because the
            // finally block below only covers the code after this check.
            if (captured == null || captured.Width <= 0 || captured.Height <= 0)
            {
                captured?.Dispose();
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Viewport capture failed (empty or zero-size result — is the viewport minimized?).");
                return;
            }

            try
            {
                string savePath;
                // Three cases: blank gives an auto-named file in a SheetsConnect folder under the
                // temp path, an existing folder gives an auto-named file inside it, and anything
                // else is treated as the file path itself, with its parent folder created. The
                // auto-name has one-second resolution, so two captures within the same second
                // write to the same file.
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    var folder = Path.Combine(Path.GetTempPath(), "SheetsConnect");
                    Directory.CreateDirectory(folder);
                    savePath = Path.Combine(folder, $"capture_{DateTime.Now:yyyyMMdd_HHmmss}.png");
                }
                else if (Directory.Exists(filePath))
                {
                    savePath = Path.Combine(filePath, $"capture_{DateTime.Now:yyyyMMdd_HHmmss}.png");
                }
                else
                {
                    var parentDir = Path.GetDirectoryName(filePath);
                    if (!string.IsNullOrWhiteSpace(parentDir)) Directory.CreateDirectory(parentDir);
                    savePath = filePath;
                }

                // The PNG is encoded from a fresh 32-bit ARGB copy into memory first and written
                // with a single call, so an encoding error is thrown before the target file is
                // touched.
                using (var writable = new Bitmap(captured.Width, captured.Height, PixelFormat.Format32bppArgb))
                {
                    using (var g = Graphics.FromImage(writable))
                    {
                        g.DrawImageUnscaled(captured, 0, 0);
                    }
                    using (var ms = new MemoryStream())
                    {
                        writable.Save(ms, ImageFormat.Png);
                        File.WriteAllBytes(savePath, ms.ToArray());
                    }
                }

                DA.SetData(0, savePath);
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Could not save image: " + ex.Message);
            }
            finally
            {
                // Runs after success or failure alike, releasing the captured bitmap; the writable
                // copy is already released by its using block.
                captured.Dispose();
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return SheetsConnect.Properties.Resources.GS_CaptureRhinoView; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("623b61a8-a626-47ed-8ec1-9a800812852c"); }
        }
    }
}
