using Newtonsoft.Json;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins
{
    /// <summary>
    /// A plug-in timeline keeps its settings in its text data as one JSON object; a value it
    /// lacks stays null, and empty text data gives an object with every value null.
    /// </summary>
    public abstract class TextDataParser<T> where T : new()
    {
        public T Parse(string textData)
        {
            return string.IsNullOrEmpty(textData) ? new T() : JsonConvert.DeserializeObject<T>(textData) ?? new T();
        }
    }
}
