namespace ValmeTix.Data
{
	/// <summary>
	/// Categories of the objects that the editors ask the host to create
	/// (IValmeTixDataProvider.CreateObject); the values match LDObjectType.
	/// </summary>
	public static class ValmeTixObjectCatId
	{
		/// <summary>
		/// Blocco funzione
		/// </summary>
		public const int FunctionBlock = 2;
	}
}
