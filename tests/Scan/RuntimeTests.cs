/*
 * Checks the runtime's properties, log filtering and event queue. A missing property key reads as
 * "", and enumeration yields only Name and Version. Log events pass only up to MaxLogLevel and
 * reach both RaiseLogEvent handlers and the obsolete OnLog callback. Queued device events keep
 * HandleNextEvent returning true until the device is disposed and the handlers are removed.
 */
using System.Collections.Generic;
using Calrefen.Scan;
using Tests.Common;
using Xunit;

namespace Tests.Scan
{
    public class RuntimeTests
    {
        [Fact]
        public void PropertiesLogLevelsAndEventPump()
        {
            StubDevices.Fresh();
            Dictionary props = Runtime.Properties;
            Assert.Equal("1.0.0", props["Version"]);
            Assert.Equal("", props["Missing"]);
            List<string> keys = new List<string>();
            foreach (KeyValuePair<string, string> p in props) keys.Add(p.Key);
            Assert.Equal(new[] { "Name", "Version" }, keys);

            List<LogLevel> events = new List<LogLevel>();
            List<string> legacy = new List<string>();
            LogEventHandler h = (s, e) => events.Add(e.LogLevel);
            Runtime.RaiseLogEvent += h;
#pragma warning disable 612
            // Warning 612 is the obsolete-member warning, suppressed only around the legacy
            // callback.
            Runtime.OnLog = (l, m) => legacy.Add(m);
#pragma warning restore 612
            using (Device device = new Device(null))
            {
                device.RaiseStateEvent += (s, e) => { };
                Runtime.MaxLogLevel = LogLevel.Error;
                device.Open();
                Assert.Empty(events);
                Runtime.MaxLogLevel = LogLevel.Info;
                device.Close();
                Assert.Equal(LogLevel.Info, events[0]);
                Assert.Contains("Closing device", legacy);
                Assert.True(Runtime.HandleNextEvent(10));
            }
            Runtime.RaiseLogEvent -= h;
            Runtime.OnLog = null;
            Assert.False(Runtime.HandleNextEvent(10));
        }
    }
}
