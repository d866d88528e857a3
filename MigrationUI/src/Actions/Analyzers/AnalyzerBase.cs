/*
 * Subclasses implement Analyze and report each decision through the protected On* methods. Those
 * methods forward to whichever callbacks the caller set.
 */
using System;
using System.Collections.Generic;

namespace MigrationUI.Actions.Analyzers
{
    /// <summary>
    /// Decides for each source (IV3) value which destination (IV4) value it becomes, and reports
    /// the decision through the callbacks that are set.
    /// </summary>
    public abstract class AnalyzerBase<TIV3, TIV4>
    {
        protected readonly IAnalyseHost AnalyseHost;

        /// <summary>
        /// The caller sets the destination values to compare against, or a subclass refills them
        /// through RefreshTargetValues before it compares.
        /// </summary>
        public List<TIV4> TargetValues;

        public Action<TIV3, TIV4> AddNew { get; set; }
        public Action<TIV3, TIV4> UseExisting { get; set; }
        public Action<TIV3, string> Info { get; set; }
        public Action<TIV3, AnalyzerWarnings> Warning { get; set; }
        /// <summary>
        /// Returns a fresh list through an out parameter so the analyzer can see destination values
        /// created during the run.
        /// </summary>
        public OutAction<List<TIV4>> RefreshTargetValues { get; set; }

        protected AnalyzerBase(IAnalyseHost analyseHost)
        {
            AnalyseHost = analyseHost;
        }

        public abstract void Analyze(TIV3 value);

        /// <summary>
        /// Each On* method calls its callback only when one is set, so an unset callback silently
        /// drops that kind of decision.
        /// </summary>
        protected void OnAddNew(TIV3 source, TIV4 target)
        {
            if (AddNew != null)
                AddNew(source, target);
        }

        protected void OnUseExisting(TIV3 source, TIV4 target)
        {
            if (UseExisting != null)
                UseExisting(source, target);
        }

        protected void OnInfo(TIV3 source, string message)
        {
            if (Info != null)
                Info(source, message);
        }

        protected void OnWarning(TIV3 source, AnalyzerWarnings warning)
        {
            if (Warning != null)
                Warning(source, warning);
        }
    }
}
