using System.Collections.Generic;
using Newtonsoft.Json;

namespace Oblatix.ManicTime.Shared
{
    /// <summary>
    /// Plain key/value settings. Set gives a copy with one value changed; as JSON the settings are
    /// one object with a property per key.
    /// </summary>
    public class DynamicSettings
    {
        [JsonExtensionData]
        public IDictionary<string, object> Values { get; private set; } = new Dictionary<string, object>();

        /// <summary>
        /// Marks every value as a default value; not written to JSON.
        /// </summary>
        [JsonIgnore]
        public bool ForceAsDefault { get; set; }

        public object GetValue(string key)
        {
            object value;
            return Values.TryGetValue(key, out value) ? value : null;
        }

        public DynamicSettings Set(string key, object value)
        {
            var settings = new DynamicSettings { ForceAsDefault = ForceAsDefault };
            foreach (var pair in Values)
            {
                settings.Values[pair.Key] = pair.Value;
            }
            settings.Values[key] = value;
            return settings;
        }
    }
}
