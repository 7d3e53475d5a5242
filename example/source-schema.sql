-- Source database schema: the tables and columns the source readers query
-- (SourceDatabaseReader and its pieces). The source here is an SQLite file; see stubs/System.Data.SqlServerCe.

CREATE TABLE Timelines (
    Id INTEGER PRIMARY KEY,
    TypeName TEXT,
    DisplayName TEXT,
    DisplayOrder INTEGER NOT NULL DEFAULT 0,
    GenericTypeName TEXT,
    SourceTypeName TEXT,
    SourceAddress TEXT,
    UpdateInterval INTEGER NOT NULL DEFAULT 0,
    TextData TEXT
);

CREATE TABLE Folders (
    Id INTEGER PRIMARY KEY,
    TimelineId INTEGER NOT NULL,
    DisplayName TEXT,
    Color INTEGER NOT NULL DEFAULT 0,
    [Key] TEXT
);

CREATE TABLE Groups (
    Id INTEGER PRIMARY KEY,
    TimelineId INTEGER NOT NULL,
    DisplayName TEXT,
    Color INTEGER NOT NULL DEFAULT 0,
    Icon16 BLOB,
    Icon32 BLOB,
    FolderId INTEGER,
    TextData TEXT,
    [Key] TEXT,
    DeleteWhenNotUsed INTEGER NOT NULL DEFAULT 0,
    SkipColor INTEGER NOT NULL DEFAULT 0
);

-- One row per member of a group list, in display order.
CREATE TABLE GroupListMembers (
    GroupListId INTEGER NOT NULL,
    GroupId INTEGER NOT NULL,
    SortOrder INTEGER NOT NULL DEFAULT 0
);

-- StartTime and EndTime: ISO 8601 text with the offset, e.g. 2024-03-04T09:00:00+01:00.
-- TextData: XML (<TextData><TextDataValue Name="..._Text">...</TextDataValue></TextData>), or when
-- encrypted one marker character followed by the base64 TripleDesCipher blob of that XML.
-- FolderId and [Key]: the folder and well-known key the activity is tracked under.
CREATE TABLE Activities (
    Id INTEGER PRIMARY KEY,
    TimelineId INTEGER NOT NULL,
    DisplayName TEXT,
    GroupId INTEGER,
    GroupListId INTEGER,
    StartTime TEXT NOT NULL,
    EndTime TEXT NOT NULL,
    TextData TEXT,
    FolderId INTEGER,
    [Key] TEXT
);

-- Serialized state (JSON) by key: SettingsSerialized, TagShortcutsSerialized (pinned tags),
-- LastActiveTagController, LastStopwatchTag, LastTimerDurations; integer settings by key.
CREATE TABLE StateVariables (
    [Key] TEXT PRIMARY KEY,
    Data TEXT
);

-- Serialized documents (JSON) by name: LastPomodoroTag, RecentSearches, QuickBooksExportSettings,
-- TagSource.TagSourceInstanceDocument*, ServerDocument*, TimelineShare*, FreshBooksDailyTimeEntryPerProject*.
CREATE TABLE SyncData (
    DataName TEXT PRIMARY KEY,
    DataXml TEXT
);

CREATE TABLE SYSTEM_SEQUENCES (
    Name TEXT PRIMARY KEY,
    MaxValue INTEGER
);

CREATE TABLE StatisticsGroups (
    StatisticsGroupId INTEGER PRIMARY KEY,
    Name TEXT,
    DisplayOrder INTEGER NOT NULL DEFAULT 0,
    StatisticsGroupType INTEGER NOT NULL DEFAULT 0,
    GraphType INTEGER,
    GroupBy INTEGER NOT NULL DEFAULT 0,
    UpdatedTimestamp INTEGER NOT NULL DEFAULT 0,
    TimelineId INTEGER
);

CREATE TABLE Statistics (
    StatisticsId INTEGER PRIMARY KEY,
    Name TEXT,
    Color INTEGER NOT NULL DEFAULT 0,
    IsVisible INTEGER NOT NULL DEFAULT 1,
    StatisticsType TEXT,
    StatisticsGroupId INTEGER NOT NULL,
    TimelineId INTEGER
);

-- A group statistic shares its id with its Statistics row.
CREATE TABLE GroupStatistics (
    GroupStatisticsId INTEGER PRIMARY KEY,
    Operator TEXT
);

CREATE TABLE GroupStatisticsGroup (
    GroupStatisticsGroupId INTEGER PRIMARY KEY,
    GroupStatisticsId INTEGER NOT NULL,
    GroupId INTEGER,
    FolderId INTEGER
);

-- A top statistic shares its id with its Statistics row.
CREATE TABLE TopStatistics (
    TopStatisticsId INTEGER PRIMARY KEY,
    TopCount INTEGER NOT NULL DEFAULT 0,
    TopType TEXT,
    FolderId INTEGER
);

-- One JSON document per row, in the first column.
CREATE TABLE TimeSheetAppearances (
    Data TEXT
);

CREATE TABLE Timesheets (
    Data TEXT
);

CREATE TABLE TagShortcuts (
    Data TEXT
);

-- One JSON server per row.
CREATE TABLE servers (
    data TEXT
);
