namespace Shared.Storage.Databases
{
    public class DbQueryParameter
    {
        private DbQueryParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// The name as the SQL writes it after '@'.
        /// </summary>
        public string Name { get; }

        public object Value { get; }

        public static DbQueryParameter Create(string name, object value)
        {
            return new DbQueryParameter(name, value);
        }
    }
}
