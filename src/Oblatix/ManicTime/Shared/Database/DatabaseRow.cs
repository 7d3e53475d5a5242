using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace Oblatix.ManicTime.Shared.Database
{
    /// <summary>
    /// One row read from a query: its values by column name (case-insensitive), NULL read as null.
    /// </summary>
    public sealed class DatabaseRow
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public DatabaseRow(IDataRecord record)
        {
            for (var i = 0; i < record.FieldCount; i++)
                values[record.GetName(i)] = record.IsDBNull(i) ? null : record.GetValue(i);
        }

        public T Get<T>(string column)
        {
            return ConvertValue<T>(values[column]);
        }

        /// <summary>
        /// Converts a database value to T: null (or DBNull) gives default(T), a nullable T takes
        /// its underlying type, and bool, numbers and text convert with the invariant culture.
        /// </summary>
        public static T ConvertValue<T>(object value)
        {
            if (value == null || value is DBNull)
                return default(T);
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsInstanceOfType(value))
                return (T)value;
            if (type.IsEnum)
                return (T)Enum.ToObject(type, Convert.ToInt32(value, CultureInfo.InvariantCulture));
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
