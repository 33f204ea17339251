/*
 * Represents a response with no payload; makeMessage takes no input, and GetBytes always returns
 * the fixed five bytes *D9*Z.
 */
using System.Collections.Generic;
using System.Linq;

namespace TORVIMEX.Core.Messages.Responses
{
    class ClientDescriptionResponseMessage:Message
    {

        public ClientDescriptionResponseMessage()
        {

        }
        public static IMessage makeMessage()
        {
            return new ClientDescriptionResponseMessage();
        }

        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            return new List<byte>() { (byte)'*', (byte)'D', (byte)'9', (byte)'*', (byte)'Z' }.ToArray();
        }
    }
}
