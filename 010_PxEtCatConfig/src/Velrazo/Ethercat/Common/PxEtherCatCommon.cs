/*
 * Declares three attribute classes that carry only a Name, plus the shared data shapes used by the
 * master and slave sections: init commands, a comma-joinable string list, and process variables.
 * Each list is kept in a property marked XmlIgnore and mirrored by an array property marked
 * XmlElement. XmlSerializer therefore reads and writes repeated elements through the array, and
 * the getter and setter copy to and from the list. Comment text is exposed a second time as a
 * CDATA section, so it is written as CDATA instead of escaped text.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Velrazo.Ethercat.Common {

    /// <summary>
    /// Xml node attribute
    /// </summary>
    public class PxEthercatNodeAttribute : Attribute {
        public PxEthercatNodeAttribute(string name) {
            this.Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>
    /// Xml list attribute
    /// </summary>
    public class PxEthercatListAttribute : Attribute {
        public PxEthercatListAttribute(string name) {
            this.Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>
    /// Xml attribute for a single value
    /// </summary>
    public class PxEthercatValueAttribute : Attribute {
        public PxEthercatValueAttribute(string name) {
            this.Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>
    /// Initial commands for slaves / master layer
    /// </summary>
    public class PxEthercatInitCmd {
        public PxEthercatInitCmd() {
            this.Transitions = new PxEthercatStringList();
        }

        [PxEthercatValue("Transitions")]
        [XmlIgnore]
        public PxEthercatStringList Transitions { get; set; }
        /// <summary>
        /// The getter returns a fresh array each time, so editing its slots does not change
        /// Transitions. The setter clears the list before refilling it, which keeps a reload from
        /// appending to old entries. A null array leaves the list empty. Each item is written as
        /// its own &lt;Transition&gt; element.
        /// </summary>
        [XmlElement("Transition")]
        public string[] TransitionXml {
            get {
                return this.Transitions.ToArray();
            }
            set {
                this.Transitions.Clear();
                if(value != null) {
                    this.Transitions.AddRange(value);
                }
            }
        }
        /// <summary>
        /// Only BeforeSlave and Cmd are parsed as integers. The remaining command fields keep their
        /// XML text exactly as read.
        /// </summary>
        [PxEthercatValue("BeforeSlave")]
        public int BeforeSlave { get; set; }
        [PxEthercatValue("Comment")]
        [XmlIgnore]
        public string Comment { get; set; }
        /// <summary>
        /// The getter builds a new CDATA node from a throwaway XmlDocument on every read. The
        /// setter copies the node's text back into Comment, which is the property that code should
        /// use.
        /// </summary>
        [XmlElement("Comment")]
        public XmlCDataSection CommentCDATA {
            get {
                return new XmlDocument().CreateCDataSection(Comment);
            }
            set {
                Comment = value.Value;
            }
        }
        [PxEthercatValue("Ccs")]
        public string Ccs { get; set; }
        [PxEthercatValue("Timeout")]
        public string Timeout { get; set; }
        [PxEthercatValue("Requires")]
        public string Requires { get; set; }
        [PxEthercatValue("Cmd")]
        public int Cmd { get; set; }
        [PxEthercatValue("Adp")]
        public string Adp { get; set; }
        [PxEthercatValue("Ado")]
        public string Ado { get; set; }
        [PxEthercatValue("Data")]
        public string Data { get; set; }
        [PxEthercatValue("DataLength")]
        public string DataLength { get; set; }
        [PxEthercatValue("Retries")]
        public string Retries { get; set; }
    }

    public class PxEthercatInitCmdsCollection : System.Collections.Generic.List<PxEthercatInitCmd>{ }

    /// <summary>
    /// Wraps the command list so that each command serializes as a repeated &lt;InitCmd&gt; element
    /// inside one container element.
    /// </summary>
    public class PxEthercatInitCmds {
        public PxEthercatInitCmds() {
            this.InitCmds = new PxEthercatInitCmdsCollection();
        }

        [PxEthercatList("InitCmd")]
        [XmlIgnore]
        public PxEthercatInitCmdsCollection InitCmds { get; set; }
        [XmlElement("InitCmd")]
        public PxEthercatInitCmd[] InitCmdXml {
            get {
                return this.InitCmds.ToArray();
            }
            set {
                this.InitCmds.Clear();
                if (value != null) {
                    this.InitCmds.AddRange(value);
                }
            }
        }
    }

    /// <summary>
    /// List container for strings
    /// </summary>
    public class PxEthercatStringList : List<string> {
        /// <summary>
        /// Joins the items with a bare comma and no spaces. For example, ["A","B","C"] gives
        /// "A,B,C", a single item gives just that item, and an empty list gives "".
        /// </summary>
        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach(string str in this) {
                if(first) {
                    sb.Append(str);
                    first = false;
                }
                else {
                    sb.Append(",");
                    sb.Append(str);
                }
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// Cyclic and acyclic process data defined EtherCAT PDO entry
    /// </summary>
    public class PxEthercatVariable {
        #region Constructor
        public PxEthercatVariable() { }
        #endregion

        [PxEthercatNode("Name")]
        public string Name { get; set; }
        [PxEthercatNode("Comment")]
        [XmlIgnore]
        public string Comment { get; set; }
        /// <summary>
        /// Uses the same CDATA mirror as the init command comment: a new section on each read, and
        /// its text copied into Comment on write.
        /// </summary>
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
        /// DataType, BitSize and BitOffs are kept as raw strings, with no numeric parsing or range
        /// check.
        /// </summary>
        [PxEthercatNode("DataType")]
        public string DataType { get; set; }
        [PxEthercatNode("BitSize")]
        public string BitSize { get; set; }
        [PxEthercatNode("BitOffs")]
        public string BitOffs { get; set; }
    }

    /// <summary>
    /// Collection of process data (in this context cyclic and acyclic variables)
    /// </summary>
    public class PxEthercatVariablesCollection : List<PxEthercatVariable> {
    }
}
