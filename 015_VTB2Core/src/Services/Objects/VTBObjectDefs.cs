using System.Collections.Generic;

namespace VTB2.Core.Services.Objects
{
	/// <summary>
	/// The lines of one VTB1 object: a "#CODICE#" block, "name$version" on its third line.
	/// </summary>
	public class VTBObjectDefs : List<string>
	{
	}
}
