/*
 * Hosts a full-row-select grid docked beside a narrow panel with "+" and "-" buttons. It exposes
 * the inner grid, its data source and its column collection so a form's designer can bind data and
 * edit columns through the user control. The designer attributes let this control, and the grid
 * inside it, act as containers at design time.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace VelvaTo.SQLite.Views.UserControls
{
    [Designer(typeof(ParentControlDesigner))]
    public partial class AddRemoveDataGridView : UserControl, IDataGridView
    {
        public AddRemoveDataGridView() : base()
        {
            InitializeComponent();
            // Registers ParentControlDesigner on the inner grid at runtime through TypeDescriptor,
            // so the designer treats the grid as a container as well as the user control.
            TypeDescriptor.AddAttributes(dataGridView1, new DesignerAttribute(typeof(ParentControlDesigner)));
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DataGridView DataGridView
        {
            get { return dataGridView1; }
        }
        public object MyDataGridDataSource
        {
            get { return dataGridView1.DataSource; }
            set { dataGridView1.DataSource = value; }
        }

        /// <summary>
        /// Content serialization makes the designer write out each column in the collection, which
        /// this get-only property cannot receive by assignment.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor(typeof(ExtendedDataGridViewColumnCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [MergableProperty(false)]
        public DataGridViewColumnCollection MyDataGridColumns
        {
            get { return dataGridView1.Columns; }
        }
        private void CreateDataTableSchema()
        {
        }

    }

    /// <summary>
    /// Lets callers reach the grid's columns and data source without depending on the concrete user
    /// control.
    /// </summary>
    public interface IDataGridView
    {
        DataGridView DataGridView { get; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        DataGridViewColumnCollection MyDataGridColumns { get; }
        object MyDataGridDataSource { get; set; }
    }
}
