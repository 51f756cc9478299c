using System.Collections.Generic;

namespace EldeTro.CANOpen
{
    /// <summary>
    /// Elenco di oggetti con informazioni CANOpen
    /// </summary>
    public class VTBCANOpenInfo : List<IVTBCANOpenInfo>
    {
        /// <summary>
        /// Plain list of CANopen objects that may hold duplicates.
        /// VTBObjectCANOpenManager.UpdateFromObjects filters them out.
        /// </summary>
        public VTBCANOpenInfo()
        {
        }
    }
}
