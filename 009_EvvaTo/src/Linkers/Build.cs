/*
 * Links compiled page listings into one firmware image through a sizing pass and then a writing
 * pass, both sharing the running address addr. TabellaFlash sizes the header table, and RiempiCan
 * and RiempiEthercat are first called only to advance addr. CambiaCfg then rewrites mem.cfg so
 * that code starts after the header, CAN and EtherCAT data, and LeggiCod reads each page's .cod
 * header into the StructPag table. AggiornaPuntatori assigns image addresses, CreaBin writes the
 * header, CAN, EtherCAT and code bytes to the .bin file, and Bin2Srec runs last. The steps must
 * run in the order Compila calls them, because each one reads fields that the earlier ones set.
 */
using System;
using System.Globalization;
using System.IO;
using EvvaTo.Linkers;
using EvvaTo.Protocols.CANOpen;
using EvvaTo.Utility;

namespace EvvaTo.Linkers
{
    /// <summary>
    /// Keeps all link state in instance fields. InitStruct and TabellaFlash reset that state at the
    /// start of each Compila run, so one instance should handle one run at a time.
    /// </summary>
    public class Build
    {
        private string CompilerPath;
        private string VTBSysPath;
        /// <summary>
        /// Kept across calls, so the configuration that CaricaCfg loads is the one that RiempiCan
        /// later uses.
        /// </summary>
        private CANOpenManager _canopenMng = new CANOpenManager();
        /// <summary>
        /// Page table with ten slots. Slot 0 is never written to the image, while slots 1 to
        /// ContaPag+1 are, so ContaPag must stay at most 8.
        /// </summary>
        StructPag[] pspag = new StructPag[10];
        /// <summary>
        /// Table entry for taskplc. It is written first in the image header, but AggiornaPuntatori
        /// places its code after page 1.
        /// </summary>
        StructPag pscan = new StructPag();
        const int MAX_VAR = 600;
        /// <summary>
        /// Set by CambiaCfg when the code start address is odd. CreaBin then writes one zero pad
        /// byte before the code.
        /// </summary>
        Boolean dispari;
        /// <summary>
        /// Value of addr where the EtherCAT block starts, so addr minus this value is the EtherCAT
        /// byte count.
        /// </summary>
        int AddEthercat;
        int vall;
        int templ;
        /// <summary>
        /// CAN data size as returned by the CAN manager, or 0 when CANopen is off.
        /// </summary>
        int addrcan;
        Stream Fst;
        BinaryWriter File1;
        /// <summary>
        /// Running byte address. It starts at 0 or 512 depending on board type and grows through
        /// the header, CAN, EtherCAT and pad, then through each page in AggiornaPuntatori.
        /// </summary>
        Int32 addr;
        /// <summary>
        /// Header size in bytes, set by TabellaFlash for board types 0 and 1 only.
        /// </summary>
        Int32 lheader;
        /// <summary>
        /// Scratch output of DividiByte. Each call overwrites all four bytes, so their writes must
        /// follow right after it.
        /// </summary>
        byte byte1;
        byte byte2;
        byte byte3;
        byte byte4;
        PxBuildFileManager Param;
        Bin2Srec MyBin2Srec;

