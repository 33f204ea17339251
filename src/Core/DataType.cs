/*
 * Converts protocol values between text, byte arrays and .NET objects according to a SimpleType,
 * and maps type names to SimpleType. Parsing from text goes through one private routine that reads
 * integers as decimal, 0x hex or 0b binary, dates with an optional trailing offset, and booleans
 * from a fixed word set; it wraps failures as InvalidArgumentException. The byte-array conversions
 * treat the bytes as UTF-8 text for numbers and strings, and as hex or base64 characters for
 * binary data. Floats go through an en-US culture, so the decimal separator stays a period
 * whatever the machine locale.
 */
using TORVIMEX.Core;
using TORVIMEX.Core.Exception;
using System;
using System.Globalization;
using System.Text;

namespace TORVIMEX.Core
{
  /// <summary>
  /// Class to Hold TORVIMEX Datatypes.
  /// </summary>
  public class DataType
  {
    private SimpleType simpleDataType;
    /// <summary>
    /// Shared en-US culture used to parse r4, r8 and dates. ByteArrayFromValue declares its own
    /// local copy instead of touching this one.
    /// </summary>
    private static CultureInfo ifo = new CultureInfo("en-us");

    /// <summary>
    /// Simple Datastruct of Datatype.
    /// </summary>
    public SimpleType SimpleDataType
    {
      get { return simpleDataType; }
      set { simpleDataType = value; }
    }

    /// <summary>
    /// Creates argValue from dataType. (conversion of Object to self defined types)
    /// </summary>
    /// <param name="dt">datatype</param>
    /// <param name="newValue">string</param>
    /// <returns>converted object</returns>
    public static object ValueFromString(DataType dt, string newValue)
    {
      // Always passes the shared en-US culture, so callers cannot change how floats and dates are
      // read.
      return MyValueFromString(dt, newValue, ifo);
    }

