/*
 * Holds one variable's value for a service, as sent in reply to a query, and converts it from and
 * to the *Q<variable>s<service>:<value>*Z form. makeMessage locates the value between the first
 * colon and the closing '*', stepping over escaped stars. The variable and service indices come
 * from the shared Message helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TORVIMEX.Core.Exception;
using TORVIMEX.Level1;

namespace TORVIMEX.Core.Messages.Responses
{
    /// <summary>
    /// This class is used to form a response to a Query(Q) request or a reaction to changes (U) 
    /// if a variable subscribed by a SME has changed.
    /// </summary>
    public class QueryResponseMessage : Message
    {
        private int MyVariableIndex;
        private TORVIMEXValue MyVariableWert;
        private int MyServiceIndex;

        public int ServiceIndex
        {
            get { return MyServiceIndex; }
        }

        public int VariableIndex
        {
            get
            {
                return MyVariableIndex;
            }
        }

        public TORVIMEXValue VariableValue
        {
            get
            {
                return MyVariableWert;
            }
        }

        internal QueryResponseMessage(int varIndex, TORVIMEXValue varValue, int serviceIndex)
        {
            if (serviceIndex < 0 || varIndex<0)
            {
                throw new InvalidArgumentException("Index must be 0 or positive");
            }
            this.MyServiceIndex = serviceIndex;
            this.MyVariableWert = varValue;
            this.MyVariableIndex = varIndex;
        }

        /// <summary>
        /// Creates a QueryResponseMessage-Object by a given string.
        /// </summary>
        /// <param name="message">The string which is to be converted.</param>
        /// <returns>An object of Messages.QueryResponseMessage</returns>
        public static IMessage makeMessage(byte[] message)
        {
            try
            {
                int serviceIndex = -1;
                // service
                getServiceIndex(message, ref serviceIndex);
                // The value starts after the first ':' that follows the first '*', and ends at the
                // next '*'. For *Q5s2:12*Z the colon is at 5 and the closing '*' at 8, so the
                // value is the two bytes 12.
                int beginIndex = Common.GetIndex(message, "*");
                int colon = Common.GetIndex(message, ":", beginIndex);
                int endIndex = Common.GetIndex(message, "*", colon);

                // A '*' followed by 'X' or 'T' belongs to the value, so the search moves on to the
                // next '*'. Running out of stars this way is reported as a malformed message.
                while (endIndex > 0 && (message.Length > (endIndex + 1) && (message[endIndex + 1] == 'X' || message[endIndex + 1] == 'T')))
                {
                    endIndex = Common.GetIndex(message, "*", endIndex + 1);
                    if (endIndex==-1)
                    {
                        // no closing * after an escaped one.
                        throw new TORVIMEXException(ErrorCodeEnum.MessageStringError, Encoding.UTF8.GetString(message));
                    }
                }


                return new QueryResponseMessage(getMainIndex(message), new TORVIMEXValue(Common.GetSubArray(message, colon + 1, endIndex - (colon + 1))), serviceIndex);
            }
            catch (System.Exception ex)
            {
                // TORVIMEXExceptions pass through; any other exception is rethrown as
                // MessageStringError with the message text.
                if (ex is TORVIMEXException)
                {
                    throw;
                }
                else
                {
                    throw new TORVIMEXException(ErrorCodeEnum.MessageStringError, Encoding.UTF8.GetString(message));
                }
            }


        }

        /// <summary>
        /// Writes *Q&lt;variable&gt;s&lt;service&gt;:, then the value's binary data from
        /// GetValueAsBinaryData, then *Z, which is the layout makeMessage reads.
        /// </summary>
        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> msg = new List<byte>() { (byte)'*' };

            msg.AddRange(Encoding.UTF8.GetBytes("Q" + MyVariableIndex.ToString()));
            msg.AddRange(Encoding.UTF8.GetBytes("s" + MyServiceIndex.ToString()));
            msg.Add((byte)':');
            msg.AddRange(MyVariableWert.GetValueAsBinaryData());
            msg.Add((byte)'*');

            msg.Add((byte)'Z');

            return msg.ToArray();
        }
    }
}
