/*
 * Example of a program built on VelvaTo.SQLite: it opens the query builder on a SQLite file, with a
 * query and the fields it must map, then a form holding the project's user controls, then the
 * parameters form. The first argument is the SQLite file (a sample one is created when missing);
 * the second picks one screen: query, controls or parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VelvaTo.Core.Models;
using VelvaTo.SQLite;
using VelvaTo.SQLite.Controllers;
using VelvaTo.SQLite.Views;
using VelvaTo.SQLite.Views.UserControls.SmartLabel;

namespace QueryBuilderExample
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string databasePath = Path.GetFullPath(args.Length > 0 ? args[0] : "example.db");
            string screen = args.Length > 1 ? args[1] : string.Empty;
            CreateSampleDatabase(databasePath);

            var smartApp = new SmartApp { _connectionString = $"Data Source={databasePath};Version=3;" };
            UnityController.SmartApp = smartApp;

            Application.EnableVisualStyles();

            if (screen == string.Empty || screen == "query")
            {
                var mappingFields = new List<MappingField>
                {
                    new MappingField { Source = "Code" },
                    new MappingField { Source = "Description" },
                    new MappingField { Source = "Price" }
                };
                using (var form = new FormQueryBuilder(smartApp, "SELECT ItemID, Name, Price FROM Items ORDER BY ItemID", "SELECT * FROM Items", mappingFields))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        Console.WriteLine(form.QuerySQL);
                        mappingFields.ForEach(mf => Console.WriteLine($"{mf.Source} <- {mf.Destination}"));
                    }
                }
            }

            if (screen == string.Empty || screen == "controls")
            {
                Application.Run(new UserControlsForm());
            }

            if (screen == string.Empty || screen == "parameters")
            {
                using (var form = new ReportToolAbstractTestParameters("DateFrom, DateTo"))
                {
                    form.ShowDialog();
                }
            }
        }

        private static void CreateSampleDatabase(string databasePath)
        {
            using (var connection = new System.Data.SQLite.SQLiteConnection($"Data Source={databasePath};Version=3;"))
            {
                connection.Open();
                using (var command = new System.Data.SQLite.SQLiteCommand(
                    "CREATE TABLE IF NOT EXISTS Items (ItemID TEXT PRIMARY KEY, Name TEXT, Price REAL);" +
                    "INSERT OR IGNORE INTO Items VALUES ('A001', 'Coffee', 0.75), ('A002', 'Tea', 1.10), ('A003', 'Water', 0.50);", connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
