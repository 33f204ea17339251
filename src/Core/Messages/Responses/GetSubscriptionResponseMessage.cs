/*
 * Represents the answer to a subscription query: for one service, a map from variable index to
 * whether that variable is subscribed. makeMessage checks the fixed *S2s header with a character
 * state machine, then reads each *V<index>:<0|1> entry into the dictionary until *Z. GetBytes
 * writes the header and one entry per key in the same layout. The service index comes from the
 * shared getServiceIndex helper, not from the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TORVIMEX.Core.Exception;

namespace TORVIMEX.Core.Messages.Responses
{
    class GetSubscriptionResponseMessage : Message
    {
        /// <summary>
        /// Maps variable index to subscribed flag; keys are unique because entries are added with
        /// Dictionary.Add.
        /// </summary>
        private Dictionary<int, bool> MyVariables;
        private int MyServiceIndex;


        public Dictionary<int, bool> Variables { get { return MyVariables; } }
        public int ServiceIndex { get { return MyServiceIndex; } }

        /// <summary>
        /// Stores the dictionary as given; only the service index is checked for being
        /// non-negative.
        /// </summary>
        public GetSubscriptionResponseMessage(int serviceIndex, Dictionary<int, bool> variables)
        {
            if (serviceIndex < 0)
            {
                throw new InvalidArgumentException("Index must be 0 or positive");
            }
            this.MyServiceIndex = serviceIndex;
            this.MyVariables = variables;
        }
        /// <summary>
        /// Trace for *S2s1*V3:1*V4:0*Z: '*' enters state 1, 'S', '2' and 's' advance to 4, '1'
        /// passes as a service digit, '*' goes to 6, 'V' to 7, '3' is collected, ':' goes to 8, '1'
        /// adds 3 as true and moves to 9, '*' returns to 6, entry 4 is added as false the same way,
        /// and 'Z' returns both entries.
        /// </summary>
        public static IMessage makeMessage(byte[] message)
        {
            try
            {
                int serviceIndex = -1;
                Message.getServiceIndex(message, ref serviceIndex);
                Dictionary<int, bool> variables = new Dictionary<int, bool>();
                StringBuilder subscriptionIndex = new StringBuilder();

                int pos = 0;
                for (int i = 0; i < message.Length; i++)
                {
                    byte cur = message[i];
                    switch (pos)
                    {
                        case 0: // *
                            // A '*' followed by 'X' does not start the header.
                            if (cur == '*' && ((message.Length > (i + 1) && message[i + 1] != 'X') || (message.Length == (i + 1))))
                            {
                                pos = 1;
                            }
                            break;
                        case 1: // S
                            if (cur != 'S')
                            {
                                throw new TORVIMEX.Core.Exception.TORVIMEXException(System.Text.Encoding.UTF8.GetString(message));
                            }
                            pos = 2;
                            break;
                        case 2: // 2
                            if (cur != '2')
                            {
                                throw new TORVIMEX.Core.Exception.TORVIMEXException(System.Text.Encoding.UTF8.GetString(message));
                            }
                            pos = 3;
                            break;
                        case 3: // s
                            if (cur != 's')
                            {
                                throw new TORVIMEX.Core.Exception.TORVIMEXException(System.Text.Encoding.UTF8.GetString(message));
                            }
                            pos = 4;
                            break;
                        case 4: // serviceIndex
                            // The service index digits are only validated here; the '*' that ends
                            // them moves to state 6.
                            if ((cur < '0' || cur > '9') && (cur < 'A' || cur > 'F'))
                            {
                                if (cur == '*')
                                {
                                    pos = 6;
                                }
                                else
                                {
                                    throw new TORVIMEX.Core.Exception.TORVIMEXException(System.Text.Encoding.UTF8.GetString(message));
                                }
                            }
                            break;
                        case 6: // *
                            if (cur == 'Z')
                            {
                                return new GetSubscriptionResponseMessage(serviceIndex, variables);
                            }
                            else if (cur == 'V')
                            {
                                pos = 7;
                            }
                            else
                            {
                                throw new TORVIMEX.Core.Exception.TORVIMEXException(System.Text.Encoding.UTF8.GetString(message));
                            }
                            break;
                        case 7: // subscription index
                            if ((cur >= '0' && cur <= '9') || (cur >= 'A' && cur <= 'F'))
                            {
                                subscriptionIndex.Append((char)cur);
                            }
                            else if (cur == ':')
                            {
                                pos = 8;
                            }
                            else
                            {
                                throw new TORVIMEX.Core.Exception.TORVIMEXException(System.Text.Encoding.UTF8.GetString(message));
                            }
                            break;
                        case 8: // subscription value
                            // Exactly one byte, '0' or '1', is allowed as the value, after which
                            // state 9 requires a '*'; a longer value fails there.
                            if (cur == '0')
                            {
                                variables.Add(Int32.Parse(subscriptionIndex.ToString()), false);
                            }
                            else if (cur == '1')
                            {
                                variables.Add(Int32.Parse(subscriptionIndex.ToString()), true);
                            }
                            else
                            {
                                throw new TORVIMEX.Core.Exception.TORVIMEXException(System.Text.Encoding.UTF8.GetString(message));
                            }
                            // The index buffer is emptied so the next *V entry collects a fresh
                            // index.
                            subscriptionIndex = subscriptionIndex.Remove(0, subscriptionIndex.Length);
                            pos = 9;
                            break;
                        case 9: // end symbol
                            if (cur != '*')
                            {
                                throw new TORVIMEX.Core.Exception.TORVIMEXException(System.Text.Encoding.UTF8.GetString(message));
                            }
                            pos = 6;
                            break;
                        default:
                            throw new TORVIMEX.Core.Exception.TORVIMEXException(System.Text.Encoding.UTF8.GetString(message));
                    }
                }
                // If the bytes end without *Z, the entries read so far are still returned.
                return new GetSubscriptionResponseMessage(serviceIndex, variables);
            }
            catch (System.Exception)
            {
                // Every failure becomes a TORVIMEXException with MessageStringError and the
                // message text. This includes a duplicate variable index rejected by
                // Dictionary.Add, an index Int32.Parse cannot read, and TORVIMEXExceptions thrown
                // inside the loop.
                throw new TORVIMEX.Core.Exception.TORVIMEXException(ErrorCodeEnum.MessageStringError, System.Text.Encoding.UTF8.GetString(message));
            }           
        }
        /// <summary>
        /// Writes *S2s&lt;service&gt;, then *V&lt;index&gt;:1 or :0 for each key in the
        /// dictionary's enumeration order, then *Z; service 1 with {3: true} gives *S2s1*V3:1*Z.
        /// </summary>
        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> msg = new List<byte>() { (byte)'*' };
            msg.AddRange(Encoding.UTF8.GetBytes("S2s" + MyServiceIndex.ToString()));
            foreach (int subscription in MyVariables.Keys)
            {
                msg.Add((byte)'*');
                msg.Add((byte)'V');
                msg.AddRange(Encoding.UTF8.GetBytes(subscription.ToString()));
                msg.Add((byte)':');
                msg.Add(MyVariables[subscription] ? (byte)'1' : (byte)'0');
            }
            msg.Add((byte)'*');
            msg.Add((byte)'Z');
            return msg.ToArray();
        }
    }
}
