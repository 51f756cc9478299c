namespace ValmeTix.Data.Graphic.LD
{
	public static class ValmeTixLDObjectFactory
	{
		/// <summary>
		/// Maps an XML element name to a fresh object; unknown names give null.
		/// </summary>
		public static ValmeTixLDObject CreateObject(string typ)
		{
			switch (typ)
			{
				case "Input":
					return new ValmeTixLDInputBlock();
				case "And":
					return new ValmeTixLDAndBlock();
				case "Or":
					return new ValmeTixLDOrBlock();
				case "Contact":
					return new ValmeTixLDContact();
				case "Coil":
					return new ValmeTixLDCoil();
				case "Label":
					return new ValmeTixLDLabel();
				case "Return":
					return new ValmeTixLDReturn();
				case "FunctionBlock":
					return new ValmeTixLDFbBlock();
			}
			return null;
		}
	}
}
