using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;

namespace Shared.Storage.Timelines.ChangeLogs
{
    public enum ActionType
    {
        Insert
    }

    /// <summary>
    /// Names of the entity types a change log holds.
    /// </summary>
    public static class EntityTypes
    {
        public const string Folder = "Folder";
        public const string Group = "Group";
        public const string GroupList = "GroupList";
        public const string Activity = "Activity";
    }

    /// <summary>
    /// Named values of one entity; SourceRowIds names the source rows they were built from.
    /// </summary>
    public class EntityValues : Dictionary<string, object>
    {
        [JsonIgnore]
        public int[] SourceRowIds { get; set; }

        public T GetValue<T>(string name)
        {
            return (T)this[name];
        }
    }

    /// <summary>
    /// One entry of a change log: the entity's values under its value number, at a sequence.
    /// </summary>
    public class Change
    {
        public Change(RandomSequence sequence, string entityType, int valueNo, EntityValues values)
        {
            Sequence = sequence;
            EntityType = entityType;
            ValueNo = valueNo;
            Values = values;
            SourceRowIds = values?.SourceRowIds ?? new int[0];
        }

        public RandomSequence Sequence { get; }

        public string EntityType { get; }

        public int ValueNo { get; }

        public EntityValues Values { get; }

        public int[] SourceRowIds { get; set; }

        public ActionType ActionType { get; set; } = ActionType.Insert;

        [JsonIgnore]
        public int ChangeLogId => Sequence.Number;
    }

    /// <summary>
    /// A batch of changes stored as one row: JSON, gzip-compressed.
    /// </summary>
    public class ChangeLogDocument
    {
        public Change[] Changes { get; set; }

        public byte[] Compress()
        {
            var output = new MemoryStream();
            using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
            {
                byte[] json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this));
                gzip.Write(json, 0, json.Length);
            }
            return output.ToArray();
        }

        public static ChangeLogDocument Decompress(byte[] data)
        {
            using (var gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
                return JsonConvert.DeserializeObject<ChangeLogDocument>(reader.ReadToEnd());
        }
    }
}