        private void CreaBin()
        {
            // Output goes to the target folder rather than the system folder from which CambiaCfg
            // read the memory map.
            VTBSysPath = BuilderUtils.NormalizzaPath(Param.TargetPath);
            Fst = File.Create(VTBSysPath + Param.ProjectName + ".bin");
            File1 = new BinaryWriter(Fst);
            // Each table entry is one ID byte followed by five 4-byte values, 21 bytes in all,
            // which is the size TabellaFlash counts per entry.
            File1.Write(pscan.ID);

            // DividiByte keeps BitConverter order, so on little-endian hosts each value is written
            // least significant byte first.
            DividiByte(pscan.Punta);
            File1.Write(byte1);
            File1.Write(byte2);
            File1.Write(byte3);
            File1.Write(byte4);
            DividiByte(pscan.nbyte);
            File1.Write(byte1);
            File1.Write(byte2);
            File1.Write(byte3);
            File1.Write(byte4);
            DividiByte(pscan.Dest);
            File1.Write(byte1);
            File1.Write(byte2);
            File1.Write(byte3);
            File1.Write(byte4);
            DividiByte(pscan.Init);
            File1.Write(byte1);
            File1.Write(byte2);
            File1.Write(byte3);
            File1.Write(byte4);
            DividiByte(pscan.Task);
            File1.Write(byte1);
            File1.Write(byte2);
            File1.Write(byte3);
            File1.Write(byte4);

            // Scrive tabella flash
            for (short i = 1; i <= Param.ContaPag + 1; i++)
            {
                File1.Write(pspag[i].ID);
                DividiByte(pspag[i].Punta);
                File1.Write(byte1);
                File1.Write(byte2);
                File1.Write(byte3);
                File1.Write(byte4);
                DividiByte(pspag[i].nbyte);
                File1.Write(byte1);
                File1.Write(byte2);
                File1.Write(byte3);
                File1.Write(byte4);
                DividiByte(pspag[i].Dest);
                File1.Write(byte1);
                File1.Write(byte2);
                File1.Write(byte3);
                File1.Write(byte4);
                DividiByte(pspag[i].Init);
                File1.Write(byte1);
                File1.Write(byte2);
                File1.Write(byte3);
                File1.Write(byte4);
                DividiByte(pspag[i].Task);
                File1.Write(byte1);
                File1.Write(byte2);
                File1.Write(byte3);
                File1.Write(byte4);
            }

            // Scrive tabella vaibile di flash
            File1.Write((byte) 33);
            //Calcola la quantità di record xler 
            if (Param.TipoScheda == 2)
            {
                vall = 3072; //Per Termometro
            }
            else
            {
                // Any other board type starts from zero on each run, not from an earlier run's
                // value.
                vall = 0;
            }
            // The record area is MemBl times MemProg times 256 bytes, subtracted from the board
            // memory in bytes. For example, board 2 with MemBl 4 and MemProg 2 gives templ 2048
            // and vall 3072*1024-2048 = 3143680, while other boards get vall = -templ.
            templ = Param.MemBl;
            templ = templ * Param.MemProg;
            templ = templ * 256;
            vall = (vall * 1024) - templ;
            //Scrive il range di memoria
            DividiByte(vall);
            File1.Write(byte1);
            File1.Write(byte2);
            File1.Write(byte3);
            File1.Write(byte4);
            //Scrive la quantità di record 
            DividiByte(templ);
            File1.Write(byte1);
            File1.Write(byte2);
            File1.Write(byte3);
            File1.Write(byte4);

            File1.Write((byte) 40);
            // Tau is multiplied by 1000 before writing, so Tau 2 is written as 2000.
            DividiByte(Param.Tau * 1000);
            File1.Write(byte1);
            File1.Write(byte2);
            File1.Write(byte3);
            File1.Write(byte4);

            File1.Write((byte) 43);
            DividiByte(Param.TLuce);
            File1.Write(byte1);
            File1.Write(byte2);
            File1.Write(byte3);
            File1.Write(byte4);

            // Only the two low bytes of TauTime are written, followed by 10 as a closing byte.
            // These four bytes plus the 9+5+5 before them are the 23 bytes that TabellaFlash adds
            // after the tables.
            File1.Write((byte) 44);
            DividiByte(Param.TauTime);
            File1.Write(byte1);
            File1.Write(byte2);
            File1.Write((byte) 10);

            // Writing pass: the CAN and EtherCAT data now go to the open writer, between the
            // tables and the code.
            RiempiCan(File1);
            RiempiEthercat(true);

            // Riempie il file di codice 
            if (dispari)
            {
                // Pad byte that matches the addr++ made in CambiaCfg.
                File1.Write((byte) 0);
            }
            string nomefile;
            // Apre il file list.cmd per sapere quanti file .cod ci sono
            StreamReader sr = new StreamReader(CompilerPath + "list.cmd");
            // The first line of list.cmd is skipped. Every other line needs at least two
            // space-separated fields, a code file name and a kind, and lines of kind DLF are left
            // out of the image.
            string line = sr.ReadLine();

            while ((line = sr.ReadLine()) != null)
            {
                string[] temp = line.Split(' ');
                if (temp[1] != "DLF")
                {
                    nomefile = temp[0];
                    // Code files are appended in list.cmd order.
                    RiempiCodice(CompilerPath + nomefile + ".cod");
                }
            }
            File1.Flush();
            File1.Close();
            sr.Close();
        }

