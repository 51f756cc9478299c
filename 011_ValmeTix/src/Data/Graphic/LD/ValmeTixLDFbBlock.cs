/*
 * A function block in the ladder logic with named input and output pins. It takes a fixed 2x2 cell
 * area and saves as a FunctionBlock element with nested Inputs and Outputs pin lists.
 */
using System;
using System.Xml;
using Velrazo.Core.Xml;

namespace ValmeTix.Data.Graphic.LD
{
	public class ValmeTixLDFbBlock : ValmeTixLDObject
	{
		public ValmeTixLDFbBlock():base()
		{
			_ldType = LDObjectType.FunctionBlock;
			Inputs = new ValmeTixBlockPinsCollection();
			Outputs = new ValmeTixBlockPinsCollection();
		}
		public ValmeTixBlockPinsCollection Inputs { get; set; }
		public ValmeTixBlockPinsCollection Outputs { get; set; }
		public string TypeName { get; set; }
		public string InstanceName { get; set; }
		
		#region Calcolo delle posizioni
		/// <summary>
		/// The fixed 2x2 Size widens an enclosing series group by two columns and extends the
		/// network's Width and Height past the block's top-left cell.
		/// </summary>
		public override bool CalculatePosition(ref int r, ref int c)
		{
			Location = new ValmeTixPoint(r, c);
			Size = new ValmeTixPoint(2, 2);
			return true;
		}
		#endregion
		#region Métodos IPxSerializable
		/// <summary>
		/// Writes the block with its pin names; like the other objects it returns false.
		/// </summary>
		public override bool Serialize(PxXmlOutput output)
		{
			output.Node("FunctionBlock");
			output.Attribute("Id", Id.ToString());
			output.Attribute("Name", Name);
			output.Attribute("TypeName", TypeName);
			output.Attribute("InstanceName", InstanceName);
			output.Within();
			SerializePins(output, "Inputs", Inputs);
			SerializePins(output, "Outputs", Outputs);
			output.EndWithin();
			return false;
		}
		/// <summary>
		/// Writes an element called name that holds one Pin element with a Name attribute for each
		/// pin; only pin names are kept.
		/// </summary>
		protected void SerializePins(PxXmlOutput output, string name, ValmeTixBlockPinsCollection pins)
		{
			output.Node(name).Within();
			foreach (ValmeTixBlockPin pin in pins)
			{
				output.Node("Pin").Attribute("Name", pin.Name);
			}
			output.EndWithin();
		}
		/// <summary>
		/// A missing Id, Name, TypeName or InstanceName attribute throws.
		/// </summary>
		public override bool Deserialize(XmlNode node)
		{
			Id = Convert.ToInt32(node.Attributes["Id"].Value);
			Name = node.Attributes["Name"].Value;
			TypeName = node.Attributes["TypeName"].Value;
			InstanceName = node.Attributes["InstanceName"].Value;
			foreach (XmlNode pNode in node.ChildNodes)
			{
				// Any child element not named Inputs fills Outputs, and pins are appended to what
				// the collections already hold.
				ValmeTixBlockPinsCollection pins = pNode.Name == "Inputs" ? Inputs : Outputs;
				foreach (XmlNode pinNode in pNode.ChildNodes)
				{
					ValmeTixBlockPin pin = new ValmeTixBlockPin();
					// A pin element without a Name attribute throws.
					pin.Name = pinNode.Attributes["Name"].Value;
					pins.Add(pin);
				}
			}
			return true;
		}
		#endregion
	}
	
	
	/// <summary>
	/// Has the same members as ValmeTixLDFbBlock but does not take part in LD layout, and its pin
	/// collections start null.
	/// </summary>
	public class ValmeTixFbBlock : ValmeTixObject
	{
		public ValmeTixFbBlock()
		{
		}
		public ValmeTixBlockPinsCollection Inputs { get; set; }
		public ValmeTixBlockPinsCollection Outputs { get; set; }
		public string TypeName { get; set; }
		public string InstanceName { get; set; }
	}
}
