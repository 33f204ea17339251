using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using TORVIMEX.Core;
using Xunit;

namespace TORVIMEX.Tests
{
    public class DataTypeTests
    {
        public static IEnumerable<object[]> TreadmillValues()
        {
            yield return new object[] { SimpleType.dt_r8, 1234.5, "1,234.50" };
            yield return new object[] { SimpleType.dt_i4, -12, "-12" };
            yield return new object[] { SimpleType.dt_ui1, (byte)200, "200" };
            yield return new object[] { SimpleType.dt_ui4, 4000000000u, "4000000000" };
            yield return new object[] { SimpleType.dt_char, 'M', "M" };
            yield return new object[] { SimpleType.dt_string, "no error", "no error" };
        }

        [Theory]
        [MemberData(nameof(TreadmillValues))]
        public void ConvertsBothWays(SimpleType type, object value, string text)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // the protocol text stays en-US whatever the machine's culture
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                DataType dataType = new DataType(type);
                byte[] bytes = DataType.ByteArrayFromValue(dataType, value);
                Assert.Equal(text, Encoding.UTF8.GetString(bytes));
                Assert.Equal(value, DataType.ValueFromByteArray(dataType, bytes));
                Assert.Equal(value, DataType.ValueFromString(dataType, text));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
