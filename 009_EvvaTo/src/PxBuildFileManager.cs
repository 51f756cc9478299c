/*
 * Build configuration that is read from and written to XML with XmlSerializer: paths, device and
 * CPU types, protocol names, timing values, the task list and framework settings. Load returns
 * null instead of throwing, and PxBuild.Generate drives every stage from the loaded instance.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

namespace EvvaTo
{
	public class PxBuildFileManager
	{
		public const int NGQ = 0;
		public const int NGMEVO = 1;
		public const int NG35 = 2;
		public const int NGWARP = 3;

		/// <summary>
		/// XmlSerializer needs this public parameterless constructor. The defaults set here stand
		/// when the XML omits an element, so a file without those elements still yields a non-null
		/// FrameworkData and an empty Tasks list.
		/// </summary>
		public PxBuildFileManager() 
		{
			FrameworkData = new PxBuildFrameworkData();
			Tasks = new List<string>();

			MemC = 0;
			TLuce = 0;
			DebugLevel = 0;
		}

		public string CPUType { get; set; }
		public string CodeType { get; set; }
		public string ApplicationPath { get; set; }
		public string SystemPath { get; set; }
		public string TargetPath { get; set; }
		public string TargetMemFile { get; set; }
		public string ApplicationMemFile { get; set; }
		public string CANOpenProtocollName { get; set; }
		public string CanopenFile { get; set; }
		public string EthercatProtocollName { get; set; }
		public string EthercatFile { get; set; }
		public string ProjectName { get; set; }
		public int TipoScheda { get; set; }
		public int MemC { get; set; }
		public int MemBl { get; set; }
		public int MemProg { get; set; }
		public int Tau { get; set; }
		public int TLuce { get; set; }
		public int TauTime { get; set; }
		public int nNodi { get; set; }

		public int DebugLevel { get; set; }
		public int ContaPag { get; set; }

		public bool ModificaMem { get; set; }
		public bool Verbose { get; set; }

		/// <summary>
		/// Serialised as a list of Task elements, each holding one task name, such as COMPILE, that
		/// Generate matches exactly.
		/// </summary>
		[XmlArrayItem("Task")]
		public List<string> Tasks { get; set; }
		public PxBuildFrameworkData FrameworkData { get; set; }

		/// <summary>
		/// Returns null when the file is missing or when deserialisation throws for any reason,
		/// including malformed XML.
		/// </summary>
		public static PxBuildFileManager Load(string filename)
		{
			if (!File.Exists(filename)) return null;

			PxBuildFileManager pBuildMan = null;
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(PxBuildFileManager));
				TextReader reader = new StreamReader(filename);
				pBuildMan = (PxBuildFileManager)serializer.Deserialize(reader);
				reader.Close();
			}
			catch
			{
				pBuildMan = null;
			}

			return pBuildMan;
		}
		/// <summary>
		/// Overwrites any existing file. Serialisation and I/O errors propagate as exceptions, so
		/// true is the only value this method returns.
		/// </summary>
		public bool Save(string filename)
		{
			XmlSerializer serializer = new XmlSerializer(this.GetType());
			using (TextWriter writer = new StreamWriter(filename))
				serializer.Serialize(writer, this);

			return true;
		}
	}
}
