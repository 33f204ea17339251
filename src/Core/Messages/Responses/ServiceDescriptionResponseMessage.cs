/*
 * Wraps the description text of one service, framed as *D2s<service>:, then CRLF, then the text,
 * then *Z.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TORVIMEX.Core.Exception;

namespace TORVIMEX.Core.Messages.Responses
{
    class ServiceDescriptionResponseMessage : DescriptionResponseMessage
    {
        private int MyServiceIndex;


        public int ServiceIndex
        {
            get { return MyServiceIndex; }
        }

        internal ServiceDescriptionResponseMessage(byte[] message, int serviceIndex)
        {
            if (serviceIndex < 0)
            {
                throw new InvalidArgumentException("Index must be 0 or positive");
            }
            MyText = message;
            this.MyServiceIndex = serviceIndex;
        }
        /// <summary>
        /// The service index is written in decimal, and the text bytes are appended unchanged.
        /// </summary>
        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> returnString = new List<byte>() { (byte)'*' };

            returnString.Add((byte)'D');
            returnString.Add((byte)'2');
            returnString.Add((byte)'s');
            returnString.AddRange(Encoding.UTF8.GetBytes(this.ServiceIndex.ToString()));
            returnString.Add((byte)':');
            returnString.Add((byte)'\r');
            returnString.Add((byte)'\n');
            returnString.AddRange(MyText);

            returnString.Add((byte)'*');
            returnString.Add((byte)'Z');
            return returnString.ToArray();
        }

        /// <summary>
        /// The service index is read first, for framed and bare input alike. Framed input, starting
        /// with '*', keeps the bytes after the first CRLF minus the last two. For *D2s1:\r\nabc*Z,
        /// the CRLF is at 6, so the text starts at 8 and spans 13 - 8 - 2 = 3 bytes, giving abc.
        /// </summary>
        internal static Message makeMessage(byte[] message)
        {
            int serviceIndex = -1;
            getServiceIndex(message, ref serviceIndex);

            if (message[0] == '*')
            {
                int index = Encoding.UTF8.GetString(message).IndexOf("\r\n");
                return new ServiceDescriptionResponseMessage(Common.GetSubArray(message, (index+2), message.Length - (index+2) - 2), serviceIndex);
            }
            else
            {
                return new ServiceDescriptionResponseMessage(message, serviceIndex);
            }
        }
    }
}
