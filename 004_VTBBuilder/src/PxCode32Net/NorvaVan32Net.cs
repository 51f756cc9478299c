/*
 * Links a project's compiled modules into loadable code. Scanner reads mem.cfg for the region
 * start addresses and then walks list.cmd. Each listed .OBJ module is assembled by compila_modulo
 * at the current code address, and that address advances from one module to the next.
 * compila_modulo writes bytes into the static codice buffer through the asm_* helpers and resolves
 * the branches logged in JP.$$$. For each module it writes a listing (.$$$), an error file (.err),
 * unresolved labels (.ext), a hex dump (.COD) and an S-record file. A final pass reads each .ext
 * file and patches jump addresses into the text of the matching .COD dump. Most state lives in
 * public static fields, so the passes depend on running in this order, one build at a time.
 */
#region Using
using System;

using VTB2.Utils;
using Velrazo.Protocolls;
using System.IO;
using VTBBuilder.BinBuilding;


#endregion

namespace VTBBuilder.PxCode32Net
{
    public class NorvaVan32Net
    {
        #region Variabili
        /// <summary>
        /// Version text written at the top of every module listing.
        /// </summary>
        public static string versione = "PXCODNET32 v. 1.0.0.00";

        /// <summary>
        /// fc is reused for mem.cfg and then twice for list.cmd; notfound reads each module's .ext
        /// file in the last pass.
        /// </summary>
        private StreamReader fc;                        //File Configurazione
        private StreamReader f;                         //Generico
        private StreamReader notfound;                  //Ext e Brk
        private StreamReader jpR;

        /// <summary>
        /// Writers opened per module by compila_modulo and closed before it returns; t is reopened
        /// afterwards for the .COD and .srec outputs, and fstr only for a STRING block.
        /// </summary>
        public static StreamWriter lb;					//bit
        public static StreamWriter jp;					//jump r206
        public static StreamWriter global;				//global
        public static StreamWriter ferr;                //Errori
        public static StreamWriter notfoundW;           //Errori
        public static StreamWriter fstr;				//stringhe
        public static StreamWriter fbp;				    //brk point
        public static StreamWriter t;					//output modulo

        /// <summary>
        /// Scratch strings for the current line, label and keyword, overwritten by both Scanner and
        /// compila_modulo.
        /// </summary>
        public static string dati;
        public static string label;						//var
        public static string cmd;						//istruzione

        /// <summary>
        /// Image of the module being assembled, indexed by pc. The buffer is reused for every
        /// module without being cleared, so bytes past a module's pc can still hold an earlier
        /// module's data.
        /// </summary>
        public static sbyte[] codice = new sbyte[1048676];
        private sbyte flag_orc;
        private sbyte flag_push_push;

        public static sbyte flag_push;
        public static sbyte flag_cv;					//dump print anche in file .$$$ c/volanti
        public static sbyte fglobal;					//per stampare le var globali
        public static sbyte expr_float;					//operazioni con float
        private sbyte stringhe;							//automa stringhe
        public static short cerr;						//Numero de errori
        public static short labela;						//label
        public static short labelb;						//label
        public static short errore;
        public static short k;	//contatori generici
        public static int j;
        /// <summary>
        /// Maximum code bytes per module (1 MiB). Reaching it raises error 4 and stops that module;
        /// a CODE start below it sets ngm13.
        /// </summary>
        private const int LEN_CODE = 0x100000; //1048576;
        /// <summary>
        /// Bytes emitted so far for the current module, and therefore the codice index of the next
        /// byte.
        /// </summary>
        public static int pc;
        /// <summary>
        /// Entry-point values checked after assembly; if either is still 0, one more error is
        /// counted.
        /// </summary>
        public static int task;
        public static int init;
        public static int ad_var;
        public static int ad_vsd;
        public static int ad_vcb;
        /// <summary>
        /// Absolute load address of the current module; Scanner advances it by the module's pc
        /// after ABS, ABL and DLF entries.
        /// </summary>
        public static int start;		//start_Code

        /// <summary>
        /// Region start addresses read from mem.cfg by Scanner.
        /// </summary>
        public static int START_CODE;
        public static int START_VSTATIC;
        public static int START_VSYS;

        private int cstr;

        /// <summary>
        /// Set from the CODE address: ngm13 when it is below LEN_CODE, ng29 when it is above
        /// 0x40000000.
        /// </summary>
        public static sbyte ngm13;
        public static sbyte ng29;

        #endregion


        public ParamBuild MyParam;

        private int phi;
        private int phic;
        /// <summary>
        /// Running checksum of the S-record line being written for the module.
        /// </summary>
        private ushort chk;
        /// <summary>
        /// Start addresses from mem.cfg: DATA and VCB seed ad_var and ad_vcb, and DLF relocates DLF
        /// modules.
        /// </summary>
        private int START_VCB;
        private int START_DATA;
        private int START_DLF;


