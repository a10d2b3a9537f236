/*
 * Collects file entries in a grid bound to a two-column DataTable (ID and file text), where each
 * row has a delete button. A path arrives in the text box from the browse dialog or by typing, and
 * the add step appends it as a row. LoadData must run first, because adding rows, clearing and the
 * SelectedFiles setter all cast the grid's DataSource to DataTable. With ShowDataGridView false,
 * the control shrinks to its top strip and keeps a single row: each add clears the table first.
 * SelectedFiles reads back the ID column of every row.
 */
using VelvaTo.Core.Localization;
using VelvaTo.Core.Models;
using VelvaTo.SQLite.Properties;
using VelvaTo.SQLite.Views.Component;
using VelvaTo.SQLite.Views.UserControls.Abstract;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace VelvaTo.SQLite.Views.UserControls
{
    public partial class FileSelectionSettingsUserControl : SmartAppUserControl
    {
        public FileSelectionSettingsUserControl()
        {
            InitializeComponent();
        }

        public string Filter { get; set; }

        /// <summary>
        /// These localized labels name both the DataTable columns and the grid columns, so lookups
        /// by name reach the same columns.
        /// </summary>
        private string ColumnNameFileID { get; set; } = Global.LabelID;
        private string ColumnNameFile { get; set; } = Global.LabelFile;
        private string ColumnNameDeleteButton = Global.InfoDelete;

        /// <summary>
        /// Lookup whose items are matched by their Value's string, both by the SelectedFiles setter
        /// and by pressing Enter in the text box.
        /// </summary>
        public List<ComboboxItem> ListOfFiles { get; private set; } = new List<ComboboxItem>();
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<string> SelectedFiles
        {
            get
            {
                // Before LoadData binds a table, this returns an empty list rather than failing on
                // the cast.
                if (dataGridView1.DataSource == null) return new List<string>();
                // Returns the ID cell of each row. Rows added through BAdd_Click hold the typed
                // path here.
                return ((DataTable)dataGridView1.DataSource).Rows.Cast<DataRow>().Select(a => a[ColumnNameFileID].ToString()).ToList();
            }
            set
            {
                // Appends without clearing existing rows. Each value becomes the ID, and the text
                // is taken from the ListOfFiles item with an equal Value (null when none matches).
                // AddRow drops duplicates, so ["a","a"] yields one row.
                value.ForEach(fileID =>
                {
                    AddRow(fileID, ListOfFiles.FirstOrDefault(item => item.Value.ToString() == fileID)?.Text);
                });

                if (!_showDataGridView)
                {
                    // In single mode the text box shows the first value, or null for an empty
                    // list.
                    TbFileID.Text = value.FirstOrDefault();
                }

            }
        }
        private bool _showDataGridView = true;
        public bool ShowDataGridView
        {
            get
            {
                return _showDataGridView;
            }
            set
            {
                // True docks the top strip above the grid. False lets the strip fill the control,
                // shrinks the control to the strip's size and hides the add button, so search and
                // Enter add immediately.
                _showDataGridView = value;
                if (_showDataGridView)
                {
                    pTop.Dock = DockStyle.Top;
                    pBody.BringToFront();
                }
                else
                {
                    pTop.Dock = DockStyle.Fill;
                    Size = new Size(pTop.Width, pTop.Height);
                    pBody.SendToBack();
                }

                pTopRight.Visible = _showDataGridView;
                BAdd.Visible = _showDataGridView;
            }
        }
        public Size PanelTopSize
        {
            get
            {
                return pTop.Size;
            }
        }
        public bool MultiSelect => _multiSelect;

        private bool _multiSelect = false;
        private void LoadFiles()
        {
        }
        private void LoadDataGrid()
        {
            var dt = new DataTable();

            dt.Columns.Add(new DataColumn(ColumnNameFileID));
            dt.Columns.Add(new DataColumn(ColumnNameFile));

            dataGridView1.DataSource = dt;
            // The unbound button column survives a new DataSource, so this check keeps a repeated
            // LoadData from adding a second delete column.
            if (!dataGridView1.Columns.Cast<DataGridViewColumn>().Any(a => a.Name == ColumnNameDeleteButton))
            {

                DataGridViewButtonColumn btnColumn = new DataGridViewButtonColumn();
                btnColumn.Name = ColumnNameDeleteButton;
                btnColumn.Text = ColumnNameDeleteButton;
                btnColumn.HeaderText = string.Empty;
                btnColumn.UseColumnTextForButtonValue = true;
                dataGridView1.Columns.Add(btnColumn);
            }
            dataGridView1.Columns[ColumnNameFileID].Width = 72;
            dataGridView1.Columns[ColumnNameDeleteButton].Width = 66;

        }
        private void AddRow(string value, string text)
        {

            // Without LoadData, dt is null and NewRow throws.
            var dt = (DataTable)dataGridView1.DataSource;
            var dr = dt.NewRow();
            // A row whose ID already exists is silently skipped.
            if (!dt.Rows.Cast<DataRow>().Any(a => a[ColumnNameFileID].ToString() == value))
            {
                dr[ColumnNameFileID] = value;
                dr[ColumnNameFile] = text;
                dt.Rows.Add(dr);
            }
        }
        private void FileFind()
        {
            using (OpenFileDialog fileDialog = new OpenFileDialog())
            {
                fileDialog.Multiselect = MultiSelect;
                if (!string.IsNullOrEmpty(Filter))
                {
                    fileDialog.Filter = Filter;
                }

                // Only an OK result in single-select mode copies the path; a cancelled dialog
                // leaves the text box as it was.
                if (fileDialog.ShowDialog() == DialogResult.OK && fileDialog.Multiselect == false)
                {
                    TbFileID.Text = fileDialog.FileName;
                }
            }

        }
        public void LoadData()
        {
            LoadFiles();

            LoadDataGrid();

        }
        private void cbDocOrigem_KeyDown(object sender, KeyEventArgs e)
        {
            Component.ComboBox control = (Component.ComboBox)sender;
            if (e.KeyCode == Keys.Return)
            {
                // Enter moves focus to the next tab stop; the cast requires the sender to be the
                // project's ComboBox.
                this.SelectNextControl(control, true, true, true, true);
            }
        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            var dgvT = (System.Windows.Forms.DataGridView)sender;
            // RowIndex -1 is the header row. Removing a grid row deletes the matching row of the
            // bound table, so SelectedFiles no longer returns it.
            if (e.ColumnIndex == dgvT.Columns[ColumnNameDeleteButton].Index && e.RowIndex >= 0)
            {
                dgvT.Rows.RemoveAt(e.RowIndex);
            }
        }

        private void btSearch_Click(object sender, EventArgs e)
        {
            FileFind();

            if (!_showDataGridView)
            {
                // Single mode adds at once, replacing the existing row, even after a cancelled
                // dialog if the text box still holds text.
                BAdd_Click(sender, e);
            }
            else
            {
                BAdd.Focus();
            }
        }

        private void BAdd_Click(object sender, EventArgs e)
        {
            var newValue = TbFileID.Text;
            if (!string.IsNullOrEmpty(newValue))
            {
                if (!_showDataGridView)
                {
                    // Clearing first keeps the table at no more than one row in single mode.
                    CleanDataGrid();
                }
                // The path is both ID and text, so adding the same path twice keeps one row.
                AddRow(newValue, newValue);
            }
        }

        private void CleanDataGrid()
        {
            ((DataTable)dataGridView1.DataSource).Rows.Clear();
        }

        private void TbFileID_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return && !string.IsNullOrEmpty(TbFileID.Text))
            {
                // Enter acts only when the text exactly equals some item's Value string; otherwise
                // nothing happens.
                var matchingItem = ListOfFiles.FirstOrDefault(item => item.Value.ToString() == TbFileID.Text);
                if (matchingItem != null)
                {
                    TbFileID.Text = matchingItem.Value.ToString();
                    if (!_showDataGridView)
                    {
                        BAdd_Click(sender, e);
                    }
                    else
                    {
                        BAdd.Focus();
                    }
                }
            }
        }
    }
}
