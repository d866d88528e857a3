using MigrationUI.Actions;
using MigrationUI.Data;

namespace MigrationUI.Test
{
    /// <summary>
    /// Is a Dummy <see cref="IAnalyseHost"/> for @testing the <see cref="AnalyzerBase{TIV3,TIV4}"/> class.
    /// </summary>
    public class DummyAnalyzeHost : IAnalyseHost
    {
        #region Implementation of IAnalyseHost

        /// <summary>
        /// Log and status output is discarded; the tests check analyzer callbacks, not host output.
        /// </summary>
        public void Log(MigrationUI.Data.Level level, string message)
        {
            
        }

        public void Status(string message)
        {
            
        }

        #endregion
    }
}
