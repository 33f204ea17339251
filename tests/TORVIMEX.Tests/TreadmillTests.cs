/*
 * Runs the client against a Treadmill device served over loopback TCP. It checks connection,
 * actions, variables, events, discovery, device refusals, timeouts and restarts, through the typed
 * wrapper and the level 1 and level 2 APIs. Each test gets a fresh device on a free port from the
 * constructor. Every client made through Connect is recorded so Dispose can disconnect it before
 * disposing the device. Level 1 calls reach the same connection through the Core.Core singleton
 * and the wrapper's transport id. Parallel test runs are switched off for the assembly, so tests
 * that share that singleton do not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TORVIMEX.Core;
using TORVIMEX.Core.Description;
using TORVIMEX.Core.Exception;
using TORVIMEX.Core.Messages;
using TORVIMEX.Level1;
using TORVIMEX.Level2;
using TORVIMEX.Transport;
using TORVIMEX.schemas_galdevia_org.device;
using TORVIMEX.schemas_galdevia_org.service;
using TreadmillDevice;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TORVIMEX.Tests
{
    /// <summary>
    /// The treadmill client against the stand-in treadmill over loopback TCP
    /// </summary>
    public class TreadmillTests : IDisposable
    {
        /// <summary>
        /// Key under which the wrapper's indexer returns the basic control service; the level 2
        /// service is looked up by the same key.
        /// </summary>
        const string ServiceId = "urn:schemas-galdevia-org:serviceId:BasicControl";
        const string DeviceType = "urn:schemas-galdevia-org:device:MCU6Treadmill:1";

        /// <summary>
        /// Held as text because TCPTransportParameter takes the port as a string;
        /// ServesAgainAfterARestartOnAllAddresses parses it back.
        /// </summary>
        readonly string Port;
        readonly Treadmill Device;
        /// <summary>
        /// Every wrapper made by Connect, disconnected in Dispose.
        /// </summary>
        readonly List<MCU6Treadmill_1> Clients = new List<MCU6Treadmill_1>();

        public TreadmillTests()
        {
            // Binding to port 0 lets the system pick a free port, which is read and then released
            // so the device can bind it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Port = port.ToString();
            Device = new Treadmill(new TCPServerTransport(IPAddress.Loopback, port));
            Assert.True(Device.Start(new ProtocolOptions()));
        }

        /// <summary>
        /// Runs after every test. Clients a test already disconnected are disconnected again, and a
        /// device a test already disposed is disposed again.
        /// </summary>
        public void Dispose()
        {
            foreach (MCU6Treadmill_1 client in Clients)
            {
                client.Disconnect();
            }
            Device.Dispose();
        }

        /// <summary>
        /// Each call returns a new transport object for the device's port, so each connection or
        /// search gets its own.
        /// </summary>
        ITransport Transport()
        {
            return new TCPTransport(new TCPTransportParameter(IPAddress.Loopback.ToString(), Port));
        }

        /// <summary>
        /// Connects a new wrapper, with default protocol options unless options are given, and
        /// records it for Dispose.
        /// </summary>
        MCU6Treadmill_1 Connect(ProtocolOptions options = null)
        {
            MCU6Treadmill_1 treadmill = new MCU6Treadmill_1();
            treadmill.Connect(Transport(), options ?? new ProtocolOptions());
            Clients.Add(treadmill);
            return treadmill;
        }

        static ISBasicControlService Control(MCU6Treadmill_1 treadmill)
        {
            return (ISBasicControlService)treadmill[ServiceId];
        }

        /// <summary>
        /// Maps the wrapper's transport object to the id that level 1 calls on Core.Core take.
        /// </summary>
        static int TransportId(MCU6Treadmill_1 treadmill)
        {
            return Core.Core.GetInstance.GetTransportId(treadmill.GetTransportObject());
        }

        /// <summary>
        /// Polls up to 50 times at 100 ms and returns without failing if the condition never holds;
        /// the caller's assertions then report the failure.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 50 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void ConnectsTheTreadmillWrapper()
        {
            MCU6Treadmill_1 treadmill = Connect();
            Assert.Equal(DeviceType, treadmill.DeviceType);
            Assert.True(treadmill.DeviceLoaded);
            Assert.Equal(ServiceId, Assert.Single(treadmill.Services).ServiceId);
            Assert.Equal(ConnectionStatus.ConnectionStatusFlag.Connected, treadmill.ConnectionStatus.Status);

            // a second wrapper over the connected device
            MCU6Treadmill_1 wrapper = new MCU6Treadmill_1();
#pragma warning disable 618
            // The obsolete overload wraps an already connected level 2 device instead of opening a
            // transport; the CS0618 warning is silenced only around it.
            wrapper.Connect(treadmill.TORVIMEXDevice);
#pragma warning restore 618
            // The second wrapper reads over the first wrapper's connection; no speed has been set
            // yet, so it reads 0.
            Assert.Equal(0.0, Control(wrapper).ActualSpeed);
        }

        [Fact]
        public void ActionsTakeInArgumentsAndReturnOutArguments()
        {
            ISBasicControlService control = Control(Connect());
            // Four in arguments; GetPersonData below must return the same values through its ref
            // out arguments.
            control.SetPersonData('F', 41, 168, 61.5);

            char gender = ' ';
            int age = 0, height = 0;
            double weight = 0;
            control.GetPersonData(ref gender, ref age, ref height, ref weight);
            Assert.Equal(('F', 41, 168, 61.5), (gender, age, height, weight));

            string deviceType = null, serialNumber = null, firmwareVersion = null;
            control.GetDeviceInformation(ref deviceType, ref serialNumber, ref firmwareVersion);
            Assert.Equal(new[] { "MCU6 treadmill stand-in", "0001", "1.0" }, new[] { deviceType, serialNumber, firmwareVersion });
        }

        [Fact]
        public void ReadsAVariableAnActionChanged()
        {
            ISBasicControlService control = Control(Connect());
            control.SetSpeed(7.25, 1.0);
            Assert.Equal(7.25, control.ActualSpeed);
            Assert.Equal(7.25, control.TargetSpeed);
            control.Stop();
            Assert.Equal(0.0, control.ActualSpeed);
        }

        [Fact]
        public void EventsReachAHandlerUntilItIsRemoved()
        {
            MCU6Treadmill_1 treadmill = Connect();
            ISBasicControlService control = Control(treadmill);
            List<double> seen = new List<double>();
            OnChangeBasicRemoteServiceTargetSpeed handler = delegate (double speed) { lock (seen) { seen.Add(speed); } };

            control.TargetSpeedChanged += handler;
            // Adding the first handler subscribes at level 1, so the status map for this transport
            // id and device index 0 must hold 21 entries, each true.
            Dictionary<int, bool> status = Core.Core.GetInstance.GetEventSubscriptionStatus(TransportId(treadmill), 0);
            Assert.Equal(21, status.Count);
            Assert.All(status.Values, Assert.True);

            control.SetSpeed(3.5, 1.0);
            // Delivery is asynchronous, so the test waits for at least one event before checking
            // values.
            WaitFor(() => { lock (seen) { return seen.Count > 0; } });
            lock (seen)
            {
                // a new subscriber may also be handed the current value once it is known
                Assert.NotEmpty(seen);
                Assert.All(seen, speed => Assert.Equal(3.5, speed));
            }

            // Removing the only handler ends the level 1 subscription, so every status flag turns
            // false.
            control.TargetSpeedChanged -= handler;
            Assert.All(Core.Core.GetInstance.GetEventSubscriptionStatus(TransportId(treadmill), 0).Values, Assert.False);
            control.SetSpeed(4.5, 1.0);
            // Negative check: a fixed 300 ms wait gives any 4.5 event time to arrive before the
            // assertion that none did.
            Thread.Sleep(300);
            lock (seen)
            {
                Assert.DoesNotContain(4.5, seen);
            }
        }

        [Fact]
        public void AFailingOrLeavingHandlerLeavesTheOthers()
        {
            MCU6Treadmill_1 treadmill = Connect();
            ISBasicControlService control = Control(treadmill);

            // level 2: a failing callback is dropped, and a second callback for the variable is not handed the old value again
            IService service = treadmill.TORVIMEXDevice.Services[ServiceId];
            List<string> seen = new List<string>();
            // Registered ahead of the recording callback; its throw must not keep 'first' from
            // being called.
            service.AddEventCallback(delegate { throw new InvalidOperationException("callback fault"); }, "TargetSpeed");
            service.AddEventCallback(delegate (IService s, string name, object value) { lock (seen) { seen.Add("first " + value); } }, "TargetSpeed");
            control.SetSpeed(5.5, 1.0);
            WaitFor(() => { lock (seen) { return seen.Contains("first 5.5"); } });
            // the current value is handed on from the thread pool, so its queue is let run empty
            WaitFor(() => ThreadPool.PendingWorkItemCount == 0);
            // Added after 5.5 was already delivered. The checks below require that it never
            // receives 'second 5.5', only later changes.
            service.AddEventCallback(delegate (IService s, string name, object value) { lock (seen) { seen.Add("second " + value); } }, "TargetSpeed");
            WaitFor(() => ThreadPool.PendingWorkItemCount == 0);
            // Extra pause so a late hand-over of the old value to 'second' would land before the
            // next speed change and be caught by DoesNotContain.
            Thread.Sleep(200);
            control.SetSpeed(6.5, 1.0);
            WaitFor(() => { lock (seen) { return seen.Contains("second 6.5"); } });
            lock (seen)
            {
                Assert.Contains("first 6.5", seen);
                Assert.DoesNotContain("second 5.5", seen);
                seen.Clear();
            }

            // level 1: the same for a failing handler, and one handler leaving does not end the events of the others
            int id = TransportId(treadmill);
            EventHandler<VariableChangedEventArgs> failing = delegate { throw new InvalidOperationException("handler fault"); };
            EventHandler<VariableChangedEventArgs> leaving = delegate (object s, VariableChangedEventArgs e) { lock (seen) { seen.Add("leaving " + e.VarValue.GetValueAsString); } };
            EventHandler<VariableChangedEventArgs> staying = delegate (object s, VariableChangedEventArgs e) { lock (seen) { seen.Add("staying " + e.VarValue.GetValueAsString); } };
            // Variable index 3 on device 0 gets three separate handlers; each SubscribeToEvents
            // call adds one handler.
            Core.Core.GetInstance.SubscribeToEvents(id, 0, new[] { 3 }, failing);
            Core.Core.GetInstance.SubscribeToEvents(id, 0, new[] { 3 }, leaving);
            Core.Core.GetInstance.SubscribeToEvents(id, 0, new[] { 3 }, staying);
            control.SetSpeed(3.5, 1.0);
            // Level 1 values arrive as formatted strings, so the speed 3.5 shows up as "3.50".
            WaitFor(() => { lock (seen) { return seen.Contains("staying 3.50"); } });
            // Removes only the 'leaving' handler; 'failing' and 'staying' stay subscribed to the
            // same variable.
            Core.Core.GetInstance.UnSubscribeFromEvents(id, 0, new[] { 3 }, leaving);
            control.SetSpeed(4.5, 1.0);
            WaitFor(() => { lock (seen) { return seen.Contains("staying 4.50"); } });
            lock (seen)
            {
                Assert.Contains("staying 4.50", seen);
                Assert.Contains("leaving 3.50", seen);
                // 'leaving' got 3.5 before its removal and nothing after, while 'staying' still
                // received 4.5.
                Assert.DoesNotContain("leaving 4.50", seen);
            }
        }

        [Fact]
        public void UpdatesVariablesThroughBothLevels()
        {
            MCU6Treadmill_1 treadmill = Connect();
            // Writes raw UTF-8 text "72" at level 1 to variable 14; the typed wrapper must then
            // read HeartRate as the unsigned 72.
            Core.Core.GetInstance.UpdateVariable(TransportId(treadmill), 0, 14, new TORVIMEXValue(Encoding.UTF8.GetBytes("72")));
            Assert.Equal(72u, Control(treadmill).HeartRate);

            IService service = treadmill.TORVIMEXDevice.Services[ServiceId];
            // Level 2 update by variable name, read back through the wrapper.
            service.UpdateVariable("Errors", "belt worn");
            Assert.Equal("belt worn", Control(treadmill).Errors);
        }

        [Fact]
        public void FindsTheDevice()
        {
            ProtocolOptions options = new ProtocolOptions();
            // Discovery through one transport must find exactly the one device with its type and
            // UDN.
            IDevicesInformation all = Level1.DeviceFinder.GetInstance.FindAllDevices(new[] { Transport() }, options);
            Assert.Equal(1, all.Count);
            foreach (IDeviceInformation found in all)
            {
                Assert.Equal(new[] { DeviceType, "656e2f39-34ae-41b5-8f46-8d958a9ca329" }, new[] { found.DeviceType, found.UDN });
            }

            // FindByType yields transport ids. The one found stays open for the level 1 query and
            // description calls below until DisposeTransportID releases it.
            int id = Assert.Single(Level1.DeviceFinder.GetInstance.FindByType(new[] { Transport() }, DeviceType, options));
            Assert.Equal("0", Core.Core.GetInstance.QueryVariable(id, 0, 2).GetValueAsString);
            RootDescription root = (RootDescription)Core.Core.GetInstance.GetDescription(id, 0, Description.DescriptionTypes.RootDescription);
            Assert.Equal(DeviceType, Assert.Single(root.DeviceList).DeviceType);
            Core.Core.GetInstance.DisposeTransportID(id);

            // The level 2 search returns an IDevice that is disposed to release its connection
            // before the next searches.
            IDevice device = Assert.Single(Level2.DeviceFinder.GetInstance.FindByType(new Uri(DeviceType), new[] { Transport() }, options));
            Assert.Equal(DeviceType, device.Type);
            device.Dispose();

            // a search for another type, or for a higher version, lets the device go again
            Assert.Empty(Level1.DeviceFinder.GetInstance.FindByType(new[] { Transport() }, "urn:schemas-galdevia-org:device:Bike:1", options));
            Assert.Empty(Level2.DeviceFinder.GetInstance.FindByType(new Uri("urn:schemas-galdevia-org:device:MCU6Treadmill:2"), new[] { Transport() }, options));
            // A normal connection afterwards shows that the failed searches released the device.
            Assert.True(Connect().DeviceLoaded);
        }

        [Fact]
        public void DeviceRefusalsArriveWithTheirCode()
        {
            MCU6Treadmill_1 treadmill = Connect();
            // The device refuses 99, and the exception carries the device's own code, compared
            // with Treadmill.SpeedOutOfRange.
            DeviceErrorException refused = Assert.Throws<DeviceErrorException>(() => Control(treadmill).SetSpeed(99, 1.0));
            Assert.Equal((int)Treadmill.SpeedOutOfRange, refused.DeviceErrorCode);

            // Querying variable 17 is refused with UnknownVariable. The read that follows shows
            // the connection still answers after a refusal.
            refused = Assert.Throws<DeviceErrorException>(() => Core.Core.GetInstance.QueryVariable(TransportId(treadmill), 0, 17));
            Assert.Equal((int)Treadmill.UnknownVariable, refused.DeviceErrorCode);
            Assert.Equal(0.0, Control(treadmill).ActualSpeed);
        }

        [Fact]
        public void ResetMakesAConnectionUsableAfterATimeout()
        {
            // A 500 ms message timeout keeps the unanswered requests below short.
            MCU6Treadmill_1 treadmill = Connect(new ProtocolOptions() { MessageTimeout = 500 });
            int id = TransportId(treadmill);
            // the device cannot parse a value holding a reserved element and does not answer
            Assert.Throws<ConnectionException>(() => Core.Core.GetInstance.UpdateVariable(id, 0, 16, new TORVIMEXValue(Encoding.UTF8.GetBytes("a*Qb"))));
            // After the timeout even a plain read throws, until ResetConnection is called.
            Assert.Throws<TORVIMEXException>(() => Control(treadmill).ActualSpeed);

            treadmill.TORVIMEXDevice.ResetConnection();
            Assert.Equal(ConnectionStatus.ConnectionStatusFlag.Connected, treadmill.ConnectionStatus.Status);
            Assert.Equal(0.0, Control(treadmill).ActualSpeed);

            // the stand-in fails on an action it does not know and does not answer, but goes on serving
            Assert.Throws<ConnectionException>(() => Core.Core.GetInstance.InvokeAction(id, 0, 99, new List<Level1Argument>()));
            // The second timeout again needs its own reset before the next read succeeds.
            treadmill.TORVIMEXDevice.ResetConnection();
            Assert.Equal(0.0, Control(treadmill).ActualSpeed);
        }

        [Fact]
        public void CollectsFramesTheClientCannotParse()
        {
            Connect();
            // The result is discarded so that frames collected before this point do not count in
            // the Single check below.
            Core.Core.GetInstance.GetInvalidMessages();
            List<UpdatedVariable> updates = new List<UpdatedVariable>() { new UpdatedVariable(new Level1Argument(16, Encoding.UTF8.GetBytes("a*Qb"))) };
            // The device pushes an event whose value holds the reserved element, so the client
            // cannot parse the frame.
            Device.SendEventMessageToClient(0, 0, updates, true, false);

            List<InvalidMessageMessage> invalid = new List<InvalidMessageMessage>();
            // Frames from successive polls are added up until at least one arrives.
            WaitFor(() => { invalid.AddRange(Core.Core.GetInstance.GetInvalidMessages()); return invalid.Count > 0; });
            // The raw frame text must contain the variable index and the unparseable value.
            Assert.Contains("*V16:a*Qb", Encoding.UTF8.GetString(Assert.Single(invalid).Message.ToArray()));
        }

        [Fact]
        public void ServesASecondClientAfterTheFirst()
        {
            // a client that only disposes its transport lets the device go as well
            using (TCPTransport raw = (TCPTransport)Transport())
            {
                // Opening and disposing a bare transport, with no protocol exchange, must still
                // leave the device free for the next client.
                Assert.True(raw.Open());
            }
            MCU6Treadmill_1 first = Connect();
            Control(first).SetSpeed(2.5, 1.0);
            first.Disconnect();

            // The device keeps the speed the first client set, so a new client reads 2.5.
            Assert.Equal(2.5, Control(Connect()).ActualSpeed);
        }

        [Fact]
        public void ServesAgainAfterARestartOnAllAddresses()
        {
            // The fixture's device is disposed to free the port; a null address makes the new
            // device listen on all addresses.
            Device.Dispose();
            Treadmill device = new Treadmill(new TCPServerTransport(null, int.Parse(Port)));
            try
            {
                Assert.True(device.Start(new ProtocolOptions()));
                Connect().Disconnect();
                // Stop(true) and then Start on the same object must serve a new client.
                device.Stop(true);
                Assert.True(device.Start(new ProtocolOptions()));
                Assert.True(Connect().DeviceLoaded);
            }
            finally
            {
                device.Dispose();
            }
        }

        [Fact]
        public void AReceiverWithoutAConnectionDoesNotStart()
        {
            // The transport passed is new and never opened, so Start returns false.
            Assert.False(new Receiver(Transport(), 9999, true).Start());
        }

        [Fact]
        public void DisconnectAndDisposeRelease()
        {
            MCU6Treadmill_1 treadmill = Connect();
            int id = TransportId(treadmill);
            ISBasicControlService control = Control(treadmill);
            treadmill.Disconnect();
            // After Disconnect the level 1 id is gone, so its status is null and reads through the
            // old service object throw.
            Assert.Null(Core.Core.GetInstance.GetConnectionStatus(id));
            Assert.Throws<TORVIMEXException>(() => control.ActualSpeed);

            // Disposing must finish within ten seconds, and the device must report itself stopped
            // afterwards.
            Assert.True(Task.Run(() => Device.Dispose()).Wait(10000));
            Assert.False(Device.IsRunning);
        }
    }
}
