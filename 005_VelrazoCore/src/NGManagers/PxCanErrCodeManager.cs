/*
 * Loads CAN error texts and CAN node names from an XML file into two int-keyed tables and formats
 * lookups on them. Load fills the manager itself from CANError elements (Code, Text) and fills
 * Nodes from CANNode elements (Id, Text). GetText and GetNodeText only read those tables, so until
 * Load has run every lookup takes its fallback.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Velrazo.Core.NGManagers
{
    public class PxCanErrData
    {
        private int _nodo;

        public int Nodo
        {
            get { return _nodo; }
            set { _nodo = value; }
        }
        private int _codice;

        public int Codice
        {
            get { return _codice; }
            set { _codice = value; }
        }
    }

    //lista di errori CAN
    public class PxCanErrDataList : List<PxCanErrData> { }

    //nodi CAN
    public class CANNodes : Dictionary<int, string> { }

    public class CANCodeManager : Dictionary<int, string>
    {
        protected CANNodes _nodes = new CANNodes();

        public CANCodeManager() { }

        public CANNodes Nodes { get { return _nodes; } }

        public void Load(string filename)
        {
            // Errors are cleared before the file is read, but Nodes only after the errors are
            // parsed, so a file that fails to load leaves no errors and the previous nodes.
            this.Clear();

            XmlDocument body = new XmlDocument();
            body.XmlResolver = null;
            try
            {
                body.Load(filename);
                //scorro gli errori
                foreach (XmlNode item in body.GetElementsByTagName("CANError"))
                {
                    XmlAttribute code = item.Attributes["Code"];
                    XmlAttribute text = item.Attributes["Text"];
                    int i = 0;
                    // A Code that is missing or not an integer leaves i at 0, so such entries
                    // share key 0. A missing Text throws to the outer catch, which ends the load
                    // with only the entries read so far.
                    try { i = Convert.ToInt32(code.Value); }
                    catch { }
                    // When a code repeats, the first entry in the file wins; the same holds for
                    // node ids below.
                    if (!this.ContainsKey(i))
                        this.Add(i, text.Value);
                }

                //scorro i nodi (evito eventuali ripetizioni)
                this._nodes.Clear();
                foreach (XmlNode item in body.GetElementsByTagName("CANNode"))
                {
                    XmlAttribute id = item.Attributes["Id"];
                    XmlAttribute text = item.Attributes["Text"];
                    int i = 0;
                    try { i = Convert.ToInt32(id.Value); }
                    catch { }
                    if (!this._nodes.ContainsKey(i))
                        this._nodes.Add(i, text.Value);
                }
            }
            catch { }
        }

        public string GetNodeText(int node)
        {
            if (!this.Nodes.ContainsKey(node))
                return string.Empty;

            // For example, node 3 with text "Drive" gives "Drive(3)".
            return this.Nodes[node] + "(" + node.ToString() + ")";
        }

        public string GetText(int code)
        {
            if (!this.ContainsKey(code))
                return code.ToString("X4");
            return this[code];
        }
    }
}
