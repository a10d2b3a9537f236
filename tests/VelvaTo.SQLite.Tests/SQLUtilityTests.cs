/*
 * Runs SQLUtility against a new SQLite file for each test. SQLiteAppFixture makes a temp folder of
 * its own and points a SmartApp's connection string at a database in it. By default it also runs
 * CreateUXSDTables, so the UX_SD tables and their seed rows exist before the test body starts.
 * Each test builds its own SQLUtility over the fixture's app and reads results back through
 * ExecuteScalar and GetDataTable. The keyword check for select statements is static and is tested
 * with no database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using VelvaTo.SQLite.Utilities;
using Xunit;

namespace VelvaTo.SQLite.Tests
{
    /// <summary>
    /// A SmartApp on a new SQLite file in a folder of its own, removed at the end.
    /// </summary>
    public sealed class SQLiteAppFixture : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format is 32 hex digits with no dashes, so each fixture gets its own
        /// folder and tests that run in parallel never share a database file.
        /// </summary>
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "sqlite-tests-" + Guid.NewGuid().ToString("N"));
        public string DatabasePath => Path.Combine(Folder, "SmartAPI.db");
        public SmartApp App { get; }

        /// <summary>
        /// With createTables false the database stays empty, for tests that make their own tables
        /// or leave that to SmartApp.Init; with true, a failed CreateUXSDTables fails the test
        /// here, before its own asserts.
        /// </summary>
        public SQLiteAppFixture(bool createTables = true)
        {
            Directory.CreateDirectory(Folder);
            // The app name set here is the one other tests look for, in the licence settings and
            // in the seeded project rows.
            App = new SmartApp { _appName = "SmartAPI.Universal.SelfHost", _connectionString = "Data Source=" + DatabasePath + ";Version=3;" };
            if (createTables)
                Assert.True(new SQLUtility(App).CreateUXSDTables());
        }

        public void Dispose()
        {
            // Pooled connections can keep the database file open, so the pools are cleared before
            // the folder is deleted.
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            // An IOException from a file still in use only leaves the temp folder behind; it does
            // not fail a test that has already passed.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    public class SQLUtilityTests
    {
        [Fact]
        public void CreateUXSDTables_CreatesTheTablesAndSeedsOnceOnRerun()
        {
            using (var db = new SQLiteAppFixture())
            {
                var sql = new SQLUtility(db.App);
                // This second call runs on tables that already exist and must still return true;
                // the count of 3 below shows the seed rows were not added twice.
                Assert.True(sql.CreateUXSDTables());

                // sqlite_master lists every table, and Subset lets the database hold more tables
                // than the ten named.
                var tables = sql.GetDataTable("SELECT name FROM sqlite_master WHERE type = 'table'").Rows.Cast<DataRow>().Select(r => (string)r[0]).ToList();
                Assert.Subset(new HashSet<string>(tables), new HashSet<string> { "UX_SD_Logs", "UX_SD_TransactionInfo", "UX_SD_ExtraData", "UX_SD_SyncLogs", "UX_SD_Region",
                    "CountryCodes", "UX_SD_Country_Region", "UX_SD_Projects", "UX_SD_Currency_ISO", "ConfGeneric" });
                // SQLite returns COUNT(*) as a 64-bit integer, hence 3L; a count of 6 would mean
                // the rerun seeded again.
                Assert.Equal(3L, sql.ExecuteScalar("SELECT COUNT(*) FROM UX_SD_Currency_ISO"));
                Assert.Equal("SmartApps", sql.ExecuteScalar("SELECT ProjectName FROM UX_SD_Projects WHERE ID = 0"));
                // Both OtherValue and Reserves must be columns of UX_SD_ExtraData to reach a count
                // of 2.
                Assert.Equal(2L, sql.ExecuteScalar("SELECT COUNT(*) FROM pragma_table_info('UX_SD_ExtraData') WHERE name IN ('OtherValue', 'Reserves')"));
            }
        }

        [Fact]
        public void CreateUXSDTables_ReturnsFalseWhenTheDatabaseCannotBeOpened()
        {
            // The GUID folder is never created, so SQLite cannot make the file, and
            // CreateUXSDTables is expected to return false rather than throw.
            var app = new SmartApp { _connectionString = "Data Source=" + Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "missing", "x.db") + ";Version=3;" };

            Assert.False(new SQLUtility(app).CreateUXSDTables());
        }

        [Fact]
        public void Commands_ThrowUntilTheConnectionStringIsSet()
        {
            // A bare SmartApp has no connection string, and each command is expected to throw
            // InvalidOperationException instead of opening a connection.
            var sql = new SQLUtility(new SmartApp());

            Assert.Throws<InvalidOperationException>(() => sql.ExecuteScalar("SELECT 1"));
            Assert.Throws<InvalidOperationException>(() => sql.GetDataTable("SELECT 1"));
        }

        [Fact]
        public void Parameters_BindValuesAndNullAsSqlNull()
        {
            using (var db = new SQLiteAppFixture())
            {
                var sql = new SQLUtility(db.App);
                // The text holds a quote and a semicolon; bound as a parameter it is stored as
                // plain data, one row is affected and the table is still there.
                var rows = sql.ExecuteCommandCommandWithAffectedRows("INSERT INTO UX_SD_Region (id, desig) VALUES (@id, @desig)", 15,
                    sql.CreateParameter("@id", 2, DbType.Int32), sql.CreateParameter("@desig", "O'Neil; DROP TABLE UX_SD_Region", DbType.String));

                Assert.Equal(1, rows);
                Assert.Equal("O'Neil; DROP TABLE UX_SD_Region", sql.ExecuteScalar("SELECT desig FROM UX_SD_Region WHERE id = @id", 15, sql.CreateParameter("@id", 2, DbType.Int32)));
                // A null parameter value binds as SQL NULL, and ExecuteScalar is expected to give
                // null for it.
                Assert.Null(sql.ExecuteScalar("SELECT @v", 15, sql.CreateParameter("@v", null, DbType.String)));
                // "UE" is one of the seeded region rows; Single shows there is exactly one such
                // row and the row inserted above did not match.
                Assert.Single(sql.GetDataTable("SELECT * FROM UX_SD_Region WHERE desig = @d", 15, sql.CreateParameter("@d", "UE", DbType.String)).Rows);
            }
        }

        [Theory]
        [InlineData("EUR", "978")]
        [InlineData("GBP", "826")]
        [InlineData("XXX", null)]
        public void GetISOCurrencyCode_ReadsTheSeededCodes(string currencyID, string expected)
        {
            using (var db = new SQLiteAppFixture())
            {
                // The call goes through the Core IDTO interface; "XXX" is not among the three
                // seeded currencies, so the expected code is null.
                Assert.Equal(expected, ((Core.Interfaces.IDTO)new SQLUtility(db.App)).GetISOCurrencyCode(currencyID));
            }
        }

        [Theory]
        [InlineData("A1", true, "A1")]
        [InlineData("5601234567890", true, "B2")]
        [InlineData("nothing", false, "")]
        public void IdentifyItemID_byGLN_TriesTheItemLookupsInTurn(string gln, bool found, string itemID)
        {
            using (var db = new SQLiteAppFixture())
            {
                var sql = new SQLUtility(db.App);
                // Only the Item table exists: the lookups in the missing tables count as no match.
                sql.ExecuteCommand("CREATE TABLE Item (ItemID TEXT, BarCode TEXT); INSERT INTO Item VALUES ('A1', ''), ('B2', '5601234567890');");

                // "A1" matches an ItemID directly, the 13-digit code matches B2's BarCode, and
                // "nothing" returns false with an empty string as the out value.
                Assert.Equal(found, sql.IdentifyItemID_byGLN(gln, out string result));
                Assert.Equal(itemID, result);
            }
        }

        [Theory]
        [InlineData("SELECT updated FROM t", true)]
        [InlineData("select * from t; drop table t", false)]
        [InlineData("SELECT * FROM t WHERE s = 'set'", false)]
        public void IsValidSelectStatement_RejectsWholeWordKeywords(string query, bool valid)
        {
            // "updated" only contains "update", so it passes as a whole-word check; a second
            // statement is refused, and "set" is still refused when it sits inside a quoted
            // string.
            Assert.Equal(valid, SQLUtility.IsValidSelectStatement(query));
        }
    }
}
