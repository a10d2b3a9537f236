/*
 * A form holding the project's user controls, as a program built on VelvaTo.SQLite would place them.
 */
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using VelvaTo.SQLite.Utilities;
using VelvaTo.SQLite.Utilities.UserControls;
using VelvaTo.SQLite.Views.UserControls;
using VelvaTo.SQLite.Views.UserControls.SmartLabel;

namespace QueryBuilderExample
{
    internal class UserControlsForm : Form
    {
        public UserControlsForm()
        {
            Text = "VelvaTo.SQLite user controls";
            ClientSize = new Size(1200, 520);

            var files = new FileSelectionSettingsUserControl { Location = new Point(8, 8), Filter = "SQLite files|*.db|All files|*.*" };
            files.LoadData();
            // The relative name resolves against the working directory, the same file Program uses
            // when it gets no argument.
            files.SelectedFiles = new System.Collections.Generic.List<string> { "example.db" };

            var grid = new AddRemoveDataGridView { Location = new Point(8, 300), Size = new Size(552, 200) };
            var items = new DataTable();
            items.Columns.Add("Code");
            items.Columns.Add("Name");
            items.Rows.Add("A001", "Coffee");
            grid.MyDataGridDataSource = items;

            // Layouts are given as a table with an int Value column and a Text column, e.g. 1 for
            // Invoice A4 and 2 for Ticket 80 mm.
            var layouts = new DataTable();
            layouts.Columns.Add("Value", typeof(int));
            layouts.Columns.Add("Text");
            layouts.Rows.Add(1, "Invoice A4");
            layouts.Rows.Add(2, "Ticket 80 mm");
            var modelToUse = new ModelToUse { Location = new Point(580, 8), Width = 600, DataSource = layouts };

            var progress = new ProgressBarUserControl { Location = new Point(580, 100), Width = 600 };
            progress.LabelStatusProcessMessage("Importing");
            progress.ProgressBarProcessAppendMessage("Step 1 of 2");
            // The maximum is set before the step is taken, so the one increment counts against a
            // maximum of 2.
            progress.ProgressBarSetMaximum(2);
            progress.ProgressBarStepIncrement();

            var userControlLoader = new UserControlLoader { Location = new Point(580, 200) };
            var loader = new Loader { Location = new Point(580, 280), Size = new Size(600, 120) };

            // It is placed inside the band ModelToUse spans, from x 580 to 1180.
            var itemsComboBox = new ItemsComboBox { Location = new Point(747, 60), Width = 417 };

            Controls.AddRange(new Control[] { files, grid, modelToUse, itemsComboBox, progress, userControlLoader, loader });
            // Start is called from the Load event rather than from the constructor, so the loader
            // starts only when the form is about to be shown.
            Load += (s, e) => loader.Start();
        }
    }

    /// <summary>The project's ComboBox fills itself from the items table once the SmartApp is there.</summary>
    internal class ItemsComboBox : VelvaTo.SQLite.Views.Component.ComboBox
    {
        /// <summary>
        /// ValueMember and DisplayMember are set before DataSource, so the first binding already
        /// uses them.
        /// </summary>
        public override void Load()
        {
            ValueMember = _valueMember;
            DisplayMember = _displayMember;
            // The query runs through SQLUtility on the base class's SmartApp and aliases its
            // columns to Value and Text, one row per item ordered by ItemID, so A001 Coffee comes
            // first.
            DataSource = new SQLUtility(SmartApp).GetDataTable("SELECT ItemID AS Value, Name AS Text FROM Items ORDER BY ItemID", 15);
        }
    }
}
