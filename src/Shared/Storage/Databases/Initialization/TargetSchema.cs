namespace Shared.Storage.Databases.Initialization
{
    /// <summary>
    /// The tables every store of the target uses. Each change log adds its own two tables when it
    /// is created (SqlTimelineDatabaseProvider.CreateTablesAsync).
    /// </summary>
    public static class TargetSchema
    {
        public const string Sql = @"
CREATE TABLE Documents (
    Type TEXT NOT NULL,
    Id INTEGER NOT NULL,
    [Key] TEXT NOT NULL,
    Value TEXT NOT NULL,
    CreatedUtc INTEGER NOT NULL,
    UpdatedUtc INTEGER NOT NULL,
    PRIMARY KEY (Type, Id),
    UNIQUE (Type, [Key])
);
CREATE TABLE DocumentIndexes (
    Type TEXT NOT NULL,
    IndexNo INTEGER NOT NULL,
    Value TEXT NOT NULL,
    DocumentId INTEGER NOT NULL,
    PRIMARY KEY (Type, IndexNo, Value)
);
CREATE TABLE Sequences (
    Name TEXT NOT NULL PRIMARY KEY,
    ""Last"" INTEGER NOT NULL
);";
    }
}
