/*
 * Builds the migration window in code and drives its two kinds of run. Analyze first checks the
 * chosen configuration files and stores them as UserSettingsData in AnalysisDataStore; it then
 * runs its actions on a background thread, as Perform does. Log and Status route their updates
 * through InvokeIfRequired, so actions may call them from that worker thread. Both buttons are
 * disabled while a run is going, and Perform is enabled again only after an Analyze run in which
 * no action threw.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using log4net;
using MigrationUI.Actions;
using MigrationUI.Controls.Steps;
using MigrationUI.Data;

[assembly: log4net.Config.XmlConfigurator(Watch = false)]

namespace MigrationUI
{
    /// <summary>
    /// The migration window: pick the IV3 and IV4 configuration files, Analyze, then Perform. The
    /// actions run on a worker thread and report through IAnalyseHost.
    /// </summary>
    public class MainForm : Form, IAnalyseHost
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(MainForm));

        private readonly TextBox _sourcePath = new TextBox();
        private readonly TextBox _destinationPath = new TextBox();
        private readonly Button _analyzeButton = new Button { Text = "Analyze" };
        /// <summary>
        /// The only place that enables it is the end of a successful Analyze run, in Run.
        /// </summary>
        private readonly Button _performButton = new Button { Text = "Perform", Enabled = false };
        private readonly ListBox _logList = new ListBox { HorizontalScrollbar = true };
        private readonly Label _statusLabel = new Label { Text = "Pick the configuration files, then Analyze." };

        public MainForm()
        {
            Text = "ImageVault 3 to 4 migration";
            ClientSize = new Size(760, 480);
            // The last argument is the row's top in pixels. Rows are 32 pixels apart, and the
            // buttons below them start at 76.
            AddPathRow("IV3 configuration (source):", _sourcePath, 12);
            AddPathRow("IV4 configuration (destination):", _destinationPath, 44);

            _analyzeButton.SetBounds(12, 76, 100, 26);
            _performButton.SetBounds(120, 76, 100, 26);
            _analyzeButton.Click += (sender, e) => Run(ActionTypeEnum.Analyze);
            _performButton.Click += (sender, e) => Run(ActionTypeEnum.Perform);
            _logList.SetBounds(12, 110, 736, 330);
            _logList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _statusLabel.SetBounds(12, 448, 736, 22);
            _statusLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Controls.AddRange(new Control[] { _analyzeButton, _performButton, _logList, _statusLabel });
        }

        private void AddPathRow(string caption, TextBox pathBox, int top)
        {
            var label = new Label { Text = caption };
            var browseButton = new Button { Text = "Browse..." };
            label.SetBounds(12, top + 3, 200, 20);
            pathBox.SetBounds(212, top, 440, 24);
            pathBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            browseButton.SetBounds(660, top, 88, 26);
            browseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // Browsing only fills the text box. The path is read when Analyze is clicked, so edits
            // typed after Browse still count.
            browseButton.Click += (sender, e) =>
            {
                using (var dialog = new OpenFileDialog { Filter = "Configuration files (*.config)|*.config|All files (*.*)|*.*" })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        pathBox.Text = dialog.FileName;
                }
            };
            Controls.AddRange(new Control[] { label, pathBox, browseButton });
        }

        private void Run(ActionTypeEnum actionType)
        {
            // Only Analyze reads the path boxes; Perform never reads them.
            if (actionType == ActionTypeEnum.Analyze)
            {
                try
                {
                    var settings = new UserSettingsData
                    {
                        SourceData = new ConfigurationHelper { Path = _sourcePath.Text.Trim() },
                        DestinationData = new ConfigurationHelper { Path = _destinationPath.Text.Trim() }
                    };
                    // A null section on either side stops here, before anything is stored or the
                    // buttons are touched. A swapped pair of files is rejected the same way.
                    if (settings.SourceData.Iv3ClientConfigSection == null || settings.DestinationData.Iv4ClientConfigSection == null)
                        throw new ApplicationException("Pick an ImageVault 3 configuration as source and an ImageVault 4 configuration as destination.");
                    // Storing only after the check passes means a rejected pick leaves the
                    // previously stored settings in place.
                    AnalysisDataStore.Instance.Store(settings);
                }
                catch (Exception ex)
                {
                    _log.Error("Settings", ex);
                    Log(Level.Error, ex.Message);
                    return;
                }
            }

            // Disabled before the thread starts, so a second click cannot start an overlapping
            // run.
            _analyzeButton.Enabled = _performButton.Enabled = false;
            // IsBackground lets the process exit even while a run is still going.
            new Thread(() =>
            {
                bool succeeded = RunActions(actionType);
                this.InvokeIfRequired(() =>
                {
                    _analyzeButton.Enabled = true;
                    // A failed Analyze, or any Perform, leaves Perform disabled. For example,
                    // after a successful Perform a new Analyze is needed before Perform can run
                    // again.
                    _performButton.Enabled = succeeded && actionType == ActionTypeEnum.Analyze;
                });
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Runs the actions of the type in priority order; the first one that throws ends the run.
        /// </summary>
        private bool RunActions(ActionTypeEnum actionType)
        {
            foreach (ActionBase action in ActionUtility.QueryActions(actionType))
            {
                // The status is set before each action, so if the action throws, the label still
                // names the step that failed.
                Status(action.Description);
                try
                {
                    action.Execute(this);
                }
                catch (Exception ex)
                {
                    _log.Error(action.Description, ex);
                    Log(Level.Error, action.Description + " " + ex.Message);
                    Status(actionType + " stopped.");
                    // The false result keeps Perform disabled in Run, and the finished status
                    // below is never shown.
                    return false;
                }
            }
            Status(actionType + " finished.");
            return true;
        }

        public void Log(Level level, string message)
        {
            _log.Info(level + ": " + message);
            // Add returns the new item's index, and setting TopIndex to it scrolls the list to the
            // latest line.
            this.InvokeIfRequired(() => _logList.TopIndex = _logList.Items.Add(level + ": " + message));
        }

        public void Status(string message)
        {
            this.InvokeIfRequired(() => _statusLabel.Text = message);
        }
    }
}
