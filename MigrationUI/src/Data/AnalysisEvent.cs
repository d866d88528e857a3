namespace MigrationUI.Data
{
    /// <summary>
    /// Represent an analysis event.
    /// </summary>
    public class AnalysisEvent
    {
        /// <summary>
        /// Gets or sets event level.
        /// </summary>
        public Level Level { get; set; }

        /// <summary>
        /// Gets or sets event message.
        /// </summary>
        public string Message { get; set; }
    }
}
