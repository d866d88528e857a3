/*
 * Runs a delegate on the thread that owns the control, through a blocking Invoke when called from
 * another thread, otherwise directly.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace MigrationUI.Controls.Steps
{
    public static class SynchronizeInvokeExtensions
    {
        public static void InvokeIfRequired(this ISynchronizeInvoke control, MethodInvoker action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action, null);
            }
            else
            {
                action();
            }
        }
    }
}
