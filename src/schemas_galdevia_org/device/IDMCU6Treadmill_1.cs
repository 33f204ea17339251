namespace TORVIMEX.schemas_galdevia_org.device
{
    /// <summary>
    /// Interface of the device model 'MCU6Treadmill' in version '1'.
    /// </summary>
    public interface IDMCU6Treadmill_1 : CodeGenerator.IDeviceObjectV4
    {
    }
}
