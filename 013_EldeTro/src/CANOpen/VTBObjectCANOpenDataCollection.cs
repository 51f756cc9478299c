/*
 * An ordered list of data items that forms one mapping block. Clone and CopyFrom deep-copy each
 * item. GetByteData adds up their sizes. ToString writes an NMAP header followed by each item's
 * own lines. In XML the list is an Nmaps element wrapping one Data element per item.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Velrazo.Core.Xml;
using EldeTro.CANOpen.DeviceInfo;

namespace EldeTro.CANOpen
{
    /// <summary>
    /// Definisce un punto
    /// //V4
    /// </summary>
    public class VTBObjectCANOpenDataCollection : List<VTBObjectCANOpenData>
    {
        public VTBObjectCANOpenDataCollection()
        {
        }

        public int GetByteData(PDOModality mode)
        {
            // Every item's Dimension is added regardless of mode: items of 2 and 4 bytes give 6,
            // and an empty list gives 0.
            int sz = 0;
            foreach (VTBObjectCANOpenData d in this)
            {
                sz += d.Dimension;
            }
            return sz;
        }

        public VTBObjectCANOpenDataCollection Clone()
        {
            VTBObjectCANOpenDataCollection n = new VTBObjectCANOpenDataCollection();
            foreach (VTBObjectCANOpenData d in this)
            {
                VTBObjectCANOpenData w = d.Clone();
                n.Add(w);
            }
            return n;
        }

        public VTBObjectCANOpenData AddNew()
        {
            VTBObjectCANOpenData d = new VTBObjectCANOpenData();
            // The new item is named "?" with zero index, subindex and size, appended at the end,
            // and returned for the caller to fill in.
            d.Name = "?";
            Add(d);
            return d;
        }

        public void CopyFrom(VTBObjectCANOpenDataCollection src)
        {
            // The list is cleared first, so a null source leaves it empty. Items are cloned, so
            // later edits to the source do not reach this list.
            Clear();
            if (src == null)
                return;
            foreach (VTBObjectCANOpenData d in src)
            {
                ///Aggiungo oggetto nuovo
                Add(d.Clone());
            }
        }

        /// <summary>
        /// Genera la stringa per il nodo CANOpen
        /// </summary>
        /// <param name="indent"></param>
        /// <param name="edsData"></param>
        /// <returns></returns>
        public virtual string ToString(string indent, VTBCANOpenDeviceFile edsData)
        {
            StringBuilder sb = new StringBuilder();
            if (edsData != null)
            {
                // With EDS data whose GranularityValue is 0, the header reads "NMAP,0" even when
                // items follow. Any other granularity, or no EDS data, gives the item count: three
                // items write "NMAP,3".
                int v = edsData.GranularityValue;
                if (v == 0)
                {
                    sb.AppendFormat("{0}NMAP,{1}\n", indent, v);
                }
                else
                {
                    sb.AppendFormat("{0}NMAP,{1}\n", indent, this.Count.ToString());
                }
            }
            else
            {
                sb.AppendFormat("{0}NMAP,{1}\n", indent, this.Count.ToString());
            }
            if (Count > 0)
            {
                // Items are indented two tabs deeper than the header, and each item indents its
                // own inner lines by two more.
                string curIndent = indent + "\t\t";
                foreach (VTBObjectCANOpenData item in this)
                {
                    sb.Append(item.ToString(curIndent));
                }
            }
            return sb.ToString();
        }

        #region Xml

        public bool FromXml(XmlNode node)
        {
            if (node == null)
                return false;
            if (node.Name != "Nmaps")
                return false;
            // Child nodes that are not Data elements fail item.FromXml and are skipped. The list
            // is not cleared first, so loading appends to any items already present.
            foreach (XmlNode n in node.ChildNodes)
            {
                VTBObjectCANOpenData item = new VTBObjectCANOpenData();
                if (item.FromXml(n))
                {
                    Add(item);
                }
            }
            return true;
        }

        public bool ToXml(PxXmlOutput output)
        {
            if (output == null)
                return false;
            // An empty list still writes an empty Nmaps element, which FromXml reads back as no
            // items.
            output
                .Node("Nmaps")
                    .Within();
            foreach (VTBObjectCANOpenData item in this)
            {
                item.ToXml(output);
            }
            output.EndWithin();
            return true;
        }

        #endregion Xml
    }
}
