using System.Collections.Generic;
using TORVIMEX.Core;
using TORVIMEX.Transport;

namespace TORVIMEX.Level1
{
    /// <summary>
    /// Information about a single device
    /// </summary>
    public interface IDeviceInformation
    {
        string DeviceType { get; }
        string UDN { get; }
    }

    /// <summary>
    /// Information about a set of devices
    /// </summary>
    public interface IDevicesInformation
    {
        IEnumerator<IDeviceInformation> GetEnumerator();
        int Count { get; }
        bool this[string devicetype] { get; }
    }

    /// <summary>
    /// Searches devices on given connections
    /// </summary>
    public interface IFind
    {
        IDevicesInformation FindAllDevices(IEnumerable<ITransport> xdopcoms, ProtocolOptions protocolParameter);
        int[] FindByType(IEnumerable<ITransport> xdopcoms, string torvimexType, ProtocolOptions protocolParameter);
    }
}
