/*
 * A property table whose virtual SetObject empties the inherited Properties collection and adds
 * nothing back.
 */
using System.Windows.Forms;

namespace Velrazo.Forms.PropertyGrid
{
    public class PxObjectPropertiesRecord : PxPropertyTable
    {
        public PxObjectPropertiesRecord() : base()
        {
        }

        public virtual void SetObject(object obj)
        {
            Properties.Clear();
        }
    }
}
