/*
 * Holds shared Newtonsoft serializer settings. GameData, Default and SettingsFile are identical:
 * they ignore reference loops, omit nulls, keep default values and indent output. GearIDRange and
 * AnalyticsPayload produce compact output and omit default values as well as nulls.
 * AnalyticsPayload also escapes non-ASCII characters.
 */
using Newtonsoft.Json;

namespace DynamicMusic.Utils {
    public static class JSONUtils
    {
        /// <summary>
        /// These are mutable static fields, so changing a property here affects every caller using
        /// this preset.
        /// </summary>
        public static JsonSerializerSettings JSONSettings_GameData = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Include,
            Formatting = Formatting.Indented,
        };

        /// <summary>
        /// A separate instance with the same values as GameData, so editing one preset leaves the
        /// others unchanged.
        /// </summary>
        public static JsonSerializerSettings JSONSettings_Default = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Include,
            Formatting = Formatting.Indented,
        };
        public static JsonSerializerSettings JSONSettings_SettingsFile = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Include,
            Formatting = Formatting.Indented,
        };
        public static JsonSerializerSettings JSONSettings_GearIDRange = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            Formatting = Formatting.None,
            Converters = new JsonConverter[] { }
        };
        public static JsonSerializerSettings JSONSettings_AnalyticsPayload = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            Formatting = Formatting.None,
            StringEscapeHandling = StringEscapeHandling.EscapeNonAscii
        };
    }
}
