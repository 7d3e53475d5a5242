namespace Shared.Storage.Databases.Sql.Timelines
{
    /// <summary>
    /// A timeline's change log as the target stores it: its key (the name its content and change
    /// rows are stored under), its last document number, and how many changes go into one
    /// compressed document.
    /// </summary>
    public class SqlChangeLog
    {
        public string Key { get; set; }

        public int LastDocumentNo { get; set; }

        public int ChangesPerDocument { get; set; } = 100;
    }
}
