using System.Collections.Generic;
using System.Linq;
using Oblatix.ManicTime.Shared.DocumentTracking;
using Oblatix.ManicTime.Shared.Helpers;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Provides keys for well known documents
    /// </summary>
    public class DocumentFolderKeys
    {
        /// <summary>
        /// Taken from the shared document types, so these keys track whatever names those types
        /// use.
        /// </summary>
        private static readonly string WEBSITES_KEY = DocumentTypes.WebSite;
        private static readonly string FILES_KEY = DocumentTypes.File;

        /// <summary>
        /// Full keys look like "DocumentFolder/" followed by the document type name.
        /// </summary>
        public static readonly string WebSites = "DocumentFolder/" + WEBSITES_KEY;
        public static readonly string Files = "DocumentFolder/" + FILES_KEY;

        /// <summary>
        /// Maps each full folder key to the bare document type name used as its display key.
        /// </summary>
        private static readonly Dictionary<string, string> KeyToDisplayKey = new Dictionary<string, string>
            {
                {WebSites, WEBSITES_KEY},
                {Files, FILES_KEY}
            };

        /// <summary>
        /// Keyed by the bare display key, not by hash, despite the name; GetDisplayNameFromKeyHash
        /// looks it up with a display key.
        /// </summary>
        private static readonly Dictionary<string, string> WellKnownKeyHashToKey =
            new Dictionary<string, string>
                {
                    {WEBSITES_KEY, "XCxhMdtQJgQPeFPTJe3P5g"},
                    {FILES_KEY, "JYIEVw25JeTcJ2iOSwxP1g"}
                };

        /// <summary>
        /// Declared after KeyToDisplayKey because static initializers run in textual order.
        /// Duplicate hashes would make ToDictionary throw during type initialization.
        /// </summary>
        private static readonly Dictionary<string, string> HashedKeyToKey = KeyToDisplayKey.ToDictionary(
            x => GetKeyHashFromKey(x.Key),
            x => x.Value);

        /// <summary>
        /// Get display key from well known hashed key
        /// </summary>
        /// <param name="keyHash">Hash key</param>
        /// <returns>Display key or null</returns>
        public static string GetDisplayKeyFromKeyHash(string keyHash)
        {
            string key;
            // Returns null on a miss instead of throwing.
            HashedKeyToKey.TryGetValue(keyHash, out key);
            return key;
        }

        /// <summary>
        /// Get display name from well known hashed key
        /// </summary>
        /// <param name="keyHash">Hash key</param>
        /// <returns>Display key or null</returns>
        public static string GetDisplayNameFromKeyHash(string keyHash)
        {
            string key = GetDisplayKeyFromKeyHash(keyHash);

            return key != null ? WellKnownKeyHashToKey.GetValueOrDefault(key) : null;
        }

        /// <summary>
        /// Gets the hash key from display key
        /// </summary>
        /// <param name="key">Display key</param>
        /// <returns>hash key</returns>
        public static string GetKeyHashFromKey(string key)
        {
            // Same hashing as ComputerUsageKeys, so both key sets match hashes from one source.
            return SourceFolderKeyMapper.GetSourceKeyHash(key);
        }
    }
}
