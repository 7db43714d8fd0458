/*
 * Connects the swipe-reader adapter to the swipe sample and checks its identity, its configuration
 * text and a failing firmware update. UpdateFirmware creates and connects its own reader, sends
 * the text as ASCII and waits for the finished event.
 */
using System;
using System.IO;
using System.Text;
using DeviceUpdater.Model.Device;
using Tests.Common;
using Xunit;

namespace Tests.DeviceUpdater.Model
{
    /// <summary>The swipe reader over the Calrefen.SwipeReaderDevAPI stand-in.</summary>
    public class SwipeReaderDeviceTests
    {
        private static DeviceEvents UpdateFirmware(string firmware)
        {
            var reader = new SwipeReaderDevice();
            Assert.True(reader.Connect());
            var events = new DeviceEvents();
            reader.FirmwareUpdateFinished += events.OnFinished;
            Assert.True(reader.SetFirmware(Encoding.ASCII.GetBytes(firmware)));
            events.Wait();
            return events;
        }

        [Fact]
        public void ConnectReadsTheReader()
        {
            StubDevices.Fresh();
            var reader = new SwipeReaderDevice();
            Assert.True(reader.Connect());
            Assert.Equal(CalrefenDeviceTypes.SwipeReaderDevice, reader.DeviceType);
            Assert.Equal("00000005", reader.FirmwareMajor);
            Assert.Equal("SWR-200212-0301", reader.SerialNo);
            // The reader's configuration is text that begins with a Tracks= line.
            Assert.StartsWith("Tracks=", Encoding.ASCII.GetString(reader.GetConfig()));
        }

        [Fact]
        public void EmptyFirmwareFailsAndUnpluggedReaderDoesNotConnect()
        {
            var root = StubDevices.Fresh();
            // A lone line break holds no HEX records, so the update fails; deleting the swipe
            // folder then unplugs the reader.
            Assert.False(UpdateFirmware("\r\n").Finished.Successful);
            Directory.Delete(Path.Combine(root, "swipe"), true);
            Assert.False(new SwipeReaderDevice().Connect());
        }
    }
}
