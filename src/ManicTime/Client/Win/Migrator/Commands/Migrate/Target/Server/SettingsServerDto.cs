using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Server;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Server
{
    /// <summary>
    /// A server as the target settings keep it; the password is protected for the current user.
    /// </summary>
    public class SettingsServerDto
    {
        public string ServerId { get; set; }

        public string Url { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public bool SyncTagsFromServer { get; set; }

        public ApproveServerTagsType ApproveServerTagsType { get; set; }

        /// <summary>
        /// True for the server the client works with; the others are only synchronized.
        /// </summary>
        public bool Current { get; set; }
    }
}
