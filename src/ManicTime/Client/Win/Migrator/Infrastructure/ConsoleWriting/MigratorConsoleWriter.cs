/*
 * Serializes a console entry to JSON and writes it as one line between the shared communication
 * prefix and suffix.
 */
using System;
using Oblatix.ManicTime.Common;
using Newtonsoft.Json;

namespace ManicTime.Client.Win.Migrator.Infrastructure.ConsoleWriting
{
    public static class MigratorConsoleWriter
    {
        private static readonly object _lock = new object();

        public static void Write(ConsoleEntry entry)
        {
            // The lock stops concurrent callers from interleaving their output, so each framed
            // line stays whole.
            lock (_lock)
            {
                Console.WriteLine(Constants.COMMUNICATION_PREFIX + JsonConvert.SerializeObject(entry) + Constants.COMMUNICATION_SUFFIX);
            }
        }
    }
}
