/*
 * Starts the stand-in for the MCU6 treadmill (not the real device):
 *   tcp PORT      listens on the loopback address and serves one client after another
 *   serial PATH   serves the client on the serial line at PATH
 * It runs until it is stopped.
 */
using System;
using System.Net;
using System.Threading;
using TORVIMEX.Core;
using TORVIMEX.Transport;

namespace TreadmillDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ITransport transport;
            if (args.Length == 2 && args[0] == "tcp")
            {
                transport = new TCPServerTransport(IPAddress.Loopback, int.Parse(args[1]));
            }
            else if (args.Length == 2 && args[0] == "serial")
            {
                transport = new SerialTransport(new SerialTransportParameter(args[1], 115200));
            }
            else
            {
                Console.Error.WriteLine("usage: TreadmillDevice tcp PORT | serial PATH");
                return 2;
            }

            Treadmill treadmill = new Treadmill(transport);
            if (!treadmill.Start(new ProtocolOptions()))
            {
                Console.Error.WriteLine("could not open " + args[1]);
                return 1;
            }
            Console.WriteLine("treadmill stand-in serving on " + args[0] + " " + args[1]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
