using Oblatix.ManicTime.Shared;

namespace ManicTime.Client.Win.Migrator.CommandLineParsing
{
    /// <summary>
    /// The command (the first argument) and the settings given as Key=Value after it.
    /// </summary>
    public class CommandLineParserResult
    {
        public CommandLineParserResult(string command, DynamicSettings settings)
        {
            Command = command;
            Settings = settings;
        }

        public string Command { get; }

        public DynamicSettings Settings { get; }
    }
}
