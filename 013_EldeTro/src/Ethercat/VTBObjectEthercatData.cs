/*
 * Holds one flag, off by default, that enables data exchange at startup. It is stored as an
 * Ethercat XML element with an Enabled child. Clone copies the flag.
 */
using System;
using Velrazo.Core.Xml;
using System.Xml;
//V17 [YYYYMMDD]   based on VTBObjectCanOpenData.cs

namespace EldeTro.Ethercat
{
  public class VTBObjectEthercatData
  {
    public VTBObjectEthercatData()
    {
        Enabled = false;
    }

    public VTBObjectEthercatData Clone()
    {
        VTBObjectEthercatData x = new VTBObjectEthercatData();
        x.Enabled = Enabled;
        return x;
    }


    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// Abilitazione scambio dati all'avvio
    /// </summary>
    public bool Enabled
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
        bool bRis = false;
        // Only a null node or a wrongly named element gives false. Any Ethercat element returns
        // true, even one without an Enabled child.
        if (node == null)
            return bRis;
        if (node.Name != "Ethercat")
            return bRis;
        
        foreach (XmlNode n in node.ChildNodes)
        {
            if (n.Name == "Enabled")
            {
                try
                {
                    // Convert.ToBoolean accepts "True" or "false" in any case. Other text, such as
                    // "1", throws, and the flag becomes false.
                    Enabled = Convert.ToBoolean(n.InnerText);
                }
                catch
                {
                    Enabled = false;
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
        // bool.ToString writes "True" or "False", which FromXml reads back unchanged.
        output
            .Node("Ethercat")
                .Within()
                .Node("Enabled").InnerText(Enabled.ToString())
                .EndWithin();
        return true;
    }

    #endregion Xml
  }
}