    /// <summary>
    /// Returns a boxed value of the type that matches dt.SimpleDataType, for example byte for ui1,
    /// long for both i8 and int, DateTimeAndTimeZone for the date types and byte[] for binary.
    /// Every exception other than InvalidArgumentException is wrapped in one, so callers need to
    /// catch only that type. A null newValue fails this way for numeric types but comes back as
    /// null for string, float and uuid.
    /// </summary>
    private static object MyValueFromString(DataType dt, string newValue, CultureInfo cultureInfo)
    {
      object theValue = null;
      try
      {
        // The integer parses below pass no culture, so their thousands and decimal separators
        // follow the current thread culture. The Number style also admits a zero fraction, so
        // "12.0" reads as 12 for i4.
        System.Globalization.NumberStyles numstyle = System.Globalization.NumberStyles.Number;
        // Only integer types get prefix handling; a 0x or 0b prefix on r4, r8 or string text is
        // left in place.
        if (
            (dt.SimpleDataType == SimpleType.dt_i1) ||
            (dt.SimpleDataType == SimpleType.dt_i2) ||
            (dt.SimpleDataType == SimpleType.dt_i4) ||
            (dt.SimpleDataType == SimpleType.dt_i8) ||
            (dt.SimpleDataType == SimpleType.dt_int) ||
            (dt.SimpleDataType == SimpleType.dt_ui1) ||
            (dt.SimpleDataType == SimpleType.dt_ui2) ||
            (dt.SimpleDataType == SimpleType.dt_ui8) ||
            (dt.SimpleDataType == SimpleType.dt_ui4))
        {
          // The prefix check ignores case: "0x1F" and "0X1f" both become "1F", parsed as HexNumber
          // to give 31 for i4. HexNumber allows no sign, so signed types read the digits as two's
          // complement, for example "0xFF" gives -1 for i1.
          if (newValue.ToLower().StartsWith("0x"))
          {
            newValue = newValue.Substring(2);
            numstyle = System.Globalization.NumberStyles.HexNumber;
          }
          else if (newValue.ToLower().StartsWith("0b"))
          {
            // Binary text is first turned into a decimal string and then parsed with the Number
            // style, for example "0b101" becomes "5".
            newValue = ConvertToBinBase(newValue.Substring(2));
          }
        }
        switch (dt.SimpleDataType)
        {
          case SimpleType.dt_ui1:
            theValue = byte.Parse(newValue, numstyle);
            break;
          case SimpleType.dt_ui2:
            theValue = ushort.Parse(newValue, numstyle);
            break;
          case SimpleType.dt_ui4:
            theValue = uint.Parse(newValue, numstyle);
            break;
          case SimpleType.dt_ui8:
            theValue = ulong.Parse(newValue, numstyle);
            break;
          case SimpleType.dt_i1:
            theValue = sbyte.Parse(newValue, numstyle);
            break;
          case SimpleType.dt_i2:
            theValue = short.Parse(newValue, numstyle);
            break;
          case SimpleType.dt_i4:
            theValue = int.Parse(newValue, numstyle);
            break;
          case SimpleType.dt_i8:
            theValue = long.Parse(newValue, numstyle);
            break;
          // dt_int has no fixed width here and is read as a 64-bit long, the same as i8.
          case SimpleType.dt_int:
            theValue = long.Parse(newValue, numstyle);
            break;
          // r4 and r8 use the passed culture, so "1.5" reads as 1.5 on any machine locale.
          case SimpleType.dt_r4:
            theValue = float.Parse(newValue, cultureInfo);
            break;
          case SimpleType.dt_r8:
            theValue = double.Parse(newValue, cultureInfo);
            break;
          // dt_float is returned unchanged as a string, not parsed to a number.
          case SimpleType.dt_float:
            theValue = newValue;
            break;
          case SimpleType.dt_char:
            // Takes only the first character. An empty string throws IndexOutOfRangeException,
            // which the catch wraps.
            theValue = newValue[0];
            break;
          case SimpleType.dt_string:
            theValue = newValue;
            return theValue;
          case SimpleType.dt_date:
          case SimpleType.dt_dateTime:
          case SimpleType.dt_time:
            // Matches an offset of sign, one or two hour digits, a colon and two minute digits,
            // such as "+02:00" or "-5:30".
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("[-+][0-9]{1,2}:[0-9]{2}");
            if (re.IsMatch(newValue))
            {
              // The last '+' wins, and only if there is none is the last '-' used. In text ending
              // "-05:00", sign therefore points at the '-' before 05, not at a hyphen in the date.
              int sign = newValue.LastIndexOf('+');
              if (sign < 0)
              {
                sign = newValue.LastIndexOf('-');
              }
              // hours is the text from the sign up to the last colon and keeps its sign, for
              // example int.Parse("-05") gives -5. minutes is the last two characters. For
              // "-05:30" this gives -5 and 30; the minutes are then negated to -30, so the
              // TimeSpan is minus 5 h 30 min.
              int colon = newValue.LastIndexOf(':');
              int hours = int.Parse(newValue.Substring(sign, colon - sign));
              int minutes = int.Parse(newValue.Substring(newValue.Length - 2));
              if (newValue[sign] == '-')
              {
                minutes = -minutes;
              }
              // Only the text before the sign is parsed as the DateTime. NoCurrentDateDefault
              // gives time-only text the minimum date instead of today's date.
              theValue = new DateTimeAndTimeZone(DateTime.Parse(newValue.Substring(0, sign), cultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault),
                  new TimeSpan(hours, minutes, 0));
            }
            else
            {
              // Text with no offset gets a zero TimeSpan, so it ends up with the same offset as
              // text ending in "+00:00".
              theValue = new DateTimeAndTimeZone(DateTime.Parse(newValue, cultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault),
           new TimeSpan(0));
            }
            // conversion of string to Date
            break;
          case SimpleType.dt_boolean:
            // Matching is exact and case-sensitive, so "True" or " 1" is rejected with
            // InvalidArgumentException, which the catch rethrows unchanged.
            if (newValue.Equals("0"))
            {
              theValue = false;
            }
            else if (newValue.Equals("1"))
            {
              theValue = true;
            }
            else if (newValue.Equals("true"))
            {
              theValue = true;
            }
            else if (newValue.Equals("false"))
            {
              theValue = false;
            }
            else if (newValue.Equals("yes"))
            {
              theValue = true;
            }
            else if (newValue.Equals("no"))
            {
              theValue = false;
            }
            else
            {
              throw new InvalidArgumentException("boolean new argValue invalid: " + newValue);
            }
            break;
          case SimpleType.dt_binbase64:
            // Decodes standard base64. Invalid characters or a bad length raise FormatException,
            // which the catch wraps.
            theValue = Convert.FromBase64CharArray(newValue.ToCharArray(), 0, newValue.Length);
            break;
          // Decodes two hex digits per byte, high nibble first, in either letter case. An odd
          // digit count leaves the last low nibble zero, so "abc" gives 0xAB, 0xC0. A NUL
          // character stops decoding early and leaves the remaining bytes zero.
          case SimpleType.dt_binhex:
            {
              char[] readChars = newValue.ToCharArray();
              // (length + 1) / 2 rounds up, so an odd digit count still has room for its final
              // nibble.
              byte[] convChars = new byte[(newValue.Length + 1) / 2];
              int all = newValue.Length;
              int ptr = 0;

              for (ptr = 0; ptr < all; ptr++)
              {
                if (readChars[ptr] == (char)0)
                  break;
                byte tmp = 0;
                if (readChars[ptr] >= '0' && readChars[ptr] <= '9')
                {
                  tmp = (byte)(readChars[ptr] - '0');
                }
                else if (readChars[ptr] >= 'a' && readChars[ptr] <= 'f')
                {
                  tmp = (byte)(readChars[ptr] - 'a' + 10);
                }
                else if (readChars[ptr] >= 'A' && readChars[ptr] <= 'F')
                {
                  tmp = (byte)(readChars[ptr] - 'A' + 10);
                }
                else
                {
                  throw new TORVIMEXException("Couldn't convert string in hex: " + newValue);
                }

                // An even position starts its byte with the high nibble and overwrites whatever
                // was there; an odd position ORs in the low nibble. For example, "3f" yields (3 <<
                // 4) | 15 = 0x3F.
                if ((ptr & 1) == 0)
                  convChars[ptr / 2] = (byte)(tmp << 4);
                else
                  convChars[ptr / 2] = (byte)(convChars[ptr / 2] | tmp);
              }
              theValue = convChars;
              break;
            }
          case SimpleType.dt_uri:
            // UriBuilder adds a default scheme when the text has none, so "host/path" becomes a
            // Uri instead of failing.
            theValue = new UriBuilder(newValue).Uri;
            break;
          case SimpleType.dt_uuid:
            // uuid text is returned as a string with no format check.
            theValue = newValue;
            break;
          default:
            throw new InvalidArgumentException("System type \"" + dt.SimpleDataType + "\" not supported");
        }
        return theValue;
      }
      catch (System.Exception ex)
      {
        // An InvalidArgumentException passes through unchanged so its message is not nested; any
        // other exception becomes the inner exception of a new one.
        if (ex is InvalidArgumentException)
        {
          throw;
        }
        else
        {
          throw new InvalidArgumentException("couldn't make argValue", ex);
        }
      }
    }

