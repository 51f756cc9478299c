/*
 * Internal POU subtype that adds nothing to the ValmeTixPOU base.
 */
namespace ValmeTix.Data
{
	class ValmeTixFunction : ValmeTixPOU
	{
		public ValmeTixFunction()
			: base()
		{
		}
	}
}
