using System.Collections.Generic;
using TORVIMEX.Core.Messages.Responses;

namespace TORVIMEX.Core.Messages.Requests
{
    /// <summary>
    /// A description client message
    /// </summary>
    public class ClientDescriptionRequestMessage : DescriptionResponseMessage
    {
        /// <summary>
        /// Constructor of description client message. Internal because every enduser should use the makeMessage method to create a message.
        /// </summary>
        /// <param name="text">Description as xml string</param>
        internal ClientDescriptionRequestMessage(byte[] text)
            : base()
        {
            MyText = text;
        }

        /// <summary>
        /// Generate a description message from the byte array message.
        /// </summary>
        /// <param name="message">as byte array</param>
        /// <returns>ClientDescriptionRequestMessage</returns>
        public static new IMessage makeMessage(byte[] message)
        {
            return new ClientDescriptionRequestMessage(message);
        }

        /// <summary>
        /// Gets the message as byte array
        /// </summary>
        /// <returns>message as byte array</returns>       
        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> l = new List<byte>();
            l.Add(0x2a);
            l.AddRange(System.Text.Encoding.UTF8.GetBytes("D9\r\n"));
            l.AddRange(MyText);
            l.Add(0x2a);
            l.Add(0x5a);
            return l.ToArray();
        }
    }
}
