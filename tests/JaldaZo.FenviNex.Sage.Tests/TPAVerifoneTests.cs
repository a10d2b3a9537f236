/*
 * Checks that Verifone's Connection with an empty IP address returns false, and that a second call
 * on the same instance with the same settings returns false as well.
 */
using JaldaZo.FenviNex.Sage.Machines.TPAs.Verifone;
using JaldaZo.FenviNex.Sage.Models.TPAs.Verifone;
using Xunit;

namespace JaldaZo.FenviNex.Sage.Tests
{
    public class TPAVerifoneTests
    {
        [Fact]
        public void Connection_ThatFailed_FailsAgainWhenRetried()
        {
            using (var app = new TestApp())
            {
                var verifone = new TPAVerifone(app, false);
                var settings = new VerifoneSettingsModel() { IpAddress = string.Empty };

                Assert.False(verifone.Connection(settings));
                Assert.False(verifone.Connection(settings));
            }
        }
    }
}
