using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using DeviceUpdater.Utils;
using log4net;

namespace DeviceUpdater.Controller
{
    /// <summary>
    /// Outcome of a check: the file fits the device, it does not, or no rule covers the device.
    /// </summary>
    public enum ValidationResult
    {
        Valid,
        NotValid,
        NotDefined
    }

    /// <summary>
    /// Checks update files against the rules in UpdateRules.xml beside the program. A rule
    /// (Device) is found by VID, PID and a pattern on the firmware ("majorHex.minorHex"); its
    /// Firmware, Config and Bootloader elements give the file-name patterns that fit it. With no
    /// matching Device, or no element of the kind asked for, the result is NotDefined.
    /// </summary>
    public class UpdateValidator
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(UpdateValidator));

        public const string RulesFileName = "UpdateRules.xml";

        private readonly XElement _rules = new XElement("UpdateRules");

        public UpdateValidator()
        {
            string file = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), RulesFileName);
            try
            {
                _rules = XDocument.Load(file).Root;
            }
            catch (Exception ex)
            {
                // Without rules every check is NotDefined, so the user is asked each time.
                _log.Error("Update rules not read from " + file, ex);
            }
        }

        public ValidationResult ValidateFirmware(string vid, string pid, string firmwareHex, string fileName)
        {
            return Validate("Firmware", vid, pid, firmwareHex, fileName);
        }

        public ValidationResult ValidateConfig(string vid, string pid, string firmwareHex, string fileName)
        {
            return Validate("Config", vid, pid, firmwareHex, fileName);
        }

        public ValidationResult ValidateBootloader(string vid, string pid, string firmwareHex, string fileName)
        {
            return Validate("Bootloader", vid, pid, firmwareHex, fileName);
        }

        /// <summary>
        /// The name of the rule's device, or "Unknown device" when no rule covers it.
        /// </summary>
        public string GetDeviceTypeName(string vid, string pid, string firmwareHex)
        {
            return (string)FindDevice(vid, pid, firmwareHex)?.Attribute("Name") ?? "Unknown device";
        }

        /// <summary>
        /// Checks the content by the file's extension: an .xml file must be well-formed XML, an
        /// .ini file may hold only [sections], key=value lines, comments (; or #) and empty lines.
        /// Other kinds are NotDefined.
        /// </summary>
        public ValidationResult ValidateConfigFileFormat(string path)
        {
            if (_log.IsDebugEnabled) { _log.Debug(LogUtils.GetParamLog("path", path)); }

            try
            {
                switch (Path.GetExtension(path).ToLowerInvariant())
                {
                    case ".xml":
                        XDocument.Load(path);
                        return ValidationResult.Valid;

                    case ".ini":
                        return File.ReadAllLines(path).Select(l => l.Trim()).All(l => l.Length == 0 || Regex.IsMatch(l, @"^(\[[^\]]+\]|[;#].*|[^=\[;#][^=]*=.*)$"))
                            ? ValidationResult.Valid : ValidationResult.NotValid;
                }
            }
            catch (XmlException)
            {
                return ValidationResult.NotValid;
            }

            return ValidationResult.NotDefined;
        }

        private XElement FindDevice(string vid, string pid, string firmwareHex)
        {
            return _rules.Elements("Device").FirstOrDefault(d =>
                string.Equals((string)d.Attribute("Vid"), vid, StringComparison.OrdinalIgnoreCase) &&
                string.Equals((string)d.Attribute("Pid"), pid, StringComparison.OrdinalIgnoreCase) &&
                Regex.IsMatch(firmwareHex ?? "", (string)d.Attribute("Firmware") ?? ""));
        }

        private ValidationResult Validate(string kind, string vid, string pid, string firmwareHex, string fileName)
        {
            var patterns = FindDevice(vid, pid, firmwareHex)?.Elements(kind).Select(e => (string)e.Attribute("File")).ToList();

            ValidationResult result = patterns == null || patterns.Count == 0 ? ValidationResult.NotDefined
                : patterns.Any(p => Regex.IsMatch(fileName, p, RegexOptions.IgnoreCase)) ? ValidationResult.Valid : ValidationResult.NotValid;

            _log.Info(kind + " file " + fileName + " for " + vid + "/" + pid + " firmware " + firmwareHex + ": " + result);
            return result;
        }
    }
}
