/*
 * Checks how provider profiles are turned into settings classes, written and read back through
 * ProviderSettingsConverter, stored in and removed from SD_Cashless_Settings by ProviderHelper,
 * and how euros become cents. DeserializeSettings takes the provider as an argument, while the
 * converter must find each profile's class from the ProviderType and ProviderID fields inside the
 * JSON itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldaZo.FenviNex.Sage.Helpers;
using JaldaZo.FenviNex.Sage.Interfaces;
using JaldaZo.FenviNex.Sage.Models;
using JaldaZo.FenviNex.Sage.Models.MbWay;
using JaldaZo.FenviNex.Sage.Models.TPAs.Mock;
using JaldaZo.FenviNex.Sage.Models.TPAs.NewNote;
using JaldaZo.FenviNex.Sage.Utilities;
using Newtonsoft.Json;
using Xunit;
using Provider = JaldaZo.FenviNex.Sage.Enums.Enums.Provider;

namespace JaldaZo.FenviNex.Sage.Tests
{
    public class ProfilesTests
    {
        /// <summary>
        /// The three MB WAY providers share one settings class. None and NoneOrFail give null, so
        /// their common fields are not checked.
        /// </summary>
        [Theory]
        [InlineData(Provider.EasypayMbWay, "MBWaySettingsModel")]
        [InlineData(Provider.IfthenpayMBWay, "MBWaySettingsModel")]
        [InlineData(Provider.SibsMBWay, "MBWaySettingsModel")]
        [InlineData(Provider.VivaWalletTPA, "VWSettingsModel")]
        [InlineData(Provider.KlarnaAPP, "KlarnaSettingsModel")]
        [InlineData(Provider.VerifoneTPA, "VerifoneSettingsModel")]
        [InlineData(Provider.SibsTPA, "SibsSettingsModel")]
        [InlineData(Provider.NewNoteTPA, "NewNoteSettingsModel")]
        [InlineData(Provider.PetrotecTPA, "PetrotecSettingsModel")]
        [InlineData(Provider.VerifoneSibsTPA, "VerifoneSibsSettingsModel")]
        [InlineData(Provider.MockTPA, "MockSettingsModel")]
        [InlineData(Provider.None, null)]
        [InlineData(Provider.NoneOrFail, null)]
        public void DeserializeSettings_PicksTheProvidersSettingsClass(Provider provider, string expectedType)
        {
            // The same JSON feeds every provider. Only the base fields ProfileName and TenderID
            // are checked, so every class must read them.
            var settings = ProviderHelper.DeserializeSettings(provider, "{\"ProfileName\":\"P1\",\"TenderID\":3}");

            Assert.Equal(expectedType, settings?.GetType().Name);
            if (settings != null)
            {
                Assert.Equal("P1", settings.ProfileName);
                Assert.Equal(3, settings.TenderID);
            }
        }

        [Fact]
        public void Converter_WritesAndReadsEachProfileWithItsOwnFields()
        {
            // One list mixes three settings classes. After the round trip each profile must keep
            // its position and concrete type along with the fields only its class has: IpAddress
            // and Port, Scenario, and APIKey.
            var container = new ProfileContainer();
            container.Profiles.Add(new NewNoteSettingsModel() { ProfileName = "NN", ProviderID = Provider.NewNoteTPA, IpAddress = "127.0.0.1", Port = 15300 });
            container.Profiles.Add(new MockSettingsModel() { ProfileName = "MK", ProviderID = Provider.MockTPA, Scenario = Enums.Enums.MockScenario.Declined });
            container.Profiles.Add(new MBWaySettingsModel() { ProfileName = "MB", ProviderID = Provider.EasypayMbWay, APIKey = "key" });

            var json = JsonConvert.SerializeObject(container, new ProviderSettingsConverter());
            var read = JsonConvert.DeserializeObject<ProfileContainer>(json, new ProviderSettingsConverter());

            var newNote = Assert.IsType<NewNoteSettingsModel>(read.Profiles[0]);
            Assert.Equal("127.0.0.1", newNote.IpAddress);
            Assert.Equal(15300, newNote.Port);
            Assert.Equal(Enums.Enums.MockScenario.Declined, Assert.IsType<MockSettingsModel>(read.Profiles[1]).Scenario);
            Assert.Equal("key", Assert.IsType<MBWaySettingsModel>(read.Profiles[2]).APIKey);
        }

        /// <summary>
        /// The pair 2/7 and the pair "TPAs"/"NewNoteTPA" must both resolve to the NewNote settings
        /// class. Either pair reads IpAddress.
        /// </summary>
        [Theory]
        [InlineData("2", "7")]
        [InlineData("\"TPAs\"", "\"NewNoteTPA\"")]
        public void Converter_ReadsProviderTypeAndIdAsNumberOrName(string providerType, string providerID)
        {
            // The JSON is built by hand with no ID, so only ProviderType and ProviderID can tell
            // the converter the class.
            var json = "{\"Profiles\":[{\"ProfileName\":\"NN\",\"ProviderType\":" + providerType + ",\"ProviderID\":" + providerID + ",\"IpAddress\":\"10.1.1.1\"}]}";

            var read = JsonConvert.DeserializeObject<ProfileContainer>(json, new ProviderSettingsConverter());

            Assert.Equal("10.1.1.1", Assert.IsType<NewNoteSettingsModel>(Assert.Single(read.Profiles)).IpAddress);
        }

        /// <summary>
        /// 0.29 * 100 in double is 28.999999999999996, so plain truncation would give 28. The row
        /// requires rounding to 29, while 12.5 gives exactly 1250.
        /// </summary>
        [Theory]
        [InlineData(12.5, 1250)]
        [InlineData(0.29, 29)]
        public void EuroToCent_RoundsToTheNearestCent(double euro, int cents)
        {
            Assert.Equal(cents, euro.EuroToCent());
        }

        [Fact]
        public void SaveProvider_StoresProfilesTheNextReadParses_AndUpdatesByName()
        {
            using (var app = new TestApp())
            {
                var helper = new ProviderHelper(app);
                var newNote = new NewNoteSettingsModel() { ProfileName = "NN", ProviderID = Provider.NewNoteTPA, IpAddress = "127.0.0.1" };
                // Saving returns true for a new profile and for an update alike.
                Assert.True(helper.SaveProvider(newNote, newNote.ProfileName, false));
                Assert.True(helper.SaveProvider(new MockSettingsModel() { ProfileName = "MK", ProviderID = Provider.MockTPA }, "MK", false));

                // The changed profile is parsed from JSON that has no ID and gives ProviderID by
                // name. It can match the stored NN only by its ProfileName.
                var changed = (NewNoteSettingsModel)ProviderHelper.DeserializeSettings(Provider.NewNoteTPA, "{\"ProfileName\":\"NN\",\"ProviderID\":\"NewNoteTPA\",\"IpAddress\":\"127.0.0.2\"}");
                // Saving under an existing name must update that row, not add one. The count of 2
                // below proves it, and NN's address becomes 127.0.0.2.
                Assert.True(helper.SaveProvider(changed, changed.ProfileName, false));

                var profiles = helper.ReadProfilesDataBase(false).Profiles;
                // Names are sorted because the read order is not part of the contract.
                Assert.Equal(new[] { "MK", "NN" }, profiles.Select(p => p.ProfileName).OrderBy(n => n));
                Assert.Equal("127.0.0.2", profiles.OfType<NewNoteSettingsModel>().Single().IpAddress);
                Assert.Equal(2, app.Count("SD_Cashless_Settings"));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DeleteProvider_RemovesTheProfileByIdOrName(bool byID)
        {
            using (var app = new TestApp())
            {
                var helper = new ProviderHelper(app);
                var mock = new MockSettingsModel() { ProfileName = "MK", ProviderID = Provider.MockTPA };
                helper.SaveProvider(mock, mock.ProfileName, false);
                helper.SaveProvider(new MockSettingsModel() { ProfileName = "Other", ProviderID = Provider.MockTPA }, "Other", false);

                // byID picks the generated ID or the profile name. Either must remove only MK and
                // leave Other.
                Assert.True(helper.DeleteProvider(byID ? mock.ID : mock.ProfileName, false));

                Assert.Equal("Other", Assert.Single(helper.ReadProfilesDataBase(false).Profiles).ProfileName);
                // Deleting MK a second time finds nothing and returns false.
                Assert.False(helper.DeleteProvider("MK", false));
            }
        }
    }
}
