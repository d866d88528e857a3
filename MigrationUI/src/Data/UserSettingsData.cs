namespace MigrationUI.Data
{
    /// <summary>
    /// The configuration files the user picked: IV3 as source, IV4 as destination.
    /// </summary>
    public class UserSettingsData : AnalysisData
    {
        public ConfigurationHelper SourceData { get; set; }
        public ConfigurationHelper DestinationData { get; set; }
    }
}
