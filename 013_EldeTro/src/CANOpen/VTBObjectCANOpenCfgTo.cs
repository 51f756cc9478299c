/*
 * Holds the repeat count and timeout of a CANopen configuration as text. It is stored as a
 * CfgTimeout XML element and written out as one CFGTO line. A new object starts at 3 repeats and
 * 500 ms. Clone and CopyFrom copy both values.
 */
using System;
using System.Text;
using System.Xml;
using Velrazo.Core.Xml;
using EldeTro.CANOpen.DeviceInfo;

namespace EldeTro.CANOpen
{
    /// <summary>
    /// Classe che gestisce il timeout
    /// //V4
    /// </summary>
    public class VTBObjectCANOpenCfgTo
    {
        public VTBObjectCANOpenCfgTo()
        {
            // The values are kept as strings and passed to XML and to the output line without
            // numeric checks.
            Ripetitions = "3";
            Timeout = "500";
        }

        public VTBObjectCANOpenCfgTo Clone()
        {
            VTBObjectCANOpenCfgTo n = new VTBObjectCANOpenCfgTo();
            n.Ripetitions = Ripetitions;
            n.Timeout = Timeout;
            return n;
        }

        public void CopyFrom(VTBObjectCANOpenCfgTo src)
        {
            if (src == null)
            {
                // A null source raises an exception instead of resetting the values, so callers
                // must pass a real object.
                throw new ApplicationException("Invalid ConfigTime");
            }
            this.Ripetitions = src.Ripetitions;
            this.Timeout = src.Timeout;
        }

         /// <summary>
         /// numero di ripetizioni
         /// </summary>
        public string Ripetitions
        {
            get;
            set;
        }
         /// <summary>
         /// timeout in ms
         /// </summary>
        public string Timeout
        {
            get;
            set;
        }

        #region Xml

        public bool FromXml(XmlNode node)
        {
            if (node == null)
                return false;
            // An element with any other name returns false and leaves both values as they were.
            if (node.Name != "CfgTimeout")
                return false;
            // Children other than Ripetitions and Timeout are ignored, and a missing child keeps
            // its current value, so a bare CfgTimeout element on a new object keeps 3 and 500.
            foreach (XmlNode n in node.ChildNodes)
            {
                if (n.Name == "Ripetitions")
                {
                    try
                    {
                        Ripetitions = (n.InnerText);
                    }
                    catch
                    {
                        Ripetitions = "3";
                    }
                }
                if (n.Name == "Timeout")
                {
                    try
                    {
                        Timeout = (n.InnerText);
                    }
                    catch
                    {
                        Timeout = "1000";
                    }
                }
            }
            return true;
        }

        public bool ToXml(PxXmlOutput output)
        {
            if (output == null)
                return false;
            // The child names written here must match the names FromXml looks for, or the values
            // are lost on reload.
            output
                .Node("CfgTimeout")
                    .Within()
                    .Node("Ripetitions").InnerText(Ripetitions)
                    .Node("Timeout").InnerText(Timeout)
                    .EndWithin();
            return true;
        }

        #endregion Xml

        #region Generazione stringa

        /// <summary>
        /// Genera la stringa di configurazione del timeout
        /// </summary>
        public string ToString(string indent, VTBCANOpenDeviceFile edsData)
        {
            StringBuilder sb = new StringBuilder();
            // Example: indent "\t" with the defaults gives "\tCFGTO,3,500\n".
            sb.AppendFormat("{0}CFGTO,{1},{2}\n", indent, Ripetitions, Timeout);
            
            return sb.ToString();

        }
        #endregion Generazione stringa

    }
}
