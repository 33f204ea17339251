/*
 * Represents the reply to an update, holding a main index and a service index, serialized as
 * *U<main>s<service>*Z.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TORVIMEX.Core.Exception;

namespace TORVIMEX.Core.Messages.Responses
{
    class UpdateResponseMessage : Message
    {
        private int MyMainIndex;
        private int MyServiceIndex;


        public int MainIndex { get { return MyMainIndex; } }
        public int ServiceIndex { get { return MyServiceIndex; } }

        /// <summary>
        /// Only the service index is checked; a negative main index is stored as given.
        /// </summary>
        internal UpdateResponseMessage(int serviceIndex, int mainIndex)
        {
            if (serviceIndex < 0)
            {
                throw new InvalidArgumentException("Index must be 0 or positive");
            }
            this.MyMainIndex = mainIndex;
            this.MyServiceIndex = serviceIndex;
        }
        /// <summary>
        /// Both indices come from the shared Message helpers, and this method adds no checks of its
        /// own.
        /// </summary>
        public static IMessage makeMessage(byte[] message)
        {
            try
            {
                int serviceIndex = -1;
                // service
                getServiceIndex(message, ref serviceIndex);

                return new UpdateResponseMessage(serviceIndex, getMainIndex(message));
            }
            catch (System.Exception)
            {
                // Every exception, including one that is already a TORVIMEXException, is replaced
                // by a TORVIMEXException with MessageStringError and the message text.
                throw new TORVIMEXException(ErrorCodeEnum.MessageStringError, Encoding.UTF8.GetString(message));
            }
        }

        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> msg = new List<byte>() { (byte)'*' };
            // Main index 7 and service 2 give *U7s2*Z.
            msg.AddRange(Encoding.UTF8.GetBytes("U" + MyMainIndex.ToString()));
            msg.AddRange(Encoding.UTF8.GetBytes("s" + ServiceIndex.ToString()));
            msg.Add((byte)'*');
            msg.Add((byte)'Z');
            return msg.ToArray();
        }
    }
}
