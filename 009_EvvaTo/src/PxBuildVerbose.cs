/*
 * An IPxVerbose implementation whose SetMessage discards every message it receives.
 */
namespace EvvaTo
{
	public class PxBuildVerbose : IPxVerbose
	{
		public PxBuildVerbose() { }

		public void SetMessage(string msg)
		{

		}
	}
}
