namespace Shared.Storage.QuickBooksSettings
{
    /// <summary>
    /// Accounting-export settings as the target stores them, one document per database.
    /// </summary>
    public class QuickBooksSettings
    {
        public string CustomerField { get; set; }

        public int ExportMode { get; set; }

        public string ExportModifiers { get; set; }

        public string IntegrationType { get; set; }

        public string PayrollItemField { get; set; }

        public string ProjectField { get; set; }

        public bool ProjectLevel { get; set; }

        public string ServiceItemField { get; set; }

        public string TagField { get; set; }

        public string TimeSplit { get; set; }

        public string TimezoneKind { get; set; }

        public string TimezoneOffset { get; set; }

        public string Version { get; set; }
    }
}
