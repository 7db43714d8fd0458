/*
 * Runs a delegate on a control's UI thread. From another thread it uses a blocking Invoke;
 * otherwise, or with a null control, it runs the delegate directly.
 */
using System.Windows.Forms;

namespace DeviceUpdater.Utils
{
    static internal class ControlExtensions
    {
        public static void UIThread(this Control control, MethodInvoker code)
        {
            if (control != null && control.InvokeRequired)
            {
                control.Invoke(code);
                return;
            }

            code();
        }
    }
}