        /// <summary>
        /// Runs the link in three passes and returns the summed error count of all compiled
        /// modules. It returns -1 when mem.cfg lacks a required region or when any exception
        /// occurs. The .ext patch pass must come last because it rewrites the .COD files produced
        /// by the compile pass.
        /// </summary>
        public short Scanner(ParamBuild Par)
        {
            short tot = 0;
            try
            {
                this.MyParam = Par;


                string nomefile_con_path, nome, lx;
                int i, si, aux, a;
                int n, p, m;
                string path = BuilderUtils.NormalizzaPath(MyParam.ApplicationPath);
                Cp.AppPath = path;

                string VTBPath = BuilderUtils.NormalizzaPath(MyParam.VTBSystemPath);

                // Reset on every run, because these static flags are only ever set to 1 below.
                ngm13 = 0;
                ng29 = 0;

                //Leggo la configurazione della memoria
                nomefile_con_path = path + "mem.cfg";
                fc = new StreamReader(nomefile_con_path);
                char[] TabChar = { ' ', '\t' };
                if (!ReferenceEquals(fc, null))
                {
                    tot = 0;

                    //Scorro tutto il file dati
                    while (true)
                    {
                        if ((dati = fc.ReadLine()) == null)
                        {
                            break;
                        }
                        // The first token names the region and the second is its address, parsed
                        // by Val: 0x-prefixed values are hex, others decimal.
                        string[] tokens = BuilderExtension.Split(dati, TabChar, true);
                        nome= tokens[0];
                        n = Val(tokens[1]);

                        // Each required region sets one bit (CODE 0x01, DATA 0x02, VCB 0x04,
                        // SYSTEM 0x08, STATIC 0x10); DLF is optional and sets none.
                        if (nome == "CODE")
                        {
                            tot |= 0x01;
                            START_CODE = n;
                            if (n < LEN_CODE) ngm13 = 1;
                            if (n > 0x40000000) ng29 = 1;
                        }
                        if (nome == "DLF")
                        {
                            START_DLF = n;
                        }
                        if (nome == "DATA")
                        {
                            tot |= 0x02;
                            START_DATA = n;
                        }
                        if (nome == "VCB")
                        {
                            tot |= 0x04;
                            START_VCB = n;
                        }
                        if (nome == "SYSTEM")
                        {
                            tot |= 0x08;
                            START_VSYS = n;
                        }
                        if (nome == "STATIC")
                        {
                            tot |= 0x10;
                            START_VSTATIC = n;
                        }
                    }
                    fc.Close();
                    // All five bits must be present. A mem.cfg without STATIC leaves tot at 0x0f
                    // and returns -1, while a repeated name just overwrites its address.
                    if (tot != 0x1f) return (-1);
                }
                else
                {
                    return -1;
                }

                //Give0 dimensione codice e dati
                nomefile_con_path = path + "list.cmd";
                // From here on tot is the running error count.
                tot = 0;

                phi = 512;
                phic = 1024;

                fc = new StreamReader(nomefile_con_path);
                // Creating global.$$$ truncates it once per build, since compila_modulo opens it
                // in append mode for every module.
                lb = new StreamWriter(path + "global.$$$");
                lb.Flush();
                lb.Close();
                if (!ReferenceEquals(fc, null))
                {
                    dati = fc.ReadLine();	//Salto la prima stringa modulo path
                    // Addresses start at the mem.cfg regions; ad_vsd stays 0 until a COD entry
                    // sets it.
                    start = START_CODE;
                    ad_var = START_DATA;
                    ad_vcb = START_VCB;
                    ad_vsd = 0;

                    //LEGGO I NOMI DEI FILE
                    while (true)
                    {
                        fglobal = 0;
                        if ((dati = fc.ReadLine()) == null) break;
                        //Leggo il nome del file ed il tipo di ABS,DLF, OVL
                        string[] tokens =dati.Split(new char[] { ' ' });
                        nome = tokens[0];
                        cmd = tokens[1];

                        lx = nome + ".COD";
                        nomefile_con_path = path + lx;

                        lx = nomefile_con_path;

                        nome = nome + ".OBJ";
                        nomefile_con_path = path + nome;
                        nome = nomefile_con_path;

                        //Rutine ABS, ABL, OVL, DLF
                        if (cmd == "ABS")
                        {
                            // ABS compiles with fglobal set and then advances start by the module
                            // size; for example, start 0x10000 plus pc 0x400 gives 0x10400 for the
                            // next module.
                            fglobal = 1;
                            compila_modulo(nome);
                            tot += cerr;
                            start += pc;
                        }
                        // Same placement as ABS, but fglobal stays 0.
                        if (cmd == "ABL")
                        {
                            compila_modulo(nome);
                            tot += cerr;
                            start += pc;
                        }
                        // OVL leaves start unchanged, so the next module is placed at the same
                        // address.
                        if (cmd == "OVL")
                        {
                            compila_modulo(nome);
                            tot += cerr;
                        }
                        if (cmd == "DLF")
                        {
                            // DLF moves start and START_CODE to the DLF region before compiling,
                            // and later modules continue after it.
                            fglobal = 1;
                            start = START_DLF;
                            START_CODE = START_DLF;
                            compila_modulo(nome);
                            tot += cerr;
                            start += pc;
                        }
                        //Ristart_DLFcon tutti i .COD di ogni file
                        {
                            // A COD entry compiles nothing; it only reads an existing .COD file to
                            // take its data and VSD addresses.
                            if (cmd == "COD")
                            {
                                f = new StreamReader(lx);
                                while (true)
                                {
                                    if ((dati = f.ReadLine()) == null) break;
                                    string[] tokensCod = dati.Split(new char[] { ' ' });
                                    // The keyword of each .COD line selects the Dati and VSD
                                    // branches below.
                                    cmd = tokensCod[0];
                                    n = Val(tokensCod[1]);
                                    p = tokensCod.Length > 2 ? Val(tokensCod[2]) : 0;
                                    m = tokensCod.Length > 3 ? Val(tokensCod[3]) : 0;

                                    //Start dati e il start di ogni file 3 istruzioni
                                    if (cmd == "Dati")
                                    {
                                        // The next data address is the hex value in the third
                                        // token plus one, rounded up to a multiple of 4: both
                                        // 0x1000 and 0x1003 become 0x1004.
                                        ad_var = Convert.ToInt32(tokensCod[2], 16) + 1;
                                        while ((ad_var & 3) != 0) ad_var++;
                                    }
                                    if (cmd == "VSD")
                                    {
                                        // ad_vsd takes the second token as hex.
                                        ad_vsd = Convert.ToInt32(tokensCod[1], 16);
                                    }
                                }
                                f.Close();
                            }
                        }
                    }
                    fc.Close();
                }
                else
                {
                    return -1;
                }

                //CALCOLO FLESSIBiliTA TRA MODULI ************************************************************************
                fc = new StreamReader(path + "list.cmd");
                dati = fc.ReadLine();
                while (true)
                {
                    if ((dati = fc.ReadLine()) == null) break;
                    string[] tokens = dati.Split(new char[] { ' ' });
                    nome = tokens[0];
                    cmd = tokens[1];

                    //Creo il nome del file ext
                    lx = nome + ".COD";
                    nomefile_con_path = path + lx;
                    lx = nomefile_con_path;

                    nome = nome + ".ext";
                    nomefile_con_path = path + nome;
                    nome = nomefile_con_path;

                    notfound = new StreamReader(nome);
                    if (!ReferenceEquals(notfound, null))
                    {
                        while (true)
                        {
                            if ((nomefile_con_path = notfound.ReadLine()) == null) break;
                            tokens = nomefile_con_path.Split(new char[] { ' ' });

                            //Ho una label buscata
                            if (tokens.Length == 4)
                            {
                                // An entry written as "JMP <label> <offset> ****" plus tabs splits
                                // into exactly four tokens, while the blank line left by its
                                // leading CRLF gives one token and is skipped.
                                cmd = tokens[0];
                                label = tokens[1];
                                //Prendo l'indice dell'istruzione in cui c'e' la label da chiamare
                                aux = Val(tokens[2]);
                                //Start Codice Start_Vsdo lo length Modulo
                                FileStream dat = new FileStream(lx, FileMode.Open, FileAccess.ReadWrite);
                                // Reads the .COD header byte by byte up to the Task line, keeping
                                // the Codice start address, which leaves the stream at the first
                                // dump line.
                                while (true)
                                {
                                    if ((dati = ReadLine(dat)) == null) break;
                                    tokens = dati.Split(new char[] { ' ' });
                                    // Lines with fewer than four tokens, such as "Errori N", are
                                    // skipped; the padded Dati, Init and Task lines split into at
                                    // least four because of their repeated spaces.
                                    if (tokens.Length >= 4)
                                    {
                                        nomefile_con_path = tokens[0];
                                        // A Modulo line is skipped regardless of case or token
                                        // count.
                                        if (string.Compare(nomefile_con_path, "Modulo", true) != 0)
                                        {
                                            n = Val(tokens[1]);
                                            p = Val(tokens[2]);
                                            m = Val(tokens[3]);

                                            if (nomefile_con_path == "Codice") start = Convert.ToInt32(tokens[1], 16);
                                            if (nomefile_con_path == "Task") break;
                                        }
                                    }
                                }

                                //Label non trovata nel codice
                                i = Cp.cerca_label(label, path);

                                // A -1 result is reported in the module's .err file, which is the
                                // .ext path with its last three characters replaced. The .COD file
                                // is then rewritten as a header-only stub with Errori 1, and the
                                // rest of this .ext file is abandoned.
                                if (i == -1)
                                {
                                    string st = nome;
                                    //per togliere il .ext
                                    j = st.Length;
                                    ferr = new StreamWriter(st.Remove(j - 3, 3) + "err", true);
                                    BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Label <{0}> non trovata ****\t\t", label);
                                    ferr.Flush();
                                    ferr.Close();
                                    //Genero un modulo fittizio solo per inviare l'errore
                                    dat.Flush();
                                    dat.Close();

                                    StreamWriter fileRead = new StreamWriter(lx);
                                    BuilderUtils.fprintf(fileRead, "{0} {1}\r\n", "Modulo", path);
                                    BuilderUtils.fprintf(fileRead, "{0} 1\r\n", "Errori");
                                    BuilderUtils.fprintf(fileRead, "{0} {1:X08} {2:X08}  {3:X08} \r\n", "Codice", start, start + pc - 1, pc);
                                    BuilderUtils.fprintf(fileRead, "{0}   {1:X08}  ???????? ????????\r\n", "Dati", ad_var);
                                    BuilderUtils.fprintf(fileRead, "{0}   {1:X08} \r\n", "Init", init);
                                    BuilderUtils.fprintf(fileRead, "{0}   {1:X08} \r\n", "Task", task);

                                    fileRead.Flush();
                                    fileRead.Close();

                                    //Esco non posso fare nulla
                                    break;
                                }

                                //Calcolo quante righe devo saltare
                                si = aux;
                                // Each dump line holds 16 bytes, so whole lines are skipped first;
                                // offset 37 skips two lines (32 bytes) and leaves si = 5.
                                while (si >= 16)
                                {
                                    dati = ReadLine(dat);
                                    si -= 16;
                                }

                                //mi posiziono in dat
                                dat.Seek(si * 3, SeekOrigin.Current);
                                // Writes a big-endian four-byte address. For si 13 to 15 the bytes
                                // straddle the line end, so the output puts \r\n exactly where the
                                // existing line break lies and continues on the next line.
                                if (cmd == "JMP")
                                {
                                    //SALTO ASSOLUTO
                                    a = start + i;
                                    // start is the Codice address read from this module's header,
                                    // added to the value returned for the label.
                                    if (si < 13)
                                    {
                                        BuilderUtils.fsprintf(dat, "{0:X02} {1:X02} {2:X02} {3:X02}",
                                            (a >> 24) & 0xff,
                                            (a >> 16) & 0xff,
                                            (a >> 8) & 0xff,
                                            (a >> 0) & 0xff);
                                    }
                                    if (si == 13)
                                    {
                                        BuilderUtils.fsprintf(dat, "{0:X02} {1:X02} {2:X02} \r\n{3:X02}",
                                            (a >> 24) & 0xff,
                                            (a >> 16) & 0xff,
                                            (a >> 8) & 0xff,
                                            (a >> 0) & 0xff);
                                    }
                                    if (si == 14)
                                    {
                                        BuilderUtils.fsprintf(dat, "{0:X02} {1:X02} \r\n{2:X02} {3:X02}",
                                            (a >> 24) & 0xff,
                                            (a >> 16) & 0xff,
                                            (a >> 8) & 0xff,
                                            (a >> 0) & 0xff);
                                    }
                                    if (si == 15)
                                    {
                                        BuilderUtils.fsprintf(dat, "{0:X02} \r\n{1:X02} {2:X02} {3:X02}",
                                            (a >> 24) & 0xff,
                                            (a >> 16) & 0xff,
                                            (a >> 8) & 0xff,
                                            (a >> 0) & 0xff);
                                    }
                                }
                                // PUSH_H writes the 16-bit value low byte first; at si 15 the
                                // second byte goes onto the next line.
                                if (cmd == "PUSH_H")
                                {
                                    //Push address high
                                    a = i;
                                    if (si < 15)
                                    {
                                        BuilderUtils.fsprintf(dat, "{0:X02} {1:X02}",
                                            (a >> 0) & 0xff,
                                            (a >> 8) & 0xff);
                                    }
                                    if (si == 15)
                                    {
                                        BuilderUtils.fsprintf(dat, "{0:X02} \r\n{1:X02}",
                                            (a >> 0) & 0xff,
                                            (a >> 8) & 0xff);
                                    }
                                }
                                // PUSH_L writes the value minus aux minus 3, low byte first; for
                                // example, 0x200 with aux 0x100 gives 0xFD, written FD 00.
                                if (cmd == "PUSH_L")
                                {
                                    //Push adress low o prendo solo valore relativo della label
                                    //oppure prendo solo l'indirizzo della variabile
                                    a = i - aux - 3;
                                    if (si < 15)
                                    {
                                        BuilderUtils.fsprintf(dat, "{0:X02} {1:X02}",
                                            (a >> 0) & 0xff,
                                            (a >> 8) & 0xff);
                                    }
                                    if (si == 15)
                                    {
                                        BuilderUtils.fsprintf(dat, "{0:X02} \r\n{1:X02}",
                                            (a >> 0) & 0xff,
                                            (a >> 8) & 0xff);
                                    }
                                }
                                dat.Flush();
                                dat.Close();
                            }
                        }
                        notfound.Close();
                    }
                }
                fc.Close();
            }
            catch (Exception x)
            {
                // Any exception, such as a missing file, ends the run with -1 after its stack
                // trace is sent to the provider output.
                this.MyParam.Provider.WriteOutput(x.StackTrace);
                tot = -1;
            }
            return tot;
        }

