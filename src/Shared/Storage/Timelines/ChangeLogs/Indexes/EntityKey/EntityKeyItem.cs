/*
 * Holds the entries of a change log's entity-key index and turns key values into the XML text the
 * index stores. EntityKeyItem ties an entity type and key to its value number and source rows.
 * EntityKeyFactory wraps a raw key value in an EntityKeyValue, whose ToIdXml writes it as an Id
 * element tagged with the value's type name.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Shared.Storage.Timelines.ChangeLogs.Indexes.EntityKey
{
    public class EntityKeyItem
    {
        public EntityKeyItem(string entityType, string key, int[] sourceRowIds, int valueNo)
        {
            EntityType = entityType;
            Key = key;
            SourceRowIds = sourceRowIds;
            ValueNo = valueNo;
        }

        public string EntityType { get; }

        public string Key { get; }

        public int[] SourceRowIds { get; }

        public int ValueNo { get; }
    }

    /// <summary>
    /// An entity's key value in the form the index stores.
    /// </summary>
    public class EntityKeyValue
    {
        private readonly object value;

        public EntityKeyValue(object value)
        {
            this.value = value;
        }

        /// <summary>
        /// For example a DateTimeOffset gives &lt;Id Type="DateTimeOffset"&gt;2020-01-02T03:04:05.0000000+00:00&lt;/Id&gt;.
        /// </summary>
        public string ToIdXml()
        {
            // A DateTimeOffset uses the round-trip "o" format, so its offset is kept. Other values
            // go through invariant-culture Convert.ToString, so 1.5 gives "1.5" under any culture
            // and null gives an empty string.
            string text = value is DateTimeOffset time ? time.ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
            // DisableFormatting keeps the element on one line, with no indentation.
            return new XElement("Id", new XAttribute("Type", value?.GetType().Name ?? "Null"), text).ToString(SaveOptions.DisableFormatting);
        }
    }

    public static class EntityKeyFactory
    {
        public static EntityKeyValue Create(object value) => new EntityKeyValue(value);
    }
}
