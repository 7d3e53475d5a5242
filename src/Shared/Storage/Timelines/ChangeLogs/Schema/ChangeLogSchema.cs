/*
 * Builds change-log schemas that each carry the same fixed map of four entity types to the value
 * that identifies their entities: Folder and Group by Key, GroupList by GroupValueNos, Activity by
 * StartTime. ChangeLogSchemas holds three well-known definitions, and Get finds one of them by
 * exact name or else builds a fresh schema. The remaining static helpers pass a schema through,
 * read its name or compare two names ordinally, so every name test in Get follows the same
 * case-sensitive rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
    public class ChangeLogEntitySchema
    {
        public ChangeLogEntitySchema(string keyName)
        {
            KeyName = keyName;
        }

        /// <summary>
        /// The value that identifies an entity of this type; null when it has none.
        /// </summary>
        public string KeyName { get; }
    }

    /// <summary>
    /// A change-log schema: its name and the entity types it holds.
    /// </summary>
    public class ChangeLogSchema
    {
        public ChangeLogSchema(string name)
        {
            Name = name;
            // Each instance gets its own new dictionary, and the four entries do not depend on the
            // name, so well-known and ad hoc schemas describe their entities the same way.
            Entities = new Dictionary<string, ChangeLogEntitySchema>
            {
                { EntityTypes.Folder, new ChangeLogEntitySchema(EntityValueNames.Key) },
                { EntityTypes.Group, new ChangeLogEntitySchema(EntityValueNames.Key) },
                { EntityTypes.GroupList, new ChangeLogEntitySchema(EntityValueNames.GroupValueNos) },
                { EntityTypes.Activity, new ChangeLogEntitySchema(EntityValueNames.StartTime) }
            };
        }

        public string Name { get; }

        public IReadOnlyDictionary<string, ChangeLogEntitySchema> Entities { get; }
    }

    /// <summary>
    /// A well-known schema as the timelines name it.
    /// </summary>
    public class ChangeLogSchemaDefinition
    {
        public ChangeLogSchemaDefinition(string name)
        {
            Schema = new ChangeLogSchema(name);
        }

        public ChangeLogSchema Schema { get; }
    }

    public static class ChangeLogSchemas
    {
        public static readonly ChangeLogSchemaDefinition Application = new ChangeLogSchemaDefinition("Applications");
        public static readonly ChangeLogSchemaDefinition Document = new ChangeLogSchemaDefinition("Documents");
        public static readonly ChangeLogSchemaDefinition ComputerUsage = new ChangeLogSchemaDefinition("ComputerUsage");

        /// <summary>
        /// Static initializers run in textual order, so this array must come after the three
        /// fields; declared above them it would hold nulls and Get would throw on x.Schema.
        /// </summary>
        private static readonly ChangeLogSchemaDefinition[] WellKnown = { Application, Document, ComputerUsage };

        /// <summary>
        /// The well-known schema of that name, or a schema of its own for any other name.
        /// </summary>
        public static ChangeLogSchema Get(string name)
        {
            // For "Applications" this returns the shared Application schema instance;
            // "applications" fails the ordinal test and gets a new schema, and two calls with the
            // same unknown name give two distinct objects.
            return WellKnown.Select(x => x.Schema).FirstOrDefault(x => ChangeLogSchemaChecker.AreEqual(x.Name, name)) ?? new ChangeLogSchema(name);
        }
    }

    public static class EntityValueNames
    {
        public const string Key = "Key";
        public const string Name = "Name";
        public const string Color = "Color";
        public const string FolderValueNo = "FolderValueNo";
        public const string GroupValueNo = "GroupValueNo";
        public const string GroupListValueNo = "GroupListValueNo";
        public const string GroupValueNos = "GroupValueNos";
        public const string StartTime = "StartTime";
        public const string EndTime = "EndTime";
    }

    public static class SchemaNameFactory
    {
        /// <summary>
        /// Both overloads yield a ChangeLogSchema, so callers holding either a schema or a
        /// definition reach the same object.
        /// </summary>
        public static ChangeLogSchema GetSchemaInfo(ChangeLogSchema schema) => schema;

        public static ChangeLogSchema GetSchemaInfo(ChangeLogSchemaDefinition definition) => definition.Schema;
    }

    public static class SchemaNameProvider
    {
        public static string GetName(ChangeLogSchema schema) => schema.Name;
    }

    public static class ChangeLogSchemaChecker
    {
        /// <summary>
        /// Ordinal comparison: case and culture both count, and two null names compare equal.
        /// </summary>
        public static bool AreEqual(string name, string otherName) => string.Equals(name, otherName, StringComparison.Ordinal);
    }
}
