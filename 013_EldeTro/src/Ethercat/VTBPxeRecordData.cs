using System;
using System.Collections.Generic;

namespace EldeTro.Ethercat
{
  /// <summary>
  /// Elenco di dati presenti nel record che si suddividono in righe
  /// </summary>
  public class VTBPxeRecordData : List<String>
  {
    /// <summary>
    /// Raw lines of one record, in their original case, without the opening and closing '#' lines.
    /// </summary>
    public VTBPxeRecordData()
    {
    }
  }
}
