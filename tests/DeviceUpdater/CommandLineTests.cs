/*
 * Runs the program's two command-line modes end to end through App, which starts Program.Main with
 * the given arguments and leaves only the named sample device plugged, then Exit waits for Main to
 * return its exit code. The /dup tests check what a package leaves on the device and which
 * DupExitCode each failure gives. The /dump tests check the text file written and the DumpExitCode
 * for each failure. The shipped packages are only read here; a test that must alter one works on a
 * copy.
 */
using System;
using System.IO;
using Calrefen.DDA;
using DeviceUpdater.Controller;
using Tests.Common;
using Xunit;

namespace Tests.DeviceUpdater
{
    /// <summary>
    /// Jobs D14 and D15: the command-line modes /dup and /dump, run as Program.Main runs them,
    /// with their exit codes.
    /// </summary>
    public class CommandLineTests
    {
        private static readonly string Packages = Path.Combine(StubDevices.RepoRoot, "stubs", "devices", "packages");

        private static readonly string Package = Path.Combine(Packages, "ID-1_GO_Update.dup");

        [Fact]
        public void D14_DupRunsTheSamplePackage()
        {
            using (var app = new App("dda/id1go", "/dup", Package))
            {
                Assert.Equal(0, app.Exit());
                Assert.Equal(CallMode.Dup, MainController.CallMode);
                // In these modes the window object exists but is never shown.
                Assert.False(MainController.MainForm.Visible);
                // A second handle on the same sample folder reads back what the package wrote: the
                // configuration must equal the package's ini byte for byte, and the licences must
                // include the package's Guid.
                var device = new DDADevice("ID1\\0001");
                Assert.Equal(File.ReadAllBytes(Path.Combine(Packages, "ID-1_GO_Config_20240301.ini")), device.GetConfiguration());
                Assert.Contains(new Guid("6f1c2a5e-3b7d-4e21-9a0c-5d8e7f613b42"), device.Licenses.Keys);
                Assert.False(MainController.Instance.Device.Connected);
            }
        }

        /// <summary>
        /// A null device makes App delete every sample folder, so nothing is plugged; missing.dup
        /// does not exist, so the package can't be read; the ID-1 GO package on a QUEUE Buster
        /// gives WrongDevice.
        /// </summary>
        [Theory]
        [InlineData(null, "ID-1_GO_Update.dup", DupExitCode.NoDevice)]
        [InlineData("dda/id1go", "missing.dup", DupExitCode.PackageUnreadable)]
        [InlineData("dda/queuebuster", "ID-1_GO_Update.dup", DupExitCode.WrongDevice)]
        public void D14_DupErrorsHaveTheirExitCodes(string device, string package, DupExitCode code)
        {
            using (var app = new App(device, "/dup", Path.Combine(Packages, package)))
            {
                Assert.Equal((int)code, app.Exit());
            }
        }

        [Fact]
        public void D14_DupStopsAtTheFirstFailingStep()
        {
            // The package and its files go to a fresh temporary folder, so the licence can be
            // replaced without touching the shipped samples.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(Packages))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            // The device refuses a licence that names no Guid.
            File.WriteAllText(Path.Combine(folder, "ID-1_GO_License.lic"), "{ \"ArticleName\": \"no Guid\" }");

            using (var app = new App("dda/id1go", "/dup", Path.Combine(folder, "ID-1_GO_Update.dup")))
            {
                // The package's configuration is still on the device, although the run ends with
                // StepFailed.
                Assert.Equal((int)DupExitCode.StepFailed, app.Exit());
                var device = new DDADevice("ID1\\0001");
                Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "ID-1_GO_Config_20240301.ini")), device.GetConfiguration());
            }
        }

        [Fact]
        public void D15_DumpWritesTheDeviceInformation()
        {
            string file = Path.GetTempFileName();
            using (var app = new App("dda/penta4x", "/dump", file))
            {
                Assert.Equal(0, app.Exit());
                Assert.Equal(CallMode.Dump, MainController.CallMode);
                // One "Name: value" line per property of the PENTA 4X sample, in exactly this
                // order.
                Assert.Equal(new[]
                {
                    "Device Type: PENTA Scanner 4X",
                    "USB VID: 0x1AC2",
                    "USB PID: 0x0205",
                    "Firmware Version: 11110101.00000035",
                    "Firmware Compile Date: 2022-11-03 14:05:37",
                    "Serial Number: P4X-221103-0117",
                    "Production ID: PENTA4X-B",
                    "BCR Firmware Version: BCR 3.2.1"
                }, File.ReadAllLines(file));
            }
        }

        [Theory]
        [InlineData(null, DumpExitCode.NoDevice)]
        [InlineData("dda/penta4x", DumpExitCode.FileNotWritten)]
        public void D15_DumpErrorsHaveTheirExitCodes(string device, DumpExitCode code)
        {
            // The folder named by a fresh Guid is never created, so the file can't be written;
            // with nothing plugged the expected code is still NoDevice, so the device check comes
            // first.
            using (var app = new App(device, "/dump", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "dump.txt")))
            {
                Assert.Equal((int)code, app.Exit());
            }
        }
    }
}