        /* RiempiCodice
        *  Riempie il file di output con i file .cod  *
        *  0 nomefile path + nome file
        */

        private void RiempiCodice(string nomefile)
        {
            string written = string.Empty;
            int cnt = 0;
            string line;
            byte bb;

            // Appends the code bytes of a .cod listing to File1. Six header lines are skipped,
            // then every non-empty space-separated token up to end of file, or up to a line
            // reading Simboli, is parsed as a hex byte; a bad token throws out of CreaBin.
            StreamReader sr = new StreamReader(nomefile);

            // salta le prime righe
            line = sr.ReadLine();
            line = sr.ReadLine();
            line = sr.ReadLine();
            line = sr.ReadLine();
            line = sr.ReadLine();
            line = sr.ReadLine();

            do
            {
                line = sr.ReadLine();
                if (line == null || line == "Simboli")
                {
                    break;
                }
                string[] temp = line.Split(' ');
                for (int i = 0; i < temp.Length; i++)
                {
                    if (temp[i] != "")
                    {
                        bb = Convert.ToByte(temp[i], 16);
                        File1.Write(bb);
                        if (cnt >= 16)
                        {
                            written = temp[i] + " ";
                            cnt = 1;
                        }
                        else
                        {
                            written = written + temp[i] + " ";
                            cnt++;
                        }
                    }
                }
            } while (true);
            sr.Close();
        }

        //***********************************
        // Metodo esterno !!!
        //***********************************

        public bool Compila(PxBuildFileManager Ps)
        {
            // Runs the whole link for one parameter set. It returns false only when no target
            // memory file is named; other failures surface as exceptions, except for page lines
            // that LeggiCod skips.
            Param = Ps;
            // Cleared on each run so that a pad flag from an earlier run is not reused.
            dispari = false;
            VTBSysPath = BuilderUtils.NormalizzaPath(Param.SystemPath);
            CompilerPath = BuilderUtils.NormalizzaPath(Param.ApplicationPath);

            // Bin2Srec !!!
            MyBin2Srec = new Bin2Srec(Ps);
            // Init linker
            InitStruct();

            // The CANopen configuration is loaded only when the protocol name is CANOPEN in any
            // case, whereas RiempiCan acts on any name other than empty or NESSUNO.
            if (!string.IsNullOrEmpty(Param.CANOpenProtocollName) && Param.CANOpenProtocollName.ToUpper(CultureInfo.InvariantCulture) == "CANOPEN")
            {
                CaricaCfg();
            }

            string memfile = Param.TargetMemFile;
            if (string.IsNullOrEmpty(memfile))
            {
                return false;
            }

            // Copies the memory map into the compiler folder, overwriting any old mem.cfg;
            // CambiaCfg rewrites that file below.
            File.Copy(VTBSysPath + memfile, CompilerPath + "mem.cfg", true);

            // Sizing pass: TabellaFlash moves addr to the end of the header, RiempiCan gets no
            // writer, and RiempiEthercat(false) only advances addr by the EtherCAT byte count.
            TabellaFlash();
            
            RiempiCan(null);
            RiempiEthercat(false);

            // CambiaCfg needs lheader, addrcan and AddEthercat from the sizing pass, and it may
            // raise addr by one for alignment before AggiornaPuntatori uses it.
            CambiaCfg();
            LeggiCod();

            // Compila !!!
            AggiornaPuntatori();
            CreaBin();
            MyBin2Srec.CreateSrec();

            return true;
        }


