/*
 * Pairs a DateTime with a UTC offset, the form DataType produces when it parses date and time
 * text. Equality through == compares the two parts as text.
 */
using TORVIMEX.Core;
using System;

namespace TORVIMEX.Core
{
  public struct DateTimeAndTimeZone
  {
    private DateTime dateTime;
    private TimeSpan offset;

    public DateTime DateTime
    {
      get { return dateTime; }
      set { dateTime = value; }
    }

    public TimeSpan Offset
    {
      get { return offset; }
      set { offset = value; }
    }

    public DateTimeAndTimeZone(DateTime d, TimeSpan offset)
    {
      dateTime = d;
      this.offset = offset;
    }

    public override bool Equals(Object obj)
    {
      return base.Equals(obj);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <summary>
    /// Two values are equal when the text of their DateTime followed by the text of their Offset
    /// matches, so the current culture's default string forms decide, not tick counts. For example,
    /// 10:00 at +01:00 and 09:00 at +00:00 are the same instant but compare unequal.
    /// </summary>
    public static bool operator ==(DateTimeAndTimeZone a, DateTimeAndTimeZone b)
    {
      // If both are null, or both are same instance, return true.
      if (System.Object.ReferenceEquals(a, b))
      {
        return true;
      }

      // If one is null, but not both, return false.
      if (((object)a == null) || ((object)b == null))
      {
        return false;
      }

      // Return true if the fields match:
      return (a.DateTime.ToString() + a.Offset.ToString()) == (b.DateTime.ToString() + b.Offset.ToString());
    }

    public static bool operator !=(DateTimeAndTimeZone a, DateTimeAndTimeZone b)
    {
      return !(a == b);
    }
  }
}
