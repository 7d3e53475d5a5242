/*
 * Lists three auto-tag modes; values follow declaration order, so Regular is zero and the default.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.AutoTagTimeline.Dto
{
   public enum AutoTagType
   {
      Regular,
      Absorb,
      Append
   }
}
