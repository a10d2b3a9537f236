/*
 * Shared Json.NET settings under which properties prefixed with $ are read as ordinary data.
 */
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VelvaTo.Core.Converters
{
    /// <summary>
    /// The JSON settings the licence data is read with.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// DateParseHandling.None keeps date text as strings inside JTokens, while the converter
        /// reads DateTime values without a zone as UTC.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            },
        };
    }
}
