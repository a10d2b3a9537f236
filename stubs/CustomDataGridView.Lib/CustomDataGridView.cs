// Stand-in for CustomDataGridView.Lib (an in-house grid library, not served): a DataGridView with a column options menu
// (show or hide columns, reset), an optional top-left button that opens it, and reading and applying the column layout.
using CustomDataGridView.Lib.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace CustomDataGridView.Lib.Components
{
    public class CustomDataGridView : DataGridView
    {
        private const string _resetText = "Reset";
        private readonly ContextMenuStrip _optionsMenu = new ContextMenuStrip();
        private Button _topLeftButton;
        private Color _topLeftButtonBackColor = SystemColors.Control;
        private FlatStyle _topLeftButtonFlatStyle = FlatStyle.Standard;
        private Image _topLeftButtonImage;
        private bool _topLeftButtonVisible;
        private int _topLeftButtonWidth = 33;

        /// <summary>Kept as set; this stand-in has no custom column types to change to.</summary>
        public bool ChangeColumnTypesToCustom { get; set; }
        /// <summary>Columns the options menu does not offer.</summary>
        public List<string> ColumnsNotAvailable { get; set; } = new List<string>();
        /// <summary>Handlers run when a button cell of the column with that name is clicked.</summary>
        public Dictionary<string, EventHandler<DataGridViewCellEventArgs>> DataGridViewColumnButtonEvents { get; set; }
        /// <summary>The layout Reset returns to.</summary>
        public DataGridViewConfiguration DefaultDataGridViewConfiguration { get; set; }
        /// <summary>Kept as set; row details are not shown by this stand-in.</summary>
        public DataGridViewConfiguration DefaultDataGridViewConfigurationDetail { get; set; }
        /// <summary>Kept as set; row details are not shown by this stand-in.</summary>
        public bool EnableRowDetails { get; set; }
        public bool ContextMenuDataGridViewOptionsVisible { get; set; } = true;
        public CultureInfo Culture { get; private set; } = CultureInfo.CurrentCulture;

        public Color TopLeftButtonBackColor { get { return _topLeftButtonBackColor; } set { _topLeftButtonBackColor = value; UpdateTopLeftButton(); } }
        public FlatStyle TopLeftButtonFlatStyle { get { return _topLeftButtonFlatStyle; } set { _topLeftButtonFlatStyle = value; UpdateTopLeftButton(); } }
        public Image TopLeftButtonImage { get { return _topLeftButtonImage; } set { _topLeftButtonImage = value; UpdateTopLeftButton(); } }
        public bool TopLeftButtonVisible { get { return _topLeftButtonVisible; } set { _topLeftButtonVisible = value; UpdateTopLeftButton(); } }
        public int TopLeftButtonWidth { get { return _topLeftButtonWidth; } set { _topLeftButtonWidth = value; UpdateTopLeftButton(); } }

        /// <summary>Raised after the user shows or hides a column through the options menu.</summary>
        public event EventHandler UserSelectedColumns;
        /// <summary>Raised after the user resets the columns through the options menu.</summary>
        public event EventHandler UserResetColumns;

        public CustomDataGridView()
        {
            ColumnHeaderMouseClick += (s, e) =>
            {
                if (e.Button == MouseButtons.Right && ContextMenuDataGridViewOptionsVisible)
                    ShowOptionsMenu(PointToClient(Cursor.Position));
            };
            CellContentClick += (s, e) =>
            {
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && Columns[e.ColumnIndex] is DataGridViewButtonColumn column
                    && DataGridViewColumnButtonEvents != null && DataGridViewColumnButtonEvents.TryGetValue(column.Name, out var handler))
                    handler?.Invoke(this, e);
            };
        }

        /// <summary>Formats cells with the named culture.</summary>
        public void SetCurrentCulture(string cultureName, bool useUserOverride)
        {
            Culture = new CultureInfo(cultureName, useUserOverride);
            DefaultCellStyle.FormatProvider = Culture;
        }

        /// <summary>Reads the name, header, order, width and visibility of every column.</summary>
        public DataGridViewConfiguration GetDataGridViewSettings()
        {
            return new DataGridViewConfiguration
            {
                Columns = Columns.Cast<DataGridViewColumn>().Select(c => new DataGridViewColumnConfiguration
                {
                    Name = c.Name,
                    HeaderText = c.HeaderText,
                    DisplayIndex = c.DisplayIndex,
                    Width = c.Width,
                    Visible = c.Visible
                }).ToList()
            };
        }

        /// <summary>
        /// Applies a layout to the columns it names that the grid has; setAsDefault also keeps it as the layout Reset returns to.
        /// </summary>
        public void SetDataGridViewSettings(DataGridViewConfiguration dataGridViewConfiguration, bool setAsDefault = true)
        {
            if (dataGridViewConfiguration == null)
                return;

            foreach (var columnConfiguration in dataGridViewConfiguration.Columns.OrderBy(c => c.DisplayIndex))
            {
                var column = Columns[columnConfiguration.Name];
                if (column == null)
                    continue;

                if (columnConfiguration.HeaderText != null)
                    column.HeaderText = columnConfiguration.HeaderText;
                column.DisplayIndex = Math.Min(Math.Max(columnConfiguration.DisplayIndex, 0), Columns.Count - 1);
                if (columnConfiguration.Width > 0)
                    column.Width = columnConfiguration.Width;
                column.Visible = columnConfiguration.Visible;
            }

            if (setAsDefault)
                DefaultDataGridViewConfiguration = dataGridViewConfiguration;
        }

        private void ShowOptionsMenu(Point location)
        {
            _optionsMenu.Items.Clear();
            foreach (DataGridViewColumn column in Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex))
            {
                if (ColumnsNotAvailable != null && ColumnsNotAvailable.Contains(column.Name))
                    continue;

                var columnToToggle = column;
                var item = new ToolStripMenuItem(column.HeaderText) { Checked = column.Visible, CheckOnClick = true };
                item.Click += (s, e) =>
                {
                    columnToToggle.Visible = item.Checked;
                    UserSelectedColumns?.Invoke(this, EventArgs.Empty);
                };
                _optionsMenu.Items.Add(item);
            }
            _optionsMenu.Items.Add(new ToolStripSeparator());
            _optionsMenu.Items.Add(_resetText, null, (s, e) =>
            {
                if (DefaultDataGridViewConfiguration != null)
                {
                    SetDataGridViewSettings(DefaultDataGridViewConfiguration, false);
                }
                else
                {
                    foreach (DataGridViewColumn column in Columns)
                    {
                        column.DisplayIndex = column.Index;
                        column.Visible = true;
                    }
                }
                UserResetColumns?.Invoke(this, EventArgs.Empty);
            });
            _optionsMenu.Show(this, location);
        }

        private void UpdateTopLeftButton()
        {
            if (_topLeftButton == null)
            {
                if (!_topLeftButtonVisible)
                    return;
                _topLeftButton = new Button { Location = new Point(0, 0) };
                _topLeftButton.Click += (s, e) => ShowOptionsMenu(new Point(0, _topLeftButton.Height));
                Controls.Add(_topLeftButton);
            }

            _topLeftButton.BackColor = _topLeftButtonBackColor;
            _topLeftButton.FlatStyle = _topLeftButtonFlatStyle;
            _topLeftButton.Image = _topLeftButtonImage;
            _topLeftButton.Size = new Size(_topLeftButtonWidth, ColumnHeadersHeight);
            _topLeftButton.Visible = _topLeftButtonVisible;
        }
    }
}
