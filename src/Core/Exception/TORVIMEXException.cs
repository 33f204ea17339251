/*
 * Base exception of the library, paired with a TORVIMEXErrorCode on which its Message, ToString,
 * Equals and GetHashCode build. Constructors without an explicit code use 444. The single-string
 * constructor puts its text into the code's description, not the base message.
 */
using System;
using System.Runtime.Serialization;

namespace TORVIMEX.Core.Exception
{
  [Serializable]
  public class TORVIMEXException : System.Exception
  {
    private TORVIMEXErrorCode errorCode;

    public TORVIMEXErrorCode ErrorCode
    {
      get
      {
        return this.errorCode;
      }
      set
      {
        this.errorCode = value;
      }
    }

    public TORVIMEXException()
    {
      this.ErrorCode = new TORVIMEXErrorCode(444U, "");
    }

    public TORVIMEXException(string s, System.Exception e)
      : base(s, e)
    {
      this.ErrorCode = new TORVIMEXErrorCode(444U, "");
    }

    public TORVIMEXException(TORVIMEXErrorCode code)
    {
      this.ErrorCode = code;
    }

    public TORVIMEXException(string message)
    {
      this.ErrorCode = new TORVIMEXErrorCode(444U, message);
    }

    /// <summary>
    /// Appends the code and description to the base message, for example '...; Code: 444, no
    /// reply'. When no message was passed to the base, this begins with the framework's default
    /// text.
    /// </summary>
    public override string Message
    {
        get { return base.Message + "; Code: " + errorCode.Code + ", " + errorCode.Description; }
    }

    public TORVIMEXException(ErrorCodeEnum errorCode, string description)
    {
      this.ErrorCode = new TORVIMEXErrorCode((uint) errorCode, description);
    }

    public TORVIMEXException(uint errorCode, string description)
    {
      this.ErrorCode = new TORVIMEXErrorCode(errorCode, description);
    }

    public TORVIMEXException(ErrorCodeEnum errorCode)
    {
      this.ErrorCode = new TORVIMEXErrorCode((uint) errorCode, "");
    }
    
    public override string ToString()
    {
      return base.ToString() + "; Code: " + errorCode.Code + ", " + errorCode.Description;
    }

    /// <summary>
    /// Two of these are equal when their code and description match, whatever their messages or
    /// inner exceptions. Hashing on the code alone keeps equal instances in the same bucket.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj is TORVIMEXException)
        return ((TORVIMEXException) obj).ErrorCode.Code == this.ErrorCode.Code && ((TORVIMEXException) obj).ErrorCode.Description == this.ErrorCode.Description;
      return base.Equals(obj);
    }

    public override int GetHashCode()
    {
      return this.ErrorCode.Code.GetHashCode();
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
    }
  }
}
