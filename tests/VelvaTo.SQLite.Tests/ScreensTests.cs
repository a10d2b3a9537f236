/*
 * Drives the WinForms screens and grid component on forms that are really shown, so handles exist
 * and load logic runs. The constructor sets pt-PT on the thread and Dispose puts back the culture
 * it found, which is why the expected messages are in Portuguese. Find looks controls up by name
 * in the whole control tree. The query builder tests make a one-row Items table and check the
 * message label, the dialog result and that Items still has its row. The grid tests cover number
 * parsing, rejecting numbers that are not above zero, and layouts saved for a name and
 * workstation. The other tests cover file selection, the layout combo binding, combo box loading
 * after dispose and ProcessAsync faults.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VelvaTo.Core.Controllers;
using VelvaTo.Core.Localization;
using VelvaTo.Core.Models;
using VelvaTo.SQLite.Controllers;
using VelvaTo.SQLite.Models;
using VelvaTo.SQLite.Utilities;
using VelvaTo.SQLite.Views;
using VelvaTo.SQLite.Views.UserControls;
using VelvaTo.SQLite.Views.UserControls.SmartLabel;
using Xunit;
using GridSD = VelvaTo.SQLite.Views.Component.DataGridView;

namespace VelvaTo.SQLite.Tests
{
    /// <summary>The query builder and the grid component, shown on a form as a program shows them (xvfb under tests/run).</summary>
    public class ScreensTests : IDisposable
    {
        /// <summary>
        /// The thread's culture is captured when the test class is built, so Dispose can restore it
        /// for whatever runs next on that thread.
        /// </summary>
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;

        // SmartApp.Init sets pt-PT on the thread, as here.
        public ScreensTests() => Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-PT", false);

        public void Dispose() => Thread.CurrentThread.CurrentCulture = _culture;

        /// <summary>
        /// Controls.Find with searchAllChildren true searches nested containers too; Single throws
        /// when the name is missing or appears twice, so a renamed control fails the test.
        /// </summary>
        private static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        private static FormQueryBuilder OpenQueryBuilder(SQLiteAppFixture db, string sql, params string[] fields)
        {
            // The fixture is built without the UX_SD tables, so Items is the only table, and it
            // holds exactly one row.
            new SQLUtility(db.App).ExecuteCommand("CREATE TABLE Items (ItemID TEXT, Name TEXT); INSERT INTO Items VALUES ('A1', 'Coffee');");
            // Each field name becomes a MappingField with only its Source set; its Destination is
            // left for the mapping grid to fill.
            var form = new FormQueryBuilder(db.App, sql, "SELECT * FROM Items", fields.Select(f => new MappingField { Source = f }).ToList());
            form.Show();
            return form;
        }

        /// <summary>
        /// The cases: a trailing "--" comment is still accepted; an empty result gets its own
        /// message; aliases named LastUpdate and IsDeleted contain keywords only as parts of words;
        /// DELETE and a second statement are refused; a missing table gives the run error.
        /// </summary>
        [Theory]
        [InlineData("SELECT ItemID, Name FROM Items -- drop it later", "Comando executado com sucesso.")]
        [InlineData("SELECT * FROM Items WHERE 1 = 0", "Comando executado com sucesso, mas não retornou resultados.")]
        [InlineData("SELECT ItemID AS LastUpdate, Name AS IsDeleted FROM Items", "Comando executado com sucesso.")]
        [InlineData("DELETE FROM Items", "A consulta SQL não é um comando SELECT válido.")]
        [InlineData("SELECT * FROM Items; DROP TABLE Items", "A consulta SQL não é um comando SELECT válido.")]
        [InlineData("SELECT * FROM Missing", "Erro ao executar query!")]
        public void QueryBuilder_TestRunsOnlyASelect(string sql, string message)
        {
            using (var db = new SQLiteAppFixture(false))
            using (var form = OpenQueryBuilder(db, sql, "Code"))
            {
                // BTest runs the typed SQL, and the label shows the outcome; StartsWith allows
                // text after the message, such as error details.
                Find<Button>(form, "BTest").PerformClick();

                Assert.StartsWith(message, Find<Label>(form, "LMessage").Text);
                // Items still holds its one row in every case, so neither the DELETE nor the DROP
                // ran.
                Assert.Equal(1L, new SQLUtility(db.App).ExecuteScalar("SELECT COUNT(*) FROM Items"));
            }
        }

        /// <summary>
        /// With both fields given a destination, the save closes with OK; with one left null,
        /// DialogResult stays None.
        /// </summary>
        [Theory]
        [InlineData("ItemID", "Name", DialogResult.OK)]
        [InlineData("ItemID", null, DialogResult.None)]
        public void QueryBuilder_ApplyNeedsEveryFieldMapped(string codeDestination, string nameDestination, DialogResult result)
        {
            using (var db = new SQLiteAppFixture(false))
            using (var form = OpenQueryBuilder(db, "SELECT ItemID, Name FROM Items", "Code", "Description"))
            {
                // BTest runs first, as a user would before saving; mapping rows 0 and 1 follow the
                // order "Code", "Description" given to the form.
                Find<Button>(form, "BTest").PerformClick();
                var mapping = Find<GridSD>(form, "DgvMappingFields");
                mapping.Rows[0].Cells["Destination"].Value = codeDestination;
                mapping.Rows[1].Cells["Destination"].Value = nameDestination;

                Find<Button>(form, "BSave").PerformClick();

                Assert.Equal(result, form.DialogResult);
                // QuerySQL is expected to be set only when the save is accepted; otherwise it
                // stays null.
                Assert.Equal(result == DialogResult.OK ? "SELECT ItemID, Name FROM Items" : null, form.QuerySQL);
                // The destinations typed into the grid reach MappingFields whether or not the save
                // was accepted.
                Assert.Equal(new[] { codeDestination, nameDestination }, form.MappingFields.Select(mf => mf.Destination));
                // After a refused save, the label is expected to hold the message asking for every
                // field to be mapped.
                if (result != DialogResult.OK)
                    Assert.Equal("Todos os campos devem ser mapeados.", Find<Label>(form, "LMessage").Text);
            }
        }

        /// <summary>
        /// Name and WorkstationID are set before the grid is added and shown, since saved layouts
        /// are found by those two values.
        /// </summary>
        private static T ShowGrid<T>(Form form, string name, short workstationID = 0) where T : GridSD, new()
        {
            var grid = new T { Name = name, WorkstationID = workstationID };
            form.Controls.Add(grid);
            form.Show();
            return grid;
        }

        /// <summary>
        /// Quantity is typed double, so an edit in that column is parsed to a double; Code and Name
        /// stay strings.
        /// </summary>
        private static DataTable Items()
        {
            var items = new DataTable();
            items.Columns.Add("Code");
            items.Columns.Add("Name");
            items.Columns.Add("Quantity", typeof(double));
            items.Rows.Add("A1", "Coffee", 1.0);
            return items;
        }

        /// <summary>Raises CellParsing as the grid does when it commits an edit (Mono's grid parses without raising it).</summary>
        private class ParsingGrid : GridSD
        {
            /// <summary>
            /// Builds the parse arguments for row 0 of the Quantity column, with double as the
            /// target type and the grid's default style. It calls the protected OnCellParsing and
            /// returns the arguments, so the test can read ParsingApplied and Value.
            /// </summary>
            public DataGridViewCellParsingEventArgs Parse(string text)
            {
                var e = new DataGridViewCellParsingEventArgs(0, Columns["Quantity"].Index, text, typeof(double), DefaultCellStyle);
                OnCellParsing(e);
                return e;
            }
        }

        /// <summary>
        /// Either separator is accepted under either culture: under pt-PT "4.5" is expected to give
        /// 4.5, not 45. "abc" is not applied, and Value stays the original string.
        /// </summary>
        [Theory]
        [InlineData("pt-PT", "2,75", true, 2.75)]
        [InlineData("pt-PT", "4.5", true, 4.5)]
        [InlineData("pt-PT", "abc", false, "abc")]
        [InlineData("en-US", "2.75", true, 2.75)]
        [InlineData("en-US", "2,75", true, 2.75)]
        public void Grid_ParsesNumbersWithEitherDecimalSeparator(string culture, string text, bool applied, object value)
        {
            // The culture is set for each case here; Dispose restores the one captured at
            // construction.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture, false);
            using (var form = new Form())
            {
                var grid = ShowGrid<ParsingGrid>(form, "dgvQuantities");
                grid.DataSource = Items();
                var parsed = grid.Parse(text);

                Assert.Equal(applied, parsed.ParsingApplied);
                Assert.Equal(value, parsed.Value);
            }
        }

        /// <summary>
        /// Under the pt-PT culture set by the constructor, "2,75" is a positive number and is
        /// accepted, while 0 and -3 are rejected.
        /// </summary>
        [Theory]
        [InlineData("2,75", false)]
        [InlineData("0", true)]
        [InlineData("-3", true)]
        public void Grid_RejectsEditedNumbersNotAboveZero(string text, bool rejected)
        {
            using (var form = new Form())
            {
                var grid = ShowGrid<GridSD>(form, "dgvQuantities");
                // Only the columns named in this list are checked; Code and Name are left
                // unchecked.
                grid.ColumnsToValidateOnlyNumber = new List<string> { "Quantity" };
                var items = Items();
                grid.DataSource = items;

                // Making Quantity the current cell and starting an edit creates the editing
                // control; setting its text stands in for typing.
                grid.CurrentCell = grid.Rows[0].Cells["Quantity"];
                grid.BeginEdit(true);
                grid.EditingControl.Text = text;

                // EndEdit returns false when the value is rejected, and the row carries
                // Global.ErrorInvalidNumber; an accepted value leaves ErrorText empty.
                Assert.Equal(!rejected, grid.EndEdit());
                Assert.Equal(rejected ? Global.ErrorInvalidNumber : "", grid.Rows[0].ErrorText);
            }
        }

        [Fact]
        public void Grid_LoadsTheLayoutSavedForItsNameAndWorkstationOrElseItsDefault()
        {
            using (var form = new Form())
            {
                var saved = ShowGrid<GridSD>(form, "dgvLayout", 3);
                saved.DataSource = Items();
                saved.Columns["Quantity"].Width = 140;
                saved.Columns["Name"].Visible = false;
                var settings = new DataGridViewSettings { WorkstationID = 3 };
                // The saved entry is keyed by the grid's name and holds the column widths and
                // visibility read from the changed grid.
                settings.DataGridViewSettingsLists.Add(new DataGridViewSettingsList { Name = "dgvLayout", DataGridViewConfiguration = saved.GetDataGridViewSettings() });
                // Item1 reports whether the save worked; the file name "dgvLayout3" is the grid
                // name followed by the workstation ID, and the next line finds that file beside
                // the assembly.
                Assert.True(DataGridViewSDController.SaveDataGridViewSDSettings(settings, "", "dgvLayout3").Item1);
                string file = Path.Combine(Path.GetDirectoryName(typeof(DataGridViewSDController).Assembly.Location), "dgvLayout3.txt");
                try
                {
                    // A second grid with the same name and workstation 3 is expected to take up
                    // the saved layout when its data is bound.
                    var loaded = ShowGrid<GridSD>(form, "dgvLayout", 3);
                    loaded.DataSource = Items();
                    // No layout is saved for workstation 4, so this grid falls back to
                    // DefaultDataGridViewConfiguration. That default is copied from the loaded
                    // grid and set before DataSource.
                    var otherWorkstation = ShowGrid<GridSD>(form, "dgvLayout", 4);
                    otherWorkstation.DefaultDataGridViewConfiguration = loaded.GetDataGridViewSettings();
                    otherWorkstation.DataSource = Items();

                    foreach (var grid in new[] { loaded, otherWorkstation })
                    {
                        Assert.Equal(140, grid.Columns["Quantity"].Width);
                        Assert.False(grid.Columns["Name"].Visible);
                        Assert.True(grid.Columns["Code"].Visible);
                    }
                }
                finally
                {
                    // The layout file is deleted even when an assert fails, so a later run does
                    // not start with a saved layout.
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void FileSelection_ReturnsTheAddedPaths()
        {
            using (var form = new Form())
            {
                var files = new FileSelectionSettingsUserControl();
                form.Controls.Add(files);
                form.Show();
                // LoadData runs before the add button is used, as the screen runs it when it
                // opens.
                files.LoadData();
                Find<TextBox>(files, "TbFileID").Text = "/data/items.db";
                Find<Button>(files, "BAdd").PerformClick();

                // Exactly the typed path is returned, in a one-item array.
                Assert.Equal(new[] { "/data/items.db" }, files.SelectedFiles);
            }
        }

        [Fact]
        public void ModelToUse_BindsValueAndTextOnLoad()
        {
            using (var form = new Form())
            {
                var layouts = new DataTable();
                layouts.Columns.Add("Value", typeof(int));
                layouts.Columns.Add("Text");
                layouts.Rows.Add(2, "Ticket 80 mm");
                // DataSource is set before the form is shown, and binding is expected when the
                // control loads: "Value" becomes SelectedValue and "Text" the shown text.
                form.Controls.Add(new ModelToUse { DataSource = layouts });
                form.Show();

                var layoutToUse = Find<System.Windows.Forms.ComboBox>(form, "cbLayoutToUse");
                Assert.Equal(2, layoutToUse.SelectedValue);
                Assert.Equal("Ticket 80 mm", layoutToUse.Text);
            }
        }

        /// <summary>
        /// Load is overridden only to count calls, so the test can see whether the app-ready event
        /// still reaches a combo box.
        /// </summary>
        private class CountingComboBox : VelvaTo.SQLite.Views.Component.ComboBox
        {
            public int Loads;
            public override void Load() => Loads++;
        }

        [Fact]
        public void ComboBox_StopsLoadingOnAppReadyOnceDisposed()
        {
            var comboBox = new CountingComboBox();
            comboBox.Dispose();
            // The count is reset after Dispose, so only loads triggered by the event below are
            // counted.
            comboBox.Loads = 0;

            EventManagerController.OnSmartAppReady();

            // Zero loads means the disposed combo box no longer reacts when the app reports it is
            // ready.
            Assert.Equal(0, comboBox.Loads);
        }

        [Fact]
        public void ProcessAsync_FaultsWhenTheActionThrows()
        {
            using (var progress = new ProgressBarUserControl())
            using (var loader = new UserControlLoader())
            {
                // The action throws as soon as it runs, so each returned task is expected to end
                // faulted.
                Action fail = () => throw new InvalidOperationException();
                foreach (var task in new[] { progress.ProcessAsync(fail, CancellationToken.None), loader.ProcessAsync(fail, CancellationToken.None) })
                {
                    // The continuation runs on this thread's message loop, as on a form.
                    for (int i = 0; i < 300 && !task.IsCompleted; i++) { Application.DoEvents(); Thread.Sleep(10); }
                    // A faulted task wraps the error in an AggregateException; with ?. a task that
                    // never finished gives null, and IsType then fails. The loop above waits at
                    // most about 3 seconds, 300 rounds of 10 ms.
                    Assert.IsType<InvalidOperationException>(task.Exception?.InnerException);
                }
            }
        }
    }
}
