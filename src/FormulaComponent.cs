/*
 * Passes a function name and a list of argument strings to FormulaBuilders.BuildFormula and
 * outputs the single string it returns. The leading = sign, the joining of arguments and the
 * blank-function case are all handled by that builder, not here.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace SheetsConnect
{
    public class FormulaComponent : GH_Component
    {
        public FormulaComponent()
          : base("Insert Formula", "InsFormula",
                 "Builds a Sheets formula string from a function name and arguments, e.g. Function \"SUM\" + Arguments [\"A1:A10\"] -> \"=SUM(A1:A10)\". Feed Value into Write Cell Grid's Values tree.",
                 PluginUtilities.TabName,
                 PluginUtilities.CategoryAJInsert)
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Function", "F", "Function name, e.g. \"SUM\", \"IF\", \"VLOOKUP\" (blank = no function, just wraps Arguments[0])", GH_ParamAccess.item, "");
            pManager.AddTextParameter("Arguments", "Args", "Argument expressions — cell refs, ranges, literals, or nested formula strings without the leading =", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Value", "V", "The formula string, e.g. \"=SUM(A1:A10)\"", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var function = "";
            var arguments = new List<string>();

            // Function defaults to an empty string, which sends the builder into its no-function
            // case described on the input.
            DA.GetData(0, ref function);
            DA.GetDataList(1, arguments);

            var result = FormulaBuilders.BuildFormula(function, arguments);
            DA.SetData(0, result);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return SheetsConnect.Properties.Resources.GS_Formula; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("e737c188-37c1-4141-bbb4-4ee1a1a44ec0"); }
        }
    }
}
