/*
 * Gives a value's ToString text, or null for a null value instead of throwing.
 */
namespace Shared.Utils
{
    public static class ObjectExtensions
    {
        public static string ToStringOrNull(this object value)
        {
            return value?.ToString();
        }
    }
}
