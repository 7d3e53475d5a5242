namespace Shared.Storage.Databases.Sql.Timelines.Dto
{
    /// <summary>
    /// The stored form of a change log, a document keyed by the change-log key.
    /// </summary>
    public class ChangeLogDto
    {
        public ChangeLogDto()
        {
        }

        public ChangeLogDto(SqlChangeLog changeLog)
        {
            Key = changeLog.Key;
            LastDocumentNo = changeLog.LastDocumentNo;
        }

        public string Key { get; set; }

        public int LastDocumentNo { get; set; }

        public SqlChangeLog ToSqlChangeLog()
        {
            return new SqlChangeLog { Key = Key, LastDocumentNo = LastDocumentNo };
        }
    }
}
