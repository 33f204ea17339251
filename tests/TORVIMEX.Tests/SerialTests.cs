/*
 * Runs the treadmill client against the Treadmill device over two serial lines whose paths come
 * from environment variables. It checks the speed range, a speed set through an action, and the
 * TargetSpeedChanged event that follows. The device is started on the first line before the client
 * connects on the second. The finally block disconnects the client before disposing the device,
 * including when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TORVIMEX.Core;
using TORVIMEX.Transport;
using TORVIMEX.schemas_galdevia_org.device;
using TORVIMEX.schemas_galdevia_org.service;
using TreadmillDevice;
using Xunit;

namespace TORVIMEX.Tests
{
    /// <summary>
    /// The treadmill client against the stand-in treadmill across a pseudo-terminal pair
    /// </summary>
    public class SerialTests
    {
        /// <summary>
        /// Reads a line path from the named environment variable. When the variable is unset or
        /// empty, the test fails with a hint instead of trying to open an empty path.
        /// </summary>
        static string Line(string name)
        {
            string path = Environment.GetEnvironmentVariable(name);
            Assert.False(string.IsNullOrEmpty(path), name + " is not set: run the tests under stubs/serial/with-pty");
            return path;
        }

        [Fact]
        public void DrivesTheTreadmillOverSerialLines()
        {
            Treadmill device = new Treadmill(new SerialTransport(new SerialTransportParameter(Line("TORVIMEX_PTY_A"), 115200)));
            Assert.True(device.Start(new ProtocolOptions()));
            MCU6Treadmill_1 treadmill = new MCU6Treadmill_1();
            try
            {
                treadmill.Connect(new SerialTransport(new SerialTransportParameter(Line("TORVIMEX_PTY_B"), 115200)), new ProtocolOptions());
                ISBasicControlService control = (ISBasicControlService)treadmill["urn:schemas-galdevia-org:serviceId:BasicControl"];

                double minimal = 0, maximal = 0;
                // Both bounds come back through ref arguments, so their starting zeros are
                // overwritten.
                control.GetSpeedRange(ref minimal, ref maximal);
                Assert.Equal((0.5, 20.0), (minimal, maximal));

                List<double> seen = new List<double>();
                // The handler runs on another thread, so every add and every later read of the
                // list takes the list's lock.
                control.TargetSpeedChanged += delegate (double speed) { lock (seen) { seen.Add(speed); } };
                control.SetSpeed(6.5, 1.0);
                Assert.Equal(6.5, control.ActualSpeed);
                // Polls up to 50 times at 100 ms, about five seconds, and stops at the first event
                // seen.
                for (int i = 0; i < 50 && seen.Count == 0; i++)
                {
                    Thread.Sleep(100);
                }
                lock (seen)
                {
                    Assert.NotEmpty(seen);
                    // Every event received must carry 6.5, so an event with any other speed fails
                    // the test.
                    Assert.All(seen, speed => Assert.Equal(6.5, speed));
                }
            }
            finally
            {
                treadmill.Disconnect();
                device.Dispose();
            }
        }
    }
}
