using System;

namespace VTB2.Core.Services.Objects
{
	/// <summary>
	/// Turns the lines of a VTB1 object into a VTB2 object.
	/// </summary>
	public class VTBObjectImporter
	{
		/// <summary>
		/// The third line gives the type and the version ("Pompa$Rev 1.2" gives "Pompa" and "1.2"),
		/// the lines between "#PROPRIETA#" and "#END PROPRIETA#" the properties, all the others
		/// the code. Null when there is no third line or it names no type.
		/// </summary>
		public VTBObject ImportObject(VTBObjectDefs defs)
		{
			if (defs.Count < 3)
				return null;
			int i = defs[2].IndexOf('$');
			string name = i < 0 ? string.Empty : defs[2].Substring(0, i).Trim();
			if (name.Length == 0)
				return null;

			VTBObject obj = new VTBObject();
			obj.ObjectType = name;
			obj.Version = defs[2].Substring(i + 1).Replace("Rev", "").Trim();

			bool properties = false;
			foreach (string row in defs)
			{
				if (string.Compare(row, "#PROPRIETA#", true) == 0)
					properties = true;
				else if (string.Compare(row, "#END PROPRIETA#", true) == 0)
					properties = false;
				else if (properties)
					obj.Properties.Add(row);
				else
					obj.Code.AppendLine(row);
			}
			return obj;
		}
	}
}
