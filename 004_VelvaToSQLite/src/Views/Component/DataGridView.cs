/*
 * Extends a custom grid so bound numeric columns get fixed number, currency or percentage formats,
 * listed columns are removed or bolded, and number and currency edits are parsed and checked.
 * Setting DataSource through this class rebinds with autosizing paused. The binding raises
 * DataSourceChanged, which runs ConfigureDataGridView, and the column layout saved for this grid
 * and workstation is then restored. User column changes save that layout again under the same key.
 * The column lists must be filled before DataSource is set, because configuration runs only on
 * binding. CellBeginEdit records a starting value that CellValidating compares against, and
 * CellParsing converts the accepted text.
 */
using CustomDataGridView.Lib.Components;
using VelvaTo.Core.Components;
using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Localization;
using VelvaTo.SQLite.Controllers;
using VelvaTo.SQLite.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace VelvaTo.SQLite.Views.Component
{
    public partial class DataGridView : CustomDataGridView.Lib.Components.CustomDataGridView
    {
        /// <summary>
        /// Fixed display formats: three decimals for numbers, and thousands grouping with four
        /// decimals for currency.
        /// </summary>
        public const string _numberFormat = "0.000";
        public const string _numberCurrencyFormat = "#,0.0000";
        /// <summary>
        /// The backslash makes % a literal character, so the value is not multiplied by 100: 12.5
        /// shows as 12.50 %.
        /// </summary>
        public const string _numberPercentageFormat = "0.00 \\%";

        /// <summary>
        /// Captured from the culture that is current when the grid is created, and used only as the
        /// FormatProvider of currency columns.
        /// </summary>
        private NumberFormatInfo _customFormatInfo = CultureInfo.CurrentCulture.NumberFormat;
        private string _currencySymbol = CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol;
        /// <summary>
        /// Appends the symbol as literal text: with symbol $ and en-US separators, 1234.5 shows as
        /// 1,234.5000 $.
        /// </summary>
        public string NumberCurrencyFormat { get { return _numberCurrencyFormat + " " + _currencySymbol; } }
        private List<string> _columnsToHide = new List<string>();
        private List<string> _columnsToValidateOnlyNumber = new List<string>();
        private List<string> _columnsToValidateOnlyCurrency = new List<string>();
        private List<string> _columnsToValidateOnlyPercentage = new List<string>();
        private List<string> _columnsToBold = new List<string>();
        private string _inputValue = string.Empty;
        private string _defaultDataGridViewSettingsJSON = string.Empty;

        public short WorkstationID { get; set; }
        public List<string> ColumnsToHide { get { return _columnsToHide; } set { _columnsToHide = value; } }
        public List<string> ColumnsToValidateOnlyNumber { get { return _columnsToValidateOnlyNumber; } set { _columnsToValidateOnlyNumber = value; } }
        public List<string> ColumnsToValidateOnlyCurrency { get { return _columnsToValidateOnlyCurrency; } set { _columnsToValidateOnlyCurrency = value; } }
        public List<string> ColumnsToValidateOnlyPercentage { get { return _columnsToValidateOnlyPercentage; } set { _columnsToValidateOnlyPercentage = value; } }
        public List<string> ColumnsToBold { get { return _columnsToBold; } set { _columnsToBold = value; } }
        public NumberFormatInfo CustomFormatInfo { get { return _customFormatInfo; } set { _customFormatInfo = value; } }
        public string CurrencySymbol { get { return _currencySymbol; } }
        public string NumberFormat { get { return _numberFormat; } }
        public string NumberPercentageFormat { get { return _numberPercentageFormat; } }
        public string InputValue { get { return _inputValue; } set { _inputValue = value; } }
        public DataGridViewSettings DefaultDataGridViewSettings { get; set; }
        public string DefaultDataGridViewSettingsJSON { get { return _defaultDataGridViewSettingsJSON; } set { _defaultDataGridViewSettingsJSON = value; } }

        /// <summary>
        /// Hides the base DataSource, so only assignments through this type run the extra steps; an
        /// assignment through a base-class reference binds without them.
        /// </summary>
        public new object DataSource
        {
            get
            {
                return ((System.Windows.Forms.DataGridView)this).DataSource;
            }
            set
            {
                // Autosizing is switched off while columns are generated and restored afterwards,
                // so cells are not measured during the binding.
                DataGridViewAutoSizeColumnsMode sizeMode = this.AutoSizeColumnsMode;
                this.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
                ((System.Windows.Forms.DataGridView)this).DataSource = value;
                // By this point the binding has raised DataSourceChanged and ConfigureDataGridView
                // has run. Saved settings load next under the key Name plus WorkstationID, so grid
                // dgvItems on workstation 3 uses dgvItems3.
                this.AutoSizeColumnsMode = sizeMode;
                // Load saved settings
                DataGridViewSDController.LoadDataGridViewSDSettings(WorkstationID, new List<DataGridView>() { this }, string.Empty, $"{this.Name}{WorkstationID}");
            }
        }

        public DataGridView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only this constructor hides the options context menu and applies the thread's culture;
        /// grids created with the parameterless constructor keep the base defaults.
        /// </summary>
        public DataGridView(IContainer container)
        {
            container.Add(this);

            InitializeComponent();

            this.ContextMenuDataGridViewOptionsVisible = false;
            this.SetCurrentCulture(Thread.CurrentThread.CurrentCulture.ToString(), false);
        }

        /// <summary>
        /// Wraps this grid's current column settings as the single entry of a settings object
        /// tagged with WorkstationID, which the save handler passes on.
        /// </summary>
        private Models.DataGridViewSettings ReadFormData()
        {
            return new Models.DataGridViewSettings
            {
                WorkstationID = WorkstationID,
                DataGridViewSettingsLists =
                {
                    new Models.DataGridViewSettingsList
                    {
                        Name = this.Name,
                        DataGridViewConfiguration = this.GetDataGridViewSettings()
                    }
                },
            };
        }

        private bool IsNumericColumnType(DataGridViewColumn column)
        {
            return IsNumericType(column.ValueType);
        }

        /// <summary>
        /// Only int, decimal, double and float count as numeric; long, short, byte and a null
        /// ValueType do not. Such columns get no number formats and skip the type-based parsing.
        /// </summary>
        private bool IsNumericType(Type dataType)
        {
            return dataType == typeof(int) || dataType == typeof(decimal) || dataType == typeof(double) || dataType == typeof(float);
        }

        /// <summary>
        /// Runs on every DataSourceChanged and does nothing without a data source or while all five
        /// lists are empty.
        /// </summary>
        private void ConfigureDataGridView()
        {
            if (DataSource != null)
            {
                if (ColumnsToHide.Count > 0 || ColumnsToValidateOnlyNumber.Count > 0 || ColumnsToValidateOnlyCurrency.Count > 0 || ColumnsToValidateOnlyPercentage.Count > 0 || ColumnsToBold.Count > 0)
                {
                    // Hidden columns are removed from Columns rather than made invisible, so later
                    // code and the saved layout no longer see them; names that are not found are
                    // ignored.
                    ColumnsToHide.ForEach(columnName =>
                    {
                        var col = this.Columns[columnName];

                        if (col != null) {
                            this.Columns.Remove(col);
                        }
                    });

                    foreach (DataGridViewColumn col in this.Columns)
                    {
                        DataGridViewCellStyle style = col.DefaultCellStyle;

                        // Formats apply only to numeric-typed columns. If a column is in several
                        // lists the later block wins: percentage over currency over number.
                        if (IsNumericColumnType(col))
                        {
                            if (ColumnsToValidateOnlyNumber.Contains(col.Name))
                            {
                                style.Alignment = DataGridViewContentAlignment.MiddleRight;
                                style.Format = NumberFormat;
                            }
                            if (ColumnsToValidateOnlyCurrency.Contains(col.Name))
                            {
                                style.Alignment = DataGridViewContentAlignment.MiddleRight;
                                style.Format = NumberCurrencyFormat;
                                // Only currency columns get CustomFormatInfo as their
                                // FormatProvider.
                                style.FormatProvider = CustomFormatInfo;
                            }
                            if (ColumnsToValidateOnlyPercentage.Contains(col.Name))
                            {
                                style.Alignment = DataGridViewContentAlignment.MiddleRight;
                                style.Format = NumberPercentageFormat;
                            }
                        }

                        // Bold is applied whatever the column type.
                        if (ColumnsToBold.Contains(col.Name))
                        {
                            style.Font = new Font(this.Font, FontStyle.Bold);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Bound to UserSelectedColumns and UserResetColumns, so every user column change
        /// overwrites the saved layout under the same key the DataSource setter loads from.
        /// </summary>
        private void DataGridView_UserChangedColumns(object sender, EventArgs e)
        {
            DataGridViewSDController.SaveDataGridViewSDSettings(ReadFormData(), string.Empty, $"{this.Name}{WorkstationID}");
        }

        /// <summary>
        /// Every data error is cancelled here, so the grid never shows its default error dialog.
        /// </summary>
        private void DataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.Cancel = true;
        }

        private void DataGridView_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
        {
            DataGridViewColumn col = ((System.Windows.Forms.DataGridView)this).Columns[e.ColumnIndex];

            // Applies to text-box cells in data rows whose column is listed as number or currency.
            // It also applies to any column with a numeric ValueType, whatever the column's kind
            // or row.
            if (((col is DataGridViewTextBoxColumn) && e.RowIndex != -1 && (ColumnsToValidateOnlyNumber.Contains(col.Name) || ColumnsToValidateOnlyCurrency.Contains(col.Name))) || IsNumericType(col.ValueType))
            {
                if (e.Value != null)
                {
                    // Commas become dots so either decimal separator parses under the invariant
                    // culture: "2,75" and "2.75" both give 2.75. Text that fails, or a null value,
                    // leaves ParsingApplied false so the grid's own parsing runs.
                    if (!decimal.TryParse(e.Value.ToString().Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out decimal decimalValue))
                    {
                        e.ParsingApplied = false;
                    }
                    else
                    {
                        e.ParsingApplied = true;
                        // The value handed back to the grid is a double, whatever numeric type the
                        // column declares.
                        e.Value = Convert.ToDouble(decimalValue);
                    }
                }
                else
                {
                    e.ParsingApplied = false;
                }
            }
            
            // Date text must match the cell style's Format exactly and is read with the invariant
            // culture; when it does not match, the handler leaves parsing to the grid.
            if (((col is DataGridViewTextBoxColumn) && e.RowIndex != -1) && (col.ValueType == typeof(DateTime)))
            {
                if (DateTime.TryParseExact(e.Value.ToString(), e.InheritedCellStyle.Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateTimeValue))
                {
                    e.ParsingApplied = true;
                    e.Value = dateTimeValue;
                }
            }
        }

        private void DataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            ConfigureDataGridView();
        }

        private void DataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
        }

        /// <summary>
        /// Only number and currency text-box cells in data rows are checked. The check runs only
        /// when a start value was recorded, the edited text differs from that value, and
        /// the edited text is non-empty. The text must then parse as a double above zero, so "0"
        /// and "-3" are rejected.
        /// </summary>
        private void DataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            DataGridViewColumn col = ((System.Windows.Forms.DataGridView)this).Columns[e.ColumnIndex];

            if (((col is DataGridViewTextBoxColumn) && e.RowIndex != -1))
            {
                if (ColumnsToValidateOnlyNumber.Contains(col.Name) || ColumnsToValidateOnlyCurrency.Contains(col.Name))
                {
                    string cellValue = e.FormattedValue?.ToString();

                    if (!string.IsNullOrEmpty(InputValue) && InputValue != cellValue && !string.IsNullOrEmpty(e.FormattedValue.ToString())) {
                        if (!double.TryParse(e.FormattedValue.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleValue) || doubleValue <= 0)
                        {
                            Rows[e.RowIndex].ErrorText = Global.ErrorInvalidNumber;
                            // Cancelling keeps the editor open, and the row shows
                            // Global.ErrorInvalidNumber until a valid entry is made.
                            e.Cancel = true;
                            return;
                        }
                    }

                    // When the check passes or is skipped, the recorded start value and the row
                    // error are cleared.
                    InputValue = string.Empty;
                    Rows[e.RowIndex].ErrorText = "";
                }
            }
        }

        private void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // A null cell value leaves InputValue null, which the validation treats as having no
            // start value.
            InputValue = Rows[e.RowIndex].Cells[e.ColumnIndex].Value?.ToString();
        }
    }
}
