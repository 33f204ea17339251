/*
 * Records a frame that could not be parsed, as a byte-list copy, together with the reason. It can
 * only be created through makeMessage and cannot be turned back into bytes, because GetBytes
 * always throws NotSupportedException.
 */
using System.Collections.Generic;

namespace TORVIMEX.Core.Messages
{
    public class InvalidMessageMessage : Message
    {
        string MyErrorDescription;
        public string ErrorDescription { get { return MyErrorDescription; } }
        List<byte> MyMessage;
        public List<byte> Message { get { return MyMessage; } }

        private InvalidMessageMessage(byte[] message, string errorDescription)
        {
            MyMessage = new List<byte>(message);
            MyErrorDescription = errorDescription;
        }

        internal static Message makeMessage(byte[] message, string errorDescription)
        {
            return new InvalidMessageMessage(message, errorDescription);
        }


        public override byte[] GetBytes(bool sendDefaultIndices)
        {

            throw new System.NotSupportedException();
        }
    }
}
