using System.Collections;

namespace Velrazo.Forms.PropertyGrid
{
    /// <summary>
    /// Derives from PxPropertyBag and provides access to the individual
    /// property values as though they were in a Hashtable.
    /// </summary>
    public class PxPropertyTable : PxPropertyBag
    {
        /// <summary>
        /// Keyed by property name; shared by the indexer and the grid get/set overrides.
        /// </summary>
        private Hashtable propValues;

        public PxPropertyTable()
        {
            propValues = new Hashtable();
        }

        public object this[string key]
        {
            get
            {
                return propValues[key];
            }
            set
            {
                propValues[key] = value;
            }
        }

        /// <summary>
        /// Gets the value of the property from our Hashtable 
        /// </summary>
        protected override void OnGetValue(PxPropertySpecEventArgs e)
        {
            // A name never stored, or stored as null, reads as null. Value is filled before the
            // base call runs.
            e.Value = propValues[e.Property.Name];
            base.OnGetValue(e);
        }
        /// <summary>
        /// Sets the value of the specified property into our Hashtable
        /// </summary>
        protected override void OnSetValue(PxPropertySpecEventArgs e)
        {
            propValues[e.Property.Name] = e.Value;
            base.OnSetValue(e);
        }
    }
}
