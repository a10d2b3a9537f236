/*
 * Checks that Program.Config, reading the shared INI controller with no arguments, builds a SQLite
 * SmartApp from an empty database file. The app must have a valid config, an invalid licence, no
 * initialization, both API keys and displayErrors off. The test then opens the file directly to
 * confirm the module's tables were created. The INI controller is a single shared instance, so the
 * constructor gives each test a fresh temp folder, and Dispose writes null to each key the test
 * set and then deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using SmartAPI.Universal;
using SmartAPI.Universal.SelfHost;
using VelvaTo.Core.Controllers;
using Xunit;

namespace SmartAPI.Tests
{
    public class ProgramConfigTests : IDisposable
    {
        private static readonly string[] IniKeys = { "DatabaseType", "PathToDatabase", "X-API-KEYS", "SelfHostAPI" };

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "SmartAPITests" + Guid.NewGuid().ToString("N"));

        public ProgramConfigTests() => Directory.CreateDirectory(_folder);

        public void Dispose()
        {
            foreach (var key in IniKeys)
                IniFileController.GetInstance().Write(key, null);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void Config_WithAnIniNamingAFreshSQLiteFile_SetsUpTheProviderWithTheKeysAndLeavesTheLicenceInvalid()
        {
            // A fresh (empty) SQLite file, named in the INI the program reads.
            var pathToDatabase = Path.Combine(_folder, "SmartAPI.db");
            // A zero-byte file is a database SQLite can open, with no tables.
            File.WriteAllBytes(pathToDatabase, new byte[0]);
            var ini = IniFileController.GetInstance();
            ini.Write("DatabaseType", "SQLite");
            ini.Write("PathToDatabase", pathToDatabase);
            // Keys are separated by ";" and must each appear in xAPIKeys.
            ini.Write("X-API-KEYS", "KEY1;KEY2");
            ini.Write("SelfHostAPI", "false");

            Program.Config(new string[0]);

            var smartApp = Shared.SmartApp;
            Assert.IsType<VelvaTo.SQLite.SmartApp>(smartApp);
            Assert.True(smartApp.IsValidConfig);
            Assert.False(smartApp.IsValidLicense);
            Assert.False(smartApp.IsInitialized);
            Assert.Contains("KEY1", smartApp.xAPIKeys);
            Assert.Contains("KEY2", smartApp.xAPIKeys);
            Assert.False(smartApp.displayErrors);

            var tables = new List<string>();
            // A separate connection reads sqlite_master directly, so the table check does not
            // depend on the app's own data access.
            using (var connection = new SQLiteConnection($"Data Source={pathToDatabase};Version=3;"))
            {
                connection.Open();
                using (var command = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type='table'", connection))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        tables.Add(reader.GetString(0));
            }
            Assert.Contains("UX_SD_Logs", tables);
            Assert.Contains("ConfGeneric", tables);
            Assert.Contains("UX_SD_Projects", tables);
        }
    }
}
