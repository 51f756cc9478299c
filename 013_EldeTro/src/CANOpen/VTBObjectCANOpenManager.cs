using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EldeTro.CANOpen.DeviceInfo;

namespace EldeTro.CANOpen
{
    /// <summary>
    /// Amministratore per gli oggetti protocollo canopen.
    /// In base agli oggetti, ricava il numero di nodi incluso il numero di pdo usato per realizzare il file da inviare.
    /// 
    /// 31/07/2012 Eliminato il salvataggio in xml
    /// </summary>
    public class VTBObjectCANOpenManager : List<IVTBCANOpenInfo>
    {
        /// <summary>
        /// Objects that carry a CANopen configuration. Several objects may share one node number.
        /// Node-level results count each node number only once, and the first object met with that
        /// number is the one used.
        /// </summary>
        public VTBObjectCANOpenManager()
        {
        }
        /// <summary>
        /// Prefix of the define names, e.g. node 5 with StartAddr 12 gives "CANOPEN_CFG_NODE_5 as
        /// 12".
        /// </summary>
        public const string CAN_CFG_DEF = "CANOPEN_CFG_NODE_";

        /// <summary>
        /// Running byte offset inside the CANopen area. It starts again at zero on every
        /// CalculateCANOpenAddr call.
        /// </summary>
        protected int _addrCan;

        /// <summary>
        /// Genera il codice con il defines degli indirizzi.
        /// Per la gestione può servire l'elenco ordinato dei nodi.
        /// </summary>
        /// <returns></returns>
        public string GetDefineVars()
        {
          // One define per distinct node of the enabled objects, in list order rather than sorted
          // by node. Each define starts with a newline, and the result is empty when no object is
          // enabled. StartAddr is set by CalculateCANOpenAddr, so call that first.
          StringBuilder sb = new StringBuilder();
          List<IVTBCANOpenInfo> added = new List<IVTBCANOpenInfo>();

          foreach (IVTBCANOpenInfo info in this)
          {
              bool canOpenEnabled = info.IsCANOpenCfgEnabled;
              if (canOpenEnabled)
              {
                  IVTBCANOpenInfo iv = info;
                  foreach (IVTBCANOpenInfo id in added)
                  {
                      // Nodes count as the same when their Node numbers are equal, and the first
                      // object with that number is kept.
                      if (id.CANOpenData.Node == info.CANOpenData.Node)
                      {
                          //stesso nodo, puntatore ad un oggetto uguale
                          iv = null;
                          break;
                      }
                  }
                  if (iv != null)
                  {
                      added.Add(iv);
                  }
              }
          }
          foreach (IVTBCANOpenInfo info in added)
          {
              sb.AppendFormat("\n{0}{1} as {2}", CAN_CFG_DEF , info.CANOpenData.Node, info.CANOpenData.StartAddr);
          }
          return sb.ToString();
        }

        /// <summary>
        /// Crea il file .cop da utilizzare per il server 
        /// </summary>
        /// <param name="pth"></param>
        public void CreateCopFile(string pth)
        {
            // Writes one block per distinct node, sorted by node, and overwrites pth. With no
            // nodes an empty file is written. A node whose EDS is not in the shared store passes
            // null to ToString.
            StringBuilder sb = new StringBuilder();
            VTBCANOpenDevicesDefinitionsManager devDefs = VTBCANOpenDevicesDefinitionsManager.Instance;
            VTBObjectCANOpenNodesDataCollection nodes = GetNodesData();
            if (nodes.Count > 0)
            {
                foreach (VTBObjectCANOpenNodeData ndeData in nodes)
                {
                    VTBCANOpenDeviceFile f = devDefs.FindDefinitionsData(ndeData.EdsFile);
                    sb.Append(ndeData.ToString(f));
                }
            }
            StreamWriter fmLOG = new StreamWriter(pth);
            fmLOG.Write(sb.ToString());
            fmLOG.Flush();
            fmLOG.Close();
        }

