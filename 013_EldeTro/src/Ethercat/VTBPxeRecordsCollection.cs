using System;
using System.Collections.Generic;

namespace EldeTro.Ethercat
{
  /// <summary>
  /// Elenco di record presenti nel file pxe
  /// </summary>
  public class VTBPxeRecordsCollection : Dictionary<String, VTBPxeRecord>
  {
    /// <summary>
    /// Records keyed by upper-cased record name. Adding a name that already exists throws
    /// ArgumentException.
    /// </summary>
    public VTBPxeRecordsCollection()
    {
    }
  }
}
