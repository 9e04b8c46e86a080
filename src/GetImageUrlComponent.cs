/*
 * Button-triggered component that resolves an image to a URL string. It either passes a given URL
 * through, or uploads image bytes with SheetsConnectClient and returns the URL the client reports.
 * Inputs are tried in a fixed order: a non-blank URL wins, otherwise a Bitmap is encoded as PNG,
 * otherwise the file at File Path is read. Reading happens before the token check, so a bad path
 * is reported even without a token, while the URL passthrough needs no token at all. MimeTypeFor
 * derives the upload content type from the file name chosen for the bytes.
 */
using System;
using System.IO;
using Grasshopper.Kernel;
using Newtonsoft.Json.Linq;
using Rhino.Display;
using Rhino.Geometry;

namespace SheetsConnect
{
    public class GetImageUrlComponent : ButtonComponent
    {
        public GetImageUrlComponent()
            : base("Get Image URL", "ImgURL",
                "Resolves an image to a public URL usable by Insert Image. Priority: URL (passthrough) > Bitmap > File Path — Bitmap/File Path are uploaded to Google Drive and made link-public, since Sheets can only fetch a public URL.",
                PluginUtilities.TabName, PluginUtilities.CategoryAJInsert)
        {
        }

        public override string ButtonLabel
        {
            get { return "Get URL"; }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Token", "T", "Google OAuth 2.0 access token (needed only when uploading a Bitmap or File Path; not used for URL passthrough).", GH_ParamAccess.item);
            pManager.AddGenericParameter("Bitmap", "BM", "In-memory image to host (e.g. from another plugin). Ignored if URL is supplied.", GH_ParamAccess.item);
            pManager.AddTextParameter("File Path", "FP", "Local path of an image to host (e.g. from Capture Rhino View). Ignored if URL or Bitmap is supplied.", GH_ParamAccess.item, "");
            pManager.AddTextParameter("URL", "U", "Already-public image URL — passed through unchanged with no upload.", GH_ParamAccess.item, "");
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Image URL", "IU", "Publicly accessible URL of the image — wire into Insert Image's Image URL input.", GH_ParamAccess.item);
        }

        /// <summary>
        /// Runs only on a button press, so each press uploads at most once.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (!IsTriggered) return;

            string token = "";
            System.Drawing.Bitmap bitmap = null;
            string filePath = "";
            string url = "";
            DA.GetData(0, ref token);
            // If nothing castable to a Bitmap arrives, bitmap stays null and the File Path branch
            // is tried next.
            DA.GetData(1, ref bitmap);
            DA.GetData(2, ref filePath);
            DA.GetData(3, ref url);

            // The passthrough returns before any token or file handling, so a URL input never
            // triggers an upload.
            if (!string.IsNullOrWhiteSpace(url))
            {
                DA.SetData(0, url);
                return;
            }

            byte[] bytes;
            string fileName;
            try
            {
                if (bitmap != null)
                {
                    using (var ms = new MemoryStream())
                    {
                        // Re-encoding to PNG gives any in-memory bitmap one known format, which
                        // matches the fixed image.png name and therefore the image/png type from
                        // MimeTypeFor.
                        bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                        bytes = ms.ToArray();
                    }
                    fileName = "image.png";
                }
                else if (!string.IsNullOrWhiteSpace(filePath))
                {
                    bytes = File.ReadAllBytes(filePath);
                    fileName = Path.GetFileName(filePath);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No URL, Bitmap or File Path given.");
                    return;
                }
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Could not read the image: " + ex.Message);
                return;
            }

            if (string.IsNullOrWhiteSpace(token))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Token is empty.");
                return;
            }

            var client = new SheetsConnectClient(token);
            // Blocks until the upload completes; on failure only the error message is raised and
            // the Image URL output is left unset.
            var (ok, imageUrl, error) = client.UploadImageAndGetUrlAsync(bytes, fileName, MimeTypeFor(fileName))
                .GetAwaiter().GetResult();
            if (!ok)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, error);
                return;
            }
            DA.SetData(0, imageUrl);
        }

        /// <summary>
        /// Maps by lower-cased extension only. For example, view.JPG gives .jpg and image/jpeg,
        /// while .bmp, .webp or no extension at all fall to the image/png default whatever the
        /// actual bytes are.
        /// </summary>
        private static string MimeTypeFor(string fileName)
        {
            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            switch (ext)
            {
                case ".jpg":
                case ".jpeg":
                    return "image/jpeg";
                case ".gif":
                    return "image/gif";
                default:
                    return "image/png";
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.GS_GetImageUrl; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("bd5f5109-5b4f-4469-99c8-8c03e15b3910"); }
        }
    }
}
