namespace Shared.Storage.DocumentDb
{
    public class DocumentQuery
    {
        private DocumentQuery(string[] keys)
        {
            Keys = keys;
        }

        /// <summary>
        /// Every document of the type.
        /// </summary>
        public static DocumentQuery All { get; } = new DocumentQuery(null);

        /// <summary>
        /// Null when the query does not filter by key.
        /// </summary>
        public string[] Keys { get; }

        public DocumentQuery WithKeys(params string[] keys)
        {
            return new DocumentQuery(keys);
        }
    }
}
