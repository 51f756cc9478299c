/*
 * Reads a comma-separated CANopen configuration text into a fixed table of 127 Snodo nodes, each
 * holding its Spdo list (with Map entries) and Par list, and also fills the Vvcb table with
 * variables mapped by PDOs whose mode is neither MANUAL nor AXI. LoadCOPFile must run first,
 * because it sets the node and variable counts that the rest of the class relies on. RiempiDatiCan
 * then walks the loaded nodes and turns every PDO and parameter into a byte stream, advancing both
 * the caller's address and the cumulative _addrCan. RitValModo supplies the mode byte for each
 * PDO, and DividiByte splits values into the shared byte1..byte4 fields, which are read right
 * after each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvvaTo.Utility;
using System.Globalization;


namespace EvvaTo.Protocols.CANOpen
{
	/// <summary>
	/// Struttura dei nodi
	/// Arricchimento della struttura rispetto alla versione precedente
	/// </summary>
    public class Snodo
	{
		/// <summary>
		/// Indirizzo del nodo
		/// </summary>
		public int ADDNODO;
		/// <summary>
		/// Numero di PDO del nodo
		/// </summary>
		public short NPDO;
		/// <summary>
		/// Numero di parametri per il nodo
		/// </summary>
		public short NPAR;
		/// <summary>
		/// Indicazione del nodo
		/// </summary>
        public short IDNODO;
		/// <summary>
		/// Numero di parole da scrivere per la configurazione
		/// </summary>
		public short NPCFG;
		/// <summary>
		/// Timeout per configurazione dei PDO
		/// </summary>
		public short TOCFG;
		/// <summary>
		/// Lista di PDO
		/// </summary>
		public List<Spdo> Pdo;
		/// <summary>
		/// Lista di parametri
		/// </summary>
		public List<Par> Para;
		/// <summary>
		/// Constructor
		/// </summary>
		public Snodo()
		{
			// Both lists are created here so LoadCOPFile can Clear and Add on any node slot
			// without null checks.
			this.Pdo = new List<Spdo>();
			this.Para = new List<Par>();

		}

	}


    public class Spdo
	{

		public string TYPO;
		/// <summary>
		/// Indicazione del PDO
		/// </summary>
		public short INDPDO;
		/// <summary>
		/// Identificativo di comunicazione: 0x180+Nodo
		/// </summary>
		public short COB_ID;
		/// <summary>
		/// Modalita' di funzionamento: MANUAL,FAST,SLOW
		/// </summary>
		public string MODO;
		/// <summary>
		/// Numero di byte da trasferire dal COB_ID (fast e slow)
		/// </summary>
		public short BYTE;
		/// <summary>
		///  Configurazione del PDO
		/// [0]=1	Significa controllo disabilitato
		/// [1]=1	Attiva il trasferimento del campo COMM
		/// [2]=1	Attiva il trasferimento del campo INH
		/// [3]=1	Attiva il trasferimento del campo EVENT
		/// </summary>
		public short PCFG;
		/// <summary>
		/// Transmission type
		/// </summary>
		public short COMM;
		/// <summary>
		/// Campo INHIBIT_TIME
		/// </summary>
		public int INH;
		/// <summary>
		/// Campo EVENT
		/// </summary>
		public int EVENT;
		/// <summary>
		/// Numero di variabili mappate sul PDO
		/// </summary>
		public short NMAP;
		/// <summary>
		/// Controllo su numero di variabili inserite nel PDO
		/// </summary>
		public short NMAPPA;
		/// <summary>
		/// Lista di variabili da mappare nel PDO
		/// </summary>
		public List<Map> Mappa;

		/// <summary>
		/// Constructor
		/// </summary>
		public Spdo()
		{
			// Starts empty; LoadCOPFile adds one Map for each VCB line that follows the PDO line.
			this.Mappa = new List<Map>();
		}


	}

	/// <summary>
	/// Struttura per il mapping delle variabili
	/// </summary>
	public class Map
	{
		public string nome;
		public short IDX;
		public short SUB_IDX;
		public short LEN;

		public Map()
		{
		}
	}

    /// <summary>
    /// Struttura dei parametri
    /// </summary>
    public class Par
    {

        /// <summary>
        /// INDICE DELL'OGGETTO CANOPEN
        /// </summary>
        public short IDX;
        /// <summary>
        /// SUB INDICE DELL'OGGETTO CANOPEN
        /// </summary>
        public short SUB_IDX;
        /// <summary>
        /// NUMERO DI BYTE DELL'OGGETTO
        /// </summary>
        public short nb;
        /// <summary>
        /// VALORE INIZIALE DELL'OGGETTO
        /// </summary>
        public int VALO;

        public Par()
        {
        }

    }

	/// <summary>
	/// Tipo di variabile PLC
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

		public short Pag;

	}

	public class CANOpenManager
	{

		/// <summary>
		/// Capacity of the Vvcb table; the constructor preallocates every one of these slots.
		/// </summary>
		public const int MAX_VAR = 600;
		/// <summary>
		/// Hold the last value split by DividiByte; byte1 is the first byte from
		/// BitConverter.GetBytes, which on little-endian hosts is the least significant.
		/// </summary>
		byte byte1;
		byte byte2;
		byte byte3;
		byte byte4;

		/// <summary>
		/// Set by LoadCOPFile to the number of NODO lines read.
		/// </summary>
		short _nNodi;
		short _nvarvcb = 0;
		/// <summary>
		/// Running total of bytes counted by RiempiDatiCan; nothing in this class resets it, so a
		/// second call continues from the previous total.
		/// </summary>
		int _addrCan;

		Snodo[] _nodi = new Snodo[127];
		Varplc[] _vvcb = new Varplc[MAX_VAR];

		/// <summary>
		/// Preallocates every node and variable slot so the loader and serializer can index the
		/// arrays directly.
		/// </summary>
		public CANOpenManager()
		{
			int i;
			for (i = 0; i < _nodi.Length; i++)
			{
				_nodi[i] = new Snodo();
			}
			for (i = 0; i < _vvcb.Length; i++)
			{
				_vvcb[i] = new Varplc();
			}
		}

		public string CompilerPath { get; set; }

		public Snodo[] Nodi
		{
			get { return _nodi; }
		}

		public short NNodi
		{
			get { return _nNodi; }
		}

		public Varplc[] Vvcb
		{
			get { return _vvcb; }
		}

		public short NVarvcb
		{
			get { return _nvarvcb; }
		}

		public int AddrCan
		{
			get { return _addrCan; }
		}

		/// <summary>
		/// Parses line by line with i, j, k and l as the current node, PDO, map entry and parameter
		/// indexes; a NODO line resets j, k and l to -1 so the next PDO, VCB or OBJ line becomes
		/// index 0 of the new node. Any exception, such as a parse failure or a PDO line before any
		/// NODO (i is still -1), is caught and makes the result false.
		/// </summary>
		public bool LoadCOPFile(string filename)
		{
			int i;
			short j;
			short k = 0;
			short l = 0;
			bool risultato = true;
			string[] sp;

			i = -1;
			_nvarvcb = 0;
			_nNodi = 0;
			j = (short)0;


			System.IO.StreamReader sR = null;

			try
			{

				string st;

				sR = new System.IO.StreamReader(filename);

				while ((st = sR.ReadLine()) != null)
				{
					string ln = st.Trim();
					if (ln == null)
					{
						break;
					}
					sp = ln.Split(new char[] { ',' });
					// A line whose first field matches no case, such as a blank line, falls to
					// default and is ignored.
					switch (sp[0])
					{
						case "NODO":
							i++;

							l = (short)-1;
							k = (short)-1;
							j = (short)-1;


							Nodi[i].IDNODO = Int16.Parse(sp[1].Trim());
							Nodi[i].Pdo.Clear();
							Nodi[i].Para.Clear();
							Nodi[i].NPAR = 0;
							Nodi[i].NPDO = 0;
							Nodi[i].TOCFG = 0;
							Nodi[i].NPCFG = 0;

							break;
						case "CFGTO":
							Nodi[i].NPCFG = Int16.Parse(sp[1].Trim());
							Nodi[i].TOCFG = Int16.Parse(sp[2].Trim());
							break;
						case "PDO":
							Nodi[i].NPDO++;
							// Because j was reset to -1 at NODO, the first PDO gets j = 0,
							// matching its position in Pdo.
							j = j = (short)(j + 1);
							Spdo pdo = new Spdo();
							pdo.TYPO = sp[1];
							pdo.INDPDO = Int16.Parse(sp[2]);
							pdo.NMAPPA = 0;
							// Reset so the first VCB of this PDO fills Mappa[0].
							k = (short)-1;
							Nodi[i].Pdo.Add(pdo);
							break;
						case "COB-ID":
							// Every "h" is stripped and "0x" is prefixed, so "181h" reaches
							// ValueConverter.Val as "0x181".
							sp[1] = sp[1].Replace("h", "");
							Nodi[i].Pdo[j].COB_ID = System.Convert.ToInt16(ValueConverter.Val("0x" + sp[1]));
							break;
						case "MODO":
							Nodi[i].Pdo[j].MODO = sp[1];
							break;
						case "BYTE":
							Nodi[i].Pdo[j].BYTE = Int16.Parse(sp[1]);
							break;
						case "PCFG":
							sp[1] = sp[1].Replace("h", "");
							Nodi[i].Pdo[j].PCFG = System.Convert.ToInt16(ValueConverter.Val("0x" + sp[1]));
							break;
						case "COMM":
							// Unlike COB-ID and PCFG, these fields get "0x" prefixed without
							// stripping "h".
							Nodi[i].Pdo[j].COMM = System.Convert.ToInt16(ValueConverter.Val("0x" + sp[1]));
							break;
						case "INH_TIME":
							Nodi[i].Pdo[j].INH = ValueConverter.Val("0x" + sp[1]);
							break;
						case "EVENT_TIME":
							Nodi[i].Pdo[j].EVENT = ValueConverter.Val("0x" + sp[1]);
							break;
						case "NMAP":
							Nodi[i].Pdo[j].NMAP = System.Convert.ToInt16(ValueConverter.Val("0x" + sp[1]));
							break;
						case "VCB":
							Nodi[i].Pdo[j].NMAPPA++;
							k = k = (short)(k + 1);
							Map mm = new Map();
							mm.nome = sp[1];

							// MODO must already be set by a MODO line, or ToUpper on null throws
							// and the load fails. The name goes into the current Vvcb slot, but
							// the slot is only committed when LEN advances _nvarvcb, so VCB must
							// come before its LEN.
							if (Nodi[i].Pdo[j].MODO.ToUpper(CultureInfo.InvariantCulture) != "MANUAL" &&
								Nodi[i].Pdo[j].MODO.ToUpper(CultureInfo.InvariantCulture) != "AXI")
							{
								Vvcb[_nvarvcb].nome = sp[1];
							}

							Nodi[i].Pdo[j].Mappa.Add(mm);
							break;
						case "OBJECT":
							sp[1] = sp[1].Replace("h", "");
							int prova = EvvaTo.Utility.ValueConverter.Val("0x" + sp[1]);
							// The unchecked cast keeps the low 16 bits, so 0xA000 becomes -24576;
							// DividiByte still yields 0x00 and 0xA0 as its two low bytes.
							Nodi[i].Pdo[j].Mappa[k].IDX = unchecked((short)prova);
							Nodi[i].Pdo[j].Mappa[k].SUB_IDX = Int16.Parse(sp[2]);
							break;
						case "LEN":
							Nodi[i].Pdo[j].Mappa[k].LEN = Int16.Parse(sp[1]);
							if (Nodi[i].Pdo[j].MODO.ToUpper(CultureInfo.InvariantCulture) != "MANUAL" &&
								Nodi[i].Pdo[j].MODO.ToUpper(CultureInfo.InvariantCulture) != "AXI")
							{
								// LEN is in bits; 8, 16 and 32 select CHAR, INT and LONG, while
								// any other value leaves tipo and vtype as they were.
								if (sp[1] == "8")
								{
									Vvcb[_nvarvcb].tipo = "CHAR";
									Vvcb[_nvarvcb].vtype = "1";
								}
								if (sp[1] == "16")
								{
									Vvcb[_nvarvcb].tipo = "INT";
									Vvcb[_nvarvcb].vtype = "2";
								}
								if (sp[1] == "32")
								{
									Vvcb[_nvarvcb].tipo = "LONG";
									Vvcb[_nvarvcb].vtype = "4";
								}

								// Encodes node and PDO index, e.g. node 2, PDO 3 gives 2003.
								Vvcb[_nvarvcb].Pag = (short)(i * 1000 + j);
								_nvarvcb++;
							}
							break;
						case "NPAR":
							Nodi[i].NPAR = Int16.Parse(sp[1]);
							break;
						case "OBJ":
							l++;
							Par pp = new Par();
							sp[1] = sp[1].Replace("h", "");
							Nodi[i].Para.Add(pp);
							// The unchecked cast lets parameter indexes above 0x7FFF be stored as
							// negative shorts, the same as for OBJECT.
							Nodi[i].Para[l].IDX = unchecked((short)ValueConverter.Val("0x" + sp[1]));
							Nodi[i].Para[l].SUB_IDX = System.Convert.ToInt16(ValueConverter.Val("0x" + sp[2]));
							break;
						case "NBYTE":
							Nodi[i].Para[(int)l].nb = Int16.Parse(sp[1]);
							break;
						case "VAL":
							// A leading 'h' marks a hex value; otherwise the text is passed to
							// ValueConverter.Val unchanged. An empty field throws and makes the
							// load fail.
							if (sp[1][0] == 'h')
							{
								sp[1] = sp[1].Replace("h", "");
								Nodi[i].Para[l].VALO = ValueConverter.Val("0x" + sp[1]);
							}
							else
							{
								Nodi[i].Para[l].VALO = ValueConverter.Val(sp[1]);
							}
							break;
						default:
							break;
					}

				}

				// With no NODO line, i stays -1 and the count is 0.
				_nNodi = (short)(i + 1);
			}
			catch (Exception)
			{
				risultato = false;
			}
			finally
			{
				if (sR != null)
				{
					sR.Close();
				}
			}

			return risultato;
		}


		/// <summary>
		/// Per PDO this emits INDPDO, the two low bytes of COB_ID, the mode byte, PCFG, then COMM
		/// (1 byte), INH and EVENT (2 bytes each) only when PCFG bits 0x02, 0x04 and 0x08 are set,
		/// then NMAP and 4 bytes per map entry. For example, PCFG 0x02 with NMAP 2 gives
		/// 1+2+1+1+1+1+8 = 15 bytes. Each node then adds a zero byte, NPAR, and per parameter 4
		/// bytes plus nb value bytes. ADDNODO records where each node starts.
		/// </summary>
		public int RiempiDatiCan(BinaryWriter bw, int nNodi, ref int addr)
		{
			short x, y, z;
			sbyte com = (sbyte)0;
			// With a null writer the method only advances addr and _addrCan, which lets the caller
			// size the block before writing it.
			bool scrivi = (bw != null);
			ByteList bytes = new ByteList();
			for (x = 0; x < nNodi; x++)
			{
				Nodi[x].ADDNODO = addr;
				for (y = 0; y < Nodi[x].NPDO; y++)
				{
					com = (sbyte)Nodi[x].Pdo[y].INDPDO;
					if (scrivi) bytes.Add((byte)com);
					addr = addr + 1;
					_addrCan++;
					DividiByte(Nodi[x].Pdo[y].COB_ID);
					if (scrivi) bytes.Add((byte)byte1);
					if (scrivi) bytes.Add((byte)byte2);
					addr = addr + 2;
					_addrCan += 2;
					com = RitValModo(x, y);
					if (scrivi) bytes.Add((byte)com);

					com = (sbyte)Nodi[x].Pdo[y].PCFG;
					if (scrivi) bytes.Add((byte)com);
					addr = addr + 2;
					_addrCan += 2;
					if ((Nodi[x].Pdo[y].PCFG & 0x02) != 0)
					{
						com = (sbyte)Nodi[x].Pdo[y].COMM;
						if (scrivi) bytes.Add((byte)com);
						addr = addr + 1;
						_addrCan++;

					}
					if ((Nodi[x].Pdo[y].PCFG & 0x04) != 0)
					{
						DividiByte(Nodi[x].Pdo[y].INH);
						if (scrivi) bytes.Add((byte)byte1);
						if (scrivi) bytes.Add((byte)byte2);
						addr = addr + 2;
						_addrCan += 2;
					}
					if ((Nodi[x].Pdo[y].PCFG & 0x08) != 0)
					{
						DividiByte(Nodi[x].Pdo[y].EVENT);
						if (scrivi) bytes.Add((byte)byte1);
						if (scrivi) bytes.Add((byte)byte2);
						addr = addr + 2;
						_addrCan += 2;
					}
					com = (sbyte)Nodi[x].Pdo[y].NMAP;
					if (scrivi) bytes.Add((byte)com);
					addr = addr + 1;
					_addrCan++;
					// Loops on NMAP from the file, not on Mappa.Count, so NMAP must not exceed the
					// number of VCB entries.
					for (z = 0; z < Nodi[x].Pdo[y].NMAP; z++)
					{
						DividiByte(Nodi[x].Pdo[y].Mappa[z].IDX);
						if (scrivi) bytes.Add((byte)byte1);
						if (scrivi) bytes.Add((byte)byte2);
						com = (sbyte)Nodi[x].Pdo[y].Mappa[z].SUB_IDX;
						if (scrivi) bytes.Add((byte)com);
						com = (sbyte)Nodi[x].Pdo[y].Mappa[z].LEN;
						if (scrivi) bytes.Add((byte)com);
						addr = addr + 4;
						_addrCan += 4;
					}
				}
				//scrittura parametri
				com = (sbyte)0;
				if (scrivi) bytes.Add((byte)com);
				addr = addr + 1;
				_addrCan++;
				com = (sbyte)Nodi[x].NPAR;
				if (scrivi) bytes.Add((byte)com);
				addr = addr + 1;
				_addrCan++;
				for (z = 0; z < Nodi[x].NPAR; z++)
				{
					DividiByte(Nodi[x].Para[z].IDX);
					if (scrivi) bytes.Add((byte)byte1);
					if (scrivi) bytes.Add((byte)byte2);
					com = (sbyte)Nodi[x].Para[z].SUB_IDX;
					if (scrivi) bytes.Add((byte)com);
					com = (sbyte)Nodi[x].Para[z].nb;
					if (scrivi) bytes.Add((byte)com);
					addr = addr + 4;
					_addrCan += 4;
					DividiByte(Nodi[x].Para[z].VALO);
					// nb picks how many low bytes of VALO are emitted: nb = 2 with VALO 0x1234
					// gives 0x34 then 0x12 on little-endian hosts.
					if (Nodi[x].Para[z].nb >= 1)
					{
						if (scrivi) bytes.Add((byte)byte1);
						addr = addr + 1;
						_addrCan++;
					}
					if (Nodi[x].Para[z].nb >= 2)
					{
						if (scrivi) bytes.Add((byte)byte2);
						addr = addr + 1;
						_addrCan++;
					}
					if (Nodi[x].Para[z].nb >= 3)
					{
						if (scrivi) bytes.Add((byte)byte3);
						addr = addr + 1;
						_addrCan++;
					}
					if (Nodi[x].Para[z].nb >= 4)
					{
						if (scrivi) bytes.Add((byte)byte4);
						addr = addr + 1;
						_addrCan++;
					}
				}
			}
			// All bytes are collected first and written in one call, after optional logging to
			// BuildCANData.log when CompilerPath is set.
			if (bw != null)
			{
				if (!string.IsNullOrEmpty(this.CompilerPath))
				{
					bytes.Log(Path.Combine(CompilerPath, "BuildCANData.log"));
				}
				bw.Write(bytes.ToArray());
			}
			return _addrCan;
		} /* *** RiempiDatiCan *** */

		/// <summary>
		/// Ritorna il valore del modo (manual,fast,slow,axi)
		/// </summary>
		/// <param name="i">node index</param>
		/// <param name="j">pdo index</param>
		/// <returns></returns>
		public sbyte RitValModo(short i, short j)
		{
			// The mode checks are independent ifs, so an unknown MODO returns 0, the same as FAST
			// TX. AXI adds BYTE whatever TYPO is, while FAST and SLOW add it only when TYPO is not
			// TX, e.g. SLOW RX with BYTE 4 gives 0x34.
			short mod = 0;
			if (Nodi[i].Pdo[j].MODO.ToUpper(CultureInfo.InvariantCulture) == "MANUAL")
			{
				if (Nodi[i].Pdo[j].TYPO.ToUpper(CultureInfo.InvariantCulture) == "RX")
				{
					mod = 0x50;		//MANUAL SEND
				}
				else
				{
					mod = 0x60;		//MANUAL REQUEST
				}
			} /* MANUAL */

			if (Nodi[i].Pdo[j].MODO.ToUpper(CultureInfo.InvariantCulture) == "AXI")
			{
				mod = 0x40;
				mod += Nodi[i].Pdo[j].BYTE;

			}

			if (Nodi[i].Pdo[j].MODO.ToUpper(CultureInfo.InvariantCulture) == "FAST")
			{
				if (Nodi[i].Pdo[j].TYPO.ToUpper(CultureInfo.InvariantCulture) == "TX")
				{
					mod = 0x00;		//FAST SEND
				}
				else
				{
					mod = 0x20;		//FAST REQUEST
					mod = (short)(mod + Nodi[i].Pdo[j].BYTE);
				}
			} /* FAST */

			if (Nodi[i].Pdo[j].MODO.ToUpper(CultureInfo.InvariantCulture) == "SLOW")
			{
				if (Nodi[i].Pdo[j].TYPO.ToUpper(CultureInfo.InvariantCulture) == "TX")
				{
					mod = 0x10;		//SLOW SEND
				}
				else
				{
					mod = 0x30;		//SLOW REQUEST
					mod += Nodi[i].Pdo[j].BYTE;
				}
			}

			return (sbyte)mod;
		}

		/// <summary>
		/// Short arguments widen to int with sign extension, which leaves byte1 and byte2 equal to
		/// the short's own two bytes.
		/// </summary>
		private void DividiByte(Int32 Valo)
		{
			byte[] valout = BitConverter.GetBytes(Valo);

			byte4 = valout[3];
			byte3 = valout[2];
			byte2 = valout[1];
			byte1 = valout[0];
		}

	}

}