        private void AggiornaPuntatori()
        {
            // Lays out code in image order: page 1, then taskplc, then pages 2 to ContaPag+1, each
            // Punta taking the running addr. For example, addr 108 with a 256-byte page 1 and a
            // 64-byte taskplc gives Punta values 108, 364 and 428.
            pspag[1].Punta = addr;
            addr = addr + pspag[1].nbyte;
            pscan.Punta = addr;
            addr = addr + pscan.nbyte;
            for (short ii = 2; ii <= (Param.ContaPag + 1); ii++)
            {
                pspag[ii].Punta = addr;
                addr = addr + pspag[ii].nbyte;
            }
        }


        private void LeggiCod()
        {
            // Copia e analizza ogni file .cod di ogni pagina !!! */
            pspag[0].nbyte = 0;

            // The first list line is skipped. The first field of each other line picks the entry:
            // taskplc fills pscan, pagina0 fills slot 2, pagina1 fills slot 1, and any other name
            // has its first six characters dropped and parsed as a number n.
            StreamReader sr = new StreamReader(CompilerPath + "list.cmd");
            String line = sr.ReadLine();
            String taskFile;
            while ((line = sr.ReadLine()) != null)
            {
                taskFile = line.Split(' ')[0];
                switch (taskFile)
                {
                    case "taskplc":
                        RiempiStructCan(CompilerPath + taskFile + ".cod");
                        break;
                    case "pagina0":
                        RiempiStruct(CompilerPath + taskFile + ".cod", 2);
                        break;
                    case "pagina1":
                        RiempiStruct(CompilerPath + taskFile + ".cod", 1);
                        break;

                    default:
                        // For example, pagina5 gives n = 5 and slot 6, while n = 99 is copied raw
                        // to ProgDLF.bin instead. Names shorter than six characters, non-numeric
                        // tails, or any n from 9 up other than 99 (a slot past the ten-entry
                        // table) throw, and the empty catch skips that line.
                        string nn = taskFile.Remove(0, 6);
                        try
                        {
                            if (Int16.Parse(nn) != 99)
                            {
                                RiempiStruct(CompilerPath + taskFile + ".cod", (short)(Int16.Parse(nn) + 1));
                            }
                            else
                            {
                                CodFileManager util = new CodFileManager();
                                util.Load(CompilerPath + taskFile + ".cod");
                                util.SaveToBin(CompilerPath + "ProgDLF.bin");
                            }
                        }
                        catch
                        {
                        }

                        break;
                }
            }
            sr.Close();
        }


        private void RiempiStruct(string nomefile, short ind)
        {
            StreamReader sr;
            string s;
            sr = new StreamReader(nomefile);
            s = sr.ReadLine();
            s = sr.ReadLine();
            s = sr.ReadLine();
            char[] spaceSep = new char[1];
            spaceSep[0] = ' ';
            string[] temp = s.Split(spaceSep, true);

            pspag[ind].Dest = Convert.ToInt32(temp[1], 16);
            pspag[ind].nbyte = Convert.ToInt32(temp[2], 16);
            // The end address is inclusive, so start 0x1000 and end 0x10FF give 256 bytes.
            pspag[ind].nbyte = pspag[ind].nbyte - pspag[ind].Dest + 1;
            s = sr.ReadLine();
            temp = sr.ReadLine().Split(spaceSep, true);
            pspag[ind].Init = Convert.ToInt32(temp[1], 16);
            temp = sr.ReadLine().Split(spaceSep, true);
            pspag[ind].Task = Convert.ToInt32(temp[1], 16);
            sr.Close();
        }


