using System;
using System.Collections;
using System.Collections.Generic;
using TORVIMEX.Core;
using TORVIMEX.Transport;

namespace TORVIMEX.Level2
{
    /// <summary>
    /// A device reachable over a connection
    /// </summary>
    public interface IDevice
    {
        IServices Services { get; }
        string Type { get; }
        void Dispose();
        ConnectionStatus CurrentConnectionStatus { get; }
        ProtocolOptions GetProtocolParameter { get; }
        ITransport GetTransportObject { get; }
        void ResetConnection();
        void LoadDevice();
        bool DeviceLoaded { get; }
    }

    /// <summary>
    /// Finds devices of a chosen type on given connections
    /// </summary>
    public interface IDeviceFinder
    {
        IDevices FindByType(Uri typeUri, IEnumerable<ITransport> xdopcoms, ProtocolOptions protocolParameter);
    }

    /// <summary>
    /// A set of devices
    /// </summary>
    public interface IDevices : IEnumerable<IDevice>
    {
        IDevice this[string deviceUDN] { get; }
        int Count { get; }
    }

    /// <summary>
    /// A service of a device, addressed by names
    /// </summary>
    public interface IService
    {
        string Id { get; }
        string ServiceTypeIdentifier { get; }
        void LoadService();
        bool ServiceLoaded { get; }
        void InvokeAction(string bstrActionName, Dictionary<string, object> argumentsIn, ref Dictionary<string, object> argumentsOut);
        object QueryVariable(string bstrVariableName);
        void UpdateVariable(string bstrVariableName, object newValue);
        void AddEventCallback(IServiceCallback callback, string variableName);
        void RemoveEventCallback(IServiceCallback callback, string variableName);
    }

    public delegate void IServiceCallback(IService service, string varName, object value);

    /// <summary>
    /// A set of services of a device
    /// </summary>
    public interface IServices : IEnumerable
    {
        IService this[string bstrServiceId] { get; }
        IEnumerator GetEnumerator();
        int Count { get; }
    }
}
