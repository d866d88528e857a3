namespace MigrationUI.Data
{

    /// <summary>
    /// Defines priority levels.
    /// </summary>
    public enum Level
    {
        /// <summary>
        /// Information.
        /// </summary>
        Info,

        /// <summary>
        /// Warning.
        /// </summary>
        Warning,

        /// <summary>
        /// Error.
        /// </summary>
        Error
    }
}
