/*
 * The root of a network's input logic: it holds the top-level elements, links back to its network,
 * lays them out and saves them inside an Input element.
 */
using System;
using Velrazo.Core.Xml;

namespace ValmeTix.Data.Graphic.LD
{
	public class ValmeTixLDInputBlock : ValmeTixLDBlock
	{
		public ValmeTixLDInputBlock():base()
		{
			_isLogical = true;
		}
		/// <summary>
		/// Hides the base ParentNetwork and stores the network in TopParent, which is where
		/// GetParentNetwork ends its walk up the Parent chain for every descendant.
		/// </summary>
		public ValmeTixLDNetwork ParentNetwork
		{
			get
			{
				return TopParent as ValmeTixLDNetwork;
			}
			set
			{
				TopParent = value;
			}
		}
		#region Calcolo delle posizioni
		public override bool CalculatePosition(ref int r, ref int c)
		{
			ValmeTixLDNetwork net;
			
			net = ParentNetwork;
			if (net == null) return false;
			
			Location.Row = r;
			Location.Column = c;
			
			// Each child starts from the same cursor, which a group child leaves advanced past its
			// last column; the root's own Size is not updated.
			foreach (ValmeTixLDObject obj in Childs)
			{
				if (obj.CalculatePosition(ref r, ref c))
				{
					if (!obj.IsLogical)
					{
						net.Objects.Add(obj);
					}
					else
					{
						net.LogicalObjects.Add(obj);
					}
				}
			}
			return true;
		}
		#endregion
		#region Métodos IPxSerializable
		public override bool Serialize(PxXmlOutput output)
		{
			output.Node("Input");
			output.Within();
			
			foreach (ValmeTixLDObject lObj in Childs)
			{
				lObj.Serialize(output);
			}
			
			output.EndWithin();
			return true;
		}
		#endregion
		public override void Trace(string indent)
		{
			Console.WriteLine("------------------------------------------------------");
			Console.WriteLine("--- Inizio blocco Input");
			Console.WriteLine("------------------------------------------------------");
			
			base.Trace(indent);
		}
	}
}
