/*
 * Represents the acknowledgement of a device type change. It carries no data, makeMessage does not
 * inspect its input, and GetBytes always returns *D1*Z.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TORVIMEX.Core.Messages.Responses
{
    class SetDeviceTypeResponseMessage : Message
    {

        internal SetDeviceTypeResponseMessage()
        {
        }

        public static IMessage makeMessage(byte[] message)
        {
            try
            {
                return new SetDeviceTypeResponseMessage();
            }
            catch (System.Exception)
            {
                throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError, System.Text.Encoding.UTF8.GetString(message));
            }
        }

        /// <summary>
        /// The lack of a colon sets these bytes apart from the *D1: header of a device description
        /// response.
        /// </summary>
        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> msg = new List<byte>() { (byte)'*' };
            msg.AddRange(Encoding.UTF8.GetBytes("D1"));
            msg.Add((byte)'*');
            msg.Add((byte)'Z');
            return msg.ToArray();
        }

    }
}
