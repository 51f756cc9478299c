/*
 * Reads a line-oriented text description of CANOpen nodes into node, PDO, mapping and parameter
 * objects, then serialises that data into a flat byte block for a CAN driver. LoadCOPFile must run
 * first: it fills the fixed-size Nodi and Vvcb arrays and their counts, and RiempiDatiCan walks
 * the same objects in node, PDO, mapping, parameter order. RiempiDatiCan can be called with a null
 * writer to compute only sizes and node start addresses, because each byte it would emit also
 * advances the address counters. RitValModo builds the mode byte of each PDO. DividiByte splits
 * values through four shared byte fields, which the caller reads right after each call.
 */
using System;
using System.IO;
using EldeTro.Utils;

namespace EldeTro.CANOpen.COP
{
    public class CANOpenDataGenerator
    {
        /// <summary>
        /// Equal to the length of the _vvcb array declared below.
        /// </summary>
        public const int MAX_VAR = 600;

        /// <summary>
        /// Fills every slot of both arrays with an empty object, so the loader can write fields
        /// into Nodi[i] and Vvcb[n] without creating them; slots are reused, not replaced, on later
        /// loads.
        /// </summary>
        public CANOpenDataGenerator()
        {
            int i = 0;
            for (i = 0; i < _nodi.Length; i++)
                _nodi[i] = new Snodo();

            for (i = 0; i < _vvcb.Length; i++)
                _vvcb[i] = new Varplc();
        }
        
        /// <summary>
        /// When set, RiempiDatiCan writes its byte log into this directory.
        /// </summary>
        public string CompilerPath { get; set; }

		/// <summary>
		/// Array di nodi
		/// </summary>
        public Snodo[] Nodi
        {
            get { return _nodi; }
        }

        /// <summary>
        /// Numero di nodi
        /// </summary>
        public short NNodi
        {
            // Set only at the end of a load that read the whole file.
            get { return _nNodi; }
        }

        /// <summary>
        /// Elenco delle variabili di processo da esportare alla CPU
        /// </summary>
        public Varplc[] Vvcb
        {
            get { return _vvcb; }
        }

        /// <summary>
        /// Numero di variabili di processo da esportare
        /// </summary>
        public short NVarvcb
        {
            get { return _nvarvcb; }
        }

        /// <summary>
        /// Dimensione dei dati inviati alla CPU
        /// </summary>
        public int AddrCan
        {
            // Running total kept by RiempiDatiCan across calls.
            get { return _addrCan; }
        }

