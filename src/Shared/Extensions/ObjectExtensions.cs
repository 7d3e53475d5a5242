using System;
using Oblatix.ManicTime.Shared.Database;

namespace Shared.Extensions
{
    /// <summary>
    /// Conversions of values read from a query.
    /// </summary>
    public static class ObjectExtensions
    {
        public static T To<T>(this object value)
        {
            return DatabaseRow.ConvertValue<T>(value);
        }

        /// <summary>
        /// A duration stored as whole seconds; null gives zero.
        /// </summary>
        public static TimeSpan ToDuration(this object value)
        {
            return TimeSpan.FromSeconds(value.To<double>());
        }
    }
}
