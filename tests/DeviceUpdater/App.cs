using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DeviceUpdater;
using DeviceUpdater.Controller;
using DeviceUpdater.Model.Device;
using Tests.Common;
using Xunit;

namespace Tests.DeviceUpdater
{
    /// <summary>
    /// Runs the program as a user starts it: Program.Main on a thread of its own, whose message
    /// loop serves the window, with only the named sample devices plugged ("dda/id1go",
    /// "dda/penta4x", "dda/queuebuster", "swipe", "pagescan"). The test drives MainController as
    /// the window's handlers do.
    /// </summary>
    public sealed class App : IDisposable
    {
        private static readonly string[] Samples = { "dda/id1go", "dda/penta4x", "dda/queuebuster", "swipe", "pagescan" };

        private readonly Thread _thread;

        public readonly string Devices;

        public int ExitCode = int.MinValue;

        /// <summary>Titles of the dialogs the window opened; Wait closes them as a user would.</summary>
        public readonly List<string> Dialogs = new List<string>();

        public App(string device, params string[] args)
        {
            Devices = StubDevices.Fresh();
            foreach (string sample in Samples)
            {
                if (sample != device && Directory.Exists(Path.Combine(Devices, sample)))
                {
                    Directory.Delete(Path.Combine(Devices, sample), true);
                }
            }
            // The program reads Model\RfidConfig.xsd from the current folder.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // A fresh controller, as in a new process.
            typeof(MainController).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            MainController.MainForm = null;

            var program = typeof(Main).Assembly.GetType("DeviceUpdater.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            _thread = new Thread(() =>
            {
                try
                {
                    ExitCode = (int)program.Invoke(null, new object[] { args });
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }) { IsBackground = true };
            _thread.Start();
            if (args.Length == 0)
            {
                Wait(() => MainController.MainForm != null && MainController.MainForm.Visible && MainController.MainForm.IsHandleCreated);
            }
        }

        public MainController Controller => MainController.Instance;

        public CalrefenDevice Device => MainController.Instance.Device;

        /// <summary>The text of the window's status line.</summary>
        public string Status => ((ToolStripStatusLabel)Field("tsslStatus")).Text;

        public object Field(string name)
        {
            return typeof(Main).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MainController.MainForm);
        }

        public void Wait(Func<bool> condition)
        {
            for (int i = 0; !condition(); i++)
            {
                Assert.True(i < 2000, "timed out");
                Main window = MainController.MainForm;
                if (window != null && window.IsHandleCreated && window.Visible)
                {
                    IAsyncResult closing = window.BeginInvoke(new MethodInvoker(() =>
                    {
                        foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != window && f.Visible).ToArray())
                        {
                            Dialogs.Add(dialog.Text);
                            dialog.Close();
                        }
                    }));
                    Assert.True(closing.AsyncWaitHandle.WaitOne(20000), "the window does not respond");
                }
                Thread.Sleep(10);
            }
        }

        /// <summary>Connects as the menu item does; true when a device was found.</summary>
        public bool Connect()
        {
            bool? status = null;
            Controller.DeviceConnectionChanged += (s, e) => status = e.Status;
            Controller.ScanAndConnect();
            Wait(() => status != null);
            return status.Value;
        }

        /// <summary>Starts an update and waits for its Finished event (after the window's own handler).</summary>
        public UpdateFinishedEventArgs Update(Action<EventHandler<UpdateFinishedEventArgs>> finished, Func<bool> start)
        {
            UpdateFinishedEventArgs result = null;
            finished((s, e) => result = e);
            Assert.True(start());
            Wait(() => result != null);
            return result;
        }

        /// <summary>Waits for the program to end (command-line modes) and gives its exit code.</summary>
        public int Exit()
        {
            Assert.True(_thread.Join(20000), "program did not exit");
            return ExitCode;
        }

        public void Dispose()
        {
            if (_thread.IsAlive && MainController.MainForm != null)
            {
                MainController.MainForm.BeginInvoke(new MethodInvoker(MainController.MainForm.Close));
                _thread.Join(20000);
            }
        }
    }
}
