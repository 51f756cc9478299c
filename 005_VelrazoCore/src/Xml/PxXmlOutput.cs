using System;
using System.Xml;

namespace Velrazo.Core.Xml
{
    /// <summary>
    /// Fluent writer of an XmlDocument. Node appends an element at the current level and makes it
    /// the last node; Attribute and InnerText act on the last node; Within steps into the last
    /// node and EndWithin steps back to its parent level.
    /// </summary>
    public class PxXmlOutput
    {
        #region Fields

        private XmlDocument _doc = new XmlDocument();
        private XmlNode _current;
        private XmlNode _last;

        #endregion

        #region Constructor

        public PxXmlOutput()
        {
            _current = _doc;
        }

        #endregion

        #region Methods

        public PxXmlOutput XmlDeclaration()
        {
            return XmlDeclaration("1.0", "utf-8", null);
        }

        public PxXmlOutput XmlDeclaration(string version, string encoding, string standalone)
        {
            _doc.AppendChild(_doc.CreateXmlDeclaration(version, encoding, string.IsNullOrEmpty(standalone) ? null : standalone));
            return this;
        }

        public PxXmlOutput Node(string name)
        {
            _last = _current.AppendChild(_doc.CreateElement(name));
            return this;
        }

        /// <summary>
        /// A null value is written as an empty attribute.
        /// </summary>
        public PxXmlOutput Attribute(string name, string value)
        {
            XmlAttribute attr = _doc.CreateAttribute(name);
            attr.Value = value ?? string.Empty;
            _last.Attributes.Append(attr);
            return this;
        }

        public PxXmlOutput Within()
        {
            _current = _last;
            return this;
        }

        public PxXmlOutput EndWithin()
        {
            _last = _current;
            _current = _current.ParentNode;
            return this;
        }

        public PxXmlOutput InnerText(string text)
        {
            return InnerText(text, false);
        }

        public PxXmlOutput InnerText(string text, bool cdata)
        {
            if (cdata)
            {
                _last.AppendChild(_doc.CreateCDataSection(text ?? string.Empty));
            }
            else
            {
                _last.InnerText = text ?? string.Empty;
            }
            return this;
        }

        public XmlDocument GetXmlDocument()
        {
            return _doc;
        }

        #endregion
    }
}
