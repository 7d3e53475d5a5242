/*
 * Turns an activity's text data into name and value pairs. Text that does not start with '<' is
 * first decrypted from the Base64 blob that follows its first character. The resulting XML is then
 * scanned for TextDataValue elements. Only entries whose Name ends in "_Text" are returned, and
 * integer values are treated as activity ids that may be remapped.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Collections;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    public static class SourceEntityTextDataHelper
    {
        /// <summary>
        /// Runs lazily as an iterator, so decryption and parsing happen only when the result is
        /// enumerated. Null or empty text yields nothing.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, object>> GetMappedValuesFromTextData(string textData,
                                                                                            Dictionary
                                                                                                <int, int>
                                                                                                relatedActivityIdMap)
        {
            if (!string.IsNullOrEmpty(textData))
            {
                if (!textData.StartsWith("<"))
                {
                    textData =
                        SourceEntityTextDataEncryptionHelper.DecryptFromBase64EncodedBlob(textData.Substring(1));
                }

                // If decryption gives back empty text, no XML is parsed and the sequence ends
                // empty.
                XElement xml = !string.IsNullOrEmpty(textData) ? XElement.Parse(textData) : null;

                if (xml != null)
                {
                    foreach (XElement entityValue in xml.Elements("TextDataValue"))
                    {
                        // Skips names that do not end in "_Text", and also skips the KA_Text entry
                        // itself.
                        if (
                            !entityValue.Attribute("Name").Value.EndsWith("_Text") || entityValue.Attribute("Name").Value == "KA_Text")
                        {
                            continue;
                        }

                        int mappedId;
                        if (int.TryParse(entityValue.Value, out mappedId))
                        {
                            // With a map, an id it lacks is dropped and a known id is replaced;
                            // for example, 12 with the map {12: 40} yields 40. Without a map, the
                            // parsed number is returned unchanged.
                            if (relatedActivityIdMap != null)
                            {
                                if (!relatedActivityIdMap.ContainsKey(mappedId))
                                {
                                    continue;
                                }

                                mappedId = relatedActivityIdMap[mappedId];
                            }

                            yield return
                                new KeyValuePair<string, object>(entityValue.Attribute("Name").Value, mappedId);
                            continue;
                        }

                        // Values that do not parse as an integer are returned as their raw string.
                        yield return new KeyValuePair<string, object>(entityValue.Attribute("Name").Value,
                                                                      entityValue.Value);
                    }
                }
            }
        }
    }
}
