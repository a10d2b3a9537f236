/*
 * Panel contract: identifier, header text, display order, loading and a validity check.
 */
namespace VelvaTo.SQLite.Views.Interfaces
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
