/*
 * Wraps one connected device service, whose type identifier must name BasicControl and end in a
 * number of at least 1, and exposes it through typed methods, properties and events. Each action
 * method packs its arguments into a dictionary keyed by argument name, calls
 * MyService.InvokeAction and unpacks the named results. Each property asks MyService.QueryVariable
 * on every read. Change events are registered with MyService only while they have handlers: the
 * first handler for a variable registers TORVIMEXServiceCallback for that name, and removing the
 * last handler unregisters it. The callback caches the latest value per name in MyVariableValues,
 * and that cached value is replayed to handlers that join later; both dictionaries are guarded by
 * LockSubscribedToServiceEvents.
 */
#pragma warning disable 1591

namespace TORVIMEX.schemas_galdevia_org.service {
    
    
    /// <summary>
    /// Local service object fro:
    /// urn:schemas-galdevia-org:service:BasicControl:1
    /// </summary>
    public class BasicControlService : ISBasicControlService, CodeGenerator.IServiceObjectV4 {
        
        /// <summary>
        /// The service every action, property read and event registration goes through. It is
        /// assigned once, at the end of the constructor, and TORVIMEXServiceCallback compares
        /// incoming notifications against it with Equals.
        /// </summary>
        private TORVIMEX.Level2.IService MyService;

		/// <summary>
		/// One multicast handler list per eventable variable, from here down to
		/// EventStorageTargetCadence. Each stays null until its event gets a handler, is changed
		/// only inside its event accessors under the matching per-variable lock, and is invoked by
		/// TORVIMEXServiceCallback with the value cast to that variable's type.
		/// </summary>
		private OnChangeBasicRemoteServiceControlStatus EventStorageControlStatus;

		private OnChangeBasicRemoteServiceControlAllowed EventStorageControlAllowed;

		private OnChangeBasicRemoteServiceActualSpeed EventStorageActualSpeed;

		private OnChangeBasicRemoteServiceTargetSpeed EventStorageTargetSpeed;

		private OnChangeBasicRemoteServiceActualElevation EventStorageActualElevation;

		private OnChangeBasicRemoteServiceTargetElevation EventStorageTargetElevation;

		private OnChangeBasicRemoteServiceActualPower EventStorageActualPower;

		private OnChangeBasicRemoteServiceTargetPower EventStorageTargetPower;

		private OnChangeBasicRemoteServiceEnergyConsumption EventStorageEnergyConsumption;

		private OnChangeBasicRemoteServiceMET EventStorageMET;

		private OnChangeBasicRemoteServiceTime EventStorageTime;

		private OnChangeBasicRemoteServiceDistance EventStorageDistance;

		private OnChangeBasicRemoteServiceActualCadence EventStorageActualCadence;

		private OnChangeBasicRemoteServiceHeight EventStorageHeight;

		private OnChangeBasicRemoteServiceHeartRate EventStorageHeartRate;

		private OnChangeBasicRemoteServiceRRInterval EventStorageRRInterval;

		private OnChangeBasicRemoteServiceErrors EventStorageErrors;

		private OnChangeBasicRemoteServiceActualTorque EventStorageActualTorque;

		private OnChangeBasicRemoteServiceTargetTorque EventStorageTargetTorque;

		private OnChangeBasicRemoteServiceStepHeight EventStorageStepHeight;

		private OnChangeBasicRemoteServiceTargetCadence EventStorageTargetCadence;

		/// <summary>
		/// Holds, for each of the 21 variable names, whether TORVIMEXServiceCallback is currently
		/// registered with MyService for that name. The constructor seeds every key, so the
		/// accessors can index it directly; indexing a name that was not seeded throws
		/// KeyNotFoundException.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, bool> SubscribedToServiceEvents = new System.Collections.Generic.Dictionary<string, bool>();

		/// <summary>
		/// Guards SubscribedToServiceEvents and MyVariableValues together. The callback takes only
		/// this lock, while each event accessor takes it second, nested inside its own per-variable
		/// lock, so the order is always per-variable lock first, then this one.
		/// </summary>
		private object LockSubscribedToServiceEvents = new object();

		/// <summary>
		/// Latest boxed value the callback received for each variable name, used only to replay a
		/// value to handlers that subscribe while the callback is already registered. Removing
		/// handlers never deletes entries, so a value stays cached after the callback for its name
		/// is unregistered.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, object> MyVariableValues = new System.Collections.Generic.Dictionary<string, object>();

		/// <summary>
		/// From here on there is one lock per event, held for the whole add or remove accessor.
		/// Changing a handler list, reading its subscription flag and registering or unregistering
		/// the callback therefore happen as one step for that variable, while events for different
		/// variables do not wait on each other.
		/// </summary>
		private object lockControlStatus = new object();

		private object lockControlAllowed = new object();

		private object lockActualSpeed = new object();

		private object lockTargetSpeed = new object();

		private object lockActualElevation = new object();

		private object lockTargetElevation = new object();

		private object lockActualPower = new object();

		private object lockTargetPower = new object();

		private object lockEnergyConsumption = new object();

		private object lockMET = new object();

		private object lockTime = new object();

		private object lockDistance = new object();

		private object lockActualCadence = new object();

		private object lockHeight = new object();

		private object lockHeartRate = new object();

		private object lockRRInterval = new object();

		private object lockErrors = new object();

		private object lockActualTorque = new object();

		private object lockTargetTorque = new object();

		private object lockStepHeight = new object();

		private object lockTargetCadence = new object();

