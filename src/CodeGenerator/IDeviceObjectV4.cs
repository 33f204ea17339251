/*
 * Declares a device wrapper that is connected either from a transport with protocol options or
 * from an existing Level2 device, then loaded, asked for its services by id or as a collection,
 * and finally disconnected or disposed.
 */
using System.Collections.Generic;
using TORVIMEX.Transport;
using TORVIMEX.Core;

namespace CodeGenerator
{
    public interface IDeviceObjectV4
    {
        void Connect(ITransport transportObject, ProtocolOptions protocolParameter);
        void Connect(TORVIMEX.Level2.IDevice device);

        void LoadDevice();
        bool DeviceLoaded { get; }

        void Disconnect();

        TORVIMEX.Level2.IDevice TORVIMEXDevice { get; }

        IServiceObjectV4 this[string serviceId] { get; }

        ICollection<IServiceObjectV4> Services { get; }
        ConnectionStatus ConnectionStatus { get; }

        ITransport GetTransportObject();
        ProtocolOptions GetProtocolParameter();
        string DeviceType { get; }

        void DisposeDevice();
    }
}