        /// <summary>
        /// Calcola gli indirizzi
        /// </summary>
        /// <param name="addr"></param>
        /// <returns></returns>
        public int CalculateCANOpenAddr(ref int addr)
        {
            // addr is an absolute address that is moved forward in place; each node's StartAddr
            // is addr at its start. The return value is the
            // size of the CANopen area in bytes, counted from zero. Nodes are handled in the
            // sorted order of GetNodesData. Changing any field size below shifts the address of
            // every later node.
            VTBObjectCANOpenNodesDataCollection nodes = GetNodesData();
            _addrCan = 0;
            for (int n = 0; n < nodes.Count; n++)
            {
                // -------------------------------------------------------------- indirizzo del nodo (cmd di configurazione)
                nodes[n].StartAddr = addr;
                for (int p = 0; p < nodes[n].PDOs.Count; p++)
                {
                    switch (nodes[n].PDOs[p].Mode)
                    {
                        // NotConfigured PDOs are not written to the .cop and take no space. Every
                        // other mode is, Disabled as Manual, and is counted.
                        case PDOModality.NotConfigured:
                            break;
                        default:
                            {
                                {
                                    // A PDO block has a fixed 1 + 2 + 2 bytes, then optional
                                    // fields chosen by Flags, then 1 byte for the mapping count
                                    // and 4 bytes per mapped entry. Example: Flags 2|8 with 3
                                    // entries gives 1+2+2+1+2+1+12 = 21 bytes.
                                    addr += 1;
                                    _addrCan += 1;

                                    addr += 2;
                                    _addrCan += 2;

                                    addr += 2;
                                    _addrCan += 2;

                                    if ((nodes[n].PDOs[p].Pcfg.Flags & 2) != 0)  //esiste transmission type
                                    {
                                        addr += 1;
                                        _addrCan += 1;
                                    }
                                    if ((nodes[n].PDOs[p].Pcfg.Flags & 4) != 0)  //esiste inhibition time
                                    {
                                        addr += 2;
                                        _addrCan += 2;
                                    }
                                    if ((nodes[n].PDOs[p].Pcfg.Flags & 8) != 0)  //esiste event timer
                                    {
                                        addr += 2;
                                        _addrCan += 2;
                                    }

                                    //aggiungo anche n° nmaps
                                    addr += 1;
                                    _addrCan += 1;

                                    ///Ogni nmap prende 4 byte per via dell'indirizzo, subindice e bit da leggere
                                    for (int nm = 0; nm < nodes[n].PDOs[p].Nmap.Count; nm++)
                                    {
                                        addr += 4;
                                        _addrCan += 4;
                                    }
                                }
                            }
                            break;
                    }
                }

                //subito dopo i pdo ci sono tutti gli altri parametri
                //Ci sono 2 byte di differenza perchè viene scritto 8 bit di configurazione e 8 bit di num_pdo
                addr += 1;
                _addrCan += 1;
                addr += 1;
                _addrCan += 1;
                for (int s = 0; s < nodes[n].Parameters.Count; s++)
                {
                    addr += 4;
                    _addrCan += 4;

                    if (nodes[n].Parameters[s].Dimension >= 1)
                    {
                        addr += 1;
                        _addrCan += 1;
                    }

                    if (nodes[n].Parameters[s].Dimension >= 2)
                    {
                        addr += 1;
                        _addrCan += 1;
                    }

                    if (nodes[n].Parameters[s].Dimension >= 3)
                    {
                        addr += 1;
                        _addrCan += 1;
                    }

                    if (nodes[n].Parameters[s].Dimension >= 4)
                    {
                        addr += 1;
                        _addrCan += 1;
                    }
                }
            }
            return _addrCan;
        }

        /// <summary>
        /// Aggiorna la collection in base ad un elenco di oggetti
        /// </summary>
        /// <param name="objs"></param>
        public void UpdateFromObjects(VTBCANOpenInfo objs)
        {
            // Cleared first, so a null list leaves the manager empty. Null entries and entries
            // already present are skipped.
            Clear();
            if (objs == null)
                return;
            foreach (IVTBCANOpenInfo info in objs)
            {
                AddObject(info);
            }
        }

        /// <summary>
        /// Aggiunge un oggetto con doppioni filtrati
        /// </summary>
        public void AddObject(IVTBCANOpenInfo obj)
        {
            if (obj == null)
                return;
            // Duplicates are judged by List.Contains, which uses the element's Equals.
            if (Contains(obj))
                return;
            Add(obj);
        }

