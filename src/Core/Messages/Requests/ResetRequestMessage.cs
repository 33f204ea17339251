using System.Collections.Generic;
using TORVIMEX.Core.Messages.Responses;

namespace TORVIMEX.Core.Messages.Requests
{
    /// <summary>
    /// A message for reset a device
    /// </summary>
    public class ResetRequestMessage : Message
    {
        /// <summary>
        /// Constructor of reset request message.
        /// </summary>
        public ResetRequestMessage()
            : base()
        { }

        /// <summary>
        /// Generate a reset request message. The content of the byte array message is not evaluated.
        /// </summary>
        /// <param name="message">as byte array</param>
        /// <returns>ResetRequestMessage</returns>
        public static IMessage makeMessage(byte[] message)
        {
            return new ResetRequestMessage();
        }

       
        /// <summary>
        /// Gets the message as byte array
        /// </summary>
        /// <returns>message as byte array</returns>       
        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> l = new List<byte>();
            l.Add(0x2a);
            l.AddRange(System.Text.Encoding.UTF8.GetBytes("R0"));
            l.Add(0x2a);
            l.Add(0x5a);
            return l.ToArray();
        }
    }
}