        /// <summary>
        /// Constructor
        /// </summary>
        public BasicControlService(TORVIMEX.Level2.IService service) {
			// Every name starts out unsubscribed. These keys must match the strings used by the
			// event accessors and by the callback letter for letter, because all of them look
			// values up by name.
			SubscribedToServiceEvents.Add("ControlStatus", false);
			SubscribedToServiceEvents.Add("ControlAllowed", false);
			SubscribedToServiceEvents.Add("ActualSpeed", false);
			SubscribedToServiceEvents.Add("TargetSpeed", false);
			SubscribedToServiceEvents.Add("ActualElevation", false);
			SubscribedToServiceEvents.Add("TargetElevation", false);
			SubscribedToServiceEvents.Add("ActualPower", false);
			SubscribedToServiceEvents.Add("TargetPower", false);
			SubscribedToServiceEvents.Add("EnergyConsumption", false);
			SubscribedToServiceEvents.Add("MET", false);
			SubscribedToServiceEvents.Add("Time", false);
			SubscribedToServiceEvents.Add("Distance", false);
			SubscribedToServiceEvents.Add("ActualCadence", false);
			SubscribedToServiceEvents.Add("Height", false);
			SubscribedToServiceEvents.Add("HeartRate", false);
			SubscribedToServiceEvents.Add("RRInterval", false);
			SubscribedToServiceEvents.Add("Errors", false);
			SubscribedToServiceEvents.Add("ActualTorque", false);
			SubscribedToServiceEvents.Add("TargetTorque", false);
			SubscribedToServiceEvents.Add("StepHeight", false);
			SubscribedToServiceEvents.Add("TargetCadence", false);
			// The text after the last colon of the identifier must parse as an integer at least
			// this large.
			const int myMinMinorVersion = 1;
			// Compares everything before the last colon with the fixed type name. For example,
			// "urn:schemas-galdevia-org:service:BasicControl:3" passes this check, while
			// "urn:schemas-galdevia-org:service:OtherControl:1" throws. An identifier without any
			// colon makes LastIndexOf return -1, so Substring(0, -1) throws
			// ArgumentOutOfRangeException before the comparison runs.
			if(!service.ServiceTypeIdentifier.Substring(0, service.ServiceTypeIdentifier.LastIndexOf(":")).Equals("urn:schemas-galdevia-org:service:BasicControl")) {
				throw new TORVIMEX.Core.Exception.TORVIMEXException("1062");

			}

			int minorVersion;
			
			// "…:BasicControl:1" parses to 1. A last segment such as "1.2", text, or nothing at
			// all after a trailing colon fails TryParse and is rejected with the same exception as
			// a wrong type name.
			if(!int.TryParse(service.ServiceTypeIdentifier.Substring(service.ServiceTypeIdentifier.LastIndexOf(":")+1), out minorVersion)) {
				throw new TORVIMEX.Core.Exception.TORVIMEXException("1062");

			}

			// A parsed value of 0 or a negative number is below the minimum and is rejected; 1 and
			// every higher value are accepted, so newer versions of the service are taken as well.
			if(myMinMinorVersion > minorVersion) {
				throw new TORVIMEX.Core.Exception.TORVIMEXException("1062");

			}

			// Reached only when all three checks pass. Any failure throws out of the constructor,
			// so no instance is created for an unsuitable service.
			MyService = service;

		}

		/// <summary>
		/// The single method registered with MyService for every subscribed variable name. The
		/// service passes itself, the variable name and the new boxed value.
		/// </summary>
		private void TORVIMEXServiceCallback(TORVIMEX.Level2.IService service, string varName, object value) {
			// Notifications from any service other than the wrapped one are dropped before they
			// touch the cache or any handler.
			if(!service.Equals(MyService)) {
				return;

			}

			// The old entry is removed and the new one added under the shared lock. Event
			// accessors read the cache under the same lock, so they see either the old value or
			// the new one, never the gap between the two steps.
			lock(LockSubscribedToServiceEvents) {
				if(MyVariableValues.ContainsKey(varName)) {
					MyVariableValues.Remove(varName);

				}

				MyVariableValues.Add(varName, value);

			}

			// Only the branch whose name equals varName fires. A name not listed here is still
			// cached but raises nothing, and a name with no handlers is cached silently. Handlers
			// run after the shared lock is released. An exception thrown by a handler stops the
			// remaining handlers in that list and propagates out of this method.
			if(varName.Equals("ControlStatus") && EventStorageControlStatus != null) {
				// ControlStatus and ControlAllowed are unboxed as byte. Unboxing needs the exact
				// boxed type, so if the service reports, say, a boxed int here, an
				// InvalidCastException is thrown instead of a conversion.
				EventStorageControlStatus((byte) value);

			}

			if(varName.Equals("ControlAllowed") && EventStorageControlAllowed != null) {
				EventStorageControlAllowed((byte) value);

			}

			// Speed, elevation, energy, MET, distance, height and torque variables are unboxed as
			// double.
			if(varName.Equals("ActualSpeed") && EventStorageActualSpeed != null) {
				EventStorageActualSpeed((double) value);

			}

			if(varName.Equals("TargetSpeed") && EventStorageTargetSpeed != null) {
				EventStorageTargetSpeed((double) value);

			}

			if(varName.Equals("ActualElevation") && EventStorageActualElevation != null) {
				EventStorageActualElevation((double) value);

			}

			if(varName.Equals("TargetElevation") && EventStorageTargetElevation != null) {
				EventStorageTargetElevation((double) value);

			}

			// Power, Time, both cadence variables and StepHeight are unboxed as int; a boxed long
			// or double would throw InvalidCastException.
			if(varName.Equals("ActualPower") && EventStorageActualPower != null) {
				EventStorageActualPower((int) value);

			}

			if(varName.Equals("TargetPower") && EventStorageTargetPower != null) {
				EventStorageTargetPower((int) value);

			}

			if(varName.Equals("EnergyConsumption") && EventStorageEnergyConsumption != null) {
				EventStorageEnergyConsumption((double) value);

			}

			if(varName.Equals("MET") && EventStorageMET != null) {
				EventStorageMET((double) value);

			}

			if(varName.Equals("Time") && EventStorageTime != null) {
				EventStorageTime((int) value);

			}

			if(varName.Equals("Distance") && EventStorageDistance != null) {
				EventStorageDistance((double) value);

			}

			if(varName.Equals("ActualCadence") && EventStorageActualCadence != null) {
				EventStorageActualCadence((int) value);

			}

			if(varName.Equals("Height") && EventStorageHeight != null) {
				EventStorageHeight((double) value);

			}

			// HeartRate and RRInterval are unboxed as uint, so a boxed int throws even when its
			// value is non-negative.
			if(varName.Equals("HeartRate") && EventStorageHeartRate != null) {
				EventStorageHeartRate((uint) value);

			}

			if(varName.Equals("RRInterval") && EventStorageRRInterval != null) {
				EventStorageRRInterval((uint) value);

			}

			// Errors is a reference cast to string, so a null value passes the cast and handlers
			// receive null.
			if(varName.Equals("Errors") && EventStorageErrors != null) {
				EventStorageErrors((string) value);

			}

			if(varName.Equals("ActualTorque") && EventStorageActualTorque != null) {
				EventStorageActualTorque((double) value);

			}

			if(varName.Equals("TargetTorque") && EventStorageTargetTorque != null) {
				EventStorageTargetTorque((double) value);

			}

			if(varName.Equals("StepHeight") && EventStorageStepHeight != null) {
				EventStorageStepHeight((int) value);

			}

			if(varName.Equals("TargetCadence") && EventStorageTargetCadence != null) {
				EventStorageTargetCadence((int) value);

			}

		}

        /// <summary>
        /// Get the generated ServiceType fro:
        /// urn:schemas-galdevia-org:service:BasicControl:1
        /// </summary>
        public static string CodeGeneratorServiceType {
            get {
                // Fixed identifier this wrapper was built against, independent of the connected
                // service. ServiceType returns the identifier the service actually reported, which
                // may end in a higher number.
                return "urn:schemas-galdevia-org:service:BasicControl:1";
            }
        }
        
