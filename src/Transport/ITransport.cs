using System;

namespace TORVIMEX.Transport
{
    /// <summary>
    /// Connection used to send and receive protocol messages
    /// </summary>
    public interface ITransport
    {
        event EventHandler TransportClosed;
        event EventHandler<TransportMessageEventArgs> NewMessage;
        void Send(byte[] message);
        byte[] Receive();
        bool Open();
        bool IsOpen();
        void Close();
    }
}
