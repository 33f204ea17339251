using System;
using System.Collections.Generic;
using TORVIMEX.Core.Exception;
using TORVIMEX.Level1;

namespace TORVIMEX.Core.Messages.Requests
{
    /// <summary>
    /// This class represents an object which can create an <see cref="TORVIMEX.Core.Messages.Requests.QueryRequestMessage"/>
    /// or can create a byte array which can be sended in a TORVIMEX-protocol
    /// </summary>
    public class QueryRequestMessage : Message
    {
        private int MyVariableIndex;
        private int MyServiceIndex;

        /// <summary>
        /// Index of variable
        /// </summary>
        public int VariableIndex
        {
            get { return MyVariableIndex; }
        }


        /// <summary>
        /// Index of service in target
        /// </summary>
        public int ServiceIndex
        {
            get { return MyServiceIndex; }
        }


        /// <summary>
        /// Initializes a new instance of the QueryRequestMessage-class with the given service index
        /// and variable index
        /// </summary>
        /// <param name="serviceIndex">index of service</param>
        /// <param name="varIndex">index of variable</param>
        internal QueryRequestMessage(int varIndex, int serviceIndex)
        {
            if (serviceIndex < 0 || varIndex < 0)
                throw new InvalidArgumentException("Index must be 0 or positive");

            MyServiceIndex = serviceIndex;
            MyVariableIndex = varIndex;
        }


        /// <summary>
        /// Returns a QueryRequestMessage object of the given byte array
        /// </summary>
        /// <param name="message">message as byte-array</param>
        /// <returns>QueryRequestMessage</returns>
        public static IMessage makeMessage(byte[] message)
        {
            try
            {
                int sindex = -1;

                getServiceIndex(message, ref sindex);

                return new QueryRequestMessage(getMainIndex(message), sindex);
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
        /// Returns a byte array containing the query-message including variable indices
        /// </summary>
        /// <returns>byte array with message</returns>
        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> message = new List<byte>();

            message.Add(0x2a);
            message.AddRange(System.Text.Encoding.UTF8.GetBytes("Q" + VariableIndex));
            message.AddRange(System.Text.Encoding.UTF8.GetBytes("s" + MyServiceIndex.ToString()));
            message.Add(0x2a);
            message.Add(0x5a);
            return message.ToArray();
        }
        
	}
}
