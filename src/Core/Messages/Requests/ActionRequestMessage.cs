/*
 * Represents a request to invoke one action of one service with indexed in-arguments, and converts
 * it to and from the protocol's byte form. GetBytes writes '*A' with the action index, 's' with
 * the service index, then '*I' index ':' raw value for each argument, and ends with '*Z'.
 * makeMessage reads that form back with a byte-by-byte state machine. It takes the service index
 * from getServiceIndex and the action index and arguments from its own scan, and rethrows any
 * exception that is not a TORVIMEXException as a TORVIMEXException.
 */
using System;
using System.Text;
using System.Collections.Generic;
using TORVIMEX.Core.Exception;
using TORVIMEX.Level1;

namespace TORVIMEX.Core.Messages.Requests
{
    /// <summary>
    /// This class represents an object which can create an <see cref="TORVIMEX.Core.Messages.Requests.ActionRequestMessage"/>
    /// or can create a byte array which can be sended in a TORVIMEX-protocol
    /// </summary>
    public class ActionRequestMessage : Message
    {
        private int MyServiceIndex;
        /// <summary>
        /// Never null after construction. A non-null list from the caller is stored by reference,
        /// not copied.
        /// </summary>
        private List<Level1Argument> MyInArgs;
        private int MyActionIndex;

        /// <summary>
        /// Index of action
        /// </summary>
        public int ActionIndex
        {
            get { return MyActionIndex; }
        }


        /// <summary>
        /// List of in-arguments
        /// </summary>
        public List<Level1Argument> InArgs
        {
            get { return MyInArgs; }
        }


        /// <summary>
        /// Index of service in target
        /// </summary>
        public int ServiceIndex
        {
            get { return MyServiceIndex; }
        }


        /// <summary>
        /// Initializes a new instance of the ActionRequestMessage-class with the given service index,
        /// action index and in-arguments
        /// </summary>
        /// <param name="serviceIndex">index of service</param>
        /// <param name="actionIndex">index of action</param>
        /// <param name="inArgs">in-arguments</param>
        internal ActionRequestMessage(int serviceIndex, int actionIndex, List<Level1Argument> inArgs)
        {
            // Negative indices are rejected. A null argument list becomes an empty one, so
            // GetBytes can always enumerate it.
            if (serviceIndex < 0 || actionIndex < 0)
                throw new InvalidArgumentException("Index must be 0 or positive");

            if (inArgs == null)
                MyInArgs = new List<Level1Argument>();
            else
                MyInArgs = inArgs;

            MyServiceIndex = serviceIndex;
            MyActionIndex = actionIndex;
        }


