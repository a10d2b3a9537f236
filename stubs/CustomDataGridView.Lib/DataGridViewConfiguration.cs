// Stand-in for CustomDataGridView.Lib (not served): the column layout of a grid, as saved to and read from JSON.
using System.Collections.Generic;

namespace CustomDataGridView.Lib.Models
{
    public class DataGridViewConfiguration
    {
        public List<DataGridViewColumnConfiguration> Columns { get; set; } = new List<DataGridViewColumnConfiguration>();
    }

    public class DataGridViewColumnConfiguration
    {
        public string Name { get; set; }
        public string HeaderText { get; set; }
        public int DisplayIndex { get; set; }
        public int Width { get; set; }
        public bool Visible { get; set; }
    }
}
