/*
 * Drives a treadmill through the generated MCU6Treadmill_1 client:
 *   tcp HOST PORT   over TCP
 *   serial PATH     over a serial line
 */
using System;
using System.Threading;
using TORVIMEX.Core;
using TORVIMEX.Core.Exception;
using TORVIMEX.Transport;
using TORVIMEX.schemas_galdevia_org.device;
using TORVIMEX.schemas_galdevia_org.service;

namespace Treadmill
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ITransport transport;
            // Only exactly three arguments starting with tcp, or exactly two starting with serial,
            // select a transport. Any other command line prints the usage and exits with code 2
            // before anything is opened.
            if (args.Length == 3 && args[0] == "tcp")
            {
                transport = new TCPTransport(new TCPTransportParameter(args[1], args[2]));
            }
            else if (args.Length == 2 && args[0] == "serial")
            {
                transport = new SerialTransport(new SerialTransportParameter(args[1], 115200));
            }
            else
            {
                Console.Error.WriteLine("usage: Treadmill tcp HOST PORT | serial PATH");
                return 2;
            }

            MCU6Treadmill_1 treadmill = new MCU6Treadmill_1();
            treadmill.Connect(transport, new ProtocolOptions());
            Console.WriteLine("connected: " + treadmill.DeviceType);

            // The service is looked up by its service id string and cast to the generated
            // interface; a cast that does not fit throws InvalidCastException.
            ISBasicControlService control = (ISBasicControlService)treadmill["urn:schemas-galdevia-org:serviceId:BasicControl"];
            // The handler is attached before any call, so a TargetSpeed change following SetSpeed
            // below can be printed.
            control.TargetSpeedChanged += delegate (double speed) { Console.WriteLine("TargetSpeed changed: " + speed); };

            // C# requires ref arguments to be assigned before the call, hence the empty strings
            // and zeros.
            string deviceType = "", serialNumber = "", firmwareVersion = "";
            control.GetDeviceInformation(ref deviceType, ref serialNumber, ref firmwareVersion);
            Console.WriteLine("device information: " + deviceType + ", serial number " + serialNumber + ", firmware " + firmwareVersion);

            double minimalSpeed = 0, maximalSpeed = 0;
            control.GetSpeedRange(ref minimalSpeed, ref maximalSpeed);
            Console.WriteLine("speed range: " + minimalSpeed + " to " + maximalSpeed);

            // Speed 5.5 with acceleration 1.0, following the argument order of SetSpeed in the
            // service description.
            control.SetSpeed(5.5, 1.0);
            Console.WriteLine("ActualSpeed: " + control.ActualSpeed);

            try
            {
                // Asks for 10 above the reported maximum so the device refuses. With a maximum of
                // 20 this requests 30, and the refusal arrives as DeviceErrorException carrying
                // the device's own code.
                control.SetSpeed(maximalSpeed + 10, 1.0);
            }
            catch (DeviceErrorException e)
            {
                Console.WriteLine("device refused speed " + (maximalSpeed + 10) + ": error " + e.DeviceErrorCode + ", " + e.ErrorCode.Description);
            }

            // the change events arrive on their own thread
            Thread.Sleep(500);
            treadmill.Disconnect();
            Console.WriteLine("disconnected");
            return 0;
        }
    }
}
