/*
 * Holds one view timeline for the migration target: its identity, schema names, display settings,
 * source, update settings and a free-form property dictionary. Every member is a plain get/set
 * pair over a private field with no validation. Callers create it with the parameterless
 * constructor and then fill it field by field.
 */
using System;
using System.Collections.Generic;
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core {
    public class ViewTimeline {
        /// <summary>
        /// Zero until assigned, because int fields default to 0; the same holds for displayOrder
        /// and updateInterval.
        /// </summary>
        private int timelineId;

        private string timelineKey;

        private string schemaName;

        private string baseSchemaName;

        private string displayName;

        private int displayOrder;

        private string sourceType;

        private string sourceAddress;

        private int updateInterval;

        /// <summary>
        /// Kept as text, so nothing here parses or checks its format, unlike UpdatedUtcTime, which
        /// is a real DateTime.
        /// </summary>
        private string timestamp;

        private DateTime updatedUtcTime;

        /// <summary>
        /// Null until assigned, because the constructor creates no dictionary, so callers must
        /// assign one before adding entries. Keys are property ids and values are untyped objects,
        /// the same shape the plugin helpers return through their out parameters.
        /// </summary>
        private Dictionary<string, object> properties;

        public int TimelineId {
            get {
                return timelineId;
            }
            set {
                timelineId = value;
            }
        }

        public string TimelineKey {
            get {
                return timelineKey;
            }
            set {
                timelineKey = value;
            }
        }

        public string SchemaName {
            get {
                return schemaName;
            }
            set {
                schemaName = value;
            }
        }

        public string BaseSchemaName {
            get {
                return baseSchemaName;
            }
            set {
                baseSchemaName = value;
            }
        }

        public string DisplayName {
            get {
                return displayName;
            }
            set {
                displayName = value;
            }
        }

        public int DisplayOrder {
            get {
                return displayOrder;
            }
            set {
                displayOrder = value;
            }
        }

        public string SourceType {
            get {
                return sourceType;
            }
            set {
                sourceType = value;
            }
        }

        public string SourceAddress {
            get {
                return sourceAddress;
            }
            set {
                sourceAddress = value;
            }
        }

        public int UpdateInterval {
            get {
                return updateInterval;
            }
            set {
                updateInterval = value;
            }
        }

        public string Timestamp {
            get {
                return timestamp;
            }
            set {
                timestamp = value;
            }
        }

        public DateTime UpdatedUtcTime {
            get {
                return updatedUtcTime;
            }
            set {
                updatedUtcTime = value;
            }
        }

        public Dictionary<string, object> Properties {
            get {
                return properties;
            }
            set {
                properties = value;
            }
        }

        /// <summary>
        /// Leaves every field at its default: null strings and dictionary, zero numbers, and
        /// DateTime.MinValue for UpdatedUtcTime.
        /// </summary>
        public ViewTimeline() {
        }
    }
}