        private void RiempiStructCan(string nomefile)
        {
            StreamReader sr;
            string s;
            // Same header layout as RiempiStruct, stored in pscan for taskplc.
            sr = new StreamReader(nomefile);
            s = sr.ReadLine();
            s = sr.ReadLine();
            s = sr.ReadLine();
            char[] spaceSep = new char[1];
            spaceSep[0] = ' ';
            string[] temp = s.Split(spaceSep, true);

            pscan.Dest = Convert.ToInt32(temp[1], 16);
            pscan.nbyte = Convert.ToInt32(temp[2], 16);
            pscan.nbyte = pscan.nbyte - pscan.Dest + 1;

            s = sr.ReadLine();
            temp = sr.ReadLine().Split(spaceSep, true);
            pscan.Init = Convert.ToInt32(temp[1], 16);
            temp = sr.ReadLine().Split(spaceSep, true);
            pscan.Task = Convert.ToInt32(temp[1], 16);
            sr.Close();
        }


        private void CambiaCfg()
        {
            /*
            *  Variante del file .cfg del compilatore in modo da far partire le pagine di codice dopo l'header 
            *  Il codice è caricato ax addr = header + CAN + EtherCAT + dispari
            * */
            string memfilename;
            string var;
            string strAddr;
            int la = 0;
            
            StreamReader sr;
            StreamWriter sw;

            string memfile = Param.TargetMemFile;
            // The memory map is read from the system folder, not from the mem.cfg copy.
            sr = new StreamReader(VTBSysPath + memfile);
            // Board types 2 and 3 keep the map unchanged apart from dropping its first line.
            if (Param.TipoScheda == 2 || Param.TipoScheda == 3) // se Termometro | EasyWave
            {
                sw = new StreamWriter(CompilerPath + "mem.cfg");
                memfilename = sr.ReadLine();
                memfilename = sr.ReadLine();
                while (memfilename != null)
                {
                    sw.WriteLine(memfilename);
                    memfilename = sr.ReadLine();
                }
                sr.Close();
                sw.Flush();
                sw.Close();
                return;
            }
            sw = new StreamWriter(CompilerPath + "mem.cfg");
            memfilename = sr.ReadLine();                          //  Prende la riga con il tag CODE
            memfilename = sr.ReadLine();                          //  Prende la riga con i parametri
            string[] memfilename1 = memfilename.Split('\t');      //  Toglie il tag
            string[] spaceSep = memfilename1[1].Split(' ');       //  Divide la stinga
            spaceSep[0] = spaceSep[0].Replace("0x", "");
            spaceSep[1] = spaceSep[1].Replace("0x", "");

            //Converte la stringa di address in address
            var = spaceSep[1];
            memfilename = spaceSep[0];
            //Converte la stringa di bytes in bytes 
            la = Convert.ToInt32(spaceSep[0], 16);
            // Moves the code start past the header, the CAN data and the EtherCAT data (addr -
            // AddEthercat after the sizing pass) so the pages don't overlap them.
            la = la + lheader + addrcan + addr - AddEthercat;
            // An odd start is rounded up. For example, start 0x00010000 plus a 107-byte header
            // gives 65643, so la becomes 65644 (0x0001006C), dispari is set, and addr grows by one
            // to match the pad byte.
            if (la / 2 * 2 != la)
            {
                dispari = true;
                addr++;
                la++;
            }
            //Converte il numero intero in stringa
            strAddr = string.Format("{0:X08}", la);

            // Reinserisce i parametri trovati
            memfilename = "CODE" + "    " + "0x" + strAddr + " " + "0x" + var;
           
            // The rebuilt CODE line replaces the first two input lines and the rest of the map is
            // copied unchanged. The end value keeps its original text; only the start moves,
            // written as eight hex digits.
            do
            {
                sw.WriteLine(memfilename);
                memfilename = sr.ReadLine(); // Scrive "Indirizzamento Memoria"
            } while (memfilename != null);
            sr.Close();
            sw.Flush();
            sw.Close();
        }


