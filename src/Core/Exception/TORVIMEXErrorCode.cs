/*
 * Mutable pair of a numeric error code and a description, used by TORVIMEXException. Enum codes
 * are stored as their uint value. ToString joins the two, so code 5 with 'bad line' prints '5: bad
 * line'.
 */
namespace TORVIMEX.Core.Exception
{
  public class TORVIMEXErrorCode
  {
    private uint code;
    private string description;

    public uint Code
    {
      get
      {
        return this.code;
      }
      set
      {
        this.code = value;
      }
    }

    public string Description
    {
      get
      {
        return this.description;
      }
      set
      {
        this.description = value;
      }
    }

    public TORVIMEXErrorCode(uint code, string description)
    {
      this.Code = code;
      this.Description = description;
    }

    public TORVIMEXErrorCode(ErrorCodeEnum code, string description)
    {
      this.Code = (uint) code;
      this.Description = description;
    }

    public override string ToString()
    {
      return (this.Code.ToString() + ": " + this.Description);
    }
  }
}
