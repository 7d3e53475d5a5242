using Newtonsoft.Json;

namespace Oblatix.ManicTime.Shared.Database
{
    /// <summary>
    /// Serializer settings for the JSON documents kept in the source's SyncData.
    /// </summary>
    public static class Converter
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore
        };
    }
}
