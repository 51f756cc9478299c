/*
 * Names of the XML elements and attributes of the ladder format; the serializers shown write the
 * same names as string literals.
 */
using System;

namespace ValmeTix.Data.Graphic.LD
{
	public class ValmeTixLDObjDefines
	{
		public const string Networks = "Networks";
		public const string Network = "Network";
		public const string Id = "Id";
		public const string Name = "Name";
		public const string Type = "Type";
		public const string Comment = "Comment";
		public const string Label = "Label";
		public const string Input = "Input";
		public const string Outputs = "Outputs";
		public const string And = "And";
		public const string Or = "Or";
		public const string Contact = "Contact";
		public const string Coil = "Coil";
	}
}
