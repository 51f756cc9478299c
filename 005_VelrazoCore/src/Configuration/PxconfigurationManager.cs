using System;
using System.Collections.Generic;
using System.Xml;
using Velrazo.Core.Xml;
using System.IO;
using Velrazo.Core.Services;
using Velrazo.Core.Services.Log;
using Velrazo.Core;
using System.Globalization;

namespace Velrazo.Core.Configuration
{
    /// <summary>
    /// Settings are kept as strings keyed by name; the typed SetValue/GetValue overloads convert to
    /// and from text, and ConfigurationDatas holds optional metadata under the same keys.
    /// </summary>
    public class PxConfigurationManager:Dictionary<string,string>
    {
        protected NumberFormatInfo _ni;
        protected ConfigurationDataCollection _configurationDatas;

        public PxConfigurationManager()
        {            
            _configurationDatas=new ConfigurationDataCollection ();
            // A fixed "." decimal separator keeps numbers written by one machine readable on
            // another, whatever the current culture's separator is.
            _ni = new NumberFormatInfo();
            _ni.NumberDecimalSeparator = ".";

            // Initialize is virtual, so an override here runs before any derived constructor body
            // has executed.
            Initialize ();
        }
        /// <summary>
        /// Listado de parametros de la configuración
        /// </summary>
        public ConfigurationDataCollection ConfigurationDatas
        {
            get
            {
                return _configurationDatas;
            }
        }
        /// <summary>
        /// Separador para listados de valores
        /// </summary>
        public char ListSeparator
        {
            get;
            set;
        }
        /// <summary>
        /// Añade un parámetro a la configuración
        /// </summary>
        /// <param name="name">Nombre del paramétro</param>
        /// <param name="value">Valor del paramétro</param>
        /// <param name="category">Definición de la categoría del paramétro para su utilización en interfaces</param>
        /// <param name="description">Definición de la descripción del paramétro para su utilización en interfaces</param>
        public void Add(string name, string value, string category, string description)
        {
            // Entries with an empty name or value are dropped silently, so neither the value nor
            // the metadata is stored.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            // Throws ArgumentException if the name already exists, and in that case no metadata is
            // added.
            this.Add(name, value);

            ConfigurationData ci = new ConfigurationData();            
            ci.Name = name;
            ci.Category = category;
            ci.Description = description;            
            this.ConfigurationDatas.Add(name,ci);
        }
        /// <summary>
        /// Añade una colección de parámetros existente a la configuración
        /// </summary>
        /// <param name="list">Colleción de parámetros</param>
        public void AddRange(PxConfigurationManager list)
        {
            // Uses the two-argument Add, so only values are copied, not the source metadata; a key
            // that already exists here throws.
            foreach (string k in list.Keys)
            {
                this.Add(k, list[k]);
            }
        }

