using System.IO;
using System;
using System.Text;

namespace VTB2ObjectConverter {
	/// <summary>
	///     Class for manager .ini
	/// </summary>
	public class IniManager {
		#region [ Costruttore ]

		/// <summary>
		///     Costruttore
		/// </summary>
		public IniManager () {
		}

		#endregion

		#region [ Properties ]

		/// <summary>
		///     Get/Set last source path
		/// </summary>
		public string LastSourcePath { get; set; }
		public string LastImageSourcePath { get; set; }

		/// <summary>
		///     Get/Set last destination path
		/// </summary>
		public string LastDestinationPath { get; set; }

		/// <summary>
		///     Get/Set last target version
		/// </summary>
		public string TargetVersion { get; set; }

		/// <summary>
		///     Get/Set whether the object folder is not created
		/// </summary>
		public bool NoCreateObjectFolder { get; set; }

		#endregion

		#region [ Metodi ]

		/// <summary>
		///     Load .ini
		/// </summary>
		/// <param name="filename"></param>
		public void Load ( string filename ) {
			try {
				// Lines are positional: source, destination, image source, target version, folder
				// flag. A short file leaves the later properties at their current values.
				string [] list = File.ReadAllLines( filename );
				if ( list.Length >= 1 ) LastSourcePath = list[0];
				if ( list.Length >= 2 ) LastDestinationPath = list[1];
				if ( list.Length >= 3 ) LastImageSourcePath = list[2];
				if ( list.Length >= 4 ) TargetVersion = list[3];
				// Convert.ToBoolean accepts only "True"/"False" text, matching what Save writes;
				// anything else throws into the catch.
				if ( list.Length >= 5 ) NoCreateObjectFolder = Convert.ToBoolean( list[4] );
			} catch {
				// Any read or parse failure falls back to these defaults, but properties already
				// set from earlier lines are kept.
				NoCreateObjectFolder = false;
				TargetVersion = "2";
			}
		}

		/// <summary>
		///     Save .ini
		/// </summary>
		/// <param name="filename">full filename</param>
		public void Save ( string filename ) {
			StringBuilder sb = new StringBuilder();
			StreamWriter sw = null;
			try {
				// Trim throws on a null path, so Save writes nothing until all three paths are
				// set; the exception is swallowed.
				sb.AppendLine( LastSourcePath.Trim() );
				sb.AppendLine( LastDestinationPath.Trim() );
				sb.AppendLine( LastImageSourcePath.Trim() );
				sb.AppendLine( TargetVersion );
				sb.AppendLine( NoCreateObjectFolder.ToString() );
				// StreamWriter overwrites the whole file, so the line order here must match Load.
				sw = new StreamWriter( filename );
				sw.Write( sb.ToString() );
				sw.Flush();
			} catch {
			} finally {
				if ( sw != null )
					sw.Close();
			}
		}

		#endregion
	}
}
