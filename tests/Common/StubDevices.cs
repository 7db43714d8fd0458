using System;
using System.IO;
using Xunit;

// The stand-ins read what is plugged in from STUB_DEVICES, a process-wide setting: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Common
{
    /// <summary>
    /// Gives each test a fresh copy of stubs/devices and points STUB_DEVICES at it, so a test may
    /// plug devices in and out (add or remove their folders) without touching the shipped samples.
    /// </summary>
    public static class StubDevices
    {
        public static string RepoRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (dir != null && !File.Exists(Path.Combine(dir, "DeviceUpdater.slnx")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        /// <summary>Copies stubs/devices to a new temporary folder, sets STUB_DEVICES to it and returns it.</summary>
        public static string Fresh()
        {
            string target = Path.Combine(Path.GetTempPath(), "stubdevices-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(RepoRoot, "stubs", "devices"), target);
            Environment.SetEnvironmentVariable("STUB_DEVICES", target);
            return target;
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }
    }
}
