/*
 * Represents a reset acknowledgement with no content; makeMessage ignores its string argument, and
 * GetBytes always emits the four bytes *R0*Z.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TORVIMEX.Core.Messages.Responses
{
    class ResetResponseMessage : Message
    {

        internal ResetResponseMessage()
        {
        }

        internal static Message makeMessage(string message)
        {
            return new ResetResponseMessage();
        }

        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> msg = new List<byte>() { (byte)'*' };
            msg.AddRange(Encoding.UTF8.GetBytes("R0"));
            msg.Add((byte)'*');
            msg.Add((byte)'Z');
            return msg.ToArray();
        }


    }
}
