/*
 * An output entry that refers to another network, saved as a Label element holding its own Id and
 * the target network's Id.
 */
using System;
using Velrazo.Core.Xml;
using System.Xml;

namespace ValmeTix.Data.Graphic.LD
{
	public class ValmeTixLDLabel : ValmeTixLDObject
	{
		protected int _networkId = -1;
		
		public ValmeTixLDLabel():base()
		{
			_ldType = LDObjectType.Output;
		}
		
		public ValmeTixLDNetwork Network { get; set; }
		/// <summary>
		/// Reads the linked network's Id when Network is set and the stored value otherwise; writes
		/// are ignored once Network is set. -1 is both the default and the value for unreadable
		/// input.
		/// </summary>
		public int NetworkId
		{
			get
			{
				if (Network == null)
				{
					return _networkId;
				}
				else
				{
					return Network.Id;
				}
			}
			set
			{
				if (Network == null)
				{
					_networkId = value;
				}
			}
		}
		#region Métodos IPxSerializable
		public override bool Serialize(PxXmlOutput output)
		{
			output.Node("Label");
			output.Attribute("Id", Id.ToString());
			output.Attribute("NetworkId", NetworkId.ToString());
			
			return false;
		}
		public override bool Deserialize(XmlNode node)
		{
			if (node == null) return false;
			if (node.Name != "Label") return false;
			
			// Unknown attributes are skipped, missing ones leave the defaults, and numbers that
			// fail to convert become -1 instead of throwing.
			foreach(XmlAttribute lAttr in node.Attributes)
			{
				if (lAttr.Name == "Id")
				{
					try
					{
						Id = Convert.ToInt32(lAttr.Value);
					}
					catch
					{
						Id = -1;
					}
				}
				else if (lAttr.Name == "NetworkId")
				{
					try
					{
						NetworkId = Convert.ToInt32(lAttr.Value);
					}
					catch
					{
						NetworkId = -1;
					}
				}
			}
			
			return true;
		}
		#endregion
	}
}
