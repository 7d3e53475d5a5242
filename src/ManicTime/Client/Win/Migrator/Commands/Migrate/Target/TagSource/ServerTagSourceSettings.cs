/*
 * Holds one server identifier, which the constructor sets and the public setter can replace later,
 * with no check on the value.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public class ServerTagSourceSettings
    {
        private string serverId;


        public string ServerId
        {
            get
            {
                return serverId;
            }
            set
            {
                serverId = value;
            }
        }


        public ServerTagSourceSettings(
            string serverId)
        {
            this.serverId = serverId;
        }
    }
}
