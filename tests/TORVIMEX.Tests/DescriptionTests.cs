/*
 * Checks that the built-in treadmill description texts parse into the expected service, actions,
 * arguments and state variables. It also checks that malformed service text is refused with
 * DescriptionParsingError, and that InitDescriptions puts the root, device and service
 * descriptions into the description cache. Each malformed case starts from the valid service text
 * and replaces one line, so each row exercises a single rule of
 * ServiceDescription.MakeDescription.
 */
using System.Collections.Generic;
using System.Linq;
using jalveFen;
using TORVIMEX.Core;
using TORVIMEX.Core.Description;
using TORVIMEX.Core.Exception;
using Xunit;

namespace TORVIMEX.Tests
{
    public class DescriptionTests
    {
        /// <summary>
        /// Flattens an argument to its index, name, direction and simple type, for example 0 Speed
        /// In dt_r8, so argument lists compare as strings.
        /// </summary>
        static string Describe(Argument a)
        {
            return a.ArgumentIndex + " " + a.Name + " " + a.Direction + " " + a.DataType.SimpleDataType;
        }

        [Fact]
        public void TreadmillTextsParse()
        {
            DeviceDescription device = DeviceDescription.FromString(StaticCosocmV4Texts.DeviceDescription);
            // Assert.Single also fails if the device lists more than one service.
            Service service = Assert.Single(device.ServiceList);
            Assert.Equal("urn:schemas-galdevia-org:service:BasicControl:1", service.ServiceType);
            Assert.Equal("urn:schemas-galdevia-org:serviceId:BasicControl", service.ServiceId);

            ServiceDescription description = (ServiceDescription)ServiceDescription.MakeDescription(StaticCosocmV4Texts.BasicControlServiceDescription, 0);
            Assert.Equal(service.ServiceType, description.ServiceType);

            Assert.Equal(new[] { "GetDeviceInformation", "SetEventMask", "RequestControl", "ResetFailsafe", "SetSpeed", "GetSpeedRange",
                "GetAccelDecelRange", "HoldSpeed", "SetElevation", "GetElevationRange", "HoldElevation", "SetPower", "Start", "Stop",
                "SetPersonData", "ResetCounterValues", "SetTorque", "SetCadence", "SetElevationWithSpeed", "Beep", "GetPersonData" },
                description.ActionList.Select(a => a.Name));
            // Actions are indexed 0 to 20 in text order, so here a list position and its
            // ActionIndex coincide.
            Assert.Equal(Enumerable.Range(0, 21), description.ActionList.Select(a => a.ActionIndex));
            Dictionary<string, Action> actions = description.ActionList.ToDictionary(a => a.Name);
            Assert.Equal(new[] { "0 DeviceType Out dt_string", "1 Variant Out dt_ui1", "2 SerialNumber Out dt_string", "3 FirmwareVersion Out dt_string" },
                actions["GetDeviceInformation"].ArgumentList.Select(Describe));
            Assert.Equal(new[] { "0 Speed In dt_r8", "1 Acceleration In dt_r8" }, actions["SetSpeed"].ArgumentList.Select(Describe));
            Assert.Equal(new[] { "0 Gender Out dt_char", "1 Age Out dt_i4", "2 Height Out dt_i4", "3 Weight Out dt_r8" },
                actions["GetPersonData"].ArgumentList.Select(Describe));
            // An action without arguments still gets an empty list, since MakeDescription creates
            // one whenever an entry starts.
            Assert.Empty(actions["Stop"].ArgumentList);
            Assert.Equal(new[] { "0 Duration In dt_ui1" }, actions["Beep"].ArgumentList.Select(Describe));

            Assert.Equal(21, description.variableList.Count);
            // Range(0, 22) without 17 gives 21 indices from 0 to 21. Because there is no variable
            // 17, list position and VariableIndex differ from 17 on, so lookups must go by
            // VariableIndex.
            Assert.Equal(Enumerable.Range(0, 22).Where(i => i != 17), description.variableList.Select(v => v.VariableIndex));
            Dictionary<string, Variable> variables = description.variableList.ToDictionary(v => v.Name);
            Assert.Equal(SimpleType.dt_ui1, variables["ControlStatus"].DataType.SimpleDataType);
            Assert.Equal(SimpleType.dt_r8, variables["TargetSpeed"].DataType.SimpleDataType);
            Assert.Equal(SimpleType.dt_ui4, variables["HeartRate"].DataType.SimpleDataType);
            Assert.Equal(SimpleType.dt_string, variables["Errors"].DataType.SimpleDataType);
            Assert.Equal(18, variables["ActualTorque"].VariableIndex);
            Assert.Equal(21, variables["TargetCadence"].VariableIndex);
            Assert.All(description.variableList, v => Assert.Equal("EQ", v.Flags));
        }

        /// <summary>
        /// In the last row, the top-level line with index 1 keeps an empty value, which
        /// MakeDescription refuses as serviceType missing.
        /// </summary>
        [Theory]
        [InlineData(" 1:=SetSpeed", " 1=SetSpeed")]             // no index separator
        [InlineData("  2:=in\r\n  5:=r8", "  2:=sideways\r\n  5:=r8")] // unknown direction
        [InlineData(" 2:=r8", " 2:=real")]                      // unknown data type
        [InlineData("  5:=string", "   5:=string")]             // too deep
        [InlineData("1:=urn:schemas-galdevia-org:service:BasicControl:1", "1:=")] // no service type
        public void MalformedServiceTextIsRefused(string line, string malformed)
        {
            string text = StaticCosocmV4Texts.BasicControlServiceDescription;
            // IndexOf takes the first occurrence, so only that line is replaced. The check guards
            // against a pattern that no longer exists in the text.
            int at = text.IndexOf(line);
            Assert.True(at >= 0);
            text = text.Substring(0, at) + malformed + text.Substring(at + line.Length);

            // ThrowsAny also accepts subclasses, but the error code must still be
            // DescriptionParsingError.
            TORVIMEXException e = Assert.ThrowsAny<TORVIMEXException>(() => ServiceDescription.MakeDescription(text, 0));
            Assert.Equal((uint)ErrorCodeEnum.DescriptionParsingError, e.ErrorCode.Code);
        }

        [Fact]
        public void InitDescriptionsFillsTheCache()
        {
            StaticCosocmV4Texts.InitDescriptions();
            DescriptionCache cache = DescriptionCache.GetInstance;

            // All three lookups use index 0 and the device type of the built-in texts as the key.
            RootDescription root = Assert.IsType<RootDescription>(cache.GetDescription(0, Description.DescriptionTypes.RootDescription, StaticCosocmV4Texts.DeviceType));
            // The root description must list exactly one device.
            Assert.Equal("656e2f39-34ae-41b5-8f46-8d958a9ca329", Assert.Single(root.DeviceList).UDN);
            DeviceDescription device = Assert.IsType<DeviceDescription>(cache.GetDescription(0, Description.DescriptionTypes.DeviceDescription, StaticCosocmV4Texts.DeviceType));
            Assert.Equal(StaticCosocmV4Texts.DeviceType, device.DeviceType);
            ServiceDescription service = Assert.IsType<ServiceDescription>(cache.GetDescription(0, Description.DescriptionTypes.ServiceDescription, StaticCosocmV4Texts.DeviceType));
            // The cached service description has the same 21 actions as the text parsed above.
            Assert.Equal(21, service.ActionList.Count);
        }
    }
}
