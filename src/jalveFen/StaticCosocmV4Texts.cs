/*
 * Holds three fixed description texts for one treadmill device and registers them in the shared
 * DescriptionCache singleton. InitDescriptions turns the cache on, then adds the root, device and
 * service texts, each keyed by its description type, index 0 and the DeviceType string. The texts
 * share identifiers. The device type and UDN in the root text match those in the device text. The
 * serviceType, serviceId and UTV listed in the device text match entries 1 to 3 of the service
 * text. The cache holds these entries only after InitDescriptions has run.
 */
using TORVIMEX.Core.Description;

namespace jalveFen
{
	/// <summary>
	/// Has no instance state: every member is static, and each text property returns the same fixed
	/// string on every read.
	/// </summary>
	public class StaticCosocmV4Texts
	{
        /// <summary>
        /// Each line has the form index:key=value and ends in CRLF, and leading spaces give the
        /// nesting depth. Here rootDevice at index 4 has an empty value. The three one-space lines
        /// after it are its children: device index 0, the device type and the UDN. The type and UDN
        /// must equal the matching lines of DeviceDescription.
        /// </summary>
        internal static string RootDescription { get { return "0:descriptionType=simple\r\n"
        + "1:majorVersion=1\r\n"
        + "2:minorVersion=0\r\n"
        + "4:rootDevice=\r\n"
        + " 0:X_DeviceIndex=0\r\n"
        + " 1:deviceType=urn:schemas-galdevia-org:device:MCU6Treadmill:1\r\n"
        + " 2:UDN=656e2f39-34ae-41b5-8f46-8d958a9ca329\r\n"; } }




		/// <summary>
		/// Turns the cache on before any entry is added. It then registers all three texts under
		/// the same index 0 and DeviceType, so only the description type tells the three entries
		/// apart.
		/// </summary>
		public static void InitDescriptions()
		{
			//* Activate cache for descriptions
			DescriptionCache.GetInstance.UseCache = true;


			//* List of all derscription for embedded device
			DescriptionCache.GetInstance.AddDescription(Description.DescriptionTypes.RootDescription, 0, DeviceType, RootDescription);
			DescriptionCache.GetInstance.AddDescription(Description.DescriptionTypes.DeviceDescription, 0, DeviceType, DeviceDescription);
			// The service text is stored under the device type key, not under the service type
			// urn:schemas-galdevia-org:service:BasicControl:1 that it describes.
			DescriptionCache.GetInstance.AddDescription(Description.DescriptionTypes.ServiceDescription, 0, DeviceType, BasicControlServiceDescription);
		}

        /// <summary>
        /// Repeats the root device's index, type and UDN, then adds identity fields; modelName
        /// through EPC carry empty values. serviceList at index 12 has an empty value, and its
        /// one-space children describe the single BasicControl service. That service's type, id and
        /// UTV reappear as entries 1 to 3 of BasicControlServiceDescription.
        /// </summary>
        internal static string DeviceDescription { get { return "0:X_DeviceIndex=0\r\n"
        + "1:deviceType=urn:schemas-galdevia-org:device:MCU6Treadmill:1\r\n"
        + "2:UDN=656e2f39-34ae-41b5-8f46-8d958a9ca329\r\n"
        + "3:friendlyName=Treadmill\r\n"
        + "4:manufacturer=Example Treadmills\r\n"
        + "5:manufacturerURL=www.example-treadmills.example\r\n"
        + "6:modelName=\r\n"
        + "7:modelNumber=\r\n"
        + "8:modelDescription=\r\n"
        + "9:modelURL=\r\n"
        + "10:serialNumber=\r\n"
        + "11:EPC=\r\n"
        + "12:serviceList=\r\n"
        + " 0:X_ServiceIndex=0\r\n"
        + " 1:serviceType=urn:schemas-galdevia-org:service:BasicControl:1\r\n"
        + " 2:serviceId=urn:schemas-galdevia-org:serviceId:BasicControl\r\n"
        + " 3:UTV=fcd28925-0ee9-46f8-91f3-13a1f7dbcca4\r\n"; } }


