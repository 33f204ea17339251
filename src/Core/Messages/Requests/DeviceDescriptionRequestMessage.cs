using System.Collections.Generic;
using TORVIMEX.Core.Messages.Responses;

namespace TORVIMEX.Core.Messages.Requests
{
    /// <summary>
    /// A device description request message
    /// </summary>
    class DeviceDescriptionRequestMessage : Message
    {
        /// <summary>
        /// Constructor of Device-Description-Request message
        /// </summary>
        public DeviceDescriptionRequestMessage()
            : base()
        { }

        /// <summary>
        /// Generates a device-description request message
        /// </summary>
        public static IMessage makeMessage()
        {
            return new DeviceDescriptionRequestMessage();
        }

       
        /// <summary>
        /// Gets the message as byte array
        /// </summary>
        /// <returns>message as byte array</returns>       
        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> l = new List<byte>();
            l.Add(0x2a);
            l.AddRange(System.Text.Encoding.UTF8.GetBytes("D1"));
            l.Add(0x2a);
            l.Add(0x5a);
            return l.ToArray();
        }
    }
}
