using Newtonsoft.Json;
using Oblatix.ManicTime.Shared.Database;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Serializer settings for the JSON documents the source keeps: missing members and nulls are
    /// tolerated.
    /// </summary>
    public static class JsonSettingsProvider
    {
        public static JsonSerializerSettings GetSettings()
        {
            return Converter.Settings;
        }
    }
}
