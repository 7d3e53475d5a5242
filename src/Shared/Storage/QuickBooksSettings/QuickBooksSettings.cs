namespace Shared.Storage.QuickBooksSettings
{
    /// <summary>
    /// Accounting-export settings as the target stores them, one document per database.
    /// </summary>
    public class QuickBooksSettings
    {
        public string PayrollItemField { get; set; }

        public string ProjectField { get; set; }

        public bool ProjectLevel { get; set; }

        public string ServiceItemField { get; set; }
    }
}
