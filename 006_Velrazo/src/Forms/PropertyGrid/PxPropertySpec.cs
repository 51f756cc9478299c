using System;

namespace Velrazo.Forms.PropertyGrid
{
    /// <summary>
    /// One property shown by a PxPropertyBag: name, type, category and description. Tag holds
    /// whatever the owner needs to map the property back to its data.
    /// </summary>
    public class PxPropertySpec
    {
        private string name;
        private Type type;
        private string category;
        private string description;
        private object tag;

        public PxPropertySpec(string name, Type type, string category, string description)
        {
            this.name = name;
            this.type = type;
            this.category = category;
            this.description = description;
        }

        public string Name { get { return name; } }
        public Type Type { get { return type; } }
        public string Category { get { return category; } }
        public string Description { get { return description; } }
        public object Tag { get { return tag; } set { tag = value; } }
    }
}
