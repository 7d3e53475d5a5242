/*
 * Lists the three scopes a setting can apply to; All, being zero, is the default.
 */
using Newtonsoft.Json;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.AutoTagTimeline.Dto
{
   public enum ApplyTo
   {
      All,
      Selected,
      NotSelected
   };
}
