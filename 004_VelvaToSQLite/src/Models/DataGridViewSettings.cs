/*
 * Holds per-workstation grid layouts: each WorkstationID owns a list of named
 * DataGridViewConfiguration entries, which starts empty rather than null.
 */
using CustomDataGridView.Lib.Models;
using System.Collections.Generic;

namespace VelvaTo.SQLite.Models
{
    public class DataGridViewSettings
    {
        public short WorkstationID { get; set; }
        /// <summary>
        /// Never null on a new object, so entries can be added without a check.
        /// </summary>
        public List<DataGridViewSettingsList> DataGridViewSettingsLists { get; set; } = new List<DataGridViewSettingsList>();
    }

    public class DataGridViewSettingsList
    {
        public string Name { get; set; }
        public DataGridViewConfiguration DataGridViewConfiguration { get; set; }
    }
}
