/*
 * Event data that pairs a PxPropertySpec with a value. The spec is fixed when the object is built,
 * while Value stays writable, so a handler can read or replace the value it receives.
 */
using System;

namespace Velrazo.Forms.PropertyGrid
{
    public class PxPropertySpecEventArgs : System.EventArgs
    {
        private PxPropertySpec property;
        private object val;

        public PxPropertySpecEventArgs(PxPropertySpec property, object val)
        {
            this.property = property;
            this.val = val;
        }

        public PxPropertySpec Property
        {
            get
            {
                return this.property;
            }
        }

        public object Value
        {
            get
            {
                return this.val;
            }
            set
            {
                this.val = value;
            }
        }
    }
}
