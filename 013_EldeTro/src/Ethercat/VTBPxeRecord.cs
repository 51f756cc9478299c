using System;

namespace EldeTro.Ethercat
{
  /// <summary>
  /// Contiene un record che contiene alcuni byte
  /// </summary>
  public class VTBPxeRecord
  {
    /// <summary>
    /// Data always returns this same list, so callers add lines to it directly.
    /// </summary>
    protected VTBPxeRecordData _data = new VTBPxeRecordData();

    public VTBPxeRecord()
    {
    }

    /// <summary>
    /// Nome del record
    /// </summary>
    public String Name
    {
      get;
      set;
    }

    /// <summary>
    /// Dati contenuti nel record
    /// </summary>
    public VTBPxeRecordData Data
    {
      get { return _data; }
    }
  }
}
