/*
 * Builds a .bin image from the compiler outputs listed in list.cmd, then calls
 * Bin2Srec.CreateSrec. Compila runs a fixed sequence. It resets the page table, sizes the header
 * table and counts the CAN and EtherCAT bytes. It then rewrites mem.cfg with a shifted code start,
 * reads each segment's address range from its .cod file and assigns file offsets. Last, CreaBin
 * writes the header, the bus data and the code bytes. The field addr is a running byte offset
 * carried through every stage, so offsets come out right only in that order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Velrazo.Protocolls.HW.CANOpen;

namespace VTBBuilder.BinBuilding
{
    public class Build
    {
        /// <summary>
        /// CANopen configuration loaded by CaricaCfg and read by RiempiCan and RitValModo; one
        /// instance serves every Compila call on this object.
        /// </summary>
        private Velrazo.Protocolls.HW.CANOpen.CANOpenManager _canopenMng;
        private string CompilerPath;
        private string VTBSysPath;
        /// <summary>
        /// Page entries indexed by slot: index 0 is never written to the file, pagina1 fills 1,
        /// pagina0 fills 2, and other programs fill their number plus one, so ten slots hold
        /// program numbers up to 8.
        /// </summary>
        private StructPag[] pspag ;
        /// <summary>
        /// Entry for the taskplc code; it is written first in the header but placed after page 1 in
        /// the code area by AggiornaPuntatori.
        /// </summary>
        private StructPag pscan;
        private const int MAX_VAR = 600;
        /// <summary>
        /// Set by CambiaCfg when the code start would be odd; CreaBin then writes one zero byte so
        /// the code begins at the even address written to mem.cfg.
        /// </summary>
        private bool dispari ;
        /// <summary>
        /// Offset where EtherCAT data begins, recorded on each RiempiEthercat pass that finds a
        /// configured protocol.
        /// </summary>
        private int AddEthercat;
        private int vall ;
        private int templ;
        /// <summary>
        /// Byte count returned by the CANopen manager, or zero when no CAN protocol is set;
        /// CambiaCfg adds it to the code start.
        /// </summary>
        private int addrcan;
        private Stream Fst ;
        private BinaryWriter File1 ;
        /// <summary>
        /// Running byte offset in the output file: it starts at 0 or 512, grows by the header, CAN,
        /// EtherCAT and padding sizes, and then by each code block in AggiornaPuntatori.
        /// </summary>
        private int addr ;
        private int lheader ;
        /// <summary>
        /// byte1 to byte4 hold the result of the last DividiByte; each call overwrites them, so
        /// they must be written before the next call.
        /// </summary>
        private byte byte1 ;
        private byte byte2 ;
        private byte byte3 ;
        private byte byte4;
        private ParamBuild Param ;
        private Bin2Srec MyBin2Srec;

        public Build()
        {
            _canopenMng = new CANOpenManager();
            // The ten slots stay null until InitStruct fills them, so Compila must run before any
            // other method touches pspag.
            pspag = new StructPag[10];
            pscan = new StructPag();
        }

        private void CreaBin()
        {
            // VTBSysPath is overwritten with the destination folder here; CambiaCfg read the
            // memory template through its earlier value, so CreaBin has to run after CambiaCfg.
            VTBSysPath = BuilderUtils.NormalizzaPath(Param.DestinationPath);
            // Create the file.
            Fst = File.Create(VTBSysPath + Param.NameProgPxp + ".bin");
            File1 = new BinaryWriter(Fst);

            // Each header entry is the 1-byte ID followed by Punta, nbyte, Dest, Init and Task as
            // 4-byte values, the 21 bytes TabellaFlash reserves per entry.
            File1.Write(pscan.ID);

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


            // Pages 1 to ContaPag+1 follow the CAN entry; with ContaPag = 3 that writes pages 1 to
            // 4, the same entries TabellaFlash counted.
            for (int i = 1; i <= (Param.ContaPag + 1); i++)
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


            // Marker byte followed by two 4-byte values, the 9 bytes TabellaFlash reserves for
            // this block.
            File1.Write(Convert.ToByte(33));


            // vall is 3072 for board type 2. On other boards it starts at 0 on each call, not from
            // an earlier call's value.
            if (Param.TipoScheda == 2)
            {  //CAN
                vall = 3072;
            }
            else
            {
                vall = 0;
            }
            this.templ = Param.MemBl;
            this.templ*= this.Param.MemProg;
            this.templ*= 256;
            // With templ = MemBl * MemProg * 256: for board 2 with MemBl 2 and MemProg 4, templ is
            // 2048 and vall is 3072*1024 - 2048 = 3143680; on other boards vall is -templ, written
            // as its two's-complement bytes.
            this.vall = this.vall*1024 - this.templ;
            DividiByte(this.vall);
            File1.Write(byte1);
            File1.Write(byte2);
            File1.Write(byte3);
            File1.Write(byte4);
            DividiByte(this.templ);
            File1.Write(byte1);
            File1.Write(byte2);
            File1.Write(byte3);
            File1.Write(byte4);



            // Marker plus a 4-byte value, 5 bytes; Tau is scaled by 1000 before it is split.
            File1.Write(Convert.ToByte(40));
            DividiByte(Param.Tau * 1000);
            File1.Write(byte1);
            File1.Write(byte2);
            File1.Write(byte3);
            File1.Write(byte4);

            File1.Write(Convert.ToByte(43));
            DividiByte(Param.TLuce);
            File1.Write(byte1);
            File1.Write(byte2);
            File1.Write(byte3);
            File1.Write(byte4);

            // Only the two low bytes of TauTime follow this marker, then byte 10, giving the 3 + 1
            // bytes TabellaFlash counts at the end of the table.
            File1.Write(Convert.ToByte(44));
            DividiByte(Param.TauTime);
            File1.Write(byte1);
            File1.Write(byte2);
            File1.Write(Convert.ToByte(10));

            // Second pass over the bus data, now writing it; the CAN and EtherCAT inputs must
            // still give the byte counts measured during sizing, or the Punta values already in
            // the header no longer point at the code.
            RiempiCan(File1);
            RiempiEthercat(true);

            //fine tabella 

            if (dispari)
            {
                //scrivo l'ultimo byte per fare il pari
                File1.Write(Convert.ToByte(0));
            }
            // The first line of list.cmd is skipped. Each later line needs at least two
            // space-separated fields, since h[1] is read unchecked, and entries whose second field
            // is DLF stay out of the image.
            StreamReader f = new StreamReader(CompilerPath + "list.cmd");
            string line = f.ReadLine();
            string appo;
            while (true)
            {
                line = f.ReadLine();
                if (line == null)
                    break;
                Char[] key = { ' ' };
                string[] h = line.Split(key);
                if (h[1] != "DLF")
                {
                    appo = h[0];
                    // Code files are appended in list.cmd order, and the Punta values from
                    // AggiornaPuntatori only describe the file when that order is pagina1,
                    // taskplc, pagina0, then the remaining pages.
                    RiempiCodice(CompilerPath + appo + ".cod");
                }
            }

            File1.Flush();
            File1.Close();
            f.Close();
        }

        /// <summary>
        /// Copies one .cod hex dump into the open writer. Six header lines are skipped, then every
        /// non-empty space-separated token up to the line Simboli or end of file is parsed as one
        /// hex byte. A token above FF makes Convert.ToByte throw.
        /// </summary>
        private void RiempiCodice(String nomefile)
        {
            String linea = string.Empty;
            int cont = 0;
            string appo;
            byte cost;

            StreamReader f = new StreamReader(nomefile);

            appo = f.ReadLine();
            appo = f.ReadLine();
            appo = f.ReadLine();
            appo = f.ReadLine();
            appo = f.ReadLine();
            appo = f.ReadLine();

            while (true)
            {
                appo = f.ReadLine();
                if (appo == null || appo == "Simboli")
                    break;
                Char[] key = { ' ' };
                string[] grung = appo.Split(key);
                for (int i = 0; i < grung.Length; i++)
                {
                    if (grung[i] != "")
                    {
                        cost = Convert.ToByte(grung[i], 16);
                        File1.Write(cost);
                        if (cont >= 16)
                        {
                            linea = (grung[i] + " ");
                            cont = 1;
                        }
                        else
                        {
                            linea = (linea + grung[i] + " ");
                            cont++;
                        }
                    }
                }

            }
            f.Close();
        }



        /// <summary>
        /// Returns false when Provider is null or gives no memory file name for TipoScheda, before
        /// mem.cfg is touched. Failures in later steps, such as a missing file, propagate as
        /// exceptions unless LeggiCod swallows them.
        /// </summary>
        public bool Compila(ParamBuild Ps)
        {

            Param = Ps;
            // Reset on each call so a padding byte from an earlier build is not carried over.
            dispari = false;
            VTBSysPath = BuilderUtils.NormalizzaPath(Param.VTBSystemPath);
            CompilerPath = BuilderUtils.NormalizzaPath(Param.ApplicationPath);

            MyBin2Srec = new Bin2Srec(Ps);

            InitStruct();
            // The CANopen file is loaded only when the protocol name is CANOPEN in any letter
            // case; any other name except NESSUNO still reaches RiempiCan.
            if (!string.IsNullOrEmpty(Param.NomeProtCan))
            {
                if (this.Param.NomeProtCan.ToUpper() == "CANOPEN")
                {
                    this.CaricaCfg();
                }
            }

            if (Param.Provider == null)
                return false;
            string memfname = Param.Provider.GetTargetMemFilename(Param.TipoScheda);
            if (string.IsNullOrEmpty(memfname))
                return false;
            // Overwrites any old mem.cfg; CambiaCfg later rewrites it again from the same
            // template.
            File.Copy(VTBSysPath + memfname, CompilerPath + "mem.cfg", true);
            // TabellaFlash resets addr to the base and adds the header size; the two sizing passes
            // then add the CAN and EtherCAT counts, and CambiaCfg needs lheader and addrcan from
            // these steps.
            TabellaFlash();

            // subito prima della scrittura effettiva sul file, riempi il bus della memoria....
            RiempiCan(null);//riempi il campo del CAN
            RiempiEthercat(false);// riempe il campo dell'ethercat senza scrivere su risultato
            CambiaCfg();
            // Fills Dest, nbyte, Init and Task, which AggiornaPuntatori needs to lay out the code
            // offsets.
            LeggiCod();
            AggiornaPuntatori();
            CreaBin();

            // crea file srec
            MyBin2Srec.CreateSrec();

            return true;

        }

        /// <summary>
        /// Gives each code block its offset by walking addr, which already points past the header,
        /// bus data and any padding byte. Example: addr 200, page 1 of 256 bytes and taskplc of 64
        /// bytes give page 1 Punta 200, CAN Punta 456 and page 2 Punta 520.
        /// </summary>
        private void AggiornaPuntatori()
        {
            pspag[1].Punta = addr;
            addr += pspag[1].nbyte;


            pscan.Punta = addr;
            addr += pscan.nbyte;

            for (int i = 2; i <= (Param.ContaPag + 1); i++)
            {
                pspag[i].Punta = addr;
                addr += pspag[i].nbyte;
            }
        }

        /// <summary>
        /// Reads list.cmd after its first line and routes each entry's .cod file by its first
        /// field. In the default branch any exception, such as a failed number parse or an
        /// unreadable file, is swallowed and the entry is skipped.
        /// </summary>
        private void LeggiCod()
        {
            //cerco il file taskplc.cod
            pspag[0].nbyte = 0;
            string appo, appo2;
            StreamReader f = new StreamReader(CompilerPath + "list.cmd");
            appo = f.ReadLine();
            while (true)
            {
                appo = f.ReadLine();
                if (appo == null)
                    break;
                appo2 = appo.Split(' ')[0];
                switch (appo2)
                {
                    case "taskplc":
                        RiempiStructCan(CompilerPath + appo2 + ".cod");
                        break;
                    case "pagina0":
                        RiempiStruct(CompilerPath + appo2 + ".cod", 2);
                        break;
                    case "pagina1":
                        RiempiStruct(CompilerPath + appo2 + ".cod", 1);
                        break;
                    default:

                        // Example: a name whose text from the seventh character on is 3 fills
                        // pspag[4]. A value of 99 is saved whole as ProgDLF.bin and gets no header
                        // entry. Numbers above 8 fall outside the ten slots, throw, and are
                        // skipped by the catch.
                        String nome = appo2.Remove(0, 6); //tolgo la parola prog
                        try
                        {
                            if (Int16.Parse(nome) != 99)
                                RiempiStruct(CompilerPath + appo2 + ".cod", (Int16)(Int16.Parse(nome) + 1));
                            else
                            {
                                // faccio l'aggiornamento della DLF
                                CodFileManager codFileMng = new CodFileManager();
                                codFileMng.Load(CompilerPath + appo2 + ".cod");

                                codFileMng.SaveToBin(CompilerPath + "ProgDLF.bin");
                            }
                        }
                        catch
                        {
                        };


                        break;

                }


            }
            f.Close();
        }

        /// <summary>
        /// Reads the .cod header. The third line holds the start and end addresses in hex as fields
        /// 1 and 2, the fifth line holds Init and the sixth holds Task in field 1. nbyte counts the
        /// range inclusively: Dest 0x100 and end 0x1FF give 256 bytes.
        /// </summary>
        private void RiempiStruct(String nomefile, Int16 ind)
        {
            //		 mi devo ricordare che ha a che fare con 3 tipi di pagine
            StreamReader f = new StreamReader(nomefile);
            String appo;
            f.ReadLine();
            f.ReadLine();
            appo = f.ReadLine();

            Char[] key = { ' ' };
            string[] grung = BuilderExtension.Split (appo, key , true);
            pspag[ind].Dest = Convert.ToInt32(grung[1], 16);
            pspag[ind].nbyte = Convert.ToInt32(grung[2], 16);
            pspag[ind].nbyte = pspag[ind].nbyte - pspag[ind].Dest + 1;



            f.ReadLine();
            appo = f.ReadLine();
            grung = BuilderExtension.Split(appo, key, true);
            pspag[ind].Init = Convert.ToInt32(grung[1], 16);

            appo = f.ReadLine();
            grung = BuilderExtension.Split(appo, key, true);
            pspag[ind].Task = Convert.ToInt32(grung[1], 16);
            f.Close();
        }

        /// <summary>
        /// Same layout as RiempiStruct, filling pscan from the taskplc file.
        /// </summary>
        private void RiempiStructCan(String nomefile)
        {
            //		 mi devo ricordare che ha a che fare con 3 tipi di pagine
            StreamReader f = new StreamReader(nomefile);
            String appo;
            f.ReadLine();
            f.ReadLine();
            appo = f.ReadLine();

            Char[] key = { ' ' };
            string[] grung = BuilderExtension.Split(appo, key, true);
            pscan.Dest = Convert.ToInt32(grung[1], 16);
            pscan.nbyte = Convert.ToInt32(grung[2], 16);
            pscan.nbyte = pscan.nbyte - pscan.Dest + 1;



            f.ReadLine();
            appo = f.ReadLine();
            grung = BuilderExtension.Split(appo, key, true);
            pscan.Init = Convert.ToInt32(grung[1], 16);

            appo = f.ReadLine();
            grung = BuilderExtension.Split(appo, key, true);
            pscan.Task = Convert.ToInt32(grung[1], 16);
            f.Close();
        }

        /// <summary>
        /// For board 2 the template goes to mem.cfg without its first line. Otherwise the first
        /// line is dropped too, and the second line is read as tab-separated, with start and end
        /// addresses separated by a space in its second field. That line is replaced by a CODE line
        /// whose start moves past the header and CAN data.
        /// </summary>
        private void CambiaCfg()
        {
            string linea, app2, app3;
            int k;
            StreamReader f;
            StreamWriter f1;
            string memfname = Param.Provider.GetTargetMemFilename(Param.TipoScheda);
            f = new StreamReader(VTBSysPath + memfname);
            if (Param.TipoScheda == 2)
            {  //VTB33CAN
                f1 = new StreamWriter(CompilerPath + "mem.cfg");
                linea = f.ReadLine();
                linea = f.ReadLine();
                while (true)
                {
                    if (linea == null)
                        break;
                    f1.WriteLine(linea);
                    linea = f.ReadLine();
                }

                f.Close();
                f1.Flush();
                f1.Close();
                return;
            }
            f1 = new StreamWriter(CompilerPath + "mem.cfg");
            linea = f.ReadLine();
            String[] app = (f.ReadLine()).Split('\t');
            // ora si gestisce le informazioni
            String[] app4 = app[1].Split(' ');
            app4[0] = app4[0].Replace("0x", "");
            app4[1] = app4[1].Replace("0x", "");
            app3 = app4[1];

            // ottiene il primo indirizzo di memoria libera
            linea = app4[0];

            // Example: start 0x1000, lheader 128 and addrcan 5 give 4229, which is odd, so it
            // becomes 4230 and the line reads CODE    0x00001086 plus the original end. addr also
            // moves up one so the file layout matches.
            k = Convert.ToInt32(app4[0], 16);

            // aggiunge i campi del file sorgente.
            k = k + lheader + addrcan;
            // se k è dispari lo aumento di 1
            if ((k / 2) * 2 != k)
            {
                dispari = true;
                addr++;
                k++;
            }

            app2 = string.Format("{0:X08}", k);
            linea = ("CODE    0x" + app2 + " 0x" + app3);
            do
            {
                f1.WriteLine(linea);
                linea = f.ReadLine();
            } while (linea != null);
            f.Close();

            f1.Flush();
            f1.Close();

        }

        /// <summary>
        /// Sizes the header only. Each entry takes 21 bytes: a 1-byte ID plus five 4-byte fields.
        /// The CAN entry and pages 1 and 2 always get an entry. With ContaPag = 3, this gives 21*5
        /// + 9 + 5 + 5 + 3 + 1 = 128 bytes, plus 512 on boards other than 0 and 1.
        /// </summary>
        private void TabellaFlash()
        {
            Int16 z = 0;
            if (Param.TipoScheda == 1 || Param.TipoScheda == 0)
                addr = 0;
            else
                addr = 512;
            pscan.ID = 21;
            pscan.Punta = 0;
            pscan.nbyte = 0;
            pscan.Dest = 0;
            pscan.Init = 0;
            pscan.Task = 0;
            addr += 21;

            pspag[1].ID = 18;
            pspag[1].Punta = 0;
            pspag[1].nbyte = 0;
            pspag[1].Dest = 0;
            pspag[1].Init = 0;
            pspag[1].Task = 0;
            addr += 21;

            pspag[2].ID = 22;
            pspag[2].Punta = 0;
            pspag[2].nbyte = 0;
            pspag[2].Dest = 0;
            pspag[2].Init = 0;
            pspag[2].Task = 0;
            addr += 21;

            for (z = 3; z <= Param.ContaPag + 1; z++)
            {
                pspag[z].ID = 20;
                pspag[z].Punta = 0;
                pspag[z].nbyte = 0;
                pspag[z].Dest = 0;
                pspag[z].Init = 0;
                pspag[z].Task = 0;

                addr += 21;
            }
            addr += 9;		// i 5 byte e finale per le memorie di stastica
            addr += 5;
            addr += 5;

            addr += 3;		// 2 byte per il numero di richieste di interruzioni	
            addr++;			// FF termina la tabella delle flash

            // Only boards 0 and 1 store the header size here; on other boards lheader is left as
            // it was.
            if (Param.TipoScheda == 1 || Param.TipoScheda == 0)
                lheader = addr;
        }

        /// <summary>
        /// With se false, only counts the EtherCAT bytes to advance addr. With se true, it also
        /// writes them. It reads lines up to #ENDINIT_CMD#, skipping the section markers. Each
        /// comma-separated hex value is one byte. Any exception closes the file and is passed on.
        /// </summary>
        private void RiempiEthercat(bool se)
        {
            sbyte b;
            string appo;
            StreamReader f = null;
            try
            {
                if (string.IsNullOrEmpty(Param.NomeProtEth) || Param.NomeProtEth.ToUpper() == "NESSUNO")
                {
                    return;
                }
                // AddEthercat is set only after the early return, so with no EtherCAT protocol it
                // keeps its earlier value.
                f = new StreamReader(Param.FileNameEth);
                AddEthercat = addr;
                System.Collections.Generic.List<string> res = new System.Collections.Generic.List<string>();
                while (true)
                {
                    // Without an #ENDINIT_CMD# line, ReadLine returns null at end of file and Trim
                    // throws, which the catch turns into closing the file and rethrowing.
                    appo = f.ReadLine().Trim();
                    if (appo == "#SLAVES#")
                        continue;
                    if (appo == "#ENDSLAVES#")
                        continue;
                    if (appo == "#INIT_CMD#")
                        continue;
                    if (appo == "#ENDINIT_CMD#")
                    {
                        f.Close();
                        break;
                    }
                    res.Add(appo);
                }
                for (int js = 0; js < res.Count; js++)
                {
                    string[] parts = res[js].Split(',');
                    for (int i = 0; i < parts.Length; i++)
                    {
                        string item = parts[i].Trim();
                        if (item != "")
                        {
                            string appox = item.Replace("0x", "");
                            addr++;
                            if (se)
                            {
                                // Base-16 ToSByte reads 80 to FF as negative values, so FF becomes
                                // -1 and is still written as the single byte 0xFF. Hex is parsed
                                // only when se is true, so a bad value passes the sizing pass and
                                // throws on the writing pass.
                                b = Convert.ToSByte(appox, 16);
                                File1.Write(b);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                if (f != null)
                {
                    f.Close();
                }
                throw;
            }
        }

        /// <summary>
        /// addrcan is reset first so a build without CAN adds nothing to the code start. Compila
        /// calls this with null before the file exists, and CreaBin calls it again with the writer;
        /// addr goes by reference so the manager can move the shared offset.
        /// </summary>
        private void RiempiCan(BinaryWriter bw)
        {
            addrcan = 0;
            if (string.IsNullOrEmpty(Param.NomeProtCan) || Param.NomeProtCan.ToUpper() == "NESSUNO")
            {
                return;
            }
            addrcan = _canopenMng.RiempiDatiCan(bw, Param.nNodi, ref addr);
        }

        private void CaricaCfg()
        {
            _canopenMng.LoadCOPFile(Param.FileNameCop);
        }

        /// <summary>
        /// Returns a 1-based position, or -1 when find is absent; a negative start is treated as 0.
        /// Example: InStr(0, "abc", "c") gives 3. Positions above Int16.MaxValue wrap on the cast.
        /// </summary>
        private Int16 InStr(int StartIdx, String src, String find)
        {
            if (StartIdx < 0)
                StartIdx = 0;
            int res = src.IndexOf(find, StartIdx);
            if (res == -1)
            {
                return -1;
            }
            return (Int16)(res + 1);
        }
        /// <summary>
        /// Builds a one-byte mode code for Nodi[i].Pdo[j], comparing MODO and TYPO in any case.
        /// MANUAL gives 0x50 for RX, else 0x60. AXI gives 0x40 plus BYTE. FAST and SLOW give 0x00
        /// and 0x10 for TX, else 0x20 or 0x30 plus BYTE. Example: SLOW, RX, BYTE 4 gives 0x34; an
        /// unknown MODO gives 0.
        /// </summary>
        private SByte RitValModo(Int16 i, Int16 j)
        {
            Int16 ris = 0;
            if (_canopenMng.Nodi[i].Pdo[j].MODO.ToUpper() == "MANUAL")
            {
                if (_canopenMng.Nodi[i].Pdo[j].TYPO.ToUpper() == "RX")
                    ris = 0x50;
                else ris = 0x60;
            }

            if (_canopenMng.Nodi[i].Pdo[j].MODO.ToUpper() == "AXI")
            {
                ris = 0x40;
                ris += (short)(_canopenMng.Nodi[i].Pdo[j].BYTE);
            }
            if (_canopenMng.Nodi[i].Pdo[j].MODO.ToUpper() == "FAST")
            {
                if (_canopenMng.Nodi[i].Pdo[j].TYPO.ToUpper() == "TX")
                    ris = 0x00;
                else
                {
                    ris = 0x20;
                    ris += (short)(_canopenMng.Nodi[i].Pdo[j].BYTE);
                }
            }

            if (_canopenMng.Nodi[i].Pdo[j].MODO.ToUpper() == "SLOW")
            {
                if (_canopenMng.Nodi[i].Pdo[j].TYPO.ToUpper() == "TX")
                    ris = 0x10;
                else
                {
                    ris = 0x30;
                    ris += (short)(_canopenMng.Nodi[i].Pdo[j].BYTE);
                }
            }
            return (SByte)ris;
        }
        /// <summary>
        /// byte1 gets the first byte from BitConverter.GetBytes, the least significant one on
        /// little-endian hosts; for example 2048 splits into 00 08 00 00.
        /// </summary>
        private void DividiByte(int Valo)
        {
            byte[] d1 = BitConverter.GetBytes(Valo);
            this.byte4 = d1[3];
            this.byte3 = d1[2];
            this.byte2 = d1[1];
            this.byte1 = d1[0];
        }
        /// <summary>
        /// Sets the base offset, 512 on boards other than 0 and 1, and puts a fresh StructPag in
        /// every slot so values from an earlier Compila do not remain; pscan is kept, and
        /// TabellaFlash resets its fields.
        /// </summary>
        private void InitStruct()
        {
            if (Param.TipoScheda == 1 || Param.TipoScheda == 0)
                addr = 0;
            else
                addr = 512;
            for (int i = 0; i < this.pspag.Length; i++)
            {
                pspag[i] = new StructPag();
            }
        }
    }
}
