using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VelvaTo.Core.Localization;
using VelvaTo.Core.Models;
using VelvaTo.SQLite.Controllers;
using VelvaTo.SQLite.Models;
using VelvaTo.SQLite.Utilities;
using VelvaTo.SQLite.Views;
using Xunit;
using GridSD = VelvaTo.SQLite.Views.Component.DataGridView;

namespace VelvaTo.SQLite.Tests
{
    /// <summary>The query builder and the grid component, shown on a form as a program shows them (xvfb under tests/run).</summary>
    public class ScreensTests
    {
        private static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        private static FormQueryBuilder OpenQueryBuilder(SQLiteAppFixture db, string sql, params string[] fields)
        {
            new SQLUtility(db.App).ExecuteCommand("CREATE TABLE Items (ItemID TEXT, Name TEXT); INSERT INTO Items VALUES ('A1', 'Coffee');");
            var form = new FormQueryBuilder(db.App, sql, "SELECT * FROM Items", fields.Select(f => new MappingField { Source = f }).ToList());
            form.Show();
            return form;
        }

        [Theory]
        [InlineData("SELECT ItemID, Name FROM Items -- drop it later", "Comando executado com sucesso.")]
        [InlineData("SELECT * FROM Items WHERE 1 = 0", "Comando executado com sucesso, mas não retornou resultados.")]
        [InlineData("DELETE FROM Items", "A consulta SQL não é um comando SELECT válido.")]
        [InlineData("SELECT * FROM Items; DROP TABLE Items", "A consulta SQL não é um comando SELECT válido.")]
        [InlineData("SELECT * FROM Missing", "Erro ao executar query!")]
        public void QueryBuilder_TestRunsOnlyASelect(string sql, string message)
        {
            using (var db = new SQLiteAppFixture(false))
            using (var form = OpenQueryBuilder(db, sql, "Code"))
            {
                Find<Button>(form, "BTest").PerformClick();

                Assert.StartsWith(message, Find<Label>(form, "LMessage").Text);
                Assert.Equal(1L, new SQLUtility(db.App).ExecuteScalar("SELECT COUNT(*) FROM Items"));
            }
        }

        [Theory]
        [InlineData("ItemID", "Name", DialogResult.OK)]
        [InlineData("ItemID", null, DialogResult.None)]
        public void QueryBuilder_ApplyNeedsEveryFieldMapped(string codeDestination, string nameDestination, DialogResult result)
        {
            using (var db = new SQLiteAppFixture(false))
            using (var form = OpenQueryBuilder(db, "SELECT ItemID, Name FROM Items", "Code", "Description"))
            {
                Find<Button>(form, "BTest").PerformClick();
                var mapping = Find<GridSD>(form, "DgvMappingFields");
                mapping.Rows[0].Cells["Destination"].Value = codeDestination;
                mapping.Rows[1].Cells["Destination"].Value = nameDestination;

                Find<Button>(form, "BSave").PerformClick();

                Assert.Equal(result, form.DialogResult);
                Assert.Equal(result == DialogResult.OK ? "SELECT ItemID, Name FROM Items" : null, form.QuerySQL);
                Assert.Equal(new[] { codeDestination, nameDestination }, form.MappingFields.Select(mf => mf.Destination));
                if (result != DialogResult.OK)
                    Assert.Equal("Todos os campos devem ser mapeados.", Find<Label>(form, "LMessage").Text);
            }
        }
    }
}
