/*
 * A program unit whose body is a collection of ladder networks. Search covers the unit and every
 * network, while saving and loading are left to derived types, since both return false here.
 */
using System.Collections.Generic;
using System.Xml;
using Velrazo.Core.Xml;
using System.ComponentModel;
using ValmeTix;
using ValmeTix.Data;


namespace ValmeTix.Data.Graphic.LD
{
	public class ValmeTixLDPOU : ValmeTixPOU
	{
		protected ValmeTixNetworksCollection _networks;
		
		#region Costructors
		public ValmeTixLDPOU() : base()
		{
			_networks = new ValmeTixNetworksCollection();
		}
		#endregion
		protected override void Init()
		{
			base.Init();
			// Marks the unit's source as ladder after the base set-up.
			_sourceType = ValmeTixPOUSourceType.iecLD;
		}
		protected override string GetSourceCode()
		{
			return base.GetSourceCode();
		}
		[Browsable(false)]
		public ValmeTixNetworksCollection Networks { get { return _networks; } }
		#region Métodos ValmeTixObject
		public override	ValmeTixReferencesCollection Find(string text, bool WholeWord, bool CaseSensitive)
		{
			// Base results come first, then each network's matches in collection order; a null
			// result from a network is skipped.
			ValmeTixReferencesCollection list = base.Find(text, WholeWord, CaseSensitive);
			foreach(ValmeTixNetwork net in Networks)
			{
				ValmeTixReferencesCollection netLst = net.Find(text, WholeWord, CaseSensitive);
				if (netLst != null)
				{
					list.AddRange(netLst);
				}
			}
			return list;
		}
		#endregion
		#region IPxSerializable
		public override bool Serialize(PxXmlOutput output)
		{
			return false;
		}
		public override bool Deserialize(XmlNode node)
		{
			return false;
		}
		#endregion
	}
}
