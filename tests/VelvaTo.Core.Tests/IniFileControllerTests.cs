/*
 * Tests the INI controller against files in a per-test temp folder. Values are written, then
 * reread through a second instance; plain Read and Write stay in the section named after the file,
 * while the Manually variants reach keys in any section. GetInstance is checked to be one shared
 * object that writes to the INI beside the test host's configuration file.
 */
using System;
using System.IO;
using VelvaTo.Core.Controllers;
using Xunit;

namespace VelvaTo.Core.Tests
{
    public class IniFileControllerTests : IDisposable
    {
        /// <summary>
        /// Each folder gets a fresh GUID suffix, and xUnit builds one class instance per test, so
        /// no two tests ever share INI files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "CoreIniTests" + Guid.NewGuid().ToString("N"));

        public IniFileControllerTests() => Directory.CreateDirectory(_folder);

        /// <summary>
        /// The recursive delete removes every INI file the test wrote.
        /// </summary>
        public void Dispose() => Directory.Delete(_folder, true);

        [Fact]
        public void WriteThenRead_KeepsValuesInTheFileSection_MissingKeyIsNull()
        {
            // No extension is given here, yet the file is later read as path + ".ini", so the
            // controller adds the extension and uses "App" as the section name.
            var path = Path.Combine(_folder, "App");
            var ini = new IniFileController(path);
            Assert.Null(ini.Read("DatabaseType"));

            ini.Write("DatabaseType", "SQLite");
            ini.Write("PathToDatabase", @"c:\SmartAPI.db");
            // Writing an existing key replaces its value in place, and writing null removes the
            // line, so the file ends with only the header and one key.
            ini.Write("DatabaseType", "SQLServer");
            ini.Write("PathToDatabase", null);

            var reread = new IniFileController(path + ".ini");
            // A lower-case key still finds DatabaseType, so key lookup ignores case.
            Assert.Equal("SQLServer", reread.Read("databasetype"));
            Assert.Null(reread.Read("PathToDatabase"));
            Assert.Null(reread.Read("X-API-KEYS"));
            Assert.Equal(new[] { "[App]", "DatabaseType=SQLServer" }, File.ReadAllLines(path + ".ini"));
        }

        [Fact]
        public void Read_OnlyLooksInTheDefaultSection_ManualCallsUseAnySection()
        {
            var path = Path.Combine(_folder, "Sage.ini");
            // Because the file is named Sage.ini, [Sage] is the default section; Debug and
            // TERMINAL sit only in [Other].
            File.WriteAllLines(path, new[] { "[Other]", "Debug=true", "TERMINAL=01", "", "[Sage]", "; comment", "Database = Sales " });
            var ini = new IniFileController(path);

            Assert.Null(ini.Read("Debug"));
            // The comment line is skipped, and the spaces around "=" and after the value are
            // trimmed on read.
            Assert.Equal("Sales", ini.Read("Database"));
            Assert.Equal("01", ini.ReadManually("TERMINAL"));

            // WriteManually updates TERMINAL where it was found in [Other] and appends an unknown
            // key at the end of the file, inside [Sage]; all other lines are written back
            // untouched, spaces included.
            ini.WriteManually("TERMINAL", "02");
            ini.WriteManually("NEWKEY", "x");

            Assert.Equal(new[] { "[Other]", "Debug=true", "TERMINAL=02", "", "[Sage]", "; comment", "Database = Sales ", "NEWKEY=x" }, File.ReadAllLines(path));
        }

        [Fact]
        public void GetInstance_IsTheIniNamedAfterTheExeConfiguration()
        {
            var configFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            // The config file is named like Host.dll.config, so stripping two extensions gives
            // Host, and the shared INI is Host.ini in the same folder.
            var expected = Path.Combine(Path.GetDirectoryName(configFile), Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(configFile)) + ".ini");

            // A unique key cannot collide with entries already in a shared INI.
            var key = "Key" + Guid.NewGuid().ToString("N");
            // This records whether the file existed, so cleanup deletes only a file this test
            // created.
            var existed = File.Exists(expected);

            IniFileController.GetInstance().Write(key, "1");
            try
            {
                Assert.Same(IniFileController.GetInstance(), IniFileController.GetInstance());
                Assert.Contains(key + "=1", File.ReadAllText(expected));
            }
            finally
            {
                // Writing null removes the key again and leaves an existing INI as it was.
                IniFileController.GetInstance().Write(key, null);
                if (!existed)
                    File.Delete(expected);
            }
        }
    }
}