        private void TabellaFlash()
        {
            // Counts the image header from the board base of 0 or 512, at 21 bytes per table
            // entry: taskplc, pages 1 and 2, then pages 3 to ContaPag+1.
            Int16 X = 0;

            if (Param.TipoScheda == 1 || Param.TipoScheda == 0) // se Standalone
            {
                addr = 0;
            } 
            else
            {
                addr = 512;
            }

            /* Pscan */
            pscan.ID =  21;
            pscan.Punta = 0;
            pscan.nbyte = 0;
            pscan.Dest = 0;
            pscan.Init = 0;
            pscan.Task = 0;
            addr = addr + 21;

            /* Pag1 */
            pspag[1].ID = 18;
            pspag[1].Punta = 0;
            pspag[1].nbyte = 0;
            pspag[1].Dest = 0;
            pspag[1].Init = 0;
            pspag[1].Task = 0;
            addr = addr + 21;

            /* Pag2 */
            pspag[2].ID = 22;
            pspag[2].Punta = 0;
            pspag[2].nbyte = 0;
            pspag[2].Dest = 0;
            pspag[2].Init = 0;
            pspag[2].Task = 0;
            addr = addr + 21;

            /* Pag3.....ContaPag+1, as many entries as CreaBin writes */
            for (X = 3; X <= (Param.ContaPag + 1); X++)
            {
                pspag[X].ID = 20;
                pspag[X].Punta = 0;
                pspag[X].nbyte = 0;
                pspag[X].Dest = 0;
                pspag[X].Init = 0;
                pspag[X].Task = 0;
                addr = addr + 21;
            }

            // The 23 bytes after the tables are the ones CreaBin writes: 33 plus two values (9),
            // 40 plus one (5), 43 plus one (5), and 44, two bytes and 10 (4). With board 0 and
            // ContaPag 2 this gives 84 + 23 = 107.
            addr = addr + 9;  // 1 Var + Range mem
            addr = addr + 5;  // Formatta memoria 256
            addr = addr + 5;  // 1tau
            addr = addr + 3;  // fine
            addr = addr + 1;  // separatore

            if (Param.TipoScheda == 1 || Param.TipoScheda == 0) // se Standalone
            {
                lheader = addr;
            }
        }

        

        private void RiempiEthercat(bool se)
        {
            // Reads the EtherCAT file up to #ENDINIT_CMD#, dropping the three marker lines, and
            // counts each non-empty comma-separated field as one byte. With se false it only
            // advances addr; with se true it also writes each byte to File1.
            string writtenLine = string.Empty;
            sbyte s;
            string currentEthercatLine;
            StreamReader streamReader = null;
            
            System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();

            // Start of the EtherCAT block; addr - AddEthercat is its size, 0 when nothing is counted.
            AddEthercat = addr;
            try
            {
                // An empty name or NESSUNO in any case means no EtherCAT, so addr stays unchanged
                // and the block size is 0.
                if (string.IsNullOrEmpty(Param.EthercatProtocollName) || Param.EthercatProtocollName.ToUpper(CultureInfo.InvariantCulture) == "NESSUNO")
                    return;

                // Apre il file di configurazione eSO !!!
                streamReader = new StreamReader(Param.EthercatFile);

                do
                {
                    // If the file ends before #ENDINIT_CMD#, ReadLine returns null and Trim
                    // throws; the catch then closes the reader and rethrows, stopping the link.
                    currentEthercatLine = streamReader.ReadLine().Trim();
                    if (!(currentEthercatLine == "#SLAVES#"))
                    {
                        if (!(currentEthercatLine == "#ENDSLAVES#"))
                        {
                            if (!(currentEthercatLine == "#INIT_CMD#"))
                            {
                                if (currentEthercatLine == "#ENDINIT_CMD#")
                                {
                                    streamReader.Close();
                                    break;
                                }
                                lines.Add(currentEthercatLine);
                            }
                        }
                    }
                } while (true);

                string[] temp;

                for (int i = 0; i < lines.Count; i++)
                {
                    temp = lines[i].Split(',');

                    for (int i1 = 0; i1 < temp.Length; i1++)
                    {
                        if (temp[i1] != "")
                        {
                            addr++; // Get line, normalize in hex lenght
                            if (se)
                            {
                                // Each non-empty comma field is one hex byte (0x80 to 0xFF give
                                // negative sbytes); a field that is not hex throws and fails the link.
                                s = Convert.ToSByte(temp[i1].Replace("0x", ""), 16);
                                File1.Write(s);
                            }
                        }
                    }

                }
            }
            catch (Exception)
            {
                if (streamReader != null) streamReader.Close();
                throw;
            }
        }

