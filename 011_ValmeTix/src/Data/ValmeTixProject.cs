/*
 * Project holding three separate object collections for programs, function blocks and functions.
 * The properties expose the collections themselves, so callers add and remove through them, and
 * each collection accepts any ValmeTixObject.
 */
namespace ValmeTix.Data
{
	public class ValmeTixProject
	{
		protected ValmeTixObjectsCollection _programs = new ValmeTixObjectsCollection();
		protected ValmeTixObjectsCollection _functionBlocks = new ValmeTixObjectsCollection();
		protected ValmeTixObjectsCollection _functions = new ValmeTixObjectsCollection();

		public ValmeTixProject()
		{
		}

		public ValmeTixObjectsCollection Programs
		{
			get { return _programs; }
		}

		public ValmeTixObjectsCollection FunctionBlocks
		{
			get { return _functionBlocks; }
		}

		public ValmeTixObjectsCollection Functions
		{
			get { return _functions; }
		}

		public bool Load(string filename)
		{
			return false;
		}

		public bool Save(string filename)
		{
			return false;
		}
	}
}
