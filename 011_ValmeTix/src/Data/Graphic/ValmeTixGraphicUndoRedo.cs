/*
 * Keeps an undo/redo history of network collections as XML strings in a ValmeTixUndoRedoData list,
 * indexed by CurrentPos. Store serializes a collection and appends it. Undo and Redo move
 * CurrentPos and rebuild a collection through GetFromCurrentPos, which takes its network type from
 * CreateNetwork and its relinking from UpdateObjectsLinks. Clear and Initialize both empty the
 * history and set CurrentPos to -1.
 */
using System.Xml;
using Velrazo.Core.Xml;

namespace ValmeTix.Data.Graphic
{
    /// <summary>
    /// Undo Redo per grafico
    /// </summary>
    public class ValmeTixGraphicUndoRedo
    {
        protected ValmeTixUndoRedoData _data = new ValmeTixUndoRedoData();

        public ValmeTixGraphicUndoRedo()
        {
            MaxLevels = 20;
        }

        public int MaxLevels
        {
            get;
            set;
        }

        protected int CurrentPos
        {
            get;
            set;
        }

        public void Clear()
        {
            _data.Clear();
            CurrentPos = -1;
        }

        /// <summary>
        /// current is the state being left: the first undo after a change stores it at the end of
        /// the history, so that redo can bring it back.
        /// </summary>
        public ValmeTixNetworksCollection Undo(ValmeTixNetworksCollection current)
        {
            // After Undo or Redo returns the snapshot at index k, CurrentPos is k-1, so -1 means
            // nothing is left to undo.
            if (CurrentPos < 0)
                return null;

            // Example: A and B are stored (CurrentPos 1) and the editor shows C. Store appends C
            // at index 2, the decrement goes back to 1, B is returned and CurrentPos ends at 0.
            if (current != null && CurrentPos == _data.Count - 1)
            {
                Store(current);
                CurrentPos--;
            }

            ValmeTixNetworksCollection coll = GetFromCurrentPos();

            CurrentPos--;

            return coll;
        }

        public ValmeTixNetworksCollection Redo()
        {
            // Redo moves only forward through snapshots that were already stored. The state to
            // bring back is the one after the snapshot that the last undo applied.
            if (CurrentPos >= _data.Count - 2)
                return null;

            // Continuing the example from CurrentPos -1: adding 2 reads B at index 1 and the
            // decrement leaves 0. The next redo reads C and leaves 1, and after that the Count - 2
            // check returns null.
            CurrentPos += 2;
            ValmeTixNetworksCollection coll = GetFromCurrentPos();
            CurrentPos--;
            return coll;
        }

        public void Initialize()
        {
            _data.Clear();
            CurrentPos = -1;
        }

        public bool Store(ValmeTixNetworksCollection coll)
        {
            // With MaxLevels 20, once CurrentPos reaches 20 (21 snapshots), each store drops index
            // 0 and re-adds at index 20, so 21 entries remain.
            if (MaxLevels == CurrentPos)
            {
                _data.RemoveAt(0);
            }

            {
                PxXmlOutput output = new PxXmlOutput();
                output.XmlDeclaration().Node("Networks").Within();
                coll.Serialize(output);
                output.EndWithin();

                string str = output.GetXmlDocument().InnerXml;
                // In either branch the new snapshot ends up last, with CurrentPos on it. The else
                // branch first drops the entries after CurrentPos, which only redo could reach.
                if (CurrentPos >= _data.Count - 1)
                {
                    CurrentPos = _data.Count;
                    _data.Add(str);
                }
                else
                {
                    _data.RemoveRange(CurrentPos + 1, _data.Count - CurrentPos - 1);
                    CurrentPos = _data.Count;
                    _data.Add(str);
                }
            }

            _data.Log("UndoRedo.xml");

            return true;
        }

        protected virtual ValmeTixNetworksCollection GetFromCurrentPos()
        {
            if (CurrentPos >= _data.Count - 1)
                CurrentPos = _data.Count - 1;

            ValmeTixNetworksCollection networks = null;
            string str = _data[CurrentPos];
            // Any parse or deserialization failure yields null rather than a partial collection.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(str);

                networks = new ValmeTixNetworksCollection();
                
                XmlNodeList nodes = doc.GetElementsByTagName("Networks");
                if (nodes.Count > 0)
                {
                    foreach (XmlNode node in nodes[0])
                    {
                        ValmeTixNetwork net = CreateNetwork();
                        net.Deserialize(node);
                        networks.Add(net);
                    }
                }

                UpdateObjectsLinks(networks);
            }
            catch
            {
                networks = null;
            }

            return networks;
        }

        protected virtual ValmeTixNetwork CreateNetwork()
        {
            return new ValmeTixNetwork();
        }

        protected virtual void UpdateObjectsLinks(ValmeTixNetworksCollection nets)
        {
        }

    }
}