        private void RiempiCan(BinaryWriter bw)
        {
            // Reset on each call so that a disabled protocol leaves addrcan at 0.
            addrcan = 0;
            if (string.IsNullOrEmpty(Param.CANOpenProtocollName) || Param.CANOpenProtocollName.ToUpper(CultureInfo.InvariantCulture) == "NESSUNO")
                return;

            _canopenMng.CompilerPath = CompilerPath;
            // addr is passed by reference, so the CAN manager moves the running address itself.
            // The same call is made with a null writer in the sizing pass and with File1 in the
            // writing pass.
            addrcan = _canopenMng.RiempiDatiCan(bw, Param.nNodi, ref addr);
        }

        private void CaricaCfg()
        {
            // Loads the CANopen configuration into the shared manager that RiempiCan later uses.
            _canopenMng.LoadCOPFile(Param.CanopenFile);
        }

        private short InStr(Int32 StartIdx,String src,String find)
        {
			if (StartIdx < 0)
				StartIdx = 0;

			int result = src.IndexOf(find, StartIdx);

			if(result == -1)
				return -1;
			else
				return (short)(result + 1);						
        }

        private sbyte RitValModo(short i,short j)
        {
            /* Restituisce il valore valore del mode del pdo            *
             *  i = nodo
             *  j = puntatore pdo
             */
            short val = 0;
            if (_canopenMng.Nodi[i].Pdo[j].MODO.ToUpper(CultureInfo.InvariantCulture) == "MANUAL")
            {
                if (_canopenMng.Nodi[i].Pdo[j].TYPO.ToUpper(CultureInfo.InvariantCulture) == "RX")
                    val = 0x50;
                else
                    val = 0x60;
            }

            if (_canopenMng.Nodi[i].Pdo[j].MODO.ToUpper(CultureInfo.InvariantCulture) == "AXI")
            {
                val =0x40;
                val += _canopenMng.Nodi[i].Pdo[j].BYTE;
            }

            if (_canopenMng.Nodi[i].Pdo[j].MODO.ToUpper(CultureInfo.InvariantCulture) == "FAST") 
            {
                if (_canopenMng.Nodi[i].Pdo[j].TYPO.ToUpper(CultureInfo.InvariantCulture) == "TX")
                    val =0x00;
                else
                {
                    val = 0x20;
                    val += _canopenMng.Nodi[i].Pdo[j].BYTE;
                }
            }

            if (_canopenMng.Nodi[i].Pdo[j].MODO.ToUpper(CultureInfo.InvariantCulture) == "SLOW") 
            {
                if (_canopenMng.Nodi[i].Pdo[j].TYPO.ToUpper(CultureInfo.InvariantCulture) == "TX")
                    val = 0x10;
                else
                {
                    val = 0x30;
                    val += _canopenMng.Nodi[i].Pdo[j].BYTE;
                }
            }

            return (sbyte) val;
        }


        private void DividiByte(Int32 Valo)
        {
            // For example, 0x00010203 gives byte1 3, byte2 2, byte3 1 and byte4 0 on little-endian
            // hosts.
            byte[] temp = System.BitConverter.GetBytes(Valo);
            byte4 = temp[3];
            byte3 = temp[2];
            byte2 = temp[1];
            byte1 = temp[0];
        }

        private void InitStruct()
        {
            
            // Each run gets ten new StructPag objects, so no page values carry over from an
            // earlier Compila. pscan is not replaced; TabellaFlash resets its fields instead.
            if (Param.TipoScheda == 1 || Param.TipoScheda == 0) // se Standalone
            {
                addr = 0;
            }
            else
            {
                addr = 512;
            }

            for (int i = 0; i < pspag.Length; i++)
            {
                pspag[i] = new StructPag();
            }
        }
    }
}
