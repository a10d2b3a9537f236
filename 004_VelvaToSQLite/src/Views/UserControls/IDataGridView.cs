using System.Windows.Forms;

namespace VelvaTo.SQLite.Views.UserControls
{
    public interface IDataGridView
    {
        DataGridView DataGridView { get; }
    }
}
