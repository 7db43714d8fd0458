/*
 * Application entry point. It hooks an unhandled-exception logger, logs a version banner, creates
 * the main form hidden, and initializes MainController with the command-line arguments. It then
 * runs the message loop until that form closes and finalizes the controller. The exit code comes
 * from the controller's Dup or Dump result according to CallMode.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DeviceUpdater.Controller;
using log4net;

namespace DeviceUpdater
{
    internal static class Program
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            // Hooked before anything else, so failures during startup still reach the fatal log.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
            }

            // Set Version
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Application.ExecutablePath);

            log.Info("********************************************************************************");
            log.Info("*** Start " + versionInfo.CompanyName + " " + versionInfo.ProductName + " " + versionInfo.FileVersion + " " + versionInfo.LegalCopyright);
            log.Info("********************************************************************************");

            // Stays -1 if an exception is caught, or for any CallMode the switch below does not
            // list.
            int exitCode = -1;

            try
            {
                Thread.CurrentThread.Name = "MainThread";

                // Initialize.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // The form is assigned before Initialize runs. Application.Run then blocks on this
                // thread until that form closes, and only after that does Finalize run.
                MainController.MainForm = new Main();
                MainController.MainForm.VisibleEx = false;

                log.Info("Initialize MainController");
                MainController.Instance.Initialize(args);

                Application.Run(MainController.MainForm);

                log.Info("Finalize MainController");
                MainController.Instance.Finalize();

                // The exit code is read after Finalize, so it reflects the controller's final
                // state.
                switch (MainController.CallMode)
                {
                    case CallMode.Dup:      exitCode = (int)MainController.DupExitCode;  break;
                    case CallMode.Dump:     exitCode = (int)MainController.DumpExitCode; break;
                }
            }
            catch (Exception e)
            {
                // Logs and shows the message. Finalize is skipped if the failure came before it,
                // and the exit code stays -1.
                log.Error(e);

                MessageBox.Show("Error occured:\n\n" + e.Message,
                    "Contoso DeviceUpdater",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
            }

            return exitCode;
        }

        /// <summary>
        /// 처리되지 않은 에러인 경우
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed object, so its ToString and runtime type are logged.
            // IsTerminating records whether the runtime is ending the process.
            log.Fatal("Unhandled exception from object \"" + e.ExceptionObject.ToString() + "\"(" + e.ExceptionObject.GetType().ToString() + ")" + (e.IsTerminating ? ". Process terminated" : "."));
            MessageBox.Show("" + (e.IsTerminating ? "Terminating e" : "E") + "xception at " + e.ExceptionObject.ToString());
        }
    }
}
