/*
 * Models an error reply that echoes the main character, main index and service index of the
 * request it answers, and carries an error code and an optional error text. makeMessage reads the
 * header fields through the shared Message helpers, then cuts the code and text out of the *F0:
 * and *F1: sections. GetBytes writes the same sections back and omits *F1: when the text is null
 * or empty. Parse failures do not throw; they come back as an InvalidMessageMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TORVIMEX.Core.Exception;

namespace TORVIMEX.Core.Messages.Responses
{
    /// <summary>
    /// This class represents a generic error message. It is used to inform a SME about 
    /// an error in processing a tunneled message from the device or a server/SME error.
    /// This response is also used when the message from the device could be unwrapped
    /// but the tunneled message inside is invalid TORVIMEX.
    /// </summary>
    public class ErrorResponseMessage : Message
    {
        private string MyErrorCode;
        private string MyErrorText;
        private int MyServiceIndex;
        private char MyMainChar;
        private int myMainIndex;

        #region IErrorResponseMessage Members

        public char MainChar
        {
            get
            {
                return MyMainChar;
            }
        }

        public int MainIndex
        {
            get
            {
                return myMainIndex;
            }
        }

        public int ServiceIndex
        {
            get
            {
                return MyServiceIndex;
            }
        }

        public string ErrorCode
        {
            get
            {
                return MyErrorCode;
            }
        }

        public string ErrorText
        {
            get
            {
                return MyErrorText;
            }
        }

        #endregion

        #region IMessage Members

        /// <summary>
        /// Only the service index is range-checked; the main index, code and text are stored as
        /// given.
        /// </summary>
        internal ErrorResponseMessage(int serviceIndex, string errorCode, string errorText, char mainchar, int mainindex)
        {
            if (serviceIndex < 0)
            {
                throw new TORVIMEX.Core.Exception.InvalidArgumentException("Index must be 0 or positive");
            }
            this.MyMainChar = mainchar;
            this.myMainIndex = mainindex;
            this.MyServiceIndex = serviceIndex;
            this.MyErrorText = errorText;
            this.MyErrorCode = errorCode;

        }
        public static IMessage makeMessage(byte[] message)
        {
            try
            {
                int serviceIndex = -1;
                char mainchar = getMainChar(message);
                int mainindex = getMainIndex(message);
                // service
                getServiceIndex(message, ref serviceIndex);
                // either F0 | F1
                int index = 0;

                // A negative result means *F0: is absent, which is treated as a malformed message.
                index = Common.GetIndex(message, "*F0:");


                if (index < 0)
                {
                    throw new TORVIMEX.Core.Exception.TORVIMEXException(ErrorCodeEnum.MessageStringError);
                }
                string errorCode, errorText;
                int indexlength = 0;
                indexlength = Common.GetIndex(message, "*F1:");
                // Without *F1:, the code runs up to *Z and the text is empty; with it, the code
                // stops at *F1: and the text runs to *Z. For *Q2s0*F0:E5*F1:bad*Z, *F0: is at 5,
                // so the code spans 9 to 11, giving E5, and the text spans 15 to 18, giving bad.
                if (indexlength < 0)
                {
                    errorCode = Common.GetSubString(message, index + 4, Common.GetIndex(message, "*Z") - (index + 4));
                    errorText = "";
                }
                else
                {
                    errorCode = Common.GetSubString(message, index + 4, indexlength - (index + 4));
                    errorText = Common.GetSubString(message, indexlength + 4, Common.GetIndex(message, "*Z") - (indexlength + 4));
                }
                return new ErrorResponseMessage(serviceIndex, errorCode, errorText, mainchar, mainindex);
            }
            catch (System.Exception ex)
            {
                // Any exception, including those from the helpers, becomes an
                // InvalidMessageMessage carrying the original bytes and the failure reason,
                // instead of being rethrown.
                return InvalidMessageMessage.makeMessage(message, "make ErrorResponseMessage: " + ex.Message);
            }

        }

        /// <summary>
        /// Produces
        /// *&lt;mainchar&gt;&lt;mainindex&gt;s&lt;service&gt;*F0:&lt;code&gt;[*F1:&lt;text&gt;]*Z,
        /// for example *Q2s0*F0:E5*F1:bad*Z. Both indices are written in decimal.
        /// </summary>
        public override byte[] GetBytes(bool sendDefaultIndices)
        {
            List<byte> list = new List<byte>() { (byte)'*' };

            list.AddRange(Encoding.UTF8.GetBytes(this.MyMainChar.ToString() + this.myMainIndex + "s" + MyServiceIndex.ToString()));

            list.Add((byte)'*');
            list.Add((byte)'F');
            list.Add((byte)'0');
            list.Add((byte)':');
            list.AddRange(Encoding.UTF8.GetBytes(this.MyErrorCode.ToString()));
            if (this.MyErrorText != null && this.MyErrorText.Length > 0)
            {
                list.Add((byte)'*');
                list.Add((byte)'F');
                list.Add((byte)'1');
                list.Add((byte)':');
                list.AddRange(Encoding.UTF8.GetBytes((this.MyErrorText.ToString())));
            }


            list.Add((byte)'*');
            list.Add((byte)'Z');


            return list.ToArray();
        }
        #endregion
    }
}
