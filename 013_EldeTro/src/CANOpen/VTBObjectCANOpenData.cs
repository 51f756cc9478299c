/*
 * Describes one mapped data item: a name, an object name, an object dictionary index and subindex,
 * and a size in bytes. It is stored as a Data XML element with the numbers written as hex text. It
 * is also rendered as VCB, OBJECT and LEN lines for the node configuration. Clone copies all five
 * fields. The virtual XML and string methods let derived classes change both forms.
 */
using System;
using System.Text;
using System.Xml;
using Velrazo.Core.Xml;
using EldeTro.CANOpen.DeviceInfo;
using EldeTro.Utils;

namespace EldeTro.CANOpen
{
    /// <summary>
    /// Definisce un dato da associare all'indirizzo locale
    /// //V4
    /// </summary>
    public class VTBObjectCANOpenData
    {
        public VTBObjectCANOpenData()
        {
            // Empty strings and zeros mean a fresh item never gives XML or output null text.
            Name = "";
            ObjectName = "";
            Index = 0;
            Subindex = 0;
            Dimension = 0;
        }

        public VTBObjectCANOpenData Clone()
        {
            VTBObjectCANOpenData n = new VTBObjectCANOpenData();
            n.Name = Name;
            n.ObjectName = ObjectName;
            n.Index = Index;
            n.Subindex = Subindex;
            n.Dimension = Dimension;
            return n;
        }

        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// Nome del dato
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Nome dell'oggetto
        /// </summary>
        public string ObjectName
        {
            get;
            set;
        }


        /// <summary>
        /// indice dell'oggetto da leggere
        /// </summary>
        public int Index
        {
            get;
            set;
        }

        /// <summary>
        /// Subindice dell'oggetto da leggere
        /// </summary>
        public int Subindex
        {
            get;
            set;
        }

        /// <summary>
        /// Componenti
        /// </summary>
        public int Dimension
        {
            get;
            set;
        }

        #region Xml

        /// <summary>
        /// Importa l'oggeto da un XmlNode
        /// </summary>
        public virtual bool FromXml(XmlNode node)
        {
            // A null node or a non-Data element returns false without touching any field.
            if (node == null)
                return false;
            if (node.Name != "Data")
                return false;
            // Children are matched by name and unknown ones are ignored. A missing child keeps the
            // field's previous value.
            foreach (XmlNode n in node.ChildNodes)
            {
                if (n.Name == "Name")
                {
                    Name = (n.InnerText);
                }
                else if (n.Name == "ObjectName")
                {
                    ObjectName = (n.InnerText);
                }
                else if (n.Name == "Index")
                {
                    try
                    {
                        // The text is read as base 16: "6041" gives 0x6041, which is 24641. Empty
                        // text gives 0, and text that does not parse falls back to 0.
                        Index = VTBCANOpenDataConverter.StringToData(n.InnerText, 16);
                    }
                    catch
                    {
                        Index = 0;
                    }
                }
                else if (n.Name == "Subindex")
                {
                    try
                    {
                        // Subindex and Dimension are also read as hex, which matches ToXml writing
                        // them in "X" format. Dimension 16 is stored as "10" and read back as 16.
                        Subindex = VTBCANOpenDataConverter.StringToData(n.InnerText, 16);
                    }
                    catch
                    {
                        Subindex = 0;
                    }
                }
                else if (n.Name == "Dimension")
                {
                    try
                    {
                        Dimension = VTBCANOpenDataConverter.StringToData(n.InnerText, 16);
                    }
                    catch
                    {
                        Dimension = 0;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Esporta l'oggetto su un XmlNode
        /// </summary>
        public virtual bool ToXml(PxXmlOutput output)
        {
            if (output == null)
                return false;
            // Index is written as four uppercase hex digits (0x6041 becomes "6041"), and Subindex
            // and Dimension as plain uppercase hex, so each value round-trips through FromXml.
            output
                .Node("Data")
                    .Within()
                    .Node("Name").InnerText(Name)
                    .Node("ObjectName").InnerText(ObjectName)
                    .Node("Index").InnerText(VTBCANOpenDataConverter.DataToString(Index, "X04"))
                    .Node("Subindex").InnerText(VTBCANOpenDataConverter.DataToString(Subindex))
                    .Node("Dimension").InnerText(VTBCANOpenDataConverter.DataToString(Dimension))
                    .EndWithin();
            return true;
        }

        #endregion Xml

        #region Generazione stringa

        /// <summary>
        /// Genera la stringa per il nodo CANOpen
        /// </summary>
        /// <param name="indent"></param>
        public virtual string ToString(string indent)
        {
            // Example with indent "", Name "Speed", Index 0x6041, Subindex 0 and Dimension 2:
            // "VCB,Speed\n\t\tOBJECT,h6041,0\n\t\tLEN,16\n". The .cop readers take the
            // subindex after OBJECT as decimal.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}VCB,{1}\n", indent, Name);
            // The OBJECT and LEN lines sit two tabs deeper than their VCB line.
            string curIndent = indent + "\t\t";
            sb.AppendFormat("{0}OBJECT,h{1:X04},{2}\n", curIndent, Index, Subindex);
            // LEN is given in bits: Dimension is taken as bytes and multiplied by 8, so 4 becomes
            // 32.
            sb.AppendFormat("{0}LEN,{1}\n", curIndent, Dimension * 8);
            return sb.ToString();
        }
        #endregion Generazione stringa
    }
}
