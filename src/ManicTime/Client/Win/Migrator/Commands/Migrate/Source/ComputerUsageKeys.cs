using System.Collections.Generic;
using System.Linq;
using Oblatix.ManicTime.Shared.Helpers;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Defines some well known source computer usage activity keys
    /// </summary>
    public static class ComputerUsageKeys
    {
        /// <summary>
        /// All well-known computer usage keys share this prefix, e.g. "ManicTime/Away".
        /// </summary>
        private const string KEY_PREFIX = "ManicTime/";
        private const string ActiveKey = KEY_PREFIX + "Active";
        private const string AwayKey = KEY_PREFIX + "Away";
        private const string SessionLockedKey = KEY_PREFIX + "SessionLocked";
        private const string PowerOffKey = KEY_PREFIX + "PowerOff";

        public static readonly string Active = ActiveKey;
        public static readonly string Away = AwayKey;
        public static readonly string SessionLocked = SessionLockedKey;
        public static readonly string PowerOff = PowerOffKey;

        /// <summary>
        /// Key and value are the same string here; the map fixes which keys count as well known.
        /// </summary>
        private static readonly Dictionary<string, string> KeyToDisplay = new Dictionary<string, string>
        {
            {Active, ActiveKey},
            {Away, AwayKey},
            {SessionLocked, SessionLockedKey},
            {PowerOff, PowerOffKey}
        };

        /// <summary>
        /// Looked up by display key in GetDisplayNameFromKeyHash; keys not listed here give null
        /// there.
        /// </summary>
        private static readonly Dictionary<string, string> keyToHashedKey = new Dictionary<string, string>
        {
            {ActiveKey, "F5COulPv0Ra5ScrDX2kKrg"},
            {AwayKey, "seqwBqD0IJhHfagijlCp/Q"},
            {SessionLockedKey, "dZE5gcJE01L6T2+Yc/Ltjw"},
            {PowerOffKey, "OScGHulxkj8/QJBBu3efZQ"}
        };

        /// <summary>
        /// Must stay declared after KeyToDisplay: static fields initialize in textual order, and
        /// KeyToDisplay would still be null here otherwise. Two keys hashing alike would throw on
        /// type load, since ToDictionary rejects duplicates.
        /// </summary>
        private static readonly Dictionary<string, string> hashedKeyToKey = KeyToDisplay.ToDictionary(
            x => GetKeyHashFromKey(x.Key),
            x => x.Value);

        /// <summary>
        /// Get display key from well known hashed key
        /// </summary>
        /// <param name="keyHash">Hash key</param>
        /// <returns>Display key or null</returns>
        public static string GetDisplayKeyFromKeyHash(string keyHash)
        {
            // TryGetValue leaves key null on a miss, so unknown hashes return null rather than
            // throw.
            string key;
            hashedKeyToKey.TryGetValue(keyHash, out key);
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

            // Null short-circuits here so an unknown hash never reaches the second lookup.
            return key != null ? keyToHashedKey.GetValueOrDefault(key) : null;
        }

        /// <summary>
        /// Gets the hash key from display key
        /// </summary>
        /// <param name="key">Display key</param>
        /// <returns>hash key</returns>
        public static string GetKeyHashFromKey(string key)
        {
            // Must hash the same way as the source database did, or no stored hash will match.
            return SourceFolderKeyMapper.GetSourceKeyHash(key);
        }
    }
}
