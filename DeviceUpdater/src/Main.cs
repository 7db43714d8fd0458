/*
 * Runs the main window of a device update tool on top of the MainController singleton. It shows
 * what the connected device reports, offers only the actions that device supports, and turns
 * clicks into controller or device calls. A connect or disconnect arrives as
 * DeviceConnectionChanged. Its handler fills or clears the information labels, adds or removes the
 * optional tabs, and subscribes or unsubscribes the progress and finished handlers of the single
 * updates. File-based updates first pass an extension check and then, outside admin mode,
 * UpdateValidator before the file bytes reach the controller. The shared _updateInProgress flag,
 * the controller's package-running flag and the connection state decide in UpdateGui which actions
 * are enabled, and the finished handlers clear the flag again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using DeviceUpdater.Controller;
using DeviceUpdater.Model.Device;
using DeviceUpdater.Properties;
using DeviceUpdater.Utils;
using log4net;

namespace DeviceUpdater
{
    /// <summary>
    /// This is the main window. It shows the connected device, offers the actions the device
    /// supports, and reflects progress and results from MainController. Optional tabs and buttons
    /// follow the device's capabilities and the admin-mode flag.
    /// </summary>
    public class Main : Form
    {
        #region fields

        /// <summary>
        /// One logger serves the whole class. Many handlers build enter, parameter and leave
        /// messages only inside IsDebugEnabled checks, so the reflection lookup of the method name
        /// runs only when debug logging is on.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(Main));
        /// <summary>
        /// This starts false, so compatibility checks run and the bootloader and SCR mode buttons
        /// stay disabled until the logo is Shift+double-clicked. PbLogo_DoubleClick is the one
        /// method in this class that flips it.
        /// </summary>
        private bool _adminMode;
        /// <summary>
        /// This is the Windows Forms timer, so Tick runs on the UI thread and can write the picker
        /// directly. It is enabled while the "system time" box is checked.
        /// CbDeviceClockSystem_CheckedChanged and BtnDeviceGetClock_Click switch it off.
        /// </summary>
        private readonly Timer _clockTimer = new Timer();
        /// <summary>
        /// This starts empty, and an empty string fails the bootloader-shape pattern. With no
        /// firmware read, the set handlers therefore go on to the validator rather than to the
        /// bootloader prompt.
        /// </summary>
        private string _currentFirmwareHex = "";
        /// <summary>
        /// The set-firmware, set-config, set-bootloader and barcode-firmware handlers set this just
        /// before a transfer starts. It is cleared when the controller reports a start failure,
        /// when an exception is caught, or when a finished handler runs. While it is true,
        /// UpdateGui disables every device action and both menu items.
        /// </summary>
        private bool _updateInProgress;
        /// <summary>
        /// One validator serves the form's lifetime. It supplies the device type name in
        /// ShowDeviceInfo and the Valid, NotValid or NotDefined verdicts that the set handlers
        /// switch on.
        /// </summary>
        private readonly UpdateValidator _updateValidator = new UpdateValidator();
        /// <summary>
        /// This backs VisibleEx and is the value SetVisibleCore passes on. It starts false, so the
        /// window stays hidden after construction until VisibleEx is set to true.
        /// </summary>
        private bool _visible;

        #endregion fields

        #region controls

        /// <summary>
        /// This is the container that owns the toolTip component. Dispose(true) disposes it.
        /// </summary>
        private IContainer components;
        private TableLayoutPanel tlpMain;
        private Panel pnlHead;
        private PictureBox pbLogo;
        private GroupBox gbDeviceInformation;
        private TableLayoutPanel tlpDeviceInformation;
        private Label lblDeviceFwVersion;
        private Label lblDevicePid;
        private Label lblDeviceVid;
        private GroupBox gbDeviceActions;
        private TableLayoutPanel tlpDeviceActions;
        private Button btnDeviceSetBootloader;
        private Button btnDeviceGetConfig;
        private Button btnDeviceSetConfig;
        private Button btnDeviceSetFw;
        private StatusStrip ssStatus;
        private Label lblDeviceType;
        private Label lblDeviceFwCompileDate;
        private Label txtDeviceFwCompileDate;
        private Label txtDeviceFwVersion;
        private Label txtDevicePid;
        private Label txtDeviceVid;
        private Label txtDeviceType;
        /// <summary>
        /// The SetStatusInfo overloads write this label inside UIThread. The compare-config and
        /// get-config handlers also set it directly from their click handlers.
        /// </summary>
        private ToolStripStatusLabel tsslStatus;
        /// <summary>
        /// This starts hidden. The text-only SetStatusInfo hides it again, and the overloads that
        /// take a progress value show it.
        /// </summary>
        private ToolStripProgressBar tspbProgress;
        private ToolStripStatusLabel tsslSpace;
        private PictureBox pbTitle;
        /// <summary>
        /// The General page stays in this control. The optional pages are kept in their fields
        /// while detached, so Device_ConnectionChanged can add the same page objects, with their
        /// controls, back in.
        /// </summary>
        private TabControl tcDeviceActions;
        private TabPage tpDeviceActionsCommon;
        private TabPage tpDisplay;
        private TableLayoutPanel tlpDeviceActionsDisplay;
        private Label lblDisplayImagePage;
        private Button btnShowDisplayImage;
        private Button btnStoreDisplayImage;
        private Button btnSetDisplayFont;
        private Button btnDeleteDisplayImage;
        private TabPage tpDeviceClock;
        private TableLayoutPanel tlpDeviceActionClock;
        private Button btnDeviceGetClock;
        private Button btnDeviceSetClock;
        /// <summary>
        /// InitializeComponent creates this already checked. That matches the timer the constructor
        /// enables and the picker the designer leaves disabled.
        /// </summary>
        private CheckBox cbDeviceClockSystem;
        private DateTimePicker dtpDeviceClock;
        private TabPage tpRfidReader;
        private TableLayoutPanel tlpDeviceActionRfid;
        internal Button btnRfidSetConfig;
        private MenuStrip msMain;
        private ToolStripMenuItem tsmiExecDup;
        /// <summary>
        /// Device_ConnectionChanged swaps its image and tooltip. Its Enabled state is written by
        /// UpdateGui, Device_ConnectionChanged, TsmiConnection_Click and
        /// MainController_UpdatePackageFinished.
        /// </summary>
        internal ToolStripMenuItem tsmiConnection;
        /// <summary>
        /// InitializeComponent limits this picker to 1..128. The display handlers rely on that
        /// range to keep the bitmap index within 0..3 and the slot within 0..31.
        /// </summary>
        private NumericUpDown nudDisplayImage;
        private Label txtDeviceProdId;
        private Label lblDeviceProdId;
        private Label txtDeviceSerialNo;
        private Label lblDeviceSerialNo;
        internal Button btnRfidResetConfig;
        private Button btnDeviceCompareConfig;
        private ToolTip toolTip;
        private TabPage tpScr;
        private TableLayoutPanel tlpDeviceActionScr;
        internal Button btnScrGotoPcsc;
        internal Button btnScrGoToMaintenance;
        private Button btnDeviceReboot;
        private TabPage tpBuzzer;
        private TableLayoutPanel tlpDeviceActionBuzzer;
        private Label lblBuzzerVolume;
        /// <summary>
        /// This uses the DropDownList style, so the user can only pick one of the four bound
        /// volumes and cannot type a value.
        /// </summary>
        private ComboBox cbBuzzerVolume;
        private Button btnGetBuzzerVolume;
        private Button btnSetBuzzerVolume;
        private TabPage tpLicense;
        private TableLayoutPanel tlpDeviceActionLicense;
        private Button btnDeviceSetLicense;
        private Button btnDeviceShowLicense;
        private Label txtDeviceBcrFwVersion;
        private Label lblDeviceBcrFwVersion;
        private TabPage tpBcr;
        private TableLayoutPanel tlpDeviceActionBcr;
        private Button btnDeviceSetBcrFw;

        #endregion controls

        #region constructors

        /// <summary>
        /// The two controller events subscribed here stay subscribed for the form's life. The
        /// per-update events are different: Device_ConnectionChanged adds them on connect and
        /// removes them on disconnect.
        /// </summary>
        public Main()
        {
            // This must run first, because every later statement in the constructor uses controls
            // it creates.
            InitializeComponent();
            // The controller reports each connect or disconnect here. The handler then rebuilds
            // the labels, the tabs and the button states.
            MainController.Instance.DeviceConnectionChanged += Device_ConnectionChanged;
            // Package results arrive through this event. Its handler re-enables the two menu
            // items, which stay disabled while the package runs.
            MainController.Instance.UpdatePackageFinished += MainController_UpdatePackageFinished;

            // This gives the picker the current time at once, instead of waiting for the first 500
            // ms tick.
            dtpDeviceClock.Value = DateTime.Now;
            // A 500 ms tick keeps the picker within half a second of the PC clock while "system
            // time" is checked.
            _clockTimer.Interval = 500;
            _clockTimer.Tick += ClockTimer_Tick;
            // The timer is enabled from the start because the designer leaves the "system time"
            // box checked.
            _clockTimer.Enabled = true;

            // Optional tabs start hidden. Device_ConnectionChanged adds back only the ones the
            // connected device supports.
            tcDeviceActions.TabPages.Remove(tpDisplay);
            tcDeviceActions.TabPages.Remove(tpDeviceClock);
            tcDeviceActions.TabPages.Remove(tpRfidReader);
            tcDeviceActions.TabPages.Remove(tpScr);
            tcDeviceActions.TabPages.Remove(tpBuzzer);
            tcDeviceActions.TabPages.Remove(tpLicense);
            // Later Add calls append at the end of the tab strip. After a connect, the tab order
            // follows the order of the checks in Device_ConnectionChanged, with the clock before
            // the display, and not the designer's order.
            tcDeviceActions.TabPages.Remove(tpBcr);

            // The build year in the title comes from the executable's last write time. The version
            // comes from the file version attribute, and without that attribute only the product
            // name is shown.
            object[] fileVersionAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true);
            // This stays empty when the assembly has no file version attribute, which selects the
            // short title below.
            string version = "";

            // GetCustomAttributes returns an empty array when the attribute is missing, so the
            // length test guards the index that follows.
            if (fileVersionAttributes.Length > 0)
            {
                var attribute = (AssemblyFileVersionAttribute)fileVersionAttributes[0];
                if (attribute != null)
                {
                    version = attribute.Version;
                }
            }
            // An attribute whose Version is itself empty also leads to the short title.
            if (version != "")
            {
                Text = "Zentrava DeviceUpdater " + version + " © 2011 - " + File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location).Year;
            }
            else
            {
                // This replaces the Text that InitializeComponent set, so the designer's title is
                // not the one the user sees.
                Text = "Zentrava DeviceUpdater";
            }
            // The combo box binds Key as the text and the enum as the value, so SelectedValue can
            // be set and read as a BuzzerVolume directly.
            var buzzerVolume = new List<KeyValuePair<string, BuzzerVolume>> { new KeyValuePair<string, BuzzerVolume>(BuzzerVolume.Off.ToString(), BuzzerVolume.Off), new KeyValuePair<string, BuzzerVolume>(BuzzerVolume.Low.ToString(), BuzzerVolume.Low), new KeyValuePair<string, BuzzerVolume>(BuzzerVolume.Medium.ToString(), BuzzerVolume.Medium), new KeyValuePair<string, BuzzerVolume>(BuzzerVolume.Loud.ToString(), BuzzerVolume.Loud) };
            // Under Mono a list bound while its tab is detached is never filled: give it the form's context.
            cbBuzzerVolume.BindingContext = BindingContext;
            cbBuzzerVolume.DataSource = buzzerVolume;
            // Key holds the enum name from ToString, so the list shows Off, Low, Medium and Loud.
            // Value returns the enum itself, and that is what the handlers read and write through
            // SelectedValue.
            cbBuzzerVolume.DisplayMember = "Key";
            cbBuzzerVolume.ValueMember = "Value";
            // Each time the combo box turns visible, for example when its tab is brought to the
            // front, the handler reads the volume from the device again.
            cbBuzzerVolume.VisibleChanged += CbBuzzerVolume_VisibleChanged;
        }

        #endregion constructors

        #region polymorphic_properties

        /// <summary>
        /// This is the only way to change the form's visibility. Setting the same value twice does
        /// nothing.
        /// </summary>
        public bool VisibleEx
        {
            get => _visible;
            set
            {
                if (value != _visible)
                {
                    // The field must be updated before SetVisibleCore runs, because the override
                    // ignores its argument and reads _visible.
                    _visible = value;
                    SetVisibleCore(_visible);
                }
            }
        }

        #endregion polymorphic_properties

        #region properties

        /// <summary>
        /// This returns the displayed decimal form "major.minor", and is empty when no firmware was
        /// read.
        /// </summary>
        public string CurrentFirmware
        {
            // This is read straight from the label, so it follows whatever ShowDeviceInfo or
            // ClearDeviceInfo wrote last. A device that reports both version parts as "00000000"
            // gives an empty string.
            get => txtDeviceFwVersion.Text;
        }

        /// <summary>
        /// This holds the hex form "majorHex.minorHex" that the validator and the bootloader-shape
        /// test use. It is empty when no device is connected or no firmware was read.
        /// </summary>
        public string CurrentFirmwareHex
        {
            get => _currentFirmwareHex;
            // The setter is private. ShowDeviceInfo and ClearDeviceInfo are its writers in this
            // class.
            private set => _currentFirmwareHex = value;
        }

        /// <summary>
        /// These values come from the label text, so they are "0x"-prefixed hex strings and are
        /// empty after ClearDeviceInfo.
        /// </summary>
        public string CurrentPid => txtDevicePid.Text;

        /// <summary>
        /// This is the first argument of GetDeviceTypeName and of the validator's bootloader,
        /// config and firmware checks, always together with CurrentPid and CurrentFirmwareHex.
        /// </summary>
        public string CurrentVid => txtDeviceVid.Text;

        #endregion properties

        #region methods

        #region polymorphic_methods

        /// <summary>
        /// The requested value is ignored and the stored _visible is passed on instead. Show() or
        /// Visible = true therefore leave the form hidden until VisibleEx is set to true.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            base.SetVisibleCore(_visible);
        }

        /// <summary>
        /// Only the designer container is disposed here. The controller event subscriptions made in
        /// the constructor are not removed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // disposing is false on the finalizer path, and then only the base class runs.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion polymorphic_methods

        #region event_handler

        /// <summary>
        /// Reads the buzzer volume into the combo box whenever the box turns visible. No dialog is
        /// shown on failure.
        /// </summary>
        private void CbBuzzerVolume_VisibleChanged(object sender, EventArgs e)
        {
            // These enter, parameter and leave lines form a pattern repeated in many handlers
            // here. Each Debug call is guarded, so nothing is formatted while debug logging is
            // off.
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // The volume is read only when the combo box becomes visible and the device has a
                // buzzer, so hiding the tab does not query the device.
                if (cbBuzzerVolume.Visible && MainController.Instance.Device.SupportsBuzzer)
                {
                    BuzzerVolume volume = MainController.Instance.Device.GetBuzzerVolume();
                    cbBuzzerVolume.SelectedValue = volume;
                }
            }
            catch (Exception ex)
            {
                // UpdateGui re-reads the connection and package state. If the read failed because
                // the device went away, the actions end up disabled.
                UpdateGui();
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// The picker is overwritten on each tick while the timer is enabled. It is kept disabled
        /// in that state, so the user cannot type a value that the next tick would replace.
        /// </summary>
        private void ClockTimer_Tick(object sender, EventArgs e)
        {
            dtpDeviceClock.Value = DateTime.Now;
        }

        /// <summary>
        /// Unlike the config, firmware, licence and RFID finished handlers, this one shows its
        /// dialog during a package run as well and does not set AsyncDupHandlingErrorMessage.
        /// </summary>
        private void Device_BootloaderUpdateFinished(object sender, UpdateFinishedEventArgs e)
        {
            // The flag is cleared outside the UIThread block. UpdateGui is not called in this
            // handler, so the buttons keep their state until the next UpdateGui call, for example
            // from Device_ConnectionChanged.
            _updateInProgress = false;
            this.UIThread(() =>
            {
                if (e.Successful)
                {
                    // The text-only overload also hides the progress bar and resets it to 0.
                    SetStatusInfo("Bootloader update successful");
                    MessageBox.Show(this, "Device bootloader successfully updated!", "Bootloader updated", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    SetStatusInfo("Bootloader update failed");
                    MessageBox.Show(this, "Device bootloader update failed!", "Bootloader update failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            });
        }

        private void Device_BootloaderUpdateProgressChanged(object sender, UpdateProgressChangedEventArgs e)
        {
            // This is logged before the UIThread call, on whichever thread raised the event.
            _log.Debug("Bootloader update progress: " + e.ProgressValue);
            this.UIThread(() =>
            {
                // This goes through the overload that clamps, so a reported 120 shows as a full
                // bar.
                SetStatusInfo("Bootloader update in progress...", e.ProgressValue);
            });
        }

        /// <summary>
        /// The finished handlers for config, firmware, licence and RFID share one shape. Each
        /// clears _updateInProgress, then on the UI thread sets the status text and either shows a
        /// dialog or, on a failure during a package run, leaves the message in
        /// AsyncDupHandlingErrorMessage for the controller.
        /// </summary>
        private void Device_ConfigUpdateFinished(object sender, UpdateFinishedEventArgs e)
        {
            _updateInProgress = false;
            this.UIThread(() =>
            {
                if (e.Successful)
                {
                    // The status line is updated in both modes. Only the dialog depends on the
                    // package flag.
                    SetStatusInfo("Config update successful");
                    // While a package runs, dialogs are suppressed so the package is not blocked
                    // waiting for the user.
                    if (!MainController.Instance.DeviceUpdatePackageHandlingProgress)
                    {
                        MessageBox.Show(this, "Device config successfully updated!", "Config updated", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                {
                    SetStatusInfo("Config update failed");
                    if (!MainController.Instance.DeviceUpdatePackageHandlingProgress)
                    {
                        MessageBox.Show(this, "Device config update failed!", "Config update failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        // During a package run, the failure is recorded here instead of being
                        // shown in a dialog.
                        MainController.Instance.AsyncDupHandlingErrorMessage = "Config update failed";
                    }
                }
            });
        }

        private void Device_ConfigUpdateProgressChanged(object sender, UpdateProgressChangedEventArgs e)
        {
            _log.Debug("Config update progress: " + e.ProgressValue);
            this.UIThread(() =>
            {
                SetStatusInfo("Config update in progress...", e.ProgressValue);
            });
        }

        /// <summary>
        /// The whole rebuild runs inside one UIThread call, so the labels, tabs, handler
        /// subscriptions and button states are changed together.
        /// </summary>
        private void Device_ConnectionChanged(object sender, DeviceConnectionEventArgs e)
        {
            this.UIThread(() =>
            {
                // Layout is suspended while several tabs and labels change, so the form is laid
                // out once.
                SuspendLayout();
                // True leads to the connect branch, which reads the controller's Device. False
                // leads to the branch that clears and detaches everything.
                if (e.Status)
                {
                    // ShowDeviceInfo runs first, so CurrentVid, CurrentPid and CurrentFirmwareHex
                    // hold this device's values before any set handler can validate against them.
                    ShowDeviceInfo();
                    SetStatusInfo("Device connected");
                    // The image and tooltip now offer a disconnect. TsmiConnection_Click reads
                    // this tooltip to pick its action.
                    tsmiConnection.Image = Resources.disconnect;
                    tsmiConnection.ToolTipText = "Disconnect Device";

                    // Every handler added here must be removed in the disconnect branch below.
                    // Otherwise a reconnect adds a second subscription, and each update then
                    // reports twice.
                    MainController.Instance.ConfigUpdateFinished += Device_ConfigUpdateFinished;
                    MainController.Instance.FirmwareUpdateFinished += Device_FirmwareUpdateFinished;
                    MainController.Instance.BootloaderUpdateFinished += Device_BootloaderUpdateFinished;
                    MainController.Instance.RfidConfigUpdateFinished += Instance_RfidConfigUpdateFinished;
                    MainController.Instance.LicenseSetFinished += Device_LicenseSetFinished;

                    MainController.Instance.ConfigUpdateProgressChanged += Device_ConfigUpdateProgressChanged;
                    MainController.Instance.FirmwareUpdateProgressChanged += Device_FirmwareUpdateProgressChanged;
                    MainController.Instance.BootloaderUpdateProgressChanged += Device_BootloaderUpdateProgressChanged;
                    MainController.Instance.RfidConfigUpdateProgressChanged += Instance_RfidConfigUpdateProgressChanged;
                    MainController.Instance.LicenseSetProgressChanged += Device_LicenseSetProgressChanged;

                    if (MainController.Instance.Device.SupportsClock)
                    {
                        tcDeviceActions.TabPages.Add(tpDeviceClock);
                        // Unchecking "system time" goes through
                        // CbDeviceClockSystem_CheckedChanged, which stops the ticking timer. The
                        // device's time read next is then not overwritten every 500 ms.
                        cbDeviceClockSystem.Checked = false;
                        // The clock is read once on connect. Later reads come from the Get Clock
                        // button.
                        dtpDeviceClock.Value = MainController.Instance.Device.GetDeviceClock();
                    }
                    else
                    {
                        tcDeviceActions.TabPages.Remove(tpDeviceClock);
                    }
                    if (MainController.Instance.Device.SupportsDisplay)
                    {
                        tcDeviceActions.TabPages.Add(tpDisplay);
                        // Disabling this one button survives UpdateGui, which only enables or
                        // disables the surrounding table panel. A child control stays disabled
                        // while its own Enabled is false.
                        btnSetDisplayFont.Enabled = MainController.Instance.Device.SupportsFont;
                        // 1 lies within the picker's 1..128 range, so this assignment is accepted.
                        nudDisplayImage.Value = 1;
                        // The picker is reset to 1, and image (0, 0) is shown to match. Picker
                        // value 1 maps to bitmap 0, slot 0.
                        MainController.Instance.Device.UseDisplayImage(0, 0);
                    }
                    else
                    {
                        tcDeviceActions.TabPages.Remove(tpDisplay);
                    }
                    if (MainController.Instance.Device.HasRfidReader)
                    {
                        // RFID, SCR and buzzer have no else branch. Those pages are absent unless
                        // they are added here, because the constructor and the disconnect branch
                        // remove them.
                        tcDeviceActions.TabPages.Add(tpRfidReader);
                        // The reset button is offered only for production IDs that have an
                        // embedded default RFID configuration.
                        btnRfidResetConfig.Visible = MainController.Instance._rfidConfigTable.ContainsKey(MainController.Instance.Device.ProdId);
                    }
                    if (MainController.Instance.Device.SupportsScrMaintenance)
                    {
                        tcDeviceActions.TabPages.Add(tpScr);
                    }
                    if (MainController.Instance.Device.SupportsBuzzer)
                    {
                        tcDeviceActions.TabPages.Add(tpBuzzer);
                        // The volume is read here, and it may be read again by
                        // CbBuzzerVolume_VisibleChanged when the page is shown.
                        BuzzerVolume volume = MainController.Instance.Device.GetBuzzerVolume();
                        cbBuzzerVolume.SelectedValue = volume;
                    }
                    if (MainController.Instance.Device.SupportsLicense)
                    {
                        tcDeviceActions.TabPages.Add(tpLicense);
                    }
                    else
                    {
                        tcDeviceActions.TabPages.Remove(tpLicense);
                    }
                    if (MainController.Instance.Device.SupportsBarcodeFirmwareUpdate)
                    {
                        tcDeviceActions.TabPages.Add(tpBcr);
                        // The BCR version row is shown and hidden together with the BCR page.
                        // UpdateGui applies the same rule to these two labels while connected.
                        lblDeviceBcrFwVersion.Visible = true;
                        txtDeviceBcrFwVersion.Visible = true;
                        txtDeviceBcrFwVersion.Text = MainController.Instance.Device.BarcodeFirmwareVersion;
                    }
                    else
                    {
                        tcDeviceActions.TabPages.Remove(tpBcr);
                        lblDeviceBcrFwVersion.Visible = false;
                        txtDeviceBcrFwVersion.Visible = false;
                    }
                }
                else
                {
                    // The labels and CurrentFirmwareHex are emptied. The visibility of the
                    // optional label rows is left as the last device set it.
                    ClearDeviceInfo();
                    // The status line is left untouched during a package run, so the package's own
                    // status is not overwritten when it disconnects the device.
                    if (!MainController.Instance.DeviceUpdatePackageHandlingProgress)
                    {
                        SetStatusInfo("No device");
                    }
                    // The connect image and the "Connect Device" tooltip put the connection item
                    // back into connect mode.
                    tsmiConnection.Image = Resources.connect;
                    tsmiConnection.ToolTipText = "Connect Device";
                    // These removals mirror the subscriptions made on connect and must stay in
                    // step with them.
                    MainController.Instance.ConfigUpdateFinished -= Device_ConfigUpdateFinished;
                    MainController.Instance.FirmwareUpdateFinished -= Device_FirmwareUpdateFinished;
                    MainController.Instance.BootloaderUpdateFinished -= Device_BootloaderUpdateFinished;
                    MainController.Instance.RfidConfigUpdateFinished -= Instance_RfidConfigUpdateFinished;
                    MainController.Instance.LicenseSetFinished -= Device_LicenseSetFinished;
                    MainController.Instance.ConfigUpdateProgressChanged -= Device_ConfigUpdateProgressChanged;
                    MainController.Instance.FirmwareUpdateProgressChanged -= Device_FirmwareUpdateProgressChanged;
                    MainController.Instance.BootloaderUpdateProgressChanged -= Device_BootloaderUpdateProgressChanged;
                    MainController.Instance.RfidConfigUpdateProgressChanged -= Instance_RfidConfigUpdateProgressChanged;
                    MainController.Instance.LicenseSetProgressChanged -= Device_LicenseSetProgressChanged;

                    // All optional tabs are removed on disconnect. Because of this, the Add calls
                    // on the next connect cannot insert a page twice.
                    tcDeviceActions.TabPages.Remove(tpDisplay);
                    tcDeviceActions.TabPages.Remove(tpDeviceClock);
                    tcDeviceActions.TabPages.Remove(tpRfidReader);
                    tcDeviceActions.TabPages.Remove(tpScr);
                    tcDeviceActions.TabPages.Remove(tpBuzzer);
                    tcDeviceActions.TabPages.Remove(tpLicense);
                    tcDeviceActions.TabPages.Remove(tpBcr);
                }
                // The connection item stays locked while a package is being handled, including
                // through the connect and disconnect that the package causes.
                tsmiConnection.Enabled = !MainController.Instance.DeviceUpdatePackageHandlingProgress;
                // UpdateGui runs after the tabs and handlers are in place. It reads the
                // controller's current Device and package flag to enable or disable each action.
                UpdateGui();
                // This pairs with the SuspendLayout at the top of this block, so the form is laid
                // out once for all the changes above.
                ResumeLayout();
            });
        }

        private void Device_FirmwareUpdateFinished(object sender, UpdateFinishedEventArgs e)
        {
            _updateInProgress = false;
            this.UIThread(() =>
            {
                if (e.Successful)
                {
                    SetStatusInfo("Firmware update successful");
                    if (!MainController.Instance.DeviceUpdatePackageHandlingProgress)
                    {
                        MessageBox.Show(this, "Device firmware successfully updated!", "Firmware updated", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    // This extra note appears only for swipe readers with one of the two listed
                    // major values, and only outside a package run.
                    if (MainController.Instance.Device.DeviceType == CalrefenDeviceTypes.SwipeReaderDevice && (MainController.Instance.Device.FirmwareMajor == "00000000" || MainController.Instance.Device.FirmwareMajor == "00000005") && !MainController.Instance.DeviceUpdatePackageHandlingProgress)
                    {
                        MessageBox.Show(this, "Please make sure to update the devices configuration before first usage!", "Configuration note", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                {
                    SetStatusInfo("Firmware update failed");
                    if (!MainController.Instance.DeviceUpdatePackageHandlingProgress)
                    {
                        MessageBox.Show(this, "Device firmware update failed!", "Firmware update failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        // During a package run, a failure is stored instead of shown, just as for
                        // configuration updates.
                        MainController.Instance.AsyncDupHandlingErrorMessage = "Firmware update failed";
                    }
                }
            });
        }

        private void Device_FirmwareUpdateProgressChanged(object sender, UpdateProgressChangedEventArgs e)
        {
            _log.Debug("Firmware update progress: " + e.ProgressValue);
            this.UIThread(() =>
            {
                SetStatusInfo("Firmware update in progress...", e.ProgressValue);
            });
        }

        private void Device_LicenseSetFinished(object sender, UpdateFinishedEventArgs e)
        {
            _updateInProgress = false;
            this.UIThread(() =>
            {
                if (e.Successful)
                {
                    SetStatusInfo("License set successful");
                    if (!MainController.Instance.DeviceUpdatePackageHandlingProgress)
                    {
                        MessageBox.Show(this, "Device license successfully set!", "License set", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                {
                    SetStatusInfo("License set failed");
                    if (!MainController.Instance.DeviceUpdatePackageHandlingProgress)
                    {
                        MessageBox.Show(this, "Device license set failed!", "License set failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        // During a package run, the failure is stored instead of shown in a
                        // dialog.
                        MainController.Instance.AsyncDupHandlingErrorMessage = "License set failed";
                    }
                }
            });
        }

        private void Device_LicenseSetProgressChanged(object sender, UpdateProgressChangedEventArgs e)
        {
            _log.Debug("License set update progress: " + e.ProgressValue);
            this.UIThread(() =>
            {
                SetStatusInfo("License set in progress...", e.ProgressValue);
            });
        }

        private void Instance_RfidConfigUpdateFinished(object sender, UpdateFinishedEventArgs e)
        {
            _updateInProgress = false;
            this.UIThread(() =>
            {
                if (e.Successful)
                {
                    SetStatusInfo("RFID config update successful");
                    if (!MainController.Instance.DeviceUpdatePackageHandlingProgress)
                    {
                        MessageBox.Show(this, "Device RFID config successfully updated!", "RFID config updated", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                {
                    SetStatusInfo("RFID config update failed");
                    if (!MainController.Instance.DeviceUpdatePackageHandlingProgress)
                    {
                        MessageBox.Show(this, "Device RFID config update failed!", "RFID config update failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        // During a package run, the failure is stored instead of shown in a
                        // dialog.
                        MainController.Instance.AsyncDupHandlingErrorMessage = "RFID config update failed";
                    }
                }
            });
        }

        private void Instance_RfidConfigUpdateProgressChanged(object sender, UpdateProgressChangedEventArgs e)
        {
            _log.Debug("RFID config update progress: " + e.ProgressValue);
            this.UIThread(() =>
            {
                SetStatusInfo("RFID config update in progress...", e.ProgressValue);
            });
        }

        /// <summary>
        /// Subscribed once in the constructor, this runs for each UpdatePackageFinished the
        /// controller raises, whether or not a device is connected at that moment.
        /// </summary>
        private void MainController_UpdatePackageFinished(object sender, UpdateFinishedEventArgs e)
        {
            _log.Debug("UpdatePackageFinished " + (e.Successful ? "successfully" : "not successfully"));
            // An empty StatusText falls back to a generic message that depends on the success
            // flag.
            if (e.StatusText == "")
            {
                if (e.Successful)
                {
                    SetStatusInfo("DUP execution finished successfully");
                }
                else
                {
                    SetStatusInfo("DUP execution failed");
                }
            }
            else
            {
                SetStatusInfo(e.StatusText);
            }
            // Only the menu items are re-enabled here; the other buttons keep whatever state
            // UpdateGui last set.
            this.UIThread(() =>
            {
                tsmiConnection.Enabled = true;
                // ExecDup is enabled here even if a device is connected at this moment. The next
                // UpdateGui call applies the not-connected rule again.
                tsmiExecDup.Enabled = true;
            });
        }

        /// <summary>
        /// Deletes the selected image after confirmation. This handler has no try/catch and no
        /// logging, so a device error leaves the handler unhandled.
        /// </summary>
        private void BtnClearDisplayImage_Click(object sender, EventArgs e)
        {
            // The picker runs from 1 to 128 and maps onto 32 slots per bitmap. For example, image
            // 40 gives (40 - 1) / 32 = 1 and (40 - 1) % 32 = 7, so bitmapIndex ranges over 0..3
            // and subIndex over 0..31.
            var bitmapIndex = ((int)nudDisplayImage.Value - 1) / 32;
            var subIndex = ((int)nudDisplayImage.Value - 1) % 32;

            // The image is deleted only on Yes; both No and Cancel leave it untouched.
            if (MessageBox.Show(this, "Are you sure you want to delete this image?", "Deleting image", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The device is called directly rather than through a MainController method, and
                // no message reports the outcome.
                MainController.Instance.Device.ClearDisplayImage(bitmapIndex, subIndex);
            }
        }

        /// <summary>
        /// Reads the device configuration and reports which of the chosen files hold exactly the
        /// same bytes.
        /// </summary>
        private void BtnDeviceCompareConfig_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // The device configuration is read once, before the dialog, and compared with each
                // selected file.
                byte[] configBytes = MainController.Instance.Device.GetConfig();

                // Multiselect lets several files be compared in one run. The filter uses the
                // device's own configuration file extension.
                var openFileDialog = new OpenFileDialog { InitialDirectory = Settings.Default.ConfigOpenDirectory, Multiselect = true, Filter = "Configuration files | *." + MainController.Instance.Device.ConfigurationFileExtension };
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // FileName is the first selected file, so the remembered folder is that file's
                    // folder.
                    Settings.Default.ConfigOpenDirectory = Path.GetDirectoryName(openFileDialog.FileName);

                    var match = false;
                    // Every selected file is compared byte for byte, and each match is reported,
                    // so several identical files each trigger their own dialogs.
                    foreach (var configFile in openFileDialog.FileNames)
                    {
                        var fs = new FileStream(configFile, FileMode.Open, FileAccess.Read);
                        // The buffer is sized from the file length, so the comparison below covers
                        // as many bytes as the file holds.
                        var fileConfig = new byte[fs.Length];
                        int numBytesToRead = Convert.ToInt32(fs.Length);
                        fs.Read(fileConfig, 0, numBytesToRead);
                        fs.Close();
                        // SequenceEqual also requires equal lengths. A file with one extra
                        // trailing byte, for example, does not match.
                        if (fileConfig.SequenceEqual(configBytes))
                        {
                            match = true;
                            // This is written directly to the status label, bypassing
                            // SetStatusInfo, so the progress bar is left as it was.
                            tsslStatus.Text = "Device config matches file " + Path.GetFileName(configFile) + ".";
                            MessageBox.Show(this, "Device config matches file " + Path.GetFileName(configFile), "Configuration file match", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            if (MessageBox.Show(this, "Open matching file in windows explorer?", "Open matching config file", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                // The path is quoted inside the /select argument, so a name with
                                // spaces reaches explorer as one argument.
                                System.Diagnostics.Process.Start("explorer.exe", string.Format("/select,\"{0}\"", configFile));
                            }
                        }
                    }
                    // match stays false only when none of the selected files matched. A cancelled
                    // dialog never reaches this test.
                    if (!match)
                    {
                        tsslStatus.Text = "Device config does not match file.";
                        MessageBox.Show(this, "Device config does not match any of the selected files!", "No configuration file match", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors, including a failed read from the device, are logged here and not shown
                // to the user.
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Switches the clock page to manual mode and loads the device time into the picker.
        /// </summary>
        private void BtnDeviceGetClock_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // The timer is stopped first, so the next tick cannot replace the value read from
                // the device with the PC time.
                _clockTimer.Enabled = false;
                // If the box is already unchecked, CheckedChanged does not fire. That is why the
                // timer and the picker's Enabled state are also set directly in this handler.
                cbDeviceClockSystem.Checked = false;
                // This cast requires the connected device to be a PageScanDevice. Any other type
                // throws, and the exception is only logged.
                dtpDeviceClock.Value = ((PageScanDevice)MainController.Instance.Device).GetDeviceClock();
                // The picker is enabled, so the device time can be edited and sent back with Set
                // Clock.
                dtpDeviceClock.Enabled = true;
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// The configuration is read from the device before the save dialog opens. A read error
        /// therefore ends the handler before any dialog appears.
        /// </summary>
        private void BtnDeviceGetConfig_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                byte[] configBytes = MainController.Instance.Device.GetConfig();

                // The default file name is the displayed type with spaces replaced by underscores,
                // then "_Config_" and a 14-digit local timestamp.
                var saveFileDialog = new SaveFileDialog { InitialDirectory = Settings.Default.ConfigSaveDirectory, Filter = "Configuration files | *." + MainController.Instance.Device.ConfigurationFileExtension, FileName = txtDeviceType.Text.Replace(" ", "_") + "_Config_" + DateTime.Now.ToString("yyyyMMddHHmmss") };
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // ConfigSaveDirectory is also the starting folder of BtnDeviceSetConfig_Click,
                    // so saving and loading configurations share one remembered folder.
                    Settings.Default.ConfigSaveDirectory = Path.GetDirectoryName(saveFileDialog.FileName);

                    // FileMode.Create replaces an existing file of the same name without asking
                    // again here.
                    var configFile = new FileStream(saveFileDialog.FileName, FileMode.Create);
                    configFile.Write(configBytes, 0, configBytes.Length);
                    configFile.Close();

                    tsslStatus.Text = "Config file successfully saved";
                    MessageBox.Show(this, "Config file successfully saved to " + saveFileDialog.FileName, "Config file saved", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Sends the reboot command and then disconnects. An error is logged and the buttons are
        /// refreshed.
        /// </summary>
        private void BtnDeviceReboot_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // Disconnecting right after the reboot command makes the form drop the device
                // instead of keeping a stale connection.
                MainController.Instance.Device.Reboot();
                MainController.Instance.Disconnect();
            }
            catch (Exception ex)
            {
                UpdateGui();
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Loads a bootloader file and hands its bytes to the controller. Progress and the result
        /// arrive through the bootloader events subscribed on connect.
        /// </summary>
        private void BtnDeviceSetBootloader_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // The filter and the check below use FirmwareFileExtension, so bootloader and
                // firmware files are expected to share one extension.
                var openFileDialog = new OpenFileDialog { InitialDirectory = Settings.Default.BootloaderOpenDirectory, Filter = "Bootloader files | *." + MainController.Instance.Device.FirmwareFileExtension };
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // The folder is remembered as soon as a file is chosen, even if the checks
                    // below then reject the file.
                    Settings.Default.BootloaderOpenDirectory = Path.GetDirectoryName(openFileDialog.FileName);

                    var proceed = true;

                    // The extension comparison ignores case, so ".HEX" and ".hex" are treated
                    // alike whatever the device's extension is.
                    if (Path.GetExtension(openFileDialog.FileName).ToUpper() != "." + MainController.Instance.Device.FirmwareFileExtension.ToUpper())
                    {
                        MessageBox.Show(this, "The selected file is not a bootloader file!", "Wrong file format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        proceed = false;
                    }
                    else
                    {
                        // Only the file's Name is used from here on, as the validator's last
                        // argument.
                        var file = new FileInfo(openFileDialog.FileName);

                        // In admin mode, both the bootloader-shape test and the validator are
                        // skipped, and proceed stays true.
                        if (!_adminMode)
                        {
                            // Before the file is checked, the current firmware string is tested
                            // for the bootloader shape. It matches either eight characters whose
                            // first two are not "00" and whose last two are "00", followed by a
                            // dot, or eight zeros followed by a dot. So "12345600.x" and
                            // "00000000.x" match, "00345600.x" does not, and an empty string does
                            // not. On a match the validator is skipped and the user only confirms.
                            if (Regex.IsMatch(CurrentFirmwareHex, "^((?!00).{6}00\\..*|0{8}\\..*)$"))
                            {
                                proceed = MessageBox.Show(this, "Update validation not possible since the device is running on bootloader. Are you sure to proceed with the update?", "Update validation", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
                            }
                            else
                            {
                                // The validator is given only the file name, without its
                                // directory. This means the naming of the bootloader file decides
                                // its outcome.
                                switch (_updateValidator.ValidateBootloader(CurrentVid, CurrentPid, CurrentFirmwareHex, file.Name))
                                {
                                    case ValidationResult.Valid:
                                        proceed = true;
                                        break;

                                    case ValidationResult.NotValid:
                                        MessageBox.Show(this, "The selected bootloader is not valid for this device!", "Update validation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        proceed = false;
                                        break;

                                    // NotDefined leaves the decision to the user. Answering No
                                    // cancels the update.
                                    case ValidationResult.NotDefined:
                                        proceed = MessageBox.Show(this, "The selected bootloader cannot be validated. Are you sure to proceed with the update?", "Update validation", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
                                        break;
                                }
                            }
                        }
                    }

                    // A ValidationResult outside the three handled cases leaves proceed at its
                    // initial value of true.
                    if (proceed)
                    {
                        // The whole file is read into memory before the in-progress flag is set.
                        var fs = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read);
                        var fileBootloader = new byte[fs.Length];
                        int numBytesToRead = Convert.ToInt32(fs.Length);
                        fs.Read(fileBootloader, 0, numBytesToRead);
                        fs.Close();

                        // The flag is set before UpdateGui so the buttons are disabled before the
                        // transfer starts.
                        _updateInProgress = true;
                        UpdateGui();
                        // A true return leaves _updateInProgress set until
                        // Device_BootloaderUpdateFinished clears it.
                        if (!MainController.Instance.SetBootloader(fileBootloader))
                        {
                            _updateInProgress = false;
                            UpdateGui();
                        }
                    }
                }
                else
                {
                    // The dialog was cancelled, so UpdateGui only re-applies the current state.
                    UpdateGui();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from reading the file or starting the update,
                // clears the flag, so the actions become usable again.
                _updateInProgress = false;
                UpdateGui();
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Writes the picker's current value to the device clock. On failure a dialog shows the
        /// exception message.
        /// </summary>
        private void BtnDeviceSetClock_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            // The device is set to the picker's value, which is the PC time when "system time" is
            // checked. The cast fails for devices that are not a PageScanDevice, and the catch
            // shows that error.
            try
            {
                ((PageScanDevice)MainController.Instance.Device).SetDeviceClock(dtpDeviceClock.Value);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                MessageBox.Show(this, "Setting device clock failed with error:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Loads a configuration file, checks it unless admin mode is on, and hands its bytes to
        /// the controller.
        /// </summary>
        private void BtnDeviceSetConfig_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // The dialog starts in ConfigSaveDirectory, the folder Get Config last saved to,
                // rather than ConfigOpenDirectory, which Compare Config uses.
                var openFileDialog = new OpenFileDialog { InitialDirectory = Settings.Default.ConfigSaveDirectory, Filter = "Configuration files | *." + MainController.Instance.Device.ConfigurationFileExtension };
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    Settings.Default.ConfigSaveDirectory = Path.GetDirectoryName(openFileDialog.FileName);

                    var proceed = true;
                    // Both sides are upper-cased before comparing, so this extension check ignores
                    // case, like the firmware check.
                    if (Path.GetExtension(openFileDialog.FileName).ToUpper() != "." + MainController.Instance.Device.ConfigurationFileExtension.ToUpper())
                    {
                        MessageBox.Show(this, "The selected file is not a configuration file!", "Wrong file format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        proceed = false;
                    }
                    else
                    {
                        var file = new FileInfo(openFileDialog.FileName);

                        if (!_adminMode)
                        {
                            // This is the same bootloader-shape test as for bootloader files. When
                            // it matches, neither the format check nor the compatibility check
                            // runs.
                            if (Regex.IsMatch(CurrentFirmwareHex, "^((?!00).{6}00\\..*|0{8}\\..*)$"))
                            {
                                proceed = MessageBox.Show(this, "Update validation not possible since the device is running on bootloader. Are you sure to proceed with the update?", "Update validation", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
                            }
                            else
                            {
                                // The file format is checked only when the device reports it can
                                // validate configuration files. The format check gets the full
                                // path, while the compatibility check below gets only the file
                                // name.
                                if (!MainController.Instance.Device.CanValidateConfigurationFile || _updateValidator.ValidateConfigFileFormat(file.ToString()) == ValidationResult.Valid)
                                {
                                    // The validator decides from VID, PID, firmware and the file
                                    // name alone; the file contents are not read for this step.
                                    switch (_updateValidator.ValidateConfig(CurrentVid, CurrentPid, CurrentFirmwareHex, file.Name))
                                    {
                                        case ValidationResult.Valid:
                                            proceed = true;
                                            break;

                                        case ValidationResult.NotValid:
                                            MessageBox.Show(this, "The selected configuration is not valid for this device!", "Update validation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            proceed = false;
                                            break;

                                        // NotDefined puts a Yes/No question to the user, and
                                        // proceed takes the answer.
                                        case ValidationResult.NotDefined:
                                            proceed = MessageBox.Show(this, "The selected configuration cannot be validated. Are you sure to proceed with the update?", "Update validation", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
                                            break;
                                    }
                                }
                                else
                                {
                                    // This is reached when the device can validate configuration
                                    // files and the format check returns anything other than
                                    // Valid.
                                    MessageBox.Show(this, "The selected configuration file does not correspond to the correct format!", "Update validation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    proceed = false;
                                }
                            }
                        }
                    }

                    if (proceed)
                    {
                        var fs = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read);
                        var fileConfig = new byte[fs.Length];
                        int numBytesToRead = Convert.ToInt32(fs.Length);
                        fs.Read(fileConfig, 0, numBytesToRead);
                        fs.Close();

                        // As with firmware, the flag is set and the buttons are disabled before
                        // the controller call.
                        _updateInProgress = true;
                        UpdateGui();
                        // A true return means the transfer started, and
                        // Device_ConfigUpdateFinished clears the flag later.
                        if (!MainController.Instance.SetConfig(fileConfig))
                        {
                            _updateInProgress = false;
                            UpdateGui();
                        }
                    }
                }
                else
                {
                    UpdateGui();
                }
            }
            catch (Exception ex)
            {
                _updateInProgress = false;
                UpdateGui();
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Loads a firmware file and starts either a streamed or a byte-array update, depending on
        /// what the device supports.
        /// </summary>
        private void BtnDeviceSetFw_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                var openFileDialog = new OpenFileDialog { InitialDirectory = Settings.Default.FirmwareOpenDirectory, Filter = "Firmware files | *." + MainController.Instance.Device.FirmwareFileExtension };
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    Settings.Default.FirmwareOpenDirectory = Path.GetDirectoryName(openFileDialog.FileName);

                    var proceed = true;
                    if (Path.GetExtension(openFileDialog.FileName).ToUpper() != "." + MainController.Instance.Device.FirmwareFileExtension.ToUpper())
                    {
                        MessageBox.Show(this, "The selected file is not a firmware file!", "Wrong file format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        proceed = false;
                    }
                    else
                    {
                        var file = new FileInfo(openFileDialog.FileName);

                        if (!_adminMode)
                        {
                            // This is the same bootloader-shape test as for bootloader files. When
                            // it matches, the firmware is not validated and only the user's
                            // confirmation is asked.
                            if (Regex.IsMatch(CurrentFirmwareHex, "^((?!00).{6}00\\..*|0{8}\\..*)$"))
                            {
                                proceed = MessageBox.Show(this, "Update validation not possible since the device is running on bootloader. Are you sure to proceed with the update?", "Update validation", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
                            }
                            else
                            {
                                // The validator is given only the file name, without its
                                // directory, as with bootloader and configuration files.
                                switch (_updateValidator.ValidateFirmware(CurrentVid, CurrentPid, CurrentFirmwareHex, file.Name))
                                {
                                    case ValidationResult.Valid:
                                        proceed = true;
                                        break;

                                    case ValidationResult.NotValid:
                                        MessageBox.Show(this, "The selected firmware is not valid for this device!", "Update validation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        proceed = false;
                                        break;

                                    case ValidationResult.NotDefined:
                                        proceed = MessageBox.Show(this, "The selected firmware cannot be validated. Are you sure to proceed with the update?", "Update validation", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
                                        break;
                                }
                            }
                        }
                    }

                    if (proceed)
                    {
                        // The file is opened before the branch, because the stream branch hands
                        // this stream on instead of reading it here.
                        var fs = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read);
                        // Setting the flag before UpdateGui disables all actions for the whole
                        // transfer. The matching finished handler clears it again.
                        _updateInProgress = true;
                        UpdateGui();
                        // The open stream is passed to SetFirmwareStream and is not closed in this
                        // method. In the byte-array branch the file is read fully and closed
                        // before sending.
                        if (MainController.Instance.Device.SupportsFirmwareStreamUpdate)
                        {
                            // A false return from SetFirmwareStream means no update started, so
                            // the flag is cleared.
                            if (!MainController.Instance.SetFirmwareStream(fs))
                            {
                                _updateInProgress = false;
                                UpdateGui();
                            }
                        }
                        else
                        {
                            // The buffer is sized from the stream length, as in the other set
                            // handlers.
                            var fileFirmware = new byte[fs.Length];
                            int numBytesToRead = Convert.ToInt32(fs.Length);
                            fs.Read(fileFirmware, 0, numBytesToRead);
                            fs.Close();
                            // A false return means the update did not start, so the in-progress
                            // flag is cleared again.
                            if (!MainController.Instance.SetFirmware(fileFirmware))
                            {
                                _updateInProgress = false;
                                UpdateGui();
                            }
                        }
                    }
                }
                else
                {
                    UpdateGui();
                }
            }
            catch (Exception ex)
            {
                _updateInProgress = false;
                UpdateGui();
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Sends a licence file's text to the device. _updateInProgress is not set here, so the
        /// other actions stay enabled while the licence is sent.
        /// </summary>
        private void BtnDeviceSetLicense_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // No InitialDirectory is set and no folder is remembered, unlike the firmware and
                // config dialogs.
                var openFileDialog = new OpenFileDialog { Filter = "License files | *." + MainController.Instance.Device.LicenseFileExtension };
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // With _updateInProgress unchanged, this call does not disable any action.
                    UpdateGui();

                    // The whole file is read as text and passed on unchanged; no extension or
                    // format check is done here.
                    Stream myStream = openFileDialog.OpenFile();
                    string licenseString = string.Empty;
                    using (var reader = new StreamReader(myStream))
                    {
                        licenseString = reader.ReadToEnd();
                    }

                    // A false return means the licence was not sent, so the buttons are refreshed.
                    if (!MainController.Instance.SetLicense(licenseString))
                    {
                        UpdateGui();
                    }
                }
                else
                {
                    UpdateGui();
                }
            }
            catch (Exception ex)
            {
                UpdateGui();
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Shows, in a modal window, the licence GUIDs read through the controller.
        /// </summary>
        private void BtnDeviceShowLicense_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                Guid[] guids = MainController.Instance.GetLicenseGuids();
                var lw = new LicenseWindow(guids);
                // ShowDialog blocks this handler until the licence window is closed. No owner is
                // passed.
                lw.ShowDialog();
            }
            catch (Exception ex)
            {
                UpdateGui();
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Reads the volume on demand and selects it in the combo box.
        /// </summary>
        private void BtnGetBuzzerVolume_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                BuzzerVolume volume = MainController.Instance.Device.GetBuzzerVolume();
                // A None result leaves the current selection as it is, because None has no entry
                // in the list.
                if (volume != BuzzerVolume.None)
                {
                    cbBuzzerVolume.SelectedValue = volume;
                }
            }
            catch (Exception ex)
            {
                UpdateGui();
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Restores the RFID configuration from a default embedded in the executable, chosen by the
        /// device's production ID.
        /// </summary>
        private void BtnRfidResetConfig_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                var proceed = true;
                // This empty document is replaced by the default loaded below.
                var rfidDefaultConfig = new XDocument();
                // This relative schema path is resolved against the current directory, as in the
                // set-config handler.
                var reader = new XmlTextReader("Model\\RfidConfig.xsd");
                // With no validation handler, a schema error surfaces as an exception and ends in
                // the catch below.
                XmlSchema schema = XmlSchema.Read(reader, null);
                reader.Close();
                // The default file is chosen by looking up the device's production ID. The button
                // is shown only when the table has that key, as set on connect. An unknown ID
                // throws here, and the catch below handles it.
                string resourceName = "DeviceUpdater.Resources.RfidConfig_" + MainController.Instance._rfidConfigTable[MainController.Instance.Device.ProdId] + ".xml";
                // GetManifestResourceStream returns null when no resource carries that name.
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                var rfidReader = new XmlTextReader(stream);
                rfidDefaultConfig = XDocument.Load(rfidReader);

                if (!rfidDefaultConfig.Validate(schema))
                {
                    MessageBox.Show(this, "The selected file does not contain valid RFID configuration data!", "Invalid RFID configuration file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    proceed = false;
                }

                // The user is asked only when the default passed the schema check.
                proceed = proceed && MessageBox.Show(this, "The RFID configuration will be reset to factory defaults. Continue?", "RFID configuration reset", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;

                if (proceed)
                {
                    // UpdateGui runs before sending, but _updateInProgress is not set, so the
                    // actions stay enabled during the RFID transfer.
                    UpdateGui();
                    // The outcome is reported through Instance_RfidConfigUpdateFinished, which was
                    // subscribed on connect.
                    MainController.Instance.SetRfidConfig(rfidDefaultConfig);
                }
            }
            catch (Exception ex)
            {
                UpdateGui();
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Loads an RFID configuration XML file chosen by the user, checks it against the schema,
        /// and sends it through the controller.
        /// </summary>
        private void BtnRfidSetConfig_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                var proceed = true;
                var rfidConfig = new XDocument();
                // This relative path is resolved against the process's current directory, not the
                // executable's folder.
                var reader = new XmlTextReader("Model\\RfidConfig.xsd");
                XmlSchema schema = XmlSchema.Read(reader, null);
                reader.Close();
                // No InitialDirectory is set, so no folder is remembered for RFID files.
                var openFileDialog = new OpenFileDialog { Filter = "Configuration files | *.xml" };

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // This comparison is case-sensitive, so a file ending in ".XML" is rejected.
                    if (Path.GetExtension(openFileDialog.FileName) != ".xml")
                    {
                        MessageBox.Show(this, "The selected file is not a configuration file!", "Wrong file format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        proceed = false;
                    }
                    else
                    {
                        var rfidFile = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read);
                        var rfidReader = new XmlTextReader(rfidFile);
                        // Setting XmlResolver to null stops the reader from resolving external
                        // DTDs or entities referenced by the chosen file.
                        rfidReader.XmlResolver = null;
                        // Malformed XML makes Load throw, and the catch below logs that error.
                        rfidConfig = XDocument.Load(rfidReader);
                        // Closing the reader closes the file as well.
                        rfidReader.Close();
                        // The schema loaded at the top of this handler decides whether the file is
                        // sent.
                        if (!rfidConfig.Validate(schema))
                        {
                            MessageBox.Show(this, "The selected file does not contain valid RFID configuration data!", "Invalid RFID configuration file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            proceed = false;
                        }
                    }

                    if (proceed)
                    {
                        UpdateGui();
                        // The result comes back through Instance_RfidConfigUpdateFinished.
                        MainController.Instance.SetRfidConfig(rfidConfig);
                    }
                }
                else
                {
                    UpdateGui();
                }
            }
            catch (Exception ex)
            {
                UpdateGui();
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Switches the smart card reader into maintenance mode after a warning dialog.
        /// </summary>
        private void BtnScrGoToMaintenance_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // Maintenance mode is requested only after explicit confirmation. Switching back
                // to PCSC below needs none.
                if (MessageBox.Show(this, "This will cause the smart card reader to switch to maintenance mode.\nA new USB drive will appear in windows explorer, allowing manual firmware and configuration updates.\n\nWarning:\nImproper manual updates may damage the smart card reader!\n\nAre you sure to proceed?", "Switching to maintenance mode", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // true selects maintenance mode. BtnScrGotoPcsc_Click passes false to select
                    // PCSC.
                    MainController.Instance.Device.SwitchScrMode(true);
                    // Feedback goes through the controller's GuiMessage rather than through a
                    // MessageBox owned by this form.
                    MainController.Instance.GuiMessage("Initiated smart card reader to switch to maintenance mode.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                MainController.Instance.GuiMessage("Error during switching smart card reader to maintenance mode:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        private void BtnScrGotoPcsc_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // false selects PCSC mode, and no confirmation is asked first.
                MainController.Instance.Device.SwitchScrMode(false);
                MainController.Instance.GuiMessage("Initiated smart card reader to switch to PCSC mode.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                MainController.Instance.GuiMessage("Error during switching smart card reader to PCSC mode:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Sends the volume selected in the combo box to the device. Because ValueMember is Value,
        /// SelectedValue holds the enum itself.
        /// </summary>
        private void BtnSetBuzzerVolume_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // The cast assumes an item is selected; with none selected, SelectedValue is null
                // and the unboxing throws.
                MainController.Instance.Device.SetBuzzerVolume((BuzzerVolume)cbBuzzerVolume.SelectedValue);
            }
            catch (Exception ex)
            {
                UpdateGui();
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Sends a PGM font file to the device through the controller.
        /// </summary>
        private void BtnSetDisplayFont_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // No InitialDirectory is set, so no folder is remembered for fonts.
                var openFileDialog = new OpenFileDialog { Filter = "PGM files | *.pgm" };
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // This is a case-sensitive extension check, so ".PGM" is rejected.
                    if (Path.GetExtension(openFileDialog.FileName) != ".pgm")
                    {
                        MessageBox.Show(this, "The selected file is not a PGM file!", "Wrong file format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        // The path is passed, not the file contents, and the bool result chooses
                        // between the success and the failure dialog.
                        if (MainController.Instance.SetFont(openFileDialog.FileName))
                        {
                            // The new font takes effect only after the device is rebooted.
                            MessageBox.Show(this, "Font setting successful!\r\n\r\nFont change will be active after rebooting the device.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            MessageBox.Show(this, "Setting font failed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Stores a BMP file at the selected image number. This handler has no try/catch and no
        /// logging.
        /// </summary>
        private void BtnStoreDisplayImage_Click(object sender, EventArgs e)
        {
            // This uses the same 1..128 to bitmap/slot mapping as deleting and showing. Image 1 is
            // (0, 0), and image 33 is (1, 0).
            var bitmapIndex = ((int)nudDisplayImage.Value - 1) / 32;
            var subIndex = ((int)nudDisplayImage.Value - 1) % 32;

            var openFileDialog = new OpenFileDialog { Filter = "Bitmap Files (*.bmp)|*.bmp", Title = "Select bitmap file" };
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // This is a case-sensitive extension check, so ".BMP" is rejected.
                if (Path.GetExtension(openFileDialog.FileName) != ".bmp")
                {
                    MessageBox.Show(this, "The selected file is not a BMP file!", "Wrong file format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // When the extension check fails, the handler returns before any controller
                    // call.
                    return;
                }

                // The file name is passed on, and a false return is reported as a failure.
                if (MainController.Instance.StoreDisplayImage(openFileDialog.FileName, bitmapIndex, subIndex))
                {
                    MessageBox.Show(this, "Image stored!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(this, "Storing image failed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Shows on the device display the image stored at the selected number.
        /// </summary>
        private void BtnUseDisplayImage_Click(object sender, EventArgs e)
        {
            // This uses the same mapping as store and delete. It must stay identical, or an image
            // is shown from a different slot than the one it was stored in.
            var bitmapIndex = ((int)nudDisplayImage.Value - 1) / 32;
            var subIndex = ((int)nudDisplayImage.Value - 1) % 32;

            // No message reports the outcome, and this handler has no error handling.
            MainController.Instance.Device.UseDisplayImage(bitmapIndex, subIndex);
        }

        /// <summary>
        /// This also runs when code changes Checked, as Device_ConnectionChanged and
        /// BtnDeviceGetClock_Click do.
        /// </summary>
        private void CbDeviceClockSystem_CheckedChanged(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // When checked, the picker jumps to the current time and then follows it every 500
                // ms. When unchecked, it stays editable and fixed.
                if (cbDeviceClockSystem.Checked)
                {
                    // The picker is set before the timer is enabled, so it is current at once
                    // rather than after the first tick.
                    dtpDeviceClock.Value = DateTime.Now;
                }
                _clockTimer.Enabled = cbDeviceClockSystem.Checked;
                // The picker can be edited only while the box is unchecked.
                dtpDeviceClock.Enabled = !cbDeviceClockSystem.Checked;
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Saves the settings as the window closes. The close itself is not cancelled here.
        /// </summary>
        private void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            // Saving here keeps the remembered dialog folders between sessions, because the
            // handlers above only change them in memory.
            Settings.Default.Save();

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Toggles admin mode when the logo is double-clicked with Shift held.
        /// </summary>
        private void PbLogo_DoubleClick(object sender, EventArgs e)
        {
            // The check requires Shift alone to be held. Turning the compatibility checks off asks
            // for confirmation, while turning them back on does not.
            if (ModifierKeys == Keys.Shift && (_adminMode || (!_adminMode && MessageBox.Show(this, "You are about to deactivate all compatibility checks.\r\nLoading incompatible firmware, configuration or boot loader files to a device can possibly corrupt the device irreparably!\r\n\r\nAre you sure to proceed?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)))
            {
                // Admin mode skips every validator call, and it also gates the bootloader and SCR
                // mode buttons in UpdateGui.
                _adminMode = !_adminMode;
                // UpdateGui runs at once, so the bootloader and SCR mode buttons follow the new
                // mode without waiting for another event.
                UpdateGui();
                // The message reports the state after the toggle.
                MessageBox.Show(this, "Compatibility checks " + (_adminMode ? "deactivated" : "activated"), "Compatibility checks", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void PbTitle_DoubleClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Connects or disconnects, depending on which action the connection item's tooltip
        /// currently offers.
        /// </summary>
        private void TsmiConnection_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // The tooltip text doubles as the connection state. It must match the strings set
                // in Device_ConnectionChanged exactly, or this button only ever disconnects.
                if (tsmiConnection.ToolTipText == "Connect Device")
                {
                    // A value of -1 switches the bar to marquee, because the scan has no
                    // measurable progress. Both menu items stay disabled until the connection
                    // handler runs UpdateGui.
                    SetStatusInfo("Searching for devices...", -1);
                    tsmiExecDup.Enabled = false;
                    tsmiConnection.Enabled = false;
                    // The result arrives as DeviceConnectionChanged, whose handler sets the
                    // connection item's Enabled state again.
                    MainController.Instance.ScanAndConnect();
                }
                else
                {
                    MainController.Instance.Disconnect();
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Runs a device update package file through the controller.
        /// </summary>
        private void TsmiExecDup_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // No InitialDirectory is set, so no folder is remembered for package files.
                var openFileDialog = new OpenFileDialog { Filter = "Zentrava device update package files | *.dup" };
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // This is a case-sensitive extension check, so ".DUP" is rejected.
                    if (Path.GetExtension(openFileDialog.FileName) != ".dup")
                    {
                        MessageBox.Show(this, "The selected file is not a DUP file!", "Wrong file format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        // While DeviceUpdatePackageHandlingProgress is true, the finished handlers
                        // in this form skip their dialogs. MainController_UpdatePackageFinished
                        // re-enables the menu items at the end.
                        MainController.Instance.ExecDup(openFileDialog.FileName);
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateGui();
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Loads a barcode reader firmware file and hands its bytes to the controller.
        /// </summary>
        private void btnDeviceSetBcrFw_Click(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // The dialog starts in BarcodeFirmwareOpenDirectory, which is remembered
                // separately from the main firmware folder.
                var openFileDialog = new OpenFileDialog { InitialDirectory = Settings.Default.BarcodeFirmwareOpenDirectory, Filter = "Barcode Firmware files | *." + MainController.Instance.Device.BarcodeFirmwareFileExtension };
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    Settings.Default.BarcodeFirmwareOpenDirectory = Path.GetDirectoryName(openFileDialog.FileName);

                    var proceed = true;
                    // The barcode firmware is checked only by its extension; no compatibility
                    // validation runs, even when admin mode is off.
                    if (Path.GetExtension(openFileDialog.FileName).ToUpper() != "." + MainController.Instance.Device.BarcodeFirmwareFileExtension.ToUpper())
                    {
                        MessageBox.Show(this, "The selected file is not a barcode firmware file!", "Wrong file format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        proceed = false;
                    }

                    if (proceed)
                    {
                        var fs = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read);
                        // Unlike the other set handlers, this one sets the flag and disables the
                        // buttons before the file is read.
                        _updateInProgress = true;
                        UpdateGui();
                        var fileFirmware = new byte[fs.Length];
                        int numBytesToRead = Convert.ToInt32(fs.Length);
                        fs.Read(fileFirmware, 0, numBytesToRead);
                        fs.Close();
                        // A false return means the transfer did not start, so the buttons are
                        // refreshed.
                        if (!MainController.Instance.SetBarcodeFirmware(fileFirmware))
                        {
                            _updateInProgress = false;
                            UpdateGui();
                        }
                    }
                }
                else
                {
                    UpdateGui();
                }
            }
            catch (Exception ex)
            {
                _updateInProgress = false;
                UpdateGui();
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        #endregion event_handler

        /// <summary>
        /// This hides the bar and resets it to an empty block style, so a later progress call
        /// starts from 0.
        /// </summary>
        public void SetStatusInfo(string StatusText)
        {
            // The three overloads wrap their work in UIThread, so both the controller event
            // handlers and the button handlers call them the same way.
            this.UIThread(() =>
            {
                SuspendLayout();
                tsslStatus.Text = StatusText;
                tspbProgress.Visible = false;
                tspbProgress.Style = ProgressBarStyle.Blocks;
                tspbProgress.Value = 0;
                ResumeLayout();
            });
        }

        public void SetStatusInfo(string StatusText, int ProgressValue)
        {
            this.UIThread(() =>
            {
                SuspendLayout();
                tsslStatus.Text = StatusText;
                tspbProgress.Visible = true;
                // Values above 100 are clamped, and -1 selects marquee. Any other value must
                // already be in 0..100, because the progress bar throws on values outside its
                // range.
                if (ProgressValue > 100)
                {
                    // For example, 130 becomes 100 and is drawn as a full bar.
                    ProgressValue = 100;
                }
                if (ProgressValue == -1)
                {
                    // Marquee leaves Value untouched; only the style changes.
                    tspbProgress.Style = ProgressBarStyle.Marquee;
                }
                else
                {
                    tspbProgress.Style = ProgressBarStyle.Blocks;
                    // For example, 40 gives a bar 40 percent full in block style, on the default
                    // 0..100 scale.
                    tspbProgress.Value = ProgressValue;
                }
                ResumeLayout();
            });
        }

        /// <summary>
        /// Unlike the overload with text, this one does not clamp, so callers must pass 0..100 or
        /// -1.
        /// </summary>
        public void SetStatusInfo(int ProgressValue)
        {
            // This is for cases where only the bar changes. The status text is left as it is.
            this.UIThread(() =>
            {
                SuspendLayout();
                tspbProgress.Visible = true;

                if (ProgressValue == -1)
                {
                    tspbProgress.Style = ProgressBarStyle.Marquee;
                }
                else
                {
                    tspbProgress.Style = ProgressBarStyle.Blocks;
                    tspbProgress.Value = ProgressValue;
                }
                ResumeLayout();
            });
        }

        /// <summary>
        /// Each action is enabled only when a device is connected, no package is running, and no
        /// single update is in progress.
        /// </summary>
        internal void UpdateGui()
        {
            // Device is checked for null first, so Connected is not read before any device exists.
            bool connected = MainController.Instance.Device != null && MainController.Instance.Device.Connected;
            // The flag is read once, so every control below uses the same snapshot of the package
            // state.
            bool updatePackageHandlingProgress = MainController.Instance.DeviceUpdatePackageHandlingProgress;

            // The connection item ignores the connected state. It offers connect or disconnect
            // unless a package or an update is running.
            tsmiConnection.Enabled = !updatePackageHandlingProgress && !_updateInProgress;
            // Packages can only be started while no device is connected.
            tsmiExecDup.Enabled = !connected && !updatePackageHandlingProgress && !_updateInProgress;
            // For example, connected, no package and no update give true. Starting a firmware
            // update sets _updateInProgress and turns this button and the other actions off.
            btnDeviceSetFw.Enabled = connected && !updatePackageHandlingProgress && !_updateInProgress;
            btnDeviceReboot.Enabled = connected && !updatePackageHandlingProgress && !_updateInProgress;
            btnDeviceSetConfig.Enabled = connected && !updatePackageHandlingProgress && !_updateInProgress;
            btnDeviceGetConfig.Enabled = connected && !updatePackageHandlingProgress && !_updateInProgress;
            btnDeviceCompareConfig.Enabled = connected && !updatePackageHandlingProgress && !_updateInProgress;
            // The bootloader and SCR mode buttons additionally require admin mode.
            btnDeviceSetBootloader.Enabled = connected && !updatePackageHandlingProgress && _adminMode && !_updateInProgress;
            btnScrGoToMaintenance.Enabled = connected && !updatePackageHandlingProgress && _adminMode && !_updateInProgress;
            btnScrGotoPcsc.Enabled = connected && !updatePackageHandlingProgress && _adminMode && !_updateInProgress;
            // Disabling a table panel disables the controls inside it, so a whole optional page is
            // switched with one assignment.
            tlpDeviceActionsDisplay.Enabled = connected && !updatePackageHandlingProgress && !_updateInProgress;
            tlpDeviceActionClock.Enabled = connected && !updatePackageHandlingProgress && !_updateInProgress;
            tlpDeviceActionRfid.Enabled = connected && !updatePackageHandlingProgress && !_updateInProgress;
            tlpDeviceActionLicense.Enabled = connected && !updatePackageHandlingProgress && !_updateInProgress;
            tlpDeviceActionBcr.Enabled = connected && !updatePackageHandlingProgress && !_updateInProgress;
            tlpDeviceActionBuzzer.Enabled = connected && !updatePackageHandlingProgress && !_updateInProgress;
            // Visibility is refreshed only while connected, so a disconnected form keeps the
            // layout of the last device.
            if (connected)
            {
                // Get and Compare share SupportsConfigGet, because both read the configuration
                // from the device.
                btnDeviceGetConfig.Visible = MainController.Instance.Device.SupportsConfigGet;
                btnDeviceCompareConfig.Visible = MainController.Instance.Device.SupportsConfigGet;
                btnDeviceSetConfig.Visible = MainController.Instance.Device.SupportsConfigSet;
                // The button is visible when either firmware path is supported.
                // BtnDeviceSetFw_Click picks the path when it runs.
                btnDeviceSetFw.Visible = MainController.Instance.Device.SupportsFirmware || MainController.Instance.Device.SupportsFirmwareStreamUpdate;
                btnDeviceReboot.Visible = MainController.Instance.Device.SupportsReboot;
                btnDeviceSetBootloader.Visible = MainController.Instance.Device.SupportsBootloader;
                btnScrGoToMaintenance.Visible = MainController.Instance.Device.SupportsScrMaintenance;
                btnScrGotoPcsc.Visible = MainController.Instance.Device.SupportsScrMaintenance;

                // The serial row needs both EEPROM support and a serial number, while the
                // production ID row below needs EEPROM support alone.
                lblDeviceSerialNo.Visible = MainController.Instance.Device.SupportsEeprom && MainController.Instance.Device.HasSerialNumber;
                txtDeviceSerialNo.Visible = MainController.Instance.Device.SupportsEeprom && MainController.Instance.Device.HasSerialNumber;
                lblDeviceProdId.Visible = MainController.Instance.Device.SupportsEeprom;
                txtDeviceProdId.Visible = MainController.Instance.Device.SupportsEeprom;
                lblDeviceBcrFwVersion.Visible = MainController.Instance.Device.SupportsBarcodeFirmwareUpdate;
                txtDeviceBcrFwVersion.Visible = MainController.Instance.Device.SupportsBarcodeFirmwareUpdate;
            }
        }

        /// <summary>
        /// Empties each device information label. Device_ConnectionChanged calls it on disconnect.
        /// </summary>
        private void ClearDeviceInfo()
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
            }

            try
            {
                // CurrentFirmwareHex is cleared together with the labels, so validation cannot run
                // against the previous device's values.
                txtDeviceVid.Text = "";
                txtDevicePid.Text = "";
                txtDeviceType.Text = "";
                CurrentFirmwareHex = "";
                txtDeviceFwVersion.Text = "";
                txtDeviceFwCompileDate.Text = "";
                txtDeviceSerialNo.Text = "";
                txtDeviceProdId.Text = "";
                txtDeviceBcrFwVersion.Text = "";
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Fills the labels from the controller's Device. An exception part-way is logged, and the
        /// labels written before it keep their new values.
        /// </summary>
        private void ShowDeviceInfo()
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
            }

            try
            {
                // The IDs are formatted as upper-case hex padded to four digits. For example,
                // 0x2B2 is shown as "0x02B2". CurrentVid and CurrentPid read these label texts
                // back, so they carry the "0x" prefix.
                txtDeviceVid.Text = "0x" + $"{MainController.Instance.Device.Vid:X}".PadLeft(4, '0');
                txtDevicePid.Text = "0x" + $"{MainController.Instance.Device.Pid:X}".PadLeft(4, '0');
                // A major and minor both equal to "00000000" are treated as having no firmware,
                // and both fields are left empty.
                if (MainController.Instance.Device.FirmwareMajor != "00000000" || MainController.Instance.Device.FirmwareMinor != "00000000")
                {
                    // The hex parts joined with a dot form the string that the bootloader-shape
                    // pattern and the validator read.
                    CurrentFirmwareHex = MainController.Instance.Device.FirmwareMajorHex + "." + MainController.Instance.Device.FirmwareMinorHex;
                    // The displayed version joins FirmwareMajor and FirmwareMinor with a dot.
                    // CurrentFirmware returns this text.
                    txtDeviceFwVersion.Text = MainController.Instance.Device.FirmwareMajor + "." + MainController.Instance.Device.FirmwareMinor;
                }
                else
                {
                    CurrentFirmwareHex = "";
                    txtDeviceFwVersion.Text = "";
                }
                // The compile date is shown as the device reports it, with no formatting here.
                txtDeviceFwCompileDate.Text = MainController.Instance.Device.FirmwareCompileDateTime;
                // This must run after the VID, PID and firmware fields are filled, because the
                // type name is looked up from those values.
                txtDeviceType.Text = _updateValidator.GetDeviceTypeName(CurrentVid, CurrentPid, CurrentFirmwareHex);
                txtDeviceSerialNo.Text = MainController.Instance.Device.SerialNo;
                txtDeviceProdId.Text = MainController.Instance.Device.ProdId;
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }

            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        #endregion methods

        #region designer

        /// <summary>
        /// Creates and lays out the controls, wires the click, double-click, checked-changed and
        /// closing handlers, and sets the starting states the rest of the code relies on. The
        /// firmware, config, bootloader, reboot and compare buttons start disabled. The system-time
        /// box starts checked with the picker disabled. The progress bar starts hidden, and the
        /// connection item's tooltip starts as "Connect Device".
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(Main));
            tlpMain = new TableLayoutPanel();
            pnlHead = new Panel();
            pbTitle = new PictureBox();
            pbLogo = new PictureBox();
            gbDeviceInformation = new GroupBox();
            tlpDeviceInformation = new TableLayoutPanel();
            txtDeviceBcrFwVersion = new Label();
            lblDeviceBcrFwVersion = new Label();
            txtDeviceProdId = new Label();
            lblDeviceProdId = new Label();
            txtDeviceSerialNo = new Label();
            lblDeviceSerialNo = new Label();
            txtDeviceFwCompileDate = new Label();
            txtDeviceFwVersion = new Label();
            txtDevicePid = new Label();
            txtDeviceVid = new Label();
            lblDeviceType = new Label();
            lblDeviceFwCompileDate = new Label();
            lblDeviceFwVersion = new Label();
            lblDevicePid = new Label();
            lblDeviceVid = new Label();
            txtDeviceType = new Label();
            gbDeviceActions = new GroupBox();
            tcDeviceActions = new TabControl();
            tpDeviceActionsCommon = new TabPage();
            tlpDeviceActions = new TableLayoutPanel();
            btnDeviceReboot = new Button();
            btnDeviceCompareConfig = new Button();
            btnDeviceSetBootloader = new Button();
            btnDeviceGetConfig = new Button();
            btnDeviceSetConfig = new Button();
            btnDeviceSetFw = new Button();
            tpDisplay = new TabPage();
            tlpDeviceActionsDisplay = new TableLayoutPanel();
            lblDisplayImagePage = new Label();
            btnSetDisplayFont = new Button();
            btnShowDisplayImage = new Button();
            btnStoreDisplayImage = new Button();
            btnDeleteDisplayImage = new Button();
            nudDisplayImage = new NumericUpDown();
            tpDeviceClock = new TabPage();
            tlpDeviceActionClock = new TableLayoutPanel();
            btnDeviceGetClock = new Button();
            btnDeviceSetClock = new Button();
            cbDeviceClockSystem = new CheckBox();
            dtpDeviceClock = new DateTimePicker();
            tpRfidReader = new TabPage();
            tlpDeviceActionRfid = new TableLayoutPanel();
            btnRfidResetConfig = new Button();
            btnRfidSetConfig = new Button();
            tpScr = new TabPage();
            tlpDeviceActionScr = new TableLayoutPanel();
            btnScrGotoPcsc = new Button();
            btnScrGoToMaintenance = new Button();
            tpBuzzer = new TabPage();
            tlpDeviceActionBuzzer = new TableLayoutPanel();
            btnGetBuzzerVolume = new Button();
            btnSetBuzzerVolume = new Button();
            lblBuzzerVolume = new Label();
            cbBuzzerVolume = new ComboBox();
            tpLicense = new TabPage();
            tlpDeviceActionLicense = new TableLayoutPanel();
            btnDeviceSetLicense = new Button();
            btnDeviceShowLicense = new Button();
            tpBcr = new TabPage();
            tlpDeviceActionBcr = new TableLayoutPanel();
            btnDeviceSetBcrFw = new Button();
            msMain = new MenuStrip();
            tsmiConnection = new ToolStripMenuItem();
            tsmiExecDup = new ToolStripMenuItem();
            ssStatus = new StatusStrip();
            tsslStatus = new ToolStripStatusLabel();
            tsslSpace = new ToolStripStatusLabel();
            tspbProgress = new ToolStripProgressBar();
            toolTip = new ToolTip(components);
            tlpMain.SuspendLayout();
            pnlHead.SuspendLayout();
            ((ISupportInitialize)pbTitle).BeginInit();
            ((ISupportInitialize)pbLogo).BeginInit();
            gbDeviceInformation.SuspendLayout();
            tlpDeviceInformation.SuspendLayout();
            gbDeviceActions.SuspendLayout();
            tcDeviceActions.SuspendLayout();
            tpDeviceActionsCommon.SuspendLayout();
            tlpDeviceActions.SuspendLayout();
            tpDisplay.SuspendLayout();
            tlpDeviceActionsDisplay.SuspendLayout();
            ((ISupportInitialize)nudDisplayImage).BeginInit();
            tpDeviceClock.SuspendLayout();
            tlpDeviceActionClock.SuspendLayout();
            tpRfidReader.SuspendLayout();
            tlpDeviceActionRfid.SuspendLayout();
            tpScr.SuspendLayout();
            tlpDeviceActionScr.SuspendLayout();
            tpBuzzer.SuspendLayout();
            tlpDeviceActionBuzzer.SuspendLayout();
            tpLicense.SuspendLayout();
            tlpDeviceActionLicense.SuspendLayout();
            tpBcr.SuspendLayout();
            tlpDeviceActionBcr.SuspendLayout();
            msMain.SuspendLayout();
            ssStatus.SuspendLayout();
            SuspendLayout();

            // tlpMain
            tlpMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tlpMain.BackColor = Color.Transparent;
            tlpMain.ColumnCount = 2;
            tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 300F));
            tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tlpMain.Controls.Add(pnlHead, 0, 0);
            tlpMain.Controls.Add(gbDeviceInformation, 0, 2);
            tlpMain.Controls.Add(gbDeviceActions, 1, 2);
            tlpMain.Controls.Add(msMain, 0, 1);
            tlpMain.Location = new Point(0, 0);
            tlpMain.Margin = new Padding(0);
            tlpMain.Name = "tlpMain";
            tlpMain.RowCount = 3;
            tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 55F));
            tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
            tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tlpMain.Size = new Size(544, 351);
            tlpMain.TabIndex = 0;

            // pnlHead
            pnlHead.BackColor = SystemColors.Window;
            pnlHead.BorderStyle = BorderStyle.FixedSingle;
            tlpMain.SetColumnSpan(pnlHead, 2);
            pnlHead.Controls.Add(pbTitle);
            pnlHead.Controls.Add(pbLogo);
            pnlHead.Dock = DockStyle.Fill;
            pnlHead.ForeColor = SystemColors.AppWorkspace;
            pnlHead.Location = new Point(0, 0);
            pnlHead.Margin = new Padding(0);
            pnlHead.Name = "pnlHead";
            pnlHead.Size = new Size(544, 55);
            pnlHead.TabIndex = 19;

            // pbTitle
            pbTitle.Image = (Image)resources.GetObject("pbTitle.Image");
            pbTitle.Location = new Point(2, 3);
            pbTitle.Name = "pbTitle";
            pbTitle.Size = new Size(250, 48);
            pbTitle.TabIndex = 4;
            pbTitle.TabStop = false;
            pbTitle.DoubleClick += PbTitle_DoubleClick;

            // pbLogo
            pbLogo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pbLogo.Image = Resources.calrefen;
            pbLogo.Location = new Point(330, -1);
            pbLogo.Name = "pbLogo";
            pbLogo.Size = new Size(209, 49);
            pbLogo.SizeMode = PictureBoxSizeMode.Zoom;
            pbLogo.TabIndex = 3;
            pbLogo.TabStop = false;
            pbLogo.DoubleClick += PbLogo_DoubleClick;

            // gbDeviceInformation
            gbDeviceInformation.BackColor = Color.Transparent;
            gbDeviceInformation.Controls.Add(tlpDeviceInformation);
            gbDeviceInformation.Dock = DockStyle.Fill;
            gbDeviceInformation.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold);
            gbDeviceInformation.ForeColor = Color.Black;
            gbDeviceInformation.Location = new Point(3, 86);
            gbDeviceInformation.Name = "gbDeviceInformation";
            gbDeviceInformation.Size = new Size(294, 262);
            gbDeviceInformation.TabIndex = 21;
            gbDeviceInformation.TabStop = false;
            gbDeviceInformation.Text = "Device Information";

            // tlpDeviceInformation
            tlpDeviceInformation.ColumnCount = 2;
            tlpDeviceInformation.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 125F));
            tlpDeviceInformation.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tlpDeviceInformation.Controls.Add(txtDeviceBcrFwVersion, 1, 8);
            tlpDeviceInformation.Controls.Add(lblDeviceBcrFwVersion, 0, 8);
            tlpDeviceInformation.Controls.Add(txtDeviceProdId, 1, 7);
            tlpDeviceInformation.Controls.Add(lblDeviceProdId, 0, 7);
            tlpDeviceInformation.Controls.Add(txtDeviceSerialNo, 1, 6);
            tlpDeviceInformation.Controls.Add(lblDeviceSerialNo, 0, 6);
            tlpDeviceInformation.Controls.Add(txtDeviceFwCompileDate, 1, 5);
            tlpDeviceInformation.Controls.Add(txtDeviceFwVersion, 1, 4);
            tlpDeviceInformation.Controls.Add(txtDevicePid, 1, 3);
            tlpDeviceInformation.Controls.Add(txtDeviceVid, 1, 2);
            tlpDeviceInformation.Controls.Add(lblDeviceType, 0, 1);
            tlpDeviceInformation.Controls.Add(lblDeviceFwCompileDate, 0, 5);
            tlpDeviceInformation.Controls.Add(lblDeviceFwVersion, 0, 4);
            tlpDeviceInformation.Controls.Add(lblDevicePid, 0, 3);
            tlpDeviceInformation.Controls.Add(lblDeviceVid, 0, 2);
            tlpDeviceInformation.Controls.Add(txtDeviceType, 1, 1);
            tlpDeviceInformation.Dock = DockStyle.Fill;
            tlpDeviceInformation.Location = new Point(3, 19);
            tlpDeviceInformation.Name = "tlpDeviceInformation";
            tlpDeviceInformation.RowCount = 13;
            tlpDeviceInformation.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            tlpDeviceInformation.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tlpDeviceInformation.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tlpDeviceInformation.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tlpDeviceInformation.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tlpDeviceInformation.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tlpDeviceInformation.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tlpDeviceInformation.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tlpDeviceInformation.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tlpDeviceInformation.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tlpDeviceInformation.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tlpDeviceInformation.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tlpDeviceInformation.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tlpDeviceInformation.Size = new Size(288, 240);
            tlpDeviceInformation.TabIndex = 20;

            // txtDeviceBcrFwVersion
            txtDeviceBcrFwVersion.BackColor = Color.Transparent;
            txtDeviceBcrFwVersion.Dock = DockStyle.Fill;
            txtDeviceBcrFwVersion.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            txtDeviceBcrFwVersion.Location = new Point(125, 150);
            txtDeviceBcrFwVersion.Margin = new Padding(0);
            txtDeviceBcrFwVersion.Name = "txtDeviceBcrFwVersion";
            txtDeviceBcrFwVersion.Size = new Size(163, 20);
            txtDeviceBcrFwVersion.TabIndex = 24;

            // lblDeviceBcrFwVersion
            lblDeviceBcrFwVersion.Dock = DockStyle.Fill;
            lblDeviceBcrFwVersion.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblDeviceBcrFwVersion.Location = new Point(3, 150);
            lblDeviceBcrFwVersion.Name = "lblDeviceBcrFwVersion";
            lblDeviceBcrFwVersion.Size = new Size(119, 20);
            lblDeviceBcrFwVersion.TabIndex = 23;
            lblDeviceBcrFwVersion.Text = "BCR Firmware Version";

            // txtDeviceProdId
            txtDeviceProdId.BackColor = Color.Transparent;
            txtDeviceProdId.Dock = DockStyle.Fill;
            txtDeviceProdId.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            txtDeviceProdId.Location = new Point(125, 130);
            txtDeviceProdId.Margin = new Padding(0);
            txtDeviceProdId.Name = "txtDeviceProdId";
            txtDeviceProdId.Size = new Size(163, 20);
            txtDeviceProdId.TabIndex = 20;

            // lblDeviceProdId
            lblDeviceProdId.Dock = DockStyle.Fill;
            lblDeviceProdId.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblDeviceProdId.Location = new Point(3, 130);
            lblDeviceProdId.Name = "lblDeviceProdId";
            lblDeviceProdId.Size = new Size(119, 20);
            lblDeviceProdId.TabIndex = 19;
            lblDeviceProdId.Text = "Production ID";

            // txtDeviceSerialNo
            txtDeviceSerialNo.BackColor = Color.Transparent;
            txtDeviceSerialNo.Dock = DockStyle.Fill;
            txtDeviceSerialNo.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            txtDeviceSerialNo.Location = new Point(125, 110);
            txtDeviceSerialNo.Margin = new Padding(0);
            txtDeviceSerialNo.Name = "txtDeviceSerialNo";
            txtDeviceSerialNo.Size = new Size(163, 20);
            txtDeviceSerialNo.TabIndex = 18;

            // lblDeviceSerialNo
            lblDeviceSerialNo.Dock = DockStyle.Fill;
            lblDeviceSerialNo.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblDeviceSerialNo.Location = new Point(3, 110);
            lblDeviceSerialNo.Name = "lblDeviceSerialNo";
            lblDeviceSerialNo.Size = new Size(119, 20);
            lblDeviceSerialNo.TabIndex = 17;
            lblDeviceSerialNo.Text = "Serial Number";

            // txtDeviceFwCompileDate
            txtDeviceFwCompileDate.BackColor = Color.Transparent;
            txtDeviceFwCompileDate.Dock = DockStyle.Fill;
            txtDeviceFwCompileDate.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            txtDeviceFwCompileDate.Location = new Point(125, 90);
            txtDeviceFwCompileDate.Margin = new Padding(0);
            txtDeviceFwCompileDate.Name = "txtDeviceFwCompileDate";
            txtDeviceFwCompileDate.Size = new Size(163, 20);
            txtDeviceFwCompileDate.TabIndex = 13;

            // txtDeviceFwVersion
            txtDeviceFwVersion.BackColor = Color.Transparent;
            txtDeviceFwVersion.Dock = DockStyle.Fill;
            txtDeviceFwVersion.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            txtDeviceFwVersion.Location = new Point(125, 70);
            txtDeviceFwVersion.Margin = new Padding(0);
            txtDeviceFwVersion.Name = "txtDeviceFwVersion";
            txtDeviceFwVersion.Size = new Size(163, 20);
            txtDeviceFwVersion.TabIndex = 12;

            // txtDevicePid
            txtDevicePid.BackColor = Color.Transparent;
            txtDevicePid.Dock = DockStyle.Fill;
            txtDevicePid.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            txtDevicePid.Location = new Point(125, 50);
            txtDevicePid.Margin = new Padding(0);
            txtDevicePid.Name = "txtDevicePid";
            txtDevicePid.Size = new Size(163, 20);
            txtDevicePid.TabIndex = 11;

            // txtDeviceVid
            txtDeviceVid.BackColor = Color.Transparent;
            txtDeviceVid.Dock = DockStyle.Fill;
            txtDeviceVid.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            txtDeviceVid.Location = new Point(125, 30);
            txtDeviceVid.Margin = new Padding(0);
            txtDeviceVid.Name = "txtDeviceVid";
            txtDeviceVid.Size = new Size(163, 20);
            txtDeviceVid.TabIndex = 10;

            // lblDeviceType
            lblDeviceType.Dock = DockStyle.Fill;
            lblDeviceType.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblDeviceType.Location = new Point(3, 10);
            lblDeviceType.Name = "lblDeviceType";
            lblDeviceType.Size = new Size(119, 20);
            lblDeviceType.TabIndex = 7;
            lblDeviceType.Text = "Device Type";

            // lblDeviceFwCompileDate
            lblDeviceFwCompileDate.Dock = DockStyle.Fill;
            lblDeviceFwCompileDate.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblDeviceFwCompileDate.Location = new Point(3, 90);
            lblDeviceFwCompileDate.Name = "lblDeviceFwCompileDate";
            lblDeviceFwCompileDate.Size = new Size(119, 20);
            lblDeviceFwCompileDate.TabIndex = 3;
            lblDeviceFwCompileDate.Text = "Firmware Compile Date";

            // lblDeviceFwVersion
            lblDeviceFwVersion.Dock = DockStyle.Fill;
            lblDeviceFwVersion.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblDeviceFwVersion.Location = new Point(3, 70);
            lblDeviceFwVersion.Name = "lblDeviceFwVersion";
            lblDeviceFwVersion.Size = new Size(119, 20);
            lblDeviceFwVersion.TabIndex = 1;
            lblDeviceFwVersion.Text = "Firmware Version";

            // lblDevicePid
            lblDevicePid.Dock = DockStyle.Fill;
            lblDevicePid.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblDevicePid.Location = new Point(3, 50);
            lblDevicePid.Name = "lblDevicePid";
            lblDevicePid.Size = new Size(119, 20);
            lblDevicePid.TabIndex = 0;
            lblDevicePid.Text = "USB PID";

            // lblDeviceVid
            lblDeviceVid.Dock = DockStyle.Fill;
            lblDeviceVid.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblDeviceVid.Location = new Point(3, 30);
            lblDeviceVid.Name = "lblDeviceVid";
            lblDeviceVid.Size = new Size(119, 20);
            lblDeviceVid.TabIndex = 0;
            lblDeviceVid.Text = "USB VID";

            // txtDeviceType
            txtDeviceType.BackColor = Color.Transparent;
            txtDeviceType.Dock = DockStyle.Fill;
            txtDeviceType.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            txtDeviceType.Location = new Point(125, 10);
            txtDeviceType.Margin = new Padding(0);
            txtDeviceType.Name = "txtDeviceType";
            txtDeviceType.Size = new Size(163, 20);
            txtDeviceType.TabIndex = 8;

            // gbDeviceActions
            gbDeviceActions.BackColor = Color.Transparent;
            gbDeviceActions.Controls.Add(tcDeviceActions);
            gbDeviceActions.Dock = DockStyle.Fill;
            gbDeviceActions.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold);
            gbDeviceActions.ForeColor = Color.Black;
            gbDeviceActions.Location = new Point(303, 86);
            gbDeviceActions.Name = "gbDeviceActions";
            gbDeviceActions.Padding = new Padding(3, 3, 3, 0);
            gbDeviceActions.Size = new Size(238, 262);
            gbDeviceActions.TabIndex = 22;
            gbDeviceActions.TabStop = false;
            gbDeviceActions.Text = "Device Actions";

            // tcDeviceActions
            tcDeviceActions.Controls.Add(tpDeviceActionsCommon);
            tcDeviceActions.Controls.Add(tpDisplay);
            tcDeviceActions.Controls.Add(tpDeviceClock);
            tcDeviceActions.Controls.Add(tpRfidReader);
            tcDeviceActions.Controls.Add(tpScr);
            tcDeviceActions.Controls.Add(tpBuzzer);
            tcDeviceActions.Controls.Add(tpLicense);
            tcDeviceActions.Controls.Add(tpBcr);
            tcDeviceActions.Dock = DockStyle.Fill;
            tcDeviceActions.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            tcDeviceActions.Location = new Point(3, 19);
            tcDeviceActions.Name = "tcDeviceActions";
            tcDeviceActions.SelectedIndex = 0;
            tcDeviceActions.Size = new Size(232, 243);
            tcDeviceActions.TabIndex = 1;

            // tpDeviceActionsCommon
            tpDeviceActionsCommon.Controls.Add(tlpDeviceActions);
            tpDeviceActionsCommon.Location = new Point(4, 22);
            tpDeviceActionsCommon.Name = "tpDeviceActionsCommon";
            tpDeviceActionsCommon.Size = new Size(224, 217);
            tpDeviceActionsCommon.TabIndex = 0;
            tpDeviceActionsCommon.Text = "General";
            toolTip.SetToolTip(tpDeviceActionsCommon, "General Device Options");
            tpDeviceActionsCommon.UseVisualStyleBackColor = true;

            // tlpDeviceActions
            tlpDeviceActions.ColumnCount = 2;
            tlpDeviceActions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tlpDeviceActions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tlpDeviceActions.Controls.Add(btnDeviceReboot, 0, 4);
            tlpDeviceActions.Controls.Add(btnDeviceCompareConfig, 1, 2);
            tlpDeviceActions.Controls.Add(btnDeviceSetBootloader, 0, 3);
            tlpDeviceActions.Controls.Add(btnDeviceGetConfig, 1, 1);
            tlpDeviceActions.Controls.Add(btnDeviceSetConfig, 0, 1);
            tlpDeviceActions.Controls.Add(btnDeviceSetFw, 0, 0);
            tlpDeviceActions.Dock = DockStyle.Fill;
            tlpDeviceActions.Location = new Point(0, 0);
            tlpDeviceActions.Name = "tlpDeviceActions";
            tlpDeviceActions.RowCount = 9;
            tlpDeviceActions.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActions.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActions.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActions.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActions.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActions.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActions.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActions.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActions.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tlpDeviceActions.Size = new Size(224, 217);
            tlpDeviceActions.TabIndex = 0;

            // btnDeviceReboot
            btnDeviceReboot.BackColor = SystemColors.ControlLightLight;
            btnDeviceReboot.Dock = DockStyle.Fill;
            btnDeviceReboot.Enabled = false;
            btnDeviceReboot.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnDeviceReboot.Location = new Point(3, 123);
            btnDeviceReboot.Name = "btnDeviceReboot";
            btnDeviceReboot.Size = new Size(106, 24);
            btnDeviceReboot.TabIndex = 5;
            btnDeviceReboot.Text = "Reboot";
            toolTip.SetToolTip(btnDeviceReboot, "Reboots the device");
            btnDeviceReboot.UseVisualStyleBackColor = false;
            btnDeviceReboot.Click += BtnDeviceReboot_Click;

            // btnDeviceCompareConfig
            btnDeviceCompareConfig.BackColor = SystemColors.ControlLightLight;
            btnDeviceCompareConfig.Dock = DockStyle.Fill;
            btnDeviceCompareConfig.Enabled = false;
            btnDeviceCompareConfig.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnDeviceCompareConfig.Location = new Point(115, 63);
            btnDeviceCompareConfig.Name = "btnDeviceCompareConfig";
            btnDeviceCompareConfig.Size = new Size(106, 24);
            btnDeviceCompareConfig.TabIndex = 4;
            btnDeviceCompareConfig.Text = "Compare Config";
            toolTip.SetToolTip(btnDeviceCompareConfig, "Reads the configuration from the device and compares it with one or more configuration files");
            btnDeviceCompareConfig.UseVisualStyleBackColor = false;
            btnDeviceCompareConfig.Click += BtnDeviceCompareConfig_Click;

            // btnDeviceSetBootloader
            btnDeviceSetBootloader.BackColor = SystemColors.ControlLightLight;
            btnDeviceSetBootloader.Dock = DockStyle.Fill;
            btnDeviceSetBootloader.Enabled = false;
            btnDeviceSetBootloader.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnDeviceSetBootloader.Location = new Point(3, 93);
            btnDeviceSetBootloader.Name = "btnDeviceSetBootloader";
            btnDeviceSetBootloader.Size = new Size(106, 24);
            btnDeviceSetBootloader.TabIndex = 3;
            btnDeviceSetBootloader.Text = "Set Bootloader";
            toolTip.SetToolTip(btnDeviceSetBootloader, "Loads a new bootloader into the device");
            btnDeviceSetBootloader.UseVisualStyleBackColor = false;
            btnDeviceSetBootloader.Click += BtnDeviceSetBootloader_Click;

            // btnDeviceGetConfig
            btnDeviceGetConfig.BackColor = SystemColors.ControlLightLight;
            btnDeviceGetConfig.Dock = DockStyle.Fill;
            btnDeviceGetConfig.Enabled = false;
            btnDeviceGetConfig.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnDeviceGetConfig.Location = new Point(115, 33);
            btnDeviceGetConfig.Name = "btnDeviceGetConfig";
            btnDeviceGetConfig.Size = new Size(106, 24);
            btnDeviceGetConfig.TabIndex = 2;
            btnDeviceGetConfig.Text = "Get Config";
            toolTip.SetToolTip(btnDeviceGetConfig, "Reads the configuration from the devices and saves it as a file");
            btnDeviceGetConfig.UseVisualStyleBackColor = false;
            btnDeviceGetConfig.Click += BtnDeviceGetConfig_Click;

            // btnDeviceSetConfig
            btnDeviceSetConfig.BackColor = SystemColors.ControlLightLight;
            btnDeviceSetConfig.Dock = DockStyle.Fill;
            btnDeviceSetConfig.Enabled = false;
            btnDeviceSetConfig.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnDeviceSetConfig.Location = new Point(3, 33);
            btnDeviceSetConfig.Name = "btnDeviceSetConfig";
            btnDeviceSetConfig.Size = new Size(106, 24);
            btnDeviceSetConfig.TabIndex = 1;
            btnDeviceSetConfig.Text = "Set Config";
            toolTip.SetToolTip(btnDeviceSetConfig, "Loads a new configuration into the device");
            btnDeviceSetConfig.UseVisualStyleBackColor = false;
            btnDeviceSetConfig.Click += BtnDeviceSetConfig_Click;

            // btnDeviceSetFw
            btnDeviceSetFw.BackColor = SystemColors.ControlLightLight;
            btnDeviceSetFw.Dock = DockStyle.Fill;
            btnDeviceSetFw.Enabled = false;
            btnDeviceSetFw.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnDeviceSetFw.Location = new Point(3, 3);
            btnDeviceSetFw.Name = "btnDeviceSetFw";
            btnDeviceSetFw.Size = new Size(106, 24);
            btnDeviceSetFw.TabIndex = 0;
            btnDeviceSetFw.Text = "Set Firmware";
            toolTip.SetToolTip(btnDeviceSetFw, "Loads a new firmware into the device");
            btnDeviceSetFw.UseVisualStyleBackColor = false;
            btnDeviceSetFw.Click += BtnDeviceSetFw_Click;

            // tpDisplay
            tpDisplay.Controls.Add(tlpDeviceActionsDisplay);
            tpDisplay.Location = new Point(4, 22);
            tpDisplay.Name = "tpDisplay";
            tpDisplay.Size = new Size(224, 217);
            tpDisplay.TabIndex = 1;
            tpDisplay.Text = "Display";
            toolTip.SetToolTip(tpDisplay, "Device Display Options");
            tpDisplay.UseVisualStyleBackColor = true;

            // tlpDeviceActionsDisplay
            tlpDeviceActionsDisplay.ColumnCount = 4;
            tlpDeviceActionsDisplay.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            tlpDeviceActionsDisplay.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            tlpDeviceActionsDisplay.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            tlpDeviceActionsDisplay.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            tlpDeviceActionsDisplay.Controls.Add(lblDisplayImagePage, 0, 0);
            tlpDeviceActionsDisplay.Controls.Add(btnSetDisplayFont, 0, 3);
            tlpDeviceActionsDisplay.Controls.Add(btnShowDisplayImage, 0, 1);
            tlpDeviceActionsDisplay.Controls.Add(btnStoreDisplayImage, 0, 2);
            tlpDeviceActionsDisplay.Controls.Add(btnDeleteDisplayImage, 2, 2);
            tlpDeviceActionsDisplay.Controls.Add(nudDisplayImage, 2, 0);
            tlpDeviceActionsDisplay.Dock = DockStyle.Fill;
            tlpDeviceActionsDisplay.Location = new Point(0, 0);
            tlpDeviceActionsDisplay.Margin = new Padding(3, 3, 3, 0);
            tlpDeviceActionsDisplay.Name = "tlpDeviceActionsDisplay";
            tlpDeviceActionsDisplay.RowCount = 8;
            tlpDeviceActionsDisplay.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionsDisplay.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionsDisplay.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionsDisplay.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionsDisplay.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionsDisplay.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionsDisplay.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionsDisplay.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tlpDeviceActionsDisplay.Size = new Size(224, 217);
            tlpDeviceActionsDisplay.TabIndex = 0;

            // lblDisplayImagePage
            tlpDeviceActionsDisplay.SetColumnSpan(lblDisplayImagePage, 2);
            lblDisplayImagePage.Dock = DockStyle.Fill;
            lblDisplayImagePage.Location = new Point(3, 0);
            lblDisplayImagePage.Name = "lblDisplayImagePage";
            lblDisplayImagePage.Size = new Size(106, 30);
            lblDisplayImagePage.TabIndex = 0;
            lblDisplayImagePage.Text = "Display Image";
            lblDisplayImagePage.TextAlign = ContentAlignment.MiddleLeft;

            // btnSetDisplayFont
            btnSetDisplayFont.BackColor = SystemColors.ControlLightLight;
            tlpDeviceActionsDisplay.SetColumnSpan(btnSetDisplayFont, 2);
            btnSetDisplayFont.Dock = DockStyle.Fill;
            btnSetDisplayFont.Location = new Point(3, 93);
            btnSetDisplayFont.Name = "btnSetDisplayFont";
            btnSetDisplayFont.Size = new Size(106, 24);
            btnSetDisplayFont.TabIndex = 6;
            btnSetDisplayFont.Text = "Set Font";
            toolTip.SetToolTip(btnSetDisplayFont, "Loads a new font into the device");
            btnSetDisplayFont.UseVisualStyleBackColor = false;
            btnSetDisplayFont.Click += BtnSetDisplayFont_Click;

            // btnShowDisplayImage
            btnShowDisplayImage.BackColor = SystemColors.ControlLightLight;
            tlpDeviceActionsDisplay.SetColumnSpan(btnShowDisplayImage, 2);
            btnShowDisplayImage.Dock = DockStyle.Fill;
            btnShowDisplayImage.Location = new Point(3, 33);
            btnShowDisplayImage.Name = "btnShowDisplayImage";
            btnShowDisplayImage.Size = new Size(106, 24);
            btnShowDisplayImage.TabIndex = 1;
            btnShowDisplayImage.Text = "Show Image";
            toolTip.SetToolTip(btnShowDisplayImage, "Displays the image stored at the selected index ");
            btnShowDisplayImage.UseVisualStyleBackColor = false;
            btnShowDisplayImage.Click += BtnUseDisplayImage_Click;

            // btnStoreDisplayImage
            btnStoreDisplayImage.BackColor = SystemColors.ControlLightLight;
            tlpDeviceActionsDisplay.SetColumnSpan(btnStoreDisplayImage, 2);
            btnStoreDisplayImage.Dock = DockStyle.Fill;
            btnStoreDisplayImage.Location = new Point(3, 63);
            btnStoreDisplayImage.Name = "btnStoreDisplayImage";
            btnStoreDisplayImage.Size = new Size(106, 24);
            btnStoreDisplayImage.TabIndex = 0;
            btnStoreDisplayImage.Text = "Store Image";
            toolTip.SetToolTip(btnStoreDisplayImage, "Stores a new image from file into the device at the selected index");
            btnStoreDisplayImage.UseVisualStyleBackColor = false;
            btnStoreDisplayImage.Click += BtnStoreDisplayImage_Click;

            // btnDeleteDisplayImage
            btnDeleteDisplayImage.BackColor = SystemColors.ControlLightLight;
            tlpDeviceActionsDisplay.SetColumnSpan(btnDeleteDisplayImage, 2);
            btnDeleteDisplayImage.Dock = DockStyle.Fill;
            btnDeleteDisplayImage.Location = new Point(115, 63);
            btnDeleteDisplayImage.Name = "btnDeleteDisplayImage";
            btnDeleteDisplayImage.Size = new Size(106, 24);
            btnDeleteDisplayImage.TabIndex = 5;
            btnDeleteDisplayImage.Text = "Delete Image";
            toolTip.SetToolTip(btnDeleteDisplayImage, "Deletes the image on the selected index from the device storage");
            btnDeleteDisplayImage.UseVisualStyleBackColor = false;
            btnDeleteDisplayImage.Click += BtnClearDisplayImage_Click;

            // nudDisplayImage
            nudDisplayImage.Location = new Point(115, 3);
            nudDisplayImage.Maximum = new decimal(new int[] { 128, 0, 0, 0 });
            nudDisplayImage.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            nudDisplayImage.Name = "nudDisplayImage";
            nudDisplayImage.Size = new Size(50, 20);
            nudDisplayImage.TabIndex = 7;
            nudDisplayImage.Value = new decimal(new int[] { 1, 0, 0, 0 });

            // tpDeviceClock
            tpDeviceClock.Controls.Add(tlpDeviceActionClock);
            tpDeviceClock.Location = new Point(4, 22);
            tpDeviceClock.Name = "tpDeviceClock";
            tpDeviceClock.Size = new Size(224, 217);
            tpDeviceClock.TabIndex = 2;
            tpDeviceClock.Text = "Clock";
            toolTip.SetToolTip(tpDeviceClock, "Device Clock Options");
            tpDeviceClock.UseVisualStyleBackColor = true;

            // tlpDeviceActionClock
            tlpDeviceActionClock.ColumnCount = 2;
            tlpDeviceActionClock.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            tlpDeviceActionClock.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            tlpDeviceActionClock.Controls.Add(btnDeviceGetClock, 1, 2);
            tlpDeviceActionClock.Controls.Add(btnDeviceSetClock, 0, 2);
            tlpDeviceActionClock.Controls.Add(cbDeviceClockSystem, 0, 1);
            tlpDeviceActionClock.Controls.Add(dtpDeviceClock, 0, 0);
            tlpDeviceActionClock.Dock = DockStyle.Fill;
            tlpDeviceActionClock.Location = new Point(0, 0);
            tlpDeviceActionClock.Margin = new Padding(3, 3, 3, 0);
            tlpDeviceActionClock.Name = "tlpDeviceActionClock";
            tlpDeviceActionClock.RowCount = 8;
            tlpDeviceActionClock.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionClock.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionClock.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionClock.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionClock.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionClock.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionClock.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionClock.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tlpDeviceActionClock.Size = new Size(224, 217);
            tlpDeviceActionClock.TabIndex = 1;

            // btnDeviceGetClock
            btnDeviceGetClock.BackColor = SystemColors.ControlLightLight;
            btnDeviceGetClock.Dock = DockStyle.Fill;
            btnDeviceGetClock.Location = new Point(115, 63);
            btnDeviceGetClock.Name = "btnDeviceGetClock";
            btnDeviceGetClock.Size = new Size(106, 24);
            btnDeviceGetClock.TabIndex = 9;
            btnDeviceGetClock.Text = "Get Clock";
            toolTip.SetToolTip(btnDeviceGetClock, "Reads the current date and time from the device clock");
            btnDeviceGetClock.UseVisualStyleBackColor = false;
            btnDeviceGetClock.Click += BtnDeviceGetClock_Click;

            // btnDeviceSetClock
            btnDeviceSetClock.BackColor = SystemColors.ControlLightLight;
            btnDeviceSetClock.Dock = DockStyle.Fill;
            btnDeviceSetClock.Location = new Point(3, 63);
            btnDeviceSetClock.Name = "btnDeviceSetClock";
            btnDeviceSetClock.Size = new Size(106, 24);
            btnDeviceSetClock.TabIndex = 6;
            btnDeviceSetClock.Text = "Set Clock";
            toolTip.SetToolTip(btnDeviceSetClock, "Sets the device clock to the selected date and time");
            btnDeviceSetClock.UseVisualStyleBackColor = false;
            btnDeviceSetClock.Click += BtnDeviceSetClock_Click;

            // cbDeviceClockSystem
            cbDeviceClockSystem.AutoSize = true;
            cbDeviceClockSystem.Checked = true;
            cbDeviceClockSystem.CheckState = CheckState.Checked;
            tlpDeviceActionClock.SetColumnSpan(cbDeviceClockSystem, 2);
            cbDeviceClockSystem.Location = new Point(3, 33);
            cbDeviceClockSystem.Name = "cbDeviceClockSystem";
            cbDeviceClockSystem.Size = new Size(142, 17);
            cbDeviceClockSystem.TabIndex = 7;
            cbDeviceClockSystem.Text = "Use System Date / Time";
            cbDeviceClockSystem.UseVisualStyleBackColor = true;
            cbDeviceClockSystem.CheckedChanged += CbDeviceClockSystem_CheckedChanged;

            // dtpDeviceClock
            tlpDeviceActionClock.SetColumnSpan(dtpDeviceClock, 2);
            dtpDeviceClock.CustomFormat = "dd.MM.yyyy HH:mm:ss";
            dtpDeviceClock.Dock = DockStyle.Fill;
            dtpDeviceClock.Enabled = false;
            dtpDeviceClock.Format = DateTimePickerFormat.Custom;
            dtpDeviceClock.Location = new Point(3, 3);
            dtpDeviceClock.Name = "dtpDeviceClock";
            dtpDeviceClock.Size = new Size(218, 20);
            dtpDeviceClock.TabIndex = 8;

            // tpRfidReader
            tpRfidReader.Controls.Add(tlpDeviceActionRfid);
            tpRfidReader.Location = new Point(4, 22);
            tpRfidReader.Name = "tpRfidReader";
            tpRfidReader.Size = new Size(224, 217);
            tpRfidReader.TabIndex = 3;
            tpRfidReader.Text = "RFID";
            toolTip.SetToolTip(tpRfidReader, "RFID Reader Options");
            tpRfidReader.UseVisualStyleBackColor = true;

            // tlpDeviceActionRfid
            tlpDeviceActionRfid.ColumnCount = 2;
            tlpDeviceActionRfid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tlpDeviceActionRfid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tlpDeviceActionRfid.Controls.Add(btnRfidResetConfig, 1, 0);
            tlpDeviceActionRfid.Controls.Add(btnRfidSetConfig, 0, 0);
            tlpDeviceActionRfid.Dock = DockStyle.Fill;
            tlpDeviceActionRfid.Location = new Point(0, 0);
            tlpDeviceActionRfid.Name = "tlpDeviceActionRfid";
            tlpDeviceActionRfid.RowCount = 9;
            tlpDeviceActionRfid.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionRfid.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionRfid.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionRfid.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionRfid.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionRfid.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionRfid.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionRfid.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionRfid.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tlpDeviceActionRfid.Size = new Size(224, 217);
            tlpDeviceActionRfid.TabIndex = 1;

            // btnRfidResetConfig
            btnRfidResetConfig.BackColor = SystemColors.ControlLightLight;
            btnRfidResetConfig.Dock = DockStyle.Fill;
            btnRfidResetConfig.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnRfidResetConfig.Location = new Point(115, 3);
            btnRfidResetConfig.Name = "btnRfidResetConfig";
            btnRfidResetConfig.Size = new Size(106, 24);
            btnRfidResetConfig.TabIndex = 9;
            btnRfidResetConfig.Text = "Reset Config";
            toolTip.SetToolTip(btnRfidResetConfig, "Resets the devices RFID configuration");
            btnRfidResetConfig.UseVisualStyleBackColor = false;
            btnRfidResetConfig.Visible = false;
            btnRfidResetConfig.Click += BtnRfidResetConfig_Click;

            // btnRfidSetConfig
            btnRfidSetConfig.BackColor = SystemColors.ControlLightLight;
            btnRfidSetConfig.Dock = DockStyle.Fill;
            btnRfidSetConfig.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnRfidSetConfig.Location = new Point(3, 3);
            btnRfidSetConfig.Name = "btnRfidSetConfig";
            btnRfidSetConfig.Size = new Size(106, 24);
            btnRfidSetConfig.TabIndex = 8;
            btnRfidSetConfig.Text = "Set Config";
            toolTip.SetToolTip(btnRfidSetConfig, "Loads a new RFID configuration into the device");
            btnRfidSetConfig.UseVisualStyleBackColor = false;
            btnRfidSetConfig.Click += BtnRfidSetConfig_Click;

            // tpScr
            tpScr.Controls.Add(tlpDeviceActionScr);
            tpScr.Location = new Point(4, 22);
            tpScr.Name = "tpScr";
            tpScr.Size = new Size(224, 217);
            tpScr.TabIndex = 4;
            tpScr.Text = "SCR";
            toolTip.SetToolTip(tpScr, "Smart Card Reader Options");
            tpScr.UseVisualStyleBackColor = true;

            // tlpDeviceActionScr
            tlpDeviceActionScr.ColumnCount = 2;
            tlpDeviceActionScr.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tlpDeviceActionScr.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tlpDeviceActionScr.Controls.Add(btnScrGotoPcsc, 1, 0);
            tlpDeviceActionScr.Controls.Add(btnScrGoToMaintenance, 0, 0);
            tlpDeviceActionScr.Dock = DockStyle.Fill;
            tlpDeviceActionScr.Location = new Point(0, 0);
            tlpDeviceActionScr.Name = "tlpDeviceActionScr";
            tlpDeviceActionScr.RowCount = 9;
            tlpDeviceActionScr.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionScr.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionScr.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionScr.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionScr.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionScr.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionScr.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionScr.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionScr.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tlpDeviceActionScr.Size = new Size(224, 217);
            tlpDeviceActionScr.TabIndex = 2;

            // btnScrGotoPcsc
            btnScrGotoPcsc.BackColor = SystemColors.ControlLightLight;
            btnScrGotoPcsc.Dock = DockStyle.Fill;
            btnScrGotoPcsc.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnScrGotoPcsc.Location = new Point(115, 3);
            btnScrGotoPcsc.Name = "btnScrGotoPcsc";
            btnScrGotoPcsc.Size = new Size(106, 24);
            btnScrGotoPcsc.TabIndex = 9;
            btnScrGotoPcsc.Text = "PCSC";
            toolTip.SetToolTip(btnScrGotoPcsc, "Causes the smart card reader to switch to PCSC mode (normal operation mode)");
            btnScrGotoPcsc.UseVisualStyleBackColor = false;
            btnScrGotoPcsc.Visible = false;
            btnScrGotoPcsc.Click += BtnScrGotoPcsc_Click;

            // btnScrGoToMaintenance
            btnScrGoToMaintenance.BackColor = SystemColors.ControlLightLight;
            btnScrGoToMaintenance.Dock = DockStyle.Fill;
            btnScrGoToMaintenance.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnScrGoToMaintenance.Location = new Point(3, 3);
            btnScrGoToMaintenance.Name = "btnScrGoToMaintenance";
            btnScrGoToMaintenance.Size = new Size(106, 24);
            btnScrGoToMaintenance.TabIndex = 8;
            btnScrGoToMaintenance.Text = "Maintenance";
            toolTip.SetToolTip(btnScrGoToMaintenance, "Causes the smart card reader to switch to maintenance mode");
            btnScrGoToMaintenance.UseVisualStyleBackColor = false;
            btnScrGoToMaintenance.Click += BtnScrGoToMaintenance_Click;

            // tpBuzzer
            tpBuzzer.Controls.Add(tlpDeviceActionBuzzer);
            tpBuzzer.Location = new Point(4, 22);
            tpBuzzer.Name = "tpBuzzer";
            tpBuzzer.Size = new Size(224, 217);
            tpBuzzer.TabIndex = 5;
            tpBuzzer.Text = "Buzzer";
            tpBuzzer.UseVisualStyleBackColor = true;

            // tlpDeviceActionBuzzer
            tlpDeviceActionBuzzer.ColumnCount = 2;
            tlpDeviceActionBuzzer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tlpDeviceActionBuzzer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tlpDeviceActionBuzzer.Controls.Add(btnGetBuzzerVolume, 1, 1);
            tlpDeviceActionBuzzer.Controls.Add(btnSetBuzzerVolume, 0, 1);
            tlpDeviceActionBuzzer.Controls.Add(lblBuzzerVolume, 0, 0);
            tlpDeviceActionBuzzer.Controls.Add(cbBuzzerVolume, 1, 0);
            tlpDeviceActionBuzzer.Dock = DockStyle.Fill;
            tlpDeviceActionBuzzer.Location = new Point(0, 0);
            tlpDeviceActionBuzzer.Name = "tlpDeviceActionBuzzer";
            tlpDeviceActionBuzzer.RowCount = 9;
            tlpDeviceActionBuzzer.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionBuzzer.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionBuzzer.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionBuzzer.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionBuzzer.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionBuzzer.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionBuzzer.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionBuzzer.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionBuzzer.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tlpDeviceActionBuzzer.Size = new Size(224, 217);
            tlpDeviceActionBuzzer.TabIndex = 3;

            // btnGetBuzzerVolume
            btnGetBuzzerVolume.BackColor = SystemColors.ControlLightLight;
            btnGetBuzzerVolume.Dock = DockStyle.Fill;
            btnGetBuzzerVolume.Location = new Point(115, 33);
            btnGetBuzzerVolume.Name = "btnGetBuzzerVolume";
            btnGetBuzzerVolume.Size = new Size(106, 24);
            btnGetBuzzerVolume.TabIndex = 11;
            btnGetBuzzerVolume.Text = "Get Volume";
            toolTip.SetToolTip(btnGetBuzzerVolume, "Reads the current buzzer volume from the device");
            btnGetBuzzerVolume.UseVisualStyleBackColor = false;
            btnGetBuzzerVolume.Click += BtnGetBuzzerVolume_Click;

            // btnSetBuzzerVolume
            btnSetBuzzerVolume.BackColor = SystemColors.ControlLightLight;
            btnSetBuzzerVolume.Dock = DockStyle.Fill;
            btnSetBuzzerVolume.Location = new Point(3, 33);
            btnSetBuzzerVolume.Name = "btnSetBuzzerVolume";
            btnSetBuzzerVolume.Size = new Size(106, 24);
            btnSetBuzzerVolume.TabIndex = 10;
            btnSetBuzzerVolume.Text = "Set Volume";
            toolTip.SetToolTip(btnSetBuzzerVolume, "Sets the devices buzzer volume to the selected value");
            btnSetBuzzerVolume.UseVisualStyleBackColor = false;
            btnSetBuzzerVolume.Click += BtnSetBuzzerVolume_Click;

            // lblBuzzerVolume
            lblBuzzerVolume.Dock = DockStyle.Fill;
            lblBuzzerVolume.Location = new Point(3, 0);
            lblBuzzerVolume.Name = "lblBuzzerVolume";
            lblBuzzerVolume.Size = new Size(106, 30);
            lblBuzzerVolume.TabIndex = 8;
            lblBuzzerVolume.Text = "Volume";
            lblBuzzerVolume.TextAlign = ContentAlignment.MiddleLeft;

            // cbBuzzerVolume
            cbBuzzerVolume.DropDownStyle = ComboBoxStyle.DropDownList;
            cbBuzzerVolume.FormattingEnabled = true;
            cbBuzzerVolume.Location = new Point(115, 3);
            cbBuzzerVolume.Name = "cbBuzzerVolume";
            cbBuzzerVolume.Size = new Size(103, 21);
            cbBuzzerVolume.TabIndex = 9;

            // tpLicense
            tpLicense.Controls.Add(tlpDeviceActionLicense);
            tpLicense.Location = new Point(4, 22);
            tpLicense.Name = "tpLicense";
            tpLicense.Size = new Size(224, 217);
            tpLicense.TabIndex = 6;
            tpLicense.Text = "License";
            tpLicense.UseVisualStyleBackColor = true;

            // tlpDeviceActionLicense
            tlpDeviceActionLicense.ColumnCount = 2;
            tlpDeviceActionLicense.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tlpDeviceActionLicense.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tlpDeviceActionLicense.Controls.Add(btnDeviceSetLicense, 0, 0);
            tlpDeviceActionLicense.Controls.Add(btnDeviceShowLicense, 1, 0);
            tlpDeviceActionLicense.Dock = DockStyle.Fill;
            tlpDeviceActionLicense.Location = new Point(0, 0);
            tlpDeviceActionLicense.Name = "tlpDeviceActionLicense";
            tlpDeviceActionLicense.RowCount = 9;
            tlpDeviceActionLicense.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionLicense.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionLicense.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionLicense.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionLicense.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionLicense.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionLicense.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionLicense.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionLicense.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tlpDeviceActionLicense.Size = new Size(224, 217);
            tlpDeviceActionLicense.TabIndex = 2;

            // btnDeviceSetLicense
            btnDeviceSetLicense.BackColor = SystemColors.ControlLightLight;
            btnDeviceSetLicense.Dock = DockStyle.Fill;
            btnDeviceSetLicense.Location = new Point(3, 3);
            btnDeviceSetLicense.Name = "btnDeviceSetLicense";
            btnDeviceSetLicense.Size = new Size(106, 24);
            btnDeviceSetLicense.TabIndex = 11;
            btnDeviceSetLicense.Text = "Set License";
            btnDeviceSetLicense.UseVisualStyleBackColor = false;
            btnDeviceSetLicense.Click += BtnDeviceSetLicense_Click;

            // btnDeviceShowLicense
            btnDeviceShowLicense.BackColor = SystemColors.ControlLightLight;
            btnDeviceShowLicense.Dock = DockStyle.Fill;
            btnDeviceShowLicense.Location = new Point(115, 3);
            btnDeviceShowLicense.Name = "btnDeviceShowLicense";
            btnDeviceShowLicense.Size = new Size(106, 24);
            btnDeviceShowLicense.TabIndex = 21;
            btnDeviceShowLicense.Text = "Show License";
            btnDeviceShowLicense.UseVisualStyleBackColor = false;
            btnDeviceShowLicense.Click += BtnDeviceShowLicense_Click;

            // tpBcr
            tpBcr.Controls.Add(tlpDeviceActionBcr);
            tpBcr.Location = new Point(4, 22);
            tpBcr.Name = "tpBcr";
            tpBcr.Size = new Size(224, 217);
            tpBcr.TabIndex = 7;
            tpBcr.Text = "BCR";
            tpBcr.UseVisualStyleBackColor = true;

            // tlpDeviceActionBcr
            tlpDeviceActionBcr.ColumnCount = 2;
            tlpDeviceActionBcr.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tlpDeviceActionBcr.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tlpDeviceActionBcr.Controls.Add(btnDeviceSetBcrFw, 0, 0);
            tlpDeviceActionBcr.Dock = DockStyle.Fill;
            tlpDeviceActionBcr.Location = new Point(0, 0);
            tlpDeviceActionBcr.Name = "tlpDeviceActionBcr";
            tlpDeviceActionBcr.RowCount = 9;
            tlpDeviceActionBcr.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionBcr.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionBcr.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionBcr.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionBcr.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionBcr.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionBcr.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionBcr.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tlpDeviceActionBcr.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tlpDeviceActionBcr.Size = new Size(224, 217);
            tlpDeviceActionBcr.TabIndex = 1;

            // btnDeviceSetBcrFw
            btnDeviceSetBcrFw.BackColor = SystemColors.ControlLightLight;
            btnDeviceSetBcrFw.Dock = DockStyle.Fill;
            btnDeviceSetBcrFw.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnDeviceSetBcrFw.Location = new Point(3, 3);
            btnDeviceSetBcrFw.Name = "btnDeviceSetBcrFw";
            btnDeviceSetBcrFw.Size = new Size(106, 24);
            btnDeviceSetBcrFw.TabIndex = 0;
            btnDeviceSetBcrFw.Text = "Set BCR Firmware";
            toolTip.SetToolTip(btnDeviceSetBcrFw, "Loads a new firmware into the device");
            btnDeviceSetBcrFw.UseVisualStyleBackColor = false;
            btnDeviceSetBcrFw.Click += btnDeviceSetBcrFw_Click;

            // msMain
            tlpMain.SetColumnSpan(msMain, 2);
            msMain.Items.AddRange(new ToolStripItem[] { tsmiConnection, tsmiExecDup });
            msMain.Location = new Point(0, 55);
            msMain.Name = "msMain";
            msMain.Padding = new Padding(4, 0, 0, 0);
            msMain.ShowItemToolTips = true;
            msMain.Size = new Size(544, 28);
            msMain.TabIndex = 23;
            msMain.Text = "menuStrip1";

            // tsmiConnection
            tsmiConnection.Image = (Image)resources.GetObject("tsmiConnection.Image");
            tsmiConnection.ImageScaling = ToolStripItemImageScaling.None;
            tsmiConnection.Name = "tsmiConnection";
            tsmiConnection.Padding = new Padding(0, 0, 4, 0);
            tsmiConnection.ShortcutKeyDisplayString = "Alt+C";
            tsmiConnection.ShortcutKeys = Keys.Alt | Keys.C;
            tsmiConnection.Size = new Size(32, 28);
            tsmiConnection.TextImageRelation = TextImageRelation.Overlay;
            tsmiConnection.ToolTipText = "Connect Device";
            tsmiConnection.Click += TsmiConnection_Click;

            // tsmiExecDup
            tsmiExecDup.Image = (Image)resources.GetObject("tsmiExecDup.Image");
            tsmiExecDup.ImageScaling = ToolStripItemImageScaling.None;
            tsmiExecDup.Name = "tsmiExecDup";
            tsmiExecDup.Padding = new Padding(0, 0, 4, 0);
            tsmiExecDup.ShortcutKeys = Keys.Alt | Keys.D;
            tsmiExecDup.Size = new Size(32, 28);
            tsmiExecDup.ToolTipText = "Execute Device Update Package";
            tsmiExecDup.Click += TsmiExecDup_Click;

            // ssStatus
            ssStatus.BackColor = Color.Transparent;
            ssStatus.BackgroundImage = (Image)resources.GetObject("ssStatus.BackgroundImage");
            ssStatus.Items.AddRange(new ToolStripItem[] { tsslStatus, tsslSpace, tspbProgress });
            ssStatus.Location = new Point(0, 349);
            ssStatus.Name = "ssStatus";
            ssStatus.Size = new Size(544, 22);
            ssStatus.SizingGrip = false;
            ssStatus.TabIndex = 2;
            ssStatus.Text = "statusStrip1";

            // tsslStatus
            tsslStatus.BackColor = Color.Transparent;
            tsslStatus.Name = "tsslStatus";
            tsslStatus.Size = new Size(0, 17);

            // tsslSpace
            tsslSpace.BackColor = Color.Transparent;
            tsslSpace.Name = "tsslSpace";
            tsslSpace.Size = new Size(529, 17);
            tsslSpace.Spring = true;

            // tspbProgress
            tspbProgress.Name = "tspbProgress";
            tspbProgress.RightToLeftLayout = true;
            tspbProgress.Size = new Size(100, 16);
            tspbProgress.Visible = false;

            // Main
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackgroundImage = (Image)resources.GetObject("$this.BackgroundImage");
            ClientSize = new Size(544, 371);
            Controls.Add(ssStatus);
            Controls.Add(tlpMain);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MainMenuStrip = msMain;
            MaximizeBox = false;
            MaximumSize = new Size(560, 410);
            MinimumSize = new Size(560, 410);
            Name = "Main";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Zentrava Device Updater";
            FormClosing += Main_FormClosing;
            tlpMain.ResumeLayout(false);
            tlpMain.PerformLayout();
            pnlHead.ResumeLayout(false);
            ((ISupportInitialize)pbTitle).EndInit();
            ((ISupportInitialize)pbLogo).EndInit();
            gbDeviceInformation.ResumeLayout(false);
            tlpDeviceInformation.ResumeLayout(false);
            gbDeviceActions.ResumeLayout(false);
            tcDeviceActions.ResumeLayout(false);
            tpDeviceActionsCommon.ResumeLayout(false);
            tlpDeviceActions.ResumeLayout(false);
            tpDisplay.ResumeLayout(false);
            tlpDeviceActionsDisplay.ResumeLayout(false);
            ((ISupportInitialize)nudDisplayImage).EndInit();
            tpDeviceClock.ResumeLayout(false);
            tlpDeviceActionClock.ResumeLayout(false);
            tlpDeviceActionClock.PerformLayout();
            tpRfidReader.ResumeLayout(false);
            tlpDeviceActionRfid.ResumeLayout(false);
            tpScr.ResumeLayout(false);
            tlpDeviceActionScr.ResumeLayout(false);
            tpBuzzer.ResumeLayout(false);
            tlpDeviceActionBuzzer.ResumeLayout(false);
            tpLicense.ResumeLayout(false);
            tlpDeviceActionLicense.ResumeLayout(false);
            tpBcr.ResumeLayout(false);
            tlpDeviceActionBcr.ResumeLayout(false);
            msMain.ResumeLayout(false);
            msMain.PerformLayout();
            ssStatus.ResumeLayout(false);
            ssStatus.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion designer
    }
}
