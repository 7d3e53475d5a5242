using Autofac.Builder;

namespace Shared.Storage.DocumentDb
{
    public static class DocumentDatabaseRegistrationExtensions
    {
        /// <summary>
        /// One instance, resolved as itself and as DocumentDatabase, so every store shares its
        /// configurations.
        /// </summary>
        public static IRegistrationBuilder<SqlDocumentDatabase, SimpleActivatorData, SingleRegistrationStyle> AsSqlDocumentDatabase(
            this IRegistrationBuilder<SqlDocumentDatabase, SimpleActivatorData, SingleRegistrationStyle> registration)
        {
            return registration.As<SqlDocumentDatabase, DocumentDatabase>().SingleInstance();
        }
    }
}
