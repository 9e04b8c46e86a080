/*
 * Gives the host the plug-in's name, description, author, icon and fixed id. The example's list
 * mode prints Name and Description from this class.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    /// <summary>
    /// What the host reads first when it loads the plug-in.
    /// </summary>
    public class SheetsConnectInfo : GH_AssemblyInfo
    {
        public override string Name => "Sheets Connect";

        public override string Description =>
            "Builds Google Sheets batchUpdate requests and calls the Sheets and Drive services from the canvas.";

        public override string AuthorName => "Sheets Connect";

        public override Bitmap Icon => Properties.Resources.GS_SheetsConnectLogo;

        /// <summary>
        /// The Guid text is constant, so every call returns the same id.
        /// </summary>
        public override Guid Id => new Guid("5d0c6a8e-2b7f-4c1e-9a43-7e1f0b9d3c26");
    }
}
