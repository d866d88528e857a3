/*
 * Each helper formats its message with string.Format and passes it to the host's Log at Error or
 * Warning level.
 */
using MigrationUI.Data;

namespace MigrationUI.Actions
{
    public static class AnalyseHostExtensions
    {
        public static void Error(this IAnalyseHost analyseHost, string format, params object[] args)
        {
            analyseHost.Log(Level.Error, string.Format(format, args));
        }

        public static void Warning(this IAnalyseHost analyseHost, string format, params object[] args)
        {
            analyseHost.Log(Level.Warning, string.Format(format, args));
        }
    }
}
