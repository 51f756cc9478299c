/*
 * Ordered collection of networks with lookup by Id, single-step and end-to-end moves, and
 * serialization of each network in order; loading is left to the program, as Deserialize returns
 * false here.
 */
using Velrazo.Core.Xml;
using System.Xml;

namespace ValmeTix.Data.Graphic
{
	public class ValmeTixNetworksCollection : ValmeTixCollection<ValmeTixNetwork>
	{
		public ValmeTixNetworksCollection()
		{
		}
		
		/// <summary>
		/// Numbers networks 0, 1, 2 in their current order.
		/// </summary>
		protected override void ReorderIds()
		{
			int a;
			
			a = 0;
			foreach (ValmeTixNetwork net in this)
			{
				net.Id = a++;
			}
		}
		/// <summary>
		/// Linear scan: the first network with the Id wins, and no match gives null.
		/// </summary>
		public ValmeTixNetwork FindFromId(int id)
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i].Id == id) return this[i];
			}
			return null;
		}
		#region gestione manuale dei network
		public bool MoveNetworkUp(ValmeTixNetwork net)
		{
			int idx;
			
			idx = IndexOf(net);
			if (idx < 0) return false;
			if (idx == 0) return false;
			// Removing the network and inserting it one index lower swaps it with its upper
			// neighbour, so index 2 of five moves to index 1.
			RemoveAt(idx);
			idx--;
			Insert(idx, net);
			return true;
		}
		public bool MoveNetworkDown(ValmeTixNetwork net)
		{
			int idx;
			
			idx = IndexOf(net);
			if (idx < 0) return false;
			if (idx == (Count - 1)) return false;
			RemoveAt(idx);
			idx++;
			// Moving the second-to-last network lands past the end, where only Add appends.
			if (idx == Count) Add(net);
			else Insert(idx, net);
			return true;
		}
		public bool MoveNetworkToTop(ValmeTixNetwork net)
		{
			int idx;
			
			idx = IndexOf(net);
			if (idx < 0) return false;
			if (idx == 0) return false;
			RemoveAt(idx);
			Insert(0, net);
			return true;
		}
		public bool MoveNetworkToBottom(ValmeTixNetwork net)
		{
			int idx;
			
			idx = IndexOf(net);
			if (idx < 0) return false;
			if (idx == Count - 1) return false;
			RemoveAt(idx);
			Add(net);
			return true;
		}
		#endregion
		#region IPxSerializable Members
		
		/// <summary>
		/// Two networks count as the same only when they are the same instance.
		/// </summary>
		protected override bool AreSameObjects(ValmeTixNetwork a, ValmeTixNetwork b)
		{
			return (a == b);
		}
		public virtual bool Serialize(PxXmlOutput output)
		{
			foreach (ValmeTixNetwork net in this)
			{
				net.Serialize(output);
			}
			return true;
		}
		public virtual bool Deserialize(XmlNode node)
		{
			return false;
		}
		#endregion
	}
}