        /// <summary>
        /// Legge il file e carica i dati dentro la classe
        /// </summary>
        public bool LoadCOPFile(string filename)
        {
            // i is the current node, k the current PDO of that node, j the current mapped entry of
            // that PDO and l the current parameter. Each starts at -1, so the first NODO, PDO, VCB
            // or OBJ line moves it to 0. A record that comes before its parent indexes -1, throws,
            // and makes the load return false.
            int i;
            short k;
            short j = 0;
            short l = 0;
            i = -1;
            // The counts restart at zero, but array slots keep the values of a previous load until
            // they are overwritten.
            _nvarvcb = 0;
            _nNodi = 0;
            k = 0;
            StreamReader sr = null;
            bool retValue = true;
            try {
                sr = new StreamReader(filename);
                do {
                    string input = sr.ReadLine();
                    if (input == null) break; // fine del file
                        // analizza la riga tq toglie gli spazi
                    string s = input.Trim();
                    if (s == null) break;
                    // Each line is a keyword followed by comma-separated fields, and only the
                    // whole line is trimmed. String fields such as TYPO and MODO therefore keep
                    // any spaces around commas, and would then not match the MANUAL, AXI, FAST or
                    // SLOW tests. Blank lines and keywords not listed below fall through the
                    // switch and are ignored.
                    string[] field = s.Split(',');
                    string kw = field[0];
                    switch (kw) {
                        // un nuovo nodo
                        case "NODO":
                            // A new node resets the PDO, mapping and parameter indices and clears
                            // the lists of the reused slot. A 128th NODO line overflows Nodi and
                            // ends the load with false.
                            i++;
                            l = -1;
                            j = -1;
                            k = -1;
                            Nodi[i].IDNODO = short.Parse(field[1].Trim());
                            Nodi[i].NPDO = 0;
                            Nodi[i].TOCFG = 0;
                            Nodi[i].NPCFG = 0; //default
                            Nodi[i].Pdo.Clear();
                            Nodi[i].Para.Clear();
                            Nodi[i].NPAR = 0;
                            break;
                            //parametri di configurazione su bus
                        case "CFGTO":
                            Nodi[i].NPCFG = short.Parse(field[1].Trim());
                            Nodi[i].TOCFG = short.Parse(field[2].Trim());
                            break;
                            // una nuovo Pdo in un nodo
                        case "PDO":
                            // NPDO must match the number of PDO lines, because RiempiDatiCan loops
                            // to NPDO over the Pdo list.
                            Nodi[i].NPDO++;
                            k++;
                            Spdo pdo = new Spdo();
                            pdo.TYPO = field[1];
                            pdo.INDPDO = short.Parse(field[2]);
                            pdo.NMAPPA = 0;
                            // Mapped entries are indexed within the current PDO only.
                            j = -1;
                            Nodi[i].Pdo.Add(pdo);
                            break;
                            // il COB_ID
                        case "COB-ID":
                            // Hex values carry an h marker, for example 181h. The marker is
                            // removed and 0x prefixed before ValueConverter.Val. Convert.ToInt16
                            // throws on a result outside the short range, which ends the load.
                            field[1] = field[1].Replace("h", "");
                            Nodi[i].Pdo[k].COB_ID = Convert.ToInt16(ValueConverter.Val("0x" + field[1]));
                            break;
                            // la modalità MAN,FAST,SLOW
                        case "MODO":
                            Nodi[i].Pdo[k].MODO = field[1];
                            break;
                            // numero di byte
                        case "BYTE":
                            Nodi[i].Pdo[k].BYTE = short.Parse(field[1]);
                            break;
                            // i flag
                        case "PCFG":
                            field[1] = field[1].Replace("h", "");
                            Nodi[i].Pdo[k].PCFG = Convert.ToInt16(ValueConverter.Val("0x" + field[1]));
                            break;
                            // la transission_type
                        case "COMM":
                            // COMM, INH_TIME, EVENT_TIME and NMAP are always read as hexadecimal
                            // and the h marker is not removed first, so a written value of 10
                            // means sixteen.
                            Nodi[i].Pdo[k].COMM = Convert.ToInt16(ValueConverter.Val("0x" + field[1]));
                            break;
                            // l'inhibit_time
                        case "INH_TIME":
                            Nodi[i].Pdo[k].INH = ValueConverter.Val("0x" + field[1]);
                            break;
                            // l'event_time
                        case "EVENT_TIME":
                            Nodi[i].Pdo[k].EVENT = ValueConverter.Val("0x" + field[1]);
                            break;
                            // le variabili mappate
                        case "NMAP":
                            // NMAP, not the number of VCB lines, drives the mapping loop in
                            // RiempiDatiCan, so it must not exceed the VCB entries of this PDO.
                            Nodi[i].Pdo[k].NMAP = Convert.ToInt16(ValueConverter.Val("0x" + field[1]));
                            break;
                            //elemento
                        case "VCB":
                            // For automatic PDOs the name goes into the next free Vvcb slot. The
                            // following LEN line completes that slot and commits it by
                            // incrementing _nvarvcb, so VCB must come before its LEN. A PDO whose
                            // MODO was never set throws here.
                            Nodi[i].Pdo[k].NMAPPA++;
                            j++;
                            Map map = new Map();
                            map.nome = field[1];
                            if ((Nodi[i].Pdo[k].MODO.ToUpper(System.Globalization.CultureInfo.InvariantCulture) != "MANUAL") &&
                                (Nodi[i].Pdo[k].MODO.ToUpper(System.Globalization.CultureInfo.InvariantCulture) != "AXI")) {
                                Vvcb[_nvarvcb].nome = field[1];
                            }
                            Nodi[i].Pdo[k].Mappa.Add(map);
                            break;
                            //object X\neg X durante una TX\RX si va in errore ed esce
                        case "OBJECT":
                            field[1] = field[1].Replace("h", "");
                            var obj = ValueConverter.Val("0x" + field[1]);
                            // The unchecked cast keeps the low 16 bits, so A000h is stored as
                            // -24576. DividiByte later sign-extends it and still emits 00 A0 as
                            // its first two bytes.
                            Nodi[i].Pdo[k].Mappa[j].IDX = unchecked((short)obj);
                            Nodi[i].Pdo[k].Mappa[j].SUB_IDX = short.Parse(field[2]);
                            break;
                            // la lunghezza in bit
                        case "LEN":
                            Nodi[i].Pdo[k].Mappa[j].LEN = short.Parse(field[1]);
                            // MANUAL and AXI PDOs export no process variable. continue jumps to
                            // the loop test, which is always true, so reading moves to the next
                            // line without counting a Vvcb entry.
                            if (Nodi[i].Pdo[k].MODO.ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "MANUAL" ||
                                Nodi[i].Pdo[k].MODO.ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "AXI")
								continue;
                            // Only the bit lengths 8, 16 and 32 set a type; any other length
                            // leaves the slot's tipo and vtype as they were.
                            if (field[1] == "8") {
                                Vvcb[_nvarvcb].tipo = "CHAR";
                                Vvcb[_nvarvcb].vtype = "1";
                            }
                            if (field[1] == "16") {
                                Vvcb[_nvarvcb].tipo = "INT";
                                Vvcb[_nvarvcb].vtype = "2";
                            }
                            if (field[1] == "32") {
                                Vvcb[_nvarvcb].tipo = "LONG";
                                Vvcb[_nvarvcb].vtype = "4";
                            }
                            // Pag packs the node and PDO indices: node 2, PDO 3 gives 2003.
                            Vvcb[_nvarvcb].Pag = (short)(i * 1000 + k);
                            _nvarvcb++;
                            break;
							// nuovo parametro
						case "NPAR":
                            // NPAR, not the number of OBJ lines, bounds the parameter loop in
                            // RiempiDatiCan.
                            Nodi[i].NPAR = short.Parse(field[1]);
                            break;
                            // un nuovo oggetto
                        case "OBJ":
                            l++;
                            Par par = new Par();
                            field[1] = field[1].Replace("h", "");
                            Nodi[i].Para.Add(par);
                            Nodi[i].Para[l].IDX = unchecked((short)ValueConverter.Val("0x" + field[1]));
                            Nodi[i].Para[l].SUB_IDX = Convert.ToInt16(ValueConverter.Val("0x" + field[2]));
                            break;
                            //la dimensione dell'oggetto
                        case "NBYTE":
                            // Byte count of the value; RiempiDatiCan emits at most 4 bytes of
                            // VALO.
                            Nodi[i].Para[l].nb = short.Parse(field[1]);
                            break;
                            //il valore
                        case "VAL":
                            // A value that starts with h is hexadecimal, so h1F becomes 0x1F;
                            // anything else goes to Val as written. An empty field throws here.
                            if (field[1][0] == 'h') {
                                field[1] = field[1].Replace("h", "");
                                Nodi[i].Para[l].VALO = ValueConverter.Val("0x" + field[1]);
                            } else
                                Nodi[i].Para[l].VALO = ValueConverter.Val(field[1]);
                            break;
                    }
                } while (true);
                // Reached only when the whole file was read, so after a failure NNodi stays 0
                // while the other fields keep whatever was parsed.
                _nNodi = (short)(i + 1);
            } catch (Exception ex) {
                // Any parse, index or I/O error goes to the debug output and is reported to the
                // caller only as false.
                System.Diagnostics.Debug.WriteLine(ex);
                retValue = false;
            }
            finally {
                if (sr != null) sr.Close();
            }
            return retValue;
        }

