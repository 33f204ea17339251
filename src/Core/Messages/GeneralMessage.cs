/*
 * Wraps an already built frame and returns that same array from GetBytes, whatever the flag.
 */
namespace TORVIMEX.Core.Messages
{
    internal class GeneralMessage : Message
    {
        byte[] MyBytes = new byte[0];

        public GeneralMessage(byte[] bytes)
        {
            MyBytes = bytes;
        }

        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            return MyBytes;
        }
    }
}
