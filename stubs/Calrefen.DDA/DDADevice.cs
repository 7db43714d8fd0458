// Stand-in for the outside library Calrefen.DDA: a device is a subfolder of $STUB_DEVICES/dda/ (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Calrefen.DDA
{
    /// <summary>
    /// One plugged device. Its folder holds device.txt (Key=Value lines: Path, Vid, Pid,
    /// FirmwareMajor, FirmwareMinor (hex), CompileDate, SerialNumber, ProductionId,
    /// BarcodeFirmware, BuzzerVolume, RfidReader) and its configuration file config.*. What the
    /// program writes is kept in memory per folder for the run.
    /// </summary>
    public class DDADevice
    {
        private class State
        {
            public byte[] Configuration, RfidConfiguration;
            public byte[] Firmware, Bootloader, FirmwareBcr, Font;
            public DDABuzzerVolume BuzzerVolume;
            public DDARfidOperatingMode RfidMode;
            public readonly Dictionary<Guid, string> Licenses = new Dictionary<Guid, string>();
            public readonly Dictionary<int, byte[]> Images = new Dictionary<int, byte[]>();
        }

        private static readonly Dictionary<string, State> _states = new Dictionary<string, State>();

        private readonly Dictionary<string, string> _info;
        private State _state;

        /// <summary>Path ids of the plugged devices that match the pattern ('*' for any text).</summary>
        public static string[] Enumerate(string pattern)
        {
            var regex = new Regex("^" + Regex.Escape(pattern).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase);
            return Folders().Select(f => ReadInfo(f)["Path"]).Where(p => regex.IsMatch(p)).ToArray();
        }

        /// <summary>Opens the device with the given path id; throws DDAException when it is not plugged.</summary>
        public DDADevice(string path)
        {
            foreach (var folder in Folders())
            {
                var info = ReadInfo(folder);
                if (string.Equals(info["Path"], path, StringComparison.OrdinalIgnoreCase))
                {
                    _info = info;
                    lock (_states)
                    {
                        if (!_states.TryGetValue(folder, out _state))
                        {
                            var config = Directory.GetFiles(folder, "config.*").FirstOrDefault();
                            _state = new State
                            {
                                Configuration = config == null ? new byte[0] : File.ReadAllBytes(config),
                                BuzzerVolume = (DDABuzzerVolume)Enum.Parse(typeof(DDABuzzerVolume), Get("BuzzerVolume", "Medium"), true)
                            };
                            _states[folder] = _state;
                        }
                    }
                    return;
                }
            }
            throw new DDAException("Device " + path + " not found");
        }

        private static IEnumerable<string> Folders()
        {
            var root = Environment.GetEnvironmentVariable("STUB_DEVICES");
            if (string.IsNullOrEmpty(root) || !Directory.Exists(Path.Combine(root, "dda")))
            {
                return new string[0];
            }
            return Directory.GetDirectories(Path.Combine(root, "dda")).Where(d => File.Exists(Path.Combine(d, "device.txt"))).OrderBy(d => d);
        }

        private static Dictionary<string, string> ReadInfo(string folder)
        {
            var info = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { { "Path", "" } };
            foreach (var line in File.ReadAllLines(Path.Combine(folder, "device.txt")))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && !line.StartsWith("#"))
                {
                    info[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            return info;
        }

        private string Get(string key, string fallback = "")
        {
            string value;
            return _info.TryGetValue(key, out value) ? value : fallback;
        }

        private State Open
        {
            get
            {
                if (_state == null)
                {
                    throw new DDAException("Device is closed");
                }
                return _state;
            }
        }

        #region information
        public int VendorId { get { return Convert.ToInt32(Get("Vid", "0"), 16); } }
        public int ProductId { get { return Convert.ToInt32(Get("Pid", "0"), 16); } }
        public uint FirmwareVersionMajor { get { return Convert.ToUInt32(Get("FirmwareMajor", "0"), 16); } }
        public uint FirmwareVersionMinor { get { return Convert.ToUInt32(Get("FirmwareMinor", "0"), 16); } }
        public string FirmwareCompileDate { get { return Get("CompileDate"); } }
        public string SerialNumber { get { return Get("SerialNumber"); } }
        public string ProductionId { get { return Get("ProductionId"); } }
        /// <summary>Empty when the device has no barcode reader.</summary>
        public string BarcodeFirmwareVersion { get { return Get("BarcodeFirmware"); } }
        public bool HasBuzzer { get { return _info.ContainsKey("BuzzerVolume"); } }
        public bool HasRfidReader { get { return string.Equals(Get("RfidReader"), "yes", StringComparison.OrdinalIgnoreCase); } }
        #endregion

        #region settings
        public DDABuzzerVolume BuzzerVolume
        {
            get { return Open.BuzzerVolume; }
            set { Open.BuzzerVolume = value; }
        }

        public DDARfidOperatingMode RfidOperatingMode
        {
            get { return Open.RfidMode; }
            set { Open.RfidMode = value; }
        }

        public byte[] GetConfiguration()
        {
            return (byte[])Open.Configuration.Clone();
        }
        #endregion

        #region licences
        /// <summary>The stored licences (JSON text) by their Guid.</summary>
        public IDictionary<Guid, string> Licenses
        {
            get { return new Dictionary<Guid, string>(Open.Licenses); }
        }

        public string RetrieveBulkLicense(Guid guid)
        {
            string license;
            if (!Open.Licenses.TryGetValue(guid, out license))
            {
                throw new DDAException("No licence " + guid);
            }
            return license;
        }

        /// <summary>Stores a licence; refuses a JSON text that names no "Guid".</summary>
        public void StoreSignedLicense(string license)
        {
            var match = Regex.Match(license ?? "", "\"Guid\"\\s*:\\s*\"([0-9A-Fa-f-]{32,36})\"");
            if (!match.Success)
            {
                throw new DDAException("Licence names no Guid");
            }
            Open.Licenses[new Guid(match.Groups[1].Value)] = license;
        }
        #endregion

        #region updates
        /// <summary>
        /// Writes each given part of data, reporting progress from 0 to 100 per part; refuses
        /// data with no part or an empty part. Restarts the device afterwards when data.Reboot.
        /// </summary>
        public void UpdateDeviceData(DDADeviceData data, DDAProgressCallback progress)
        {
            var state = Open;
            byte[] stream = null;
            if (data.FirmwareStream != null)
            {
                var ms = new MemoryStream();
                data.FirmwareStream.CopyTo(ms);
                stream = ms.ToArray();
            }
            var parts = new[] { data.Firmware, stream, data.Bootloader, data.FirmwareBcr, data.Configuration, data.RfidConfiguration }.Where(p => p != null).ToArray();
            if (parts.Length == 0 || parts.Any(p => p.Length == 0))
            {
                throw new DDAException("No update data");
            }
            if (data.RfidConfiguration != null && !HasRfidReader)
            {
                throw new DDAException("Device has no RFID reader");
            }
            foreach (var part in parts)
            {
                for (int done = 0; done < part.Length; done += Math.Max(1, part.Length / 4))
                {
                    progress?.Invoke(done * 100 / part.Length);
                }
                progress?.Invoke(100);
            }
            state.Firmware = data.Firmware ?? stream ?? state.Firmware;
            state.Bootloader = data.Bootloader ?? state.Bootloader;
            state.FirmwareBcr = data.FirmwareBcr ?? state.FirmwareBcr;
            state.Configuration = data.Configuration ?? state.Configuration;
            state.RfidConfiguration = data.RfidConfiguration ?? state.RfidConfiguration;
            if (data.Reboot)
            {
                Reboot();
            }
        }

        /// <summary>Restarts the device: the RFID reader returns to its default mode.</summary>
        public void Reboot()
        {
            Open.RfidMode = DDARfidOperatingMode.Driver;
        }
        #endregion

        #region display
        private static int Slot(int bitmapIndex, int subIndex)
        {
            if (bitmapIndex < 0 || bitmapIndex > 3 || subIndex < 0 || subIndex > 31)
            {
                throw new DDAException("No display slot " + bitmapIndex + "/" + subIndex);
            }
            return bitmapIndex * 32 + subIndex;
        }

        /// <summary>Stores a BMP image in a display slot.</summary>
        public void StoreDisplayImage(byte[] bmp, int bitmapIndex, int subIndex)
        {
            if (bmp == null || bmp.Length < 54 || bmp[0] != 'B' || bmp[1] != 'M')
            {
                throw new DDAException("Not a BMP image");
            }
            Open.Images[Slot(bitmapIndex, subIndex)] = bmp;
        }

        public void ClearDisplayImage(int bitmapIndex, int subIndex)
        {
            Open.Images.Remove(Slot(bitmapIndex, subIndex));
        }

        /// <summary>Shows a display slot; an empty slot shows a blank screen.</summary>
        public void UseDisplayImage(int bitmapIndex, int subIndex)
        {
            Slot(bitmapIndex, subIndex);
        }

        /// <summary>Stores the display font, a PGM image (P2 or P5).</summary>
        public void StoreFont(byte[] pgm)
        {
            if (pgm == null || pgm.Length < 3 || pgm[0] != 'P' || (pgm[1] != '5' && pgm[1] != '2'))
            {
                throw new DDAException("Not a PGM font");
            }
            Open.Font = pgm;
        }
        #endregion

        public void Close()
        {
            _state = null;
        }
    }
}
