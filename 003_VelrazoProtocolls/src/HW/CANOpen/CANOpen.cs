/*
 * Reads a line-based text description of CAN nodes into 127 preallocated node records and a table
 * of up to 600 PLC variables, then turns the nodes into a byte stream. LoadCOPFile must run first.
 * It reads comma-separated lines whose first field is a keyword, and each keyword fills the most
 * recently opened node, PDO, mapping entry or parameter through the cursors i, j, k and kk.
 * RiempiDatiCan then walks the first nNodi nodes and advances an address counter for every byte it
 * lays out. It collects the bytes only when a BinaryWriter is given. DividiByte passes its result
 * through four shared byte fields, so each call's bytes must be used before the next call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;


namespace Velrazo.Protocolls.HW.CANOpen
{
    /// <summary>
    /// One object mapped into a PDO. The name comes from a VCB line, index and subindex from the
    /// following OBJECT line, and the length in bits from LEN.
    /// </summary>
    public class Map
    {
        public string nome;
        public short IDX;
        public short SUB_IDX;
        public short LEN;
    }
    /// <summary>
    /// One parameter for a node, filled from OBJ, NBYTE and VAL lines. RiempiDatiCan writes its
    /// index, subindex and byte count, followed by the lowest nb bytes of VALO.
    /// </summary>
    public class Par
    {
        public short IDX;
        public short SUB_IDX;
        public short nb;
        public int VALO;

    }
    /// <summary>
    /// One PDO of a node. Bits 2, 4 and 8 of PCFG decide whether COMM, INH and EVENT are written.
    /// NMAP, read from the file, sets how many Mappa entries are written. NMAPPA only counts the
    /// VCB lines read.
    /// </summary>
    public class Spdo
    {
        public string TYPO;
        public short INDPDO;
        public short COB_ID;
        public string MODO;
        public short BYTE;
        public short PCFG;
        public short COMM;
        public int INH;
        public int EVENT;
        public short NMAP;
        public short NMAPPA;
        public List<Map> Mappa; /* mappatura dati */
        public Spdo()
        {
            Mappa=new List<Map>();
        }
    }

    /// <summary>
    /// ADDNODO is set by RiempiDatiCan to the address where this node's bytes start. NPDO counts
    /// PDO lines. NPAR comes from the NPAR line, not from counting OBJ lines, and it sets how many
    /// parameters are written.
    /// </summary>
    public class Snodo
    {
        public int ADDNODO;
        public short NPDO;
        public short NPAR;
        public short IDNODO;
        public short NPCFG;
        public short TOCFG;
        public List<Spdo> Pdo;
        public List<Par> Para;
        public Snodo()
        {
            Pdo = new List<Spdo>();
            Para = new List<Par>();
        }
    }

    /// <summary>
    /// One PLC variable taken from a mapped object. In this code, LoadCOPFile fills only nome,
    /// tipo, vtype and Pag.
    /// </summary>
    public class Varplc
    {
        public string nome;
        public string tipo;
        public string reg;
        public string rsv1;
        public string rsv2;
        public string rsv3;
        public string nodo;
        public string blk;
        public string vtype;
        public string shared;
        public string nomeexp;
        public Int16 Pag;
    }

    public class CANOpenManager
    {

        public const int MAX_VAR = 600;
        /// <summary>
        /// Filled by DividiByte, with byte1 taken from index 0 of BitConverter's output; they are
        /// read right after each call.
        /// </summary>
        private byte byte1;
        private byte byte2;
        private byte byte3;
        private byte byte4;

        private short _nNodi;
        private short _nvarvcb;
        private int _addrCan;
        /// <summary>
        /// All 127 slots are created in the constructor. The parser writes into Nodi[i] directly
        /// and reuses the same objects on every load.
        /// </summary>
        private Snodo[] _nodi = new Snodo[127];
        private Varplc[] _vvcb = new Varplc[MAX_VAR];

        public CANOpenManager()
        {
            for (int i = 0; i < _nodi.Length; i++) _nodi[i] = new Snodo();
            for (int i = 0; i < _vvcb.Length; i++) _vvcb[i] = new Varplc();            
        }

        // compiler path
        public string CompilerPath { get; set; }

        // nodi
        public Snodo[] Nodi
        {
            get { return _nodi; }
        }
        public Int16 NNodi
        {
            get { return _nNodi; }
        }

        // Vvcb

        public Varplc[] Vvcb
        {
            get { return _vvcb; }
        }

        public Int16 NVarvcb
        {
            get { return _nvarvcb; }
        }

        public int AddrCan
        {
            get { return _addrCan; }
        }

        /// <summary>
        /// Returns false if reading or parsing throws, for example on a missing field, a bad number
        /// or a line arriving before its NODO or PDO. In that case _nNodi stays 0, while the nodes
        /// and variables filled so far remain.
        /// </summary>
        public bool LoadCOPFile(string filename)
        {
            int i;
            Int16 j;
            Int16 k = 0;
            Int16 kk = 0;
            // i starts at -1 so the first NODO line takes slot 0. The variable and node counts
            // restart from zero on every load.
            i = -1; _nvarvcb = 0; _nNodi = 0; j = 0;
            string line, s;
            StreamReader sr = null;
            bool ret = true;

            try
            {
                sr = new StreamReader(filename);
                while ((line = sr.ReadLine()) != null)
                {
                    s = line.Trim();
                    if (s == null) break;
                    // Fields after the keyword are not trimmed unless Trim is called on them. For
                    // example, "PDO,RX,1" sets TYPO to "RX" and INDPDO to 1.
                    string[] substrings = s.Split(',');
                    s = substrings[0];
                    switch (s)
                    {
                        case "NODO":
                            i++;
                            // Setting the cursors to -1 makes the next PDO, VCB and OBJ lines take
                            // index 0 within this node.
                            kk = -1; k = -1; j = -1;
                            Nodi[i].IDNODO = Int16.Parse(substrings[1].Trim());
                            // The lists are cleared because the Snodo objects are reused across
                            // loads.
                            Nodi[i].Pdo.Clear();
                            Nodi[i].Para.Clear();
                            Nodi[i].NPAR = 0;

                            Nodi[i].NPDO = 0;
                            Nodi[i].TOCFG = 0;
                            Nodi[i].NPCFG = 0;
                            break;
                        case "CFGTO":
                            Nodi[i].NPCFG = Int16.Parse(substrings[1].Trim());
                            Nodi[i].TOCFG = Int16.Parse(substrings[2].Trim());
                            break;

                        case "PDO":
                            Nodi[i].NPDO++;
                            j++;
                            Spdo sp = new Spdo();
                            sp.TYPO = substrings[1];
                            sp.INDPDO = Int16.Parse(substrings[2]);
                            sp.NMAPPA = 0;
                            // Mapping entries restart at index 0 for each new PDO.
                            k = -1;
                            Nodi[i].Pdo.Add(sp);
                            break;
                        case "COB-ID":
                            // Rimuovo la H finale dal valore  
                            substrings[1] = substrings[1].Replace("h", "");
                            // Hex with a trailing h, for example "181h", becomes "0x181", which is
                            // 385. A value above 0x7FFF makes Convert.ToInt16 throw, and the load
                            // then returns false.
                            Nodi[i].Pdo[j].COB_ID = Convert.ToInt16(ValueConverter.Val("0x" + substrings[1]));
                            break;
                        case "MODO":
                            Nodi[i].Pdo[j].MODO = substrings[1];
                            break;
                        case "BYTE":
                            Nodi[i].Pdo[j].BYTE = Int16.Parse(substrings[1]);
                            break;
                        case "PCFG":
                            substrings[1] = substrings[1].Replace("h", "");
                            Nodi[i].Pdo[j].PCFG = Convert.ToInt16(ValueConverter.Val("0x" + substrings[1]));
                            break;
                        case "COMM":
                            // Unlike COB-ID, no h is stripped here or in INH_TIME, EVENT_TIME and
                            // NMAP. For example, "10" reads as 0x10 = 16, and text that is then
                            // not pure hex gives 0 from Val.
                            Nodi[i].Pdo[j].COMM = Convert.ToInt16(ValueConverter.Val("0x" + substrings[1]));
                            break;
                        case "INH_TIME":
                            // INH and EVENT are kept as int, but RiempiDatiCan writes only their
                            // two low bytes.
                            Nodi[i].Pdo[j].INH = ValueConverter.Val("0x" + substrings[1]);
                            break;
                        case "EVENT_TIME":
                            Nodi[i].Pdo[j].EVENT = ValueConverter.Val("0x" + substrings[1]);
                            break;
                        case "NMAP":
                            Nodi[i].Pdo[j].NMAP = Convert.ToInt16(ValueConverter.Val("0x" + substrings[1]));
                            break;
                        case "VCB":
                            // MODO must already be set for this PDO, because calling ToUpper on a
                            // null MODO throws and ends the load.
                            Nodi[i].Pdo[j].NMAPPA++;
                            k++;
                            Map m = new Map();
                            m.nome = substrings[1];
                            // Only PDOs whose mode is not MANUAL or AXI produce PLC variables. The
                            // slot at _nvarvcb is named here, but the count advances only on the
                            // LEN line, so each VCB needs its LEN before the next VCB.
                            if (Nodi[i].Pdo[j].MODO.ToUpper() != "MANUAL" && Nodi[i].Pdo[j].MODO.ToUpper() != "AXI")
                            {
                                Vvcb[_nvarvcb].nome = substrings[1];
                            }
                            Nodi[i].Pdo[j].Mappa.Add(m);
                            
                            break;
                        case "OBJECT":
                            // Rimuovo la H finale dal valore 
                            substrings[1] = substrings[1].Replace("h", "");
                            int ii = ValueConverter.Val("0x" + substrings[1]);
                            // A hex index above 0x7FFF is kept as its low 16 bits, the two bytes
                            // written for it.
                            Nodi[i].Pdo[j].Mappa[k].IDX = unchecked((short)ii);                            
                            Nodi[i].Pdo[j].Mappa[k].SUB_IDX = Int16.Parse(substrings[2]);
                            break;
                        case "LEN":
                            Nodi[i].Pdo[j].Mappa[k].LEN = Int16.Parse(substrings[1]);
                            // For the same modes, a length of 8, 16 or 32 sets tipo and vtype to
                            // CHAR/1, INT/2 or LONG/4. Any other length keeps whatever the slot
                            // held before.
                            if (Nodi[i].Pdo[j].MODO.ToUpper() != "MANUAL" && Nodi[i].Pdo[j].MODO.ToUpper() != "AXI")
                            {
                                if (substrings[1] == "8")
                                {
                                    Vvcb[_nvarvcb].tipo = "CHAR";
                                    Vvcb[_nvarvcb].vtype = "1";
                                }
                                if (substrings[1] == "16")
                                {
                                    Vvcb[_nvarvcb].tipo = "INT";
                                    Vvcb[_nvarvcb].vtype = "2";
                                }
                                if (substrings[1] == "32")
                                {
                                    Vvcb[_nvarvcb].tipo = "LONG";
                                    Vvcb[_nvarvcb].vtype = "4";
                                }
                                // Setto la pagina della variabile
                                Vvcb[_nvarvcb].Pag =(short)(i * 1000 + j);
                                _nvarvcb++;
                            }
                            break;


                        case "NPAR":
                            // The writer uses this count, not the number of OBJ lines read.
                            Nodi[i].NPAR = Int16.Parse(substrings[1]);
                            break;
                        case "OBJ":
                            kk++;
                            Par par = new Par();
                            // Rimuovo la H finale dal valore 
                            substrings[1] = substrings[1].Replace("h", "");
                            Nodi[i].Para.Add(par);
                            // Index and subindex are both hex, but only the index has its h
                            // removed.
                            Nodi[i].Para[kk].IDX = unchecked((short)ValueConverter.Val("0x"+substrings[1])); ;
                            Nodi[i].Para[kk].SUB_IDX = (Convert.ToInt16(ValueConverter.Val("0x" + substrings[2]))); 

                            break;
                        case "NBYTE":
                            // Sets how many bytes of VAL are written. Values of 1 to 4 change the
                            // output, and values above 4 write four bytes.
                            Nodi[i].Para[kk].nb = Int16.Parse(substrings[1]);
                            break;
                        case "VAL":
                            // VAL is kept as int, since VALO is int and up to four bytes may be
                            // written from it.
                            Nodi[i].Para[kk].VALO = ValueConverter.Val("0x" + substrings[1]);
                            break;
                        default:
                            break;
                    }
                }

                // One node for each NODO line. This is reached only when the whole file was read
                // without an exception.
                _nNodi = (Int16)(i + 1);
            }
            catch (Exception)
            {
                ret = false;
            }
            finally
            {
                if (sr != null) sr.Close();
            }
            return ret;


        }
            

    
        /// <summary>
        /// For every PDO, the bytes are: INDPDO, COB_ID low then high, mode, PCFG, then optionally
        /// COMM, INH (2) and EVENT (2), then NMAP, then four bytes per mapping (index low and high,
        /// subindex, length). For example, PCFG 6 with one mapping gives 1+2+1+1+1+2+1+4 = 13
        /// bytes. addr, which belongs to the caller, and _addrCan advance by the same counts. The
        /// method returns _addrCan, which this class never resets, so it keeps growing across
        /// calls.
        /// </summary>
        public int RiempiDatiCan(BinaryWriter bw,int nNodi, ref int addr)
        {
            Int16 i, j, k;
            sbyte sTmp = 0;
            bool bLogging = bw != null;
            ByteList bw0 = new ByteList();
            for (i = 0; i < nNodi; i++)
            {
                Nodi[i].ADDNODO = addr;
                // loop sui pdo del nodo
                for (j = 0; j < Nodi[i].NPDO; j++)
                {
                    // Copio l'identificativo del pdo
                    sTmp = (sbyte)Nodi[i].Pdo[j].INDPDO;
                    // Casting through sbyte to byte keeps only the low eight bits of the short.
                    if(bLogging) bw0.Add((byte)sTmp);
                    addr++;_addrCan++;
                    DividiByte(Nodi[i].Pdo[j].COB_ID);
                    if(bLogging) bw0.Add(byte1);

                    if (bLogging) bw0.Add(byte2);
                    addr += 2;_addrCan+=2;


                    sTmp = RitValModo(i, j);
                    if (bLogging) bw0.Add((byte)sTmp);

                    sTmp = (sbyte)Nodi[i].Pdo[j].PCFG;
                    if (bLogging) bw0.Add((byte)sTmp);
                    addr += 2;_addrCan += 2;

                    // PCFG bit value 2 adds COMM, 4 adds the inhibit time and 8 adds the event
                    // time.
                    if ((Nodi[i].Pdo[j].PCFG & 2) != 0)
                    {
                        sTmp = (sbyte)Nodi[i].Pdo[j].COMM;
                        if (bLogging) bw0.Add((byte)sTmp);
                        addr += 1;_addrCan++;
                    }

                    if ((Nodi[i].Pdo[j].PCFG & 4) != 0)
                    {
                        DividiByte(Nodi[i].Pdo[j].INH);
                        if (bLogging) bw0.Add(byte1);
                        if (bLogging) bw0.Add(byte2);
                        addr += 2; _addrCan += 2;
                    }

                    if ((Nodi[i].Pdo[j].PCFG & 8) != 0)
                    {
                        DividiByte(Nodi[i].Pdo[j].EVENT);
                        if (bLogging) bw0.Add(byte1);
                        if (bLogging) bw0.Add(byte2);
                        addr += 2;_addrCan += 2;
                    }
                    sTmp = (sbyte)Nodi[i].Pdo[j].NMAP;
                    if (bLogging) bw0.Add((byte)sTmp);
                    addr += 1;_addrCan++;
                    // The number of entries comes from NMAP, so Mappa needs at least that many
                    // entries.
                    for (k = 0; k < Nodi[i].Pdo[j].NMAP; k++)
                    {
                        DividiByte(Nodi[i].Pdo[j].Mappa[k].IDX);
                        if (bLogging) bw0.Add(byte1);
                        if (bLogging) bw0.Add(byte2);
                        sTmp = (sbyte)Nodi[i].Pdo[j].Mappa[k].SUB_IDX;
                        if (bLogging) bw0.Add((byte)sTmp);
                        sTmp = (sbyte)Nodi[i].Pdo[j].Mappa[k].LEN;
                        if (bLogging) bw0.Add((byte)sTmp);
                        addr += 4;_addrCan += 4;
                    }
                }
                // After the PDOs, a zero byte comes first, then NPAR, then each parameter.
                sTmp = 0;
                if (bLogging) bw0.Add((byte)sTmp);
                addr += 1; _addrCan += 1;
                sTmp = (sbyte)Nodi[i].NPAR;
                if (bLogging) bw0.Add((byte)sTmp);
                addr += 1; _addrCan += 1;
                for (k = 0; k < Nodi[i].NPAR; k++)
                {
                    DividiByte(Nodi[i].Para[k].IDX);
                    if (bLogging) bw0.Add(byte1);
                    if (bLogging) bw0.Add(byte2);
                    sTmp = (sbyte)Nodi[i].Para[k].SUB_IDX;
                    if (bLogging) bw0.Add((byte)sTmp);
                    sTmp = (sbyte)Nodi[i].Para[k].nb;
                    if (bLogging) bw0.Add((byte)sTmp);
                    addr += 4;_addrCan += 4;
                    // The value is split once. Then its lowest nb bytes are written in order,
                    // starting with byte1, and nb 0 writes none. On a little-endian machine, VALO
                    // 0x12345678 with nb 2 gives 78 56.
                    DividiByte(Nodi[i].Para[k].VALO);
                    if (Nodi[i].Para[k].nb >= 1)
                    {
                       if (bLogging) bw0.Add(byte1);
                        addr += 1; _addrCan += 1;
                    }

                    if (Nodi[i].Para[k].nb >= 2)
                    {
                        if (bLogging) bw0.Add(byte2);
                        addr += 1; _addrCan += 1;
                    }

                    if (Nodi[i].Para[k].nb >= 3)
                    {
                        if (bLogging) bw0.Add(byte3);
                        addr += 1; _addrCan += 1;
                    }

                    if (Nodi[i].Para[k].nb >= 4)
                    {
                        if (bLogging) bw0.Add(byte4);
                        addr += 1; _addrCan += 1;
                    }
                }
            }
            // The log is written only when CompilerPath is set. The whole buffer then goes to the
            // writer in one call.
            if (bw != null) 
            {
                if(!String.IsNullOrEmpty(CompilerPath)) bw0.Log(Path.Combine(CompilerPath,"BuildCANData.log"));
                bw.Write(bw0.ToArray()); 
            }
            return _addrCan;
        }


        /// <summary>
        /// The mode byte comes from MODO and TYPO. MANUAL gives 80 for RX and 96 otherwise, and AXI
        /// gives 64+BYTE. FAST gives 0 for TX and 32+BYTE otherwise, and SLOW gives 16 for TX and
        /// 48+BYTE otherwise. Any other mode gives 0. For example, SLOW RX with BYTE 4 gives 52.
        /// </summary>
        public sbyte RitValModo(Int16 i, Int16 j)
        {
            Int16 nRet = 0;

            if (Nodi[i].Pdo[j].MODO.ToUpper() == "MANUAL")
            {
                if (Nodi[i].Pdo[j].TYPO.ToUpper() == "RX")
                    nRet = 80;
                else
                    nRet = 96;
            }
            if (Nodi[i].Pdo[j].MODO.ToUpper() == "AXI")
            {
                nRet = 64;
                nRet += Nodi[i].Pdo[j].BYTE;
            }
            if (Nodi[i].Pdo[j].MODO.ToUpper() == "FAST")
            {
                if (Nodi[i].Pdo[j].TYPO.ToUpper() == "TX")
                {
                    nRet =  0;
                }
                else
                {
                    nRet = 32;
                    nRet += Nodi[i].Pdo[j].BYTE;
                }
            }

            if (Nodi[i].Pdo[j].MODO.ToUpper() == "SLOW")
            {
                if (Nodi[i].Pdo[j].TYPO.ToUpper() == "TX")
                {
                    nRet = 16;
                }
                else
                {
                    nRet = 48;
                    nRet += Nodi[i].Pdo[j].BYTE;
                }
            }

            return (sbyte)nRet;

        }

        /// <summary>
        /// Shorts widen to int with their sign. For example, an index stored as 0xA000 (negative as
        /// a short) gives byte1 0x00 and byte2 0xA0, in BitConverter's machine byte order.
        /// </summary>
        private void DividiByte(int Valo)
        {
            byte[] b = System.BitConverter.GetBytes(Valo);
            byte4 = b[3];
            byte3 = b[2];
            byte2 = b[1];
            byte1 = b[0];

        }
    }
}
