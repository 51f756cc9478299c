/*
 * Models the master section: identity and frame addressing in Info, a mailbox state area, and the
 * master's init commands. The constructor creates all three, so a new master has empty, non-null
 * parts. A part that is absent from the XML keeps its empty object.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Velrazo.Ethercat.Master {
    public class PxEthercatMaster {
        #region Construction
        public PxEthercatMaster() {
            this.Info = new PxEthercatMasterInfo();
            this.MailboxStates = new PxEthercatMasterMailBoxStates();
            this.InitCmds = new Common.PxEthercatInitCmds();
        }
        #endregion

        [Common.PxEthercatNode("Info")]
        public PxEthercatMasterInfo Info { get; set; }
        public PxEthercatMasterMailBoxStates MailboxStates { get; set; }
        [Common.PxEthercatNode("InitCmds")]
        public Ethercat.Common.PxEthercatInitCmds InitCmds { get; set; }
    }

    public class PxEthercatMasterInfo {
        public PxEthercatMasterInfo() { }

        [Common.PxEthercatValue("Name")]
        [XmlIgnore]
        public string Name { get; set; }
        /// <summary>
        /// Name is written as CDATA. The setter copies the section's text into Name, which is the
        /// property to use in code.
        /// </summary>
        [XmlElement("Name")]
        public XmlCDataSection NameCDATA {
            get {
                return new XmlDocument().CreateCDataSection(Name);
            }
            set {
                Name = value.Value;
            }
        }
        [Common.PxEthercatValue("Destination")]
        public string Destination { get; set; }
        [Common.PxEthercatValue("Source")]
        public string Source { get; set; }
        [Common.PxEthercatValue("EtherType")]
        public string EtherType { get; set; }
    }

    public class PxEthercatMasterMailBoxStates {
        /// <summary>
        /// StartAddr is text and Count is a number. With these defaults, a new object serializes as
        /// StartAddr "0" and Count 0 rather than omitting the fields.
        /// </summary>
        public PxEthercatMasterMailBoxStates() {
            this.StartAddr = "0";
            this.Count = 0;
        }

        public string StartAddr { get; set; }
        public int Count { get; set; }
    }
}