        /// <summary>
        /// Riempie il buffer con i dati per il driver can
        /// </summary>
        /// <returns>
        /// la dimensione totale dei dati 
        /// </returns>
        public int RiempiDatiCan(BinaryWriter bw, int nNodi, ref int addr)
        {
            // Walks the first nNodi nodes in order. For each PDO it lays out a fixed header, then
            // the optional fields chosen by PCFG bits, then the mappings. It then adds a zero
            // byte, the parameter count and each parameter. addr and _addrCan advance by the same
            // amount for every byte, whether or not anything is written.
            short i, j, k;
            sbyte v = 0;
            // With a null writer nothing is collected; the call only sets ADDNODO and the
            // counters, for example to size the block before the real write.
            bool bWriting = (bw != null);
            Utils.ByteList byteList = new Utils.ByteList();
            for (i = 0; i < nNodi; i++) {
                // Start offset of this node's data in the block, taken from the running addr.
                Nodi[i].ADDNODO = addr;
                // riempie i pdo
                for (j = 0; j < Nodi[i].NPDO; j++) {
                    // inserisce i campi fissi
                    v = (sbyte)Nodi[i].Pdo[j].INDPDO;
                    if (bWriting) byteList.Add((byte)v);
                    addr += 1;  _addrCan += 1;
                    // COB_ID is written as two bytes in the machine's byte order, low byte first
                    // on little-endian hosts.
                    DividiByte(Nodi[i].Pdo[j].COB_ID);
                    if (bWriting) byteList.Add(byte1);
                    if (bWriting) byteList.Add(byte2);
                    addr += 2; _addrCan += 2;
                    v = RitValModo(i, j);
                    if (bWriting) byteList.Add((byte)v);
                    v = (sbyte)Nodi[i].Pdo[j].PCFG;
                    if (bWriting) byteList.Add((byte)v);
                    addr += 2; _addrCan += 2;
                    // Example: PCFG 06h sets COMM and INH_TIME, which adds 1+2 bytes. With NMAP 2
                    // the PDO then takes 1+2+2+3+1+8 = 17 bytes.
                    if ((Nodi[i].Pdo[j].PCFG & (int)CANOpenPcfgFlag.COMM) != 0) {
                        v = (sbyte)Nodi[i].Pdo[j].COMM;
                        if (bWriting) byteList.Add((byte)v);
                        addr += 1; _addrCan += 1;
                    }
                    if ((Nodi[i].Pdo[j].PCFG & (int)CANOpenPcfgFlag.INH_TIME) != 0) {
                        DividiByte(Nodi[i].Pdo[j].INH);
                        if (bWriting) byteList.Add(byte1);
                        if (bWriting) byteList.Add(byte2);
                        addr += 2; _addrCan += 2;
                    }
                    if ((Nodi[i].Pdo[j].PCFG & (int)CANOpenPcfgFlag.EVENT_TIME) != 0) {
                        DividiByte(Nodi[i].Pdo[j].EVENT);
                        if (bWriting) byteList.Add(byte1);
                        if (bWriting) byteList.Add(byte2);
                        addr += 2; _addrCan += 2;
                    }
                        // inserisce le variabili di processo
                    v = (sbyte)Nodi[i].Pdo[j].NMAP;
                    if (bWriting) byteList.Add((byte)v);
                    addr += 1; _addrCan += 1;
                    // Loops to NMAP, so Mappa must hold at least NMAP entries.
                    for (k = 0; k < Nodi[i].Pdo[j].NMAP; k++) {
                        DividiByte(Nodi[i].Pdo[j].Mappa[k].IDX);
                        if (bWriting) byteList.Add(byte1);
                        if (bWriting) byteList.Add(byte2);
                        v = (sbyte)Nodi[i].Pdo[j].Mappa[k].SUB_IDX;
                        if (bWriting) byteList.Add((byte)v);
                        v = (sbyte)Nodi[i].Pdo[j].Mappa[k].LEN;
                        if (bWriting) byteList.Add((byte)v);
                        addr += 4; _addrCan += 4;
                    }
                }
                // inserisce parametro 
                v = 0;
                if (bWriting) byteList.Add((byte)v);
                addr += 1; _addrCan += 1;
                // inserisce parametri di configurazione
                v = (sbyte)Nodi[i].NPAR;
                if (bWriting) byteList.Add((byte)v);
                addr += 1; _addrCan += 1;
                for (k = 0; k < Nodi[i].NPAR; k++) {
                    DividiByte(Nodi[i].Para[k].IDX);
                    if (bWriting) byteList.Add(byte1);
                    if (bWriting) byteList.Add(byte2);
                    v = (sbyte)Nodi[i].Para[k].SUB_IDX;
                    if (bWriting) byteList.Add((byte)v);
                    v = (sbyte)Nodi[i].Para[k].nb;
                    if (bWriting) byteList.Add((byte)v);
                    addr += 4; _addrCan += 4;
                    // Only the first nb bytes of VALO are sent, low byte first on little-endian
                    // hosts: nb 2 with VALO 1234h gives 34 12. An nb above 4 still sends only 4
                    // bytes, although the header carries the full nb.
                    DividiByte(Nodi[i].Para[k].VALO);
                    if (Nodi[i].Para[k].nb >= 1) {
                        if (bWriting) byteList.Add(byte1);
                        addr += 1;  _addrCan += 1;
                    }
                    if (Nodi[i].Para[k].nb >= 2) {
                        if (bWriting) byteList.Add(byte2);
                        addr += 1;  _addrCan += 1;
                    }
                    if (Nodi[i].Para[k].nb >= 3) {
                        if (bWriting) byteList.Add(byte3);
                        addr += 1;  _addrCan += 1;
                    }
                    if (Nodi[i].Para[k].nb >= 4) {
                        if (bWriting) byteList.Add(byte4);
                        addr += 1;  _addrCan += 1;
                    }
                }
            }
            // The collected bytes are logged when CompilerPath is set, then written as one block.
            if (bw != null) {
                if (!String.IsNullOrEmpty(CompilerPath))
                    byteList.Log(Path.Combine(CompilerPath, "BuildCANData.log"));
                    
                bw.Write(byteList.ToArray());
            }
            // _addrCan is not reset here, so the returned total grows across calls, while addr
            // follows whatever start value the caller passes.
            return _addrCan;
        }

