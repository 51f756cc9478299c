/*
 * Reads a text file into a list of relative paths, naming the category after the file and keeping
 * only lines that reference the objects folder, with that folder prefix removed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace VTB2ObjectConverter {
	/// <summary>
	///     Class MCO manager
	/// </summary>
	public class McoManager : List< string > {
		/// <summary>
		///     Costructor
		/// </summary>
		public McoManager () {
		}

		/// <summary>
		///     Category name
		/// </summary>
		public string CategoryName { get; set; }

		/// <summary>
		///     Load mco
		/// </summary>
		/// <param name="filename"></param>
		public void Load ( string filename ) {
			// Clearing first makes a repeated load replace the earlier entries instead of
			// appending to them.
			Clear();
			string [] lines = File.ReadAllLines( filename );
			string catName = Path.GetFileNameWithoutExtension( filename );
			CategoryName = catName;
			foreach ( string line in lines ) {
				string newLine = line.Replace( "/", "\\" );
				// Lines containing "$Rev" are skipped.
				if ( !line.Contains( "$Rev" ) ) {
					string temp = newLine.ToUpper( CultureInfo.InvariantCulture );
					if ( temp.IndexOf( "$APPPATH$\\OGGETTI\\" ) >= 0 ) {
						// Entries end up upper case with backslashes, e.g.
						// "$AppPath$/Oggetti/a/b.txt" becomes "A\B.TXT".
						string str2 = temp.Replace( "$APPPATH$\\OGGETTI\\", "" );
						Add( str2 );
					}
				}
			}
		}
	}
}
