using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oblatix.ManicTime.Shared.Database;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public partial class SourceDatabaseReader
    {
        /// <summary>
        /// Every value of the serialized settings (StateVariables) by its name: plain values as
        /// .NET values (dates kept as written), objects and arrays as JSON tokens. Empty when the
        /// source has none.
        /// </summary>
        public KeyValuePair<string, object>[] GetSettings(CancellationToken cancellationToken)
        {
            using (var connection = GetConnection(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var rawData = connection.ExecuteScalar<string>("select Data from StateVariables where Key = @key", new KeyValuePair<string, object>("@key", "SettingsSerialized"));
                if (rawData == null)
                    return new KeyValuePair<string, object>[0];

                return JsonConvert.DeserializeObject<JObject>(rawData, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }).Properties()
                    .Select(x => new KeyValuePair<string, object>(x.Name, x.Value is JValue value ? value.Value : x.Value))
                    .ToArray();
            }
        }
    }
}
