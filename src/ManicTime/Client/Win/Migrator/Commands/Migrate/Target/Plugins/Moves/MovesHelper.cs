/*
 * Parses Moves text data and stores the user name and owner as target properties, always returning
 * true.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.Moves;
using ManicTime.Shared;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Plugins.Moves {
    public static class MovesHelper {
        /// <summary>
        /// Both keys are written through the indexer, so a null parsed value still produces an
        /// entry.
        /// </summary>
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties) {

            var movesTextData = new MovesTextDataParser().Parse(textData);

            var dictionary = new Dictionary<string, object>();
            dictionary[Ids.Properties.MovesAuthUserName] = movesTextData.UserName;
            dictionary[Ids.Properties.MovesOwner] = movesTextData.Owner;

            properties = dictionary;
            return true;
        }
    }
}
