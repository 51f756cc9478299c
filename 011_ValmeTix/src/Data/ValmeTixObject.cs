/*
 * Base for data objects. Id starts at -1, and every assignment to Modified raises ObjectModified,
 * even when the value is unchanged. Clone copies only Name into a plain ValmeTixObject, and the
 * XML methods return false until a subclass overrides them.
 */
namespace ValmeTix.Data
{
	/// <summary>
	/// Classe base per tutti gli elementi contenuti nei data
	/// </summary>
	public class ValmeTixObject
	{
		protected bool _modified = false;

		public ValmeTixObject()
		{
			Id = -1;
		}
	
		public int Id
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		public bool Selected
		{
			get;
			set;
		}

		public object DebugValue
		{
			get;
			set;
		}

		public string Description
		{
			get;
			set;
		}

		public bool Modified
		{
			get
			{
				return _modified;
			}
			set
			{
				_modified = value;
				// The event is raised after the field changes, so handlers read the new value.
				RaiseModified(new ValmeTixDataEventArgs(this));
			}
		}

		public virtual ValmeTixObject Clone()
		{
			ValmeTixObject obj = new ValmeTixObject();
			obj.Name = this.Name;
			return obj;
		}

		public virtual string GetsIdString()
		{
			// Returns the plain number, e.g. "5", while ValmeTixVariable adds a "V:" prefix.
			return Id.ToString();
		}

		public virtual bool Serialize(Velrazo.Core.Xml.PxXmlOutput output)
		{
			return false;
		}

		public virtual bool Deserialize(System.Xml.XmlNode node)
		{
			return false;
		}

        /// <summary>
        /// Evento sollevato quando l'oggetto viene modificato
        /// </summary>
		public event ObjectModified ObjectModified;
        protected void RaiseModified(ValmeTixDataEventArgs e)
        {
            if (ObjectModified != null)
                ObjectModified(this, e);
        }
    }
}
