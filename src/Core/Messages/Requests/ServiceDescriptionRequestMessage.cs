using System;
using System.Collections.Generic;
using TORVIMEX.Core.Exception;
using TORVIMEX.Core.Messages.Responses;
using TORVIMEX.Level1;

namespace TORVIMEX.Core.Messages.Requests
{
    /// <summary>
    /// A description service message
    /// </summary>
    class ServiceDescriptionRequestMessage : Message
    {
        private int MyServiceIndex;

        /// <summary>
        /// Index of service
        /// </summary>
        public int ServiceIndex
        {
            get { return MyServiceIndex; }
        }


        /// <summary>
        /// Constructor of ServiceDescriptionRequestMessage
        /// </summary>
        public ServiceDescriptionRequestMessage(int serviceIndex)
            : base()
        {
            if (serviceIndex < 0)
                throw new InvalidArgumentException("Index must be 0 or positive");

            MyServiceIndex = serviceIndex;
        }

        /// <summary>
        /// Generates a service-description request message
        /// </summary>
        public static IMessage makeMessage(byte[] message)
        {
            int serIndex = -1;
            getServiceIndex(message, ref serIndex);

            return new ServiceDescriptionRequestMessage(serIndex);
        }

       
        /// <summary>
        /// Gets the message as byte array
        /// </summary>
        /// <returns>message as byte array</returns>       
        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> l = new List<byte>();
            l.Add(0x2a);
            l.AddRange(System.Text.Encoding.UTF8.GetBytes("D2s" + MyServiceIndex));
            l.Add(0x2a);
            l.Add(0x5a);
            return l.ToArray();
        }
    }
}
