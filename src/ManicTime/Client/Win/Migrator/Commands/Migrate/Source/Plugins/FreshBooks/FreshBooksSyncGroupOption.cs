/*
 * Lists three sync grouping options, all named by day and tag, that differ in how notes are
 * handled.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks
{
   public enum FreshBooksSyncGroupOption
   {
      DayTagNote, 
      DayTagCombinedNotes,
      DayTagWithoutNotes,
   }
}
