/*
 * Pairs an object file path with the category it was listed under; .vco files have no Group.
 */
using System.IO;

namespace VTB2ObjectConverter
{
	public class ObjectFileItem
	{
		public string Group { get; set; }
		public string Filename { get; set; }
		
		public ObjectFileItem()
		{
		}
		
		public ObjectFileItem(string pth)
		{
			Filename = pth;
		}
		
		public override string ToString()
		{
			// The tree shows only the file name, without the folder.
			return Path.GetFileName(Filename);
		}
	}
}
