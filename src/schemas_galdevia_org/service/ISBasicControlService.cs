/*
 * Declares a service contract for a remote-controlled device: read-only values, each paired with a
 * change event, plus commands and queries. The properties are get-only, so observers learn about
 * changes by subscribing to the paired events. Each event's delegate receives one argument whose
 * type matches its property. Queries that return several values write them into ref parameters
 * instead of returning them.
 */
namespace TORVIMEX.schemas_galdevia_org.service
{
    /// <summary>
    /// Implementers must also satisfy the inherited IServiceObjectV4 contract, because this
    /// interface extends it.
    /// </summary>
    public interface ISBasicControlService : CodeGenerator.IServiceObjectV4
    {
        /// <summary>
        /// ControlStatus and ControlAllowed are bytes, so each holds a value from 0 to 255. Their
        /// events pass the same byte type, so a handler sees the same range.
        /// </summary>
        byte ControlStatus { get; }
        event OnChangeBasicRemoteServiceControlStatus ControlStatusChanged;
        byte ControlAllowed { get; }
        event OnChangeBasicRemoteServiceControlAllowed ControlAllowedChanged;
        double ActualSpeed { get; }
        event OnChangeBasicRemoteServiceActualSpeed ActualSpeedChanged;
        double TargetSpeed { get; }
        event OnChangeBasicRemoteServiceTargetSpeed TargetSpeedChanged;
        double ActualElevation { get; }
        event OnChangeBasicRemoteServiceActualElevation ActualElevationChanged;
        double TargetElevation { get; }
        event OnChangeBasicRemoteServiceTargetElevation TargetElevationChanged;
        int ActualPower { get; }
        event OnChangeBasicRemoteServiceActualPower ActualPowerChanged;
        int TargetPower { get; }
        event OnChangeBasicRemoteServiceTargetPower TargetPowerChanged;
        double EnergyConsumption { get; }
        event OnChangeBasicRemoteServiceEnergyConsumption EnergyConsumptionChanged;
        double MET { get; }
        event OnChangeBasicRemoteServiceMET METChanged;
        int Time { get; }
        event OnChangeBasicRemoteServiceTime TimeChanged;
        double Distance { get; }
        event OnChangeBasicRemoteServiceDistance DistanceChanged;
        int ActualCadence { get; }
        event OnChangeBasicRemoteServiceActualCadence ActualCadenceChanged;
        double Height { get; }
        event OnChangeBasicRemoteServiceHeight HeightChanged;
        uint HeartRate { get; }
        event OnChangeBasicRemoteServiceHeartRate HeartRateChanged;
        uint RRInterval { get; }
        event OnChangeBasicRemoteServiceRRInterval RRIntervalChanged;
        /// <summary>
        /// Errors is the only string-valued property, and its event hands handlers a string as
        /// well.
        /// </summary>
        string Errors { get; }
        event OnChangeBasicRemoteServiceErrors ErrorsChanged;
        double ActualTorque { get; }
        event OnChangeBasicRemoteServiceActualTorque ActualTorqueChanged;
        double TargetTorque { get; }
        event OnChangeBasicRemoteServiceTargetTorque TargetTorqueChanged;
        int StepHeight { get; }
        event OnChangeBasicRemoteServiceStepHeight StepHeightChanged;
        int TargetCadence { get; }
        event OnChangeBasicRemoteServiceTargetCadence TargetCadenceChanged;
        /// <summary>
        /// These are ref parameters, so C# requires callers to assign each variable before the
        /// call. For example, pass string.Empty or null, then read the variables afterwards.
        /// </summary>
        void GetDeviceInformation ( ref string DeviceType , ref string SerialNumber , ref string FirmwareVersion );
        void SetEventMask ( string EventMask );
        void RequestControl ( string Message );
        void ResetFailsafe ();
        /// <summary>
        /// Speed and acceleration are passed together. GetSpeedRange and GetAccelDecelRange report
        /// the minimum and maximum for each value through paired ref doubles.
        /// </summary>
        void SetSpeed ( double Speed , double Acceleration );
        void GetSpeedRange ( ref double MinimalSpeed , ref double MaximalSpeed );
        void GetAccelDecelRange ( ref double MinAcceleration , ref double MaxAcceleration );
        void HoldSpeed ();
        void SetElevation ( double Elevation );
        /// <summary>
        /// Reports the elevation bounds the same way, so a caller can check them before calling
        /// SetElevation or SetElevationWithSpeed.
        /// </summary>
        void GetElevationRange ( ref double MinimalElevation , ref double MaximalElevation );
        void HoldElevation ();
        void SetPower ( int Power );
        void Start ();
        void Stop ();
        /// <summary>
        /// SetPersonData takes the same four values by value that GetPersonData returns by ref. The
        /// Gender char, Age and Height ints, and Weight double line up in order between the two
        /// methods.
        /// </summary>
        void SetPersonData ( char Gender , int Age , int Height , double Weight );
        /// <summary>
        /// Callers must initialise all four locals before passing them, even though only the values
        /// written back are of interest.
        /// </summary>
        void GetPersonData ( ref char Gender , ref int Age , ref int Height , ref double Weight );
        void ResetCounterValues ();
        void SetTorque ( double Torque );
        void SetCadence ( int Cadence );
        void SetElevationWithSpeed ( double Elevation , double ElevationSpeed );
        /// <summary>
        /// Duration is a byte, so the argument type limits it to the range 0 through 255.
        /// </summary>
        void Beep ( byte Duration );
    }
    /// <summary>
    /// Each delegate returns void and takes one parameter, named newValue, of its property's type.
    /// Multicast subscribers therefore cannot return results to the raiser.
    /// </summary>
    public delegate void OnChangeBasicRemoteServiceActualCadence ( int newValue );
    public delegate void OnChangeBasicRemoteServiceActualElevation ( double newValue );
    public delegate void OnChangeBasicRemoteServiceActualPower ( int newValue );
    public delegate void OnChangeBasicRemoteServiceActualSpeed ( double newValue );
    public delegate void OnChangeBasicRemoteServiceActualTorque ( double newValue );
    public delegate void OnChangeBasicRemoteServiceControlAllowed ( byte newValue );
    public delegate void OnChangeBasicRemoteServiceControlStatus ( byte newValue );
    public delegate void OnChangeBasicRemoteServiceDistance ( double newValue );
    public delegate void OnChangeBasicRemoteServiceEnergyConsumption ( double newValue );
    public delegate void OnChangeBasicRemoteServiceErrors ( string newValue );
    public delegate void OnChangeBasicRemoteServiceHeartRate ( uint newValue );
    public delegate void OnChangeBasicRemoteServiceHeight ( double newValue );
    public delegate void OnChangeBasicRemoteServiceMET ( double newValue );
    /// <summary>
    /// RRInterval and HeartRate both use uint, so their handlers never receive negative values.
    /// </summary>
    public delegate void OnChangeBasicRemoteServiceRRInterval ( uint newValue );
    public delegate void OnChangeBasicRemoteServiceStepHeight ( int newValue );
    public delegate void OnChangeBasicRemoteServiceTargetCadence ( int newValue );
    public delegate void OnChangeBasicRemoteServiceTargetElevation ( double newValue );
    public delegate void OnChangeBasicRemoteServiceTargetPower ( int newValue );
    public delegate void OnChangeBasicRemoteServiceTargetSpeed ( double newValue );
    public delegate void OnChangeBasicRemoteServiceTargetTorque ( double newValue );
    /// <summary>
    /// Time is reported as an int, unlike Distance and MET, which are doubles.
    /// </summary>
    public delegate void OnChangeBasicRemoteServiceTime ( int newValue );
}
