/*
 * Returns translations as a JSON object chosen by language code from resources compiled into the
 * assembly.
 */
using Newtonsoft.Json.Linq;
using System.IO.Compression;
using JaldaZo.FenviNex.Sage.Properties;

namespace JaldaZo.FenviNex.Sage.Utilities
{
    public class TranslationsUtility
    {
        public TranslationsUtility()
        {
        }

        public static JObject Load(string language)
        {
            // Only "en" and "pt_PT" match; any other code, including "pt" or null, falls back to
            // English.
            switch (language)
            {
                case "en":
                    return JObject.Parse(Resources.en_json);
                case "pt_PT":
                    return JObject.Parse(Resources.pt_json);
                default:
                    return JObject.Parse(Resources.en_json);
            }
        }

    }
}
