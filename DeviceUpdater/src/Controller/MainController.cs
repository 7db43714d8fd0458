using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using DeviceUpdater.Model.Device;
using DeviceUpdater.Utils;
using log4net;

namespace DeviceUpdater.Controller
{
    /// <summary>
    /// The program's one controller. It finds and connects the device, hands the window's actions
    /// on to it and re-raises the device's update events, which arrive on worker threads. It also
    /// runs the command-line modes: /dup PACKAGE.dup runs a device update package, /dump FILE
    /// writes the device information to a file; both keep the window hidden and close it when done.
    /// </summary>
    public class MainController
    {
        #region fields

        private static readonly ILog _log = LogManager.GetLogger(typeof(MainController));
        private static MainController _instance;

        /// <summary>
        /// Production id of a device with an RFID reader -> name of its default RFID configuration,
        /// the embedded resource DeviceUpdater.Resources.RfidConfig_[name].xml.
        /// </summary>
        internal readonly Dictionary<string, string> _rfidConfigTable = new Dictionary<string, string>
        {
            { "ID1GO-R2", "ID1GO" }
        };

        /// <summary>
        /// While a package step runs, every update's Finished event is also handed here.
        /// </summary>
        private EventHandler<UpdateFinishedEventArgs> _stepFinished;

        #endregion fields

        #region properties

        public static MainController Instance => _instance ?? (_instance = new MainController());

        public static Main MainForm { get; set; }

        public static CallMode CallMode { get; private set; }

        public static DupExitCode DupExitCode { get; private set; }

        public static DumpExitCode DumpExitCode { get; private set; }

        /// <summary>
        /// The device connected last; after a disconnect it stays, with Connected false.
        /// </summary>
        public CalrefenDevice Device { get; private set; }

        public bool DeviceUpdatePackageHandlingProgress { get; private set; }

        /// <summary>
        /// The window records here why a step of a running package failed.
        /// </summary>
        public string AsyncDupHandlingErrorMessage { get; set; }

        #endregion properties

        #region events

        public event EventHandler<DeviceConnectionEventArgs> DeviceConnectionChanged;
        public event EventHandler<UpdateFinishedEventArgs> UpdatePackageFinished;
        public event EventHandler<UpdateFinishedEventArgs> ConfigUpdateFinished;
        public event EventHandler<UpdateProgressChangedEventArgs> ConfigUpdateProgressChanged;
        public event EventHandler<UpdateFinishedEventArgs> FirmwareUpdateFinished;
        public event EventHandler<UpdateProgressChangedEventArgs> FirmwareUpdateProgressChanged;
        public event EventHandler<UpdateFinishedEventArgs> BootloaderUpdateFinished;
        public event EventHandler<UpdateProgressChangedEventArgs> BootloaderUpdateProgressChanged;
        public event EventHandler<UpdateFinishedEventArgs> RfidConfigUpdateFinished;
        public event EventHandler<UpdateProgressChangedEventArgs> RfidConfigUpdateProgressChanged;
        public event EventHandler<UpdateFinishedEventArgs> LicenseSetFinished;
        public event EventHandler<UpdateProgressChangedEventArgs> LicenseSetProgressChanged;

        #endregion events

        #region methods

        /// <summary>
        /// No arguments: the window is shown. "/dup PACKAGE.dup" and "/dump FILE" keep it hidden
        /// and run their work on a thread once Application.Run pumps messages.
        /// </summary>
        public void Initialize(string[] args)
        {
            string mode = args.Length > 0 ? args[0].ToLowerInvariant() : "";
            string path = args.Length > 1 ? args[1] : null;

            if (mode == "/dup" || mode == "/dump")
            {
                CallMode = mode == "/dup" ? CallMode.Dup : CallMode.Dump;
                _log.Info("Call mode " + CallMode + " " + path);
                // The hidden window gets its handle on this thread, so the worker's calls into it
                // are marshalled here.
                IntPtr handle = MainForm.Handle;
                if (CallMode == CallMode.Dup)
                {
                    ExecDup(path);
                }
                else
                {
                    new Thread(() => { Dump(path); CloseMainForm(); }) { IsBackground = true, Name = "DumpThread" }.Start();
                }
            }
            else
            {
                if (args.Length > 0)
                {
                    _log.Warn("Unknown arguments ignored: " + string.Join(" ", args));
                }
                CallMode = CallMode.Gui;
                MainForm.VisibleEx = true;
            }
        }

