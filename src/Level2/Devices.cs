/*
 * Read-only wrapper over a UDN-keyed dictionary of devices that offers lookup by UDN, a count and
 * enumeration.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using TORVIMEX.Core;
using TORVIMEX.Core.Exception;

namespace TORVIMEX.Level2
{
    internal class Devices : IDevices, IEnumerable<IDevice>, IEnumerable
    {
        private Dictionary<String, Device> MyDevices;
     

        internal Devices(Dictionary<String, Device> devices)
        {
            MyDevices = devices;
        }




        public IDevice this[string deviceUDN]
        {

            // Any lookup failure, such as an unknown UDN, is rethrown as a TORVIMEXException whose
            // message is the requested UDN.
            get { try
                {
                    IDevice ret = MyDevices[deviceUDN];
                    return ret;
                }
                catch (Exception)
                {
                     throw new TORVIMEXException(deviceUDN);
                }
            }
        }

        public int Count
        {
            get
            {
                return MyDevices.Count;
            }
        }




        public IEnumerator<IDevice> GetEnumerator()
        {
			// Values are copied into a new list, so the enumerator walks that copy and not the
			// dictionary itself.
			List<IDevice> ret = new List<IDevice>();
			foreach(IDevice dev in MyDevices.Values)
			{
			   ret.Add(dev);
			}
			return ret.GetEnumerator();
        }

		IEnumerator IEnumerable.GetEnumerator()
		{
			List<IDevice> ret = new List<IDevice>();
			foreach(IDevice dev in MyDevices.Values)
			{
			   ret.Add(dev);
			}
			return ret.GetEnumerator();
		}
    }

}
