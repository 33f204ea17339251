/*
 * Checks DataType conversions between values and their protocol text, the width of 64-bit values,
 * and the splitting of struct elements.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using TORVIMEX.Core;
using TORVIMEX.Level2;
using Xunit;

namespace TORVIMEX.Tests
{
    public class DataTypeTests
    {
        /// <summary>
        /// Each row holds a type, a value and the expected text. The r8 row shows the en-US form,
        /// with a thousands separator and two decimals.
        /// </summary>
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
            // The culture is saved and restored in finally, so the de-DE setting does not leak
            // into other tests on this thread.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // the protocol text stays en-US whatever the machine's culture
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                DataType dataType = new DataType(type);
                byte[] bytes = DataType.ByteArrayFromValue(dataType, value);
                Assert.Equal(text, Encoding.UTF8.GetString(bytes));
                // Assert.Equal on objects compares the type as well as the value, so the byte 200
                // must come back as a byte and 'M' as a char.
                Assert.Equal(value, DataType.ValueFromByteArray(dataType, bytes));
                Assert.Equal(value, DataType.ValueFromString(dataType, text));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SixtyFourBitValuesKeepTheirWidth()
        {
            DataType i8 = new DataType(SimpleType.dt_i8);
            // 0b1 followed by 32 zeros is 2 to the 32nd, 4294967296, one past the largest UInt32
            // value, so it only fits as a long.
            Assert.Equal(4294967296L, DataType.ValueFromString(i8, "0b1" + new string('0', 32)));
            Assert.Equal("5000000000", Level2Argument.ValueToString(5000000000L, i8, CultureInfo.InvariantCulture));
            Assert.Equal("System.Int64", Level2Argument.GetRealSystemTypeFromString(SimpleType.dt_i8));
            Assert.Equal("System.UInt64", Level2Argument.GetRealSystemTypeFromString(SimpleType.dt_ui8));
        }

        [Fact]
        public void StructElementsSplitAtEachSeparator()
        {
            // The leading *T yields an empty first element before a and b.
            Assert.Equal(new[] { "", "a", "b" }, Common.GetStructElements(Encoding.UTF8.GetBytes("*Ta*Tb")).Select(e => Encoding.UTF8.GetString(e)));
        }
    }
}
