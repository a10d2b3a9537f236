/*
 * Declares contracts for ordered, titled panels that load themselves and report validity, and for
 * controls exposing a grid.
 */
using System.Windows.Forms;

namespace VelvaTo.SQLServer.Views.Interfaces
{
    public interface IWinPanel
    {
        string Id { get; set; }

        string HeaderText { get; set; }

        int Order { get; set; }

        void LoadPanel();

        bool PanelValid();
    }
}

namespace VelvaTo.SQLServer.Views.UserControls
{
    public interface IDataGridView
    {
        DataGridView DataGridView { get; }
    }
}
