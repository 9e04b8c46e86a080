/*
 * Checks the shared helpers that the request builders lean on, partly directly through
 * SharedBatchBuilders and partly through components. The cases cover how parallel lists of unequal
 * length are padded and how colour text becomes a JSON colour on a 0 to 1 scale. They also cover
 * how a component fed an RQ from an earlier one takes its range from there.
 */
using System.Linq;
using Grasshopper.Kernel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SheetsConnect.Tests
{
    /// <summary>The rules the jobs rest on: parallel lists, colours and range chaining.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Three start rows get only two colours, so the third range reuses the last colour #FFFFFF
        /// and the reds are 0, 1, 1. At with index 4 on a two-item array gives its last item, 7; an
        /// empty or null array gives the fallback.
        /// </summary>
        [Fact]
        public void AShorterListReusesItsLastValueAndAnEmptyOneTheFallback()
        {
            var c = Host.Run(new BackgroundColorStyleComponent(), ("SR", new[] { 0, 1, 2 }), ("BG", new[] { "#000000", "#FFFFFF" }));
            var reds = Host.Out(c, "RQ").Select(j => (double)JObject.Parse(j).SelectToken("repeatCell.cell.userEnteredFormat.backgroundColor.red")).ToList();
            Assert.Equal(new[] { 0.0, 1.0, 1.0 }, reds);

            Assert.Equal(7, SharedBatchBuilders.At(new[] { 5, 7 }, 4, 0));
            Assert.Equal(9, SharedBatchBuilders.At(new int[0], 0, 9));
            Assert.Equal(9, SharedBatchBuilders.At<int>(null, 0, 9));
        }

        /// <summary>
        /// 51/255, 102/255 and 204/255 give 0.2, 0.4 and 0.8. #36c doubles each digit to #3366cc,
        /// and blank or unrecognised text gives black.
        /// </summary>
        [Theory]
        [InlineData("#3366CC", 0.2, 0.4, 0.8)]
        [InlineData("#36c", 0.2, 0.4, 0.8)]
        [InlineData(" 51, 102 ,204 ", 0.2, 0.4, 0.8)]
        [InlineData("", 0, 0, 0)]
        [InlineData("teal", 0, 0, 0)]
        public void ParseColorReadsHexShortHexAndRgb(string text, double red, double green, double blue)
        {
            JObject color = SharedBatchBuilders.ParseColor(text);
            Assert.Equal(red, (double)color["red"], 6);
            Assert.Equal(green, (double)color["green"], 6);
            Assert.Equal(blue, (double)color["blue"], 6);
        }

        /// <summary>
        /// Whitespace-only text gives no colour object, while non-blank text gives one.
        /// </summary>
        [Fact]
        public void OptColorIsNullOnlyForBlank()
        {
            Assert.Null(SharedBatchBuilders.OptColor("  "));
            Assert.NotNull(SharedBatchBuilders.OptColor("#000"));
        }

        /// <summary>
        /// The grid at row 4 with three values spans rows 4 to 5 and columns 0 to 3. The bold
        /// component takes that range instead of its own SR of 99, outputs the incoming request
        /// first and adds one remark.
        /// </summary>
        [Fact]
        public void AChainedComponentReusesTheIncomingRangesAndPassesThemFirst()
        {
            var grid = Host.Run(new WriteCellGridComponent(), ("SR", 4), ("V{0}", new[] { "a", "b", "c" }));
            string write = Host.One(grid, "RQ");
            var bold = Host.Run(new BoldStyleComponent(), ("RQ", write), ("SR", 99));

            var output = Host.Out(bold, "RQ");
            Assert.Equal(write, output[0]);
            var range = JObject.Parse(output[1])["repeatCell"]["range"];
            Assert.Equal(new[] { 4, 5, 0, 3 }, new[] { "startRowIndex", "endRowIndex", "startColumnIndex", "endColumnIndex" }.Select(k => (int)range[k]));
            Assert.Single(Host.Messages(bold, GH_RuntimeMessageLevel.Remark));
        }

        /// <summary>
        /// The incoming addSheet request has no range to reuse, so the component outputs nothing
        /// and raises one error.
        /// </summary>
        [Fact]
        public void ChainingFromRequestsWithoutARangeGivesAnErrorAndNoOutput()
        {
            var name = Host.Run(new AddNamedRangeJsonComponent(), ("N", "Block"), ("RQ", "{\"addSheet\":{\"properties\":{}}}"));
            Assert.Empty(Host.Out(name, "RQ"));
            Assert.Single(Host.Messages(name, GH_RuntimeMessageLevel.Error));
        }
    }
}
