using System;

namespace ManicTime.Client.Win.Migrator.Infrastructure.ConsoleWriting
{
    public static class ConsoleHelper
    {
        public static void Write(ConsoleEntry entry)
        {
            MigratorConsoleWriter.Write(entry);
        }

        /// <summary>
        /// Writes the start message now and, when one is given, the end message when the block is
        /// disposed.
        /// </summary>
        public static IDisposable Block(string startMessage, string endMessage)
        {
            Write(new ConsoleEntry.Info(startMessage));
            return new BlockEnd(endMessage);
        }

        private sealed class BlockEnd : IDisposable
        {
            private readonly string endMessage;

            public BlockEnd(string endMessage)
            {
                this.endMessage = endMessage;
            }

            public void Dispose()
            {
                if (endMessage != null)
                {
                    Write(new ConsoleEntry.Info(endMessage));
                }
            }
        }
    }
}
