/*
 * Immutable holders for data read from a source database. SourceDatabaseSettings carries a
 * database id, an instance name and an optional flag. SourceActivity carries one activity row: its
 * id, display name, optional group references, start and end times and raw text data. Each type
 * takes all of its values in the constructor and exposes them through get-only properties, so no
 * value can be replaced after construction. SourceActivity can also be built from a DatabaseRow,
 * which reads the columns by name and chains to the full constructor.
 */
using System;
using System.Globalization;
using Oblatix.ManicTime.Shared.Database;

// ReSharper disable once CheckNamespace
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Encapsulates source database settings
    /// </summary>
    public class SourceDatabaseSettings
    {
        private readonly string _databaseId;
        private readonly string _instanceName;
        /// <summary>
        /// Nullable, so a caller can leave it unstated whether the instance name is the default
        /// one, apart from a definite true or false.
        /// </summary>
        private readonly Boolean? _isDefaultInstanceName;

        public string DatabaseId
        {
            get { return _databaseId; }
        }

        public string InstanceName
        {
            get { return _instanceName; }
        }

        public bool? IsDefaultInstanceName
        {
            get { return _isDefaultInstanceName; }
        }

        public SourceDatabaseSettings(string databaseId, string instanceName, bool? isDefaultInstanceName)
        {
            _databaseId = databaseId;
            _instanceName = instanceName;
            _isDefaultInstanceName = isDefaultInstanceName;
        }
    }

    /// <summary>
    /// Encapsulates source activity
    /// </summary>
    public class SourceActivity
    {
        private readonly int _activityId;
        private readonly string _displayName;
        /// <summary>
        /// Both group references are nullable. The row constructor reads them as int?, so an
        /// activity without a group keeps null rather than zero.
        /// </summary>
        private readonly int? _groupId;
        private readonly int? _groupListId;
        private readonly DateTimeOffset _startTime;
        private readonly DateTimeOffset _endTime;
        /// <summary>
        /// Kept exactly as read and not parsed here; it may be plain XML or an encoded blob.
        /// </summary>
        private readonly string _textData;

        public int ActivityId
        {
            get { return _activityId; }
        }

        public string DisplayName
        {
            get { return _displayName; }
        }

        public int? GroupId
        {
            get { return _groupId; }
        }

        public int? GroupListId
        {
            get { return _groupListId; }
        }

        public DateTimeOffset StartTime
        {
            get { return _startTime; }
        }

        public DateTimeOffset EndTime
        {
            get { return _endTime; }
        }

        public string TextData
        {
            get { return _textData; }
        }

        /// <summary>
        /// Stores the values as given, with no check that endTime falls after startTime.
        /// </summary>
        public SourceActivity(
            int activityId,
            string displayName,
            int? groupId,
            int? groupListId,
            DateTimeOffset startTime,
            DateTimeOffset endTime,
            string textData)
        {
            _activityId = activityId;
            _displayName = displayName;
            _groupId = groupId;
            _groupListId = groupListId;
            _startTime = startTime;
            _endTime = endTime;
            _textData = textData;
        }

        /// <summary>
        /// Start and end are stored as ISO 8601 text with their offset.
        /// </summary>
        public SourceActivity(DatabaseRow row)
            : this(row.Get<int>("Id"), row.Get<string>("DisplayName"), row.Get<int?>("GroupId"), row.Get<int?>("GroupListId"),
                DateTimeOffset.Parse(row.Get<string>("StartTime"), CultureInfo.InvariantCulture), DateTimeOffset.Parse(row.Get<string>("EndTime"), CultureInfo.InvariantCulture), row.Get<string>("TextData"))
        {
        }
    }
}
