/*
 * Plain argument error that derives from System.Exception rather than TORVIMEXException. It
 * carries no error code and is not caught as a TORVIMEXException.
 */
using System;

namespace TORVIMEX.Core.Exception
{
  [Serializable]
  public class InvalidArgumentException : System.Exception
  {
    public InvalidArgumentException()
    {
    }

    public InvalidArgumentException(string message)
      : base(message)
    {
    }
    
    public InvalidArgumentException(string message, System.Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