    /// <summary>
    /// Reads the digits right to left, weighting each by a doubling power of two, and returns the
    /// sum as decimal text: "1101" gives 1 + 0 + 4 + 8 = 13, returned as "13". Empty input throws
    /// InvalidArgumentException, and a non-digit character makes int.Parse throw FormatException.
    /// </summary>
    internal static string ConvertToBinBase(string decimalBase)
    {
      ulong ret = 0;
      char[] c = decimalBase.ToCharArray();
      if (c.Length == 0)
      {
        throw new InvalidArgumentException("binary argValue was to short to convert to decimal base.");
      }
      ulong pot = 1;
      for (int i = c.Length - 1; i >= 0; i--)
      {
        char cChar = c[i];
        ret = ret + ((ulong)int.Parse((cChar).ToString()) * pot);
        pot *= 2;
      }
      return ret.ToString();
    }

    /// <summary>
    /// Converts the argValue .
    /// </summary>
    /// <param name="dt">the datatype</param>
    /// <param name="newValue">the argValue as a byte array</param>
    /// <returns>converted argValue as object</returns>
    public static object ValueFromByteArray(DataType dt, byte[] newValue)
    {
      // Unlike ValueFromString, this does not wrap exceptions, and unsupported types (i8, ui8,
      // int, the date types, uri and uuid) return null instead of throwing. Integer text is
      // decoded as UTF-8 and parsed with the current culture and the default integer style, so no
      // 0x or 0b prefixes are accepted.
      switch (dt.SimpleDataType)
      {
        case SimpleType.dt_boolean:
          // Only the first byte is checked against the ASCII digits '0' and '1'; anything else,
          // including the text "true", gives null rather than an error. An empty array throws
          // IndexOutOfRangeException.
          if (newValue[0] == '0')
          {
            return false;
          }
          else if (newValue[0] == '1')
          {
            return true;
          }
          else
          {
            return null;
          }
        case SimpleType.dt_i2:
          return Int16.Parse(System.Text.Encoding.UTF8.GetString(newValue));
        case SimpleType.dt_i4:
          return Int32.Parse(System.Text.Encoding.UTF8.GetString(newValue));
        case SimpleType.dt_char:
          // Casts the first byte straight to char, so a multi-byte UTF-8 character is not decoded.
          return (char)newValue[0];
        case SimpleType.dt_ui2:
          return UInt16.Parse(System.Text.Encoding.UTF8.GetString(newValue));
        case SimpleType.dt_ui4:
          return UInt32.Parse(System.Text.Encoding.UTF8.GetString(newValue));
        case SimpleType.dt_ui1:
        case SimpleType.dt_i1:
          // Both types return a boxed byte, so the text must be in the range 0 to 255.
          return Byte.Parse(System.Text.Encoding.UTF8.GetString(newValue));
        case SimpleType.dt_float:
          // dt_float stays text, as it does in ValueFromString.
          return System.Text.Encoding.UTF8.GetString(newValue);
        case SimpleType.dt_r8:
          // Uses the shared en-US culture, matching ValueFromString.
          return Double.Parse(System.Text.Encoding.UTF8.GetString(newValue), ifo);
        case SimpleType.dt_r4:
          return Single.Parse(System.Text.Encoding.UTF8.GetString(newValue), ifo);
        case SimpleType.dt_string:
          return System.Text.Encoding.UTF8.GetString(newValue);
        case SimpleType.dt_binbase64:
          // Each byte is widened one-for-one into a char before base64 decoding, so the input is
          // read as single-byte characters.
          char[] chars = new char[newValue.Length];
          Array.Copy(newValue, chars, chars.Length);
          return Convert.FromBase64CharArray(chars, 0, chars.Length);
        case SimpleType.dt_binhex:
          {
            byte[] retVal = new byte[(newValue.Length + 1) / 2];
            int all = newValue.Length;
            int ptr = 0;

            for (ptr = 0; ptr < all; ptr++)
            {
              if (newValue[ptr] == '\0')
                break;
              byte tmp = 0;
              if (newValue[ptr] >= '0' && newValue[ptr] <= '9')
              {
                tmp = (byte)(newValue[ptr] - '0');
              }
              else if (newValue[ptr] >= 'a' && newValue[ptr] <= 'f')
              {
                tmp = (byte)(newValue[ptr] - 'a' + 10);
              }
              else if (newValue[ptr] >= 'A' && newValue[ptr] <= 'F')
              {
                tmp = (byte)(newValue[ptr] - 'A' + 10);
              }
              else
              {
                throw new TORVIMEXException("Couldn't convert string in hex: " + newValue);
              }

              if ((ptr & 1) == 0)
                retVal[ptr / 2] = (byte)(tmp << 4);
              else
                retVal[ptr / 2] = (byte)(retVal[ptr / 2] | tmp);
            }
            return retVal;
          }
        // do not use any builtin defined types
        default: return null;
      }
    }

