/*
 * Holds one service entry from a device description: its numeric index, type, id and UTV text. All
 * four are fixed at construction, and the UTV is empty when the description has no UTV line.
 * DeviceDescription creates these while reading its service list.
 */
using TORVIMEX.Core.Exception;

namespace TORVIMEX.Core.Description
{
    public class Service
    {
        int MyServiceIndex;
        string MyServiceType;
        string MyServiceId;
        string MyUTV;

        public Service(int serviceIndex, string serviceType, string serviceId, string utv)
        {
            this.MyServiceId = serviceId;
            this.MyServiceType = serviceType;
            this.MyServiceIndex = serviceIndex;
            this.MyUTV = utv;
        }

        public int ServiceIndex
        {
            get
            {
                return this.MyServiceIndex;
            }
        }

        public string UTV
        {
            get
            {
                return this.MyUTV;
            }
        }

        public string ServiceType
        {
            get
            {
                return (this.MyServiceType);
            }
        }

        public string ServiceId
        {
            get
            {
                return (MyServiceId);
            }
        }
    }
}