        /// <summary>
        /// Reads one line byte by byte, dropping CR and stopping at LF or end of stream. This
        /// leaves the FileStream position exactly after the line, which the seek-and-overwrite
        /// patching relies on. Returns null at end of stream and also for an empty line, so a blank
        /// line ends a header scan too.
        /// </summary>
        private string ReadLine(FileStream File)
        {
            string line = "";
            while (true)
            {
                int read = File.ReadByte();
                if ((read == -1) || (read == 10)) break;
                if (read != 13) line += ((char)read).ToString();
            }
            if (line == "") return null;
            return line;
        }

        /// <summary>
        /// Parses leniently. Text shorter than 2 characters is read as decimal, a 0x or 0X prefix
        /// as hex, and anything else as decimal. If a decimal parse fails and the text has exactly
        /// one dot, the integer part is returned. Examples: "7" gives 7, "0x1F" gives 31, "12.5"
        /// gives 12, and "abc", "" or "1.2.3" give 0.
        /// </summary>
        public static int Val(string Str)
        {
            if (Str.Length < 2)
            {
                try
                {
                    return Convert.ToInt32(Str);
                }
                catch
                {
                    return 0;
                }
            }
            if ((Str.Length >= 2) && (Str[0] == '0') && ((Str[1] == 'X') || (Str[1] == 'x')))
            {
                try
                {
                    return Convert.ToInt32(Str, 16);
                }
                catch
                {
                    return 0;
                }
            }
            else
            {
                try
                {
                    return Convert.ToInt32(Str);
                }
                catch
                {
                    string[] tokens = Str.Split(new char[] { '.' });
                    if (tokens.Length != 2)
                        return 0;
                    else
                        return Convert.ToInt32(tokens[0]);
                }
            }
        }



