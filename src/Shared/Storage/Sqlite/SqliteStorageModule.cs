/*
 * Registers the SQLite storage services with Autofac. None of them is given a lifetime, so
 * Autofac's default of a new instance per resolve applies. The connection-string factory and the
 * timeline provider are resolved through their interfaces; the other two are resolved as
 * themselves.
 */
using Autofac;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Sqlite.DocumentDb;
using Shared.Storage.Sqlite.Sequences;

namespace Shared.Storage.Sqlite
{
    public class SqliteStorageModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<SqliteConnectionStringFactory>().As<ISqliteConnectionStringFactory>();
            builder.RegisterType<SqliteDocumentDatabaseProvider>();
            builder.RegisterType<SqliteSequence>();
            builder.RegisterType<SqlTimelineDatabaseProvider>().As<ISqlTimelineDatabaseProvider>();
        }
    }
}
