/*
 * Applies one shared set of display settings to a Syncfusion SfDataGrid or a WinForms
 * DataGridView: the caller defines the columns instead of having them generated, and the columns
 * fill the grid width. The SfDataGrid overload also enables sorting, filtering and column resizing
 * and shows both scroll bars.
 */
using Syncfusion.WinForms.DataGrid;
using Syncfusion.WinForms.DataGrid.Enums;
using Syncfusion.WinForms.DataGrid.Helpers;

namespace VelvaTo.SQLite.Utilities
{
    public class SyncfusionDataGridUtility
    {
        public static void SetDataGridSettings(SfDataGrid grid)
        {
            grid.AutoGenerateColumns = false;
            grid.AllowSorting = true;
            grid.AllowFiltering = true;
            grid.AllowResizingColumns = true;
            grid.AutoGenerateRelations = false;
            grid.AutoSizeColumnsMode = AutoSizeColumnsMode.Fill;
            grid.TableControl.HorizontalScroll.Value = 1;
            grid.TableControl.HorizontalScrollBarVisible = true;
            grid.TableControl.VerticalScroll.Value = 1;
            grid.TableControl.VerticalScrollBarVisible = true;
        }

        public static void SetDataGridSettings(System.Windows.Forms.DataGridView grid)
        {
            grid.AutoGenerateColumns = false;
            grid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
        }
    }
}
