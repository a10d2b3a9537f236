/*
 * Wraps a drop-down list of label layouts and exposes its items, selection, binding members and
 * data source to the host. On Load the value and display members are reset to the Value and Text
 * columns, so a data source bound to it must provide columns with those names. When the user
 * commits a choice, the selected row is passed to OnLayoutChange handlers.
 */
using VelvaTo.Core.Controllers;
using VelvaTo.SQLite.Controllers;
using VelvaTo.SQLite.Interfaces;
using System;
using System.Data;
using System.Windows.Forms;

namespace VelvaTo.SQLite.Views.UserControls.SmartLabel
{
    public partial class ModelToUse : UserControl
    {
        private const string _defaultValueMember = "Value";
        private const string _defaultDisplayMember = "Text";

        public ISmartApp SmartApp { get; set; }
        public int ProjectID { get; set; }
        public int NumberOfItems { get { return cbLayoutToUse.Items.Count; }  }
        public int SelectedIndex { set { cbLayoutToUse.SelectedIndex = value; } }
        public object SelectedItem { get { return cbLayoutToUse.SelectedItem; } set { cbLayoutToUse.SelectedItem = value; } }
        public string ValueMember { get { return cbLayoutToUse.ValueMember; } set { cbLayoutToUse.ValueMember = value; } }
        public string DisplayMember { get { return cbLayoutToUse.DisplayMember; } set { cbLayoutToUse.DisplayMember = value; } }
        public object DataSource { get { return cbLayoutToUse.DataSource; } set { cbLayoutToUse.DataSource = value; } }
        public delegate void LayoutChange(LayoutChangeArgs e);
        public event LayoutChange OnLayoutChange;

        public ModelToUse()
        {
            InitializeComponent();
        }

        public ModelToUse(ISmartApp smartApp, int projectID) : this()
        {
            SmartApp = smartApp;
            ProjectID = projectID;
        }

        /// <summary>
        /// Runs from the Load handler, so any ValueMember or DisplayMember set before the control
        /// loads is overwritten.
        /// </summary>
        private void Initialize()
        {
            ValueMember = _defaultValueMember;
            DisplayMember = _defaultDisplayMember;
        }

        /// <summary>
        /// SelectionChangeCommitted fires only for user choices, not when SelectedIndex or
        /// SelectedItem are set in code, so selecting in code raises no OnLayoutChange. The cast
        /// requires the items to be DataRowView, as they are when bound to a DataTable or DataView.
        /// </summary>
        private void cbLayoutToUse_SelectionChangeCommitted(object sender, EventArgs e)
        {
            var cb = (System.Windows.Forms.ComboBox)sender;
            if (cb.SelectedItem != null)
            {
                OnLayoutChange?.Invoke(new LayoutChangeArgs { SelectedLayout = (System.Data.DataRowView)cb.SelectedItem });
            }
        }

        private void ModelToUse_Load(object sender, EventArgs e)
        {
            Initialize();
        }
    }
}
