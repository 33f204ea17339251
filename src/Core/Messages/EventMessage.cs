/*
 * Parses and builds event frames. Such a frame starts with *E and a counter character, names its
 * service after an s, lists changed variables as *V index:value pairs and ends with *Z.
 * makeMessage reads the service index first, then repeatedly cuts the byte array forward past each
 * pair and turns the pair into an UpdatedVariable. GetBytes writes the same layout back out, and
 * any parse failure reaches the caller as an TORVIMEXException.
 */
using System.Collections.Generic;
using System.Linq;
using TORVIMEX.Core.Exception;
using TORVIMEX.Level1;

namespace TORVIMEX.Core.Messages
{
    /// <summary>
    /// Wraps one changed value. The == operator compares the text that each NewValue's ToString
    /// gives, while Equals and GetHashCode keep the default struct behaviour.
    /// </summary>
    public struct UpdatedVariable
    {
        Level1Argument newValue;
        public Level1Argument NewValue { get { return newValue; } set { newValue = value; } }

        public UpdatedVariable(Level1Argument newValue)
        {
            this.newValue = newValue;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public static bool operator ==(UpdatedVariable a, UpdatedVariable b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a.NewValue.ToString() == b.NewValue.ToString();
        }

        public static bool operator !=(UpdatedVariable a, UpdatedVariable b)
        {
            return !(a == b);
        }
    }

    public class EventMessage : Message
    {
        List<UpdatedVariable> MyUpdates;
        int MyServiceIndex;
        int MyMessageCountIndex;

        public List<UpdatedVariable> UpdatedVariables { get { return MyUpdates; } }
        public int ServiceIndex { get { return MyServiceIndex; } }
        public int MessageCountIndex { get { return MyMessageCountIndex; } }

        internal EventMessage(List<UpdatedVariable> updatedVariables, int serviceIndex, int messageCount)
        {
            // Only the list and the service index are checked; the counter is stored as given.
            if (updatedVariables == null || serviceIndex < 0)
                throw new InvalidArgumentException();
            MyUpdates = updatedVariables;
            MyServiceIndex = serviceIndex;
            MyMessageCountIndex = messageCount;
        }

        public static IMessage makeMessage(byte[] message)
        {
            try
            {
                int serviceIndex = -1;
                // getServiceIndex either sets this value or throws, so -1 never reaches the
                // constructor.
                getServiceIndex(message, ref serviceIndex);

                List<UpdatedVariable> updatedVariables = new List<UpdatedVariable>(2);
                // Seeded with a star only so the loop runs at least once; each pass clears it and
                // sets it again only when a pair is found.
                string newIndex = "*";
                byte[] value = null;
                int start = Common.GetIndex(message, "*E");
                // Only the single character after *E is read as the counter, so a frame starting
                // *E3s2 gives 3; a non-digit makes int.Parse fail, and that failure is rewrapped
                // below.
                int serverCounter = int.Parse(Common.GetSubString(message, start + 2, 1));
                while (!string.IsNullOrEmpty(newIndex))
                {
                    newIndex = "";
                    #region FIND START OF CURRENT UPDATE PAIR
                    int startOfUpdate = Common.GetIndex(message, "*V");
                    // A *V whose star is preceded by X is skipped: the array is cut just past that
                    // star and the search runs again.
                    if (startOfUpdate > 0 && message[startOfUpdate - 1] == 'X')
                    {
                        newIndex = "*";
                        message = Common.GetSubArray(message, startOfUpdate + 1);
                        continue;
                    }
                    #endregion
                    if (startOfUpdate < 0)
                        break;
                    #region FIND START OF VALUE
                    int startOfValue = Common.GetIndex(message, ":", startOfUpdate);
                    if (startOfValue < 0)
                        break;
                    // The variable index is the text between *V and the next colon, so *V12:on
                    // gives 12.
                    newIndex = Common.GetSubString(message, startOfUpdate + 2, startOfValue - (startOfUpdate + 2));
                    message = Common.GetSubArray(message, startOfValue + 1);
                    #endregion
                    #region FIND END OF UPDATE
                    int endOfValue = Common.GetIndex(message, "*");
                    // The value runs up to the next star, but a star followed by X or T belongs to
                    // the value and is stepped over. For example, in 5*X1*Z the value ends at the
                    // second star; if no later star exists, this throws.
                    while (endOfValue > 0 && (message.Length > endOfValue + 1) && (message[endOfValue + 1] == 'X' || message[endOfValue + 1] == 'T'))
                    {
                        int next = Common.GetIndex(message, "*", endOfValue + 1);
                        if (next == -1)
                            throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError, System.Text.Encoding.UTF8.GetString(message));
                        endOfValue = next;
                    }
                    // With no closing star, the pair is dropped and the cleared index ends the
                    // loop.
                    if (endOfValue < 0)
                    {
                        newIndex = "";
                        continue;
                    }
                    #endregion
                    #region CREATE NEW UPDATE READY TO PARSE
                    value = Common.GetSubArray(message, 0, endOfValue);
                    // The remainder keeps the terminating star, so the next pass finds the
                    // following *V or the closing *Z.
                    message = Common.GetSubArray(message, endOfValue);
                    // An empty index, as in *V:5, adds nothing and also ends the loop.
                    if (!string.IsNullOrEmpty(newIndex))
                        updatedVariables.Add(new UpdatedVariable(new Level1Argument(int.Parse(newIndex), new TORVIMEXValue(value))));
                    #endregion
                }
                return new EventMessage(updatedVariables, serviceIndex, serverCounter);
            }
            catch (System.Exception e)
            {
                // Other failures, such as a bad int.Parse, become InternalError, while
                // TORVIMEXExceptions pass through unchanged.
                if (!(e is TORVIMEX.Core.Exception.TORVIMEXException))
                    throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.InternalError, e.Message);
                throw;
            }

        }

        /// <summary>
        /// The flag is not used and no checksum is added. A counter of 3, service 2 and one update
        /// with index 5 and raw value 7 give *E3s2*V5:7*Z.
        /// </summary>
        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> temp = new List<byte>() { (byte)'*' };
            temp.AddRange(System.Text.Encoding.UTF8.GetBytes("E" + MyMessageCountIndex));
            temp.AddRange(System.Text.Encoding.UTF8.GetBytes("s" + MyServiceIndex.ToString()));

            foreach (var item in MyUpdates)
            {

                temp.Add((byte)'*');
                temp.Add((byte)'V');
                temp.AddRange(System.Text.Encoding.UTF8.GetBytes(item.NewValue.Index.ToString()));
                temp.Add((byte)':');
                temp.AddRange(item.NewValue.Value.RawValue);
            }
            temp.Add((byte)'*');
            temp.Add((byte)'Z');
            return temp.ToArray();

        }
    }
}
