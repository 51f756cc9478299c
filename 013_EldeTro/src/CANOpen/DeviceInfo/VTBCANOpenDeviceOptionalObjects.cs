namespace EldeTro.CANOpen.DeviceInfo
{
  /// <summary>
  /// A class representing the OptionalObjects section.
  /// </summary>
  public class VTBCANOpenDeviceOptionalObjects : VTBCANOpenDeviceSection
  {
    /// <summary>
    /// Holds the OptionalObjects section as plain key/value pairs.
    /// </summary>
    public VTBCANOpenDeviceOptionalObjects()
    {
    }
  }
}
