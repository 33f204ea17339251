/*
 * Represents a rejection that carries an error code and an optional text but no indices,
 * serialized as *R1*F0:<code>[*F1:<text>]*Z.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TORVIMEX.Core.Exception;

namespace TORVIMEX.Core.Messages.Responses
{
	/// <summary>
	/// Is used to form a reject message.
	/// </summary>
	public class RejectedResponseMessage : Message
	{
		string MyErrorCode;
		string MyErrorText;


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

		internal RejectedResponseMessage(string errorCode, string errorText)
		{
			this.MyErrorText = errorText;
			this.MyErrorCode = errorCode;

		}
		public static IMessage makeMessage(byte[] message)
		{
			try
			{


				// either F0 | F1
				int index = 0;

				// The code lies between *F0: and either *F1: or *Z; the text, if *F1: is present,
				// lies between *F1: and *Z. Without *F0: the bytes are treated as malformed.
				index = Common.GetIndex(message, "*F0:");


				if (index < 0)
				{
					throw new TORVIMEXException(ErrorCodeEnum.MessageStringError);
				}
				string errorCode, errorText;
				int indexlength = 0;
				indexlength = Common.GetIndex(message, "*F1:");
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
				return new RejectedResponseMessage(errorCode, errorText);
			}
			catch (System.Exception ex)
			{
				// Parse failures are not thrown; they are returned as an InvalidMessageMessage
				// built from the original bytes and the exception text.
				return InvalidMessageMessage.makeMessage(message, "make RejectedResponseMessage: " + ex.Message);
			}

		}

		public override byte[] GetBytes(bool sendDefaultIndices)
		{
			List<byte> msg = new List<byte>() { (byte)'*' };

			msg.AddRange(Encoding.UTF8.GetBytes("R1"));

			msg.Add((byte)'*');
			msg.AddRange(Encoding.UTF8.GetBytes("F0:"));
			msg.AddRange(Encoding.UTF8.GetBytes(this.ErrorCode));
			// *F1: is written only for non-null, non-empty text, so an empty text parses back as
			// empty.
			if (this.ErrorText != null && this.ErrorText.Length > 0)
			{
				msg.Add((byte)'*');
				msg.AddRange(Encoding.UTF8.GetBytes("F1:"));
				msg.AddRange(Encoding.UTF8.GetBytes(this.ErrorText));
			}


			msg.Add((byte)'*');
			msg.Add((byte)'Z');


			return msg.ToArray();
		}
	}
}
