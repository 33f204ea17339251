namespace TORVIMEX.Level1
{
    using System.Collections.Generic;

    /// <summary>
    /// Device informations object.
    /// </summary>
    public class DevicesInformation : IDevicesInformation
    {
        /// <summary>
        /// The devices.
        /// </summary>
        private ICollection<IDeviceInformation> MyDevices;

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns>The enumerator</returns>
        public IEnumerator<IDeviceInformation> GetEnumerator()
        {
            return this.MyDevices.GetEnumerator();
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        public int Count { get { return this.MyDevices.Count; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="DevicesInformation"/> class.
        /// </summary>
        /// <param name="devices">The devices.</param>
        public DevicesInformation(ICollection<IDeviceInformation> devices)
        {
            this.MyDevices = devices;
        }

        /// <summary>
        /// Checks if there is a device with given devicetype
        /// </summary>
        /// <param name="devicetype">Type of the device.</param>
        /// <returns>true if device found</returns>
        public bool this[string devicetype]
        {
            get
            {
                foreach (IDeviceInformation i in this.MyDevices)
                {
                    if (i.DeviceType == devicetype)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