        /// <summary>
        /// Assembles one .OBJ file line by line into codice from pc 0. Each line is handed to
        /// Cp.tab_compila after the keywords handled here; errors are counted in cerr and reported
        /// in the listing and .err file. Afterwards it patches the jumps logged in JP.$$$ and
        /// writes the .COD and .srec files next to the source. Scanner reads pc right after each
        /// call to place the next module.
        /// </summary>
        private void compila_modulo(string path)
        {
            int i;
            int c, ind;
            //Apro le directory
            string AppPat = BuilderUtils.NormalizzaPath(MyParam.ApplicationPath);

            //Init vaiabili locali
            pc = task = init = 0;
            labela = labelb = 0x0000;
            this.flag_push_push = (flag_push = (this.flag_orc = (flag_cv = 0)));
            f = new StreamReader(path);

            //Salvo il nome del file senza estensione
            string fileName = path;
            j = fileName.Length;
            // Dropping the last three characters keeps the dot, so X.OBJ becomes "X." and the
            // outputs are X.$$$, X.BRK, X.err and X.ext.
            string fileNameWithoutExtension = fileName.Remove(j - 3, 3);


            string TMP = fileNameWithoutExtension + "$$$";
            t = new StreamWriter(TMP);
            //Creo il brk per ogni cod cotenente oltre a nomefile estensione anche 
            //il numero di istruzioni brk nel file
            fbp = new StreamWriter((fileNameWithoutExtension + "$$$").Remove(j - 3, 3) + "BRK");
            Cp.init_brk();

            //File che viene ricostruito ad ogni modulo 
            //dove vi sono i salti da fare per ogni modulo
            jp = new StreamWriter(AppPat + "JP.$$$");
            global = new StreamWriter(AppPat + "global.$$$", true);
            lb = new StreamWriter(AppPat + "LB.$$$");
            string nomefile = fileName;
            j = nomefile.Length;
            string nomefile_estensione = nomefile.Remove(j - 3, 3) + "err";

            ferr = new StreamWriter(nomefile_estensione);
            notfoundW = new StreamWriter(nomefile_estensione.Remove(j - 3, 3) + "ext");


            //Apro il file di output
            BuilderUtils.fprintf(t, NorvaVan32Net.versione);

            cerr = 0;
            if (!ReferenceEquals(f, null))
            {
                expr_float = 0;
                stringhe = 0;
                cstr = 0;

                //Apro il file di input
                //String nome inizia con dati.C[] = e lascio una riga in bianco

                while (true)
                {
                    // Error 1 (unknown instruction) is the default, and the handlers below clear
                    // it.
                    errore = 1;
                    if ((dati = f.ReadLine()) == null) break;

                    //Se non ho stringa vuota per baudare
                    if (dati.Length >= 1)
                    {
                        //Carrattere doppi apici per le stringhe
                        if (dati[0] == '"')
                        {
                            // A line starting with a double quote is a string literal: its
                            // remaining characters and a terminating 0 byte are emitted, and cstr
                            // counts them.
                            label = "";
                            try
                            {
                                label = dati.Substring(1);
                            }
                            catch
                            {
                            }
                            BuilderUtils.fprintf(t, "\r\n    dcb {0}\t\t;", label);
                            // Inside a STRING block, the running count of string bytes in this
                            // module is written to STRING.$$$ before the string itself.
                            if (stringhe != 0) BuilderUtils.fprintf(fstr, "{0}\r\n", cstr);
                            for (k = 0; k < label.Length; k++)
                            {
                                asm_8(label[k]); cstr++;
                            };
                            asm_8(0); cstr++;
                            errore = 0;
                            // Inside a block the line is finished here; outside one, error 5 is
                            // set and the line continues through normal processing.
                            if (stringhe != 0) continue;
                            errore = 5;
                        }

                        for (j = 0; j < dati.Length; j++)
                        {
                            // CR and LF become spaces before the line is echoed into the listing.
                            if (dati[j] == '\n' || dati[j] == '\r') BuilderUtils.SetChar(ref dati, j, ' ');
                        }
                        BuilderUtils.fprintf(t, "\r\n; {0} ", dati);

                        //Cerca istruzione 
                        cmd = "";
                        // The keyword is the leading run of printable non-space ASCII (0x21 to
                        // 0x7E). "ENDS ; x" yields ENDS, and a line starting with a space yields
                        // an empty keyword.
                        for (j = 0; j < dati.Length && dati[j] > ' ' && dati[j] <= '~'; j++)
                        {
                            cmd += dati[j].ToString();
                        }

                        if (cmd == "STRING")
                        {
                            stringhe = 1;
                            fstr = new StreamWriter(AppPat + "STRING.$$$");
                            errore =0;                           
                        }
                        if (cmd == "ENDS")
                        {
                            stringhe = 0;
                            fstr.Flush();
                            fstr.Close();
                            errore =0;                            
                            // Pads pc to an even value after the strings; 0x105 becomes 0x106.
                            if ((pc & 1) != 0) pc++;
                        }
                        if (cmd == "PROPF")
                        {
                            expr_float = 1;
                            errore = 0;
                        }
                        if (cmd == "PROPL")
                        {
                            expr_float = 0;
                            errore = 0;
                        }

                        //Ristart_DLF tutto all'err_load
                        //***************************************************
                        Cp.tab_compila();
                        //***************************************************

                        //Overflow sulla vde   
                        if (pc >= LEN_CODE) errore = 4;
                        // Every nonzero errore counts one error and echoes the source line and
                        // message to the .err file and the listing.
                        if (errore != 0)
                        {
                            cerr++;
                            BuilderUtils.fprintf(ferr, "\r\n{0}", dati);
                            switch (errore)
                            {
                                case 1:
                                    BuilderUtils.fprintf(t, "\r\n**** ERRORE: Istruzione inesistente ****\t\t;");
                                    BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Istruzione inesistente ****\t\t");
                                    break;
                                case 2:
                                    BuilderUtils.fprintf(t, "\r\n**** ERRORE: Formato variabile ****\t\t;");
                                    BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Formato variabile ****\t\t");
                                    break;
                                case 3:
                                    BuilderUtils.fprintf(t, "\r\n**** ERRORE: Conflitto formato ****\t\t;");
                                    BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Conflitto formato ****\t\t");
                                    break;
                                case 4:
                                    BuilderUtils.fprintf(t, "\r\n**** ERRORE: Overflow codice ****\t\t;");
                                    BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Overflow codice ****\t\t");
                                    break;
                                case 5:
                                    BuilderUtils.fprintf(t, "\r\n**** ERRORE: Stringa dopo ENDS ****\t\t;");
                                    BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Stringa dopo ENDS ****\t\t");
                                    break;
                                case 6:
                                    BuilderUtils.fprintf(t, "\r\n**** ERRORE: Stringa non trovata ****\t\t;");
                                    BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Stringa non trovata ****\t\t");
                                    break;
                                case 7:
                                    BuilderUtils.fprintf(t, "\r\n**** ERRORE: Bit overflow ****\t\t;");
                                    BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Bit overflow ****\t\t");
                                    break;
                                default:
                                    BuilderUtils.fprintf(t, "\r\n**** ERRORE: ??? ****\t\t;");
                                    BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: ??? ****\t\t");
                                    break;
                            }
                        }
                        // A code overflow stops the rest of this module from being assembled.
                        if (errore == 4) break;
                    }
                }
            }

            // A module must set both task and init; if either is still 0, one more error is
            // counted.
            if ((task == 0) || (init == 0))
            {
                cerr++;
                BuilderUtils.fprintf(t, "\r\n**** ERRORE: Entry-point non trovati ****\t\t;");
                BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Entry-point non trovati ****\t\t");
            }

            BuilderUtils.fprintf(t, "\r\n");

            f.Close();

            jp.Flush();
            jp.Close();

            lb.Flush();
            lb.Close();

            global.Flush();
            global.Close();

            // Resolves the branches recorded in JP.$$$ as "<index> <kind> <label>" lines, patching
            // codice at that decimal index.
            jpR = new StreamReader(AppPat + "JP.$$$");
            // liberoJump stays 0 here, so an unfound JMP label is logged to the .ext file for the
            // third pass instead of being counted as an error.
            sbyte liberoJump = 0;
            while (true)
            {
                if ((dati = jpR.ReadLine()) == null) break;
                string[] tokens =dati.Split(new char[] { ' ' });

                i = (int)int.Parse(tokens[0]);
                cmd = tokens[1];
                label = tokens[2];

                if (cmd == "JMP")
                {
                    ind = Cp.cerca_label(label, AppPat);
                    {
                        if (ind == -1)
                        {
                            if (liberoJump == 0)
                            {
                                BuilderUtils.fprintf(notfoundW, "\r\nJMP {0} {1} ****\t\t;", label, i);
                            }
                            else
                            {
                                BuilderUtils.fprintf(t, "\r\n**** ERRORE: Label <{0}> non trovata ****\t\t;", label);
                                BuilderUtils.fprintf(ferr, "**** ERRORE: Label <{0}> non trovata ****\t\t", label);
                                cerr++;
                            }
                        }
                        // JMP stores start plus the label value as a big-endian 32-bit address;
                        // for an unfound label this is start - 1, which the third pass later
                        // overwrites in the .COD dump.
                        c = start + ind;
                        codice[i + 0] = (sbyte)((c >> 24) & 0xff);
                        codice[i + 1] = (sbyte)((c >> 16) & 0xff);
                        codice[i + 2] = (sbyte)((c >> 8) & 0xff);
                        codice[i + 3] = (sbyte)((c >> 0) & 0xff);
                    }
                }
                if (cmd == "BR")
                {
                    ind = Cp.cerca_label(label, AppPat);
                    if (ind == -1)
                    {
                        cerr++;
                        BuilderUtils.fprintf(t, "\r\n**** ERRORE: Label <{0}> non trovata ****\t\t;", label);
                        BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Label <{0}> non trovata ****\t\t", label);
                    }
                    // BR stores a signed 16-bit displacement, label value minus index, high byte
                    // first; 0x120 - 0x100 gives 00 20. Outside -32768..32767 an error is counted,
                    // but the truncated bytes are still written.
                    c = ind - i;
                    if ((c > 32767) || (c < -32768))
                    {
                        cerr++;
                        BuilderUtils.fprintf(t, "\r\n**** ERRORE: Label <{0}> displacement < ****\t\t;", label);
                        BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Label <{0}> displacement ****\t\t", label);
                    }
                    codice[i + 0] = (sbyte)((c >> 8) & 0xff);
                    codice[i + 1] = (sbyte)((c >> 0) & 0xff);
                }
                if (cmd == "BR8")
                {
                    ind = Cp.cerca_label(label, AppPat);
                    if (ind == -1)
                    {
                        cerr++;
                        BuilderUtils.fprintf(t, "\r\n**** ERRORE: Label <{0}> non trovata ****\t\t;", label);
                        BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Label <{0}> non trovata ****\t\t", label);
                    }
                    // BR8 allows -128..127 and writes the byte just before the recorded index; a
                    // displacement of -2 stores 0xFE.
                    c = ind - i;
                    if ((c > 127) || (c < -128))
                    {
                        cerr++;
                        BuilderUtils.fprintf(t, "\r\n**** ERRORE: Label <{0}> displacement < ****\t\t;", label);
                        BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Label <{0}> displacement ****\t\t", label);
                    }
                    codice[i - 1] = (sbyte)((c >> 0) & 0xff);
                }
            }
            jpR.Close();
            t.Flush();
            t.Close();
            ferr.Flush();
            ferr.Close();

            Cp.close_brk();
            notfoundW.Flush();
            notfoundW.Close();

            //Cambio estensione in COD
            j = path.Length;
            path = path.Remove(j - 3, 3);
            path = path + "COD";
            t = new StreamWriter(path);

            BuilderUtils.fprintf(t, "{0} \"{1}\"\r\n", "Modulo", path);
            BuilderUtils.fprintf(t, "{0} {1}\r\n", "Errori", cerr);
            // Codice gives start, last address and size; start 0x10000 with pc 0x25 gives 00010000
            // 00010024 00000025.
            BuilderUtils.fprintf(t, "{0} {1:X08} {2:X08} {3:X08}\r\n", "Codice", start, start + pc - 1, pc);
            BuilderUtils.fprintf(t, "{0}   {1:X08} ???????? ????????\r\n", "Dati", ad_var);
            BuilderUtils.fprintf(t, "{0}   {1:X08}\r\n", "Init", init);
            BuilderUtils.fprintf(t, "{0}   {1:X08}\r\n", "Task", task);

            // Padding happens after the header is written, so an odd pc of 0x25 dumps 0x26 bytes,
            // the extra one being whatever codice already holds there.
            if ((pc & 1) != 0) pc++;
            // Sixteen "XX " entries per line, each line ending in CRLF; the third pass's seek
            // arithmetic depends on this fixed layout.
            for (i = 0; i < pc; i++)
            {
                BuilderUtils.fprintf(t, "{0:X02} ", codice[i] & 0xff);
                phic++;
                if ((i + 1 & 15) == 0) BuilderUtils.fprintf(t, "\r\n");
            }
            t.Flush();
            t.Close();
            phi += 21;

            //Estensione S-Record
            j = path.Length;
            path = path.Remove(j - 3, 3);
            path = path + "srec";
            t = new StreamWriter(path);

            // Emits S2 records of up to 16 bytes at the 24-bit addresses start + i; a record's
            // checksum is written when the next record begins.
            for (i = 0; i < pc; i++)
            {
                // The count is 0x14 (16 data + 3 address + 1 checksum) for a full record, or the
                // remaining bytes + 4 for the last one; 6 remaining bytes give 0x0A.
                if ((i & 0x0F) == 0)
                {
                    if (i != 0) BuilderUtils.fprintf(t, "{0:X02}\r\n", (~chk) & 0xff);
                    //linea piena di 16 istruzioni o no
                    if ((pc - i) >= 16)
                        chk = 0x014;
                    else
                        chk = (ushort)((pc - i) + 4);
                    BuilderUtils.fprintf(t, "S2{0:X02}{1:X06}", chk, start + i);
                    chk += (ushort)(((start + i >> 16) & 0xff) + ((start + i >> 8) & 0xff) + ((start + i >> 0) & 0xff));
                }
                chk += (byte)codice[i];
                BuilderUtils.fprintf(t, "{0:X02}", codice[i] & 0xff);
            }
            // Closes the last record with its checksum and appends a fixed S8 termination record.
            BuilderUtils.fprintf(t, "{0:X02}\r\n", (~chk) & 0xff);
            BuilderUtils.fprintf(t, "S804020008F1\r\n");

            t.Flush();
            t.Close();
        }