        /// <summary>
        /// Runs after the window has closed: a device still connected is disconnected.
        /// </summary>
        public void Finalize()
        {
            if (Device != null && Device.Connected)
            {
                Device.Disconnect();
            }
        }

        /// <summary>
        /// Looks for a device on a thread; DeviceConnectionChanged tells the outcome.
        /// </summary>
        public void ScanAndConnect()
        {
            new Thread(() => ConnectFirstDevice()) { IsBackground = true, Name = "ScanAndConnectThread" }.Start();
        }

        public void Disconnect()
        {
            Device?.Disconnect();
            _log.Info("Device disconnected");
            if (DeviceConnectionChanged != null)
            {
                DeviceConnectionChanged(this, new DeviceConnectionEventArgs(false));
            }
        }

        /// <summary>
        /// A message box while the window is in use, a log line otherwise.
        /// </summary>
        public void GuiMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (CallMode == CallMode.Gui && MainForm != null && MainForm.VisibleEx)
            {
                MainForm.UIThread(() => MessageBox.Show(MainForm, text, caption, buttons, icon));
            }
            else
            {
                _log.Info(caption + ": " + text);
            }
        }

        public bool SetConfig(byte[] config)
        {
            _log.Info("Config update: " + config.Length + " bytes");
            return Device.SetConfig(config);
        }

        public bool SetFirmware(byte[] firmware)
        {
            _log.Info("Firmware update: " + firmware.Length + " bytes");
            return Device.SetFirmware(firmware);
        }

        public bool SetFirmwareStream(Stream firmware)
        {
            _log.Info("Firmware update from a stream of " + firmware.Length + " bytes");
            return Device.SetFirmwareStream(firmware);
        }

        public bool SetBootloader(byte[] bootloader)
        {
            _log.Info("Bootloader update: " + bootloader.Length + " bytes");
            return Device.SetBootloader(bootloader);
        }

        /// <summary>
        /// The outcome arrives through the firmware events.
        /// </summary>
        public bool SetBarcodeFirmware(byte[] barcodeFirmware)
        {
            _log.Info("Barcode reader firmware update: " + barcodeFirmware.Length + " bytes");
            Device.SetBarcodeFirmware(barcodeFirmware);
            return true;
        }

        public bool SetRfidConfig(XDocument rfidConfig)
        {
            _log.Info("RFID config update");
            return Device.SetRfidConfig(rfidConfig);
        }

        public bool SetLicense(string license)
        {
            _log.Info("License set");
            return Device.SetLicense(license);
        }

        public Guid[] GetLicenseGuids()
        {
            return Device.GetLicenseGuids();
        }

        public bool SetFont(string fileName)
        {
            _log.Info("Font " + fileName);
            return Device.SetFont(fileName);
        }

        public bool StoreDisplayImage(string fileName, int bitmapIndex, int subIndex)
        {
            _log.Info("Display image " + fileName + " to " + bitmapIndex + "/" + subIndex);
            return Device.StoreDisplayImage(fileName, bitmapIndex, subIndex);
        }

        /// <summary>
        /// Runs a device update package on a thread (see RunPackage); UpdatePackageFinished tells
        /// the outcome, with an empty status text on success. In the Dup mode the window closes
        /// afterwards.
        /// </summary>
        public void ExecDup(string path)
        {
            DeviceUpdatePackageHandlingProgress = true;
            new Thread(() =>
            {
                DupExitCode = RunPackage(path, out string statusText);
                _log.Info("Device update package " + path + ": " + DupExitCode + " " + statusText);
                DeviceUpdatePackageHandlingProgress = false;
                if (UpdatePackageFinished != null)
                {
                    UpdatePackageFinished(this, new UpdateFinishedEventArgs(DupExitCode == DupExitCode.Success, statusText));
                }
                if (CallMode == CallMode.Dup)
                {
                    CloseMainForm();
                }
            }) { IsBackground = true, Name = "DupThread" }.Start();
        }

