/*
 * Connection settings for one server as read from the source: its address, its credentials, and
 * how server tags are synced and approved. The parameterless constructor lets callers fill the
 * properties one by one.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Server
{
    public class SourceServer
    {
        public int ServerId { get; set; }

        public string Url { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public bool SyncTagsFromServer { get; set; }

        public ApproveServerTagsType ApproveServerTagsType { get; set; }

        /// <summary>
        /// Id, Name, UserName and ApproveServerTags sit beside ServerId, Username and
        /// ApproveServerTagsType, and nothing here links the pairs, so each one is set on its own.
        /// </summary>
        public int Id { get; set; }

        public string Name { get; set; }

        public string UserName { get; set; }

        public bool UseDefaultCredentials { get; set; }

        public ApproveServerTagsType ApproveServerTags { get; set; }

        public SourceServer()
        {
        }

        /// <summary>
        /// The shape the token reader gives: only the address carries over.
        /// </summary>
        public SourceServer(string serverUrl, string refToken, string updateTime)
        {
            Url = serverUrl;
        }
    }
}