        /// <summary>
        /// Appends a 16-bit word big-endian, taking the high byte from c / 256; 0x1234 stores 12 34
        /// and is listed as "1234 ".
        /// </summary>
        public static void asm_code(int c)
        {
            codice[pc++] = (sbyte)(c / 256);
            codice[pc++] = (sbyte)(c & 255);
            BuilderUtils.fprintf(t, "{0:X04} ", c & 0xffff);
        }

        /// <summary>
        /// Appends one byte; the sbyte cast keeps only the low 8 bits, so 0x1FF stores FF.
        /// </summary>
        public static void asm_8(int c)
        {
            codice[pc++] = (sbyte)c;
            BuilderUtils.fprintf(t, "{0:X02} ", c & 255);
        }

        /// <summary>
        /// Same big-endian layout as asm_code, but the listing shows the two bytes separately, for
        /// example "12 34 ".
        /// </summary>
        public static void asm_16(int i)
        {
            ushort h = (ushort)(i >> 8);
            codice[pc++] = (sbyte)h;
            codice[pc++] = (sbyte)(i & 255);
            BuilderUtils.fprintf(t, "{0:X02} {1:X02} ", h & 0xff, i & 255);
        }

        /// <summary>
        /// Appends the low 24 bits big-endian through asm_8; 0x123456 stores 12 34 56.
        /// </summary>
        public static void asm_24(int of)
        {
            asm_8(of >> 16);
            asm_8(of >> 8);
            asm_8(of);
        }