        /// <summary>
        /// Get the service type.
        /// </summary>
        public string ServiceType {
            get {
                // Read from the connected service on each call, so it returns the exact identifier
                // the constructor accepted, for example one ending in ":2".
                return MyService.ServiceTypeIdentifier;
            }
        }
        
        /// <summary>
        /// Get the service ID.
        /// </summary>
        public string ServiceId {
            get {
                // Passed through from the service; this object keeps no identifier of its own.
                return MyService.Id;
            }
        }
        
        /// <summary>
        /// Check the service type:
        /// </summary>
        /// <param name="serviceType">Fully qualified service type identifier which must be matched.</param>
        /// <returns>true if matched, false if not</returns>
        /// <remarks>The last segment of the service type identifier (version number) is not compared.</remarks>
        public bool IsServiceOfType(string serviceType) {
            // An empty argument returns false. A null argument throws NullReferenceException when
            // Length is read.
            if(serviceType.Length < 1) {
                return false;

            }
			// The last colon separates the version segment, which is ignored in the comparison.
			int lastColon = serviceType.LastIndexOf(":");

			// An argument with no colon has no version segment to strip and never matches.
			if (lastColon < 0) {
                    return false;

            }

			// Everything up to the last colon, without the colon itself.
			string serviceTypeWithoutVersion = serviceType.Substring(0, lastColon);

			// Re-appending the colon means only whole segments match. With a connected identifier
			// "urn:schemas-galdevia-org:service:BasicControl:1", the argument
			// "urn:schemas-galdevia-org:service:BasicControl:7" reduces to
			// "urn:schemas-galdevia-org:service:BasicControl:" and returns true. The argument
			// "urn:schemas-galdevia-org:service:Basic:1" reduces to
			// "urn:schemas-galdevia-org:service:Basic:", which is not a prefix, so it returns
			// false.
			return MyService.ServiceTypeIdentifier.StartsWith(serviceTypeWithoutVersion + ":");

        }
        
        /// <summary>
        /// Initiate loading of the service configuration from the device.
        /// </summary>
        /// <exception cref="System.NullReferenceException">NullReferenceException will be thrown if the service object is not connected to a device</exception>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void LoadService() {
            
			if(MyService == null) {
				throw new System.NullReferenceException("You must first connect to a device!");

			}



			// Loading is delegated entirely to the service; ServiceLoaded reads that same
			// service's flag.
			MyService.LoadService();

        }
		
		/// <summary>
		/// Indicate if the device service description has been loaded from the device.
		/// </summary>
		/// <exception cref="System.NullReferenceException">NullReferenceException will be thrown if the service object is not connected to a device</exception>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
		public bool ServiceLoaded {
			get {
				if(MyService == null) {
					throw new System.NullReferenceException("You must first connect to a device!");

				}

				// This object keeps no loaded state of its own and returns whatever the service
				// reports.
				return MyService.ServiceLoaded;

			}
		}

        /// <summary>
        /// Get the major version number of the device service.
        /// Set by generator
        /// </summary>
        public int MajorVersion {
            get {
                // A fixed value that is not read from MyService, so it stays 1 even when the
                // constructor accepted an identifier ending in a higher number.
                return 1;
            }
        }
        
        /// <summary>
        /// Get the minor version number of the device service.
        /// Set by generator
        /// </summary>
        public int MinorVersion {
            get {
                // Also fixed at 1, whatever number the connected identifier ends in.
                return 1;
            }
        }
        
        /// <summary>
        /// Action for:
        /// GetDeviceInformation
        /// </summary>
        /// <param name="DeviceType">Argument:DeviceType</param>
        /// <param name="SerialNumber">Argument:SerialNumber</param>
        /// <param name="FirmwareVersion">Argument:FirmwareVersion</param>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void GetDeviceInformation(ref string DeviceType, ref string SerialNumber, ref string FirmwareVersion) {
            // The action pattern used by every method below: Parameters1 carries inputs keyed by
            // argument name, and Parameters2 starts empty and is passed by ref so InvokeAction can
            // fill or replace it. The values the caller passes in through the ref parameters are
            // never read; they are only overwritten with results.
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            
            // This action takes no inputs, so Parameters1 stays empty.
            MyService.InvokeAction("GetDeviceInformation", Parameters1, ref Parameters2);
            
