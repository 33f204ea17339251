namespace TORVIMEX.Level1
{
    /// <summary>
    /// This class represents information for a device.
    /// </summary>
    public class DeviceInformation : IDeviceInformation
    {
        /// <summary>
        /// The udn.
        /// </summary>
        private string MyUDN;

        /// <summary>
        /// Type of my device.
        /// </summary>
        private string MyDeviceType;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceInformation"/> class.
        /// </summary>
        /// <param name="deviceType">Type of the device.</param>
        /// <param name="udn">The udn.</param>
        public DeviceInformation(string deviceType, string udn)
        {
            this.MyDeviceType = deviceType;
            this.MyUDN = udn;
        }

        /// <summary>
        /// Gets the type of the device.
        /// </summary>
        /// <value>
        /// The type of the device.
        /// </value>
        public string DeviceType
        {
            get
            {
                return this.MyDeviceType;
            }
        }

        /// <summary>
        /// Gets the udn.
        /// </summary>
        /// <value>
        /// The udn.
        /// </value>
        public string UDN
        {
            get
            {
                return this.MyUDN;
            }
        }
    }
}
