/*
 * Checks two rules of the core library. SmartAppInitParameters marks an app as an extension only
 * when it connects to the database and not to the web API. CryptoUtility must round-trip non-ASCII
 * text with the same key, and decryption with a different key must not give back the plain text.
 */
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;
using Xunit;

namespace VelvaTo.Core.Tests
{
    public class CoreRulesTests
    {
        /// <summary>
        /// Each row flips both connection flags. Extensibility is expected to be true only for
        /// database on and API off, while CanShowMessages stays false and OpenSettingsForm reflects
        /// openConfigurationForm true in both rows.
        /// </summary>
        [Theory]
        [InlineData(false, true, false)]
        [InlineData(true, false, true)]
        public void InitParameters_OnlyAnAppWithoutTheWebApiIsAnExtension(bool connectToDataBase, bool connectToSmartAPI, bool extensibility)
        {
            // SmartAPI starts with connectToSmartAPI: the extension path would skip the configuration.
            var parameters = new SmartAppInitParameters(fopen: "", fainame: "App", faiversion: "1.0", connectToDataBase: connectToDataBase, connectToSmartAPI: connectToSmartAPI,
                batchMode: false, installationMode: false, openConfigurationForm: true, openSmartLabelForm: false, appSettingsFileName: null,
                hideLoadingFormAndCloseConfigFormOnSmartStart: false, appStartup: new StartupModule());

            Assert.Equal(extensibility, parameters.Extensibility);
            Assert.Equal("App", parameters.AppName);
            Assert.False(parameters.CanShowMessages);
            Assert.True(parameters.OpenSettingsForm);
        }

        [Fact]
        public void Crypto_DecryptsWithTheSameKeyOnly()
        {
            var secret = CryptoUtility.Encrypt("token-é", CryptoUtility.GenericKey);

            Assert.NotEqual("token-é", secret);
            Assert.Equal("token-é", CryptoUtility.Decrypt(secret, CryptoUtility.GenericKey));
            // Wrapping the decryption in Assert.Equal makes a wrong result fail the same way as an
            // exception: either one satisfies ThrowsAny.
            Assert.ThrowsAny<System.Exception>(() => Assert.Equal("token-é", CryptoUtility.Decrypt(secret, "other")));
        }
    }
}
