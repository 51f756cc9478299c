/*
 * Lets a PropertyGrid show properties defined at run time. Through ICustomTypeDescriptor the grid
 * gets one PxPropertySpecDescriptor per spec. Each read or write of a row goes through that
 * descriptor to OnGetValue or OnSetValue, which raise the bag's events. The bag holds no values of
 * its own, so GetValue handlers must fill e.Value and SetValue handlers must store it, using the
 * spec and its Tag to find the data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Velrazo.Forms.PropertyGrid
{
    /// <summary>
    /// An object whose properties are the specs in Properties. A PropertyGrid shows one row per
    /// spec; reading a row raises GetValue, editing it raises SetValue.
    /// </summary>
    public class PxPropertyBag : ICustomTypeDescriptor
    {
        private List<PxPropertySpec> properties = new List<PxPropertySpec>();

        /// <summary>
        /// The list is read live: specs added or removed show up the next time GetProperties runs.
        /// </summary>
        public List<PxPropertySpec> Properties
        {
            get { return properties; }
        }

        public event PxPropertySpecEventHandler GetValue;
        public event PxPropertySpecEventHandler SetValue;

        protected virtual void OnGetValue(PxPropertySpecEventArgs e)
        {
            // With no handler attached, the args keep their null Value and the descriptor returns
            // null.
            if (GetValue != null)
                GetValue(this, e);
        }

        protected virtual void OnSetValue(PxPropertySpecEventArgs e)
        {
            if (SetValue != null)
                SetValue(this, e);
        }

        #region ICustomTypeDescriptor
        /// <summary>
        /// These members hand back the bag's ordinary type information; passing true skips the
        /// custom descriptor, which would otherwise call back into this same implementation.
        /// </summary>
        AttributeCollection ICustomTypeDescriptor.GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        string ICustomTypeDescriptor.GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        string ICustomTypeDescriptor.GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        TypeConverter ICustomTypeDescriptor.GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() { return null; }
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() { return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[0]); }
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) { return this; }

        /// <summary>
        /// The attributes filter is ignored: every spec yields a row, and new descriptors are built
        /// on each call.
        /// </summary>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            List<PropertyDescriptor> list = new List<PropertyDescriptor>();
            foreach (PxPropertySpec spec in properties)
                list.Add(new PxPropertySpecDescriptor(spec, this));
            return new PropertyDescriptorCollection(list.ToArray());
        }
        #endregion

        /// <summary>
        /// Routes the grid's reads and writes of one spec to the bag's events.
        /// </summary>
        private class PxPropertySpecDescriptor : PropertyDescriptor
        {
            private PxPropertySpec spec;
            private PxPropertyBag bag;

            /// <summary>
            /// Category and Description are passed as attributes, which is how the grid groups the
            /// row and shows its help text.
            /// </summary>
            public PxPropertySpecDescriptor(PxPropertySpec spec, PxPropertyBag bag)
                : base(spec.Name, new Attribute[] { new CategoryAttribute(spec.Category), new DescriptionAttribute(spec.Description) })
            {
                this.spec = spec;
                this.bag = bag;
            }

            public override Type ComponentType { get { return bag.GetType(); } }
            /// <summary>
            /// Every row is editable; the grid offers no reset and shows no value as changed from a
            /// default.
            /// </summary>
            public override bool IsReadOnly { get { return false; } }
            public override Type PropertyType { get { return spec.Type; } }
            public override bool CanResetValue(object component) { return false; }
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) { return false; }

            public override object GetValue(object component)
            {
                PxPropertySpecEventArgs e = new PxPropertySpecEventArgs(spec, null);
                bag.OnGetValue(e);
                return e.Value;
            }

            public override void SetValue(object component, object value)
            {
                // The component argument is not used: the new value always goes to this
                // descriptor's bag together with its spec.
                bag.OnSetValue(new PxPropertySpecEventArgs(spec, value));
            }
        }
    }
}
