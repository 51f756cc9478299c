/*
 * Models one slave device and the list of slaves. A slave is made of: identity and address info,
 * process data with TxPdo and RxPdo lists, a mailbox with send and receive areas and CoE init
 * commands, init commands, the previous port link, and distributed-clock values. Each constructor
 * creates its child objects, so a new slave and all its nested parts are never null. Lists follow
 * the same ignored-collection-plus-array pattern as the common types. Almost every value is kept
 * as raw text, with no parsing or range checks.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Velrazo.Ethercat.Slave {

    public class PxEthercatSlave {
        /// <summary>
        /// Every nested part is created here. When an element is missing from the XML, the matching
        /// property keeps this empty object instead of being null.
        /// </summary>
        public PxEthercatSlave() {
            this.Info = new PxEthercatSlaveInfo();
            this.ProcessData = new PxEthercatSlaveProcessData();
            this.Mailbox = new PxEthercatSlaveMailBox();
            this.InitCmds = new Ethercat.Common.PxEthercatInitCmds();
            this.PreviousPort = new PxEthercatSlavePreviousPort();
            this.DC = new PxEthercatSlaveDC();
        }

        [Common.PxEthercatNode("Info")]
        public PxEthercatSlaveInfo Info { get; set; }
        [Common.PxEthercatNode("ProcessData")]
        public PxEthercatSlaveProcessData ProcessData { get; set; }
        [Common.PxEthercatNode("Mailbox")]
        public PxEthercatSlaveMailBox Mailbox { get; set; }
        [Common.PxEthercatNode("InitCmds")]
        public Common.PxEthercatInitCmds InitCmds { get; set; }
        /// <summary>
        /// PreviousPort carries no marker attribute, unlike its siblings. It is still written by
        /// XmlSerializer like any public property.
        /// </summary>
        public PxEthercatSlavePreviousPort PreviousPort { get; set; }
        [Common.PxEthercatNode("DC")]
        public PxEthercatSlaveDC DC { get; set; }
    }

    /// <summary>
    /// Holds slaves in order. PxEthercatConfig fills and reads it through its SlaveXml array, one
    /// &lt;Slave&gt; element per entry.
    /// </summary>
    public class PxEthercatSlavesCollection : List<PxEthercatSlave> {
        public PxEthercatSlavesCollection() { }
    }

    /// <summary>
    /// These CoE init commands are separate from the slave-level InitCmds. They sit under Mailbox,
    /// so the two lists serialize in different places.
    /// </summary>
    public class PxEthercatSlaveCoE {
        public PxEthercatSlaveCoE() {
            this.InitCmds = new Common.PxEthercatInitCmds();
        }

        [Common.PxEthercatNode("InitCmds")]
        public Common.PxEthercatInitCmds InitCmds { get; set; }
    }

    /// <summary>
    /// All four clock values are kept as strings exactly as read. Nothing here checks that they are
    /// numeric.
    /// </summary>
    public class PxEthercatSlaveDC {
        public PxEthercatSlaveDC() {  }

        [Common.PxEthercatValue("ReferenceClock")]
        public string ReferenceClock { get; set; }
        [Common.PxEthercatValue("CycleTime0")]
        public string CycleTime0 { get; set; }
        [Common.PxEthercatValue("CycleTime1")]
        public string CycleTime1 { get; set; }
        [Common.PxEthercatValue("ShiftTime")]
        public string ShiftTime { get; set; }
    }

    public class PxEthercatSlaveInfo {
        public PxEthercatSlaveInfo() { }

        [Common.PxEthercatValue("Name")]
        [XmlIgnore]
        public string Name { get; set; }
        /// <summary>
        /// The slave name is written as CDATA. The setter copies the section's text back into Name.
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
        [Common.PxEthercatValue("PhysAddr")]
        public string PhysAddr { get; set; }
        [Common.PxEthercatValue("AutoIncAddr")]
        public string AutoIncAddr { get; set; }
        [Common.PxEthercatValue("Physics")]
        public string Physics { get; set; }

        #region From Eeprom info
        /// <summary>
        /// Vendor, product, revision and serial values are stored as text, so hex and decimal forms
        /// are not normalised.
        /// </summary>
        [Common.PxEthercatValue("VendorId")]
        public string VendorId { get; set; }
        [Common.PxEthercatValue("ProductCode")]
        public string ProductCode { get; set; }
        [Common.PxEthercatValue("RevisionNo")]
        public string RevisionNo { get; set; }
        [Common.PxEthercatValue("SerialNo")]
        public string SerialNo { get; set; }
        #endregion
    }

    public class PxEthercatSlaveMailBox {
        public PxEthercatSlaveMailBox() {
            this.Send = new PxEthercatSlaveMailboxSendData();
            this.Recv = new PxEthercatSlaveMailboxRecvData();
            this.CoE = new PxEthercatSlaveCoE();
        }

        [Common.PxEthercatNode("Send")]
        public PxEthercatSlaveMailboxSendData Send { get; set; }
        [Common.PxEthercatNode("Recv")]
        public PxEthercatSlaveMailboxRecvData Recv { get; set; }
        [Common.PxEthercatValue("Protocol")]
        public string Protocol { get; set; }
        [Common.PxEthercatNode("CoE")]
        public PxEthercatSlaveCoE CoE { get; set; }
    }

    public class PxEthercatSlaveMailboxSendData {
        public PxEthercatSlaveMailboxSendData() {  }

        [Common.PxEthercatValue("Start")]
        public string Start { get; set; }
        [Common.PxEthercatValue("Length")]
        public string Length { get; set; }
    }

    /// <summary>
    /// Inherits Start and Length from the send area and adds StatusBitAddr. A receive area
    /// therefore serializes all three values.
    /// </summary>
    public class PxEthercatSlaveMailboxRecvData : PxEthercatSlaveMailboxSendData {
        public PxEthercatSlaveMailboxRecvData() {  }

        [Common.PxEthercatValue("StatusBitAddr")]
        public string StatusBitAddr { get; set; }
    }

    public class PxEthercatSlavePdo {
        public PxEthercatSlavePdo() {
            this.Excludes = new Common.PxEthercatStringList();
            this.Entries = new PxEthercatSlavePdoEntriesCollection();
        }

        /// <summary>
        /// Sm is written as an attribute on the TxPdo or RxPdo element itself. Index, Name, the
        /// Exclude list and the Entry list are written as child elements.
        /// </summary>
        [XmlAttribute("Sm")]
        public string Sm { get; set; }
        public string Index { get; set; }
        public string Name { get; set; }
        [XmlIgnore]
        public Common.PxEthercatStringList Excludes { get; set; }
        /// <summary>
        /// Each excluded item is written as its own &lt;Exclude&gt; element. The setter clears
        /// first, and null leaves the list empty.
        /// </summary>
        [XmlElement("Exclude")]
        public string[] ExcludeXml {
            get {
                return this.Excludes.ToArray();
            }
            set {
                this.Excludes.Clear();
                if (value != null) {
                    this.Excludes.AddRange(value);
                }
            }
        }
        [XmlIgnore]
        public PxEthercatSlavePdoEntriesCollection Entries { get; set; }
        /// <summary>
        /// Entries are written in list order as repeated &lt;Entry&gt; elements. Assigning the
        /// array replaces all entries.
        /// </summary>
        [XmlElement("Entry")]
        public PxEthercatSlavePdoEntry[] EntryXml {
            get {
                return this.Entries.ToArray();
            }
            set {
                this.Entries.Clear();
                if (value != null) {
                    this.Entries.AddRange(value);
                }
            }
        }
    }

    public class PcEthercatSlavePdosCollection : List<PxEthercatSlavePdo>{ }

    /// <summary>
    /// Every entry field, including BitLen, stays as text. Any bit arithmetic has to parse these
    /// values first.
    /// </summary>
    public class PxEthercatSlavePdoEntry {
        public PxEthercatSlavePdoEntry() { }

        public string Index { get; set; }
        public string SubIndex { get; set; }
        public string BitLen { get; set; }
        public string Name { get; set; }
        public string DataType { get; set; }
    }

    public class PxEthercatSlavePdoEntriesCollection : List<PxEthercatSlavePdoEntry> { }

    public class PxEthercatSlavePreviousPort {
        public PxEthercatSlavePreviousPort() { }

        /// <summary>
        /// Selected is an attribute of the PreviousPort element, while Port and PhysAddr are child
        /// elements.
        /// </summary>
        [XmlAttribute("Selected")]
        public string Selected { get; set; }
        public string Port { get; set; }
        public string PhysAddr { get; set; }
    }

    /// <summary>
    /// Send and Recv hold bit ranges, while the two PDO lists describe the mapping. Send and Recv
    /// are created with the same type, and the PDO lists are created empty, so a slave without
    /// process data still serializes empty Send and Recv elements.
    /// </summary>
    public class PxEthercatSlaveProcessData {
        public PxEthercatSlaveProcessData() {
            this.Send = new PxEthercatSlaveSendReceiveData();
            this.Recv = new PxEthercatSlaveSendReceiveData();
            this.TxPdoCollection = new PcEthercatSlavePdosCollection();
            this.RxPdoCollection = new PcEthercatSlavePdosCollection();
        }

        [Common.PxEthercatNode("Send")]
        public PxEthercatSlaveSendReceiveData Send { get; set; }
        [Common.PxEthercatNode("Recv")]
        public PxEthercatSlaveSendReceiveData Recv { get; set; }
        [XmlIgnore]
        public PcEthercatSlavePdosCollection TxPdoCollection { get; set; }
        /// <summary>
        /// Each transmit PDO becomes a repeated &lt;TxPdo&gt; element. The getter returns a copy of
        /// the list, and the setter replaces the list's contents, with null leaving it empty.
        /// </summary>
        [XmlElement("TxPdo")]
        public PxEthercatSlavePdo[] TxPdoData { 
            get {
                return this.TxPdoCollection.ToArray();
            }
            set {
                this.TxPdoCollection.Clear();
                if (value != null) {
                    this.TxPdoCollection.AddRange(value);
                }
            }
        }
        [XmlIgnore]
        public PcEthercatSlavePdosCollection RxPdoCollection { get; set; }
        /// <summary>
        /// Works the same way as TxPdoData, but for &lt;RxPdo&gt; elements and RxPdoCollection.
        /// </summary>
        [XmlElement("RxPdo")]
        public PxEthercatSlavePdo[] RxPdoData {
            get {
                return this.RxPdoCollection.ToArray();
            }
            set {
                this.RxPdoCollection.Clear();
                if (value != null) {
                    this.RxPdoCollection.AddRange(value);
                }
            }
        }
    }

    public class PxEthercatSlaveSendReceiveData {
        public PxEthercatSlaveSendReceiveData() {  }

        /// <summary>
        /// BitStart and BitLength are plain strings, so no check ties them to the PDO entry sizes.
        /// </summary>
        [Common.PxEthercatValue("BitStart")]
        public string BitStart { get; set; }
        [Common.PxEthercatValue("BitLength")]
        public string BitLength { get; set; }
    }
}
