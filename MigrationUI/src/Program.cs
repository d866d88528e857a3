/*
 * Entry point: enables Windows Forms visual styles, points analysis exports at the startup folder,
 * then runs MainForm.
 */
using System;
using System.Windows.Forms;
using MigrationUI.Data;

namespace MigrationUI
{
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			AnalysisDataStore.Instance.SetExportPath(Application.StartupPath);
			Application.Run(new MainForm());
		}
	}
}
