/*
 * Checks that a NewNote terminal payment whose database writes stop partway reports an unknown
 * outcome, with the localized no-answer message, rather than a plain failure. The test replaces
 * the TestApp's data access with DatabaseLostAfter. That wrapper lets a set number of row-writing
 * commands through and then throws on every later one, so the failure lands after the payment has
 * begun logging.
 */
using System;
using System.Data;
using JaldaZo.FenviNex.Sage.Machines.TPAs.NewNote;
using JaldaZo.FenviNex.Sage.Models.TPAs.NewNote;
using VelvaTo.Core.Interfaces;
using Xunit;

namespace JaldaZo.FenviNex.Sage.Tests
{
    public class TPANewNoteTests
    {
        [Fact]
        public void Receive_ThatFailsAfterThePurchaseWasSent_ReportsAnUnknownOutcome()
        {
            using (var app = new TestApp())
            {
                // The database is lost after the payment's first two log rows: the purchase has reached the terminal
                app.DTO = new DatabaseLostAfter(app.DTO, 2);
                var exit = false;

                // exit is passed by reference, so Receive can change it. The settings point the
                // terminal at the loopback address, and 1250 is the amount.
                var result = new TPANewNote(app, false).Receive(new NewNoteSettingsModel() { IpAddress = "127.0.0.1" }, 1250, ref exit, "", "", null, 1);

                Assert.False(result.Success);
                Assert.True(result.OutcomeUnknown);
                Assert.Equal(Localization.Global.ErrorTerminalNoAnswerOutcomeUnknown, result.Message);
            }
        }

        /// <summary>
        /// Forwards every call to the wrapped IDTO but counts only
        /// ExecuteCommandCommandWithAffectedRows. Once the given number of those calls has gone
        /// through, each further one throws InvalidOperationException. It is internal so the
        /// Petrotec test in the same assembly can reuse it.
        /// </summary>
        internal sealed class DatabaseLostAfter : IDTO
        {
            private readonly IDTO _dto;
            private int _commandsLeft;

            public DatabaseLostAfter(IDTO dto, int commands) { _dto = dto; _commandsLeft = commands; }

            public int ExecuteCommandCommandWithAffectedRows(string command, int connectionTimeout = 15, params IDataParameter[] parameters)
            {
                // The post-decrement compares the old value. With 2, the first call sees 2 and the
                // second sees 1, and both are forwarded. The third sees 0 and throws, as does
                // every later call, since the counter keeps falling below zero.
                if (_commandsLeft-- <= 0)
                {
                    throw new InvalidOperationException("database is locked");
                }
                return _dto.ExecuteCommandCommandWithAffectedRows(command, connectionTimeout, parameters);
            }

            public void ExecuteCommand(string command, int connectionTimeout = 15) => _dto.ExecuteCommand(command, connectionTimeout);
            public DataTable GetDataTable(string command, int connectionTimeout = 15, params object[] parameters) => _dto.GetDataTable(command, connectionTimeout, parameters);
            public IDbDataParameter CreateParameter(string name, object value, DbType type) => _dto.CreateParameter(name, value, type);
            public object ExecuteScalar(string command, int connectionTimeout = 15, params object[] parameters) => _dto.ExecuteScalar(command, connectionTimeout, parameters);
            public string GetISOCurrencyCode(string currencyID) => _dto.GetISOCurrencyCode(currencyID);
        }
    }
}
