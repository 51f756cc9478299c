/*
 * Base graphic network with an id, a label and a selection flag. Subclasses override height,
 * search and XML reading, which here return 0, null and false. Serialize writes a Network node
 * carrying Id and Label, and RaiseNetworkModified passes the given object to listeners.
 */
using System;
using Velrazo.Core.Xml;
using System.Xml;

namespace ValmeTix.Data.Graphic
{
	public class ValmeTixNetwork
	{
		public ValmeTixNetwork()
		{
		}

		public int Id
		{
			get;
			set;
		}

		public string Label
		{
			get;
			set;
		}

		public bool Selected
		{
			get;
			set;
		}

		public string GetStringId()
		{
			return "N:" + Id.ToString();
		}

		public virtual int GetHeight()
		{
			return 0;
		}

		public virtual ValmeTixReferencesCollection Find(string text, bool WholeWord, bool CaseSensitive)
		{
			return null;
		}

		public virtual bool Serialize(PxXmlOutput output)
		{
			output.Node("Network").Attribute("Id", Id.ToString()).Attribute("Label", Label);
			return true;
		}

		public virtual bool Deserialize(XmlNode node)
		{
			return false;
		}

		public event NetworkModified NetworkModified;
		public void RaiseNetworkModified(object obj)
		{
			if (NetworkModified != null)
				NetworkModified(this, new ValmeTixDataEventArgs(obj));
		}
	}
}
