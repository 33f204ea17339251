/*
 * Base class for protocol messages, with static helpers that work on raw frames. The helpers add
 * and verify a two-digit hex checksum carried in a *Y0: field just before *Z, and read the type
 * letter, main index and service index that follow the first star not followed by X, and the
 * variable indices of a subscribe or unsubscribe request. The factory
 * and the message parsers call these while building typed messages. On null, empty or malformed
 * input the helpers throw TORVIMEXException rather than returning a default, except where noted below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text;
using TORVIMEX.Core.Exception;

namespace TORVIMEX.Core.Messages
{
    public abstract class Message : IMessage
    {
        internal static byte[] MessageEnd = new byte[] { (byte)'*', (byte)'Z' };
        int countTrySendAndReceive;
        public abstract byte[] GetBytes(bool sendDefaultIndices);

        /// <summary>
        /// Adds the checksum: the byte sum, modulo 256, from the first star not followed by X up to
        /// the byte before the *Z star. The frame is rewritten with *Y0:HH*Z in place of *Z. It
        /// returns false and leaves the array unchanged when no *Z follows such a star.
        /// </summary>
        public static bool AddChecksum(ref byte[] message)
        {
            int start = -1;
            int check = 0;
            // The loop stops one byte early so message[i + 1] stays in range.
            for (int i = 0; i < message.Length - 1; i++)
            {
                if (message[i] == (byte)'*' && message[i + 1] != 'X')
                {
                    start = i;
                }
                // The *Z star has just set start itself, but it is matched here before being
                // added, so it is not part of the sum.
                if (start != -1 && message[i] == (byte)'*' && message[i + 1] == (byte)'Z')
                {
                    check %= 256;
                    byte[] newMessage = new byte[message.Length + 6];
                    Array.Copy(message, 0, newMessage, 0, i + 1);
                    newMessage[i] = (byte)'*';
                    newMessage[i + 1] = (byte)'Y';
                    newMessage[i + 2] = (byte)'0';
                    newMessage[i + 3] = (byte)':';
                    // X2 gives two uppercase hex digits: for *A1*Z the sum is 42+65+49=156,
                    // written as 9C, which gives *A1*Y0:9C*Z.
                    newMessage[i + 4] = (byte)check.ToString("X2")[0];
                    newMessage[i + 5] = (byte)check.ToString("X2")[1];
                    newMessage[i + 6] = (byte)'*';
                    newMessage[i + 7] = (byte)'Z';
                    message = newMessage;
                    return true;
                }
                if (start != -1)
                    check += message[i];
            }
            return false;
        }
        /// <summary>
        /// Verifies the checksum. Summing starts at the first byte after a star that is a
        /// KnownUpperChars value, and that preceding star is counted too. Once *Y is seen, the
        /// flags step through the '0', the ':' and the two hex digits one byte at a time. The if
        /// blocks run in reverse order of the steps, so each flag set takes effect on the next
        /// byte.
        /// </summary>
        public static bool CheckChecksum(ref byte[] bmessage, ref string errorCode, bool removeChecksum, int transportID)
        {
            int sum = 0;
            bool lastWasSquaredBracket = false;
            int startOfParam = -1;
            bool checkSumStart = false;
            bool checkSumStartA = false;
            bool checkSumStartAS = false;
            byte temp = 0;
            int start = -1;
            for (int i = 0; i < bmessage.Length; i++)
            {
                // Adding the star here counts the delimiter that came before the first summed
                // letter, which matches the star that AddChecksum includes.
                if ((lastWasSquaredBracket && startOfParam == -1) && (Enum.IsDefined(typeof(KnownUpperChars), (int)bmessage[i])))
                {
                    startOfParam = i;
                    sum += '*';


                }
                if (checkSumStartAS)
                {
                    #region Security Check
                    byte first = bmessage[i];
                    temp = bmessage[i + 1];
                    int received = int.Parse(((char)first).ToString() + ((char)temp).ToString(), NumberStyles.HexNumber);
                    // The star before Y was added while scanning, so it is removed again. For
                    // *A1*Y0:9C*Z the sum is 198 before this step and 156 after it, which matches
                    // 9C.
                    sum -= '*';
                    sum %= 256;
                    if (received != sum)
                    {
                        errorCode = "Checksum is invalid, expected: " + sum.ToString("X2") + ", but was: " + received.ToString("X2");
                        return false;
                    }
                    if (removeChecksum)
                    {
                        // start points at the byte before the *Y star, so this keeps everything up
                        // to that byte and then copies the *Z that sits seven places on:
                        // *A1*Y0:9C*Z becomes *A1*Z.
                        byte[] newMessage = new byte[bmessage.Length - 6];
                        Array.Copy(bmessage, 0, newMessage, 0, start + 1);
                        Array.Copy(bmessage, start + 7, newMessage, start + 1, 2);
                        bmessage = newMessage;
                    }
                    return true;

                    #endregion
                }
                if (checkSumStartA)
                {
                    #region Security Check
                    if ((bmessage[i] != ':'))
                    {
                        errorCode = "invalid checksum implementation.";
                        return false;
                    }
                    #endregion
                    checkSumStartAS = true;
                    checkSumStartA = false;
                }
                if (checkSumStart)
                {

                    #region Security Check
                    if ((bmessage[i] != 48))
                    {
                        errorCode = "invalid checksum implementation.";
                        return false;
                    }
                    #endregion
                    checkSumStart = false;
                    checkSumStartA = true;
                }
                if ((startOfParam != -1) && lastWasSquaredBracket && bmessage[i] == 'Y')
                {
                    // Y itself is never summed, because checkSumStart is already true when the
                    // summing test below runs.
                    start = i - 2;
                    checkSumStart = true;

                }
                if (startOfParam != -1 && !checkSumStart && !checkSumStartA && !checkSumStartAS)
                    sum += bmessage[i];



                if (bmessage[i] == '*')
                    lastWasSquaredBracket = true;
                else
                    lastWasSquaredBracket = false;
            }
            // Reached only when no checksum field was completed. The frame then fails if checksums
            // are required for this transport or for all transports, and a transportID of -1 skips
            // the per-transport test.
            if ((transportID != -1 && Core.GetInstance.IsChecksumMandatory(transportID)) || Core.GetInstance.ChecksumIsMandatoryForceAll)
            {
                errorCode = "no valid checksum found.";
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the variable indices of a subscribe or unsubscribe request, which follow the
        /// service index as *V elements: *S1s0*V3*V14*Z gives 3 and 14.
        /// </summary>
        internal static List<int> getVariableIndices(byte[] message)
        {
            List<int> variables = new List<int>();
            string[] elements = Encoding.UTF8.GetString(message).Split('*');
            for (int i = 2; i < elements.Length; i++)
            {
                int variableIndex;
                if (elements[i].StartsWith("V") && int.TryParse(elements[i].Substring(1), out variableIndex))
                {
                    variables.Add(variableIndex);
                }
            }
            return variables;
        }
        /// <summary>
        /// Walks a state machine. State 0 waits for a star not followed by X, state 1 requires one
        /// of U C D E A Q S, state 2 skips the main index until a lowercase s, and state 4 collects
        /// the service digits.
        /// </summary>
        public static void getServiceIndex(byte[] message, ref int serviceIndex)
        {
            if (message == null)
                throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError, "Message must be present getting service and device index");

            if (message.Length == 0)
                throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError, "Message must be present getting service and device index");

            int state = 0;
            StringBuilder tmpIndex = new StringBuilder();
            for (int j = 0; j < message.Length; j++)
            {
                char b = (char)message[j];
                switch (state)
                {
                    case 0:
                        if (b == '*' && (message.Length > j + 1 ? message[j + 1] != 'X' : true))
                            state = 1;
                        break;
                    case 1:
                        if (b != 'U' && b != 'C' && b != 'D' && b != 'E' && b != 'A' && b != 'Q' && b != 'S')
                            throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError, "but was '" + System.Text.Encoding.UTF8.GetString(message) + "'");
                        state = 2;
                        break;
                    case 2:
                        if (b == 's')
                        {
                            state = 4;
                        }
                        else if (!(b >= '0' && b <= '9' || b >= 'A' && b <= 'F'))
                        {
                            // A frame with no s before the first other character, such as *Q1*Z,
                            // gets service index 0 instead of an error.
                            serviceIndex = 0;
                            return;
                        }
                        break;
                    case 4:
                        if (b >= '0' && b <= '9' || b >= 'A' && b <= 'F')
                        {
                            tmpIndex.Append(b);
                        }
                        else
                        {
                            // The collected text is parsed as decimal: *E3s2*V... yields 2.
                            if (!int.TryParse(tmpIndex.ToString(), out serviceIndex))
                                throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError, System.Text.Encoding.UTF8.GetString(message));
                            return;
                        }
                        break;
                    default:
                        throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError, System.Text.Encoding.UTF8.GetString(message));
                }
            }
            // Reached when the frame ends before the service index is closed by another character.
            throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError, System.Text.Encoding.UTF8.GetString(message));
        }

        public static char getMainChar(byte[] message)
        {
            if (message == null)
            {
                throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError, "");
            }
            if (message.Length == 0)
            {
                throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError, "");
            }
            // Returns the byte after the first star that is a KnownUpperChars value other than X,
            // and throws if no such star exists.
            int k = Common.GetIndex(message, "*");
            while (k >= 0 && message.Length > k + 1)
            {
                if (Enum.IsDefined(typeof(KnownUpperChars), (int)message[k + 1]) && (message[k + 1] != 'X'))
                {
                    return (char)message[k + 1];
                }
                k = Common.GetIndex(message, "*", k + 1);
            };
            throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError, "");
        }

        /// <summary>
        /// Uses the same walk as getServiceIndex, but P is also allowed as the letter. The
        /// characters after the letter are collected until the first non-hex character, so *A12*Z
        /// gives 12 and *E3s2 gives 3.
        /// </summary>
        public static int getMainIndex(byte[] message)
        {
            if (message == null)
            {
                throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError, "");
            }
            if (message.Length == 0)
            {
                throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError, "");
            }
            StringBuilder tempNumber = new StringBuilder();
            int state = 0;
            for (int j = 0; j < message.Length; j++)
            {
                char b = (char)message[j];
                switch (state)
                {
                    case 0:
                        if (b == '*' && (message.Length > j + 1 ? message[j + 1] != 'X' : true))
                            state = 1;
                        break;
                    case 1:
                        if (b != 'U' && b != 'C' && b != 'P' && b != 'D' && b != 'E' && b != 'A' && b != 'Q' && b != 'S')
                            throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError, "but was '" + System.Text.Encoding.UTF8.GetString(message) + "'");
                        state = 2;
                        break;
                    case 2:
                        if (b >= '0' && b <= '9' || b >= 'A' && b <= 'F')
                        {
                            tempNumber.Append(b);
                        }
                        else
                        {
                            // The collected text is read as decimal.
                            int mainIndex;
                            if (!int.TryParse(tempNumber.ToString(), out mainIndex))
                                throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError, System.Text.Encoding.UTF8.GetString(message));
                            return mainIndex;
                        }
                        break;
                    default:
                        throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError, System.Text.Encoding.UTF8.GetString(message));
                }
            }
            throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError, System.Text.Encoding.UTF8.GetString(message));
        }
        /// <summary>
        /// Retry counter kept for callers; nothing in this class changes it.
        /// </summary>
        public int CountTrySendAndReceive
        {
            get
            {
                return countTrySendAndReceive;
            }

            set
            {
                countTrySendAndReceive = value;
            }
        }

    }
}
