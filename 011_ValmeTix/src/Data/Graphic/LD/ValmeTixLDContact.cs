/*
 * A contact in the input logic that also does the editing, splicing a new object next to itself: a
 * series connection shares or creates an And group and a parallel one an Or group. The branch
 * depends on the contact's parent type, and a parent of any other type makes the connection return
 * false. Its position is taken from the cursor unchanged, and it saves as a Contact element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Velrazo.Core.Xml;

namespace ValmeTix.Data.Graphic.LD
{
	public class ValmeTixLDContact : ValmeTixLDObject
	{
		public ValmeTixLDContact()
		{
			ContactType = ContactType.Normal;
		}
		public ContactType ContactType { get; set; }
		#region Métodos ValmeTixLDObject
		/// <summary>
		/// before puts obj ahead of this contact, and parallel picks an Or grouping over an And
		/// one; a contact without a parent throws ApplicationException.
		/// </summary>
		public override bool ConnectObject(ValmeTixLDObject obj, bool before, bool parallel)
		{
			object parentNet;
			int idx;
			
			if (Parent == null) throw new ApplicationException("No parent object");
			parentNet = GetParentNetwork();
			
			// Caso obj contenitore = ValmeTixLDBlock
			// Contenitore nella rete
			if (Parent is ValmeTixLDInputBlock)
			{
				int a;
				ValmeTixLDInputBlock pInp;
				
				pInp = Parent as ValmeTixLDInputBlock;
				
				// Caso connessione in serie
				if (!parallel)
				{
					ValmeTixLDAndBlock pAnd;
					
					pAnd = new ValmeTixLDAndBlock();
					a = Parent.Childs.IndexOf(this);
					// Removing first matters: Remove clears this contact's Parent, so doing it
					// after adding the contact to the new group would leave it with no parent.
					pInp.Childs.Remove(this);
					if (!before)
					{
						pAnd.Childs.Add(this);
						pAnd.Childs.Add(obj);
					}
					else
					{
						pAnd.Childs.Add(obj);
						pAnd.Childs.Add(this);
					}
					// The group takes the contact's old index; if the contact was last, that index
					// now equals Count and Insert appends instead.
					pInp.Childs.Insert(a, pAnd);
				}
				else
				// Caso connessione in parallelo
				{
					ValmeTixLDOrBlock pOr;
					pOr = new ValmeTixLDOrBlock();
					a = Parent.Childs.IndexOf(this);
					pInp.Childs.Remove(this);
					if (!before)
					{
						pOr.Childs.Add(this);
						pOr.Childs.Add(obj);
					}
					else
					{
						pOr.Childs.Add(obj);
						pOr.Childs.Add(this);
					}
					pInp.Childs.Insert(a, pOr);
				}
				return true;
			}
			// Caso obj contenitore = ValmeTixLDAndBlock
			// Contenitore in serie
			if (Parent is ValmeTixLDAndBlock)
			{
				ValmeTixLDAndBlock pAnd;
				int idxMe;
				
				pAnd = Parent as ValmeTixLDAndBlock;
				// Inside a series group, a series connection just inserts obj beside this contact,
				// while a parallel one replaces the contact with an Or of both.
				idxMe = pAnd.Childs.IndexOf(this);
				ValmeTixLDObject objM = obj;
				
				// Caso connessione in parallelo
				if (parallel)
				{
					ValmeTixLDOrBlock pOr;
					
					pOr = new ValmeTixLDOrBlock();
					pAnd.Childs.Remove(this);
					if (!before)
					{
						pOr.Childs.Add(this);
						pOr.Childs.Add(obj);
					}
					else
					{
						pOr.Childs.Add(obj);
						pOr.Childs.Add(this);
					}
					objM = pOr;
					pAnd.Childs.Insert(idxMe, objM);
				}
				else
				{
					if (!before)
					{
						// When the contact is last in the group, obj is appended to its right.
						if (idxMe >= (pAnd.Childs.Count -1))
						{
							pAnd.Childs.Add(objM);
						}
						else
						{
							pAnd.Childs.Insert(idxMe + 1, objM);
						}
						return true;
					}
					pAnd.Childs.Insert(idxMe, objM);
				}
				return true;
			}
			// Caso obj contenitore = ValmeTixLDOrBlock
			// Contenitore in parallelo
			if (Parent is ValmeTixLDOrBlock)
			{
				ValmeTixLDOrBlock pOr;
				int idxMe;
				
				pOr = Parent as ValmeTixLDOrBlock;
				// Mirror of the series case: a parallel connection joins the existing Or group,
				// and a series one replaces the contact with an And of both.
				idxMe = pOr.Childs.IndexOf(this);
				ValmeTixLDObject objM = obj;
				
				// Caso connessione in parallelo
				if (parallel)
				{
					if (!before)
					{
						if (idxMe >= pOr.Childs.Count)
						{
							pOr.Childs.Add(objM);
						}
						else
						{
							pOr.Childs.Insert(idxMe + 1, objM);
						}
						return true;
					}
					pOr.Childs.Insert(idxMe, objM);
				}
				else
				{
					ValmeTixLDAndBlock pAnd;
					
					pAnd = new ValmeTixLDAndBlock();
					pOr.Childs.Remove(this);
					if (!before)
					{
						pAnd.Childs.Add(this);
						pAnd.Childs.Add(obj);
					}
					else
					{
						pAnd.Childs.Add(obj);
						pAnd.Childs.Add(this);
					}
					objM = pAnd;
					pOr.Childs.Insert(idxMe, objM);
				}
				return true;
			}
			return false;
		}
		#endregion
		#region Calcolo delle posizioni
		public override bool CalculatePosition(ref int r, ref int c)
		{
			Location = new ValmeTixPoint(r, c);
			return true;
		}
		#endregion
		
		#region Métodos IPxSerializable
		public override bool Serialize(PxXmlOutput output)
		{
			output.Node("Contact");
			output.Attribute("Id", Id.ToString());
			output.Attribute("Name", Name);
			output.Attribute("Type", ContactType.ToString());
			
			return false;
		}
		public override bool Deserialize(XmlNode node)
		{
			XmlAttribute aId;
			XmlAttribute aName;
			XmlAttribute aType;
			
			aId = node.Attributes["Id"];
			aName = node.Attributes["Name"];
			aType = node.Attributes["Type"];
			
			Id = Convert.ToInt32(aId.Value);
			Name = aName.Value;
			
			ContactType = (ContactType)Enum.Parse(typeof(ContactType), aType.Value);
			
			return true;
		}
		#endregion
	}
}
