/*
 * Wraps the text of a service list, framed as *D2: followed directly by the text and *Z, with no
 * line break.
 */
using System.Collections.Generic;
using System.Linq;

namespace TORVIMEX.Core.Messages.Responses
{
    class ServiceListDescriptionResponseMessage : DescriptionResponseMessage
    {
        internal ServiceListDescriptionResponseMessage(byte[] text)
        {
            MyText = text;
        }

        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> msg = new List<byte>() { (byte)'*', (byte)'D', (byte)'2', (byte)':' };

            msg.AddRange(MyText);

            msg.Add((byte)'*');
            msg.Add((byte)'Z');

            return msg.ToArray();
        }

        /// <summary>
        /// Framed input starting with '*' loses its four-byte *D2: header and its last two bytes;
        /// any other input is stored whole.
        /// </summary>
        internal static Message makeMessage(byte[] message)
        {
            if (message[0] == '*')
            {
                return new ServiceListDescriptionResponseMessage(Common.GetSubArray(message, 4, message.Length - 4 - 2));
            }
            else
            {
                return new ServiceListDescriptionResponseMessage(message);
            }
        }

    }
}
