using System.Collections.Generic;
using TORVIMEX.Core.Messages.Responses;

namespace TORVIMEX.Core.Messages.Requests
{
    /// <summary>
    /// A root description message for describing the entire device
    /// </summary>
    public class RootDescriptionRequestMessage : Message
    {
        /// <summary>
        /// Constructor of description request message.
        /// </summary>
        public RootDescriptionRequestMessage()
            : base()
        { }

        /// <summary>
        /// Generates a root-description request message
        /// </summary>
        internal static Message makeMessage()
        {
            return new RootDescriptionRequestMessage();
        }

       
        /// <summary>
        /// Gets the message as byte array
        /// </summary>
        /// <returns>message as byte array</returns>       
        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> l = new List<byte>(System.Text.Encoding.UTF8.GetBytes("*D0"));
            l.AddRange(MessageEnd);
            return l.ToArray();
        }
    }
}
