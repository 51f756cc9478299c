using Velrazo.Ethercat.Master;
using Velrazo.Ethercat.Slave;
using Velrazo.Ethercat.Cyclic;
using Velrazo.Ethercat.ProcessImage;
using Velrazo.Ethercat;

namespace Velrazo.Ethercat {
    /// <summary>
    /// EtherCAT configuration class.
    /// Contains all required EtherCAT configration parameters.
    /// </summary>
    public class PxEthercatConfig {
        #region Constructor
        /// <summary>
        /// Every section is created up front so a configuration that is never loaded still
        /// serializes with empty Master, Cyclic and ProcessImage elements instead of failing on
        /// null.
        /// </summary>
        public PxEthercatConfig() {
            this.Master = new PxEthercatMaster();
            this.Slaves = new PxEthercatSlavesCollection();
            this.Cyclic = new PxEthercatCyclic();
            this.ProcessImage = new PxEthercatProcessImage();
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// EtherCAT master
        /// </summary>
        public PxEthercatMaster Master { get; set; }
        /// <summary>
        /// List of EtherCAT slaves. Will be serialized as array
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public PxEthercatSlavesCollection Slaves { get; set; }
        /// <summary>
        /// Slaves array for Xml serialization
        /// </summary>
        [System.Xml.Serialization.XmlElement("Slave")]
        public PxEthercatSlave[] SlaveXml {
            // The getter returns a snapshot array, so changing that array does not change Slaves;
            // add slaves through the Slaves collection.
            get {
                return this.Slaves.ToArray();
            }
            // The setter replaces the whole list, and a null array leaves it empty rather than
            // null, so Slaves can always be enumerated.
            set {
                this.Slaves.Clear();
                if (value != null) {
                    this.Slaves.AddRange(value);
                }
            }
        }
        /// <summary>
        /// EtherCAT cyclic commands definition
        /// </summary>
        public PxEthercatCyclic Cyclic { get; set; }
        /// <summary>
        /// EtherCAT process image definition
        /// </summary>
        public PxEthercatProcessImage ProcessImage { get; set; }
        #endregion
    }

    /// <summary>
    /// Main EtherCAT manager class responsible for file processing
    /// </summary>
    [System.Xml.Serialization.XmlRoot("EtherCATConfig")]
    public class PxEthercatManager {
        #region Constructor
        public PxEthercatManager() {
            this.Config = new PxEthercatConfig();

            this.CustomConfig = new Velrazo.Ethercat.Custom.PxEthercatMasterCfgData();
        }
        #endregion

        #region Protected Members
        protected System.Text.Encoding _encoding;
        #endregion

        #region Public Properties
        /// <summary>
        /// Includes all EtherCAT configuration
        /// </summary>
        public PxEthercatConfig Config { get; set; }
        /// <summary>
        /// Custom configuration data
        /// </summary>
        public Velrazo.Ethercat.Custom.PxEthercatMasterCfgData CustomConfig { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Imports old-style Esi configuration file
        /// </summary>
        /// <param name="filename">File name</param>
        /// <returns>True if successful, otherwise false</returns>
        public bool Import(string filename) {
            return false;
        }

        /// <summary>
        /// Loads configuration from xml file
        /// </summary>
        /// <param name="filename">File name</param>
        /// <returns>True if successful, otherwise false</returns>
        public bool Load(string filename) {
            // The serializer is built for the runtime type, so a subclass of this manager reads
            // and writes its own root element and members.
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(this.GetType());
            System.IO.TextReader reader = null;
            object obj = null;

            try {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities named in the
                // file; the document is parsed only to read its declaration.
                doc.XmlResolver = null;
                doc.Load(filename);

                // If the file has no XML declaration, FirstChild is not one and the cast gives
                // null; that, or an unknown encoding name, falls back to ISO-8859-1.
                try {
                    var declaration = doc.FirstChild as System.Xml.XmlDeclaration;
                    _encoding = System.Text.Encoding.GetEncoding(declaration.Encoding);
                }
                catch {
                    _encoding = System.Text.Encoding.GetEncoding("ISO-8859-1");
                }

                // The file is read a second time with the encoding found above, and that encoding
                // is kept in _encoding so Save writes the file back the same way.
                reader = new System.IO.StreamReader(filename, _encoding);

                obj = serializer.Deserialize(reader);

                reader.Close();
            }
            catch(System.Exception) {
                // Any read or parse error is reported only as a false return value; the current
                // Config and CustomConfig stay as they were.
                obj = null;
            }
            finally {
                if(reader != null)
                    reader.Close();
            }

            var conf = obj as PxEthercatManager;
            if(conf == null)
                return false;

            // Only these two properties are taken from the loaded copy; everything else on this
            // instance is left unchanged.
            this.Config = conf.Config;
            this.CustomConfig = conf.CustomConfig;

            return true;
        }
        /// <summary>
        /// Saves configuration to xml file
        /// </summary>
        /// <param name="filename">File name</param>
        /// <returns>True if successful, otherwise false</returns>
        public bool Save(string filename) {
            bool ret = true;
            try {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(this.GetType());

                // Until Load has run, _encoding is null and the file is written as ISO-8859-1; an
                // existing file is overwritten, not appended to.
                using(var writer = new System.IO.StreamWriter(filename, false, _encoding ?? System.Text.Encoding.GetEncoding("ISO-8859-1")))
                    serializer.Serialize(writer, this);
            }
            catch {
                // Errors while serializing or opening the file are reported only through the
                // return value.
                ret = false;
            }
            return ret;
        }
        #endregion
    }
}
