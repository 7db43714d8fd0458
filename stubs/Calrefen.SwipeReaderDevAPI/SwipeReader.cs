// Stand-in for the outside library Calrefen.SwipeReaderDevAPI: the reader is $STUB_DEVICES/swipe/ (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Calrefen.SwipeReaderDevAPI
{
    /// <summary>
    /// The plugged swipe reader. Its folder holds device.txt (Key=Value lines: Vid, Pid,
    /// FirmwareMajor, FirmwareMinor, CompileDate, SerialNumber) and config.txt. Methods return 0
    /// on success. What the program writes is kept in memory for the run.
    /// </summary>
    public class SwipeReader
    {
        private static readonly Dictionary<string, byte[]> _configs = new Dictionary<string, byte[]>();
        private string _folder;
        private Dictionary<string, string> _info;

        /// <summary>Opens the reader; 1 when none is plugged.</summary>
        public int Open()
        {
            var root = Environment.GetEnvironmentVariable("STUB_DEVICES");
            var folder = string.IsNullOrEmpty(root) ? null : Path.Combine(root, "swipe");
            if (folder == null || !File.Exists(Path.Combine(folder, "device.txt")))
            {
                return 1;
            }
            _folder = Path.GetFullPath(folder);
            _info = File.ReadAllLines(Path.Combine(folder, "device.txt"))
                .Where(l => l.IndexOf('=') > 0 && !l.StartsWith("#"))
                .ToDictionary(l => l.Substring(0, l.IndexOf('=')).Trim(), l => l.Substring(l.IndexOf('=') + 1).Trim(), StringComparer.OrdinalIgnoreCase);
            return 0;
        }

        public void Close()
        {
            _folder = null;
        }

        private string Get(string key)
        {
            if (_folder == null)
            {
                throw new InvalidOperationException("Reader not open");
            }
            string value;
            return _info.TryGetValue(key, out value) ? value : "";
        }

        public int GetVid() { return Convert.ToInt32(Get("Vid"), 16); }
        public int GetPid() { return Convert.ToInt32(Get("Pid"), 16); }
        public string GetFirmwareMajor() { return Get("FirmwareMajor"); }
        public string GetFirmwareMinor() { return Get("FirmwareMinor"); }
        public string GetCompileDate() { return Get("CompileDate"); }
        public string GetSerialNumber() { return Get("SerialNumber"); }

        public byte[] GetConfiguration()
        {
            Get("Vid");
            lock (_configs)
            {
                byte[] config;
                if (!_configs.TryGetValue(_folder, out config))
                {
                    var file = Path.Combine(_folder, "config.txt");
                    config = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
                }
                return config;
            }
        }

        /// <summary>1 for an empty configuration.</summary>
        public int SetConfiguration(byte[] config)
        {
            Get("Vid");
            if (config == null || config.Length == 0)
            {
                return 1;
            }
            lock (_configs)
            {
                _configs[_folder] = config;
            }
            return 0;
        }

        /// <summary>
        /// Writes the firmware line by line, calling handler.OnEvent once per line; the last call
        /// has finished set. An empty firmware ends at once with finished set and success not.
        /// Returns 0 on success.
        /// </summary>
        public int UpdateFirmware(string firmware, UpdateInfoHandler handler)
        {
            Get("Vid");
            var lines = (firmware ?? "").Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToArray();
            if (lines.Length == 0)
            {
                handler.OnEvent(0, 0, 1, 0, null);
                return 1;
            }
            for (int i = 1; i <= lines.Length; i++)
            {
                int last = i == lines.Length ? 1 : 0;
                handler.OnEvent(i, lines.Length, last, last, null);
            }
            return 0;
        }
    }
}
