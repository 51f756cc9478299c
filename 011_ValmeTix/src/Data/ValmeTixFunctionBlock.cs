/*
 * Public POU subtype with no Init override, so its type fields keep their defaults.
 */
namespace ValmeTix.Data
{
    public class ValmeTixFunctionBlock : ValmeTixPOU
    {
        public ValmeTixFunctionBlock()
            : base()
        {
        }
    }
}
