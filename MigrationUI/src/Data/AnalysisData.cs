namespace MigrationUI.Data
{
    /// <summary>
    /// Base of everything an action stores for later actions or exports.
    /// </summary>
    public class AnalysisData
    {
    }
}
