/*
 * Per-server document state: a pause flag, the server id and an integer change version.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Server
{
    public class SourceServerDocument
    {
        public bool IsPaused { get; set; }

        public int ServerId { get; set; }

        public int ChangeVersion { get; set; }
    }
}
