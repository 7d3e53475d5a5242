/*
 * Defines the three kinds of message the migrator writes to its console: info text, error text and
 * an integer progress value, each fixed once constructed.
 */
namespace ManicTime.Client.Win.Migrator.Infrastructure.ConsoleWriting
{
    public class ConsoleEntry
    {
        /// <summary>
        /// The private constructor lets only nested classes derive, so Info, Error and Progress are
        /// the only entry kinds.
        /// </summary>
        private ConsoleEntry()
        {
        }

        public class Info : ConsoleEntry
        {
            public string Message { get; }

            public Info(string message)
            {
                Message = message;
            }
        }

        public class Error : ConsoleEntry
        {
            public string Message { get; }

            public Error(string message)
            {
                Message = message;
            }
        }

        public class Progress : ConsoleEntry
        {
            public int Value { get; }

            public Progress(int value)
            {
                Value = value;
            }
        }
    }
}
