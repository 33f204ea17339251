/*
 * Declares a service wrapper that exposes its version, type and id, a load step with a loaded
 * flag, and a type check.
 */
using TORVIMEX.Transport;
using TORVIMEX.Core;

namespace CodeGenerator
{
    public interface IServiceObjectV4
    {
        int MajorVersion { get; }
        int MinorVersion { get; }
        string ServiceType { get; }
        string ServiceId { get; }

        void LoadService();
        bool ServiceLoaded { get; }

        bool IsServiceOfType(string serviceType);
    }
}
