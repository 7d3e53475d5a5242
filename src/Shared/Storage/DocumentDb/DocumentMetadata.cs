using System;

namespace Shared.Storage.DocumentDb
{
    /// <summary>
    /// What the store keeps beside a document's JSON.
    /// </summary>
    public class DocumentMetadata
    {
        public int Id { get; set; }

        public string Key { get; set; }

        /// <summary>
        /// Changes with every write of the document.
        /// </summary>
        public string Timestamp { get; set; }

        public DateTime CreationTimeUtc { get; set; }

        public DateTime UpdatedUtcTime { get; set; }
    }
}
