/*
 * A ladder program saved as a POU element with Type and SourceType attributes, a Name and a
 * Networks list.
 */
using System;
using Velrazo.Core.Xml;
using System.Xml;

namespace ValmeTix.Data.Graphic.LD
{
	public class ValmeTixLDProgram : ValmeTixLDPOU
	{
		public ValmeTixLDProgram()
		{
		}
		protected override void Init()
		{
			base.Init();
			_pouType = ValmeTixPOUType.pouProgram;
		}
		#region IPxSerializable
		public override bool Serialize(PxXmlOutput output)
		{
			output.Node("POU");
			output.Attribute("Type", _pouType.ToString());
			output.Attribute("SourceType", _sourceType.ToString());
			output.Within();
			
			output.Node("Name").InnerText(Name);
			output.Node("Networks");
			output.Within();
			
			this.Networks.Serialize(output);
			
			output.EndWithin();
			output.EndWithin();
			
			return true;
		}
		public override bool Deserialize(XmlNode node)
		{
			foreach(XmlNode xmlNode in node.ChildNodes)
			{
				if (xmlNode.Name == "Name")
				{
					Name = xmlNode.InnerText;
				}
				else if (xmlNode.Name == "Networks")
				{					
					// Each child of Networks is read as a network, and one that fails to load is
					// dropped.
					foreach(XmlNode pNode in xmlNode.ChildNodes)
					{
						ValmeTixLDNetwork net;
						
						net = new ValmeTixLDNetwork();
						if (net.Deserialize(pNode))
						{
							_networks.Add(net);
						}
					}
				}
			}
			// Labels are linked only after every network is loaded, so a label can target a
			// network that comes later in the file; an Id with no match leaves the label unlinked,
			// keeping its stored NetworkId.
			foreach (ValmeTixLDNetwork pbj in this.Networks)
			{
				foreach(ValmeTixLDObject plbJ in pbj.OutputsObjects)
				{
					ValmeTixLDLabel pLab;
					
					pLab = plbJ as ValmeTixLDLabel;
					if (pLab != null)
					{
						ValmeTixLDNetwork fnNet;
						
						fnNet = (ValmeTixLDNetwork)this.Networks.FindFromId(pLab.NetworkId);
						if (fnNet != null)
						{
							pLab.Network = fnNet;
						}
					}
				}
			}
			
			return true;
		}
		#endregion
	}
}
