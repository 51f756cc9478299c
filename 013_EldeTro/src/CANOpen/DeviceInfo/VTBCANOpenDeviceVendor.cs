namespace EldeTro.CANOpen.DeviceInfo
{
  /// <summary>
  /// A vendor (with some files).
  /// </summary>
  public class VTBCANOpenDeviceVendor
  {
    /// <summary>
    /// Created once per vendor and exposed read-only, so callers fill this collection rather than
    /// replace it.
    /// </summary>
    protected VTBCANOpenDeviceFilesCollection _files = new VTBCANOpenDeviceFilesCollection();

    public VTBCANOpenDeviceVendor()
    {
    }

    /// <summary>
    /// Get/Set the name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Get access to the files.
    /// </summary>
    public VTBCANOpenDeviceFilesCollection Files
    {
      get { return _files; }
    }

  }
}
