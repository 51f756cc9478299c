/*
 * Base for grouping blocks: it reads nested child elements through the factory and, when a group
 * with a parent is left with one child, collapses the group into its parent's slot.
 */
using System;
using Velrazo.Core.Xml;
using System.Xml;

namespace ValmeTix.Data.Graphic.LD
{
	public class ValmeTixLDBlock : ValmeTixLDObject
	{
		public ValmeTixLDBlock():base()
		{
		}
		public override bool RemoveChild(ValmeTixLDObject obj)
		{
			if (!base.RemoveChild(obj)) return false;
			if (Childs.Count > 1) return true;
			// Se il contenitore ora ha un solo figlio
			// lo elimina nel proprio contenitore
			if (Parent == null) return true;
			
			ValmeTixLDObject pbj;
			int idxMe;
			
			// The remaining child is inserted at the block's own index, which pushes the block one
			// place right, and the block is then removed, so the child ends up in the block's old
			// slot.
			pbj = Childs[0];
			idxMe = Parent.Childs.IndexOf(this);
			
			Parent.AddChild(idxMe, pbj);
			Parent.RemoveChild(this);
			return true;
		}
		#region Métodos IPxSerializable
		public override bool Deserialize(XmlNode node)
		{
			ValmeTixLDObject obj;
			
			foreach(XmlNode childNode in node.ChildNodes)
			{
				obj = ValmeTixLDObjectFactory.CreateObject(childNode.Name);
				if (obj == null) continue;
				if (obj.Deserialize(childNode))
				{
					Childs.Add(obj);
				}
			}
			return true;
		}
		#endregion
	}
}
