/*
 * Tests how the data provider picks and checks a database from the shared INI. LocalConfigVerifier
 * maps DatabaseType to SQLite or SQLServer by exact name or by number, reports NotFound for
 * anything else, and otherwise returns the chosen provider's own check result. The constructor
 * clears the provider keys in the shared INI, so each test sees only the keys it writes. Helpers
 * create a real one-table SQLite file and find a loopback port with no listener.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Net.Sockets;
using VelvaTo.Core.Controllers;
using VelvaTo.DataProvider.Forms.UserControls;
using Xunit;

namespace VelvaTo.DataProvider.Tests
{
    public class DataProviderTests : IDisposable
    {
        /// <summary>
        /// These are the INI keys read by the verifier and by ConfigSQLServer; all are set to
        /// absent before each test.
        /// </summary>
        private static readonly string[] IniKeys = { "DatabaseType", "PathToDatabase", "Server", "Database", "UseWindowsAuth", "Username", "Password" };

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "DataProviderTests" + Guid.NewGuid().ToString("N"));

        public DataProviderTests()
        {
            // The folder holds the database files the tests create.
            Directory.CreateDirectory(_folder);
            // LocalConfigVerifier reads the test app's INI file; each test starts with the provider keys unset.
            foreach (var key in IniKeys)
                IniFileController.GetInstance().Write(key, null);
        }

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// A one-table database gives the SQLite check a real file that opens and answers queries.
        /// </summary>
        private string CreateSQLiteDatabase()
        {
            var path = Path.Combine(_folder, "SmartAPI.db");
            using (var connection = new SQLiteConnection($"Data Source={path};Version=3;"))
            {
                connection.Open();
                using (var command = new SQLiteCommand("CREATE TABLE ConfGeneric (Key1 TEXT, Key2 TEXT);", connection))
                    command.ExecuteNonQuery();
            }
            return path;
        }

        /// <summary>
        /// A 127.0.0.1 port that nothing listens on.
        /// </summary>
        private static int ClosedPort()
        {
            // Port 0 lets the system choose a free port. Stopping the listener releases it, so a
            // later connection there is refused at once instead of waiting.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Null, wrong case, unknown names and an unmapped number all fail to name a provider. The
        /// database path is valid, so the NotFound comes from the type alone.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("sqlite")]
        [InlineData("Oracle")]
        [InlineData("MSSQL")]
        [InlineData("7")]
        public void Verify_UnparsableOrUnhandledDatabaseType_IsNotFound(string databaseType)
        {
            var ini = IniFileController.GetInstance();
            ini.Write("DatabaseType", databaseType);
            ini.Write("PathToDatabase", CreateSQLiteDatabase());

            var response = LocalConfigVerifier.Verify("App");

            Assert.Equal(HttpStatusCode.NotFound, response.Status);
            // A type that cannot be mapped leaves both Data and Message null, unlike the provider
            // failures below.
            Assert.Null(response.Data);
            Assert.Null(response.Message);
        }

        [Theory]
        [InlineData("SQLite", HttpStatusCode.NotFound, "Database file not found: ")]
        [InlineData("0", HttpStatusCode.NotFound, "Database file not found: ")]
        [InlineData("SQLServer", HttpStatusCode.BadRequest, "Invalid server or database.")]
        [InlineData("1", HttpStatusCode.BadRequest, "Invalid server or database.")]
        public void Verify_AsksTheProviderNamedInTheIni(string databaseType, HttpStatusCode status, string message)
        {
            var ini = IniFileController.GetInstance();
            ini.Write("DatabaseType", databaseType);
            // The file is never created, so SQLite fails on the missing file. SQLServer does not
            // use the path and fails because Server and Database are unset.
            ini.Write("PathToDatabase", Path.Combine(_folder, "missing.db"));

            var response = LocalConfigVerifier.Verify("App");

            Assert.Equal(status, response.Status);
            // The check uses StartsWith because the SQLite message continues with the path.
            Assert.StartsWith(message, response.Message);
        }

        [Fact]
        public void Verify_SQLiteFileThatAnswers_GivesTheSQLiteApp()
        {
            var path = CreateSQLiteDatabase();
            var ini = IniFileController.GetInstance();
            ini.Write("DatabaseType", "SQLite");
            ini.Write("PathToDatabase", path);

            var response = LocalConfigVerifier.Verify("App");

            Assert.Equal(HttpStatusCode.OK, response.Status);
            var smartApp = Assert.IsType<SQLite.SmartApp>(response.Data);
            // _appName is the name given to Verify, and Parameters holds the path read from the
            // INI.
            Assert.Equal("App", smartApp._appName);
            Assert.Equal(path, ((SQLite.Models.ConfigParameters)smartApp.Parameters).PathToDatabase);
        }

        [Theory]
        [InlineData("True", true)]
        [InlineData("true", true)]
        [InlineData("yes", false)]
        [InlineData(null, false)]
        public void ConfigSQLServerLoadInfo_FillsTheFieldsFromTheIni_UseWindowsAuthOnlyForABooleanTrue(string useWindowsAuth, bool expected)
        {
            var ini = IniFileController.GetInstance();
            ini.Write("Server", "127.0.0.1,1433");
            ini.Write("Database", "Sales");
            // "True" in either case gives true; "yes" or an absent key gives false.
            ini.Write("UseWindowsAuth", useWindowsAuth);

            using (var config = new ConfigSQLServer())
            {
                // LoadInfo fills the control from the INI, and GetParameters builds the parameters
                // back from it.
                config.LoadInfo();
                var parameters = (SQLServer.Models.ConfigParameters)config.GetParameters();

                Assert.Equal(("127.0.0.1,1433", "Sales", expected), (parameters.Server, parameters.Database, parameters.UseWindowsAuth));
            }
        }

        [Fact]
        public void ConfigSQLiteVerifyCore_FileThatIsNoDatabase_IsAnErrorResponse()
        {
            var path = Path.Combine(_folder, "notes.db");
            // Text content makes a file that exists but cannot be opened as a database, so the
            // test reaches the validation error rather than the missing-file case.
            File.WriteAllText(path, "These are plain notes, not an SQLite database file.");

            var response = ConfigSQLite.VerifyCore("App", new SQLite.Models.ConfigParameters { PathToDatabase = path });

            // A validation failure is InternalServerError with a fixed message prefix, not the
            // NotFound given for a missing file.
            Assert.Equal(HttpStatusCode.InternalServerError, response.Status);
            Assert.Null(response.Data);
            Assert.StartsWith("Database validation failed: ", response.Message);
        }

        [Fact]
        public void ConfigSQLServerVerifyCore_ServerThatDoesNotAnswer_IsAnErrorResponse()
        {
            // The closed loopback port makes the connection attempt fail quickly.
            var parameters = new SQLServer.Models.ConfigParameters { Server = "127.0.0.1," + ClosedPort(), Database = "Sales", Username = "sa", Password = "p4ss", AutoCreateDatabase = true };

            var response = ConfigSQLServer.VerifyCore("App", parameters);

            Assert.Equal(HttpStatusCode.InternalServerError, response.Status);
            Assert.Null(response.Data);
            Assert.StartsWith("Database validation failed: ", response.Message);
        }
    }
}
