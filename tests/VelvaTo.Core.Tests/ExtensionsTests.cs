/*
 * Pins the SQL text produced by the ClassExtensions builders, column mapping in ToObjectList and
 * the month bounds. UXEntity's property order sets the column order of every statement, and Entity
 * supplies a quote in Name, a null Amount and a leap-day Date. The expected strings show how
 * values are written: quotes doubled, booleans as 1, null as NULL, dates as ISO text with
 * milliseconds, and decimals with a dot whatever the thread culture.
 */
using System;
using System.Collections.Generic;
using System.Data;
using VelvaTo.Core.Extensions;
using Xunit;

namespace VelvaTo.Core.Tests
{
    public class ExtensionsTests
    {
        public class UXEntity
        {
            public long ID { get; set; }
            public string Name { get; set; }
            public bool Active { get; set; }
            public decimal? Amount { get; set; }
            public DateTime Date { get; set; }
        }

        /// <summary>
        /// Name includes a single quote to exercise escaping, Amount is null to produce NULL, and
        /// Date falls on 29 February.
        /// </summary>
        private static UXEntity Entity() => new UXEntity { ID = 5, Name = "O'Neil", Active = true, Amount = null, Date = new DateTime(2024, 2, 29, 13, 5, 0) };

        [Fact]
        public void SqlBuilders_WriteLiteralsBothDatabasesRead()
        {
            // ID is excluded from insert and update values, while select still lists it. The
            // update names ID only in its WHERE clause.
            var exclude = new List<string> { "ID" };

            Assert.Equal("SELECT ID, Name, Active, Amount, Date FROM ux_t", ClassExtensions.BuildSelectStatement<UXEntity>("ux_t"));
            Assert.Equal("INSERT INTO ux_t (Name, Active, Amount, Date) VALUES ('O''Neil', 1, NULL, '2024-02-29T13:05:00.000')",
                Entity().BuildInsertStatement("ux_t", exclude));
            Assert.Equal("UPDATE ux_t SET Name = 'O''Neil', Active = 1, Amount = NULL, Date = '2024-02-29T13:05:00.000' WHERE ID = 5",
                Entity().BuildUpdateStatement("ux_t", "ID", 5L, exclude));
            Assert.Equal("DELETE FROM ux_t WHERE ID = 5", "ux_t".BuildDeleteStatement("ID", 5L));
            // A string key is quoted with its inner quote doubled, so the semicolon and comment
            // marker stay inside the literal.
            Assert.Equal("DELETE FROM ux_t WHERE Code = 'x''; DROP TABLE ux_t; --'", "ux_t".BuildDeleteStatement("Code", "x'; DROP TABLE ux_t; --"));
        }

        [Fact]
        public void SqlBuilders_NumbersIgnoreTheCurrentCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // pt-PT writes 1.5 as "1,5", so the expected "1.5," shows the builder formats numbers
            // independently of the thread culture. The finally block restores the culture for the
            // rest of the test run.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("pt-PT");
            try
            {
                var entity = Entity();
                entity.Amount = 1.5m;
                Assert.Contains("Amount = 1.5,", entity.BuildUpdateStatement("ux_t", "ID", 5L, new List<string> { "ID" }));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ToObjectList_MapsColumnsByNameConvertingTypesAndSkippingNulls()
        {
            // SQLite gives INTEGER columns as long and leaves NULLs as DBNull.
            var table = new DataTable();
            table.Columns.Add("id", typeof(long));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Active", typeof(long));
            table.Columns.Add("Amount", typeof(double));
            table.Columns.Add("Unknown", typeof(string));
            table.Rows.Add(7L, "a", 1L, 2.5, "x");
            table.Rows.Add(8L, DBNull.Value, 0L, DBNull.Value, DBNull.Value);

            // Columns map to properties by name ignoring case, since "id" fills ID. Long 1 and 0
            // become true and false, a double becomes decimal?, an unmatched column is ignored,
            // and DBNull leaves the property at its default.
            var list = table.ToObjectList<UXEntity>();

            Assert.Equal(2, list.Count);
            Assert.Equal(7, list[0].ID);
            Assert.True(list[0].Active);
            Assert.Equal(2.5m, list[0].Amount);
            Assert.Null(list[1].Name);
            Assert.Null(list[1].Amount);
            Assert.False(list[1].Active);
        }

        [Theory]
        [InlineData("2024-02-10", "2024-02-01", "2024-02-29")]
        [InlineData("2023-12-31", "2023-12-01", "2023-12-31")]
        public void MonthBounds(string date, string start, string end)
        {
            // Start is the first of the month at midnight and end is the last day at midnight, for
            // example 2024-02-10 gives 2024-02-01 and 2024-02-29 in a leap year.
            Assert.Equal(DateTime.Parse(start), DateTime.Parse(date).ToStartMonth());
            Assert.Equal(DateTime.Parse(end), DateTime.Parse(date).ToEndMonth());
        }
    }
}
