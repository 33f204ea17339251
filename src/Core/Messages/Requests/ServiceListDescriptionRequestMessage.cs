using System.Collections.Generic;
using TORVIMEX.Core.Messages.Responses;

namespace TORVIMEX.Core.Messages.Requests
{
    /// <summary>
    /// A service list description request message
    /// </summary>
    class ServiceListDescriptionRequestMessage : Message
    {
        /// <summary>
        /// Constructor of Service-List-Description-Request message
        /// </summary>
        public ServiceListDescriptionRequestMessage()
            : base()
        { }

        /// <summary>
        /// Generates a service-list description request message
        /// </summary>
        public static IMessage makeMessage()
        {
            return new ServiceListDescriptionRequestMessage();
        }

       
        /// <summary>
        /// Gets the message as byte array
        /// </summary>
        /// <returns>message as byte array</returns>       
        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> l = new List<byte>();
            l.Add(0x2a);
            l.AddRange(System.Text.Encoding.UTF8.GetBytes("D2"));
            l.Add(0x2a);
            l.Add(0x5a);
            return l.ToArray();
        }
    }
}