    /// <summary>
    /// Creates byte array from dataType.
    /// </summary>
    /// <param name="dt">the datatype</param>
    /// <param name="newValue">the argValue</param>
    /// <returns>argValue as a byte array</returns>
    public static byte[] ByteArrayFromValue(DataType dt, object newValue)
    {
      // A local culture shadows the static one, so setting NumberDecimalDigits here leaves the
      // shared instance untouched.
      CultureInfo ifo = new CultureInfo("en-us");
      // This digit count controls how many decimals the "N" format writes for r4, r8 and float
      // below.
      ifo.NumberFormat.NumberDecimalDigits = Common.DecimalDigitsForValues;
      // newValue must be boxed as the exact type each case unboxes: i2 and i4 need an int, i1 and
      // ui1 a byte, ui2 a UInt16, ui4 a UInt32, and r4 and float a Single. Any other boxed type
      // makes the cast throw InvalidCastException. Types without a case return null.
      switch (dt.SimpleDataType)
      {
        case SimpleType.dt_boolean:
          // Writes the ASCII digit '1' or '0', the form ValueFromByteArray reads back.
          if ((bool)newValue == true)
          {
            return (new byte[] { (byte)'1' });
          }
          else
          {
            return (new byte[] { (byte)'0' });
          }
        case SimpleType.dt_binbase64:
          byte[] binBase64Bytes = (byte[])newValue;
          // Computes the padded base64 length: 4n/3 truncated, then rounded up to a multiple of 4.
          // For 5 bytes, 4 × 5 / 3 = 6.67 truncates to 6, and 6 + 2 = 8 characters, which is what
          // Convert writes.
          long base64length = (long)(4.0 * (binBase64Bytes.Length / 3.0));
          if ((base64length % 4) != 0)
          {
            base64length = base64length + (4 - (base64length % 4));
          }
          char[] theBase64Bytes = new char[base64length];
          Convert.ToBase64CharArray(binBase64Bytes, 0, binBase64Bytes.Length, theBase64Bytes, 0);
          // Narrowing each char to a byte keeps its value, because base64 output uses only ASCII
          // characters.
          byte[] retVall = new byte[theBase64Bytes.Length];
          for (int i = 0; i < theBase64Bytes.Length; i++)
          {
            retVall[i] = (byte)theBase64Bytes[i];
          }
          return retVall;
        case SimpleType.dt_binhex:
          {
            byte[] newBytes = (byte[])newValue;
            int all = newBytes.Length * 2;
            byte[] retVal = new byte[all];
            int ptr = 0;

            for (ptr = 0; ptr < all; ptr++)
            {
              byte tmp = 0;

              if ((ptr & 1) == 0)
                tmp = (byte)(newBytes[ptr / 2] >> 4);
              else
                tmp = (byte)(newBytes[ptr / 2] & 0x0f);

              if (tmp > 9)
              {
                retVal[ptr] = (byte)(tmp - 10 + 'a');
              }
              else
              {
                retVal[ptr] = (byte)(tmp + '0');
              }
            }
            return retVal;
          }
        case SimpleType.dt_char:
          // Narrowing to one byte keeps only the low 8 bits, so characters above 255 change value.
          return (new byte[] { (byte)(char)newValue });
        case SimpleType.dt_i1:
          return System.Text.Encoding.UTF8.GetBytes(((byte)newValue).ToString(ifo));
        case SimpleType.dt_ui1:
          return System.Text.Encoding.UTF8.GetBytes(((byte)newValue).ToString(ifo));
        case SimpleType.dt_i2:
          return System.Text.Encoding.UTF8.GetBytes(((int)newValue).ToString(ifo));
        case SimpleType.dt_ui2:
          return System.Text.Encoding.UTF8.GetBytes(((UInt16)newValue).ToString(ifo));
        case SimpleType.dt_ui4:
          return System.Text.Encoding.UTF8.GetBytes(((UInt32)newValue).ToString(ifo));
        case SimpleType.dt_i4:
          return System.Text.Encoding.UTF8.GetBytes(((int)newValue).ToString(ifo));
        case SimpleType.dt_r8:
          // "N" adds thousands separators and rounds to the configured digits; with 2 digits,
          // 1234.5 becomes "1,234.50". Double.Parse with the en-US culture still reads that back,
          // because its default style allows thousands separators.
          return System.Text.Encoding.UTF8.GetBytes(((Double)newValue).ToString("N", ifo));
        case SimpleType.dt_r4:
        case SimpleType.dt_float:
          return System.Text.Encoding.UTF8.GetBytes(((Single)newValue).ToString("N", ifo));
        case SimpleType.dt_string:
          return System.Text.Encoding.UTF8.GetBytes((string)newValue);
        default:
          return null;
      }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="dataTypeString">the datatype, only simple datatype are supported.</param>
    public DataType(SimpleType dataTypeString)
    {
      SimpleDataType = dataTypeString;
    }

    /// <summary>
    /// Converting a string representing a datatype to the datatype TORVIMEX enumaratorSimpleType.
    /// </summary>
    /// <param name="dataType">the string</param>
    /// <returns>SimpleType (datatype TORVIMEX)</returns>
    public static SimpleType SimpleTypeFromString(string dataType)
    {
      // Strips an optional "dt_" prefix, so "dt_i4" and "i4" both map to dt_i4. The length check
      // leaves a bare "dt_" unchanged, and it then fails as unknown.
      if (dataType.StartsWith("dt_") && dataType.Length > 3)
      {
        dataType = dataType.Substring(3);
      }

      // Matching is case-sensitive: only int, float, char and string also accept a capitalised
      // form. "Boolean" or "I4" throws TORVIMEXException with DescriptionParsingError.
      switch (dataType)
      {
        case "ui1":
          return SimpleType.dt_ui1;
        case "ui2":
          return SimpleType.dt_ui2;
        case "ui4":
          return SimpleType.dt_ui4;
        case "ui8":
          return SimpleType.dt_ui8;
        case "i1":
          return SimpleType.dt_i1;
        case "i2":
          return SimpleType.dt_i2;
        case "i4":
          return SimpleType.dt_i4;
        case "i8":
          return SimpleType.dt_i8;
        case "int":
        case "Int":
          return SimpleType.dt_int;
        case "r4":
          return SimpleType.dt_r4;
        case "r8":
          return SimpleType.dt_r8;
        case "float":
        case "Float":
          return SimpleType.dt_float;
        case "char":
        case "Char":
          return SimpleType.dt_char;
        case "string":
        case "String":
          return SimpleType.dt_string;
        case "date":
          return SimpleType.dt_date;
        case "dateTime":
          return SimpleType.dt_dateTime;
        case "time":
          return SimpleType.dt_time;
        case "boolean":
          return SimpleType.dt_boolean;
        case "bin.hex":
          return SimpleType.dt_binhex;
        case "bin.base64":
          return SimpleType.dt_binbase64;
        case "uri":
          return SimpleType.dt_uri;
        case "uuid":
          return SimpleType.dt_uuid;
        default:
          throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "data type argValue was: '" + dataType + "'");
      }
    }

  }
}
