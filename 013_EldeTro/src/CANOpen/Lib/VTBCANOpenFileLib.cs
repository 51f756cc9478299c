/*
 * Reads and writes a CANopen library file: an XML document whose CANOpenLib root holds Version,
 * Description and a CanOpen node configuration. The node configuration is parsed and written by
 * NodeData itself; Load goes through XmlDocument and Save through the PxXmlOutput builder.
 */
using System;

using System.Xml;
using Velrazo.Core.Xml;

namespace EldeTro.CANOpen.Lib
{
    public class VTBCANOpenFileLib 
    {
        /// <summary>
        /// NodeData starts non-null so Save and Load can use it without a check.
        /// </summary>
        public VTBCANOpenFileLib()
        {
            NodeData = new VTBObjectCANOpenNodeData();
        }

        public string Description { get; set; }

        public string Version { get; set; }

        public VTBObjectCANOpenNodeData NodeData { get; set; }

        #region Methods

        public void Clear()
        {
            Description = string.Empty;
            Version     = string.Empty;
            // A fresh NodeData is needed because NodeData.FromXml appends PDOs and parameters to
            // its existing collections.
            NodeData    = new VTBObjectCANOpenNodeData();
        }
        
        /// <summary>
        /// Clears first, so a failed load leaves empty or partial data. Any error makes the method
        /// return false. A file with no "CANOpenLib" root, or more than one, loads
        /// nothing.
        /// </summary>
        public bool Load(string filename)
        {
            XmlDocument doc = new XmlDocument();

            try
            {
                Clear();
                doc.Load(filename);

                XmlNodeList rootlist = doc.GetElementsByTagName("CANOpenLib");
                if (rootlist.Count == 1)
                {
                    // Only direct children of the root are read, matched by exact, case-sensitive
                    // name; unknown children are ignored. A second CanOpen child would append into
                    // the same NodeData.
                    foreach (XmlNode tn in rootlist[0].ChildNodes)
                    {
                        if (tn.Name == "Description")
                        {
                            Description = tn.InnerText;
                        }
                        else if (tn.Name == "Version")
                        {
                            Version = tn.InnerText;
                        }
                        else if (tn.Name == "CanOpen")
                        {
                            NodeData.FromXml(tn);                            
                        }
                      
                    }

                }
            }
            catch
            { 
                return false;
                
            }

            return true;
        }

        public bool Save(string filename)
        {
            PxXmlOutput doc = new PxXmlOutput();

            // Version is written before Description; Load accepts them in any order.
            doc.XmlDeclaration().
                Node("CANOpenLib").Within().
                Node("Version").InnerText(Version).
                Node("Description").InnerText(Description, true);

             if (NodeData != null)
             {
                 NodeData.ToXml(doc);
             }
            doc.EndWithin();
            
            // No try block here: errors from building or saving reach the caller as exceptions,
            // and otherwise the method returns true.
            doc.GetXmlDocument().Save(filename);
            
            return true; 
        }

        #endregion
    }



}
