/*
 * Declares a message that turns itself into bytes, with a flag for default indices.
 */
using TORVIMEX.Core.Exception;

namespace TORVIMEX.Core.Messages
{
    public interface IMessage
    {
        byte[] GetBytes(bool sendDefaultIndices);
    }
}
