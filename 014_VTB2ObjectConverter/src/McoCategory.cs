using System.Collections.Generic;

namespace VTB2ObjectConverter {
	/// <summary>
	///     Class MCO category
	/// </summary>
	public class McoCategory : List< string > {
		/// <summary>
		///     Costructor
		/// </summary>
		public McoCategory () {
		}
	}
}
