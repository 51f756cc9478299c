/*
 * Models the CANopen configuration of one node: its node number, description-file path, a timeout
 * block, a list of PDOs with their configuration and mapping, and a list of parameters, plus a
 * sortable list of nodes. The node data and its parts share three paths: FromXml and ToXml
 * round-trip them through XmlNode and the PxXmlOutput builder, each element nesting its children's
 * elements; ToString(indent, edsData) renders comma-separated text lines such as NODO, PDO,
 * COB-ID, PCFG, NPAR and OBJ, with nested lines indented further; Clone and CopyFrom make deep
 * copies. PDO COB-IDs are derived from node number, PDO type and PDO number, and can be kept or
 * reset to 0 when copying.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using Velrazo.Core.Xml;

using EldeTro.CANOpen.DeviceInfo;
using EldeTro.Utils;

namespace EldeTro.CANOpen
{
    #region VTBObjectCANOpenNodeData

    public class VTBObjectCANOpenNodeData
    {
        #region Atributes
        /// <summary>
        /// The node data owns these three members; the properties expose them through getters only,
        /// and only Clone puts new instances in place.
        /// </summary>
        private VTBObjectCANOpenCfgTo _cfgTimeout = new VTBObjectCANOpenCfgTo();
        private VTBObjectCANOpenPDOCollection _pdos = new VTBObjectCANOpenPDOCollection();
        private VTBObjectCANOpenParametersCollection _parameters = new VTBObjectCANOpenParametersCollection();
        #endregion

        #region Constructors
        public VTBObjectCANOpenNodeData()
        {
            
        }
        
        #endregion

        #region Clone

        public VTBObjectCANOpenNodeData Clone()
        {
            return Clone(true);
        }
        
        /// <summary>
        /// Deep copy. A Node of zero or less becomes 1, so a Node set to -1 by a failed parse in
        /// FromXml comes back as 1. AxisId and StartAddr are not copied and stay 0 in the copy.
        /// updateCobId goes to the PDO list: true copies each PDO's CobId, false leaves it at 0.
        /// </summary>
        public VTBObjectCANOpenNodeData Clone(bool updateCobId)
        {
            VTBObjectCANOpenNodeData nd = new VTBObjectCANOpenNodeData();          
            nd.Node = this.Node;
            if (nd.Node <= 0)
            {
                nd.Node = 1;
            }
            nd.EdsFile      = this.EdsFile;
            nd._cfgTimeout  = this.CfgTimeout.Clone();
            nd._parameters  = this.Parameters.Clone();
            nd._pdos        = this.PDOs.Clone(updateCobId);
            return nd;
        }

        #endregion

        #region Properties
        
        public int Node { get; set; }

        public int AxisId { get; set; }

        public string EdsFile { get; set; }

        public int StartAddr { get; set; }

        public VTBObjectCANOpenCfgTo CfgTimeout
        {
            get { return _cfgTimeout; }
        }

        public VTBObjectCANOpenPDOCollection PDOs
        {
            get { return _pdos; }
        }

        public VTBObjectCANOpenParametersCollection Parameters
        {
            get { return _parameters; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Text form: a "NODO,&lt;node&gt;" line, then the timeout, PDO and parameter blocks, each
        /// given one tab of indent. For Node 3 the first line is "NODO,3".
        /// </summary>
        public string ToString(VTBCANOpenDeviceFile edsData)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("NODO,{0}\n", this.Node.ToString());

            string indent = "\t";
            sb.Append(this.CfgTimeout.ToString(indent, edsData));
            sb.Append(this.PDOs.ToString(indent, edsData));
            sb.Append(this.Parameters.ToString(indent, edsData));

            return sb.ToString();
        }

        #region Xml

        /// <summary>
        /// Returns false only for null or a node not named CanOpen; otherwise true even if no child
        /// matched. Children may come in any order, and PDO and parameter entries are appended to
        /// the current collections rather than replacing them.
        /// </summary>
        public bool FromXml(XmlNode node)
        {
            if (node == null) return false;
            if (node.Name != "CanOpen") return false;

            foreach (XmlNode sn in node.ChildNodes)
            {
                if (sn.Name == "Node")
                {
                    // A Node that is not a decimal integer is stored as -1.
                    try { Node = Convert.ToInt32(sn.InnerText);   }
                    catch { Node = -1; } 
                }
                else if (sn.Name == "EdsFile")
                {
                    EdsFile = sn.InnerText;
                }
                else if (sn.Name == "CfgTimeout")
                {
                    CfgTimeout.FromXml(sn);
                   
                }
                else if (sn.Name == "PDOs")
                {
                    PDOs.FromXml(sn);
                }
                else if (sn.Name == "Parameters")
                {
                    Parameters.FromXml(sn);
                }

            }
                        
            return true;
        }

        public bool ToXml(PxXmlOutput output)
        {
            if (output == null) return false;

            // EdsFile is written before Node; FromXml accepts either order. The CanOpen element is
            // closed only after the three child blocks, which write their own elements inside it.
            output.Node("CanOpen").Within().
                Node("EdsFile").InnerText(EdsFile).
                Node("Node").InnerText(Node.ToString());

            CfgTimeout.ToXml(output);
            PDOs.ToXml(output);
            Parameters.ToXml(output);

            output.EndWithin();

            return true;
        }

        #endregion

        /// <summary>
        /// Only stores the path; no PDOs or parameters are created here.
        /// </summary>
        public void CreateFromEds(string edsFile)
        {
            EdsFile = edsFile;
           
        }

        /// <summary>
        /// Returns a clone of d, not of this. With updateCobId false the clone's PDOs start at
        /// CobId 0, and each one whose Name matches a PDO of this takes that PDO's CobId: if this
        /// has TX1 at 0x185 and d has TX1 and TX2, the result has TX1 at 0x185 and TX2 at 0. With
        /// true, d's own CobIds are kept.
        /// </summary>
        public VTBObjectCANOpenNodeData CreateFromData(VTBObjectCANOpenNodeData d, bool updateCobId)
        {
            VTBObjectCANOpenNodeData nd = d.Clone(updateCobId);

            // Busca si hay PDOs con iguales nombres y mantiene los COBIDs
            if (!updateCobId)
            {
                foreach (VTBObjectCANOpenPDO pdo_1 in this.PDOs)
                {
                    VTBObjectCANOpenPDO pdo_2 = nd.PDOs.Find(pdo_1.Name);

                    if (pdo_2 != null) pdo_2.CobId = pdo_1.CobId;
                    
                }
            }

            return nd;
        }

        #endregion
    }

    #endregion

    #region VTBObjectCANOpenNodesDataCollection

    /// <summary>
    /// List of node configurations that also acts as its own comparer for Sort.
    /// </summary>
    public class VTBObjectCANOpenNodesDataCollection : 
                    List<VTBObjectCANOpenNodeData>, IComparer<VTBObjectCANOpenNodeData>
    {
        #region Constructors

        public VTBObjectCANOpenNodesDataCollection()
        {}

        #endregion

        #region Methods

        /// <summary>
        /// Linear scan; true on the first entry with the given Node number, false for an empty
        /// list.
        /// </summary>
        public bool ContainsNode(int node)
        {
            if (this.Count <= 0) return false;

            foreach (VTBObjectCANOpenNodeData cd in this)
            {
                if (cd.Node == node) return true;
            }
            
            return false;
        }


        #region IComparer<VTBObjectCANOpenNodeData> Members

        /// <summary>
        /// Orders by Node, ascending. A null on either side compares equal to anything.
        /// </summary>
        public int Compare(VTBObjectCANOpenNodeData x, VTBObjectCANOpenNodeData y)
        {
            if (x == null) return 0;
            if (y == null) return 0;

            if (y.Node < x.Node) return 1;
            if (x.Node < y.Node) return -1;
            return 0;
        
        }

        #endregion

        /// <summary>
        /// Hides the parameterless List.Sort and sorts in place by Node, with this collection as
        /// the comparer; List.Sort is not stable, so entries with equal Node may change order.
        /// </summary>
        public void Sort()
        {
            Sort(this);
        }

        #endregion
    }
    #endregion

    #region VTBObjectCANOpenConfigParameters

    #region VTBObjectCANOpenParameter
    /// <summary>
    /// An entry with index, subindex, byte count and integer value; IsHexadecimal changes only how
    /// ToString prints Value.
    /// </summary>
    public class VTBObjectCANOpenParameter : VTBObjectCANOpenData
    {
        #region Constructors

        public VTBObjectCANOpenParameter()
        {

            Value = 0;
        }

        public VTBObjectCANOpenParameter Clone()
        {
            VTBObjectCANOpenParameter pars = new VTBObjectCANOpenParameter();
            pars.Name                   = this.Name;
            pars.Index                  = this.Index;
            pars.Subindex               = this.Subindex;
            pars.Dimension              = this.Dimension;
            pars.Value                  = this.Value;
            pars.IsHexadecimal          = this.IsHexadecimal;

            return pars;
        }

        /// <summary>
        /// Copies field by field into this instance; a null source throws ApplicationException
        /// rather than leaving fields unchanged.
        /// </summary>
        public void CopyFrom(VTBObjectCANOpenParameter src)
        {
            if (src == null)
            {
                throw new ApplicationException("Invalid Parameter source");
            }

            Name            = src.Name;
            Index           = src.Index;
            Subindex        = src.Subindex;
            Dimension       = src.Dimension;
            Value           = src.Value;
            IsHexadecimal   = src.IsHexadecimal;
        }
        #endregion

        #region Properties

        public int Value { get; set; }

        public bool IsHexadecimal { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Example: Index 0x6040, Subindex 0, Dimension 2, Value 15, hex flag set gives
        /// "OBJ,h6040,0", "NBYTE,2", "VAL,hF". Without the hex flag the last line is "VAL,15".
        /// The .cop readers take the subindex after OBJ as hex.
        /// </summary>
        public string ToString(string indent, VTBCANOpenDeviceFile edsData)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("{0}OBJ,h{1:X04},{2:X}\n", indent, this.Index, this.Subindex);
            sb.AppendFormat("{0}NBYTE,{1}\n", indent, this.Dimension);
            if (!this.IsHexadecimal)
                sb.AppendFormat("{0}VAL,{1}\n", indent, this.Value); 
            else
                sb.AppendFormat("{0}VAL,h{1:X}\n", indent, this.Value); 
            return sb.ToString();
        }

        #region Xml

        /// <summary>
        /// Returns false only for null or a node not named Data; every other node yields true, so a
        /// Data element with no children gives an entry holding only its defaults. Index, Subindex
        /// and Value go through VTBCANOpenDataConverter.StringToData before conversion, while
        /// Dimension is read as plain decimal.
        /// </summary>
        public override bool FromXml(XmlNode node)
        {
            if (node == null) return false;
            if (node.Name != "Data") return false;

            foreach (XmlNode sn in node.ChildNodes)
            {
                if (sn.Name == "Name")
                {
                    Name = sn.InnerText;
                    continue;
                }   
                else if (sn.Name == "Index")
                {
                    // An index that fails to convert is stored as 0, as is the subindex below.
                    try { Index = Convert.ToInt32(VTBCANOpenDataConverter.StringToData(sn.InnerText));   }
                    catch { Index = 0; } 
                    continue;
                }

                else if (sn.Name == "Subindex")
                {
                    try { Subindex = Convert.ToInt32(VTBCANOpenDataConverter.StringToData(sn.InnerText)); }
                    catch { Subindex = 0; } 
                    continue;
                }

                else if (sn.Name == "Dimension")
                {
                    try { Dimension = Convert.ToInt32(sn.InnerText); }
                    catch { Dimension = 0; } 
                    continue;
                }

                else if (sn.Name == "Value")
                {
                    try { Value = Convert.ToInt32(VTBCANOpenDataConverter.StringToData(sn.InnerText)); }
                    catch { Dimension = 0; } 
                    continue;
                }

                else if (sn.Name == "IsHexadecimal")
                {
                    try { IsHexadecimal = Convert.ToBoolean(sn.InnerText); }
                    catch { Dimension = 0; }
                }

            }

            return true;
        }

        public override bool ToXml(PxXmlOutput output)
        {
            if (output == null) return false;

            // Index is formatted with X04 and Subindex with X, matching ToString; Value uses the
            // converter's default format. FromXml reads all three back through StringToData.
            output.Node("Data").Within().
                Node("Name").InnerText(Name).
                Node("Index").InnerText(VTBCANOpenDataConverter.DataToString(Index, "X04")).
                Node("Subindex").InnerText(VTBCANOpenDataConverter.DataToString(Subindex, "X")).
                Node("Dimension").InnerText(Dimension.ToString()).
                Node("Value").InnerText(VTBCANOpenDataConverter.DataToString(Value)).
                Node("IsHexadecimal").InnerText(IsHexadecimal.ToString()).
            EndWithin();

            return true; 
        }

        #endregion

        #endregion
    }
    #endregion

    #region VTBObjectCANOpenParametersCollection

    public class VTBObjectCANOpenParametersCollection : List<VTBObjectCANOpenParameter>
    {
        #region Constructors

        public VTBObjectCANOpenParametersCollection()
        {}

        #endregion

        #region Methods

        /// <summary>
        /// Deep copy: each parameter is cloned, so edits to the copy leave this list unchanged.
        /// </summary>
        public VTBObjectCANOpenParametersCollection Clone()
        {
            VTBObjectCANOpenParametersCollection pl = new VTBObjectCANOpenParametersCollection();

            foreach (VTBObjectCANOpenParameter p in this)
            {
                VTBObjectCANOpenParameter np = p.Clone();
                pl.Add(np);
            }

            return pl;
        }

        /// <summary>
        /// Clears before the null check, so a null source leaves this list empty.
        /// </summary>
        public void CopyFrom(VTBObjectCANOpenParametersCollection src)
        {
            this.Clear();
            if (src == null) return;
            foreach (VTBObjectCANOpenParameter p in src)
            {
                VTBObjectCANOpenParameter np = p.Clone();
                Add(np);
            }
        }
       
        /// <summary>
        /// Adiciona un parametro a la lista y lo devuelve para configurarlo
        /// </summary>
        public VTBObjectCANOpenParameter AddNew()
        {
            // The new entry is already in the list when returned; fields other than Name keep
            // constructor defaults, with Value 0.
            VTBObjectCANOpenParameter pars = new VTBObjectCANOpenParameter();
            pars.Name = "?";

            Add(pars);

            return pars;
        }

        public string ToString(string indent, VTBCANOpenDeviceFile edsData)
        {
            StringBuilder sb = new StringBuilder();

            // The NPAR count includes every parameter, and each one's OBJ, NBYTE and VAL lines
            // follow at indent plus two tabs; with the one-tab indent from the node data they
            // start with three tabs.
            sb.AppendFormat("{0}NPAR,{1}\n", indent, this.Count);

            string subIndent = indent + "\t\t";
            foreach (VTBObjectCANOpenParameter pars in this)
            {
                sb.Append(pars.ToString(subIndent, edsData));
            }    

            return sb.ToString();
        }
        #region Xml

         public bool FromXml(XmlNode node)
         {
             if (node == null) return false;
             if (node.Name != "Parameters")  return false;

             // Children not named Data, including whitespace or comment nodes, make FromXml return
             // false and are skipped. Parsed entries are appended to whatever the list already
             // holds.
             foreach (XmlNode sn in node.ChildNodes)
             {
                 VTBObjectCANOpenParameter pars = new VTBObjectCANOpenParameter();
                 if (pars.FromXml(sn))
                 {
                     Add(pars);
                 }

             }

             return true;
         }

         public bool ToXml(PxXmlOutput output)
         {
             if (output == null) return false;

             // Entries are written in list order inside one Parameters element, the name FromXml
             // checks.
             output.Node("Parameters").Within();

             foreach (VTBObjectCANOpenParameter pars in this)
             {
                 pars.ToXml(output);
             }

             output.EndWithin();

             return true;
         }
        #endregion

        #endregion
    }
    #endregion

    #endregion

    #region VTBObjectCANOpenConfig

    /// <summary>
    ///  Configuration object
    /// </summary>
    public class VTBObjectCANOpenPcfg
    {
       
        #region Constructors

        /// <summary>
        /// RTR is stored as a bit of Flags, so setting it false here only clears that bit of the
        /// zero just assigned.
        /// </summary>
        public VTBObjectCANOpenPcfg()
        {
            Flags = 0;
            Comm = 0;
            Inh_Time = 0;
            Event_Time = 0;
            RTR = false;
        }

        /// <summary>
        /// Flags is copied before RTR; the RTR setter then rewrites the same bit with the value it
        /// already holds, so the copy's Flags equal the source's.
        /// </summary>
        public VTBObjectCANOpenPcfg Clone()
        {
            VTBObjectCANOpenPcfg pc = new VTBObjectCANOpenPcfg();
            pc.Flags            = this.Flags;
            pc.Comm             = this.Comm;
            pc.Inh_Time         = this.Inh_Time;
            pc.Event_Time       = this.Event_Time;
            pc.RTR              = this.RTR;
            
            return pc;
        }

        /// <summary>
        /// Throws ApplicationException on null, so VTBObjectCANOpenPDO.CopyFrom fails the same way
        /// when its source has no Pcfg.
        /// </summary>
        public void CopyFrom(VTBObjectCANOpenPcfg src)
        {
            if (src == null)
            {
                throw new ApplicationException("Invalid PCfg");
            }
            Flags           = src.Flags;
            Comm            = src.Comm;
            Inh_Time        = src.Inh_Time;
            Event_Time      = src.Event_Time;
            RTR             = src.RTR;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Bit field; RTR reads and writes one bit of it through GetFlagState and SetFlagState, and
        /// ToString prints it as two hex digits.
        /// </summary>
        public int Flags { get; set; }

        public int Comm { get; set; }

        public int Inh_Time { get; set; }

        public int Event_Time { get; set; }

        public bool RTR
        {
            get { return GetFlagState(CANOpenPcfgFlag.RTR); }
            set { SetFlagState(CANOpenPcfgFlag.RTR, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears with AND NOT and sets with OR, leaving the other bits alone: with Flags 0x05,
        /// clearing a flag whose value is 0x04 gives 0x01, and setting it again gives 0x05.
        /// </summary>
        public void SetFlagState(CANOpenPcfgFlag f, bool set)
        {
            if (!set)
            {
                Flags = Flags & (~ (int)f) ;
            }
            else
            {
                Flags |= (int)f;
            }
        }

        /// <summary>
        /// True only when every bit of f is set in Flags.
        /// </summary>
        public bool GetFlagState(CANOpenPcfgFlag f)
        {
            return ((Flags & (int)f) == (int) f);
        }

        #region Xml

        /// <summary>
        /// Children are read in document order, so RTR and Flags interact: an RTR child after Flags
        /// overrides that bit, and a Flags child after RTR overwrites it. ToXml writes Flags before
        /// RTR, so its own output reads back unchanged. Values that fail to parse become 0, and RTR
        /// is true only for the exact text "1".
        /// </summary>
        public bool FromXml(XmlNode node)
        {
            if (node == null) return false;
            if (node.Name != "PCfg") return false;
            
            foreach (XmlNode sn in node.ChildNodes)
            {
                if (sn.Name == "Flags")
                {
                    try { Flags  = Convert.ToInt32(sn.InnerText);   }
                    catch { Flags = 0; } 
                    continue;
                }
                            
                if (sn.Name == "Comm")
                {
                    try { Comm  = VTBCANOpenDataConverter.StringToData(sn.InnerText); }
                    catch { Comm = 0; } 
                    continue;
                }

                if (sn.Name == "Inh_Time")
                {
                    try { Inh_Time  = VTBCANOpenDataConverter.StringToData(sn.InnerText); }
                    catch { Inh_Time = 0; } 
                    continue;
                }

                if (sn.Name == "Event_Time")
                {
                    try { Event_Time = VTBCANOpenDataConverter.StringToData(sn.InnerText); }
                    catch { Event_Time = 0; } 
                    continue;
                }

                if (sn.Name == "RTR")
                {
                    try { RTR = (sn.InnerText == "1" ? true : false); }
                    catch { RTR = false; } 
                }

            }

            return true;    
        }

        public bool ToXml(PxXmlOutput output)
        {
            if (output == null) return false;

            output.Node("PCfg").Within().
                Node("Flags").InnerText(Flags.ToString()).
                Node("Comm").InnerText(VTBCANOpenDataConverter.DataToString(Comm)).
                Node("Inh_Time").InnerText(VTBCANOpenDataConverter.DataToString(Inh_Time)).
                Node("Event_Time").InnerText(VTBCANOpenDataConverter.DataToString(Event_Time)).
                Node("RTR").InnerText(this.RTR == false ? "0" : "1").
            EndWithin(); 

            return true; 
        }

        #endregion

        public string ToString(string indent, VTBCANOpenDeviceFile edsData)
        {
            StringBuilder sb = new StringBuilder();

            // Flags is printed as at least two hex digits, so 5 gives "PCFG,h05"; RTR has no line
            // of its own because it is part of Flags. The three timing lines are indented two tabs
            // deeper than PCFG.
            sb.AppendFormat("{0}PCFG,h{1:X02}\n", indent, Flags);
            string subIndent = indent + "\t\t";
            sb.AppendFormat("{0}COMM,{1}\n", subIndent, VTBCANOpenDataConverter.DataToString(Comm));
            sb.AppendFormat("{0}INH_TIME,{1}\n", subIndent, VTBCANOpenDataConverter.DataToString(Inh_Time));
            sb.AppendFormat("{0}EVENT_TIME,{1}\n", subIndent, VTBCANOpenDataConverter.DataToString(Event_Time));
            
            return sb.ToString();
        }

        #endregion
    }

    #endregion

    #region VTBObjectCANOpenPDO

    public class VTBObjectCANOpenPDO
    {
        #region Constants

        /// <summary>
        /// COB-ID bases for PDO number 1 of each type; each further PDO number adds NextCobId.
        /// </summary>
        public const int StartTxCobId = 0x180;

        public const int StartRxCobId = 0x200;

        public const int NextCobId = 0x100;

        public const string COBID_DEF = "COBID";

        public const string COMM_DEF = "COMM";

        public const string INH_TIME_DEF = "INH_TIME";

        public const string EVENT_TIME_DEF = "EVENT_TIME";

        public const string RTR_DEF = "RTR";

        #endregion

        #region Constructors

        /// <summary>
        /// A new PDO is TX number 1 with an empty configuration and mapping; CobId starts at 0 and
        /// Mode at its enum's default value.
        /// </summary>
        public VTBObjectCANOpenPDO()
        {
            PdoType = PDOType.TX;
            Id = 1;
            Pcfg = new VTBObjectCANOpenPcfg();
            Nmap = new VTBObjectCANOpenDataCollection();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Type base plus 0x100 for each PDO number after the first, plus the node number. TX PDO 2
        /// on node 5 gives 0x180 + 0x100 + 5 = 0x285; RX PDO 1 on node 3 gives 0x203. Only
        /// computes: CobId is not changed, and Mode is not checked as it is in UpdateCobIds.
        /// </summary>
        public int CalculateCobId(int node)
        {
            int rv = 0;

            if (PdoType == PDOType.RX)
            {
                rv = StartRxCobId;
            }
            else
            {
                rv = StartTxCobId;
            }

            rv += NextCobId * (Id - 1) + node;

            return rv;
        }

        #endregion

        #region Clone

        public VTBObjectCANOpenPDO Clone()
        {
            return Clone(true);
        }

        /// <summary>
        /// When updateCobId is true the CobId is copied; when false the copy keeps 0. Pcfg and Nmap
        /// are cloned rather than shared.
        /// </summary>
        public VTBObjectCANOpenPDO Clone(bool updateCobId)
        {
            VTBObjectCANOpenPDO npdo = new VTBObjectCANOpenPDO();
            npdo.PdoType    = this.PdoType;
            npdo.Id         = this.Id;
            npdo.Mode       = this.Mode;
            if(updateCobId)
                npdo.CobId = this.CobId;
            npdo.Pcfg       = this.Pcfg.Clone();
            npdo.Nmap       = this.Nmap.Clone();

            return npdo;
        }

        /// <summary>
        /// Unlike Clone, always copies CobId. Pcfg is copied into the existing instance, while Nmap
        /// is replaced by a fresh clone; a null source throws ApplicationException.
        /// </summary>
        public void CopyFrom(VTBObjectCANOpenPDO src)
        {
            if (src == null)
            {
                throw new ApplicationException("Invalid PDO source");
            }

            PdoType = src.PdoType;
            Id      = src.Id;
            Mode    = src.Mode;
            CobId   = src.CobId;
            Pcfg.CopyFrom(src.Pcfg);
            Nmap    = src.Nmap.Clone();
        }

        #endregion


        #region Properties

        public PDOType PdoType { get; set; }

        public int Id { get; set; }

        public PDOModality Mode { get; set; }

        public int CobId { get; set; }

        public VTBObjectCANOpenPcfg Pcfg { get; set; }

        public VTBObjectCANOpenDataCollection Nmap { get; set; }

        /// <summary>
        /// Type name followed by number, such as "TX1" or "RX3"; Find and CreateFromData pair PDOs
        /// by it.
        /// </summary>
        public string Name
        {
            get { return PdoType + Id.ToString();  }
        }

        #endregion

        #region Methods


        /// <summary>
        /// Returns an empty string for NotConfigured, which the collection's ToString skips.
        /// </summary>
        public string ToString(string indent, VTBCANOpenDeviceFile edsData)
        {
            if (this.Mode == PDOModality.NotConfigured) return string.Empty;

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}PDO,{1},{2}\n", indent, PdoType, Id.ToString());
            string subIndent = indent + "\t\t";
            sb.AppendFormat("{0}COB-ID,h{1}\n",
                    subIndent,
                    VTBCANOpenDataConverter.DataToString(CobId, "X"));

            // Disabled is printed as Manual and also passed to GetByteData as Manual; other modes
            // go through unchanged.
            PDOModality mode = this.Mode;
            switch (this.Mode)
            {
                case PDOModality.Disabled:
                    mode = PDOModality.Manual;
                    break;
            }

            sb.AppendFormat("{0}MODO,{1}\n", subIndent, mode);

            // Only RX PDOs get a byte value from the mapping; TX PDOs always print "BYTE,0".
            if (this.PdoType == PDOType.RX)
            {
                sb.AppendFormat("{0}BYTE,{1}\n", subIndent, this.Nmap.GetByteData(mode));
            }
            else
            {
                sb.AppendFormat("{0}BYTE,{1}\n", subIndent, "0");
            }

            // Pcfg and Nmap lines use subIndent, and Pcfg adds two more tabs for its timing lines.
            sb.Append(Pcfg.ToString(subIndent, edsData));
            sb.Append(Nmap.ToString(subIndent, edsData));

            return sb.ToString();
        }

        #region Xml

             /// <summary>
             /// Returns false only for null or a node not named PDO. Id and CobId have no try, so
             /// bad text there throws out of this method, while a bad PdoType falls back to TX and
             /// a bad Mode to Disabled. CobId is parsed as base 16.
             /// </summary>
             public bool FromXml(XmlNode node)
             {
                 if (node == null) return false;
                 if (node.Name != "PDO") return false;
                 foreach (XmlNode sn in node.ChildNodes)
                 {
                     if (sn.Name == "PdoType")
                     {
                         try { PdoType = (PDOType)Enum.Parse(typeof(PDOType), sn.InnerText); }
                         catch { PdoType = PDOType.TX; } 
                         continue;
                     }

                     if (sn.Name == "Id")
                     {
                         Id = Convert.ToInt32(sn.InnerText);
                         continue;
                     }

                     if (sn.Name == "CobId")
                     {
                         CobId = Convert.ToInt32(sn.InnerText, 16);
                         continue;
                     }
                     if (sn.Name == "Mode")
                     {
                         try {Mode = (PDOModality)Enum.Parse(typeof(PDOModality), sn.InnerText);  }
                         catch { Mode = PDOModality.Disabled; } 
                         continue;
                     }

                     // Replaces Pcfg only with a newly parsed instance; no continue follows, but
                     // the name check below cannot match PCfg.
                     if (sn.Name == "PCfg")
                     {
                         VTBObjectCANOpenPcfg pcfg = new VTBObjectCANOpenPcfg();
                         if (pcfg.FromXml(sn)) 
                         {
                             Pcfg = pcfg;
                         }
                     }

                     if (sn.Name == "Nmaps")
                     {
                         VTBObjectCANOpenDataCollection nmap = new VTBObjectCANOpenDataCollection();
                         if (nmap.FromXml(sn)) 
                         {
                             Nmap = nmap;
                         }
                     }
                 }

                 return true; 
             }
             
            public bool ToXml(PxXmlOutput output)
            {
                if (output == null) return false;

                // CobId is written with the X format and read back as hex; the Pcfg and Nmap
                // elements are nested inside PDO.
                output.Node("PDO").Within().
                    Node("PdoType").InnerText(PdoType.ToString()).
                    Node("Id").InnerText(Id.ToString()).
                    Node("CobId").InnerText(VTBCANOpenDataConverter.DataToString(CobId, "X")).
                    Node("Mode").InnerText(Mode.ToString());
                    Pcfg.ToXml(output);
                    Nmap.ToXml(output);
                output.EndWithin(); 

                return true; 
            }

        #endregion

        #endregion
    }

    #endregion

    #region VTBObjectCANOpenPDOCollection

    public class VTBObjectCANOpenPDOCollection : List<VTBObjectCANOpenPDO>
    {
        #region Constructors
        public VTBObjectCANOpenPDOCollection()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// First PDO whose Name matches, or null; a name like "TX1" picks one PDO only if no two
        /// PDOs share type and number.
        /// </summary>
        public VTBObjectCANOpenPDO Find(string name)
        {
            foreach (VTBObjectCANOpenPDO p in this)
            {
                if (p.Name == name) return p;
            }

            return null;
        }

        /// <summary>
        /// Same formula as CalculateCobId, applied in place to every PDO whose Mode is not
        /// NotConfigured; RX PDO 2 on node 4 becomes 0x200 + 0x100 + 4 = 0x304. NotConfigured PDOs
        /// keep their CobId, such as the 0x180 + Id values SetObjectCANOpenData assigns.
        /// </summary>
        public void UpdateCobIds(int node)
        {
            
            foreach (VTBObjectCANOpenPDO p in this)
            {

                if (p.Mode != PDOModality.NotConfigured)
                {
                    int startCobId = VTBObjectCANOpenPDO.StartRxCobId;
                    if (p.PdoType == PDOType.TX)
                    {
                        startCobId = VTBObjectCANOpenPDO.StartTxCobId;
                    }

                    p.CobId = startCobId + (p.Id -1) * VTBObjectCANOpenPDO.NextCobId  + node;
                }
            }
        }

        /// <summary>
        /// Concatenates each PDO's text block, skipping the empty ones produced for NotConfigured
        /// PDOs.
        /// </summary>
        public string ToString(string indent, VTBCANOpenDeviceFile edsData)
        {
            StringBuilder sb = new StringBuilder();
            
            foreach (VTBObjectCANOpenPDO pdo in this)
            {
                string s = pdo.ToString(indent, edsData);
                if (string.IsNullOrEmpty(s)) continue;
                sb.Append(s);
            }
            return sb.ToString() ;
        }

        public VTBObjectCANOpenPDOCollection Clone()
        {
            return Clone(true);
        }

        /// <summary>
        /// Passes updateCobId to each PDO's Clone; false yields PDOs with CobId 0.
        /// </summary>
        public VTBObjectCANOpenPDOCollection Clone(bool updateCobId)
        {
            VTBObjectCANOpenPDOCollection pl = new VTBObjectCANOpenPDOCollection();

            foreach (VTBObjectCANOpenPDO p in this)
            {
                VTBObjectCANOpenPDO np = p.Clone(updateCobId);
                pl.Add(np);
            }

            return pl;
        }
		
		/// <summary>
		/// Clears first, so a null source leaves the list empty; copies use Clone(), which keeps
		/// CobIds.
		/// </summary>
		public void CopyFrom(VTBObjectCANOpenPDOCollection src)
        {
            this.Clear();
            if (src == null) return;
            foreach (VTBObjectCANOpenPDO p in src)
            {
                VTBObjectCANOpenPDO np = p.Clone();
                Add(np);
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (VTBObjectCANOpenPDO pdo in this)
            {
                sb.Append(pdo.ToString());
            }

            return sb.ToString();
        }

        #region Xml

            /// <summary>
            /// Each child is tried as a PDO; children not named PDO are skipped, and parsed PDOs
            /// are appended. An exception from a PDO's Id or CobId leaves the PDOs already added in
            /// place.
            /// </summary>
            public bool FromXml(XmlNode node)
            {
                if (node == null) return false;
                if (node.Name != "PDOs") return false;

                foreach (XmlNode sn in node.ChildNodes)
                {
                    VTBObjectCANOpenPDO pdo = new VTBObjectCANOpenPDO();
                    if (pdo.FromXml(sn))
                    {
                        Add(pdo);
                    }

                }

                return true;
            }

            /// <summary>
            /// Writes every PDO, including NotConfigured ones, which ToString leaves out.
            /// </summary>
            public bool ToXml(PxXmlOutput output)
            {
                if (output == null) return false;

                output.Node("PDOs").Within();

                foreach (VTBObjectCANOpenPDO pdo in this)
                {
                    pdo.ToXml(output);
                }

                output.EndWithin();

                return true;
            }

        #endregion

        #endregion
    }
    #endregion
}
