/*
 * Wraps an LD network. ToString gives the label then the id in parentheses, e.g. "Main(2)", or
 * "n/a" when no network is set.
 */
namespace ValmeTix.Forms.Editors.Graphic.LD
{
    public class NetworkItem
    {
        public NetworkItem()
        {
        }

        public ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork Network
        {
            get;
            set;
        }

        public override string ToString()
        {
            if (Network == null)
                return "n/a";
            return Network.Label + "(" + Network.Id.ToString() + ")";
        }
    }
}
