/*
 * Turns parallel lists of sheet ids, rows, columns and note texts into one updateCells request
 * string for each note. Each request covers a single cell, and its fields mask is note, so the
 * cell's other data is not touched.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SheetsConnect
{
    /// <summary>Cell notes: one updateCells per note, touching only the note of one cell.</summary>
    public static class NoteBuilders
    {
        /// <summary>The sheet, row and column lists follow the parallel-list rule.</summary>
        public static List<string> BuildNotes(IList<int> sheetIds, IList<int> rows, IList<int> columns, IList<string> notes)
        {
            var requests = new List<string>();
            // The note list alone sets the count. A null note list gives no requests, whatever the
            // other lists hold.
            if (notes == null) return requests;
            for (int i = 0; i < notes.Count; i++)
            {
                // A missing row or column list gives 0. A short list repeats its last item, so
                // rows [3] with two notes puts both notes on row 3.
                int row = SharedBatchBuilders.At(rows, i, 0);
                int column = SharedBatchBuilders.At(columns, i, 0);
                // The row and row + 1 pair, and the column and column + 1 pair, make the
                // exclusive-end range of exactly one cell.
                var body = new JObject
                {
                    ["range"] = SharedBatchBuilders.GridRange(SharedBatchBuilders.At(sheetIds, i, 0), row, row + 1, column, column + 1),
                    ["rows"] = new JArray(new JObject
                    {
                        ["values"] = new JArray(new JObject { ["note"] = notes[i] ?? "" })
                    }),
                    ["fields"] = "note"
                };
                requests.Add(SharedBatchBuilders.Wrap("updateCells", body));
            }
            return requests;
        }
    }
}
