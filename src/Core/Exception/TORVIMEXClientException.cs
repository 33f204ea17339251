/*
 * Subtype of TORVIMEXException that adds nothing but its type, so callers can catch these
 * separately. Every constructor forwards to the matching base constructor.
 */
using System;

namespace TORVIMEX.Core.Exception
{
  [Serializable]
  public class TORVIMEXClientException : TORVIMEXException
  {
    public TORVIMEXClientException(TORVIMEXErrorCode code)
      : base(code)
    {
    }

    public TORVIMEXClientException(ErrorCodeEnum errorCode, string description)
      : base(errorCode, description)
    {
    }

    public TORVIMEXClientException()
    {
    }

    public TORVIMEXClientException(string s)
      : base(s)
    {
    }

    public TORVIMEXClientException(string s, System.Exception e)
      : base(s, e)
    {
    }
  }
}
