namespace TORVIMEX.Transport
{
    using System;

    /// <summary>
    /// This argumnet is sent to new data at a transport 
    /// </summary>
    public class TransportMessageEventArgs : EventArgs
    {
        /// <summary>
        /// This member contains the transported message
        /// </summary>
        public byte[] Message;
        /// <summary>
        /// This member indicated, if the message is sent (true) or received (false)
        /// </summary>
        public bool Send;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">The message data</param>
        /// <param name="send">true if the message is sent from the transport</param>
        public TransportMessageEventArgs(byte[] message, bool send)
        {
            Message = message;
            Send = send;
        }
    }
}
