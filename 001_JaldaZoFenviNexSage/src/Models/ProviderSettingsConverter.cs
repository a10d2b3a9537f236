/*
 * Turns JSON objects into concrete provider-settings models and back for values typed as
 * IProviderSettings. ReadJson parses the provider-type property and, for TPAs, the provider
 * property, then materializes the matching model class. WriteJson serializes the value, reads the
 * same provider-type property and, for two types, re-projects it through a fixed model class. Both
 * directions rely on the property names held in Constants.Features.
 */
#region USING DIRECTIVES

using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JaldaZo.FenviNex.Sage.Interfaces;
using JaldaZo.FenviNex.Sage.Enums;
using JaldaZo.FenviNex.Sage.Models.TPAs;
using JaldaZo.FenviNex.Sage.Models.TPAs.NewNote;
using JaldaZo.FenviNex.Sage.Models.TPAs.Petrotec;
using JaldaZo.FenviNex.Sage.Models.TPAs.Sibs;
using JaldaZo.FenviNex.Sage.Models.TPAs.Verifone;
using JaldaZo.FenviNex.Sage.Models.TPAs.VerifoneSibs;
using JaldaZo.FenviNex.Sage.Models.TPAs.VW;
using NLog;
using JaldaZo.FenviNex.Sage.Models.Apps.Klarna;
using JaldaZo.FenviNex.Sage.Models.MbWay;
using JaldaZo.FenviNex.Sage.Models.TPAs.Mock;

#endregion

namespace JaldaZo.FenviNex.Sage.Models
{
    /// <summary>
    /// Converter performing serialization and deserialization for IProviderSettings interface.
    /// </summary>
    public class ProviderSettingsConverter : JsonConverter
    {

        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="ProviderSettingsConverter"/> class.
        /// </summary>
        public ProviderSettingsConverter()
        { }

        #endregion

        #region JsonConverterMethods

        /// <inheritdoc />
        public override bool CanConvert(Type objectType)
        {
            // Only the exact interface type matches, so the concrete model types that ReadJson
            // requests through ToObject are not routed back into this converter.
            return objectType == typeof(IProviderSettings);
        }

        /// <inheritdoc />
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            IProviderSettings model = null;
            var item = JObject.Load(reader);

            // The object must carry the provider-type property, since its value is converted with
            // ToString before parsing. A value that does not parse leaves providerType at the
            // enum's default, and a type with no case below makes ReadJson return null.
            Enum.TryParse(item[Constants.Features.SD_Features_ProviderType].ToString(), out Enums.Enums.ProviderType providerType);

            switch (providerType)
            {
                case Enums.Enums.ProviderType.APPs:
                    Enum.TryParse(item[Constants.Features.SD_Features_Provider].ToString(), out Enums.Enums.Provider _);
                    model = item.ToObject<KlarnaSettingsModel>();
                    break;

                case Enums.Enums.ProviderType.MbWay:
                    model = item.ToObject<MBWaySettingsModel>();
                    break;
                case Enums.Enums.ProviderType.TPAs:
                    // Within the TPA type the provider value picks the model class, and a provider
                    // with no matching case falls to the default branch, which yields the base
                    // TPAsSettingsModel.
                    Enum.TryParse(item[Constants.Features.SD_Features_Provider].ToString(), out Enums.Enums.Provider provider);
                    switch (provider)
                    {
                        case Enums.Enums.Provider.VivaWalletTPA:
                            model = item.ToObject<VWSettingsModel>();
                            break;
                        case Enums.Enums.Provider.VerifoneTPA:
                            model = item.ToObject<VerifoneSettingsModel>();
                            break;
                        case Enums.Enums.Provider.SibsTPA:
                            model = item.ToObject<SibsSettingsModel>();
                            break;
                        case Enums.Enums.Provider.NewNoteTPA:
                            model = item.ToObject<NewNoteSettingsModel>();
                            break;
                        case Enums.Enums.Provider.PetrotecTPA:
                            model = item.ToObject<PetrotecSettingsModel>();
                            break;
                        case Enums.Enums.Provider.VerifoneSibsTPA:
                            model = item.ToObject<VerifoneSibsSettingsModel>();
                            break;
                        case Enums.Enums.Provider.MockTPA:
                            model = item.ToObject<MockSettingsModel>();
                            break;
                        default:
                            model = item.ToObject<TPAsSettingsModel>();
                            break;
                    }

                    // Only TPA settings are deduplicated: entries in ProviderTypePeriods that are
                    // equal under the element type's default equality collapse to one, e.g. three
                    // entries of which two are equal become two, and the list is replaced with the
                    // result.
                    model.ProviderTypePeriods = model.ProviderTypePeriods.Distinct().ToList();

                    break;
            }

            return model;
        }

        /// <inheritdoc />
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var item = JObject.FromObject(value);

            Enum.TryParse(item[Constants.Features.SD_Features_ProviderType].ToString(), out Enums.Enums.ProviderType providerType);

            switch (providerType)
            {
                // These two types are rebuilt as the named model class and serialized again, so
                // only members that class declares are written; other types are written as first
                // serialized.
                case Enums.Enums.ProviderType.MbWay:
                    item = JObject.FromObject(item.ToObject<MBWaySettingsModel>());
                    break;
                case Enums.Enums.ProviderType.TPAs:
                    item = JObject.FromObject(item.ToObject<TPAsSettingsModel>());
                    break;
            }

            item.WriteTo(writer);
        }
        #endregion
    }
}
