/*
 * Subtype of TORVIMEXException that adds only its type. Unlike the base class, its single-string
 * constructor passes ErrorCodeEnum.Unknown rather than 444, with the text as the description.
 */
using System;

namespace TORVIMEX.Core.Exception
{
  [Serializable]
  public class TORVIMEXDeviceException : TORVIMEXException
  {
    public TORVIMEXDeviceException(TORVIMEXErrorCode code)
      : base(code)
    {
    }

    public TORVIMEXDeviceException(ErrorCodeEnum errorCode, string description)
      : base(errorCode, description)
    {
    }

    public TORVIMEXDeviceException()
    {
    }

    public TORVIMEXDeviceException(string description)
      : base(ErrorCodeEnum.Unknown, description)
    {
    }

    public TORVIMEXDeviceException(string s, System.Exception e)
      : base(s, e)
    {
    }
  }
}
