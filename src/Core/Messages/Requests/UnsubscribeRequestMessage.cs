using System;
using System.Collections.Generic;
using TORVIMEX.Core.Exception;
using TORVIMEX.Level1;

namespace TORVIMEX.Core.Messages.Requests
{
    /// <summary>
    /// This class represents an object which can create an <see cref="TORVIMEX.Core.Messages.Requests.UnsubscribeRequestMessage"/>
    /// or can create a byte array which can be sended in a TORVIMEX-protocol
    /// </summary>
    public class UnsubscribeRequestMessage : Message
    {
        private int MyServiceIndex;
        private List<int> MyVariables;

        /// <summary>
        /// Index of service in target
        /// </summary>
        public int ServiceIndex
        {
            get { return MyServiceIndex; }
        }

        /// <summary>
        /// Initializes a new instance of the UnsubscribeRequestMessage-class with the given service index
        /// and variable indices
        /// </summary>
        /// <param name="serviceIndex">index of service</param>
        /// <param name="variables">list of variable indices</param>
        internal UnsubscribeRequestMessage(int serviceIndex, List<int> variables)
        {
            if (serviceIndex < 0)
                throw new InvalidArgumentException("Index must be 0 or positive");

            MyServiceIndex = serviceIndex;
            MyVariables = variables;
        }


        /// <summary>
        /// Returns a UnsubscribeRequestMessage object of the given byte array
        /// </summary>
        /// <param name="message">message as byte-array</param>
        /// <returns>UnsubscribeRequestMessage</returns>
        public static IMessage makeMessage(byte[] message)
        {
            try
            {
                int sindex = -1;

                getServiceIndex(message, ref sindex);

                return new UnsubscribeRequestMessage(sindex, getVariableIndices(message));
            }
            catch (System.Exception ex)
            {
                if (ex is TORVIMEXException)
                    throw;
                else
                    throw new TORVIMEXException(ErrorCodeEnum.MessageStringError, System.Text.Encoding.UTF8.GetString(message));
            }
        }




        /// <summary>
        /// Returns a byte array containing the unsubscription-message including variable indices
        /// </summary>
        /// <returns>byte array with message</returns>
        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> message = new List<byte>();

            message.Add(0x2a);
            message.AddRange(System.Text.Encoding.UTF8.GetBytes("S0s" + MyServiceIndex.ToString()));
            foreach (int i in MyVariables)
            {
                message.Add(0x2a);
                message.Add((byte)'V');
                message.AddRange(System.Text.Encoding.UTF8.GetBytes(i.ToString()));
            }
            message.Add(0x2a);
            message.Add(0x5a);
            return message.ToArray();
        }
    }
}