        /// <summary>
        /// Keys are left empty, so entries are told apart only by index and indentation. Top-level
        /// entry 6 holds the actions and entry 7 the state variables. Each action opens with its
        /// index, 0 to 20, and its name. An action with arguments adds a 2 entry whose two-space
        /// children give each argument's index, name, direction at 2 and data type at 5; for
        /// example, SetSpeed takes Speed and Acceleration, both in and r8. ResetFailsafe,
        /// HoldSpeed, HoldElevation, Start, Stop and ResetCounterValues have no 2 entry. Each state
        /// variable lists its index, name, type at 2 and EQ at 4.
        /// </summary>
        internal static string BasicControlServiceDescription { get { return "0:=0\r\n"
        + "1:=urn:schemas-galdevia-org:service:BasicControl:1\r\n"
        + "2:=urn:schemas-galdevia-org:serviceId:BasicControl\r\n"
        + "3:=fcd28925-0ee9-46f8-91f3-13a1f7dbcca4\r\n"
        + "4:=1\r\n"
        + "5:=1\r\n"
        + "6:=\r\n"
        + " 0:=0\r\n"
        + " 1:=GetDeviceInformation\r\n"
        + " 2:=\r\n"
        + "  0:=0\r\n"
        + "  1:=DeviceType\r\n"
        + "  2:=out\r\n"
        + "  5:=string\r\n"
        + "  0:= 1\r\n"
        + "  1:=Variant\r\n"
        + "  2:=out\r\n"
        + "  5:=ui1\r\n"
        + "  0:=2\r\n"
        + "  1:=SerialNumber\r\n"
        + "  2:=out\r\n"
        + "  5:=string\r\n"
        + "  0:=3\r\n"
        + "  1:=FirmwareVersion\r\n"
        + "  2:=out\r\n"
        + "  5:=string\r\n"
        + " 0:=1\r\n"
        + " 1:=SetEventMask\r\n"
        + " 2:=\r\n"
        + "  0:=0\r\n"
        + "  1:=EventMask\r\n"
        + "  2:=in\r\n"
        + "  5:=string\r\n"
        + " 0:=2\r\n"
        + " 1:=RequestControl\r\n"
        + " 2:=\r\n"
        + "  0:=0\r\n"
        + "  1:=Message\r\n"
        + "  2:=in\r\n"
        + "  5:=string\r\n"
        + " 0:=3\r\n"
        + " 1:=ResetFailsafe\r\n"
        + " 0:=4\r\n"
        + " 1:=SetSpeed\r\n"
        + " 2:=\r\n"
        + "  0:=0\r\n"
        + "  1:=Speed\r\n"
        + "  2:=in\r\n"
        + "  5:=r8\r\n"
        + "  0:=1\r\n"
        + "  1:=Acceleration\r\n"
        + "  2:=in\r\n"
        + "  5:=r8\r\n"
        + " 0:=5\r\n"
        + " 1:=GetSpeedRange\r\n"
        + " 2:=\r\n"
        + "  0:=0\r\n"
        + "  1:=MinimalSpeed\r\n"
        + "  2:=out\r\n"
        + "  5:=r8\r\n"
        + "  0:=1\r\n"
        + "  1:=MaximalSpeed\r\n"
        + "  2:=out\r\n"
        + "  5:=r8\r\n"
        + " 0:=6\r\n"
        + " 1:=GetAccelDecelRange\r\n"
        + " 2:=\r\n"
        + "  0:=0\r\n"
        + "  1:=MinAcceleration\r\n"
        + "  2:=out\r\n"
        + "  5:=r8\r\n"
        + "  0:=1\r\n"
        + "  1:=MaxAcceleration\r\n"
        + "  2:=out\r\n"
        + "  5:=r8\r\n"
        + " 0:=7\r\n"
        + " 1:=HoldSpeed\r\n"
        + " 0:=8\r\n"
        + " 1:=SetElevation\r\n"
        + " 2:=\r\n"
        + "  0:=0\r\n"
        + "  1:=Elevation\r\n"
        + "  2:=in\r\n"
        + "  5:=r8\r\n"
        + " 0:=9\r\n"
        + " 1:=GetElevationRange\r\n"
        + " 2:=\r\n"
        + "  0:=0\r\n"
        + "  1:=MinimalElevation\r\n"
        + "  2:=out\r\n"
        + "  5:=r8\r\n"
        + "  0:=1\r\n"
        + "  1:=MaximalElevation\r\n"
        + "  2:=out\r\n"
        + "  5:=r8\r\n"
        + " 0:=10\r\n"
        + " 1:=HoldElevation\r\n"
        + " 0:=11\r\n"
        + " 1:=SetPower\r\n"
        + " 2:=\r\n"
        + "  0:=0\r\n"
        + "  1:=Power\r\n"
        + "  2:=in\r\n"
        + "  5:=i4\r\n"
        + " 0:=12\r\n"
        + " 1:=Start\r\n"
        + " 0:=13\r\n"
        + " 1:=Stop\r\n"
        + " 0:=14\r\n"
        + " 1:=SetPersonData\r\n"
        + " 2:=\r\n"
        + "  0:=0\r\n"
        + "  1:=Gender\r\n"
        + "  2:=in\r\n"
        + "  5:=char\r\n"
        + "  0:=1\r\n"
        + "  1:=Age\r\n"
        + "  2:=in\r\n"
        + "  5:=i4\r\n"
        + "  0:=2\r\n"
        + "  1:=Height\r\n"
        + "  2:=in\r\n"
        + "  5:=i4\r\n"
        + "  0:=3\r\n"
        + "  1:=Weight\r\n"
        + "  2:=in\r\n"
        + "  5:=r8\r\n"
        + " 0:=15\r\n"
        + " 1:=ResetCounterValues\r\n"
        + " 0:=16\r\n"
        + " 1:=SetTorque\r\n"
        + " 2:=\r\n"
        + "  0:=0\r\n"
        + "  1:=Torque\r\n"
        + "  2:=in\r\n"
        + "  5:=r8\r\n"
        + " 0:=17\r\n"
        + " 1:=SetCadence\r\n"
        + " 2:=\r\n"
        + "  0:=0\r\n"
        + "  1:=Cadence\r\n"
        + "  2:=in\r\n"
        + "  5:=i4\r\n"
        + " 0:=18\r\n"
        + " 1:=SetElevationWithSpeed\r\n"
        + " 2:=\r\n"
        + "  0:=0\r\n"
        + "  1:=Elevation\r\n"
        + "  2:=in\r\n"
        + "  5:=r8\r\n"
        + "  0:=1\r\n"
        + "  1:=ElevationSpeed\r\n"
        + "  2:=in\r\n"
        + "  5:=r8\r\n"
        + " 0:=19\r\n"
        + " 1:=Beep\r\n"
        + " 2:=\r\n"
        + "  0:=0\r\n"
        + "  1:=Duration\r\n"
        + "  2:=in\r\n"
        + "  5:=ui1\r\n"
        + " 0:=20\r\n"
        + " 1:=GetPersonData\r\n"
        + " 2:=\r\n"
        + "  0:=0\r\n"
        + "  1:=Gender\r\n"
        + "  2:=out\r\n"
        + "  5:=char\r\n"
        + "  0:=1\r\n"
        + "  1:=Age\r\n"
        + "  2:=out\r\n"
        + "  5:=i4\r\n"
        + "  0:=2\r\n"
        + "  1:=Height\r\n"
        + "  2:=out\r\n"
        + "  5:=i4\r\n"
        + "  0:=3\r\n"
        + "  1:=Weight\r\n"
        + "  2:=out\r\n"
        + "  5:=r8\r\n"
        + "7:=\r\n"
        + " 0:=0\r\n"
        + " 1:=ControlStatus\r\n"
        + " 2:=ui1\r\n"
        + " 4:=EQ\r\n"
        + " 0:=1\r\n"
        + " 1:=ControlAllowed\r\n"
        + " 2:=ui1\r\n"
        + " 4:=EQ\r\n"
        + " 0:=2\r\n"
        + " 1:=ActualSpeed\r\n"
        + " 2:=r8\r\n"
        + " 4:=EQ\r\n"
        + " 0:=3\r\n"
        + " 1:=TargetSpeed\r\n"
        + " 2:=r8\r\n"
        + " 4:=EQ\r\n"
        + " 0:=4\r\n"
        + " 1:=ActualElevation\r\n"
        + " 2:=r8\r\n"
        + " 4:=EQ\r\n"
        + " 0:=5\r\n"
        + " 1:=TargetElevation\r\n"
        + " 2:=r8\r\n"
        + " 4:=EQ\r\n"
        + " 0:=6\r\n"
        + " 1:=ActualPower\r\n"
        + " 2:=i4\r\n"
        + " 4:=EQ\r\n"
        + " 0:=7\r\n"
        + " 1:=TargetPower\r\n"
        + " 2:=i4\r\n"
        + " 4:=EQ\r\n"
        + " 0:=8\r\n"
        + " 1:=EnergyConsumption\r\n"
        + " 2:=r8\r\n"
        + " 4:=EQ\r\n"
        + " 0:=9\r\n"
        + " 1:=MET\r\n"
        + " 2:=r8\r\n"
        + " 4:=EQ\r\n"
        + " 0:=10\r\n"
        + " 1:=Time\r\n"
        + " 2:=i4\r\n"
        + " 4:=EQ\r\n"
        + " 0:=11\r\n"
        + " 1:=Distance\r\n"
        + " 2:=r8\r\n"
        + " 4:=EQ\r\n"
        + " 0:=12\r\n"
        + " 1:=ActualCadence\r\n"
        + " 2:=i4\r\n"
        + " 4:=EQ\r\n"
        + " 0:=13\r\n"
        + " 1:=Height\r\n"
        + " 2:=r8\r\n"
        + " 4:=EQ\r\n"
        + " 0:=14\r\n"
        + " 1:=HeartRate\r\n"
        + " 2:=ui4\r\n"
        + " 4:=EQ\r\n"
        + " 0:=15\r\n"
        + " 1:=RRInterval\r\n"
        + " 2:=ui4\r\n"
        + " 4:=EQ\r\n"
        + " 0:=16\r\n"
        + " 1:=Errors\r\n"
        + " 2:=string\r\n"
        + " 4:=EQ\r\n"
        + " 0:=18\r\n"
        + " 1:=ActualTorque\r\n"
        + " 2:=r8\r\n"
        + " 4:=EQ\r\n"
        + " 0:=19\r\n"
        + " 1:=TargetTorque\r\n"
        + " 2:=r8\r\n"
        + " 4:=EQ\r\n"
        + " 0:=20\r\n"
        + " 1:=StepHeight\r\n"
        + " 2:=i4\r\n"
        + " 4:=EQ\r\n"
        + " 0:=21\r\n"
        + " 1:=TargetCadence\r\n"
        + " 2:=i4\r\n"
        + " 4:=EQ\r\n"; } }


		/// <summary>
		/// Device type used as the cache key in InitDescriptions; it must stay equal to the
		/// deviceType lines in RootDescription and DeviceDescription. It is a writable static
		/// field, not a constant, so the cache receives whatever value it holds when
		/// InitDescriptions runs.
		/// </summary>
		internal static string DeviceType = "urn:schemas-galdevia-org:device:MCU6Treadmill:1";
	}
}