        /// <summary>
        /// Establece el valor de configuración de un parámetro boleano
        /// </summary>
        /// <param name="key">Clave del paramétrl</param>
        /// <param name="v">Valor</param>        
        public void SetValue(string key,bool v)
        {
            if (!this.ContainsKey(key))
            {
                // Stored as "True"/"False", the form Convert.ToBoolean reads back.
                this.Add(key, v.ToString());
                return;
            }
            this[key] = v.ToString();
        }
        /// <summary>
        /// Recupera el valor del paramétro boleano
        /// </summary>
        /// <param name="key">Clave del paramétro</param>
        /// <param name="defValue">Valor por defecto</param>
        /// <returns>Valor del paramétro</returns>
        public bool GetValue(string key, bool defValue)
        {
            // A missing key, an empty value or unparsable text all return defValue, so callers
            // cannot tell these cases apart.
            if (!this.ContainsKey(key))
            {
                return defValue;
            }
            if (string.IsNullOrEmpty(this[key]))
            {
                return defValue;
            }            
            bool res=defValue;
            try
            {
                res = Convert.ToBoolean(this[key]);
            }
            catch
            {
            }
            return res;
        }
        /// <summary>
        /// Establece el valor de configuración de un parámetro string
        /// </summary>
        /// <param name="key">Clave del paramétrl</param>
        /// <param name="v">Valor</param>        
        public void SetValue(string key, string v)
        {
            if (!this.ContainsKey(key))
            {
                this.Add(key, v);
                return;
            }
            this[key] = v;
        }
        /// <summary>
        /// Recupera el valor del paramétro string
        /// </summary>
        /// <param name="key">Clave del paramétro</param>
        /// <param name="defValue">Valor por defecto</param>
        /// <returns>Valor del paramétro</returns>
        public string GetValue(string key, string defValue)
        {
            if (!this.ContainsKey(key))
            {
                return defValue ;
            }
            // Unlike the other getters, an empty stored string is returned as it is rather than
            // replaced by defValue.
            return this[key];
        }
        /// <summary>
        /// Establece el valor de configuración de un parámetro Integer
        /// </summary>
        /// <param name="key">Clave del paramétrl</param>
        /// <param name="v">Valor</param>        
        public void SetValue(string key, int v)
        {
            if (!this.ContainsKey(key))
            {
                this.Add(key, v.ToString(_ni));
                return;
            }
            this[key] = v.ToString(_ni);
        }
        /// <summary>
        /// Recupera el valor del paramétro Integer
        /// </summary>
        /// <param name="key">Clave del paramétro</param>
        /// <param name="defValue">Valor por defecto</param>
        /// <returns>Valor del paramétro</returns>
        public int GetValue(string key, int defValue)
        {
            if (!this.ContainsKey(key))
            {
                return defValue;
            }
            if (string.IsNullOrEmpty(this[key]))
            {
                return defValue;
            }
            int res = defValue;            
            string txt = this[key];
            try
            {
                // Accepts only plain integer text; "1.5" or a value beyond Int32 range throws, and
                // the catch turns that into defValue.
                res = Convert.ToInt32(txt, _ni);
            }
            catch
            {
            }
            return res;
        }
        /// <summary>
        /// Establece el valor de configuración de un parámetro Real
        /// </summary>
        /// <param name="key">Clave del paramétrl</param>
        /// <param name="v">Valor</param>        
        public void SetValue(string key, double v)
        {
            if (!this.ContainsKey(key))
            {
                this.Add(key, v.ToString(_ni));
                return;
            }
            this[key] = v.ToString(_ni);
        }
        /// <summary>
        /// Recupera el valor del paramétro Real
        /// </summary>
        /// <param name="key">Clave del paramétro</param>
        /// <param name="defValue">Valor por defecto</param>
        /// <returns>Valor del paramétro</returns>
        public double GetValue(string key, double defValue)
        {
            if (!this.ContainsKey(key))
            {
                return defValue;
            }
            if (string.IsNullOrEmpty(this[key]))
            {
                return defValue;
            }
            double res = defValue;
            try
            {
            // "3.5" parses to 3.5 whatever the current culture; "3,5" does not parse as 3.5 under
            // this format.
            res = Convert.ToDouble(this[key], _ni);            
            }
            catch
            {
            }
            return res;
        }
        /// <summary>
        /// Establece el valor de configuración de un parámetro listado de enteros
        /// </summary>
        /// <param name="key">Clave del paramétrl</param>
        /// <param name="v">Valor</param>        
        public void SetValue(string key, Int32List v)
        {
            if (!this.ContainsKey(key))
            {
                // With the default ';' separator, a list of 1, 2 and 3 would be written as
                // "1;2;3"; reading it back needs the same ListSeparator.
                this.Add(key, v.ToString(this.ListSeparator));
                return;
            }
            this[key] = v.ToString(this.ListSeparator);
        }
        /// <summary>
        /// Recupera el valor del paramétro listado de enteros
        /// </summary>
        /// <param name="key">Clave del paramétro</param>
        /// <param name="defValue">Valor por defecto</param>
        /// <returns>Valor del paramétro</returns>
        public Int32List GetValue(string key, Int32List defValue)
        {
            if (!this.ContainsKey(key))
            {
                return defValue;
            }
            if (string.IsNullOrEmpty(this[key]))
            {
                return defValue;
            }
            // On a parse failure defValue itself is returned, the same instance the caller passed
            // in.
            Int32List res = defValue;
            try
            {
                string txt = this[key];
                Int32List l = new Int32List();
                l.FromString(txt , this.ListSeparator);
                res = l;
            }
            catch
            {
            }
            return res;
        }

        /// <summary>
        /// Inicialziador de la configuración
        /// </summary>
        public virtual void Initialize()
        {
            // Default list separator; any override of Initialize must set it too, or it stays
            // '\0'.
            this.ListSeparator = ';';
        }
        /// <summary>
        /// Resetea la configuración
        /// </summary>
        public virtual void Reset()
        {
            // Removes values only; ConfigurationDatas keeps its entries.
            this.Clear();                                   
        }