        /// <summary>
        /// Appends all 32 bits big-endian; 0x12345678 stores 12 34 56 78. Like every asm_ helper,
        /// it advances pc by the bytes written.
        /// </summary>
        public static void asm_32(int of)
        {
            asm_8(of >> 24);
            asm_8(of >> 16);
            asm_8(of >> 8);
            asm_8(of);
        }
    }

    /// <summary>
    /// Type codes add a storage base to a FORM_* format from 1 to 8. The bases are TIPO_VCB 16,
    /// FORM_K 32, TIPO_VSD 64, TIPO_VETVSD 80 and TIPO_CANSDO 96, so VCB_FLOAT = 16 + 1 = 17, K_STR
    /// = 32 + 8 = 40 and CAN_CHAR = 96 + 7 = 103. The VAR_* values equal the plain FORM_* values.
    /// </summary>
    public class NorvaVanH
    {
        public const int TIPO_VCB = 16;
        public const int FORM_K = 32;
        public const int TIPO_VSD = 64;
        public const int TIPO_VETVSD = 80;
        public const int TIPO_CANSDO = 96;
        public const int FORM_FLOAT = 1;
        public const int FORM_ULONG = 2;
        public const int FORM_LONG = 3;
        public const int FORM_UINT = 4;
        public const int FORM_INT = 5;
        public const int FORM_UCHAR = 6;
		public const int FORM_CHAR = 7;
		public const int FORM_STRING = 8;		
        public const int VAR_FLOAT = 1;
		public const int VAR_ULONG = 2;
		public const int VAR_LONG = 3;
		public const int VAR_UINT = 4;
		public const int VAR_INT = 5;
		public const int VAR_UCHAR = 6;
        public const int VAR_CHAR = 7;
        public const int VAR_STR  = 8;        
        public const int K_FLOAT = 33;
        public const int K_ULONG = 34;
		public const int K_LONG = 35;
        public const int K_UINT = 36;
        public const int K_INT = 37;
        public const int K_UCHAR = 38;
		public const int K_CHAR = 39;
		public const int K_STR = 40;		
        public const int VSD_FLOAT = 65;
        public const int VSD_ULONG = 66;
        public const int VSD_LONG = 67;
        public const int VSD_UINT = 68;
        public const int VSD_INT = 69;
		public const int VSD_UCHAR = 70;
		public const int VSD_CHAR = 71;
		public const int VETVSD_CHAR= 87;
		public const int VETVSD_UCHAR=86;
        public const int VCB_FLOAT = 17;
        public const int VCB_ULONG = 18;
		public const int VCB_LONG = 19;
        public const int VCB_UINT = 20;
        public const int VCB_INT = 21;
        public const int VCB_UCHAR = 22;
		public const int VCB_CHAR = 23;
		public const int CAN_ULONG = 98;
		public const int CAN_LONG = 99;
		public const int CAN_UINT = 100;
		public const int CAN_INT = 101;
		public const int CAN_UCHAR = 102;
		public const int CAN_CHAR = 103;
		/// <summary>
		/// ID_* values are a separate numbering and do not follow the base-plus-format scheme.
		/// </summary>
		public const int ID_VAR = 1;
		public const int ID_VCB = 3;
		public const int ID_VSD = 4;
		public const int ID_VETVSD = 5;
		public const int ID_VSYS = 6;
		public const int ID_CANSDO = 7;
		public const int ID_VSTATIC = 8;
		public const int ID_VSTACK = 9;
		public const int ID_END = 10;
		public const int ID_SLOW = 18;
		public const int ID_FAST = 19;
		public const int ID_PAGE = 20;
        /// <summary>
        /// START_VSTACK_CMP lies 0x10000 below START_VSTACK.
        /// </summary>
        public const int START_VSTACK = 0x70000000;
        public const int START_VSTACK_CMP = 0x6FFF0000;
    }

    /// <summary>
    /// Holds a single set of variable attributes in static fields, so every user reads and writes
    /// the same values.
    /// </summary>
    public class var
    {
        //Attenzione non sono double e float
        public static sbyte tipo, bit;
        public static int ad;
        public static sbyte form;
        public static double f;
    }
}
