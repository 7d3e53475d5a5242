/*
 * Lists three levels for approving server tags, from None, which is zero and the default, through
 * Warn to Strict.
 */
using Oblatix.ManicTime.Common;
using Newtonsoft.Json;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Server
{
   public enum ApproveServerTagsType
   {
      None,
      Warn,
      Strict
   }
}
