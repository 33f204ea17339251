using System.Collections.Generic;

namespace TORVIMEX.Core.Messages.Responses
{
    /// <summary>
    /// A root description response message
    /// </summary>
    class RootDescriptionResponseMessage : DescriptionResponseMessage
    {
        /// <summary>
        /// Constructor of description response message
        /// </summary>
        /// <param name="text">Description as xml string</param>
        internal RootDescriptionResponseMessage(byte[] text)
            : base()
        {
            MyText = text;
        }

        /// <summary>
        /// Gets the message as byte array
        /// </summary>
        /// <returns>message as byte array</returns>       
        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> l = new List<byte>();
            l.Add(0x2a);
            l.Add(0x44);
            l.Add(0x30);
            l.Add(0x3a);
            l.Add(0x0D);
            l.Add(0x0A);
            l.AddRange(MyText);
            l.Add(0x2a);
            l.Add(0x5a);
            return l.ToArray();
        }
   
        /// <summary>
        /// Generate a description message from the byte array message.
        /// </summary>
        /// <param name="message">as byte array</param>
        /// <returns>RootDescriptionResponseMessage</returns>
        internal static Message makeMessage(byte[] message)
        {
            if (message[0] == '*')
            {
                return new RootDescriptionResponseMessage(Common.GetSubArray(message, 6, message.Length - 6 - 2));
            }
            return new RootDescriptionResponseMessage(message);
        }
    }
}