        /// <summary>
        /// A package is an XML file whose root names the device by Vid and Pid ("0x1ABE") and
        /// holds its steps in the order they run: Config, Firmware, License and RfidConfig
        /// elements, each with a File relative to the package. The package connects the device,
        /// waits for each step's Finished event, stops at the first failure and disconnects.
        /// </summary>
        private DupExitCode RunPackage(string path, out string statusText)
        {
            AsyncDupHandlingErrorMessage = null;
            XElement package;
            try
            {
                package = XDocument.Load(path).Root;
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                statusText = "DUP file cannot be read";
                return DupExitCode.PackageUnreadable;
            }

            if (!ConnectFirstDevice())
            {
                statusText = "DUP execution failed: no device found";
                return DupExitCode.NoDevice;
            }

            try
            {
                if (!string.Equals((string)package.Attribute("Vid"), HexId(Device.Vid), StringComparison.OrdinalIgnoreCase) ||
                    !string.Equals((string)package.Attribute("Pid"), HexId(Device.Pid), StringComparison.OrdinalIgnoreCase))
                {
                    statusText = "DUP is not for the connected device";
                    return DupExitCode.WrongDevice;
                }

                foreach (XElement step in package.Elements())
                {
                    string file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), (string)step.Attribute("File") ?? "");
                    if (!RunStep(step.Name.LocalName, file))
                    {
                        statusText = AsyncDupHandlingErrorMessage ?? step.Name.LocalName + " step failed";
                        return DupExitCode.StepFailed;
                    }
                }

