/*
 * Turns the transport IDs returned by the Level1 finder into Level2 devices keyed by UDN. It keeps
 * only devices whose type matches the requested type URI in everything before the last colon and
 * whose version after that colon is at least the requested one. A transport whose check or Device
 * construction throws is disposed and left out, and the result is returned even when it is empty.
 */
using System;
using System.Collections.Generic;
using TORVIMEX.Core;
using TORVIMEX.Core.Description;
using TORVIMEX.Level1;
using TORVIMEX.Transport;

namespace TORVIMEX.Level2
{
    public class DeviceFinder : IDeviceFinder
    {
        private static DeviceFinder TheInstance = null;

        private static object LockMe = new object();


        private DeviceFinder()
        {

        }

        public static DeviceFinder GetInstance
        {
            get
            {
                // The lock makes concurrent first calls create a single instance.
                lock(LockMe)
                {
                    if(TheInstance == null)
                    {
                        TheInstance = new DeviceFinder();
                    }

                    return  TheInstance;
                }
         
            }
        }

        public IDevices FindByType(Uri typeUri, System.Collections.Generic.IEnumerable<ITransport> xdopcoms, ProtocolOptions protocolParameter)
        {

            Dictionary<string, Device> foundDevices = new Dictionary<string, Device>();

            int[] deviceTransports = TORVIMEX.Level1.DeviceFinder.GetInstance.FindByType(xdopcoms, typeUri.AbsoluteUri, protocolParameter);

            TORVIMEX.Core.Core core  = Core.Core.GetInstance;

            foreach (int transportID in deviceTransports)
            {
                try
                {
                    // load only the device typ instead the whole description
                    TORVIMEX.Core.Description.DeviceDescription dev_desc = (DeviceDescription)DescriptionCache.GetInstance.GetDescription(0, TORVIMEX.Core.Description.Description.DescriptionTypes.DeviceDescription, typeUri.AbsoluteUri);
                    if (dev_desc == null)
                    {
                        dev_desc = (DeviceDescription)core.GetDescription(transportID, 0, TORVIMEX.Core.Description.Description.DescriptionTypes.DeviceDescription);
                    }

                    // if major devicetype is equal
                    if (dev_desc.DeviceType.Substring(0, dev_desc.DeviceType.LastIndexOf(":")).Equals(typeUri.AbsoluteUri.Substring(0, typeUri.AbsoluteUri.LastIndexOf(":"))))
                    {
                        int versionTmp;
                        // Example: a request ending in Foo:2 and a device type ending in Foo:3
                        // share the prefix up to Foo. The request parses to 2 and the device to 3,
                        // and because 3 is not below 2 the device is accepted. A device at version
                        // 1, or a version that does not parse as an integer, throws and lands in
                        // the catch below.
                        if(!Int32.TryParse(typeUri.AbsoluteUri.Substring(typeUri.AbsoluteUri.LastIndexOf(":") + 1), out versionTmp))
                        {
                            throw new TORVIMEX.Core.Exception.TORVIMEXException("Type mismatch: '" + typeUri + "'");
                        }

                        // a device of a lower version than the requested type does not match
                        int deviceVersion;
                        if (!Int32.TryParse(dev_desc.DeviceType.Substring(dev_desc.DeviceType.LastIndexOf(":") + 1), out deviceVersion) || deviceVersion < versionTmp)
                        {
                            throw new TORVIMEX.Core.Exception.TORVIMEXException("Type mismatch: '" + typeUri + "'");
                        }

                        // Dictionary.Add throws if two transports report the same UDN, and the
                        // catch then disposes the later transport.
                        foundDevices.Add(dev_desc.UDN, new Device(transportID, typeUri.AbsoluteUri));
                    }
                }
                catch (Exception)
                {
                    // Any exception in this iteration, including one from the Device constructor,
                    // disposes the transport instead of propagating, so one bad device does not
                    // stop the search.
                    if (transportID != -1)
                    {
                        core.DisposeTransportID(transportID);
                    }
                }
            }

            return new Devices(foundDevices);
        }
    }
}
