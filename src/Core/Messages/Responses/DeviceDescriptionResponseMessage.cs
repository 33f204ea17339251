/*
 * Wraps a device description text and frames it as *D1:, then CRLF, then the text, then *Z.
 */
using System.Collections.Generic;
using System.Linq;

namespace TORVIMEX.Core.Messages.Responses
{
    class DeviceDescriptionResponseMessage : DescriptionResponseMessage
    {
        internal DeviceDescriptionResponseMessage(byte[] text)
        {
            MyText = text;
        }

        /// <summary>
        /// Input that starts with '*' is treated as framed: the six header bytes *D1:\r\n and the
        /// last two bytes *Z are cut off. Any other input is stored whole as bare text.
        /// </summary>
        internal static Message makeMessage(byte[] message)
        {
            if (message[0] == '*')
            {
                return new DeviceDescriptionResponseMessage(Common.GetSubArray(message, 6, message.Length - 6 - 2));
            }
            else
            {
                return new DeviceDescriptionResponseMessage(message);
            }

        }

        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> msg = new List<byte>();

            msg.Add((byte)'*');
            msg.Add((byte)'D');
            msg.Add((byte)'1');
            msg.Add((byte)':');
            msg.Add((byte)'\r');
            msg.Add((byte)'\n');

            msg.AddRange(MyText);
            msg.Add((byte)'*');
            msg.Add((byte)'Z');

            return msg.ToArray();
        }

    }
}