        /// <summary>
        /// Carga la configuración desde un fichero
        /// </summary>
        /// <param name="filename">Nombre del fihchero</param>
        public virtual void LoadFromFile(string filename)
        {
            // Clears values first, so a load that fails leaves no old values behind.
            this.Reset();
            XmlDocument xd = new XmlDocument();
            try
            {
                xd.Load(filename);
                foreach (XmlNode nd in xd.GetElementsByTagName("Setting"))
                {
                    XmlAttribute xa;
                    xa = nd.Attributes["Name"];
                    if (xa != null)
                    {
                        if (!string.IsNullOrEmpty(xa.Value))
                        {
                            string name = xa.Value;
                            xa = nd.Attributes["Value"];
                            if (xa != null)
                            {
                                if (!string.IsNullOrEmpty(xa.Value))
                                {
                                    // If a name appears twice in the file, the later Setting
                                    // overwrites the earlier one.
                                    if (!this.ContainsKey(name))
                                    {
                                        this.Add(name, xa.Value);
                                    }
                                    else
                                    {
                                        this[name]=xa.Value;
                                    }

                                    // Metadata is rebuilt for each loaded setting, so missing
                                    // attributes leave those fields at their defaults instead of
                                    // keeping earlier metadata.
                                    ConfigurationData ci = new ConfigurationData();

                                    ci.Name = name;

                                    xa = nd.Attributes["Category"];
                                    if (xa != null)
                                    {
                                        if (!string.IsNullOrEmpty(xa.Value))
                                        {
                                            ci.Category = xa.Value;
                                        }
                                    }

                                    xa = nd.Attributes["Description"];
                                    if (xa != null)
                                    {
                                        if (!string.IsNullOrEmpty(xa.Value))
                                        {
                                            ci.Description = xa.Value;
                                        }
                                    }

                                    xa = nd.Attributes["DisplayName"];
                                    if (xa != null)
                                    {
                                        if (!string.IsNullOrEmpty(xa.Value))
                                        {
                                            ci.DisplayName = xa.Value;
                                        }
                                    }

                                    xa = nd.Attributes["UM"];
                                    if (xa != null)
                                    {
                                        if (!string.IsNullOrEmpty(xa.Value))
                                        {
                                            ci.UM = xa.Value;
                                        }
                                    }

                                    xa = nd.Attributes["DataType"];
                                    if (xa != null)
                                    {
                                        if (!string.IsNullOrEmpty(xa.Value))
                                        {
                                            ci.DataType = xa.Value;
                                        }
                                    }


                                    if (!_configurationDatas.ContainsKey(ci.Name))
                                    {
                                        _configurationDatas.Add(ci.Name,ci);
                                    }
                                    else
                                    {
                                        _configurationDatas[ci.Name] = ci;
                                    }

                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {

                PxLogService.Error(ex.Message,ex);
                // On error, settings read before the failure stay loaded; only Initialize's
                // defaults, such as ListSeparator, are reapplied.
                this.Initialize();
            }
        }

        /// <summary>
        /// Salva la configuración actual a un fichero
        /// </summary>
        /// <param name="filename">Nombre del fichero</param>
        public virtual void SaveToFile(string filename)
        {
            XmlDocument xd = new XmlDocument();
            try
            {
                // Creates an empty Settings document first, so the load and rewrite below always
                // have a root to work on.
                if (!File.Exists(filename))
                {
                    PxXmlOutput xout = new PxXmlOutput();
                    xout.XmlDeclaration().Node("Settings");
                    xout.GetXmlDocument().Save(filename);
                }
                xd.Load(filename);
                XmlNodeList ndsSets = xd.GetElementsByTagName("Settings");
                // A file with no Settings element, or with more than one, is left unchanged and
                // nothing is saved.
                if (ndsSets.Count != 1)
                {
                    return;
                }
                XmlNode nd = ndsSets[0];
                // RemoveAll also strips the attributes of the Settings element, not only its child
                // settings.
                nd.RemoveAll();
                XmlNode nvp;
                XmlAttribute xa;
                foreach (string key in this.Keys)
                {
                    nvp = xd.CreateNode(XmlNodeType.Element,"Setting",null);
                    xa = xd.CreateAttribute("Name");
                    xa.Value = key;
                    nvp.Attributes.Append(xa);
                    xa = xd.CreateAttribute("Value");
                    // Keys are taken from the dictionary itself, so the "0" fallback only matters
                    // if the key is missing.
                    xa.Value = this.GetValue(key, "0");
                    nvp.Attributes.Append(xa);

                    ConfigurationData ci = null;
                    if (this.ConfigurationDatas.ContainsKey(key))
                    {
                        ci = this.ConfigurationDatas[key];    
                    }                    
                    // Settings without metadata are written with Name and Value only.
                    if (ci != null)
                    {
                        xa = xd.CreateAttribute("DataType");
                        xa.Value = ci.DataType;
                        nvp.Attributes.Append(xa);

                        xa = xd.CreateAttribute("DisplayName");
                        xa.Value = ci.DisplayName;
                        nvp.Attributes.Append(xa);

                        xa = xd.CreateAttribute("UM");
                        xa.Value = ci.UM;
                        nvp.Attributes.Append(xa);

                        xa = xd.CreateAttribute("Category");
                        xa.Value = ci.Category;
                        nvp.Attributes.Append(xa);

                        xa = xd.CreateAttribute("Description");
                        xa.Value = ci.Description;
                        nvp.Attributes.Append(xa);
                    }

                    nd.AppendChild(nvp);
                }
                xd.Save(filename);

            }
            catch (Exception ex)
            {
                PxLogService.Error(ex.Message,ex);
            }
        }
    }    
}
