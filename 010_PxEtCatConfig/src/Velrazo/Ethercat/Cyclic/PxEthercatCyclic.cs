/*
 * Models the cyclic part of the configuration. One frame holds a list of commands, and each
 * command carries its allowed states, a comment and integer addressing fields. Lists and comments
 * follow the same mirror pattern as the common types: an ignored collection, plus an array or
 * CDATA property that XmlSerializer actually reads and writes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Velrazo.Ethercat.Common;

namespace Velrazo.Ethercat.Cyclic {
    public class PxEthercatCyclic {
        public PxEthercatCyclic() {
            this.Frame = new PxEthercatCyclicFrame();
        }

        public PxEthercatCyclicFrame Frame { get; set; }
    }

    public class PxEthercatCyclicCmd {
        public PxEthercatCyclicCmd() {
            this.States = new PxEthercatStringList();
        }

        [Common.PxEthercatNode("States"), XmlIgnore]
        public PxEthercatStringList States { get; set; }
        /// <summary>
        /// [XmlElement] with no name takes the property name, so each state becomes its own
        /// &lt;State&gt; element. The getter returns a copy, and the setter clears the list first,
        /// so null leaves it empty.
        /// </summary>
        [XmlElement]
        public string[] State {
            get {
                return this.States.ToArray();
            }
            set {
                this.States.Clear();
                if(value != null) {
                    this.States.AddRange(value);
                }
            }
        }
        [Common.PxEthercatNode("Comment"), XmlIgnore]
        public string Comment { get; set; }

        [XmlElement("Comment")]
        public XmlCDataSection CommentCDATA {
            get {
                return new XmlDocument().CreateCDataSection(Comment);
            }
            set {
                Comment = value.Value;
            }
        }
        /// <summary>
        /// Unlike the string-typed fields of init commands, these fields are ints. A non-numeric
        /// value in the XML would make deserialization of the whole file fail.
        /// </summary>
        [Common.PxEthercatNode("Cmd")]
        public int Cmd { get; set; }
        [Common.PxEthercatNode("Addr")]
        public int Addr { get; set; }
        [Common.PxEthercatNode("DataLength")]
        public int DataLength { get; set; }
        [Common.PxEthercatNode("Cnt")]
        public int Cnt { get; set; }
        [Common.PxEthercatNode("Adp")]
        public int Adp { get; set; }
        [Common.PxEthercatNode("Ado")]
        public int Ado { get; set; }

        [Common.PxEthercatNode("InputOffs")]
        public int InputOffs { get; set; }
        [Common.PxEthercatNode("OutputOffs")]
        public int OutputOffs { get; set; }
    }

    public class PxEthercatCyclicCmdsCollection : List<PxEthercatCyclicCmd> { }

    public class PxEthercatCyclicFrame {
        public PxEthercatCyclicFrame() {
            this.Commands = new PxEthercatCyclicCmdsCollection();
        }

        [XmlIgnore]
        public PxEthercatCyclicCmdsCollection Commands { get; set; }
        /// <summary>
        /// Each command is written as a repeated &lt;Cmd&gt; element inside &lt;Frame&gt;.
        /// Assigning the array replaces the whole list rather than adding to it.
        /// </summary>
        [XmlElement]
        public PxEthercatCyclicCmd[] Cmd {
            get {
                return this.Commands.ToArray();
            }
            set {
                this.Commands.Clear();
                if(value != null)
                    this.Commands.AddRange(value);
            }
        }
    }
}
