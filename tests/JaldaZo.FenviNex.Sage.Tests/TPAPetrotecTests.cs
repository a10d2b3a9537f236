/*
 * Runs the same lost-database scenario as the NewNote test against the Petrotec terminal. It
 * reuses TPANewNoteTests.DatabaseLostAfter with two writes allowed and expects a failed result
 * marked as an unknown outcome, carrying the localized no-answer message.
 */
using JaldaZo.FenviNex.Sage.Machines.TPAs.Petrotec;
using JaldaZo.FenviNex.Sage.Models.TPAs.Petrotec;
using Xunit;

namespace JaldaZo.FenviNex.Sage.Tests
{
    public class TPAPetrotecTests
    {
        [Fact]
        public void Receive_ThatFailsAfterThePurchaseWasSent_ReportsAnUnknownOutcome()
        {
            using (var app = new TestApp())
            {
                // The database is lost after the payment's first two log rows: the purchase has reached the terminal
                app.DTO = new TPANewNoteTests.DatabaseLostAfter(app.DTO, 2);
                var exit = false;

                // Petrotec settings take the loopback address through TerminalAddress, where
                // NewNote uses IpAddress.
                var result = new TPAPetrotec(app, false).Receive(new PetrotecSettingsModel() { TerminalAddress = "127.0.0.1" }, 1250, ref exit, "", "", null, 1);

                Assert.False(result.Success);
                Assert.True(result.OutcomeUnknown);
                Assert.Equal(Localization.Global.ErrorTerminalNoAnswerOutcomeUnknown, result.Message);
            }
        }
    }
}
