/*
 * Validates byte-array messages by walking them with character-driven state machines, returning
 * only true or false plus an error text rather than building a parsed result. parseMessage rejects
 * null and empty input and checks the checksum. It then finds the first '*' followed by an
 * uppercase letter other than 'X' and hands the whole array to the parser chosen by that letter.
 * Each such parser rescans from the start and checks its own header, then hands the tail to
 * parseFailure for an 'F' element or to parseMessageEnd for the closing elements; parseFailure
 * itself can also end in parseMessageEnd. parseServiceIndex is shared by several parsers and moves
 * the caller's position and current byte through ref parameters.
 */
using System;
using TORVIMEX.Core.Exception;
namespace TORVIMEX.Core.Messages
{
    public sealed class TORVIMEXParser
    {
        /// <summary>
        /// Every member is static; the private constructor keeps the class from being instantiated.
        /// </summary>
        private TORVIMEXParser()
        { }

        /// <summary>
        ///     identifies the type of message and delegate parsing to method.
        /// </summary>
        public static bool parseMessage(ref byte[] message, out string errorCode, int transportID, out bool invalidOrWrongChecksum)
        {
            // Must be assigned before any return because it is an out parameter. Only the checksum
            // path turns it true, so an empty array or a message with no usable header letter
            // comes back false with this flag still false.
            invalidOrWrongChecksum = false;
            // A null array is rejected with an exception, while an empty one only returns false
            // with an error text, so callers have to handle both outcomes.
            if (message == null)
            {
                throw new InvalidArgumentException("string 'message' must be present");
            }
            if (message.Length == 0)
            {
                errorCode = "message length was 0!!!";
                return false;
            }
            // errorCode goes to CheckChecksum by ref, so it is given a value first; any text that
            // call stores in it is what the caller sees when the checksum fails.
            errorCode = "";
            // message is passed on by ref, so whatever array it refers to after this call is the
            // one the dispatch loop scans and the chosen parser receives. The true argument and
            // transportID are passed straight through.
            if (!Message.CheckChecksum(ref message, ref errorCode, true, transportID))
            {
                invalidOrWrongChecksum = true;
                return false;
            }

            // Scans for the first element start: a '*' whose next byte is an uppercase letter
            // other than 'X'. Bytes before it, and a '*' followed by anything else, are skipped.
            // For "ab*q*E1*Z" the '*' before 'q' is skipped and the one before 'E' moves the scan
            // into SUPPORT_STRING.
            int key = (int)TORVIMEXStates.STARTCHARACTER;
            errorCode = "";
            for (int actuallPosition = 0; actuallPosition < message.Length; actuallPosition++)
            {
                byte actualChar = message[actuallPosition];
                switch (key)
                {
                    case (int)TORVIMEXStates.STARTCHARACTER:
                        if (actualChar == '*')
                        {
                            // The Length test guards the look-ahead read at actuallPosition + 1,
                            // so a '*' that is the last byte never starts an element.
                            if ((message.Length > (actuallPosition + 1))
                                && char.IsUpper((char)message[actuallPosition + 1])
                                && message[actuallPosition + 1] != 'X')
                                key = (int)TORVIMEXStates.SUPPORT_STRING;
                        }
                        break;
                    // The byte after the '*' picks the parser. Each parser receives the whole
                    // array rather than an offset and finds the header again on its own, so its
                    // result and error text become this method's result.
                    case (byte)TORVIMEXStates.SUPPORT_STRING:
                        if (actualChar == 'E')
                        {
                            return parseEvent(message, out errorCode);
                        }
                        else if (actualChar == 'U')
                        {
                            return parseUpdate(message, out errorCode);
                        }
                        else if (actualChar == 'D')
                        {
                            return parseDescription(message, out errorCode);
                        }
                        else if (actualChar == 'C')
                        {
                            // 'C' and 'A' share parseAction; the flag tells it which header letter
                            // to expect.
                            return parseAction(message, true, out errorCode);
                        }
                        else if (actualChar == 'A')
                        {
                            return parseAction(message, false, out errorCode);
                        }
                        else if (actualChar == 'P')
                        {
                            return parsePhase(message, out errorCode);
                        }
                        else if (actualChar == 'Q')
                        {
                            return parseQuery(message, out errorCode);
                        }
                        else if (actualChar == 'S')
                        {
                            return parseSubscription(message, out errorCode);
                        }
                        else if (actualChar == 'R')
                        {
                            return parseGeneral_R_Message(message, out errorCode);
                        }
                        else
                            errorCode = "Expected '*R', 'E', 'A', 'Q','S', 'U' or 'D'";
                        // Reached for an uppercase header letter that has no parser here; the
                        // error text set just above is returned.
                        return false;
                }
            }
            // Reached when no '*' followed by a non-'X' uppercase letter occurs anywhere in the
            // array, including when the array ends in a lone '*'.
            errorCode = "Expected '*E', 'A', 'Q','S', 'U' or 'D'";
            return false;
        }
        /// <summary>
        /// Checks a 'U' element. It needs one or more uppercase hex digits and an optional service
        /// index. Then comes either '*' followed by 'Z' (end) or 'F' (failure), or ':' followed by
        /// a free message list. For "*U1A*Z" the header is 'U' with hex digits "1A", then '*', and
        /// the 'Z' hands "*Z" on to parseMessageEnd.
        /// </summary>
        private static bool parseUpdate(byte[] message, out string errorMessage)
        {
            errorMessage = "";
            // An empty array returns false with errorMessage left empty.
            if (message.Length == 0) { return false; }

            if (message == null)
                return false;

            int key = (int)TORVIMEXStates.STARTCHARACTER;
            // Records that at least one hex digit followed the header letter, so a separator right
            // after 'U' is an error.
            bool isTimestampSet = false;

            for (int actuallPosition = 0; actuallPosition < message.Length; actuallPosition++)
            {
                byte actualChar = message[actuallPosition];
                switch (key)
                {
                    case (int)TORVIMEXStates.STARTCHARACTER:
                        // Same element-start test as parseMessage, so the header found here is the
                        // one parseMessage dispatched on.
                        if (actualChar == '*')
                        {
                            if ((message.Length > (actuallPosition + 1))
                                && char.IsUpper((char)message[actuallPosition + 1])
                                && message[actuallPosition + 1] != 'X')
                                key = (int)TORVIMEXStates.SUPPORT_STRING;
                        }
                        break;
                    case (int)TORVIMEXStates.SUPPORT_STRING:
                        // The first element must be 'U'; any other header letter fails here.
                        if (actualChar != 'U')
                        {
                            // actualChar is a byte here, so the error text shows its numeric
                            // value, for example 42 for '*', rather than the character.
                            errorMessage = "Expected U but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                        key = (int)TORVIMEXStates.U_STRINGSEPERATOR;
                        break;
                    case (int)TORVIMEXStates.U_STRINGSEPERATOR:
                        // Only '0'-'9' and uppercase 'A'-'F' count as digits; a lowercase hex
                        // letter is handled as a separator and fails unless it is 's'.
                        if ((actualChar >= '0' && actualChar <= '9')
                            || (actualChar >= 'A' && actualChar <= 'F'))
                        {
                            isTimestampSet = true;
                        }
                        else
                        {
                            if (!isTimestampSet)
                            {
                                errorMessage = "Expected digit befor s, * or : but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                            // parseServiceIndex takes over at the 's'. It advances actuallPosition
                            // by ref and leaves actualChar on the byte it stopped at, normally the
                            // closing '*'. The checks below then run on that byte, and the loop
                            // increment steps past it. For "*U1s2d3*Z" it returns with
                            // actuallPosition on the '*' after '3', and the next loop pass reads
                            // 'Z'.
                            if (actualChar == 's')
                            {
                                parseServiceIndex(message, ref actualChar, ref actuallPosition, ref errorMessage);
                            }
                            // '*' leads to the success-or-failure choice and ':' to the message
                            // list. The choice is made on the byte right after the digits or after
                            // the service index.
                            if (actualChar == '*')
                            {
                                key = (int)TORVIMEXStates.U_SUCCESSMESSAGEOR;
                            }
                            else if (actualChar == ':')
                                key = (int)TORVIMEXStates.U_MESSAGE_MESSAGELIST;
                            else
                            {
                                errorMessage = "Expected uppercase letter, * or : but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                        }
                        break;
                    case (int)TORVIMEXStates.U_SUCCESSMESSAGEOR:
                        // actuallPosition - 1 is the '*' before 'Z', so parseMessageEnd sees
                        // "*Z..." and can find its own element start. parseFailure is instead
                        // given the slice starting at 'F' itself, because it expects 'F' as its
                        // first byte.
                        if (actualChar == 'Z')
                            return parseMessageEnd(Common.GetSubArray(message, actuallPosition - 1), ref errorMessage);

                        else if (actualChar == 'F')
                            return parseFailure(Common.GetSubArray(message, actuallPosition), ref errorMessage);
                        else
                        {
                            errorMessage = "Expected uppercase letter but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                    case (int)TORVIMEXStates.U_MESSAGE_MESSAGELIST:
                        // Everything after ':' is skipped until a '*' that is the last byte or is
                        // followed by an uppercase letter other than 'X' or 'T'; a "*X" or "*T"
                        // stays part of the list. The slice handed on starts one byte before the
                        // '*', and parseMessageEnd skips that byte while it looks for '*'.
                        if ((actualChar == '*')
                            && ((message.Length <= (actuallPosition + 1))
                            || (char.IsUpper((char)message[actuallPosition + 1])
                            && message[actuallPosition + 1] != 'X'
                            && message[actuallPosition + 1] != 'T')))
                            return parseMessageEnd(Common.GetSubArray(message, actuallPosition - 1), ref errorMessage);

                        break;
                    default:
                        return false;
                }
            }
            // Running out of bytes in any state before a sub-parser takes over ends here, for
            // example "*U1A" with nothing after the digits.
            errorMessage = "Message was to short";
            return false;
        }
        /// <summary>
        /// Reads a service index starting at the 's' under actualPosition. The index is 's', at
        /// least one uppercase hex digit, any mix of further hex digits and 'd' separators, then
        /// '*'. On return the caller's position and current byte point at the byte the scan stopped
        /// on: the '*' on success or the offending byte on failure. If the array runs out, the
        /// position is one past the end and the current byte is the last byte. For "s1Ad2*" it
        /// returns true with actualPosition on the '*'.
        /// </summary>
        private static bool parseServiceIndex(byte[] message, ref byte currentChar, ref int actualPosition, ref string errorMessage)
        {
            if (message == null)
                return false;

            // Borrows two TORVIMEXStates values as its own two states: expecting 's', then inside
            // the index.
            int key = (int)TORVIMEXStates.STARTCHARACTER;
            bool isTimestampSet = false;

            // The increment sits at the bottom of a while loop, so any return leaves
            // actualPosition on the byte that ended the scan, not one past it.
            while (actualPosition < message.Length)
            {
                currentChar = message[actualPosition];
                switch (key)
                {
                    case (int)TORVIMEXStates.STARTCHARACTER:
                        if (currentChar == 's')
                        {
                            key = (int)TORVIMEXStates.SUPPORT_STRING;
                        }
                        else
                        {
                            errorMessage = "Expected s but was '" + currentChar + "', Position: " + actualPosition;
                            return false;
                        }
                        break;
                    case (int)TORVIMEXStates.SUPPORT_STRING:
                        if ((currentChar >= '0' && currentChar <= '9')
                             || (currentChar >= 'A' && currentChar <= 'F'))
                        {
                            isTimestampSet = true;
                        }
                        else
                        {
                            // 'd' is accepted only once a digit has been seen, and it keeps both
                            // the state and the flag. So "s1dd*" and "s1d*" pass while "sd1*"
                            // fails at the 'd'.
                            if (!isTimestampSet)
                            {
                                errorMessage = "Expected digit before * but was '" + currentChar + "', Position: " + actualPosition;
                                return false;
                            }
                            if (currentChar == 'd')
                            {
                                key = (int)TORVIMEXStates.SUPPORT_STRING;
                            }
                            else if (currentChar == '*')
                                return true;
                            else
                            {
                                errorMessage = "Expected * but was '" + currentChar + "', Position: " + actualPosition;
                                return false;
                            }
                        }
                        break;
                    default:
                        return false;
                }
                actualPosition++;
            }
            // Reached when no '*' closes the index; the caller then sees the last byte of the
            // array as its current byte.
            errorMessage = "Message was to short";
            return false;
        }
        /// <summary>
        /// Checks an 'S' element: one or more digits '0'-'4', an optional service index, and a '*'.
        /// Then follows a run of notes in which 'V' starts a value whose content runs to the next
        /// '*' followed by an uppercase letter other than 'X' or 'T'. In note position 'F' hands
        /// over to parseFailure and any other uppercase letter to parseMessageEnd. For "*S2*Vabc*Z"
        /// the digit "2" and '*' lead to 'V', the content "abc" is skipped, then "*Z" goes to
        /// parseMessageEnd.
        /// </summary>
        public static bool parseSubscription(byte[] message, out string errorMessage)
        {
            errorMessage = "";
            if (message.Length == 0) { return false; }

            if (message == null)
                return false;

            int key = (int)TORVIMEXStates.STARTCHARACTER;
            bool isTimestampSet = false;

            for (int actuallPosition = 0; actuallPosition < message.Length; actuallPosition++)
            {
                byte actualChar = message[actuallPosition];
                switch (key)
                {
                    case (int)TORVIMEXStates.STARTCHARACTER:
                        if (actualChar == '*')
                        {
                            if ((message.Length > (actuallPosition + 1))
                                && char.IsUpper((char)message[actuallPosition + 1])
                                && message[actuallPosition + 1] != 'X')
                                key = (int)TORVIMEXStates.SUPPORT_STRING;
                        }
                        break;
                    case (int)TORVIMEXStates.SUPPORT_STRING:
                        if (actualChar != 'S')
                        {
                            errorMessage = "Expected S but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                        key = (int)TORVIMEXStates.S_STRINGSEPERATOR;
                        break;
                    case (int)TORVIMEXStates.S_STRINGSEPERATOR:
                        // Only '0'-'4' count as digits here, a narrower set than the hex digits
                        // the update, query and action headers take.
                        if (actualChar >= '0' && actualChar <= '4')
                        {
                            isTimestampSet = true;
                        }
                        else
                        {
                            if (!isTimestampSet)
                            {
                                errorMessage = "Expected 0 or 1 befor s, * or : but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                            if (actualChar == 's')
                            {
                                parseServiceIndex(message, ref actualChar, ref actuallPosition, ref errorMessage);
                            }
                            // Unlike the update and query headers there is no ':' branch: after
                            // the digits or the service index only '*' may follow.
                            if (actualChar == '*')
                            {
                                key = (int)TORVIMEXStates.S_SUPPORT_SUBSCRIPTIONNOTE;
                            }
                            else
                            {
                                errorMessage = "Expected s, d or * but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                        }
                        break;
                    case (int)TORVIMEXStates.S_SUPPORT_SUBSCRIPTIONNOTE:
                        // Each note is chosen by the letter right after a '*'. 'F' and the end
                        // letters leave this method, while 'V' loops back here after its content.
                        // The failure slice starts at the letter, the end slice at the '*' before
                        // it.
                        if (actualChar == 'F')
                            return parseFailure(Common.GetSubArray(message, actuallPosition), ref errorMessage);
                        else if (actualChar == 'V')
                            key = (int)TORVIMEXStates.S_DESCRIPTION_STRINGSEPERATOR;
                        else
                        {
                            if (char.IsUpper((char)actualChar))
                                return parseMessageEnd(Common.GetSubArray(message, actuallPosition - 1), ref errorMessage);
                            else
                            {
                                errorMessage = "Expected uppercase Letter but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                        }
                        break;
                    case (int)TORVIMEXStates.S_DESCRIPTION_STRINGSEPERATOR:
                        // Content bytes are skipped, including "*X", "*T", a '*' before a
                        // lowercase byte and a trailing '*'. A message that ends inside the
                        // content fails as too short.
                        if ((actualChar == '*')
                            && (message.Length > (actuallPosition + 1))
                            && char.IsUpper((char)message[actuallPosition + 1])
                            && message[actuallPosition + 1] != 'X'
                            && message[actuallPosition + 1] != 'T')
                            key = (int)TORVIMEXStates.S_SUPPORT_SUBSCRIPTIONNOTE;
                        break;
                    default:
                        return false;
                }
            }
            errorMessage = "Message was to short";
            return false;
        }
        /// <summary>
        /// Checks a 'P' element: one or more of the digits '0' and '1', a '*', then either 'F' for
        /// parseFailure or another uppercase letter for parseMessageEnd. There is no service index
        /// and no value element. "*P01*Z" passes the header and hands "*Z" on.
        /// </summary>
        public static bool parsePhase(byte[] message, out string errorMessage)
        {
            errorMessage = "";
            if (message.Length == 0) { return false; }

            if (message == null)
                return false;

            int key = (int)TORVIMEXStates.STARTCHARACTER;
            bool isTimestampSet = false;

            for (int actuallPosition = 0; actuallPosition < message.Length; actuallPosition++)
            {
                // Held as char, so error texts in this method show the character itself rather
                // than its numeric code.
                char actualChar = (char)message[actuallPosition];
                switch (key)
                {
                    case (int)TORVIMEXStates.STARTCHARACTER:
                        if (actualChar == '*')
                        {
                            if ((message.Length > (actuallPosition + 1))
                                && char.IsUpper((char)message[actuallPosition + 1])
                                && message[actuallPosition + 1] != 'X')
                                key = (int)TORVIMEXStates.SUPPORT_STRING;
                        }
                        break;
                    case (int)TORVIMEXStates.SUPPORT_STRING:
                        if (actualChar != 'P')
                        {
                            errorMessage = "Expected P but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                        key = (int)TORVIMEXStates.PH_STRINGSEPERATOR;
                        break;
                    case (int)TORVIMEXStates.PH_STRINGSEPERATOR:
                        // Only '0' and '1' are digits here, so "*P2*Z" fails at the '2' before any
                        // separator is reached.
                        if (actualChar >= '0' && actualChar <= '1')
                        {
                            isTimestampSet = true;
                        }
                        else
                        {
                            if (!isTimestampSet)
                            {
                                errorMessage = "Expected 0 or 1 befor s, * or : but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                            if (actualChar == '*')
                            {
                                key = (int)TORVIMEXStates.PH_SUPPORT_PHASENOTE;
                            }
                            else
                            {
                                errorMessage = "Expected * but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                        }
                        break;
                    case (int)TORVIMEXStates.PH_SUPPORT_PHASENOTE:
                        // Every branch of this state returns, so the method decides on the first
                        // byte after the '*'.
                        if (actualChar == 'F')
                            return parseFailure(Common.GetSubArray(message, actuallPosition), ref errorMessage);
                        else
                        {
                            if (char.IsUpper(actualChar))
                                return parseMessageEnd(Common.GetSubArray(message, actuallPosition - 1), ref errorMessage);
                            else
                            {
                                errorMessage = "Expected uppercase Letter but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                        }
                    default:
                        return false;
                }
            }
            errorMessage = "Message was to short";
            return false;
        }
        /// <summary>
        /// Checks an 'E' element: exactly one decimal digit, an optional service index, then '*'.
        /// Zero or more 'V' elements may follow, each a decimal timestamp, ':' and content up to
        /// the next '*' followed by an uppercase letter other than 'X' or 'T'. An end letter then
        /// goes to parseMessageEnd. "*E3*V12:on*V34:off*Z" passes two value elements before "*Z" is
        /// handed on.
        /// </summary>
        public static bool parseEvent(byte[] message, out string errorMessage)
        {
            errorMessage = "";
            if (message.Length == 0) { return false; }

            if (message == null)
                return false;

            int key = (int)TORVIMEXStates.STARTCHARACTER;
            bool isTimestampSet = false;

            for (int actuallPosition = 0; actuallPosition < message.Length; actuallPosition++)
            {
                byte actualChar = message[actuallPosition];
                switch (key)
                {
                    case (int)TORVIMEXStates.STARTCHARACTER:
                        if (actualChar == '*')
                        {
                            if ((message.Length > (actuallPosition + 1))
                                && char.IsUpper((char)message[actuallPosition + 1])
                                && message[actuallPosition + 1] != 'X')
                                key = (int)TORVIMEXStates.SUPPORT_STRING;
                        }
                        break;
                    case (int)TORVIMEXStates.SUPPORT_STRING:
                        if (actualChar != 'E')
                        {
                            errorMessage = "Expected E but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                        key = (int)TORVIMEXStates.ER_STRINGSEPERATOR;
                        break;
                    case (int)TORVIMEXStates.ER_STRINGSEPERATOR:
                        // Only a single decimal digit is allowed. A second digit reaches the next
                        // state and fails there because it is neither 's' nor '*', so "*E12*Z" is
                        // rejected.
                        if (actualChar >= '0' && actualChar <= '9')
                        {
                            key = (int)TORVIMEXStates.ER_SIGNALVALUE_STRINGSEPERATOR;
                        }
                        else
                        {
                            errorMessage = "Expected 0-9 but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                        break;
                    case (int)TORVIMEXStates.ER_SIGNALVALUE_STRINGSEPERATOR:
                        // parseServiceIndex moves actuallPosition and actualChar by ref; the '*'
                        // test below then runs on the byte it stopped at.
                        if (actualChar == 's')
                            parseServiceIndex(message, ref actualChar, ref actuallPosition, ref errorMessage);
                        if (actualChar == '*')
                        {
                            key = (int)TORVIMEXStates.E_SUPPORT_NOTIFICATION;
                        }
                        else
                        {
                            errorMessage = "Expected s, d or * but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                        break;
                    case (int)TORVIMEXStates.E_SUPPORT_NOTIFICATION:
                        // 'V' opens another value element. Any other uppercase letter, 'F'
                        // included, goes to parseMessageEnd with the slice starting at the
                        // preceding '*', so a failure element is not recognised in this parser.
                        if (actualChar == 'V')
                        {
                            key = (int)TORVIMEXStates.E_TIMESTAMP_STRINGSEPERATOR;
                        }
                        else
                        {
                            if (char.IsUpper((char)actualChar))
                                return parseMessageEnd(Common.GetSubArray(message, actuallPosition - 1), ref errorMessage);
                            else
                            {
                                errorMessage = "Expected uppercase letter but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                        }
                        break;
                    case (int)TORVIMEXStates.E_TIMESTAMP_STRINGSEPERATOR:
                        // The timestamp takes decimal digits only, and at least one must come
                        // before the ':'.
                        if (actualChar >= '0' && actualChar <= '9')
                        {
                            isTimestampSet = true;
                        }
                        else
                        {
                            if (!isTimestampSet)
                            {
                                //no timestamp element in message
                                errorMessage = "Expected digit before : but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                            if (actualChar == ':')
                            {
                                // Cleared so that the next 'V' element must carry its own digits.
                                isTimestampSet = false;
                                key = (int)TORVIMEXStates.E_NOTIFICATION;
                            }
                            else
                            {
                                errorMessage = "Expected : but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                        }
                        break;
                    case (int)TORVIMEXStates.E_NOTIFICATION:
                        // Content is skipped until a '*' followed by an uppercase letter other
                        // than 'X' or 'T'; that letter is then read in E_SUPPORT_NOTIFICATION.
                        if ((actualChar == '*')
                            && (message.Length > (actuallPosition + 1))
                            && char.IsUpper((char)message[actuallPosition + 1])
                            && message[actuallPosition + 1] != 'X'
                            && message[actuallPosition + 1] != 'T')
                            key = (int)TORVIMEXStates.E_SUPPORT_NOTIFICATION;
                        break;
                    default:
                        return false;
                }
            }
            errorMessage = "Message was to short";
            return false;
        }
        /// <summary>
        /// Checks the closing part of a message from a slice whose first element begins at a '*'.
        /// An element named by an uppercase letter other than 'Z' must not match any
        /// KnownUpperChars value and must carry decimal digits followed by ':'. After "*Z" no
        /// further element may start. The outcome is decided after the scan by comparing the state
        /// reached with lengthOfTimestamp. For "*Z12" the scan moves to TIMESTAMP_STRINGSEPERATOR
        /// at 'Z' and skips the digits.
        /// </summary>
        internal static bool parseMessageEnd(byte[] message, ref string errorMessage)
        {
            // errorMessage is ref, so an empty slice returns false and leaves the caller's
            // existing text unchanged.
            if (message.Length == 0) { return false; }

            if (message == null)
                return false;

            // Compared with the final state after the loop; any final state whose numeric value
            // differs makes the method report the message as too short.
            int lengthOfTimestamp = 3;
            int key = (int)MESSAGEENDSTATES.SUPPORT_STRING;
            bool existTimestampElement = false;

            for (int actuallPosition = 0; actuallPosition < message.Length; actuallPosition++)
            {
                char actualChar = (char)message[actuallPosition];
                switch (key)
                {
                    case (int)MESSAGEENDSTATES.SUPPORT_STRING:
                        // Bytes are skipped until a '*' followed by an uppercase letter other than
                        // 'X'. This lets callers pass a slice that begins one byte before the '*'.
                        if (actualChar == '*')
                        {
                            if ((message.Length > (actuallPosition + 1))
                                && char.IsUpper((char)message[actuallPosition + 1])
                                && message[actuallPosition + 1] != 'X')
                                key = (int)MESSAGEENDSTATES.ELEMENTNOTE;
                        }
                        break;
                    case (int)MESSAGEENDSTATES.ELEMENTNOTE:
                        if (actualChar == 'Z')
                        {
                            key = (int)MESSAGEENDSTATES.TIMESTAMP_STRINGSEPERATOR;
                        }
                        else
                            if (char.IsUpper(actualChar))
                        {
                            // Compares the letter with the underlying value of every
                            // KnownUpperChars member; any match rejects the element.
                            foreach (var item in Enum.GetValues(typeof(KnownUpperChars)))
                            {
                                if (actualChar == (int)item)
                                {
                                    errorMessage = "No reserved uppercase character is allowed in messageEnd:";
                                    return false;
                                }
                            }
                            key = (int)MESSAGEENDSTATES.MSGEND_TIMESTAMP;
                        }
                        else
                        {
                            errorMessage = "Expected uppercase letter, but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                        break;
                    case (int)MESSAGEENDSTATES.MSGEND_TIMESTAMP:
                        // After a non-'Z' element letter, at least one decimal digit must come
                        // before ':'. The ':' clears the flag and sends the scan back to look for
                        // the next '*'.
                        if (actualChar >= '0' && actualChar <= '9')
                        {
                            existTimestampElement = true;
                        }
                        else
                        {
                            if (!existTimestampElement)
                            {
                                errorMessage = "Expected digit before next element but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                            if (actualChar == ':')
                            {
                                existTimestampElement = false;
                                key = (int)MESSAGEENDSTATES.SUPPORT_STRING;
                            }
                            else
                            {
                                errorMessage = "Expected ':' but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                        }
                        break;
                    case (int)MESSAGEENDSTATES.TIMESTAMP_STRINGSEPERATOR:
                        // After "*Z" any bytes may follow except a '*' that ends the array or is
                        // followed by an uppercase letter other than 'X'. So "*Z12" scans through,
                        // while "*Z1*A" is rejected at the '*'.
                        if (actualChar == '*')
                        {
                            if ((message.Length <= (actuallPosition + 1))
                                || (char.IsUpper((char)message[actuallPosition + 1])
                                && message[actuallPosition + 1] != 'X'))
                            {
                                errorMessage = "after messageEnd ('*Z') no * followed by an uppercase letter is allowed";
                                return false;
                            }
                        }
                        break;
                    default:
                        return false;
                }

            }
            // Errors found during the scan have already returned, so only the final state decides
            // between true and the too-short text.
            if (lengthOfTimestamp == key)
                return true;

            errorMessage = "Message was to short";
            return false;
        }
        /// <summary>
        /// Checks a 'Q' element with the same layout as parseUpdate. It takes uppercase hex digits
        /// and an optional service index, then either '*' with 'Z' or 'F', or ':' with a message
        /// list. The list runs to a '*' at the end or before an uppercase letter other than 'X' or
        /// 'T'. For "*Q0F:data*Z" the digits "0F" are read, ':' opens the list, and the '*' before
        /// 'Z' hands the tail on to parseMessageEnd.
        /// </summary>
        public static bool parseQuery(byte[] message, out string errorMessage)
        {
            errorMessage = "";
            if (message.Length == 0) { return false; }

            if (message == null)
                return false;

            int key = (int)TORVIMEXStates.STARTCHARACTER;
            bool isTimestampSet = false;

            for (int actuallPosition = 0; actuallPosition < message.Length; actuallPosition++)
            {
                byte actualChar = message[actuallPosition];
                switch (key)
                {
                    case (int)TORVIMEXStates.STARTCHARACTER:
                        if (actualChar == '*')
                        {
                            if ((message.Length > (actuallPosition + 1))
                                && char.IsUpper((char)message[actuallPosition + 1])
                                && message[actuallPosition + 1] != 'X')
                                key = (int)TORVIMEXStates.SUPPORT_STRING;
                        }
                        break;
                    case (int)TORVIMEXStates.SUPPORT_STRING:
                        if (actualChar != 'Q')
                        {
                            errorMessage = "Expected Q but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                        key = (int)TORVIMEXStates.Q_FIRSTSTRINGSEPERATOR;
                        break;
                    case (int)TORVIMEXStates.Q_FIRSTSTRINGSEPERATOR:
                        if (actualChar >= '0' && actualChar <= '9'
                            || actualChar >= 'A' && actualChar <= 'F')
                        {
                            isTimestampSet = true;
                        }
                        else
                        {
                            if (!isTimestampSet)
                            {
                                errorMessage = "Expected digit befor s, * or : but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                            if (actualChar == 's')
                            {
                                parseServiceIndex(message, ref actualChar, ref actuallPosition, ref errorMessage);
                            }
                            if (actualChar == '*')
                            {
                                key = (int)TORVIMEXStates.Q_SUCCESSMESSAGEOR;
                            }
                            else if (actualChar == ':')
                                key = (int)TORVIMEXStates.Q_TIMESTAMPAND_MESSAGELIST;
                            else
                            {
                                errorMessage = "Expected uppercase letter, * or : but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                        }
                        break;
                    case (int)TORVIMEXStates.Q_SUCCESSMESSAGEOR:
                        // Only 'Z' or 'F' may follow the '*' here; any other uppercase letter
                        // fails instead of going to parseMessageEnd.
                        if (actualChar == 'Z')
                            return parseMessageEnd(Common.GetSubArray(message, actuallPosition - 1), ref errorMessage);

                        else if (actualChar == 'F')
                            return parseFailure(Common.GetSubArray(message, actuallPosition), ref errorMessage);
                        else
                        {
                            errorMessage = "Expected uppercase letter but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                    case (int)TORVIMEXStates.Q_TIMESTAMPAND_MESSAGELIST:
                        // Same list rule as in parseUpdate; the slice begins at the byte before
                        // the '*'.
                        if ((actualChar == '*')
                            && ((message.Length <= (actuallPosition + 1))
                            || (char.IsUpper((char)message[actuallPosition + 1])
                            && message[actuallPosition + 1] != 'X'
                            && message[actuallPosition + 1] != 'T')))
                            return parseMessageEnd(Common.GetSubArray(message, actuallPosition - 1), ref errorMessage);

                        break;
                    default:
                        return false;
                }
            }
            errorMessage = "Message was to short";
            return false;
        }
        /// <summary>
        /// Checks a failure element starting at its 'F': "F0:", a three-digit error code without a
        /// leading zero, then '*'. After that comes either an optional "F1:" reason element or an
        /// end letter. The code must be closed by a '*' followed by an uppercase letter other than
        /// 'X'. For "F0:404*F1:not found*Z" the code is 404, the reason runs to "*Z", and "*Z" is
        /// handed to parseMessageEnd.
        /// </summary>
        internal static bool parseFailure(byte[] message, ref string errorMessage)
        {
            if (message.Length == 0) { return false; }

            if (message == null)
                return false;

            int key = (int)FAILURESTATES.STARTCHARACTER;
            int lengthOfErrorCodeDigit = 0;

            for (int actuallPosition = 0; actuallPosition < message.Length; actuallPosition++)
            {
                char actualChar = (char)message[actuallPosition];
                switch (key)
                {
                    case (int)FAILURESTATES.STARTCHARACTER:
                        // message[0] must be 'F', which is why callers slice at the letter itself,
                        // or just after the '*' in parseGeneral_R_Message.
                        if (actualChar != 'F')
                        {
                            errorMessage = "Expected Z or F but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                        key = (int)FAILURESTATES.ONENUMBERAFTER;
                        break;
                    case (int)FAILURESTATES.ONENUMBERAFTER:
                        if (actualChar != '0')
                        {
                            errorMessage = "Expected 0 but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;

                        }
                        key = (int)FAILURESTATES.STRINGSEPERATOR;
                        break;
                    case (int)FAILURESTATES.STRINGSEPERATOR:
                        if (actualChar != ':')
                        {
                            errorMessage = "Expected : but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;

                        }
                        key = (int)FAILURESTATES.ERRORCODE_SIGNALEND;
                        break;
                    case (int)FAILURESTATES.ERRORCODE_SIGNALEND:
                        // A '*' closes the code only when the next byte is an uppercase letter
                        // other than 'X' or does not exist; any other '*' is checked as a code
                        // digit below and fails. A closing '*' after fewer than three digits, as
                        // in "F0:44*Z", fails with the whole slice in the error text. A '*' ending
                        // the array after three digits moves to ERROR, but the loop then ends and
                        // the too-short text is returned.
                        if (actualChar == '*')
                        {
                            if ((message.Length <= (actuallPosition + 1))
                            || ((message[actuallPosition + 1] != 'X')
                            && char.IsUpper((char)message[actuallPosition + 1])))
                            {
                                if (lengthOfErrorCodeDigit != 3)
                                {
                                    errorMessage = "Expected three digit errorcode " + System.Text.Encoding.UTF8.GetString(message);
                                    return false;
                                }
                                key = (int)FAILURESTATES.ERROR;
                                break;
                            }
                        }
                        if (actualChar < '0' || actualChar > '9')
                        {
                            errorMessage = "Only digits are allowed in errorcode";
                            return false;
                        }
                        // The count is raised only after these checks, so the zero test applies to
                        // the first digit alone. "F0:100" is accepted, "F0:010" fails at its first
                        // '0', and a fourth digit fails on the count.
                        if (lengthOfErrorCodeDigit == 0 && actualChar == '0')
                        {
                            errorMessage = "first error digit mustn't be 0";
                            return false;
                        }
                        lengthOfErrorCodeDigit++;
                        if (lengthOfErrorCodeDigit > 3)
                        {
                            errorMessage = "errorcode must have 3 digits";
                            return false;
                        }
                        break;
                    case (int)FAILURESTATES.ERROR:
                        // After the code, 'F' opens the reason element and any other uppercase
                        // letter is an end element; the look-ahead that closed the code guarantees
                        // an uppercase letter here.
                        if (actualChar == 'F')
                            key = (int)FAILURESTATES.STRING1;
                        else
                        {
                            if (char.IsUpper(actualChar))
                                return parseMessageEnd(Common.GetSubArray(message, actuallPosition - 1), ref errorMessage);
                            else
                            {
                                errorMessage = "Expected uppercase letter but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                        }
                        break;
                    case (int)FAILURESTATES.STRING1:
                        // The reason element is fixed to "F1:". Its text then runs to the next '*'
                        // before an uppercase letter other than 'X', so "*T" ends the reason,
                        // unlike the content scans in the header parsers.
                        if (actualChar != '1')
                        {
                            errorMessage = "Expected 1 but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;

                        }
                        key = (int)FAILURESTATES.STRING_COLON;
                        break;
                    case (int)FAILURESTATES.STRING_COLON:
                        if (actualChar != ':')
                        {
                            errorMessage = "Expected : but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                        key = (int)FAILURESTATES.REASON_SIGNALEND;
                        break;
                    case (int)FAILURESTATES.REASON_SIGNALEND:
                        if (actualChar == '*')
                        {
                            if ((message.Length > (actuallPosition + 1))
                                && message[actuallPosition + 1] != 'X'
                                && char.IsUpper((char)message[actuallPosition + 1]))
                            {
                                key = (int)FAILURESTATES.STRINGSIGNALEND;
                            }
                        }
                        break;
                    case (int)FAILURESTATES.STRINGSIGNALEND:
                        // The letter after the reason's closing '*' is uppercase because of the
                        // look-ahead above, so this state hands the slice from that '*' on to
                        // parseMessageEnd.
                        if (char.IsUpper(actualChar))
                            return parseMessageEnd(Common.GetSubArray(message, actuallPosition - 1), ref errorMessage);
                        else
                        {
                            errorMessage = "Expected Z but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                    default:
                        return false;
                }
            }
            errorMessage = "Message was to short";
            return false;
        }

        /// <summary>
        /// Checks an 'R' element, which is a single status digit followed at once by '*'. '0' hands
        /// the rest to parseMessageEnd and '1' hands it to parseFailure. "*R0*Z" sends "*Z" to
        /// parseMessageEnd, and "*R1*F0:500*Z" sends "F0:500*Z" to parseFailure.
        /// </summary>
        public static bool parseGeneral_R_Message(byte[] message, out string errorMessage)
        {
            errorMessage = "";
            if (message.Length == 0) { return false; }

            if (message == null)
                return false;

            int key = (int)TORVIMEXStates.STARTCHARACTER;

            for (int actuallPosition = 0; actuallPosition < message.Length; actuallPosition++)
            {
                char actualChar = (char)message[actuallPosition];
                switch (key)
                {
                    case (int)TORVIMEXStates.STARTCHARACTER:
                        if (actualChar == '*')
                        {
                            if ((message.Length > (actuallPosition + 1))
                                && char.IsUpper((char)message[actuallPosition + 1])
                                && message[actuallPosition + 1] != 'X')
                                key = (int)TORVIMEXStates.SUPPORT_STRING;
                        }
                        break;
                    case (int)TORVIMEXStates.SUPPORT_STRING:
                        if (actualChar == 'R')
                        {
                            key = (int)TORVIMEXStates.R_A_FAILURE_OR_R_STATUS;
                        }
                        else
                        {
                            errorMessage = "Expected R, but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                        break;
                    case (int)TORVIMEXStates.R_A_FAILURE_OR_R_STATUS:
                        // Only '0' and '1' are accepted; each of those branches sets the next
                        // state and breaks out itself.
                        if (actualChar == '0')
                        {
                            key = (int)TORVIMEXStates.R_MESSAGESTYPESUCCESS_STRINGSEPERATOR;
                            break;
                        }
                        else if (actualChar == '1')
                        {
                            key = (int)TORVIMEXStates.R_FAILURE_STRINGSEPERATOR;
                            break;
                        }
                        errorMessage = "Expected 0, 1 or 2 but was '" + actualChar + "', Position: " + actuallPosition;
                        return false;
                    case (int)TORVIMEXStates.R_FAILURE_STRINGSEPERATOR:
                        if (actualChar == '*')
                        {
                            // The slice starts one past the '*', at the letter parseFailure
                            // expects first.
                            return parseFailure(Common.GetSubArray(message, actuallPosition + 1), ref errorMessage);
                        }
                        else
                        {
                            errorMessage = "Expected * or : but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                    case (int)TORVIMEXStates.R_MESSAGESTYPESUCCESS_STRINGSEPERATOR:
                        if (actualChar == '*')
                        {
                            // Here the slice starts at the '*' itself, which parseMessageEnd needs
                            // to find the element start.
                            return parseMessageEnd(Common.GetSubArray(message, actuallPosition), ref errorMessage);
                        }
                        else
                        {
                            errorMessage = "Expected * or : but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                    default:
                        return false;
                }
            }
            errorMessage = "Message was to short";
            return false;
        }



        /// <summary>
        /// Checks an 'A' element, or a 'C' element when isCallback is true. It takes uppercase hex
        /// digits, an optional service index and a '*'. Then comes either 'F' for parseFailure or a
        /// chain of 'I' and 'O' elements before an end letter. Each 'I' or 'O' element is decimal
        /// digits, ':', and content up to a '*' followed by an uppercase letter other than 'X' or
        /// 'T'. For "*A1F*I2:on*O3:off*Z" the header digits "1F" are read, then two elements, then
        /// "*Z" goes to parseMessageEnd.
        /// </summary>
        public static bool parseAction(byte[] message, bool isCallback, out string errorMessage)
        {
            errorMessage = "";
            if (message.Length == 0) { return false; }

            if (message == null)
                return false;

            int key = (int)TORVIMEXStates.STARTCHARACTER;
            bool isTimestampSet = false;
            // Set by a digit inside an 'I' or 'O' element so that a ':' right after the letter
            // fails; it is cleared at each new element.
            bool existsContentOrInfo = false;

            for (int actuallPosition = 0; actuallPosition < message.Length; actuallPosition++)
            {
                byte actualChar = message[actuallPosition];
                switch (key)
                {
                    case (int)TORVIMEXStates.STARTCHARACTER:
                        if (actualChar == '*')
                        {
                            if ((message.Length > (actuallPosition + 1))
                                && char.IsUpper((char)message[actuallPosition + 1])
                                && message[actuallPosition + 1] != 'X')
                                key = (int)TORVIMEXStates.SUPPORT_STRING;
                        }
                        break;
                    case (int)TORVIMEXStates.SUPPORT_STRING:
                        // isCallback only chooses the expected header letter; the rest of the
                        // layout is the same for both.
                        if ((isCallback && actualChar != 'C')
                            || (!isCallback && actualChar != 'A'))
                        {
                            errorMessage = "Expected " + (isCallback ? "C" : "A") + "but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                        key = (int)TORVIMEXStates.AC_STRINGSEPERATOR;
                        break;

                    case (int)TORVIMEXStates.AC_STRINGSEPERATOR:
                        if (actualChar >= '0' && actualChar <= '9'
                            || actualChar >= 'A' && actualChar <= 'F')
                        {
                            isTimestampSet = true;
                        }
                        else
                        {
                            if (!isTimestampSet)
                            {
                                errorMessage = "Expected a digit before s" + actualChar + ", Position: " + actuallPosition;
                                return false;
                            }
                            if (actualChar == 's')
                            {
                                parseServiceIndex(message, ref actualChar, ref actuallPosition, ref errorMessage);
                            }
                            if (actualChar == '*')
                            {
                                key = (int)TORVIMEXStates.AC_SUCCESSMESSAGEOR;
                            }
                            else
                            {
                                errorMessage = "Expected a digit, s or * but was " + actualChar + ", Position: " + actuallPosition;
                                return false;
                            }
                        }
                        break;
                    case (int)TORVIMEXStates.AC_SUCCESSMESSAGEOR:
                        // 'I' and 'O' lead to the same state, so the two element kinds are checked
                        // alike. 'F' is recognised only here, straight after the header; once an
                        // element has been read, an 'F' counts as an end letter.
                        if (actualChar == 'I')
                        {
                            key = (int)TORVIMEXStates.I_STRING1;
                        }
                        else if (actualChar == 'O')
                        {
                            key = (int)TORVIMEXStates.I_STRING1;
                        }
                        else if (actualChar == 'F')
                            return parseFailure(Common.GetSubArray(message, actuallPosition), ref errorMessage);
                        else
                        {
                            if (char.IsUpper((char)actualChar))
                                return parseMessageEnd(Common.GetSubArray(message, actuallPosition - 1), ref errorMessage);
                            else
                            {
                                errorMessage = "Expected uppercase letter but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                        }
                        break;
                    case (int)TORVIMEXStates.I_STRING1:
                        // Only decimal digits are allowed before ':', unlike the hex digits of the
                        // header.
                        if (actualChar >= '0' && actualChar <= '9')
                        {
                            existsContentOrInfo = true;
                        }
                        else if (actualChar == ':')
                        {
                            if (!existsContentOrInfo)
                            {
                                errorMessage = "Expected a digit before : but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                            key = (int)TORVIMEXStates.IO_CONTENT_STRINGSEPERATOR;
                        }
                        else
                        {
                            errorMessage = "Expected a digit or : but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                        break;
                    case (int)TORVIMEXStates.IO_CONTENT_STRINGSEPERATOR:
                        if (actualChar == '*')
                        {
                            //* is after messageend only upperchar is allowed with exceptions of X and T
                            if ((message.Length > (actuallPosition + 1))
                                && message[actuallPosition + 1] != 'X'
                                && message[actuallPosition + 1] != 'T'
                                && char.IsUpper((char)message[actuallPosition + 1]))
                            {
                                key = (int)TORVIMEXStates.O_STRING1;
                            }
                        }
                        break;
                    case (int)TORVIMEXStates.O_STRING1:
                        // Another 'I' or 'O' starts the next element and needs its own digits; any
                        // other uppercase letter ends the chain.
                        if (actualChar == 'I' || actualChar == 'O')
                        {
                            existsContentOrInfo = false;
                            key = (int)TORVIMEXStates.I_STRING1;
                        }
                        else
                        {
                            if (char.IsUpper((char)actualChar))
                                return parseMessageEnd(Common.GetSubArray(message, actuallPosition - 1), ref errorMessage);
                            else
                            {
                                errorMessage = "Expected uppercase letter but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                        }
                        break;

                    default:
                        return false;
                }
            }
            errorMessage = "Message was to short";
            return false;
        }
        /// <summary>
        /// Checks a 'D' element. The first byte after 'D' chooses one of three layouts: '0' for a
        /// message description, '1' for a service status and '2' for a connection status. Each
        /// layout leads either to a ':' section that runs to an end element, or to a '*' after
        /// which 'F' goes to parseFailure and another uppercase letter to parseMessageEnd. For
        /// "*D1d3A*Z" the scan reads '1', 'd' and the hex digits "3A", then at '*' the 'Z' hands
        /// "*Z" on.
        /// </summary>
        public static bool parseDescription(byte[] message, out string errorMessage)
        {
            errorMessage = "";
            if (message.Length == 0) { return false; }

            if (message == null)
                return false;

            // Used only by the service-timestamp state and never cleared, so once a digit has been
            // seen, later 'd' separators and the closing separator need no new digits; "*D1d3d*Z"
            // passes.
            bool isTimestampSet = false;
            int key = (int)TORVIMEXStates.STARTCHARACTER;

            for (int actuallPosition = 0; actuallPosition < message.Length; actuallPosition++)
            {
                byte actualChar = message[actuallPosition];
                switch (key)
                {
                    case (int)TORVIMEXStates.STARTCHARACTER:
                        if (actualChar == '*')
                        {
                            if ((message.Length > (actuallPosition + 1))
                                && char.IsUpper((char)message[actuallPosition + 1])
                                && message[actuallPosition + 1] != 'X')
                                key = (int)TORVIMEXStates.SUPPORT_STRING;
                        }
                        break;
                    case (int)TORVIMEXStates.SUPPORT_STRING:
                        if (actualChar != 'D')
                        {
                            errorMessage = "Expected D, but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                        key = (int)TORVIMEXStates.D_M_OR_S;
                        break;
                    case (int)TORVIMEXStates.D_M_OR_S:
                        // Only '0', '1' and '2' select a layout; any other byte right after 'D'
                        // fails.
                        if (actualChar == '0')
                        {
                            key = (int)TORVIMEXStates.D_MESSAGE__ELEMENTS;
                        }
                        else if (actualChar == '1')
                        {
                            key = (int)TORVIMEXStates.D_SERVICE_STATUS;
                        }
                        else if (actualChar == '2')
                        {
                            key = (int)TORVIMEXStates.D_CONNECTION_STATUS;
                        }
                        else
                        {
                            errorMessage = "Expected 0, 1 or 2 but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                        break;

                    case (int)TORVIMEXStates.D_MESSAGE__ELEMENTS:
                        // A '0' description must be followed at once by '*' or ':'.
                        if (actualChar == '*')
                        {
                            key = (int)TORVIMEXStates.D_MESSAGE_MESSAGELIST;
                        }
                        else if (actualChar == ':')
                        {
                            key = (int)TORVIMEXStates.D_MESSAGE_TIMESTAMP;
                        }
                        else
                        {
                            errorMessage = "Expected * or : but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                        break;
                    case (int)TORVIMEXStates.D_SERVICE_STATUS:
                        // 'd' opens a run of hex digit groups, '*' goes straight to the closing
                        // letter, and ':' goes to the free section.
                        if (actualChar == '*')
                        {
                            key = (int)TORVIMEXStates.D_SERVICE_DESCRIPTION;
                        }
                        else if (actualChar == 'd')
                        {
                            key = (int)TORVIMEXStates.D_SERVICE_TIMESTAMP;
                        }
                        else if (actualChar == ':')
                        {
                            key = (int)TORVIMEXStates.D_MESSAGE_TIMESTAMP;
                        }
                        else
                        {
                            errorMessage = "Expected d , : or * but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                        break;
                    case (int)TORVIMEXStates.D_CONNECTION_STATUS:
                        // 's' here leads to the same digit-group state that 'd' leads to for a
                        // service status; parseServiceIndex is not used in this parser.
                        if (actualChar == 's')
                        {
                            key = (int)TORVIMEXStates.D_SERVICE_TIMESTAMP;
                        }
                        else if (actualChar == ':')
                        {
                            key = (int)TORVIMEXStates.D_MESSAGE_TIMESTAMP;
                        }
                        else if (actualChar == '*')
                        {
                            key = (int)TORVIMEXStates.D_SERVICE_DESCRIPTION;
                        }
                        else
                        {
                            errorMessage = "Expected s or * but was '" + actualChar + "', Position: " + actuallPosition;
                            return false;
                        }
                        break;
                    case (int)TORVIMEXStates.D_MESSAGE_MESSAGELIST:
                        // The byte after the '*' is not checked by look-ahead on the way in, so a
                        // lowercase byte there fails with an error instead of being skipped.
                        if (actualChar == 'F')
                        {
                            return parseFailure(Common.GetSubArray(message, actuallPosition), ref errorMessage);
                        }
                        else
                        {

                            if (char.IsUpper((char)actualChar))
                                return parseMessageEnd(Common.GetSubArray(message, actuallPosition - 1), ref errorMessage);
                            else
                            {
                                errorMessage = "Expected uppercase letter but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                        }
                    case (int)TORVIMEXStates.D_MESSAGE_TIMESTAMP:
                        // Bytes after ':' are skipped until a '*' at the end or before an
                        // uppercase letter other than 'X'; 'T' also counts here, unlike the lists
                        // in parseUpdate and parseQuery. The slice begins at the '*' itself.
                        if ((actualChar == '*')
                            && ((message.Length <= (actuallPosition + 1))
                            || (char.IsUpper((char)message[actuallPosition + 1])
                            && message[actuallPosition + 1] != 'X')))
                            return parseMessageEnd(Common.GetSubArray(message, actuallPosition), ref errorMessage);

                        break;
                    case (int)TORVIMEXStates.D_SERVICE_DESCRIPTION:
                        // Same closing choice as D_MESSAGE_MESSAGELIST: 'F' goes to parseFailure,
                        // another uppercase letter goes to parseMessageEnd, and anything else is
                        // an error.
                        if (actualChar == 'F')
                            return parseFailure(Common.GetSubArray(message, actuallPosition), ref errorMessage);
                        else
                        {
                            if (char.IsUpper((char)actualChar))
                                return parseMessageEnd(Common.GetSubArray(message, actuallPosition - 1), ref errorMessage);
                            else
                            {
                                errorMessage = "Expected F or Z but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                        }
                    case (int)TORVIMEXStates.D_SERVICE_TIMESTAMP:
                        // Uppercase hex digits separated by 'd', then '*' for the closing letter
                        // or ':' for the free section; the first separator needs at least one
                        // digit before it. "*D2s12d3:x*Z" passes: 's', "12", 'd', '3', ':', then
                        // "*Z" from the '*'.
                        if (actualChar >= '0' && actualChar <= '9'
                       || actualChar >= 'A' && actualChar <= 'F')
                        {
                            isTimestampSet = true;
                        }
                        else
                        {
                            if (!isTimestampSet)
                            {
                                errorMessage = "Expected a digit before : but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                            if (actualChar == 'd')
                            {
                                key = (int)TORVIMEXStates.D_SERVICE_TIMESTAMP;
                            }
                            else if (actualChar == '*')
                            {
                                key = (int)TORVIMEXStates.D_SERVICE_DESCRIPTION;
                            }
                            else if (actualChar == ':')
                            {
                                key = (int)TORVIMEXStates.D_MESSAGE_TIMESTAMP;
                            }
                            else
                            {
                                errorMessage = "Expected digit or d but was '" + actualChar + "', Position: " + actuallPosition;
                                return false;
                            }
                        }
                        break;


                    default:
                        return false;
                }
            }
            // Reached when the bytes run out in any state, for example inside a free section that
            // never meets a qualifying '*'.
            errorMessage = "Message was to short";
            return false;
        }
    }
}
