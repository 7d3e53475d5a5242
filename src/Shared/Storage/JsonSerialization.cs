using Newtonsoft.Json;

namespace Shared.Storage
{
    /// <summary>
    /// The JSON settings that stored documents are written and read with.
    /// </summary>
    public static class JsonSerialization
    {
        public static JsonSerializerSettings DefaultSettings { get; } = new JsonSerializerSettings();
    }
}