                statusText = "";
                return DupExitCode.Success;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Starts one step and waits for its Finished event; true when it succeeded.
        /// </summary>
        private bool RunStep(string kind, string file)
        {
            _log.Info("DUP step " + kind + ": " + file);
            bool successful = false;
            Stream stream = null;
            using (var finished = new ManualResetEvent(false))
            {
                _stepFinished = (s, e) => { successful = e.Successful; finished.Set(); };
                bool started = false;
                try
                {
                    switch (kind)
                    {
                        case "Config":
                            started = SetConfig(File.ReadAllBytes(file));
                            break;

                        case "Firmware":
                            if (Device.SupportsFirmwareStreamUpdate)
                            {
                                stream = File.OpenRead(file);
                                started = SetFirmwareStream(stream);
                            }
                            else
                            {
                                started = SetFirmware(File.ReadAllBytes(file));
                            }
                            break;

                        case "License":
                            started = SetLicense(File.ReadAllText(file));
                            break;

                        case "RfidConfig":
                            started = SetRfidConfig(XDocument.Load(file));
                            break;

                        default:
                            _log.Error("Unknown package step " + kind);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                }

                if (started)
                {
                    finished.WaitOne();
                }
                _stepFinished = null;
                stream?.Dispose();
            }
            return successful;
        }

        /// <summary>
        /// Writes the device information the window shows, one "name: value" line each.
        /// </summary>
        private void Dump(string file)
        {
            if (!ConnectFirstDevice())
            {
                DumpExitCode = DumpExitCode.NoDevice;
                return;
            }

            try
            {
                bool hasFirmware = Device.FirmwareMajor != "00000000" || Device.FirmwareMinor != "00000000";
                string firmwareHex = hasFirmware ? Device.FirmwareMajorHex + "." + Device.FirmwareMinorHex : "";
                var lines = new List<string>
                {
                    "Device Type: " + new UpdateValidator().GetDeviceTypeName(HexId(Device.Vid), HexId(Device.Pid), firmwareHex),
                    "USB VID: " + HexId(Device.Vid),
                    "USB PID: " + HexId(Device.Pid),
                    "Firmware Version: " + (hasFirmware ? Device.FirmwareMajor + "." + Device.FirmwareMinor : ""),
                    "Firmware Compile Date: " + Device.FirmwareCompileDateTime
                };
                if (Device.SupportsEeprom && Device.HasSerialNumber)
                {
                    lines.Add("Serial Number: " + Device.SerialNo);
                }
                if (Device.SupportsEeprom)
                {
                    lines.Add("Production ID: " + Device.ProdId);
                }
                if (Device.SupportsBarcodeFirmwareUpdate)
                {
                    lines.Add("BCR Firmware Version: " + Device.BarcodeFirmwareVersion);
                }
                File.WriteAllLines(file, lines);
                _log.Info("Device information written to " + file);
                DumpExitCode = DumpExitCode.Success;
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                DumpExitCode = DumpExitCode.FileNotWritten;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Tries each kind of device in turn and keeps the first that connects.
        /// </summary>
        private bool ConnectFirstDevice()
        {
            lock (Sync.ScanAndConnectFinishMutex)
            {
                bool connected = false;
                foreach (CalrefenDevice device in new CalrefenDevice[] { new Id1Device(), new Penta4XDevice(), new QueueBusterDevice(), new PageScanDevice(), new SwipeReaderDevice() })
                {
                    try
                    {
                        connected = device.Connect();
                    }
                    catch (Exception ex)
                    {
                        _log.Error(ex);
                    }
                    if (connected)
                    {
                        Device = device;
                        Relay(device);
                        break;
                    }
                }

                _log.Info(connected ? "Device connected: " + Device.DeviceType + " " + HexId(Device.Vid) + "/" + HexId(Device.Pid) : "No device found");
                if (DeviceConnectionChanged != null)
                {
                    DeviceConnectionChanged(this, new DeviceConnectionEventArgs(connected));
                }
                return connected;
            }
        }

        /// <summary>
        /// Re-raises the device's update events; each Finished event is logged, enables the
        /// window's actions again (its handlers have cleared the in-progress flag) and also ends a
        /// running package step.
        /// </summary>
        private void Relay(CalrefenDevice device)
        {
            device.ConfigUpdateFinished += Finished("Config update", () => ConfigUpdateFinished);
            device.FirmwareUpdateFinished += Finished("Firmware update", () => FirmwareUpdateFinished);
            device.BootloaderUpdateFinished += Finished("Bootloader update", () => BootloaderUpdateFinished);
            device.RfidConfigUpdateFinished += Finished("RFID config update", () => RfidConfigUpdateFinished);
            device.LicenseSetFinished += Finished("License set", () => LicenseSetFinished);
            device.ConfigUpdateProgressChanged += Forward(() => ConfigUpdateProgressChanged);
            device.FirmwareUpdateProgressChanged += Forward(() => FirmwareUpdateProgressChanged);
            device.BootloaderUpdateProgressChanged += Forward(() => BootloaderUpdateProgressChanged);
            device.RfidConfigUpdateProgressChanged += Forward(() => RfidConfigUpdateProgressChanged);
            device.LicenseSetProgressChanged += Forward(() => LicenseSetProgressChanged);
        }

        private EventHandler<UpdateFinishedEventArgs> Finished(string what, Func<EventHandler<UpdateFinishedEventArgs>> handlers)
        {
            var forward = Forward(handlers);
            return (s, e) =>
            {
                _log.Info(what + (e.Successful ? " successful" : " failed"));
                forward(s, e);
                MainForm?.UIThread(MainForm.UpdateGui);
                _stepFinished?.Invoke(s, e);
            };
        }

        /// <summary>Raises the controller's event, as it stands when the device raises its own.</summary>
        private static EventHandler<T> Forward<T>(Func<EventHandler<T>> handlers)
        {
            return (s, e) =>
            {
                var handler = handlers();
                if (handler != null)
                {
                    handler(s, e);
                }
            };
        }

        private static string HexId(int id)
        {
            return "0x" + id.ToString("X4");
        }

        private static void CloseMainForm()
        {
            MainForm.UIThread(() => MainForm.Close());
        }

        #endregion methods
    }
}
