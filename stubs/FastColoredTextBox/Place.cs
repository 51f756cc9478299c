// Stand-in for FastColoredTextBox (stubs/FastColoredTextBox): a position in the text, written
// from the calls of 011's text editors.
using System;

namespace FastColoredTextBoxNS
{
	/// <summary>
	/// A character position: iChar is the column (0-based), iLine the line (0-based). Places are
	/// ordered by line, then by column.
	/// </summary>
	public struct Place : IEquatable<Place>
	{
		public int iChar;
		public int iLine;

		public Place(int iChar, int iLine)
		{
			this.iChar = iChar;
			this.iLine = iLine;
		}

		/// <summary>The place (0, 0), the start of the text.</summary>
		public static Place Empty
		{
			get { return new Place(0, 0); }
		}

		static int Compare(Place a, Place b)
		{
			return a.iLine != b.iLine ? a.iLine.CompareTo(b.iLine) : a.iChar.CompareTo(b.iChar);
		}

		public static bool operator ==(Place a, Place b) { return Compare(a, b) == 0; }
		public static bool operator !=(Place a, Place b) { return Compare(a, b) != 0; }
		public static bool operator <(Place a, Place b) { return Compare(a, b) < 0; }
		public static bool operator >(Place a, Place b) { return Compare(a, b) > 0; }
		public static bool operator <=(Place a, Place b) { return Compare(a, b) <= 0; }
		public static bool operator >=(Place a, Place b) { return Compare(a, b) >= 0; }

		public bool Equals(Place other) { return this == other; }
		public override bool Equals(object obj) { return obj is Place && this == (Place)obj; }
		public override int GetHashCode() { return iLine * 7919 + iChar; }
		public override string ToString() { return "(" + iChar + "," + iLine + ")"; }
	}
}