        /// <summary>
        /// restituisce il valore del modo nel byte modo 
        /// del campo car
        /// </summary>
        public sbyte RitValModo(short i, short j)
        {
            // The high nibble encodes mode and direction. For AXI PDOs, and for FAST or SLOW PDOs
            // whose TYPO is not TX, the low nibble carries BYTE. Example: SLOW, RX, BYTE 8 gives
            // 3*16+8 = 56 (38h). An unknown MODO gives 0.
            short modo = 0;
            // Manual RX    5
            // Manual TX    6
            // Auto In      4
            // Auto Out     0
            if (Nodi[i].Pdo[j].MODO.ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "MANUAL") {
                if (Nodi[i].Pdo[j].TYPO.ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "RX")
                    modo = 5 * 16;
                else
                    modo = 6 * 16;
            }
            if (Nodi[i].Pdo[j].MODO.ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "AXI") {
                modo = 4 * 16;
                modo += Nodi[i].Pdo[j].BYTE;
            }
            if (Nodi[i].Pdo[j].MODO.ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "FAST") {
                if (Nodi[i].Pdo[j].TYPO.ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "TX")
                    modo = 0 * 16;
                else {
                    modo = 2 * 16;
                    modo += Nodi[i].Pdo[j].BYTE;
                }
            }
            if (Nodi[i].Pdo[j].MODO.ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "SLOW") {
                if (Nodi[i].Pdo[j].TYPO.ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "TX")
                    modo = 1 * 16;
                else {
                    modo = 3 * 16;
                    modo += Nodi[i].Pdo[j].BYTE;
                }
            }
            return (sbyte)modo;
        }

		/// <summary>
		/// Divide i 32 bit del valore in quattro byte
		/// </summary>
		/// <param name="Valo"></param>
        private void DividiByte(int Valo)
        {
            // Results go to the shared fields byte1 to byte4 instead of a return value, so callers
            // must read them before the next call. The bytes follow the machine's order; on
            // little-endian hosts byte1 is the least significant.
            byte[] buff = BitConverter.GetBytes(Valo);
            
            byte1 = buff[0]; 
            byte2 = buff[1];
            byte3 = buff[2];
            byte4 = buff[3];
        }
        private byte byte1;
        private byte byte2;
        private byte byte3;
        private byte byte4;

        private short _nNodi;
        /// <summary>
        /// Room for 127 nodes.
        /// </summary>
        private Snodo[] _nodi = new Snodo[127 - 1 + 1];
        private short _nvarvcb;
        private Varplc[] _vvcb = new Varplc[600];
        /// <summary>
        /// Running byte total of RiempiDatiCan; LoadCOPFile does not reset it.
        /// </summary>
        private int _addrCan;
    }
}
