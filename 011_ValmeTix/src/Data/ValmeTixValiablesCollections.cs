/*
 * ValmeTixCollection of variables, the type behind each POU's Variables list.
 */
namespace ValmeTix.Data
{
    public class ValmeTixValiablesCollections :  ValmeTixCollection<ValmeTixVariable>
    {
        public ValmeTixValiablesCollections()
        {
        }
    }
}