        /// <summary>
        /// Restituisce un elenco di nodi uiltizzati senza doppioni
        /// </summary>
        public VTBObjectCANOpenNodesDataCollection GetNodesData()
        {
            // Built fresh on every call. Only enabled objects are used, with one entry per
            // distinct Node number, and the first object met wins. The result is sorted before it
            // is returned.
            VTBObjectCANOpenNodesDataCollection nodes = new VTBObjectCANOpenNodesDataCollection();
            foreach (IVTBCANOpenInfo info in this)
            {
                if (info.IsCANOpenCfgEnabled)
                {
                    if (nodes.ContainsNode(info.CANOpenData.Node) == false)
                    {
                        nodes.Add(info.CANOpenData);
                    }
                }
            }
            //fare l'ordinamento in base al campo node
            nodes.Sort();
            return nodes;
        }

        /// <summary>
        /// Restituisce il numero di nodi utilizzati senza doppioni
        /// </summary>
        public int NodesCount
        {
            get
            {
                // Rebuilds the node list on every read, so avoid reading it inside a loop.
                VTBObjectCANOpenNodesDataCollection nodes = GetNodesData();
                return nodes.Count;
            }
        }


        /// <summary>
        /// Restituisce il numero di PDO Configurato in rete per l'acquisizione veloce
        /// </summary>
        public int GetFastTXPDOConfigured()
        {

            //prendo il numero dei nodi e per ogni nodo esamino il numero di PDO
            if (Count <= 0)
                return 0;
            // Counts the Fast TX PDOs of each distinct node. A node is marked as seen only by an
            // object that has PDOs. If the first object with a given node has none, a later object
            // with the same node is counted. Objects met after that with the same node are
            // ignored.
            int count = 0;
            List<int> found = new List<int>();
            foreach (IVTBCANOpenInfo info in this)
            {
                if (info.IsCANOpenCfgEnabled)
                {
                    if (info.CANOpenData.PDOs.Count > 0)
                    {
                        if (found.Contains(info.CANOpenData.Node) == false)
                        {
                            found.Add(info.CANOpenData.Node);
                            foreach (VTBObjectCANOpenPDO pdo in info.CANOpenData.PDOs)
                            {
                                if (pdo.PdoType == PDOType.TX)
                                {
                                    if (pdo.Mode == PDOModality.Fast)
                                    {
                                        count++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Restituisce il numero di PDO Configurato in rete per l'acquisizione veloce
        /// </summary>
        public int GetFastRXPDOConfigured()
        {

            //prendo il numero dei nodi e per ogni nodo esamino il numero di PDO
            if (Count <= 0)
                return 0;
            // Same rules as GetFastTXPDOConfigured, but it counts Fast RX PDOs.
            int count = 0;
            List<int> found = new List<int>();
            foreach (IVTBCANOpenInfo info in this)
            {
                if (info.IsCANOpenCfgEnabled)
                {
                    if (info.CANOpenData.PDOs.Count > 0)
                    {
                        if (found.Contains(info.CANOpenData.Node) == false)
                        {
                            found.Add(info.CANOpenData.Node);
                            foreach (VTBObjectCANOpenPDO pdo in info.CANOpenData.PDOs)
                            {
                                if (pdo.PdoType == PDOType.RX)
                                {
                                    if (pdo.Mode == PDOModality.Fast)
                                    {
                                        count++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Restituisce il numero di PDO Configurato in rete per l'acquisizione lenta
        /// </summary>
        public int GetSlowTXPDOConfigured()
        {

            //prendo il numero dei nodi e per ogni nodo esamino il numero di PDO
            if (Count <= 0)
                return 0;
            // Same rules as GetFastTXPDOConfigured, but it counts Slow TX PDOs.
            int count = 0;
            List<int> found = new List<int>();
            foreach (IVTBCANOpenInfo info in this)
            {
                if (info.IsCANOpenCfgEnabled)
                {
                    if (info.CANOpenData.PDOs.Count > 0)
                    {
                        if (found.Contains(info.CANOpenData.Node) == false)
                        {
                            found.Add(info.CANOpenData.Node);
                            foreach (VTBObjectCANOpenPDO pdo in info.CANOpenData.PDOs)
                            {
                                if (pdo.PdoType == PDOType.TX)
                                {
                                    if (pdo.Mode == PDOModality.Slow)
                                    {
                                        count++;

                                    }
                                }
                            }
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Restituisce il numero di PDO Configurato in rete per l'acquisizione lenta
        /// </summary>
        public int GetSlowRXPDOConfigured()
        {

            //prendo il numero dei nodi e per ogni nodo esamino il numero di PDO
            if (Count <= 0)
                return 0;
            // Same rules as GetFastTXPDOConfigured, but it counts Slow RX PDOs.
            int count = 0;
            List<int> found = new List<int>();
            foreach (IVTBCANOpenInfo info in this)
            {
                if (info.IsCANOpenCfgEnabled)
                {
                    if (info.CANOpenData.PDOs.Count > 0)
                    {
                        if (found.Contains(info.CANOpenData.Node) == false)
                        {
                            found.Add(info.CANOpenData.Node);
                            foreach (VTBObjectCANOpenPDO pdo in info.CANOpenData.PDOs)
                            {
                                if (pdo.PdoType == PDOType.RX)
                                {
                                    if (pdo.Mode == PDOModality.Slow)
                                    {
                                        count++;

                                    }
                                }
                            }
                        }
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// Restituisce il numero di PDO Configurato in rete per l'acquisizione soft
        /// </summary>
        public int GetSoftTXPDOConfigured()
        {

            //prendo il numero dei nodi e per ogni nodo esamino il numero di PDO
            if (Count <= 0)
                return 0;
            // Same rules as GetFastTXPDOConfigured, but it counts Soft TX PDOs.
            int count = 0;
            List<int> found = new List<int>();
            foreach (IVTBCANOpenInfo info in this)
            {
                if (info.IsCANOpenCfgEnabled)
                {
                    if (info.CANOpenData.PDOs.Count > 0)
                    {
                        if (found.Contains(info.CANOpenData.Node) == false)
                        {
                            found.Add(info.CANOpenData.Node);
                            foreach (VTBObjectCANOpenPDO pdo in info.CANOpenData.PDOs)
                            {
                                if (pdo.PdoType == PDOType.TX)
                                {
                                    if (pdo.Mode == PDOModality.Soft)
                                    {
                                        count++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Restituisce il numero di PDO Configurato in rete per l'acquisizione soft
        /// </summary>
        public int GetSoftRXPDOConfigured()
        {

            //prendo il numero dei nodi e per ogni nodo esamino il numero di PDO
            if (Count <= 0)
                return 0;
            // Same rules as GetFastTXPDOConfigured, but it counts Soft RX PDOs.
            int count = 0;
            List<int> found = new List<int>();
            foreach (IVTBCANOpenInfo info in this)
            {
                if (info.IsCANOpenCfgEnabled)
                {
                    if (info.CANOpenData.PDOs.Count > 0)
                    {
                        if (found.Contains(info.CANOpenData.Node) == false)
                        {
                            found.Add(info.CANOpenData.Node);
                            foreach (VTBObjectCANOpenPDO pdo in info.CANOpenData.PDOs)
                            {
                                if (pdo.PdoType == PDOType.RX)
                                {
                                    if (pdo.Mode == PDOModality.Soft)
                                    {
                                        count++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Restituisce il totale dei byte utilizzati da tutti i pdo di tipo fast e soft
        /// </summary>
        /// <returns></returns>
        public int GetFastPDOByteDimension()
        {
            if (Count <= 0)
                return 0;
            // Adds up the Dimension of every mapped entry in Fast or Soft PDOs, both TX and RX.
            // Example: a Fast TX PDO with entries of 2 and 4 bytes plus a Soft RX PDO with 1 byte
            // gives 7. Node de-duplication follows the same rules as the counting methods above.
            int count = 0;
            List<int> found = new List<int>();
            foreach (IVTBCANOpenInfo info in this)
            {
                if (info.IsCANOpenCfgEnabled)
                {
                    if (info.CANOpenData.PDOs.Count > 0)
                    {
                        if (found.Contains(info.CANOpenData.Node) == false)
                        {
                            found.Add(info.CANOpenData.Node);
                            foreach (VTBObjectCANOpenPDO pdo in info.CANOpenData.PDOs)
                            {
                                if (pdo.PdoType == PDOType.TX || pdo.PdoType == PDOType.RX)
                                {
                                    if (pdo.Mode == PDOModality.Fast || pdo.Mode == PDOModality.Soft)
                                    {
                                        foreach (VTBObjectCANOpenData d in pdo.Nmap)
                                        {
                                            count += d.Dimension;
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            return count;
        }
    }
}
