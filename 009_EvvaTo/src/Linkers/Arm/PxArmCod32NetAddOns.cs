/*
 * Links a list of ARM modules. Scanner reads the memory map from mem.cfg, then walks list.cmd and
 * calls compila_modulo for each module while advancing the code start address. A second pass
 * patches references left unresolved, which are listed in each module's .ext file, directly into
 * that module's .COD hex dump. compila_modulo parses one source file line by line and emits bytes
 * through the static asm_* methods into codice at pc. It writes a listing, a .COD dump and an
 * .srec file, and its error count in cerr is summed by Scanner. The asm_* methods, Cp and Arm
 * share static state, so emitting is valid only while compila_modulo has the listing writer t
 * open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvvaTo.Utility;
using EvvaTo.Linkers;
using EvvaTo.Linkers.Arm;

namespace EvvaTo.Linkers.Arm
{
    public partial class PxArmCod32Net
    {
        int phi;
        int phic;

        #region Dyn-Memory Region

        /// <summary>
        /// Running S-record checksum; it is a ushort so the sum can pass 255, and only its low byte
        /// is written.
        /// </summary>
        ushort chk = 0;

        #endregion

        #region Local Variables

        /// <summary>
        /// Base addresses read from mem.cfg; Scanner copies them into ad_vcb and ad_var before the
        /// first module.
        /// </summary>
        int START_VCB = 0, START_DATA = 0;
        /// <summary>
        /// Optional mem.cfg entry; a DLF module in list.cmd restarts code at this address.
        /// </summary>
        int START_DLF;

        #endregion

        #region IPxLinkVerbose Member

        /// <summary>
        /// Optional sink; when null, the three Set methods below drop their message without error.
        /// </summary>
        public IPxLinkVerbose Verbose { get; set; }

        public void SetVerboseMessage(String msg)
        {
            if (Verbose == null)
                return;

            Verbose.SetMessage(msg);
        }

        public void SetVerboseError(Int32 errNum, String msg)
        {
            if (Verbose == null)
                return;

            Verbose.AddError(errNum, msg);
        }

        public void SetVerboseWarning(Int32 errNum, String msg)
        {
            if (Verbose == null)
                return;

            Verbose.AddWarning(errNum, msg);
        }


        #endregion

        #region Pre_Main

        /// <summary>
        /// Returns the total error count over all modules plus unresolved labels, or -1 if mem.cfg
        /// lacks a required key, or if any file open or parse throws. It must run before
        /// compila_modulo, which reads MyParam.
        /// </summary>
        public short Scanner(PxBuildFileManager Par)
        {
            short b = 0;
            string c;
            string e, i;
            int l, n, s, ad, ag;

            try
            {
                MyParam = Par;

                string app = BuilderUtils.NormalizzaPath(MyParam.ApplicationPath);
                string sys = BuilderUtils.NormalizzaPath(MyParam.SystemPath);
                Cp.AppPath = app;

                c = app + "mem.cfg";
                fc = new StreamReader(c);

                Char[] seps = { ' ', '\t' };
                // Every line of mem.cfg needs at least two space- or tab-separated fields,
                // otherwise list[1] throws and the outer catch returns -1.
                if (fc != null)
                {
                    // b is a bitmask here: CODE 1, DATA 2, VCB 4, SYSTEM 8, STATIC 16, so all five
                    // give 31. DLF is not part of the mask, and a repeated key keeps its last
                    // value.
                    b = 0;
                    while (true)
                    {
                        dati = fc.ReadLine();
                        if (dati == null) break;
                        String[] list = BuilderExtension.Split(dati, seps, true);
                        c = list[0];
                        // Val accepts decimal or 0x-prefixed hex, so mem.cfg may use either.
                        l = Val(list[1]);
                        if (c == "CODE")
                        {
                            b |= 1;
                            START_CODE = l;
                        }
                        if (c == "DLF") START_DLF = l;
                        if (c == "DATA")
                        {
                            b |= 2;
                            START_DATA = l;
                        }
                        if (c == "VCB")
                        {
                            b |= 4;
                            START_VCB = l;
                        }
                        if (c == "SYSTEM")
                        {
                            b |= 8;
                            START_VSYS = l;
                        }
                        if (c == "STATIC")
                        {
                            b |= 16;
                            START_VSTATIC = l;
                        }
                    }
                    fc.Close();
                    if (b != 31) return -1;
                }
                else
                {
                    return -1;
                }

                // Preliminare
                c = app + "list.cmd";
                b = 0;

                phi = 512;
                phic = 1024;
                fc = new StreamReader(c);
                // Creates global.$$$ empty, because compila_modulo opens it in append mode and
                // each module adds to it.
                lb = new StreamWriter(app + "global.$$$");
                lb.Flush();
                lb.Close();
                if (fc != null)
                {
                    // The first line of list.cmd is read and discarded; the second pass skips it
                    // the same way.
                    dati = fc.ReadLine();

                    // start is the code address of the next module; ABS, ABL and DLF add the
                    // module size pc after compiling.
                    start = START_CODE;
                    ad_var = START_DATA;
                    ad_vcb = START_VCB;
                    ad_vsd = 0;
                    while (true)
                    {
                        fglobal = 0;
                        dati = fc.ReadLine();
                        if (dati == null) break;
                        // Each entry is "name command"; name plus .OBJ is the source and name plus
                        // .COD the dump, both under app.
                        String[] list = dati.Split(' ');
                        e = list[0];
                        cmd = list[1];
                        i = e + ".COD";
                        c = app + i;
                        i = c;
                        e = e + ".OBJ";
                        c = app + e;
                        e = c;
                        // ABS, ABL and DLF advance start, so with start 0x8000 and pc 0x120 the
                        // next module begins at 0x8120. OVL does not advance it, so the next
                        // module shares the same address.
                        if (cmd == "ABS")
                        {
                            fglobal = 1;
                            compila_modulo(e);
                            b += cerr;
                            start += pc;
                        }
                        if (cmd == "ABL")
                        {
                            compila_modulo(e);
                            b += cerr;
                            start += pc;
                        }
                        if (cmd == "OVL")
                        {
                            compila_modulo(e);
                            b += cerr;
                        }
                        // DLF moves both start and START_CODE to START_DLF, so later modules
                        // continue after the DLF module.
                        if (cmd == "DLF")
                        {
                            fglobal = 1;
                            start = START_DLF;
                            START_CODE = START_DLF;
                            compila_modulo(e);
                            b += cerr;
                            start += pc;
                        }
                        // COD modules are not compiled; their existing .COD header supplies the
                        // data and VSD addresses, and lines with fewer than four fields are
                        // ignored.
                        if (cmd == "COD")
                        {
                            f = new StreamReader(i);
                            while (true)
                            {
                                dati = f.ReadLine();
                                if (dati == null) break;
                                String[] list_ = dati.Split(' ');
                                if (list_.Length < 4) continue;
                                cmd = list_[0];
                                l = Val(list_[1]);
                                n = Val(list_[2]);
                                Val(list_[3]);

                                if (cmd == "Dati")
                                {
                                    // Data starts after the last byte (third field, hex), rounded up
                                    // to a multiple of 4; for 00001001 this gives 0x1004.
                                    ad_var = Convert.ToInt32(list_[2], 16) + 1;
                                    while ((ad_var & 3) != 0) ad_var++;
                                }
                                if (cmd == "VSD")
                                {
                                    // The VSD address is read as plain hex, without a 0x prefix.
                                    ad_vsd = Convert.ToInt32(list_[1], 16);
                                }

                            }
                            f.Close();
                        }
                    }
                    fc.Close();
                }
                else
                {
                    return -1;
                }

                // aggiustamenti
                fc = new StreamReader(app + "list.cmd");
                dati = fc.ReadLine();
                while (true)
                {
                    dati = fc.ReadLine();
                    if (dati == null) break;
                    String[] list = dati.Split(' ');
                    e = list[0];
                    cmd = list[1];
                    i = e + ".COD";
                    c = app + i;
                    i = c;
                    e = e + ".ext";
                    c = app + e;
                    e = c;
                    notfound = new StreamReader(e);
                    if (notfound != null)
                    {
                        while (true)
                        {
                            c = notfound.ReadLine();
                            if (c == null) break;
                            String[] ll = c.Split(' ');
                            // compila_modulo writes each entry as "JMP label offset ****", which
                            // splits into exactly four fields; blank lines give one field and are
                            // skipped.
                            if (ll.Length == 4)
                            {
                                cmd = ll[0];
                                label = ll[1];
                                s = Val(ll[2]);
                                // The .COD dump is reopened read/write for each entry, so every
                                // patch rescans the header from the start.
                                FileStream File =
                                    new FileStream(i, FileMode.Open, FileAccess.ReadWrite);
                                // Header lines are read up to the Task line. Codice supplies the
                                // module start, parsed as hex by adding "0x", and the Modulo line
                                // is skipped case-insensitively. The stream is then left at the
                                // first hex-dump line.
                                while (true)
                                {
                                    dati = ReadLine(File);
                                    if (dati == null) break;
                                    ll = dati.Split(new char[] { ' ' });
                                    if (ll.Length >= 4)
                                    {
                                        c = ll[0];
                                        if (String.Compare(c, "Modulo", true) != 0)
                                        {
                                            l = Val("0x" + ll[1]);
                                            n = Val(ll[2]);
                                            Val(ll[3]);
                                            if (c == "Codice")
                                                start = l;
                                            if (c == "Task")
                                                break;
                                        }
                                    }
                                }

                                ad = Cp.cerca_label(label, app);
                                if (ad == -1)
                                {
                                    // On an unknown label the error is appended to the .err file,
                                    // and .COD is rewritten as a header with Errori 1 and no dump.
                                    // The rest of this .ext file is then skipped. start comes from
                                    // the Codice line; pc, ad_var, init and task are left over
                                    // from the last module compiled.
                                    String str_ = e; j = str_.Length;
                                    ferr = new StreamWriter(
                                        str_.Remove(j - 3, 3) + "err", true);
                                    BuilderUtils.fprintf(ferr,
                                        "\r\n**** ERRORE: Label <{0}> non trovata ****\t\t", label);
                                    SetVerboseError(1, string.Format(PxLinkerMessages.GetErrorMessage(1), label));
                                    b++;
                                    ferr.Flush();
                                    ferr.Close();
                                    File.Flush();
                                    File.Close();
                                    StreamWriter wr = new StreamWriter(i);
                                    BuilderUtils.fprintf(wr, "{0} {1}\r\n", "Modulo", app);
                                    BuilderUtils.fprintf(wr, "{0} 1\r\n", "Errori");
                                    BuilderUtils.fprintf(wr, "{0} {1:X08} {2:X08}  {3:X08} \r\n",
                                        "Codice", start, (start + pc - 1), pc);
                                    BuilderUtils.fprintf(wr, "{0}   {1:X08}  ???????? ????????\r\n", "Dati", ad_var);
                                    BuilderUtils.fprintf(wr, "{0}   {1:X08} \r\n", "Init", init);
                                    BuilderUtils.fprintf(wr, "{0}   {1:X08} \r\n", "Task", task);
                                    wr.Flush();
                                    wr.Close();
                                    break;
                                }
                                // The dump holds 16 bytes per line at three characters each ("XX
                                // "). For s = 37, two lines are skipped and the seek moves 15
                                // characters to byte 5.
                                n = s;
                                while (n >= 16)
                                {
                                    dati = ReadLine(File);
                                    n -= 16;
                                }
                                File.Seek(n * 3, SeekOrigin.Current);
                                // Writes the absolute address start+ad as four bytes, high byte
                                // first. At n 13 to 15 the bytes cross the line end, so "\r\n" is
                                // written where the break already lies. With n = 14, two bytes
                                // finish the line and two begin the next, keeping the layout
                                // unchanged.
                                if (cmd == "JMP")
                                {
                                    ag = start + ad;
                                    if (n < 13)
                                        BuilderUtils.fsprintf(File, "{0:X02} {1:X02} {2:X02} {3:X02}", (ag >> 24) & 0xFF, (ag >> 16) & 0xFF, (ag >> 8) & 0xFF, ag & 0xFF);
                                    if (n == 13)
                                        BuilderUtils.fsprintf(File, "{0:X02} {1:X02} {2:X02} \r\n{3:X02}", (ag >> 24) & 0xFF, (ag >> 16) & 0xFF, (ag >> 8) & 0xFF, ag & 0xFF);
                                    if (n == 14)
                                        BuilderUtils.fsprintf(File, "{0:X02} {1:X02} \r\n{2:X02} {3:X02}", (ag >> 24) & 0xFF, (ag >> 16) & 0xFF, (ag >> 8) & 0xFF, ag & 0xFF);
                                    if (n == 15)
                                        BuilderUtils.fsprintf(File, "{0:X02} \r\n{1:X02} {2:X02} {3:X02}", (ag >> 24) & 0xFF, (ag >> 16) & 0xFF, (ag >> 8) & 0xFF, ag & 0xFF);
                                }
                                // Writes the 16-bit value ad low byte first; at n = 15 the second
                                // byte goes onto the next line.
                                if (cmd == "PUSH_H")
                                {
                                    ag = ad;
                                    if (n < 15)
                                        BuilderUtils.fsprintf(File, "{0:X02} {1:X02}", (ag & 0xFF), (ag >> 8) & 0xFF);
                                    if (n == 15)
                                        BuilderUtils.fsprintf(File, "{0:X02} \r\n{1:X02}", (ag & 0xFF), (ag >> 8) & 0xFF);
                                }
                                // Writes a value relative to the patch offset. With ad 0x200 and s
                                // 0x10, ag is 0x1ED, written as "ED 01".
                                if (cmd == "PUSH_L")
                                {
                                    ag = ad - s - 3;
                                    if (n < 15)
                                        BuilderUtils.fsprintf(File, "{0:X02} {1:X02}", (ag & 0xFF), (ag >> 8) & 0xFF);
                                    if (n == 15)
                                        BuilderUtils.fsprintf(File, "{0:X02} \r\n{1:X02}", (ag & 0xFF), (ag >> 8) & 0xFF);
                                }

                                File.Flush();
                                File.Close();
                            }
                        }
                        notfound.Close();
                    }
                }
                fc.Close();

            }
            catch (Exception)
            {
                // A missing .ext, .COD or list file throws from its constructor and ends up here
                // as -1.
                return -1;
            }

            return b;
        }
        /// <summary>
        /// Reads one byte per character up to LF or the end of the stream and drops CR. It returns
        /// null both at the end and for an empty line, so callers stop at the first blank line.
        /// </summary>
        string ReadLine(FileStream File)
        {
            string dati1 = "";
            while (true)
            {
                int c = File.ReadByte();
                if (c == -1 || c == 10) break;
                if (c != 13) dati1 += ((char)c).ToString();
            }
            if (dati1 == "") return null;
            return dati1;
        }
        // return Int32
        public static int Val(String Str)
        {
            int res;

            if (Str.Length < 2)
            {
                try
                {
                    res = Convert.ToInt32(Str);
                }
                catch
                {
                    res = 0;
                }
                return res;
            }


            if (Str[0] == '0')
            {
                if ((Str[1] == 'X') || (Str[1] == 'x'))
                {
                    // hex
                    try
                    {
                        res = Convert.ToInt32(Str, 16);
                    }
                    catch
                    {
                        res = 0;
                    }
                    return res;
                }
            }

            try
            {
                res = Convert.ToInt32(Str);
            }
            catch
            {
                String[] subs = Str.Split('.');
                if (subs.Length != 2)
                {
                    res = 0;
                    return res;
                }
                res = Convert.ToInt32(subs[0]);
            }

            return res;
        }
        #endregion


        /// <summary>
        /// Compiles the .OBJ at path at the current start. It leaves the module size in pc and the
        /// error count in cerr, and writes the listing, break, error, .ext, .COD and .srec files
        /// beside it.
        /// </summary>
        private void compila_modulo(String path)
        {
            int b, c;
            Int32 e;
            sbyte i;

            String app = BuilderUtils.NormalizzaPath(MyParam.ApplicationPath);
            String path_cod = path;
            // Preliminare

            flag_push_push = flag_orc = flag_push = flag_cv = 0;
            // Per-module counters are reset here, but start is not; the caller positions the
            // module before calling.
            task = init = pc = labela = labelb = 0;

            f = new StreamReader(path);

            // Remove(j - 3, 3) drops the three-letter extension, so A.OBJ yields A.$$$, A.BRK,
            // A.err and A.ext. This works for fbp because str_t has the same length as path.
            String newPath = path; j = newPath.Length;
            String str_t = newPath.Remove(j - 3, 3) + "$$$";
            t = new StreamWriter(str_t);
            fbp = new StreamWriter(str_t.Remove(j - 3, 3) + "BRK");
            Cp.init_brk();
            // JP.$$$ and LB.$$$ are recreated for each module, while global.$$$ collects entries
            // from all modules.
            jp = new StreamWriter(app + "JP.$$$");
            global = new StreamWriter(app + "global.$$$", true);
            lb = new StreamWriter(app + "LB.$$$");

            String str_ferr = newPath; j = str_ferr.Length;
            ferr = new StreamWriter(str_ferr.Remove(j - 3, 3) + "err");
            notfoundW = new StreamWriter(str_ferr.Remove(j - 3, 3) + "ext");

            BuilderUtils.fprintf(t, versione);

            cerr = 0;
            if (f != null)
            {
                expr_float = 0;
                stringhe = 0;

                cstr = 0;
                while (true)
                {
                    // Preset to 1 for each line, so a line no handler clears is reported as a
                    // nonexistent instruction.
                    errore = 1;
                    dati = f.ReadLine();
                    if (dati == null) break;
                    if (dati.Length >= 1)
                    {
                        // A line starting with a quote emits the rest of the line byte by byte
                        // plus a 0 terminator, and cstr counts those bytes. Inside a STRING block,
                        // the string's starting cstr goes to STRING.$$$ and the line ends there.
                        // Outside a block the bytes are still emitted, but the line gets error 5
                        // and continues through normal parsing.
                        if (dati[0] == '\"')
                        {
                            label = "";
                            try
                            {
                                label = dati.Substring(1);
                            }
                            catch
                            {
                            }
                            BuilderUtils.fprintf(t, "\r\n    dcb {0}\t\t;", label);
                            if (stringhe != 0) BuilderUtils.fprintf(fstr, "{0}\r\n", cstr);
                            k = 0;
                            while (k < label.Length)
                            {
                                asm_8_(label[k]);
                                cstr++;
                                k++;
                            }
                            asm_8_(0);
                            cstr++;
                            errore = 0;
                            if (stringhe == 0)
                            {
                                errore = 5;
                            }
                            else
                            {
                                continue;
                            }
                        }

                        j = 0;
                        while (j < dati.Length)
                        {
                            // CR and LF are turned into spaces so the listing echo stays on one
                            // line.
                            if ((dati[j] == '\n') || (dati[j] == '\r'))
                            {
                                BuilderUtils.SetChar(ref dati, j, ' ');
                            }
                            j++;
                        }

                        BuilderUtils.fprintf(t, "\r\n; {0} ", dati);

                        cmd = ""; j = 0;
                        // cmd is the leading run of printable non-space ASCII characters, codes 33
                        // to 126.
                        while ((j < dati.Length) && (dati[j] > ' ') && (dati[j] <= '~'))
                        {
                            cmd += dati[j].ToString();
                            j++;
                        }

                        // Gestione stringa
                        if (cmd == "STRING")
                        {
                            stringhe = 1;
                            fstr = new StreamWriter(app + "STRING.$$$");
                            errore = 0;
                        }
                        // ENDS closes the writer opened by STRING and pads pc to an even value.
                        if (cmd == "ENDS")
                        {
                            stringhe = 0;
                            fstr.Flush();
                            fstr.Close();
                            errore = 0;
                            if ((pc & 1) != 0) pc++;
                        }

                        // abilitato/disabilitato utilizzo float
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

                        // Called for every line that reaches this point, including directives and
                        // stray string lines; any error it leaves in errore is reported below.
                        Cp.tab_compila();
                        // The check runs after the line's bytes are emitted, and error 4 ends the
                        // module's parse loop.
                        if (pc >= LEN_CODE) errore = 4;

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
                            // Verbose numbers are offset by one, so errore 1 reports message 2.
                            // Message 1 is used for unknown labels and 9 for missing entry points.
                            SetVerboseError(errore + 1, string.Format(PxLinkerMessages.GetErrorMessage(errore + 1), dati));
                        }
                        if (errore == 4)
                            break;

                    }

                }
            }
            // Both entry points must be set to nonzero values while parsing; otherwise the module
            // gets one more error.
            if ((task == 0) || (init == 0))
            {
                cerr++;
                BuilderUtils.fprintf(t, "\r\n**** ERRORE: Entry-point non trovati ****\t\t;");
                BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Entry-point non trovati ****\t\t");
                SetVerboseError(9, PxLinkerMessages.GetErrorMessage(9));
            }

            BuilderUtils.fprintf(t, "\r\n");

            f.Close();
            jp.Flush();
            jp.Close();
            lb.Flush();
            lb.Close();
            global.Flush();
            global.Close();

            // Each JP.$$$ line is "offset command label", where offset b is the instruction's
            // position in codice.
            jpR = new StreamReader(app + "JP.$$$");
            i = 0;
            while (true)
            {
                dati = jpR.ReadLine();
                if (dati == null) break;
                String[] _as = dati.Split(' ');
                b = int.Parse(_as[0]);
                cmd = _as[1];
                label = _as[2];
                // A JMP entry is always counted as an error.
                if (cmd == "JMP")
                {
                    BuilderUtils.fprintf(t, "\r\n**** ERRORE: JMP non gestito ****\t\t;");
                    BuilderUtils.fprintf(ferr, "**** ERRORE: JMP non gestito ****\t\t");
                    cerr++;
                }
                // A CALL to an unknown label is written to the .ext file with its offset, for
                // Scanner's second pass to patch. The call is still encoded here using start + e.
                if (cmd == "CALL")
                {
                    e = Cp.cerca_label(label, app);
                    if (e == -1)
                    {
                        if (i == 0)
                            BuilderUtils.fprintf(notfoundW, "\r\nJMP {0} {1} ****\t\t;", label, b);
                        else
                        {
                            BuilderUtils.fprintf(t, "\r\n**** ERRORE: Label <{0}> non trovata ****\t\t;", label);
                            BuilderUtils.fprintf(ferr, "**** ERRORE: Label <{0}> non trovata ****\t\t", label);
                            cerr++;
                        }
                    }
                    c = start + e;
                    Arm.asm_call_code(b, c);
                }
                if (cmd == "BR")
                {
                    e = Cp.cerca_label(label, app);
                    if (e == -1)
                    {
                        cerr++;
                        SetVerboseError(1, string.Format(PxLinkerMessages.GetErrorMessage(1), label));
                        BuilderUtils.fprintf(t, "\r\n**** ERRORE: Label <{0}> non trovata ****\t\t;", label);
                        BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Label <{0}> non trovata ****\t\t", label);
                    }
                    // The displacement is relative to the instruction: a label at 0x100 and b =
                    // 0x180 give -128, within the BR8 range of -256 to 255. BR allows -1048576 to
                    // 1048574 and BRL allows -16777216 to 16777214.
                    c = e - b;
                    if (c > 1048574 || c < -1048576)
                    {
                        cerr++;
                        BuilderUtils.fprintf(t, "\r\n**** ERRORE: Label <{0}> displacement < ****\t\t;", label);
                        BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Label <{0}> displacement ****\t\t", label);
                    }
                    Arm.asm_branch_code(b, c);
                }
                if (cmd == "BRL")
                {
                    e = Cp.cerca_label(label, app);
                    if (e == -1)
                    {
                        cerr++;
                        SetVerboseError(1, string.Format(PxLinkerMessages.GetErrorMessage(1), label));
                        BuilderUtils.fprintf(t, "\r\n**** ERRORE: Label <{0}> non trovata ****\t\t;", label);
                        BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Label <{0}> non trovata ****\t\t", label);
                    }
                    c = e - b;
                    if (c > 16777214 || c < -16777216)
                    {
                        cerr++;
                        BuilderUtils.fprintf(t, "\r\n**** ERRORE: Label <{0}> displacement < ****\t\t;", label);
                        BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Label <{0}> displacement ****\t\t", label);
                    }
                    Arm.asm_branch_long_code(b, c);
                }
                if (cmd == "BR8")
                {
                    e = Cp.cerca_label(label, app);
                    if (e == -1)
                    {
                        cerr++;
                        SetVerboseError(1, string.Format(PxLinkerMessages.GetErrorMessage(1), label));
                        BuilderUtils.fprintf(t, "\r\n**** ERRORE: Label <{0}> non trovata ****\t\t;", label);
                        BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Label <{0}> non trovata ****\t\t", label);
                    }
                    c = e - b;
                    if (c > 255 || c < -256)
                    {
                        cerr++;
                        BuilderUtils.fprintf(t, "\r\n**** ERRORE: Label <{0}> displacement < ****\t\t;", label);
                        BuilderUtils.fprintf(ferr, "\r\n**** ERRORE: Label <{0}> displacement ****\t\t", label);
                    }
                    Arm.asm_branch_short_code(b, c);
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


            j = path.Length;
            path_cod = path_cod.Remove(j - 3, 3); path_cod += "COD";
            t = new StreamWriter(path_cod);

            // Scanner's second pass parses this header: Modulo, Errori, Codice start/end/length,
            // Dati, Init and Task.
            BuilderUtils.fprintf(t, "{0} \"{1}\"\r\n", "Modulo", path_cod);
            BuilderUtils.fprintf(t, "{0} {1}\r\n", "Errori", cerr);
            // The header uses pc before even padding: pc 0x11 is shown with length 0x11, yet the
            // dump holds 0x12 bytes.
            BuilderUtils.fprintf(t, "{0} {1:X08} {2:X08} {3:X08}\r\n",
                "Codice", start, (start + pc - 1), pc);
            BuilderUtils.fprintf(t, "{0}   {1:X08} ???????? ????????\r\n", "Dati", ad_var);
            BuilderUtils.fprintf(t, "{0}   {1:X08}\r\n", "Init", init);
            BuilderUtils.fprintf(t, "{0}   {1:X08}\r\n", "Task", task);
            if ((pc & 1) != 0) pc++;

            // 16 bytes per line at three characters each; Scanner's patch offsets depend on
            // exactly this layout.
            for (b = 0; b < pc; b++)
            {
                BuilderUtils.fprintf(t, "{0:X02} ", codice[b] & 0xFF);
                phic++;
                if (((b + 1) & 0xF) == 0) BuilderUtils.fprintf(t, "\r\n");
            }
            t.Flush();
            t.Close();

            phi += 21;


            // COD to SREC
            path = path_cod; j = path.Length;
            path = path.Remove(j - 3, 3);
            path += "srec";
            t = new StreamWriter(path);
            for (b = 0; b < pc; b++)
            {
                if ((b & 0xF) == 0)
                {
                    if (b != 0) BuilderUtils.fprintf(t, "{0:X02}\r\n", ~chk & 0xFF);
                    if ((pc - b) >= 16) chk = 0x14;
                    else chk = (ushort)(pc - b + 4);
                    BuilderUtils.fprintf(t, "S2{0:X02}{1:X06}", chk, (start + b));
                    chk += (ushort)(((start + b) >> 16) & 0xFF);
                    chk += (ushort)(((start + b) >> 8) & 0xFF);
                    chk += (ushort)((start + b) & 0xFF);
                }
                chk += (byte)codice[b];
                BuilderUtils.fprintf(t, "{0:X02}", codice[b] & 0xFF);
            }
            BuilderUtils.fprintf(t, "{0:X02}\r\n", ~chk & 0xFF);
            // A fixed closing record is appended, whatever start or pc is.
            BuilderUtils.fprintf(t, "S804020008F1\r\n");
            t.Flush();
            t.Close();
        }

        #region Assembler Operation Code

        /// <summary>
        /// All asm_* methods store at codice[pc], advance pc and write to the listing t, so they
        /// are valid only during compila_modulo. Here 0x1234 is stored as 12 34, high byte first,
        /// and the listing gets a marker instead of the value.
        /// </summary>
        public static void asm_code(int c)
        {
            codice[pc++] = (sbyte)((c / 256) & 255);
            codice[pc++] = (sbyte)(c & 255);
            BuilderUtils.fprintf(t, "###-----###");
        }

        /// <summary>
        /// Stores the low byte first and lists pc and the value, so 0x1234 is stored as 34 12.
        /// Since c/256 rounds toward zero, -1 is stored as FF 00.
        /// </summary>
        public static void asm_code_(int c)
        {
            BuilderUtils.fprintf(t, "{0:X04}: ", (pc));
            codice[pc++] = (sbyte)(c & 255);
            codice[pc++] = (sbyte)((c / 256) & 255);
            BuilderUtils.fprintf(t, "{0:X04} ", (c & 0xFFFF));
        }

        /// <summary>
        /// One byte; the listing shows the placeholder "XX" instead of the value.
        /// </summary>
        public static void asm_8(int c)
        {
            codice[pc++] = (sbyte)(c & 255);
            BuilderUtils.fprintf(t, "XX ");
        }

        /// <summary>
        /// One byte; the listing shows its hex value.
        /// </summary>
        public static void asm_8_(int c)
        {
            codice[pc++] = (sbyte)(c & 255);
            BuilderUtils.fprintf(t, "{0:X02} ", (c & 0xFF));
        }

        /// <summary>
        /// 16 bits, high byte first, with a placeholder in the listing; 0x1234 is stored as 12 34.
        /// </summary>
        public static void asm_16(int i)
        {
            ushort c;
            c = (ushort)(i >> 8);
            codice[pc++] = (sbyte)c;
            codice[pc++] = (sbyte)(i & 255);
            BuilderUtils.fprintf(t, "XXXX ");
        }

        /// <summary>
        /// 16 bits, low byte first, with the value in the listing.
        /// </summary>
        public static void asm_16_(int c)
        {
            codice[pc++] = (sbyte)(c & 255);
            codice[pc++] = (sbyte)((c / 256) & 255);
            BuilderUtils.fprintf(t, "{0:X04} ", (c & 0xFFFF));
        }

        /// <summary>
        /// Three bytes, high first, through asm_8, which keeps only the low 8 bits of each shift;
        /// 0x123456 is stored as 12 34 56.
        /// </summary>
        public static void asm_24(int of)
        {
            asm_8(of >> 16);
            asm_8(of >> 8);
            asm_8(of);
        }

        /// <summary>
        /// Four bytes, high first; 0x12345678 is stored as 12 34 56 78.
        /// </summary>
        public static void asm_32(int of)
        {
            asm_8(of >> 24);
            asm_8(of >> 16);
            asm_8(of >> 8);
            asm_8(of);
        }

        #endregion
    }


}
