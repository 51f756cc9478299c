/*
 * Shows a configuration manager's entries in a property grid and sends edits back to it. Setting
 * Manager builds a SettingsRecord whose SetObject turns each manager key into a property spec
 * tagged with its ConfigurationData. It then hooks the record's GetValue and SetValue events, so
 * grid reads and writes go through the manager by key.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Velrazo.Configuration
{
    using Velrazo.Core.Configuration;
    using Velrazo.Core.Globalization;
    using Velrazo.Forms.PropertyGrid;


    public class PxConfigurationGrid : PxPropertyGrid
    {
        protected SettingsRecord _record;
        protected PxConfigurationManager _manager;

        public PxConfigurationGrid()
        {
        }

        public PxConfigurationManager Manager
        {
            get
            {
                return _manager;
            }
            set
            {
                _manager = value;
                // A new record is built on each assignment, and the handlers are attached only
                // after SetObject has filled it.
                this._record = new SettingsRecord();
                _record.SetObject(_manager);
                _record.SetValue += new PxPropertySpecEventHandler(Record_SetValue);
                _record.GetValue += new PxPropertySpecEventHandler(Record_GetValue);
                this.SelectedObject = this._record;
            }
        }

        private void Record_SetValue(object sender, PxPropertySpecEventArgs e)
        {
            if (_manager == null) return;

            // A spec's display name may be a localized label, not the key, so the key comes from
            // the Tag's ConfigurationData when there is one; untagged specs fall back to their own
            // name.
            Core.Configuration.ConfigurationData cd = e.Property.Tag as Core.Configuration.ConfigurationData;

            if (cd == null)
            {
                // Edits to names the manager does not hold are dropped without error.
                if (!this._manager.ContainsKey(e.Property.Name)) return;
                // Untagged values are cast to string, while tagged ones go through ToString, so a
                // tagged numeric edit such as 12.5 is stored as the text "12.5".
                _manager.SetValue(e.Property.Name, (string)e.Value);
            }
            else
            {
                if (!this._manager.ContainsKey(cd.Name)) return;
                _manager.SetValue(cd.Name, e.Value.ToString());
            }
        }

        private void Record_GetValue(object sender, PxPropertySpecEventArgs e)
        {
            if (_manager == null) return;

            Core.Configuration.ConfigurationData cd = e.Property.Tag as Core.Configuration.ConfigurationData;

            if (cd == null)
            {
                if (!this._manager.ContainsKey(e.Property.Name)) return;
                e.Value = this._manager[e.Property.Name];
            }
            else
            {
                if (!this._manager.ContainsKey(cd.Name)) return;
                e.Value = this._manager[cd.Name];
            }
        }
    }

    public class SettingsRecord : PxObjectPropertiesRecord
    {
        /// <summary>
        /// Change the object in this property grid.
        /// </summary>
        /// <param name="obj">object to set</param>
        public override void SetObject(object obj)
        {
            base.SetObject(obj);

            if (!(obj is Core.Configuration.PxConfigurationManager)) return;
            Core.Configuration.PxConfigurationManager conf = obj as Core.Configuration.PxConfigurationManager;
            foreach (string keyName in conf.Keys)
            {
                Core.Configuration.ConfigurationData cd = conf.ConfigurationDatas[keyName];
                // Type.GetType returns null for a name it cannot resolve, and such entries are
                // edited as plain strings.
                System.Type type = System.Type.GetType(cd.DataType);

                if (type == null) type = typeof(string);

                string Description = Locale.Instance[cd.Description];

                // The unit is added in parentheses with no space, so a localized description
                // "Speed" with unit "mm/s" reads "Speed(mm/s)".
                if (!string.IsNullOrEmpty(cd.UM))
                {
                    Description += "(" + cd.UM + ")";
                }

                string DisplayName = keyName;

                if (!string.IsNullOrEmpty(cd.DisplayName))
                {
                    DisplayName = Locale.Instance[cd.DisplayName];
                }

                PxPropertySpec spec = new PxPropertySpec(DisplayName, type, cd.Category, Description);
                spec.Tag = cd;
                this.Properties.Add(spec);
                // The value is stored under the key name, not the display name.
                this[keyName] = conf[keyName];
            }
        }
    }
}
