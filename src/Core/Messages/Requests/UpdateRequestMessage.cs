using System;
using System.Text;
using System.Collections.Generic;
using TORVIMEX.Core.Exception;
using TORVIMEX.Level1;

namespace TORVIMEX.Core.Messages.Requests
{
    /// <summary>
    /// This class represents an object which can create an <see cref="TORVIMEX.Core.Messages.Requests.UpdateRequestMessage"/>
    /// or can create a byte array which can be sended in a TORVIMEX-protocol
    /// </summary>
    class UpdateRequestMessage : Message
    {
        private int MyVariableIndex;
        private int MyServiceIndex;
        private TORVIMEXValue MyVariableWert;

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
        /// Value of variable with given index
        /// </summary>
        public TORVIMEXValue VariableWert
        {
            get { return MyVariableWert; }
        }


        /// <summary>
        /// Initializes a new instance of the UpdateRequestMessage-class with the given service index
        /// and variable index and value
        /// </summary>
        /// <param name="varIndex">index of variable</param>
        /// <param name="varValue">the value</param>
        /// <param name="serviceIndex">index of service</param>
        internal UpdateRequestMessage(int varIndex, TORVIMEXValue varValue, int serviceIndex)
        {
            if (serviceIndex < 0 || varIndex < 0)
                throw new InvalidArgumentException("Index must be 0 or positive");

            MyServiceIndex = serviceIndex;
            MyVariableIndex = varIndex;
            MyVariableWert = varValue;
        }


        /// <summary>
        /// Returns a UpdateRequestMessage object of the given byte array
        /// </summary>
        /// <param name="message">message as byte-array</param>
        /// <returns>UpdateRequestMessage</returns>
        public static IMessage makeMessage(byte[] message)
        {
            try
            {
                int sindex = -1;

                getServiceIndex(message, ref sindex);

                int index1 = Common.GetIndex(message, ":");
                
                //if the value of a variable is an TORVIMEX Command (start and end), the first "*" is not the end of the value.
                //Inside the while the indices that may belong to a end into an TORVIMEX Command are checked!
                int index2 = Common.GetIndex(message, "*", index1);
                while (index2 > 0 && (message.Length > index2 + 1 && (message[index2 + 1] == 0x58 || message[index2 + 1] == 0x54)))
                {
                    index2 = Common.GetIndex(message, "*", index2 + 1); //the -1 (!infinity loop) return value is handled in the while
                    if (index2 == -1)
                        throw new TORVIMEXException(ErrorCodeEnum.MessageStringError, System.Text.Encoding.UTF8.GetString(message));
                }

                return new UpdateRequestMessage(getMainIndex(message), new TORVIMEXValue(Common.GetSubArray(message, index1 + 1, index2 - (index1 + 1))), sindex);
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
        /// Returns a byte array containing the update-message including variable indices and value
        /// </summary>
        /// <returns>byte array with message</returns>
        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> l = new List<byte>();
            l.Add(0x2a);
            StringBuilder s = new StringBuilder("U" + VariableIndex + "s" + ServiceIndex + ":");
            l.AddRange(System.Text.Encoding.UTF8.GetBytes(s.ToString()));
            l.AddRange(VariableWert.RawValue);
            l.AddRange(MessageEnd);
            return l.ToArray();
        }
	}
}