        /// <summary>
        /// Returns a ActionRequestMessage object of the given byte array
        /// </summary>
        /// <param name="message">message as byte-array</param>
        /// <returns>ActionRequestMessage</returns>
        public static IMessage makeMessage(byte[] message)
        {
            try
            {
                int sindex = -1;
                List<Level1Argument> level1arguments = new List<Level1Argument>();

                getServiceIndex(message, ref sindex);

                StringBuilder indextmp = new StringBuilder();
                int index = 0;
                List<byte> tvalue = new List<byte>();
                StringBuilder tvaluetmp = new StringBuilder();
                // State 0 finds the command start, 1 expects 'A', 2 reads the action index, 4
                // skips the service index, 6 sits between sections, 7 reads an argument index and
                // 8 reads an argument value.
                int state = 0;
                for (int i = 0; i < message.Length; i++)
                {
                    byte b = message[i];

                    switch (state)
                    {
                        case 0:
                            // A '*' starts the command unless the next byte is 'X'. A '*' in the
                            // last position also moves on.
                            if (b == 42)
                                if (message.Length <= i + 1 || message[i + 1] != 0x58)
                                    state = 1;
                            break;
                        case 1:
                            if (b != 65)
                                throw new TORVIMEXException(System.Text.Encoding.UTF8.GetString(message));
                            state = 2;
                            break;
                        case 2:
                            //ActionIndex
                            //wait for s
                            if ((b >= 0x30 && b <= 0x39) || (b >= 0x41 && b <= 0x46))
                            {
                                tvaluetmp.Append((char)b);
                            }
                            else
                            {
                                // Action index characters are collected until 's', which means the
                                // service part follows, or '*', which opens the next section. A
                                // separator with no index before it is an error.
                                if (tvaluetmp.Length < 1)
                                    throw new TORVIMEXException(System.Text.Encoding.UTF8.GetString(message));
                                if (b == 0x73)
                                    state = 4;
                                else if (b == 42)
                                    state = 6;
                                else
                                    throw new TORVIMEXException(System.Text.Encoding.UTF8.GetString(message));
                            }
                            break;
                        case 4:
                            //ServiceIndex
                            //skip Index before seperator
                            if ((b >= 0x30 && b <= 0x39) || (b >= 0x41 && b <= 0x46) || b == 0x64)
                            {
                                //nothing
                            }
                            else
                            {
                                // Service digits and 'd' are only skipped here, because the
                                // service index was already read by getServiceIndex.
                                if (b == 42)
                                    state = 6;
                                else
                                    throw new TORVIMEXException(System.Text.Encoding.UTF8.GetString(message));
                            }
                            break;
                        case 6:
                            // 'Z' ends the command and 'I' opens an in-argument. Any other
                            // uppercase letter is taken as the start of the next command and also
                            // ends parsing; any other byte is an error.
                            if (b == 0x5a)
                            {
                                //CommandString complete
                                return new ActionRequestMessage(sindex, Int32.Parse(tvaluetmp.ToString()), level1arguments);
                            }
                            else if (b == 0x49)
                            {
                                //wait for inarg-indices, indicated by I 
                                state = 7;
                            }
                            else if (Char.IsUpper((char)b))
                            {
                                return new ActionRequestMessage(sindex, Int32.Parse(tvaluetmp.ToString()), level1arguments);
                            }
                            else
                            {
                                throw new TORVIMEXException(System.Text.Encoding.UTF8.GetString(message));
                            }
                            break;
                        case 7:
                            //In-arguments with indices starting with I
                            //get Index before :
                            if ((b >= 0x30 && b <= 0x39))
                            {
                                // Argument indices are decimal digits only and end at ':'. Any
                                // other byte throws MessageStringError.
                                indextmp.Append((char)b);
                            }
                            else if (b == 0x3a) //:
                            {
                                //end of index, get argument now
                                state = 8;
                            }
                            else
                            {
                                throw new TORVIMEXException(ErrorCodeEnum.MessageStringError);
                            }
                            break;
                        case 8:
                            //Level1Argument Value
                            if (b == 42)
                            {
                                // A '*' ends the value unless it is followed by 'X' or 'T', so a
                                // nested command stays inside the value as raw bytes. The continue
                                // keeps the closing '*' out of the value. Example: '*A3s1*I0:ab*Z'
                                // gives action 3 and one argument with index 0 and the bytes
                                // 'a','b'.
                                if (message.Length <= i + 1 || (message[i + 1] != 0x58 && message[i + 1] != 0x54))
                                {
                                    index = Int32.Parse(indextmp.ToString());
                                    level1arguments.Add(new Level1Argument(index, new TORVIMEXValue(tvalue.ToArray())));
                                    indextmp.Remove(0, indextmp.Length);
                                    tvalue.Clear();
                                    state = 6;
                                    continue;
                                }
                            }

                            //value
                            tvalue.Add(b);

                            break;
                        default:
                            throw new TORVIMEXException(System.Text.Encoding.UTF8.GetString(message));
                    }
                }

                // Reached only when the bytes run out without '*Z'. The parts read so far are
                // still returned; if no action index was collected, Int32.Parse throws and that
                // error is wrapped below.
                return new ActionRequestMessage(sindex, Int32.Parse(tvaluetmp.ToString()), level1arguments);
            }
            catch (System.Exception ex)
            {
                // TORVIMEXExceptions pass through unchanged. Other errors, such as Int32.Parse
                // failing on bad digits, become a TORVIMEXException that carries the original
                // message.
                if (ex is TORVIMEXException)
                    throw;
                else
                    throw new TORVIMEXException(ex.Message);
            }
        }


        /// <summary>
        /// Returns a byte array containing the Action-message including in-arguments-indices
        /// </summary>
        /// <returns>byte array with message</returns>
        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            // sendDefaultIndices is not used. The output has the shape makeMessage reads: action
            // 3, service 1 and argument 0 with value 'ab' give '*A3s1*I0:ab*Z'.
            List<byte> message = new List<byte>();

            message.Add(0x2a);
            message.AddRange(System.Text.Encoding.UTF8.GetBytes("A" + ActionIndex));
            message.AddRange(System.Text.Encoding.UTF8.GetBytes("s" + MyServiceIndex.ToString()));

            foreach (Level1Argument arg in MyInArgs)
            {
                message.Add(0x2a);
                message.Add(0x49);
                message.AddRange(System.Text.Encoding.UTF8.GetBytes(arg.Index.ToString() + ":"));
                // The value is appended as raw bytes with no length prefix. The parser finds its
                // end at the next '*' that is not followed by 'X' or 'T'.
                message.AddRange(arg.Value.RawValue);
            }

            message.Add(0x2a);
            message.Add(0x5a);
            return message.ToArray();
        }
        
	}
}