            // Results are checked and assigned one at a time. If SerialNumber is missing,
            // DeviceType has already been overwritten when the System.Exception is thrown, so the
            // caller can be left with a partly updated set of values.
            if(!Parameters2.ContainsKey("DeviceType")) {
                throw new System.Exception("An out argument couldn\'t be mapped, action was: GetDeviceInformation, Argument: DeviceType");
            }
            // This is a reference cast, so the service must store a string, or null, under this
            // name. Any other type throws InvalidCastException.
            DeviceType = ((string)(Parameters2["DeviceType"]));
            if(!Parameters2.ContainsKey("SerialNumber")) {
                throw new System.Exception("An out argument couldn\'t be mapped, action was: GetDeviceInformation, Argument: SerialNumber");
            }
            SerialNumber = ((string)(Parameters2["SerialNumber"]));
            if(!Parameters2.ContainsKey("FirmwareVersion")) {
                throw new System.Exception("An out argument couldn\'t be mapped, action was: GetDeviceInformation, Argument: FirmwareVersion");
            }
            FirmwareVersion = ((string)(Parameters2["FirmwareVersion"]));
        }
        
        /// <summary>
        /// Action for:
        /// SetEventMask
        /// </summary>
        /// <param name="EventMask">Argument:EventMask</param>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void SetEventMask(string EventMask) {
            // This action returns nothing, so anything the service writes into Parameters2 is
            // discarded.
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            // The mask string is forwarded unchanged. It does not alter SubscribedToServiceEvents,
            // so which callbacks this object has registered is controlled only by the event
            // accessors.
            Parameters1.Add("EventMask", EventMask);
            MyService.InvokeAction("SetEventMask", Parameters1, ref Parameters2);
        }
        
        /// <summary>
        /// Action for:
        /// RequestControl
        /// </summary>
        /// <param name="Message">Argument:Message</param>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void RequestControl(string Message) {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            // The message is forwarded as given, and a null message is added to the dictionary as
            // a null value. Whether control was actually granted is not returned here; it can be
            // watched through ControlStatus and ControlAllowed.
            Parameters1.Add("Message", Message);
            MyService.InvokeAction("RequestControl", Parameters1, ref Parameters2);
        }
        
        /// <summary>
        /// Action for:
        /// ResetFailsafe
        /// </summary>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void ResetFailsafe() {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            // Takes no inputs and ignores any results.
            MyService.InvokeAction("ResetFailsafe", Parameters1, ref Parameters2);
        }
        
        /// <summary>
        /// Action for:
        /// SetSpeed
        /// </summary>
        /// <param name="Speed">Argument:Speed</param>
        /// <param name="Acceleration">Argument:Acceleration</param>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void SetSpeed(double Speed, double Acceleration) {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            // Both values are boxed as double under these exact names. They are not checked
            // against GetSpeedRange or GetAccelDecelRange; any limits are left to the service.
            Parameters1.Add("Speed", Speed);
            Parameters1.Add("Acceleration", Acceleration);
            MyService.InvokeAction("SetSpeed", Parameters1, ref Parameters2);
        }
        
        /// <summary>
        /// Action for:
        /// GetSpeedRange
        /// </summary>
        /// <param name="MinimalSpeed">Argument:MinimalSpeed</param>
        /// <param name="MaximalSpeed">Argument:MaximalSpeed</param>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void GetSpeedRange(ref double MinimalSpeed, ref double MaximalSpeed) {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            
            // Returns the range through the two ref parameters, using the same check-then-cast
            // steps as GetDeviceInformation.
            MyService.InvokeAction("GetSpeedRange", Parameters1, ref Parameters2);
            
            if(!Parameters2.ContainsKey("MinimalSpeed")) {
                throw new System.Exception("An out argument couldn\'t be mapped, action was: GetSpeedRange, Argument: MinimalSpeed");
            }
            // This is an unboxing cast, so the service must return a boxed double; a boxed float
            // or int throws InvalidCastException. MinimalSpeed is already written when a missing
            // MaximalSpeed causes the throw.
            MinimalSpeed = ((double)(Parameters2["MinimalSpeed"]));
            if(!Parameters2.ContainsKey("MaximalSpeed")) {
                throw new System.Exception("An out argument couldn\'t be mapped, action was: GetSpeedRange, Argument: MaximalSpeed");
            }
            MaximalSpeed = ((double)(Parameters2["MaximalSpeed"]));
        }
        
        /// <summary>
        /// Action for:
        /// GetAccelDecelRange
        /// </summary>
        /// <param name="MinAcceleration">Argument:MinAcceleration</param>
        /// <param name="MaxAcceleration">Argument:MaxAcceleration</param>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void GetAccelDecelRange(ref double MinAcceleration, ref double MaxAcceleration) {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            
            // Same pattern. MinAcceleration is written before MaxAcceleration is checked, so a
            // missing MaxAcceleration still leaves MinAcceleration updated.
            MyService.InvokeAction("GetAccelDecelRange", Parameters1, ref Parameters2);
            
            if(!Parameters2.ContainsKey("MinAcceleration")) {
                throw new System.Exception("An out argument couldn\'t be mapped, action was: GetAccelDecelRange, Argument: MinAcceleration");
            }
            MinAcceleration = ((double)(Parameters2["MinAcceleration"]));
            if(!Parameters2.ContainsKey("MaxAcceleration")) {
                throw new System.Exception("An out argument couldn\'t be mapped, action was: GetAccelDecelRange, Argument: MaxAcceleration");
            }
            MaxAcceleration = ((double)(Parameters2["MaxAcceleration"]));
        }
        
        /// <summary>
        /// Action for:
        /// HoldSpeed
        /// </summary>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void HoldSpeed() {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            // Takes no inputs; the device's response, if any, is discarded.
            MyService.InvokeAction("HoldSpeed", Parameters1, ref Parameters2);
        }
        
        /// <summary>
        /// Action for:
        /// SetElevation
        /// </summary>
        /// <param name="Elevation">Argument:Elevation</param>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void SetElevation(double Elevation) {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            // The elevation is passed as a boxed double and is not checked against
            // GetElevationRange here.
            Parameters1.Add("Elevation", Elevation);
            MyService.InvokeAction("SetElevation", Parameters1, ref Parameters2);
        }
        
        /// <summary>
        /// Action for:
        /// GetElevationRange
        /// </summary>
        /// <param name="MinimalElevation">Argument:MinimalElevation</param>
        /// <param name="MaximalElevation">Argument:MaximalElevation</param>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void GetElevationRange(ref double MinimalElevation, ref double MaximalElevation) {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            
            // Both results must be boxed doubles; missing keys throw in order, minimum first.
            MyService.InvokeAction("GetElevationRange", Parameters1, ref Parameters2);
            
            if(!Parameters2.ContainsKey("MinimalElevation")) {
                throw new System.Exception("An out argument couldn\'t be mapped, action was: GetElevationRange, Argument: MinimalElevation");
            }
            MinimalElevation = ((double)(Parameters2["MinimalElevation"]));
            if(!Parameters2.ContainsKey("MaximalElevation")) {
                throw new System.Exception("An out argument couldn\'t be mapped, action was: GetElevationRange, Argument: MaximalElevation");
            }
            MaximalElevation = ((double)(Parameters2["MaximalElevation"]));
        }
        
        /// <summary>
        /// Action for:
        /// HoldElevation
        /// </summary>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void HoldElevation() {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            // No inputs and no results are used.
            MyService.InvokeAction("HoldElevation", Parameters1, ref Parameters2);
        }
        
        /// <summary>
        /// Action for:
        /// SetPower
        /// </summary>
        /// <param name="Power">Argument:Power</param>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void SetPower(int Power) {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            // Boxed as int under the name "Power", matching the int type used by the TargetPower
            // property and event.
            Parameters1.Add("Power", Power);
            MyService.InvokeAction("SetPower", Parameters1, ref Parameters2);
        }
        
        /// <summary>
        /// Action for:
        /// Start
        /// </summary>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void Start() {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            // No inputs; once the service has handled Start, progress can be followed through the
            // change events.
            MyService.InvokeAction("Start", Parameters1, ref Parameters2);
        }
        
        /// <summary>
        /// Action for:
        /// Stop
        /// </summary>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void Stop() {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            // No inputs and no results are used.
            MyService.InvokeAction("Stop", Parameters1, ref Parameters2);
        }
        
        /// <summary>
        /// Action for:
        /// GetPersonData
        /// </summary>
        /// <param name="Gender">Argument:Gender</param>
        /// <param name="Age">Argument:Age</param>
        /// <param name="Height">Argument:Height</param>
        /// <param name="Weight">Argument:Weight</param>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void GetPersonData(ref char Gender, ref int Age, ref int Height, ref double Weight) {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            
            // The four results are read in the order Gender, Age, Height, Weight. A missing key
            // partway through leaves the earlier ref arguments already overwritten. Gender must
            // arrive as a boxed char, not a one-letter string, or the unboxing cast throws.
            MyService.InvokeAction("GetPersonData", Parameters1, ref Parameters2);
            
			if(!Parameters2.ContainsKey("Gender")) {
				throw new System.Exception("An out argument couldn\'t be mapped, action was: GetPersonData, Argument: Gender");
			}
			Gender = ((char)(Parameters2["Gender"]));
			if(!Parameters2.ContainsKey("Age")) {
				throw new System.Exception("An out argument couldn\'t be mapped, action was: GetPersonData, Argument: Age");
			}
			Age = ((int)(Parameters2["Age"]));
			if(!Parameters2.ContainsKey("Height")) {
				throw new System.Exception("An out argument couldn\'t be mapped, action was: GetPersonData, Argument: Height");
			}
			Height = ((int)(Parameters2["Height"]));
			if(!Parameters2.ContainsKey("Weight")) {
				throw new System.Exception("An out argument couldn\'t be mapped, action was: GetPersonData, Argument: Weight");
			}
			Weight = ((double)(Parameters2["Weight"]));
        }
        
        /// <summary>
        /// Action for:
        /// SetPersonData
        /// </summary>
        /// <param name="Gender">Argument:Gender</param>
        /// <param name="Age">Argument:Age</param>
        /// <param name="Height">Argument:Height</param>
        /// <param name="Weight">Argument:Weight</param>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void SetPersonData(char Gender, int Age, int Height, double Weight) {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            // Uses the same names and types that GetPersonData reads back: char, int, int and
            // double.
            Parameters1.Add("Gender", Gender);
            Parameters1.Add("Age", Age);
            Parameters1.Add("Height", Height);
            Parameters1.Add("Weight", Weight);
            MyService.InvokeAction("SetPersonData", Parameters1, ref Parameters2);
        }
        
        /// <summary>
        /// Action for:
        /// ResetCounterValues
        /// </summary>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void ResetCounterValues() {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            // No inputs; any results are discarded.
            MyService.InvokeAction("ResetCounterValues", Parameters1, ref Parameters2);
        }
        
        /// <summary>
        /// Action for:
        /// SetTorque
        /// </summary>
        /// <param name="Torque">Argument:Torque</param>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void SetTorque(double Torque) {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            // Boxed as double, matching the double type of the torque variables.
            Parameters1.Add("Torque", Torque);
            MyService.InvokeAction("SetTorque", Parameters1, ref Parameters2);
        }
        
        /// <summary>
        /// Action for:
        /// SetCadence
        /// </summary>
        /// <param name="Cadence">Argument:Cadence</param>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void SetCadence(int Cadence) {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            // Boxed as int, matching the ActualCadence and TargetCadence variables.
            Parameters1.Add("Cadence", Cadence);
            MyService.InvokeAction("SetCadence", Parameters1, ref Parameters2);
        }
        
        /// <summary>
        /// Action for:
        /// SetElevationWithSpeed
        /// </summary>
        /// <param name="Elevation">Argument:Elevation</param>
        /// <param name="ElevationSpeed">Argument:ElevationSpeed</param>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void SetElevationWithSpeed(double Elevation, double ElevationSpeed) {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            // Both values are boxed as double. The "Elevation" key is the same name SetElevation
            // uses, with the added ElevationSpeed argument.
            Parameters1.Add("Elevation", Elevation);
            Parameters1.Add("ElevationSpeed", ElevationSpeed);
            MyService.InvokeAction("SetElevationWithSpeed", Parameters1, ref Parameters2);
        }
        
        /// <summary>
        /// Action for:
        /// Beep
        /// </summary>
        /// <param name="Duration">Argument:Duration</param>
        /// <exception cref="TORVIMEX.Core.Exception.TORVIMEXException">TORVIMEXException is thrown for errors occuring at runtime.</exception>
        public void Beep(byte Duration) {
            System.Collections.Generic.Dictionary<string,object> Parameters1 = new System.Collections.Generic.Dictionary<string,object>();
            System.Collections.Generic.Dictionary<string,object> Parameters2 = new System.Collections.Generic.Dictionary<string,object>();
            // Because the parameter is a byte, only durations from 0 to 255 can be passed.
            Parameters1.Add("Duration", Duration);
            MyService.InvokeAction("Beep", Parameters1, ref Parameters2);
        }
        
        /// <summary>
        /// Eventable variable for:
        /// ControlStatus
        /// </summary>
        public byte ControlStatus {
            get {
                // Every property read goes to the service rather than to MyVariableValues. It
                // works without any event subscription and can differ from the last value
                // delivered to handlers. The unboxing cast needs a boxed byte; a null result
                // throws NullReferenceException.
                return ((byte)(MyService.QueryVariable("ControlStatus")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// ControlAllowed
        /// </summary>
        public byte ControlAllowed {
            get {
                return ((byte)(MyService.QueryVariable("ControlAllowed")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// ActualSpeed
        /// </summary>
        public double ActualSpeed {
            get {
                // Unboxed as double; a differently boxed numeric type throws InvalidCastException.
                return ((double)(MyService.QueryVariable("ActualSpeed")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// TargetSpeed
        /// </summary>
        public double TargetSpeed {
            get {
                return ((double)(MyService.QueryVariable("TargetSpeed")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// ActualElevation
        /// </summary>
        public double ActualElevation {
            get {
                return ((double)(MyService.QueryVariable("ActualElevation")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// TargetElevation
        /// </summary>
        public double TargetElevation {
            get {
                return ((double)(MyService.QueryVariable("TargetElevation")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// ActualPower
        /// </summary>
        public int ActualPower {
            get {
                // Unboxed as int, the same type SetPower sends.
                return ((int)(MyService.QueryVariable("ActualPower")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// TargetPower
        /// </summary>
        public int TargetPower {
            get {
                return ((int)(MyService.QueryVariable("TargetPower")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// EnergyConsumption
        /// </summary>
        public double EnergyConsumption {
            get {
                return ((double)(MyService.QueryVariable("EnergyConsumption")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// MET
        /// </summary>
        public double MET {
            get {
                return ((double)(MyService.QueryVariable("MET")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// Time
        /// </summary>
        public int Time {
            get {
                // Unboxed as int, the same type the Time event delivers.
                return ((int)(MyService.QueryVariable("Time")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// Distance
        /// </summary>
        public double Distance {
            get {
                return ((double)(MyService.QueryVariable("Distance")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// ActualCadence
        /// </summary>
        public int ActualCadence {
            get {
                return ((int)(MyService.QueryVariable("ActualCadence")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// Height
        /// </summary>
        public double Height {
            get {
                return ((double)(MyService.QueryVariable("Height")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// HeartRate
        /// </summary>
        public uint HeartRate {
            get {
                // Unboxed as uint, so a boxed int from the service throws.
                return ((uint)(MyService.QueryVariable("HeartRate")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// RRInterval
        /// </summary>
        public uint RRInterval {
            get {
                return ((uint)(MyService.QueryVariable("RRInterval")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// Errors
        /// </summary>
        public string Errors {
            get {
                // A reference cast, so a null result comes back as null rather than throwing.
                return ((string)(MyService.QueryVariable("Errors")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// ActualTorque
        /// </summary>
        public double ActualTorque {
            get {
                return ((double)(MyService.QueryVariable("ActualTorque")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// TargetTorque
        /// </summary>
        public double TargetTorque {
            get {
                return ((double)(MyService.QueryVariable("TargetTorque")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// StepHeight
        /// </summary>
        public int StepHeight {
            get {
                // Unboxed as int, like the StepHeight event.
                return ((int)(MyService.QueryVariable("StepHeight")));
            }
        }
        
        /// <summary>
        /// Eventable variable for:
        /// TargetCadence
        /// </summary>
        public int TargetCadence {
            get {
                return ((int)(MyService.QueryVariable("TargetCadence")));
            }
        }
        
        /// <summary>
        /// Event list for:
        /// ControlStatus
        /// </summary>
        public event OnChangeBasicRemoteServiceControlStatus ControlStatusChanged {
			// If no handler is registered yet, TORVIMEXServiceCallback is registered with
			// MyService and the new handler gets no immediate value. Otherwise, if a value is
			// cached, it is delivered to the new handler right away, while both locks are held and
			// before the handler joins the list. Example: handler A subscribes and registers the
			// callback; a notification caches 2; handler B then subscribes and is called with 2 at
			// once. If AddEventCallback throws, the flag stays false and the handler is not added.
			add {
				lock(lockControlStatus) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["ControlStatus"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "ControlStatus");

						} else if(MyVariableValues.ContainsKey("ControlStatus")) {
							// The replayed value is unboxed as byte. If this cast or the handler
							// itself throws, the handler is never appended to the list, although
							// the flag was already true.
							value((byte) MyVariableValues["ControlStatus"]);

						}

						SubscribedToServiceEvents["ControlStatus"] = true;

					}


					// The handler is appended only after the flag is set, still under the
					// per-variable lock, so a concurrent remove of the same event cannot run
					// between the two steps.
					EventStorageControlStatus += value;

				}
			}

			// The handler is removed first, and then the remaining list is checked. When nothing
			// is left, the callback for this name is unregistered and the flag is cleared, so the
			// next add registers it again. Removing a handler that was never added leaves the list
			// unchanged, and the callback stays registered while other handlers remain.
			remove {
				lock(lockControlStatus) {
					EventStorageControlStatus -= value;

					lock(LockSubscribedToServiceEvents) {
						// When the flag is already false, because nothing was ever subscribed,
						// nothing is unregistered.
						if(SubscribedToServiceEvents["ControlStatus"]) {
							if(EventStorageControlStatus == null || EventStorageControlStatus.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "ControlStatus");
								SubscribedToServiceEvents["ControlStatus"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// ControlAllowed
        /// </summary>
        public event OnChangeBasicRemoteServiceControlAllowed ControlAllowedChanged {
			// Same register-or-replay sequence as ControlStatusChanged, with its own lock; the
			// replayed value is unboxed as byte.
			add {
				lock(lockControlAllowed) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["ControlAllowed"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "ControlAllowed");

						} else if(MyVariableValues.ContainsKey("ControlAllowed")) {
							value((byte) MyVariableValues["ControlAllowed"]);

						}

						SubscribedToServiceEvents["ControlAllowed"] = true;

					}


					EventStorageControlAllowed += value;

				}
			}

			// Unregistering only affects the "ControlAllowed" name. The same callback method stays
			// registered for every other variable that still has handlers.
			remove {
				lock(lockControlAllowed) {
					EventStorageControlAllowed -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["ControlAllowed"]) {
							if(EventStorageControlAllowed == null || EventStorageControlAllowed.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "ControlAllowed");
								SubscribedToServiceEvents["ControlAllowed"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// ActualSpeed
        /// </summary>
        public event OnChangeBasicRemoteServiceActualSpeed ActualSpeedChanged {
			// The replay unboxes the cached value as double. A mismatched boxed type throws
			// InvalidCastException on the subscribing thread, and the handler is not added.
			add {
				lock(lockActualSpeed) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["ActualSpeed"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "ActualSpeed");

						} else if(MyVariableValues.ContainsKey("ActualSpeed")) {
							value((double) MyVariableValues["ActualSpeed"]);

						}

						SubscribedToServiceEvents["ActualSpeed"] = true;

					}


					EventStorageActualSpeed += value;

				}
			}

			// The per-variable lock is taken before the shared lock here as well, the same order
			// the add accessor uses.
			remove {
				lock(lockActualSpeed) {
					EventStorageActualSpeed -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["ActualSpeed"]) {
							if(EventStorageActualSpeed == null || EventStorageActualSpeed.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "ActualSpeed");
								SubscribedToServiceEvents["ActualSpeed"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// TargetSpeed
        /// </summary>
        public event OnChangeBasicRemoteServiceTargetSpeed TargetSpeedChanged {
			// Cached values survive unsubscription, but replay happens only when the flag is
			// already true. A handler that subscribes after all earlier ones were removed
			// therefore re-registers the callback and gets no old value.
			add {
				lock(lockTargetSpeed) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["TargetSpeed"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "TargetSpeed");

						} else if(MyVariableValues.ContainsKey("TargetSpeed")) {
							value((double) MyVariableValues["TargetSpeed"]);

						}

						SubscribedToServiceEvents["TargetSpeed"] = true;

					}


					EventStorageTargetSpeed += value;

				}
			}

			// Clears the flag only when the list is empty; as long as one TargetSpeed handler
			// remains, notifications keep arriving.
			remove {
				lock(lockTargetSpeed) {
					EventStorageTargetSpeed -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["TargetSpeed"]) {
							if(EventStorageTargetSpeed == null || EventStorageTargetSpeed.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "TargetSpeed");
								SubscribedToServiceEvents["TargetSpeed"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// ActualElevation
        /// </summary>
        public event OnChangeBasicRemoteServiceActualElevation ActualElevationChanged {
			// Each event has its own lock, so subscribing to ActualElevation does not wait on a
			// TargetElevation subscription running at the same time. Both accessors still
			// serialize on the shared lock.
			add {
				lock(lockActualElevation) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["ActualElevation"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "ActualElevation");

						} else if(MyVariableValues.ContainsKey("ActualElevation")) {
							value((double) MyVariableValues["ActualElevation"]);

						}

						SubscribedToServiceEvents["ActualElevation"] = true;

					}


					EventStorageActualElevation += value;

				}
			}

			remove {
				lock(lockActualElevation) {
					EventStorageActualElevation -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["ActualElevation"]) {
							if(EventStorageActualElevation == null || EventStorageActualElevation.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "ActualElevation");
								SubscribedToServiceEvents["ActualElevation"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// TargetElevation
        /// </summary>
        public event OnChangeBasicRemoteServiceTargetElevation TargetElevationChanged {
			// The replay unboxes as double, the same type the callback uses for TargetElevation.
			add {
				lock(lockTargetElevation) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["TargetElevation"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "TargetElevation");

						} else if(MyVariableValues.ContainsKey("TargetElevation")) {
							value((double) MyVariableValues["TargetElevation"]);

						}

						SubscribedToServiceEvents["TargetElevation"] = true;

					}


					EventStorageTargetElevation += value;

				}
			}

			remove {
				lock(lockTargetElevation) {
					EventStorageTargetElevation -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["TargetElevation"]) {
							if(EventStorageTargetElevation == null || EventStorageTargetElevation.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "TargetElevation");
								SubscribedToServiceEvents["TargetElevation"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// ActualPower
        /// </summary>
        public event OnChangeBasicRemoteServiceActualPower ActualPowerChanged {
			// The cached value is unboxed as int; the callback, the property and this replay all
			// use the same type.
			add {
				lock(lockActualPower) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["ActualPower"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "ActualPower");

						} else if(MyVariableValues.ContainsKey("ActualPower")) {
							value((int) MyVariableValues["ActualPower"]);

						}

						SubscribedToServiceEvents["ActualPower"] = true;

					}


					EventStorageActualPower += value;

				}
			}

			remove {
				lock(lockActualPower) {
					EventStorageActualPower -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["ActualPower"]) {
							if(EventStorageActualPower == null || EventStorageActualPower.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "ActualPower");
								SubscribedToServiceEvents["ActualPower"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// TargetPower
        /// </summary>
        public event OnChangeBasicRemoteServiceTargetPower TargetPowerChanged {
			// Same sequence, with int values that match the argument type of SetPower.
			add {
				lock(lockTargetPower) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["TargetPower"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "TargetPower");

						} else if(MyVariableValues.ContainsKey("TargetPower")) {
							value((int) MyVariableValues["TargetPower"]);

						}

						SubscribedToServiceEvents["TargetPower"] = true;

					}


					EventStorageTargetPower += value;

				}
			}

			remove {
				lock(lockTargetPower) {
					EventStorageTargetPower -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["TargetPower"]) {
							if(EventStorageTargetPower == null || EventStorageTargetPower.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "TargetPower");
								SubscribedToServiceEvents["TargetPower"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// EnergyConsumption
        /// </summary>
        public event OnChangeBasicRemoteServiceEnergyConsumption EnergyConsumptionChanged {
			// Replays the latest cached double to late subscribers, cast the same way as in the
			// callback.
			add {
				lock(lockEnergyConsumption) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["EnergyConsumption"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "EnergyConsumption");

						} else if(MyVariableValues.ContainsKey("EnergyConsumption")) {
							value((double) MyVariableValues["EnergyConsumption"]);

						}

						SubscribedToServiceEvents["EnergyConsumption"] = true;

					}


					EventStorageEnergyConsumption += value;

				}
			}

			// Once the last handler is gone, later EnergyConsumption notifications stop reaching
			// this object until a new handler is added.
			remove {
				lock(lockEnergyConsumption) {
					EventStorageEnergyConsumption -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["EnergyConsumption"]) {
							if(EventStorageEnergyConsumption == null || EventStorageEnergyConsumption.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "EnergyConsumption");
								SubscribedToServiceEvents["EnergyConsumption"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// MET
        /// </summary>
        public event OnChangeBasicRemoteServiceMET METChanged {
			// Same register-or-replay sequence, using the cached double for "MET".
			add {
				lock(lockMET) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["MET"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "MET");

						} else if(MyVariableValues.ContainsKey("MET")) {
							value((double) MyVariableValues["MET"]);

						}

						SubscribedToServiceEvents["MET"] = true;

					}


					EventStorageMET += value;

				}
			}

			remove {
				lock(lockMET) {
					EventStorageMET -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["MET"]) {
							if(EventStorageMET == null || EventStorageMET.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "MET");
								SubscribedToServiceEvents["MET"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// Time
        /// </summary>
        public event OnChangeBasicRemoteServiceTime TimeChanged {
			// Time values are ints, both when cached and when replayed.
			add {
				lock(lockTime) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["Time"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "Time");

						} else if(MyVariableValues.ContainsKey("Time")) {
							value((int) MyVariableValues["Time"]);

						}

						SubscribedToServiceEvents["Time"] = true;

					}


					EventStorageTime += value;

				}
			}

			remove {
				lock(lockTime) {
					EventStorageTime -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["Time"]) {
							if(EventStorageTime == null || EventStorageTime.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "Time");
								SubscribedToServiceEvents["Time"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// Distance
        /// </summary>
        public event OnChangeBasicRemoteServiceDistance DistanceChanged {
			// Distance is replayed as a double from the same cache entry the callback writes.
			add {
				lock(lockDistance) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["Distance"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "Distance");

						} else if(MyVariableValues.ContainsKey("Distance")) {
							value((double) MyVariableValues["Distance"]);

						}

						SubscribedToServiceEvents["Distance"] = true;

					}


					EventStorageDistance += value;

				}
			}

			remove {
				lock(lockDistance) {
					EventStorageDistance -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["Distance"]) {
							if(EventStorageDistance == null || EventStorageDistance.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "Distance");
								SubscribedToServiceEvents["Distance"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// ActualCadence
        /// </summary>
        public event OnChangeBasicRemoteServiceActualCadence ActualCadenceChanged {
			// ActualCadence is cast to int on replay.
			add {
				lock(lockActualCadence) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["ActualCadence"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "ActualCadence");

						} else if(MyVariableValues.ContainsKey("ActualCadence")) {
							value((int) MyVariableValues["ActualCadence"]);

						}

						SubscribedToServiceEvents["ActualCadence"] = true;

					}


					EventStorageActualCadence += value;

				}
			}

			remove {
				lock(lockActualCadence) {
					EventStorageActualCadence -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["ActualCadence"]) {
							if(EventStorageActualCadence == null || EventStorageActualCadence.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "ActualCadence");
								SubscribedToServiceEvents["ActualCadence"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// Height
        /// </summary>
        public event OnChangeBasicRemoteServiceHeight HeightChanged {
			// The cache key "Height" is shared with the Height variable and its property, not with
			// the Height argument of the person-data actions.
			add {
				lock(lockHeight) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["Height"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "Height");

						} else if(MyVariableValues.ContainsKey("Height")) {
							value((double) MyVariableValues["Height"]);

						}

						SubscribedToServiceEvents["Height"] = true;

					}


					EventStorageHeight += value;

				}
			}

			remove {
				lock(lockHeight) {
					EventStorageHeight -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["Height"]) {
							if(EventStorageHeight == null || EventStorageHeight.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "Height");
								SubscribedToServiceEvents["Height"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// HeartRate
        /// </summary>
        public event OnChangeBasicRemoteServiceHeartRate HeartRateChanged {
			// HeartRate is replayed as uint, so the service must have delivered a boxed uint
			// earlier.
			add {
				lock(lockHeartRate) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["HeartRate"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "HeartRate");

						} else if(MyVariableValues.ContainsKey("HeartRate")) {
							value((uint) MyVariableValues["HeartRate"]);

						}

						SubscribedToServiceEvents["HeartRate"] = true;

					}


					EventStorageHeartRate += value;

				}
			}

			remove {
				lock(lockHeartRate) {
					EventStorageHeartRate -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["HeartRate"]) {
							if(EventStorageHeartRate == null || EventStorageHeartRate.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "HeartRate");
								SubscribedToServiceEvents["HeartRate"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// RRInterval
        /// </summary>
        public event OnChangeBasicRemoteServiceRRInterval RRIntervalChanged {
			// RRInterval is also uint and is replayed the same way as HeartRate.
			add {
				lock(lockRRInterval) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["RRInterval"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "RRInterval");

						} else if(MyVariableValues.ContainsKey("RRInterval")) {
							value((uint) MyVariableValues["RRInterval"]);

						}

						SubscribedToServiceEvents["RRInterval"] = true;

					}


					EventStorageRRInterval += value;

				}
			}

			remove {
				lock(lockRRInterval) {
					EventStorageRRInterval -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["RRInterval"]) {
							if(EventStorageRRInterval == null || EventStorageRRInterval.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "RRInterval");
								SubscribedToServiceEvents["RRInterval"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// Errors
        /// </summary>
        public event OnChangeBasicRemoteServiceErrors ErrorsChanged {
			// Errors is replayed through a reference cast, so a cached null is delivered to the
			// new handler as null.
			add {
				lock(lockErrors) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["Errors"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "Errors");

						} else if(MyVariableValues.ContainsKey("Errors")) {
							value((string) MyVariableValues["Errors"]);

						}

						SubscribedToServiceEvents["Errors"] = true;

					}


					EventStorageErrors += value;

				}
			}

			remove {
				lock(lockErrors) {
					EventStorageErrors -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["Errors"]) {
							if(EventStorageErrors == null || EventStorageErrors.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "Errors");
								SubscribedToServiceEvents["Errors"] = false;


							}

						}

					}

				}

			}

        }

        /// <summary>
        /// Event list for:
        /// ActualTorque
        /// </summary>
        public event OnChangeBasicRemoteServiceActualTorque ActualTorqueChanged {
			// ActualTorque is cast to double on replay, matching the type SetTorque sends.
			add {
				lock(lockActualTorque) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["ActualTorque"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "ActualTorque");

						} else if(MyVariableValues.ContainsKey("ActualTorque")) {
							value((double) MyVariableValues["ActualTorque"]);

						}

						SubscribedToServiceEvents["ActualTorque"] = true;

					}


					EventStorageActualTorque += value;

				}
			}

			remove {
				lock(lockActualTorque) {
					EventStorageActualTorque -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["ActualTorque"]) {
							if(EventStorageActualTorque == null || EventStorageActualTorque.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "ActualTorque");
								SubscribedToServiceEvents["ActualTorque"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// TargetTorque
        /// </summary>
        public event OnChangeBasicRemoteServiceTargetTorque TargetTorqueChanged {
			// Same sequence for TargetTorque, with double values.
			add {
				lock(lockTargetTorque) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["TargetTorque"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "TargetTorque");

						} else if(MyVariableValues.ContainsKey("TargetTorque")) {
							value((double) MyVariableValues["TargetTorque"]);

						}

						SubscribedToServiceEvents["TargetTorque"] = true;

					}


					EventStorageTargetTorque += value;

				}
			}

			remove {
				lock(lockTargetTorque) {
					EventStorageTargetTorque -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["TargetTorque"]) {
							if(EventStorageTargetTorque == null || EventStorageTargetTorque.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "TargetTorque");
								SubscribedToServiceEvents["TargetTorque"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// StepHeight
        /// </summary>
        public event OnChangeBasicRemoteServiceStepHeight StepHeightChanged {
			// StepHeight is cast to int both here and in the callback.
			add {
				lock(lockStepHeight) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["StepHeight"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "StepHeight");

						} else if(MyVariableValues.ContainsKey("StepHeight")) {
							value((int) MyVariableValues["StepHeight"]);

						}

						SubscribedToServiceEvents["StepHeight"] = true;

					}


					EventStorageStepHeight += value;

				}
			}

			remove {
				lock(lockStepHeight) {
					EventStorageStepHeight -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["StepHeight"]) {
							if(EventStorageStepHeight == null || EventStorageStepHeight.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "StepHeight");
								SubscribedToServiceEvents["StepHeight"] = false;


							}

						}

					}

				}

			}

        }
        
        /// <summary>
        /// Event list for:
        /// TargetCadence
        /// </summary>
        public event OnChangeBasicRemoteServiceTargetCadence TargetCadenceChanged {
			// TargetCadence is replayed as an int, the same type SetCadence sends.
			add {
				lock(lockTargetCadence) {
					lock(LockSubscribedToServiceEvents) {
						if(!SubscribedToServiceEvents["TargetCadence"]) {
							MyService.AddEventCallback(TORVIMEXServiceCallback, "TargetCadence");

						} else if(MyVariableValues.ContainsKey("TargetCadence")) {
							value((int) MyVariableValues["TargetCadence"]);

						}

						SubscribedToServiceEvents["TargetCadence"] = true;

					}


					EventStorageTargetCadence += value;

				}
			}

			// After the final handler is removed, the cache entry for "TargetCadence" stays in
			// place even though its callback is unregistered.
			remove {
				lock(lockTargetCadence) {
					EventStorageTargetCadence -= value;

					lock(LockSubscribedToServiceEvents) {
						if(SubscribedToServiceEvents["TargetCadence"]) {
							if(EventStorageTargetCadence == null || EventStorageTargetCadence.GetInvocationList().Length == 0) {
								MyService.RemoveEventCallback(TORVIMEXServiceCallback, "TargetCadence");
								SubscribedToServiceEvents["TargetCadence"] = false;


							}

						}

					}

				}

			}

        }
    }
}
