/*
 * Shows the licenses stored on the connected device. The GUID constructor asks
 * MainController.Instance.Device.ShowLicense for each GUID's text and stores it in Licenses under
 * the GUID's string form. It then binds the list box to LicenseNames, which reads each stored text
 * as JSON to get its article name. Selecting a name uses its list position as an index into _guids
 * and shows the matching stored text, so list positions must line up with _guids order. Any
 * exception during construction or selection is logged and swallowed, which can leave the window
 * open with an empty or partial list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using DeviceUpdater.Controller;
using DeviceUpdater.Utils;
using Newtonsoft.Json;

namespace DeviceUpdater
{
    /// <summary>
    /// Window for the license informations.
    /// </summary>
    public partial class LicenseWindow : Form
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Dictionary of licenses.
        /// </summary>
        public Dictionary<string, string> Licenses
        {
            get { return _licenses; }
            // Replaces the whole dictionary; the GUID constructor adds to whatever instance is
            // current at that point.
            set { _licenses = value; }
        }

        /// <summary>
        /// Internal license dictionary
        /// </summary>
        private Dictionary<String, String> _licenses = new Dictionary<String, String>();

        /// <summary>
        /// Keeps the GUIDs in the order they were passed in, because the selection handler maps
        /// list indexes straight onto this array.
        /// </summary>
        private Guid[] _guids;

        /// <summary>
        /// List of license article names.
        /// </summary>
        public List<String> LicenseNames
        {
            get
            {
                var licenseNames = new List<String>();
                // Names come out in the enumeration order of Licenses.Keys, and the selection
                // handler assumes that order matches _guids.
                var guids = new List<string>(Licenses.Keys);
                foreach (var guid in guids)
                {
                    var license = Licenses[guid];
                    // Every stored value must deserialize as DeviceUpdater.License.License. If one
                    // does not, the getter throws, and in the constructor that exception is caught
                    // before DataSource is set.
                    var licenseObject = JsonConvert.DeserializeObject<DeviceUpdater.License.License>(license);
                    var articleName = licenseObject.ArticleName;
                    licenseNames.Add(articleName);
                }

                return licenseNames;
            }
        }

        /// <summary>
        /// Standard constructor
        /// </summary>
        public LicenseWindow()
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
            }
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Constructor with licenses
        /// </summary>
        /// <param name="guids">GUIDs of the licenses.</param>
        public LicenseWindow(Guid[] guids)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("guids", guids));
            }
            try
            {
                InitializeComponent();
                _guids = guids;
                foreach (var guid in _guids)
                {
                    var license = MainController.Instance.Device.ShowLicense(guid);
                    // Turns bare line feeds into the platform newline so the multiline text box
                    // breaks lines. If ShowLicense returns null, or a GUID repeats so that Add
                    // throws, the catch logs it, the remaining GUIDs are skipped and the list box
                    // stays unbound.
                    Licenses.Add(guid.ToString(), license.Replace("\n", Environment.NewLine));
                }
                this.lstBxLicenses.DataSource = LicenseNames;
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Occurs when the selection of the list box of license names changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LstBxLicenses_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                _log.Debug(LogUtils.GetParamLog("sender", sender));
                _log.Debug(LogUtils.GetParamLog("e", e));
            }
            try
            {
                // With nothing selected the index is -1, so the array lookup throws, the catch
                // logs it and the text box keeps its previous content.
                var index = ((ListBox)sender).SelectedIndex;
                var guid = _guids[index].ToString();
                var license = Licenses[guid];
                tbLicense.Text = license;
                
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

        private static String FormatJson(String json)
        {
            dynamic parsedJson = JsonConvert.DeserializeObject(json);
            return JsonConvert.SerializeObject(parsedJson, Formatting.Indented);
        }
    }
}
