namespace EldeTro.CANOpen.DeviceInfo.XDD
{
  /// <summary>
  /// LoadFile always returns null, so XDD files are treated as not valid.
  /// </summary>
  public class CANOpenXddReader
  {
    /// <summary>
    /// Load a XDD file.
    /// </summary>
    /// <returns>Null if  the file is not valid</returns>
    public static VTBCANOpenDeviceFile LoadFile(string filename)
    {
      return null;
    }
  }
}
