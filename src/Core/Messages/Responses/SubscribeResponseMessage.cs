/*
 * Represents the confirmation of a subscribe request for one service. Its only content is the
 * service index, and it is serialized as *S1s<service>*Z.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TORVIMEX.Core.Messages.Responses
{
    class SubscribeResponseMessage : Message
    {

        private int MyServiceIndex;

        public int ServiceIndex { get { return MyServiceIndex; } }


        internal SubscribeResponseMessage( int serviceIndex)
        {
            if (serviceIndex < 0)
            {
                throw new TORVIMEX.Core.Exception.InvalidArgumentException("Index must be 0 or positive");
            }
            this.MyServiceIndex = serviceIndex;
        }
        /// <summary>
        /// The index is filled in through ref by the shared getServiceIndex helper; if the result
        /// is negative, the constructor throws.
        /// </summary>
        public static IMessage makeMessage(byte[] message)
        {
            try
            {

                int serviceIndex = -1;
                // service
                getServiceIndex(message, ref serviceIndex);

                return new SubscribeResponseMessage(serviceIndex);
            }
            catch (System.Exception ex)
            {
                // TORVIMEXExceptions are rethrown as they are; any other exception becomes
                // MessageStringError with the message as text.
                if (ex is TORVIMEX.Core.Exception.TORVIMEXException)
                {
                    throw;
                }
                else
                {
                    throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError, System.Text.Encoding.UTF8.GetString(message));
                }
            }
        }

        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> msg = new List<byte>() { (byte)'*' };
            // For service 4, this produces *S1s4*Z.
            msg.AddRange(Encoding.UTF8.GetBytes("S1s" + this.MyServiceIndex));
            msg.Add((byte)'*');
            msg.Add((byte)'Z');
            return msg.ToArray();
        }


    }
}
