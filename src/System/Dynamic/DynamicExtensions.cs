using Newtonsoft.Json;

namespace System.Dynamic
{
    public static class DynamicExtensions
    {
        /// <summary>
        /// The object's JSON form as an ExpandoObject (null for null).
        /// </summary>
        public static ExpandoObject ToDynamic(this object value)
        {
            return JsonConvert.DeserializeObject<ExpandoObject>(JsonConvert.SerializeObject(value));
        }
    }
}
