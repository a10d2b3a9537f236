/*
 * Design-time editor of a grid's column collection, used by AddRemoveDataGridView.MyDataGridColumns:
 * it lists the columns and adds any of the standard WinForms column types.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace VelvaTo.SQLite.Views.UserControls
{
    public class ExtendedDataGridViewColumnCollectionEditor : CollectionEditor
    {
        public ExtendedDataGridViewColumnCollectionEditor(Type type) : base(type)
        {
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(DataGridViewColumn);
        }

        protected override Type[] CreateNewItemTypes()
        {
            return new[]
            {
                typeof(DataGridViewTextBoxColumn),
                typeof(DataGridViewComboBoxColumn),
                typeof(DataGridViewCheckBoxColumn),
                typeof(DataGridViewButtonColumn),
                typeof(DataGridViewImageColumn),
                typeof(DataGridViewLinkColumn)
            };
        }
    }
}
