using System.Collections.Generic;

namespace EldeTro.CANOpen.DeviceInfo
{
  /// <summary>
  /// A collection of sections with a fast access via name.
  /// </summary>
  public class VTBCANOpenDeviceSectionsCollection : Dictionary<string, VTBCANOpenDeviceSection>
  {
    /// <summary>
    /// Keys are section names, compared case-sensitively by default.
    /// </summary>
    public VTBCANOpenDeviceSectionsCollection()
    {
    }
  }
}
