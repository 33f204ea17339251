/*
 * Turns a received frame into a typed message. Each method first runs TORVIMEXParser.parseMessage,
 * which takes the frame by ref and can replace it, and a failed parse becomes a failure message.
 * Next, a frame with *F after its first byte becomes a rejected response when it also holds *R1,
 * and an error response otherwise. Otherwise the letter after the first star not followed by X
 * picks the type, together with the digit after it for D and S. createResponseMessage maps
 * response letters, and createRequestMessage maps request letters.
 */
using TORVIMEX.Core.Exception;
using TORVIMEX.Core.Messages.Requests;
using TORVIMEX.Core.Messages.Responses;
using TORVIMEX.Level2;

namespace TORVIMEX.Core.Messages
{
    public sealed class MessageFactory
    {
        /// <summary>
        /// Private constructor: the class is used only through its static methods.
        /// </summary>
        private MessageFactory()
        {
        }



        public static IMessage createResponseMessage(byte[] text, int transportIdentifier)
        {
            string errorCode;
            bool parsedWithErrors;
            if (!TORVIMEXParser.parseMessage(ref text, out errorCode, transportIdentifier, out parsedWithErrors))
            {
                // A failed parse returns an InvalidMessageMessage with the parser's error text
                // instead of throwing.
                return InvalidMessageMessage.makeMessage(text, errorCode);
            }
            // Only an *F found after index 0 counts here; a frame starting with *F goes on to the
            // letter switch below.
            if (TORVIMEX.Core.Common.GetIndex(text, "*F") > 0)
            {
                if (TORVIMEX.Core.Common.GetIndex(text, "*R1") > -1)
                {
                    return TORVIMEX.Core.Messages.Responses.RejectedResponseMessage.makeMessage(text);
                }
                else
                    return TORVIMEX.Core.Messages.Responses.ErrorResponseMessage.makeMessage(text);
            }
            // State 0 waits for the first star not followed by X, state 1 reads the type letter,
            // and states 3 and 4 read the digit after D or S, so *S1 gives a subscribe response.
            int state = 0;
            for (int j = 0; j < text.Length; j++)
            {
                char b = (char)text[j];
                switch (state)
                {
                    case 0:
                        if (b == '*' && (text.Length > j + 1 ? text[j + 1] != 'X' : true))
                            state = 1;
                        break;
                    case 1:
                        if (b == 'E')
                            return TORVIMEX.Core.Messages.EventMessage.makeMessage(text);
                        else if (b == 'R')
                            return TORVIMEX.Core.Messages.Responses.ResetResponseMessage.makeMessage(System.Text.Encoding.UTF8.GetString(text));
                        else if (b == 'D')
                            state = 3;
                        else if (b == 'A')
                            return TORVIMEX.Core.Messages.Responses.ActionResponseMessage.makeMessage(text);
                        else if (b == 'Q')
                            return TORVIMEX.Core.Messages.Responses.QueryResponseMessage.makeMessage(text);
                        else if (b == 'S')
                            state = 4;
                        else if (b == 'U')
                            return TORVIMEX.Core.Messages.Responses.UpdateResponseMessage.makeMessage(text);
                        else
                            return InvalidMessageMessage.makeMessage(text, "Create Message: no valid char after TORVIMEXCore.TORVIMEXDeliminator found");

                        break;
                    case 3:
                        if (b == '0')
                            return TORVIMEX.Core.Messages.Responses.RootDescriptionResponseMessage.makeMessage(text);
                        else if (b == '1')
                            return TORVIMEX.Core.Messages.Responses.DeviceDescriptionResponseMessage.makeMessage(text);
                        else if (b == '2')
                            return TORVIMEX.Core.Messages.Responses.ServiceDescriptionResponseMessage.makeMessage(text);
                        else
                            throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError);
                    case 4:
                        if (b == '0')
                            return TORVIMEX.Core.Messages.Responses.UnsubscribeResponseMessage.makeMessage(text);
                        else if (b == '1')
                            return TORVIMEX.Core.Messages.Responses.SubscribeResponseMessage.makeMessage(text);
                        else if (b == '2')
                            return TORVIMEX.Core.Messages.Responses.GetSubscriptionResponseMessage.makeMessage(text);
                        else
                            throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError);
                }
            }
            // Reached when the frame ends before a type letter or digit is read.
            throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError);
        }





        public static IMessage createRequestMessage(byte[] text, int transportID)
        {
            string errorCode;
            bool parsedWithErrors;
            if (!TORVIMEXParser.parseMessage(ref text, out errorCode, transportID, out parsedWithErrors))
            {
                // When the parser flags parsedWithErrors, a ready RejectedResponseMessage with
                // code 950 and the error text is returned; other failures become
                // InvalidMessageMessage.
                if (parsedWithErrors)
                {
                    return new TORVIMEX.Core.Messages.Responses.RejectedResponseMessage("950", errorCode);
                }
                return InvalidMessageMessage.makeMessage(text, errorCode);
            }
            #region previous message failed
            if (TORVIMEX.Core.Common.GetIndex(text, "*F") > 0)
            {
                if (TORVIMEX.Core.Common.GetIndex(text, "*R1") > -1)
                {
                    return TORVIMEX.Core.Messages.Responses.RejectedResponseMessage.makeMessage(text);
                }
                else
                    return TORVIMEX.Core.Messages.Responses.ErrorResponseMessage.makeMessage(text);
            }
            #endregion
            int state = 0;
            for (int j = 0; j < text.Length; j++)
            {
                char b = (char)text[j];
                switch (state)
                {
                    case 0:
                        if (b == '*' && (text.Length > j + 1 ? text[j + 1] != 'X' : true))
                            state = 1;
                        break;
                    case 1:
                        // R means a reset request here, and E is not accepted, so it falls to the
                        // invalid-message case.
                        if (b == 'R')
                            return TORVIMEX.Core.Messages.Requests.ResetRequestMessage.makeMessage(text);
                        else if (b == 'D')
                            state = 3;
                        else if (b == 'A')
                            return TORVIMEX.Core.Messages.Requests.ActionRequestMessage.makeMessage(text);
                        else if (b == 'Q')
                            return TORVIMEX.Core.Messages.Requests.QueryRequestMessage.makeMessage(text);
                        else if (b == 'S')
                            state = 4;
                        else if (b == 'U')
                            return TORVIMEX.Core.Messages.Requests.UpdateRequestMessage.makeMessage(text);
                        else
                            return InvalidMessageMessage.makeMessage(text, "Create Message: no valid char after TORVIMEXCore.TORVIMEXDeliminator found");

                        break;
                    case 3:
                        // D0 and D1 build their requests without the frame; only D2 reads it.
                        if (b == '0')
                            return TORVIMEX.Core.Messages.Requests.RootDescriptionRequestMessage.makeMessage();
                        else if (b == '1')
                            return TORVIMEX.Core.Messages.Requests.DeviceDescriptionRequestMessage.makeMessage();
                        else if (b == '2')
                            return TORVIMEX.Core.Messages.Requests.ServiceDescriptionRequestMessage.makeMessage(text);
                        else
                            throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError);
                    case 4:
                        if (b == '0')
                            return TORVIMEX.Core.Messages.Requests.UnsubscribeRequestMessage.makeMessage(text);
                        else if (b == '1')
                            return TORVIMEX.Core.Messages.Requests.SubscribeRequestMessage.makeMessage(text);
                        else if (b == '2')
                            return TORVIMEX.Core.Messages.Requests.GetSubscriptionRequestMessage.makeMessage(text);
                        else
                            throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError);
                }
            }
            // Reached when the frame ends before a type letter or digit is read.
            throw new TORVIMEX.Core.Exception.TORVIMEXException(TORVIMEX.Core.Exception.ErrorCodeEnum.MessageStringError);
        }
    }
}
