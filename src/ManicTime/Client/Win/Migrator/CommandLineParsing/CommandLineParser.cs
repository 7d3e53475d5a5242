/*
 * Splits the command line into a command, the first argument, and settings from the arguments
 * after it. Each later argument is cut at its first '=' into a name and value, which are offered
 * to each setting key in turn; the result of Any is unused, so an argument that no key accepts is
 * dropped here.
 */
using System.Linq;
using ManicTime.Client.Win.Migrator.Commands;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.AppSettings;

namespace ManicTime.Client.Win.Migrator.CommandLineParsing
{
    public static class CommandLineParser
    {
        /// <summary>
        /// The settings that may follow the command, each as Key=Value (key case-insensitive).
        /// </summary>
        static readonly string[] SettingKeys = { As.SourceDataDirectory, As.DataDirectory, As.TrackedDataDatabasePath, As.DatabasePassword };

        public static CommandLineParserResult Parse(string[] args)
        {
            var settings = new DynamicSettings();
            foreach (var arg in args.Skip(1))
            {
                var separator = arg.IndexOf('=');
                var name = separator < 0 ? arg : arg.Substring(0, separator);
                // With no '=' the value is empty, and a=b=c gives name a and value b=c.
                var value = separator < 0 ? "" : arg.Substring(separator + 1);
                SettingKeys.Any(key => CommandArgumentHelper.TryParse(name, value, key, v => v.Length > 0, v => settings = settings.Set(key, v)));
            }
            // With no arguments the command is null and no setting is set.
            return new CommandLineParserResult(args.FirstOrDefault(), settings);
        }
    }
}
