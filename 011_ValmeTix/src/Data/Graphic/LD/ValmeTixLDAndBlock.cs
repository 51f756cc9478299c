/*
 * Lays out a series group left to right, registers each positioned child with its network, and
 * writes the group as a nested And element.
 */
using System;
using Velrazo.Core.Xml;

namespace ValmeTix.Data.Graphic.LD
{
	public class ValmeTixLDAndBlock : ValmeTixLDBlock
	{
		public ValmeTixLDAndBlock():base()
		{
			_isLogical = true;
		}
		#region Calcolo delle posizioni
		/// <summary>
		/// Children go side by side from (r, c), and Size becomes the tallest child's rows by the
		/// summed child columns. Two 1x1 contacts from (0,0) land at (0,0) and (0,1) and give Size
		/// (1,2); c is left at 2 and r is restored.
		/// </summary>
		public override bool CalculatePosition(ref int r, ref int c)
		{
			int height;
			int row;
			ValmeTixLDNetwork net;
			
			net = GetParentNetwork() as ValmeTixLDNetwork;
			if (net == null) return false;
			
			Location.Row = r;
			Location.Column = c;
			
			height = 0;
			row = 0;
			
			foreach (ValmeTixLDObject obj in Childs)
			{
				if (obj.CalculatePosition(ref r, ref c))
				{
					if (!obj.IsLogical )
					{
						net.Objects.Add(obj);
					}
					else
					{
						net.LogicalObjects.Add(obj);
					}
					c = c + obj.Size.Column;
					height = height + obj.Size.Column;
					r = Location.Row;
					if (obj.Size.Row > row)
					{
						row = obj.Size.Row;
					}
				}
			}
			
			r = Location.Row;
			Size.Row = row;
			Size.Column = height;
			
			return true;
		}
		#endregion
		#region Métodos IPxSerializable
		public override bool Serialize(PxXmlOutput output)
		{
			output.Node("And");
			output.Within();
			
			foreach(ValmeTixLDObject obj in Childs)
			{
				obj.Serialize(output);
			}
			output.EndWithin();
			return true;
		}
		#endregion
		
		public override void Trace(string indent)
		{
			string nInd;
			
			nInd = indent + "  ";
			Console.WriteLine(nInd + "Start AND block");
			base.Trace(nInd);
			Console.WriteLine(nInd + "End AND block");
		}
	}
}
