using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Migrator.Tests")]
