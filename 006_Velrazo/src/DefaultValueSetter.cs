/*
 * Calls ResetValue on each property TypeDescriptor reports for the object, so each property that
 * can be reset returns to its default.
 */
using System;
using System.ComponentModel;

namespace Velrazo
{
    public class DefaultValueSetter
    {
        public static void SetDefaultValues(Object obj)
        {
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(obj))
                property.ResetValue(obj);
        }
    }
}
