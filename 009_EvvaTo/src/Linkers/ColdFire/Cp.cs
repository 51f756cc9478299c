/*
 * Translates one intermediate-code line at a time into ColdFire output. tab_compila offers the
 * current NorvaVan32Net.cmd to every handler, and the handler whose literal matches does the work:
 * it reads operands from NorvaVan32Net.dati starting at index j, calls ColdFire emitters, and sets
 * NorvaVan32Net.errore. Operand text is decoded by get_param or get_param1 into the var fields
 * form, ad, bit, tipo and f, where form combines a base type code with an addressing-class offset
 * that the switch statements dispatch on. The set_push_* methods emit nothing; they only record a
 * pending push in flag_push and push_v1/push_v2. Break-point lines are buffered one entry behind
 * by file_brk, so init_brk must run before the first entry and close_brk after the last, and
 * _$STACK_SIZE must come before the returns and negative stack offsets of its function.
 */
namespace EvvaTo.Linkers.ColdFire
{
    using System;
    using System.IO;
    using EvvaTo.Utility;

    /// <summary>
    /// Translates one intermediate instruction at a time into target code. All state lives in
    /// static fields here and in NorvaVan32Net (cmd, dati, j, errore, pc, start), so instructions
    /// must be fed strictly in program order and one at a time.
    /// </summary>
    public class Cp
    {
        /// <summary>
        /// Prefix that cerca_stringa joins to "STRING.$$$" by plain concatenation, so when it names
        /// a directory it must end with a path separator.
        /// </summary>
        public static string AppPath = string.Empty;
        /// <summary>
        /// The break-point line built by the latest file_brk call. It is held back until the next
        /// call decides whether to write it, or until close_brk flushes it.
        /// </summary>
        private static string str_brk;
        /// <summary>
        /// obrk1 and obrk2 are the numbers parsed from the held entry; file_brk compares them with
        /// the next entry's first number. obrk2 is -1 when the held entry had no BRK field.
        /// </summary>
        private static int obrk1;
        private static int obrk2;
        /// <summary>
        /// First number of the held entry, compared against obrk1 and obrk2 when the next entry
        /// arrives; init_brk starts it at -1.
        /// </summary>
        private static int on;
        /// <summary>
        /// Operand of the pending push recorded by set_push_*. Only set_push_kf writes push_v2,
        /// which holds the other 32-bit half of a double.
        /// </summary>
        public static int push_v1;
        public static int push_v2;
        /// <summary>
        /// Nonzero after an _$STB whose second token is BRK-2. While it is set, RETURN and
        /// RETURN_FUNCTION record a break-point at their return using debug_str, which holds that
        /// _$STB line. Only the next _$STB clears it.
        /// </summary>
        public static sbyte debug_ret;
        public static string debug_str;
        /// <summary>
        /// Set by _$STACK_SIZE. RETURN_FUNCTION passes it to end_fun, and get_param uses it to
        /// place negative tipo-9 offsets, so it must be set for the current function before either
        /// runs.
        /// </summary>
        public static int stack_size;

        /// <summary>
        /// Writes the last held break-point line, which file_brk never writes itself because each
        /// line waits for its successor, then flushes and closes fbp. Call it once, after the final
        /// file_brk.
        /// </summary>
        public static void close_brk()
        {
            BuilderUtils.fprintf(NorvaVan32Net.fbp, str_brk);
            NorvaVan32Net.fbp.Flush();
            NorvaVan32Net.fbp.Close();
        }

        /// <summary>
        /// Sets the comparison state that the first file_brk call sees: obrk1 = obrk2 = 0 and on =
        /// -1. Call it before the first break-point of a build.
        /// </summary>
        public static void init_brk()
        {
            obrk1 = obrk2 = 0;
            on = -1;
        }

        /// <summary>
        /// Finds a label's value in two files under pth. A first-field match in "LB.$$$" returns
        /// its second field unchanged. Otherwise a match in "GLOBAL.$$$" returns its second field
        /// minus NorvaVan32Net.start. If neither file has the label, the result is -1. Each whole
        /// file is read on every call, and the first matching line wins, so a duplicated label
        /// yields its earliest entry.
        /// </summary>
        public static int cerca_label(string str, string pth)
        {
            string[] lines;
            string c;

            lines = File.ReadAllLines(pth + "LB.$$$");
            int i = 0;

            foreach (string line in lines)
            {
                string f = line;
                // Lines are split on single spaces and only fields 0 and 1 are used, so trailing
                // fields are ignored. A line without a space, or with a non-numeric second field,
                // throws.
                string[] ss = f.Split(' ');
                c = ss[0];
                i = int.Parse(ss[1]);

                if (c == str)
                {
                    return i;
                }
            }

            // Subtracting start turns a value stored as pc + start, the form compila_LABEL writes
            // for global labels, back into the pc scale of local entries. Example: a global value
            // of 4608 with start 4096 returns 512.
            lines = File.ReadAllLines(pth + "GLOBAL.$$$");

            i = 0;

            foreach (string line in lines)
            {
                string f = line;
                string[] ss = f.Split(' ');
                c = ss[0];
                i = int.Parse(ss[1]);

                if (c == str)
                {
                    return i - NorvaVan32Net.start;
                }
            }

            return -1;
        }

        /// <summary>
        /// Each Cp handler compares NorvaVan32Net.cmd with its own distinct literal and returns at
        /// once otherwise, so at most one of them emits code per call. Handlers write errore only
        /// on a match, so an unrecognised command leaves errore as the caller set it. The checks
        /// read cmd rather than dati, so PUSH overwriting dati through cerca_stringa does not
        /// disturb the handlers that follow.
        /// </summary>
        public static void tab_compila()
        {
            ColdFire.compila_PROT();
            ColdFire.compila_UNPROT();
            compila_DEBUG();
            compila_LABEL();

            compila_PUSH();
            compila_PUSHB();
            compila_PUSHBN();
            compila_PUSHP();
            compila_PUSHX();
            compila_PUSHY();
            compila_VECT();
            compila_VECTP();

            compila_ASSIGN();
            compila_ASSIGNV();
            compila_ASSIGNP();
            compila_ASSIGNY();

            compila_ADD();
            compila_SUB();
            compila_MUL();
            compila_DIV();
            compila_SQR();
            compila_SIN();
            compila_COS();
            compila_TAN();
            compila_ASIN();
            compila_ACOS();
            compila_ATAN();

            compila_NEG();
            compila_AND();
            compila_OR();
            compila_XOR();
            compila_NOT();
            compila_SHR();
            compila_SHL();

            compila_EQ();
            compila_NEQ();
            compila_GT();
            compila_GE();
            compila_LT();
            compila_LE();

            compila_ANDC();
            compila_ORC();
            compila_NOTC();

            compila_PUSA();
            compila_JMP();
            compila_JMPF();
            compila_JMPV();
            compila_JMPE();
            compila_JMPNE();
            compila_JMPLT();
            compila_JMPLE();
            compila_JMPGT();
            compila_JMPGE();
            compila_CALL();
            compila_GOSUB();
            compila_RETURN();
            compila_RETF();
            compila_STACK();
            compila_INC();
            compila_DEC();
            compila_TOFLOAT();
            compila_TOLONG();
            compila_SETB();
            compila_RESB();

            Cplc.compila_plcLD();
            Cplc.compila_plcLDN();
            Cplc.compila_plcAND();
            Cplc.compila_plcANDN();
            Cplc.compila_plcOR();
            Cplc.compila_plcORN();
            Cplc.compila_plcPUSH();
            Cplc.compila_plcANDS();
            Cplc.compila_plcORS();
            Cplc.compila_plcOUT();
            Cplc.compila_plcOUTN();
            Cplc.compila_plcSET();
            Cplc.compila_plcRES();
            Cplc.compila_plcTON();
            Cplc.compila_plcTOFF();
            Cplc.compila_plcTP();
            Cplc.compila_plcUP();
            Cplc.compila_plcDOWN();
            Cplc.compila_plcCUP();
            Cplc.compila_plcCDOWN();
            Cplc.compila_plcCRES();
        }

        /// <summary>
        /// Emits a load, inc_d0 and store back at the width the form gives. Form 3 (LONG at a tipo
        /// 1, 6, 8 or 9 address) is 32-bit. The INT/UINT forms and their tipo-3 (0x10) variants are
        /// 16-bit. The CHAR/UCHAR forms, including the tipo-5 codes 0x56/0x57, are 8-bit. Any other
        /// form, such as a '#' constant or -1 from a failed decode, sets errore 2 after only the
        /// scrivi_push.
        /// </summary>
        private static void compila_INC()
        {
            if (NorvaVan32Net.cmd == "INC")
            {
                ColdFire.scrivi_push();
                // get_param reads the rest of the line from j, where the operand list starts after
                // the command, and leaves its results in var.
                get_param(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                sbyte b = var.form;
                switch (b)
                {
                    case 3:
                        ColdFire.ld_d0_mem(var.ad);
                        ColdFire.inc_d0();
                        ColdFire.ld_mem_d0(var.ad);
                        NorvaVan32Net.errore = 0;
                        return;

                    case 4:
                    case 5:
                    case 20:
                    case 21:
                        ColdFire.ldw_d0_mem(var.ad);
                        ColdFire.inc_d0();
                        ColdFire.ldw_mem_d0(var.ad);
                        NorvaVan32Net.errore = 0;
                        return;

                    case 6:
                    case 7:
                    case 22:
                    case 23:
                    case 86:
                    case 87:
                        ColdFire.ldb_d0_mem(var.ad, 0);
                        ColdFire.inc_d0();
                        ColdFire.ldb_mem_d0(var.ad);
                        NorvaVan32Net.errore = 0;
                        return;

                    default:
                        NorvaVan32Net.errore = 2;
                        return;
                }
            }
        }

        /// <summary>
        /// Converts only when the running expression is integer (expr_float 0). On a float
        /// expression, nothing is emitted beyond the scrivi_push, and the handler still reports
        /// success.
        /// </summary>
        private static void compila_TOFLOAT()
        {
            if (NorvaVan32Net.cmd == "CVFLOAT")
            {
                ColdFire.scrivi_push();
                if (NorvaVan32Net.expr_float == 0)
                {
                    ColdFire.cv_ltof();
                }
                NorvaVan32Net.errore = 0;
            }
        }

        private static void compila_SETB()
        {
            if (NorvaVan32Net.cmd == "SETBIT")
            {
                ColdFire.scrivi_push();
                // get_param1 is used here because its second field is the bit number that set_bit
                // checks against the variable's width.
                get_param1(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                set_bit();
            }
        }

        private static void compila_RESB()
        {
            if (NorvaVan32Net.cmd == "RESBIT")
            {
                ColdFire.scrivi_push();
                get_param1(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                res_bit();
            }
        }

        /// <summary>
        /// ORs a single-bit mask from mskor into the variable at var.ad, using a 32-, 16- or 8-bit
        /// memory operation chosen by form. It reads var exactly as the last get_param1 left it.
        /// The bit must fit the width (0..31, 0..15 or 0..7); otherwise errore becomes 7 and
        /// nothing is emitted. Example: a UINT (form 4) with bit 5 loads 0x20 into d0 and emits
        /// orw_mem_d0. Forms outside the lists give errore 2, including -1 and the tipo-4 and
        /// tipo-5 codes.
        /// </summary>
        public static void set_bit()
        {
            sbyte b = var.form;

            switch (b) 
            {
                case 3:
                case 19:
                    if (var.bit >= 0 && var.bit < 32) 
                    {
                        // The (int) cast keeps the uint's bit pattern; for bit 31, 0x80000000
                        // arrives as int.MinValue.
                        ColdFire.ld_d0_k((int)mskor[var.bit]);
                        ColdFire.orl_mem_d0(var.ad);
                        NorvaVan32Net.errore = 0;
                        return;
                    }
                    NorvaVan32Net.errore = 7;
                    return;

                case 4:
                case 5:
                case 20:
                case 21:
                    if (var.bit >= 0 && var.bit < 16)
                    {
                        ColdFire.ld_d0_k((int)mskor[var.bit]);
                        ColdFire.orw_mem_d0(var.ad);
                        NorvaVan32Net.errore = 0;
                        return;
                    }
                    NorvaVan32Net.errore = 7;
                    return;

                case 6:
                case 7:
                case 22:
                case 23:
                    if (var.bit >= 0 && var.bit < 8)
                    {
                        ColdFire.ld_d0_k((int)mskor[var.bit]);
                        ColdFire.orb_mem_d0(var.ad);
                        NorvaVan32Net.errore = 0;
                        return;
                    }
                    NorvaVan32Net.errore = 7;
                    return;

                default:
                    NorvaVan32Net.errore = 2;
                    return;
            }
        }

        /// <summary>
        /// Counterpart of set_bit that ANDs with mskand, whose entries have one zero bit. Bit 5
        /// uses 0xFFFFFFDF, which the (int) cast passes as -33, clearing only bit 5. The accepted
        /// forms, bit ranges and errore codes are the same as in set_bit.
        /// </summary>
        public static void res_bit()
        {
            sbyte b = var.form;

            switch (b)
            {
                case 3:
                case 19:
                    if (var.bit >= 0 && var.bit < 32)
                    {
                        ColdFire.ld_d0_k((int)mskand[var.bit]);
                        ColdFire.andl_mem_d0(var.ad);
                        NorvaVan32Net.errore = 0;
                        return;
                    }
                    NorvaVan32Net.errore = 7;
                    return;

                case 4:
                case 5:
                case 20:
                case 21:
                    if (var.bit >= 0 && var.bit < 16)
                    {
                        ColdFire.ld_d0_k((int)mskand[var.bit]);
                        ColdFire.andw_mem_d0(var.ad);
                        NorvaVan32Net.errore = 0;
                        return;
                    }
                    NorvaVan32Net.errore = 7;
                    return;

                case 6:
                case 7:
                case 22:
                case 23:
                    if (var.bit >= 0 && var.bit < 8)
                    {
                        ColdFire.ld_d0_k((int)mskand[var.bit]);
                        ColdFire.andb_mem_d0(var.ad);
                        NorvaVan32Net.errore = 0;
                        return;
                    }
                    NorvaVan32Net.errore = 7;
                    return;

                default:
                    NorvaVan32Net.errore = 2;
                    return;
            }
        }

        /// <summary>
        /// All five integer conversions emit the same cv_ftol, and only when the expression is
        /// float. The target width named by the command is not used by this method.
        /// </summary>
        private static void compila_TOLONG()
        {
            if (NorvaVan32Net.cmd == "CVLONG" || NorvaVan32Net.cmd == "CVINT" || NorvaVan32Net.cmd == "CVUINT" || NorvaVan32Net.cmd == "CVCHAR" || NorvaVan32Net.cmd == "CVUCHAR")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.cv_ftol();
                }
                NorvaVan32Net.errore = 0;
            }
        }

        private static void compila_DEC()
        {
            if (NorvaVan32Net.cmd == "DEC")
            {
                ColdFire.scrivi_push();
                get_param(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                sbyte b = var.form;
                switch (b)
                {
                    case 3:
                        ColdFire.ld_d0_mem(var.ad);
                        ColdFire.dec_d0();
                        ColdFire.ld_mem_d0(var.ad);
                        NorvaVan32Net.errore = 0;
                        return;

                    case 4:
                    case 5:
                    case 20:
                    case 21:
                        ColdFire.ldw_d0_mem(var.ad);
                        ColdFire.dec_d0();
                        ColdFire.ldw_mem_d0(var.ad);
                        NorvaVan32Net.errore = 0;
                        return;

                    case 6:
                    case 7:
                    case 22:
                    case 23:
                    case 86:
                    case 87:
                        ColdFire.ldb_d0_mem(var.ad, 0);
                        ColdFire.dec_d0();
                        ColdFire.ldb_mem_d0(var.ad);
                        NorvaVan32Net.errore = 0;
                        return;

                    default:
                        NorvaVan32Net.errore = 2;
                        return;
                }
            }
        }

        /// <summary>
        /// Code 23: records a pending push of a float variable whose address is var. Like every
        /// set_push_* method, it only sets flag_push and, where there is an argument, push_v1.
        /// </summary>
        public static void set_push_vf(int var)
        {
            NorvaVan32Net.flag_push = 23;
            push_v1 = var;
        }

        /// <summary>
        /// Code 1: 32-bit variable. compila_PUSH uses it for the LONG forms 3, 0x13 and 0x43.
        /// </summary>
        public static void set_push_v(int var)
        {
            NorvaVan32Net.flag_push = 1;
            push_v1 = var;
        }

        /// <summary>
        /// Code 2: compila_PUSH uses it for the INT forms 5, 0x15 and 0x45.
        /// </summary>
        public static void set_pushwe_v(int var)
        {
            NorvaVan32Net.flag_push = 2;
            push_v1 = var;
        }

        /// <summary>
        /// Code 3: compila_PUSH uses it for the UINT forms 4, 0x14 and 0x44.
        /// </summary>
        public static void set_pushw_v(int var)
        {
            NorvaVan32Net.flag_push = 3;
            push_v1 = var;
        }

        /// <summary>
        /// Code 4: compila_PUSH uses it for the CHAR forms 7, 0x17, 0x47 and 0x57.
        /// </summary>
        public static void set_pushbe_v(int var)
        {
            NorvaVan32Net.flag_push = 4;
            push_v1 = var;
        }

        /// <summary>
        /// Code 5: compila_PUSH uses it for the UCHAR forms 6, 0x16, 70 and 0x56.
        /// </summary>
        public static void set_pushb_v(int var)
        {
            NorvaVan32Net.flag_push = 5;
            push_v1 = var;
        }

        /// <summary>
        /// Code 12: pending push of an address rather than of the value stored there. compila_PUSHP
        /// supplies var.ad, possibly offset into a stack slot.
        /// </summary>
        public static void set_push_ad(int var)
        {
            NorvaVan32Net.flag_push = 12;
            push_v1 = var;
        }

        /// <summary>
        /// Code 6: pending push of an integer constant. It is used for '#' operands and for string
        /// addresses taken from STRING.$$$.
        /// </summary>
        public static void set_push_k(int var)
        {
            NorvaVan32Net.flag_push = 6;
            push_v1 = var;
        }

        /// <summary>
        /// Code 7: 32-bit register push with no operand. It follows a LONG call return and a 32-bit
        /// tipo-7 PUSH.
        /// </summary>
        public static void set_push_reg()
        {
            NorvaVan32Net.flag_push = 7;
        }

        /// <summary>
        /// Code 10: unsigned byte register, used after UCHAR returns and tipo-7 UCHAR pushes.
        /// </summary>
        public static void set_push_regb()
        {
            NorvaVan32Net.flag_push = 10;
        }

        /// <summary>
        /// Code 11: signed byte register, used after CHAR returns and tipo-7 CHAR pushes.
        /// </summary>
        public static void set_push_regbe()
        {
            NorvaVan32Net.flag_push = 11;
        }

        /// <summary>
        /// Code 8: unsigned 16-bit register, used after UINT returns and tipo-7 UINT pushes.
        /// </summary>
        public static void set_push_regw()
        {
            NorvaVan32Net.flag_push = 8;
        }

        /// <summary>
        /// Code 9: signed 16-bit register, used after INT returns and tipo-7 INT pushes.
        /// </summary>
        public static void set_push_regwe()
        {
            NorvaVan32Net.flag_push = 9;
        }

        /// <summary>
        /// Code 21: splits a double into two 32-bit halves in BitConverter's byte order. push_v2
        /// takes bytes 0..3 and push_v1 bytes 4..7, each built with the lowest-indexed byte least
        /// significant. On a little-endian host, 1.0 gives push_v2 = 0 and push_v1 = 0x3FF00000.
        /// </summary>
        public static void set_push_kf(double var)
        {
            NorvaVan32Net.flag_push = 21;
            byte[] b = new byte[8];

            b = BitConverter.GetBytes(var);
            // These sums run in the default unchecked context, so a top byte of 0x80 or more wraps
            // to a negative int while the bit pattern is kept. Example: -2.0 gives push_v1 =
            // 0xC0000000, stored as -1073741824.
            push_v2 = (b[0] + b[1] * 256 + b[2] * 0x10000 + b[3] * 0x1000000);
            push_v1 = (b[4] + b[5] * 256 + b[6] * 0x10000 + b[7] * 0x1000000);
        }

        /// <summary>
        /// Returns the integer on line ns, counting from 0, of AppPath + "STRING.$$$"; it skips ns
        /// lines and parses the next. Example: ns = 2 skips two lines and parses the third. If the
        /// file runs out before the wanted line, errore becomes 6 and 0 is returned. A non-numeric
        /// line makes int.Parse throw.
        /// </summary>
        public static int cerca_stringa(int ns)
        {
            int i;
            
            StreamReader reader = new StreamReader(AppPath + "STRING.$$$");

            for (i = 0; i < ns; i++)
            {
                // Each line read goes into NorvaVan32Net.dati, so after this method dati holds the
                // last line read instead of the instruction text.
                NorvaVan32Net.dati = reader.ReadLine();
                if (NorvaVan32Net.dati == null)
                {
                    NorvaVan32Net.errore = 6;
                }
            }

            NorvaVan32Net.dati = reader.ReadLine();
            if (NorvaVan32Net.dati == null)
            {
                NorvaVan32Net.errore = 6;
                reader.Close();
                return 0;
            }

            int value = int.Parse(NorvaVan32Net.dati);
            reader.Close();
            return value;
        }

        /// <summary>
        /// The arithmetic handlers choose the float or integer emitter from expr_float, which tells
        /// whether the current expression is float. They emit no scrivi_push of their own.
        /// </summary>
        private static void compila_ADD()
        {
            if (NorvaVan32Net.cmd == "+")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.addf();
                }
                else
                {
                    ColdFire.add();
                }
                NorvaVan32Net.errore = 0;
            }
        }

        private static void compila_SUB()
        {
            if (NorvaVan32Net.cmd == "-")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.subf();
                }
                else
                {
                    ColdFire.sub();
                }
                NorvaVan32Net.errore = 0;
            }
        }

        private static void compila_MUL()
        {
            if (NorvaVan32Net.cmd == "*")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.mulf();
                }
                else
                {
                    ColdFire.mul();
                }
                NorvaVan32Net.errore = 0;
            }
        }

        private static void compila_DIV()
        {
            if (NorvaVan32Net.cmd == "/")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.divf();
                }
                else
                {
                    ColdFire.div();
                }
                NorvaVan32Net.errore = 0;
            }
        }

        /// <summary>
        /// SQR and the trigonometric handlers that follow exist only in float form. On an integer
        /// expression they emit nothing and set errore 3.
        /// </summary>
        private static void compila_SQR()
        {
            if (NorvaVan32Net.cmd == "SQR")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.f_sqr();
                    NorvaVan32Net.errore = 0;
                }
                else
                {
                    NorvaVan32Net.errore = 3;
                }
            }
        }

        private static void compila_SIN()
        {
            if (NorvaVan32Net.cmd == "SIN")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.f_sin();
                    NorvaVan32Net.errore = 0;
                }
                else
                {
                    NorvaVan32Net.errore = 3;
                }
            }
        }

        private static void compila_COS()
        {
            if (NorvaVan32Net.cmd == "COS")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.f_cos();
                    NorvaVan32Net.errore = 0;
                }
                else
                {
                    NorvaVan32Net.errore = 3;
                }
            }
        }

        private static void compila_TAN()
        {
            if (NorvaVan32Net.cmd == "TAN")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.f_tan();
                    NorvaVan32Net.errore = 0;
                }
                else
                {
                    NorvaVan32Net.errore = 3;
                }
            }
        }

        private static void compila_ASIN()
        {
            if (NorvaVan32Net.cmd == "ASIN")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.f_asin();
                    NorvaVan32Net.errore = 0;
                }
                else
                {
                    NorvaVan32Net.errore = 3;
                }
            }
        }

        private static void compila_ACOS()
        {
            if (NorvaVan32Net.cmd == "ACOS")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.f_acos();
                    NorvaVan32Net.errore = 0;
                }
                else
                {
                    NorvaVan32Net.errore = 3;
                }
            }
        }

        private static void compila_ATAN()
        {
            if (NorvaVan32Net.cmd == "ATAN")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.f_atan();
                    NorvaVan32Net.errore = 0;
                }
                else
                {
                    NorvaVan32Net.errore = 3;
                }
            }
        }

        /// <summary>
        /// Negation works on both kinds, selecting negf or neg from expr_float.
        /// </summary>
        private static void compila_NEG()
        {
            if (NorvaVan32Net.cmd == "NEG")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.negf();
                }
                else
                {
                    ColdFire.neg();
                }
                NorvaVan32Net.errore = 0;
            }
        }

        /// <summary>
        /// The bitwise and shift operators (&amp;, |, ^, ~, &gt;&gt;, &lt;&lt;) are integer-only. A
        /// float expression gets errore 3 and no code.
        /// </summary>
        private static void compila_AND()
        {
            if (NorvaVan32Net.cmd == "&")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    NorvaVan32Net.errore = 3;
                }
                else
                {
                    ColdFire.and();
                    NorvaVan32Net.errore = 0;
                }
            }
        }

        private static void compila_OR()
        {
            if (NorvaVan32Net.cmd == "|")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    NorvaVan32Net.errore = 3;
                }
                else
                {
                    ColdFire.or();
                    NorvaVan32Net.errore = 0;
                }
            }
        }

        private static void compila_XOR()
        {
            if (NorvaVan32Net.cmd == "^")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    NorvaVan32Net.errore = 3;
                }
                else
                {
                    ColdFire.xor();
                    NorvaVan32Net.errore = 0;
                }
            }
        }

        private static void compila_NOT()
        {
            if (NorvaVan32Net.cmd == "~")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    NorvaVan32Net.errore = 3;
                }
                else
                {
                    ColdFire.not();
                    NorvaVan32Net.errore = 0;
                }
            }
        }

        private static void compila_SHR()
        {
            if (NorvaVan32Net.cmd == ">>")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    NorvaVan32Net.errore = 3;
                }
                else
                {
                    ColdFire.shiftr();
                    NorvaVan32Net.errore = 0;
                }
            }
        }

        private static void compila_SHL()
        {
            if (NorvaVan32Net.cmd == "<<")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    NorvaVan32Net.errore = 3;
                }
                else
                {
                    ColdFire.shiftl();
                    NorvaVan32Net.errore = 0;
                }
            }
        }

        /// <summary>
        /// Each comparison first emits the float or integer compare of the stacked operands, then
        /// the shared condition step. The same two-step shape holds for =, &lt;&gt;, &gt;, &gt;=,
        /// &lt; and &lt;=.
        /// </summary>
        private static void compila_EQ()
        {
            if (NorvaVan32Net.cmd == "=")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.cmp_stackf();
                }
                else
                {
                    ColdFire.cmp_stack();
                }
                ColdFire.cmp_eq();
                NorvaVan32Net.errore = 0;
            }
        }

        private static void compila_NEQ()
        {
            if (NorvaVan32Net.cmd == "<>")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.cmp_stackf();
                }
                else
                {
                    ColdFire.cmp_stack();
                }
                ColdFire.cmp_ne();
                NorvaVan32Net.errore = 0;
            }
        }

        private static void compila_GT()
        {
            if (NorvaVan32Net.cmd == ">")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.cmp_stackf();
                }
                else
                {
                    ColdFire.cmp_stack();
                }
                ColdFire.cmp_gt();
                NorvaVan32Net.errore = 0;
            }
        }

        private static void compila_GE()
        {
            if (NorvaVan32Net.cmd == ">=")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.cmp_stackf();
                }
                else
                {
                    ColdFire.cmp_stack();
                }
                ColdFire.cmp_ge();
                NorvaVan32Net.errore = 0;
            }
        }

        private static void compila_LT()
        {
            if (NorvaVan32Net.cmd == "<")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.cmp_stackf();
                }
                else
                {
                    ColdFire.cmp_stack();
                }
                ColdFire.cmp_lt();
                NorvaVan32Net.errore = 0;
            }
        }

        private static void compila_LE()
        {
            if (NorvaVan32Net.cmd == "<=")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.cmp_stackf();
                }
                else
                {
                    ColdFire.cmp_stack();
                }
                ColdFire.cmp_le();
                NorvaVan32Net.errore = 0;
            }
        }

        /// <summary>
        /// &amp;&amp; and ! refuse float expressions with errore 3, while || below emits or_stack
        /// for either kind.
        /// </summary>
        private static void compila_ANDC()
        {
            if (NorvaVan32Net.cmd == "&&")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    NorvaVan32Net.errore = 3;
                }
                else
                {
                    ColdFire.and_stack();
                    NorvaVan32Net.errore = 0;
                }
            }
        }

        private static void compila_ORC()
        {
            if (NorvaVan32Net.cmd == "||")
            {
                ColdFire.or_stack();
                NorvaVan32Net.errore = 0;
            }
        }

        private static void compila_NOTC()
        {
            if (NorvaVan32Net.cmd == "!")
            {
                if (NorvaVan32Net.expr_float != 0)
                {
                    NorvaVan32Net.errore = 3;
                }
                else
                {
                    ColdFire.not_stack();
                    NorvaVan32Net.errore = 0;
                }
            }
        }

        /// <summary>
        /// scrivi_push runs first. The target is then read with get_label from dati at j, and an
        /// unconditional jump is emitted.
        /// </summary>
        private static void compila_JMP()
        {
            if (NorvaVan32Net.cmd == "JMP")
            {
                ColdFire.scrivi_push();
                get_label();
                ColdFire.jump(NorvaVan32Net.label);
                NorvaVan32Net.errore = 0;
            }
        }

        /// <summary>
        /// A conditional jump on the value the expression left. expr_float selects jumpf_f or
        /// jump_f; JMPV below differs only in the emitters it calls. Neither emits a scrivi_push
        /// first.
        /// </summary>
        private static void compila_JMPF()
        {
            if (NorvaVan32Net.cmd == "JMPF")
            {
                get_label();
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.jumpf_f(NorvaVan32Net.label);
                }
                else
                {
                    ColdFire.jump_f(NorvaVan32Net.label);
                }
                NorvaVan32Net.errore = 0;
            }
        }

        private static void compila_JMPV()
        {
            if (NorvaVan32Net.cmd == "JMPV")
            {
                get_label();
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.jumpf_v(NorvaVan32Net.label);
                }
                else
                {
                    ColdFire.jump_v(NorvaVan32Net.label);
                }
                NorvaVan32Net.errore = 0;
            }
        }

        /// <summary>
        /// Compare-and-branch: the float or integer stack compare is emitted, then the conditional
        /// jump to the label read first. The siblings below match the literals JMNE, JMLT, JMLE,
        /// JMGT and JMGE, not JMP-prefixed ones.
        /// </summary>
        private static void compila_JMPE()
        {
            if (NorvaVan32Net.cmd == "JMPE")
            {
                get_label();
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.cmp_stackf();
                }
                else
                {
                    ColdFire.cmp_stack();
                }
                NorvaVan32Net.errore = 0;
                ColdFire.jump_eq(NorvaVan32Net.label);
            }
        }

        private static void compila_JMPNE()
        {
            if (NorvaVan32Net.cmd == "JMNE")
            {
                get_label();
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.cmp_stackf();
                }
                else
                {
                    ColdFire.cmp_stack();
                }
                NorvaVan32Net.errore = 0;
                ColdFire.jump_ne(NorvaVan32Net.label);
            }
        }

        private static void compila_JMPLT()
        {
            if (NorvaVan32Net.cmd == "JMLT")
            {
                get_label();
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.cmp_stackf();
                }
                else
                {
                    ColdFire.cmp_stack();
                }
                NorvaVan32Net.errore = 0;
                ColdFire.jump_lt(NorvaVan32Net.label);
            }
        }

        private static void compila_JMPLE()
        {
            if (NorvaVan32Net.cmd == "JMLE")
            {
                get_label();
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.cmp_stackf();
                }
                else
                {
                    ColdFire.cmp_stack();
                }
                NorvaVan32Net.errore = 0;
                ColdFire.jump_le(NorvaVan32Net.label);
            }
        }

        private static void compila_JMPGT()
        {
            if (NorvaVan32Net.cmd == "JMGT")
            {
                get_label();
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.cmp_stackf();
                }
                else
                {
                    ColdFire.cmp_stack();
                }
                NorvaVan32Net.errore = 0;
                ColdFire.jump_gt(NorvaVan32Net.label);
            }
        }

        private static void compila_JMPGE()
        {
            if (NorvaVan32Net.cmd == "JMGE")
            {
                get_label();
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.cmp_stackf();
                }
                else
                {
                    ColdFire.cmp_stack();
                }
                NorvaVan32Net.errore = 0;
                ColdFire.jump_ge(NorvaVan32Net.label);
            }
        }

        /// <summary>
        /// Pushes a label's value: scrivi_push, then the next token becomes the argument of
        /// push_label.
        /// </summary>
        private static void compila_PUSA()
        {
            if (NorvaVan32Net.cmd == "PUSA")
            {
                ColdFire.scrivi_push();
                get_label();
                ColdFire.push_label(NorvaVan32Net.label);
                NorvaVan32Net.errore = 0;
            }
        }

        /// <summary>
        /// Subroutine call by label, after scrivi_push. Unlike CALL, it does no stack cleanup or
        /// return-type handling.
        /// </summary>
        private static void compila_GOSUB()
        {
            if (NorvaVan32Net.cmd == "GOSUB")
            {
                ColdFire.scrivi_push();
                get_label();
                ColdFire.call_label(NorvaVan32Net.label);
                NorvaVan32Net.errore = 0;
            }
        }

        /// <summary>
        /// Takes the next token as the frame size and keeps it in stack_size, then emits begin_fun
        /// with it. A non-numeric token makes int.Parse throw.
        /// </summary>
        private static void compila_STACK()
        {
            if (NorvaVan32Net.cmd == "_$STACK_SIZE")
            {
                ColdFire.scrivi_push();
                get_label();
                stack_size = int.Parse(NorvaVan32Net.label);
                ColdFire.begin_fun(stack_size);
                NorvaVan32Net.errore = 0;
            }
        }

        /// <summary>
        /// The type token picks the size passed to return_val: FLOAT 8, LONG/ULONG 4, INT/UINT 2,
        /// CHAR/UCHAR 1. Any other token emits no return_val. end_fun(stack_size) and return_call
        /// follow in every case.
        /// </summary>
        private static void compila_RETF()
        {
            if (NorvaVan32Net.cmd == "RETURN_FUNCTION")
            {
                ColdFire.scrivi_push();
                get_label();
                if (NorvaVan32Net.label == "FLOAT")
                {
                    ColdFire.return_val(8);
                }
                if (NorvaVan32Net.label == "LONG" || NorvaVan32Net.label == "ULONG")
                {
                    ColdFire.return_val(4);
                }
                if (NorvaVan32Net.label == "INT" || NorvaVan32Net.label == "UINT")
                {
                    ColdFire.return_val(2);
                }
                if (NorvaVan32Net.label == "CHAR" || NorvaVan32Net.label == "UCHAR")
                {
                    ColdFire.return_val(1);
                }
                ColdFire.end_fun(stack_size);
                // The deferred break-point takes pc + start as it stands between end_fun and
                // return_call.
                if (debug_ret != 0)
                {
                    file_brk(debug_str, NorvaVan32Net.pc + NorvaVan32Net.start);
                }
                ColdFire.return_call();
                NorvaVan32Net.errore = 0;
            }
        }

        /// <summary>
        /// Plain return with no value or frame handling: only the optional deferred break-point and
        /// return_call.
        /// </summary>
        private static void compila_RETURN()
        {
            if (NorvaVan32Net.cmd == "RETURN")
            {
                ColdFire.scrivi_push();
                if (debug_ret != 0)
                {
                    file_brk(debug_str, NorvaVan32Net.pc + NorvaVan32Net.start);
                }
                ColdFire.return_call();
                NorvaVan32Net.errore = 0;
            }
        }

        /// <summary>
        /// Emits a call and then undoes its argument pushes and records its result. The target and
        /// the type list come from splitting the whole dati line.
        /// </summary>
        private static void compila_CALL()
        {
            string str = "";
            sbyte b = 0;
            int num2 = 0;
            int num = 0;
            char[] chArray = new char[] { ' ', ',' };

            if (NorvaVan32Net.cmd == "CALL")
            {
                num = 0;
                b = (sbyte)num;
                num2 = num;
                // The split is on spaces and commas. Field 0 is the command, field 1 the target,
                // field 2 the return type, and any later fields the argument types.
                string[] strArray = BuilderExtension.Split(NorvaVan32Net.dati, chArray, true);
                
                // A '#' target is either the word STACK, giving call_stack with no preceding
                // scrivi_push, or a numeric address for call_ad. Any other target is called by
                // label.
                if (strArray[1].Contains("#"))
                {
                    if (strArray[1].Contains("STACK"))
                    {
                        ColdFire.call_stack();
                    }
                    else
                    {
                        ColdFire.scrivi_push();
                        strArray[1] = strArray[1].Replace("#", "").Trim();
                        ColdFire.call_ad(int.Parse(strArray[1]));
                    }
                }
                else
                {
                    ColdFire.scrivi_push();
                    ColdFire.call_label(strArray[1]);
                }
                
                // The first field from index 2 is kept as the return type; each later one adds its
                // size. FLOAT counts 8 bytes, every other listed type 4, and unknown tokens
                // nothing. Example: "CALL F LONG FLOAT INT CHAR" has return type LONG and 8 + 4 +
                // 4 = 16 bytes, so add_sp(16) follows the call.
                for (int i = 2; i < strArray.Length; i++)
                {
                    NorvaVan32Net.label = strArray[i];
                    if (b == 0)
                    {
                        str = NorvaVan32Net.label;
                        b = 1;
                    }
                    else
                    {
                        if (NorvaVan32Net.label == "FLOAT")
                        {
                            num2 += 8;
                        }
                        if (NorvaVan32Net.label == "LONG" || NorvaVan32Net.label == "ULONG")
                        {
                            num2 += 4;
                        }
                        if (NorvaVan32Net.label == "INT")
                        {
                            num2 += 4;
                        }
                        if (NorvaVan32Net.label == "UINT")
                        {
                            num2 += 4;
                        }
                        if (NorvaVan32Net.label == "CHAR")
                        {
                            num2 += 4;
                        }
                        if (NorvaVan32Net.label == "UCHAR")
                        {
                            num2 += 4;
                        }
                        if (NorvaVan32Net.label == "STRING")
                        {
                            num2 += 4;
                        }
                        if (NorvaVan32Net.label == "PUNT")
                        {
                            num2 += 4;
                        }
                    }
                }

                // add_sp is skipped when no sized arguments were listed. The total is passed as a
                // short.
                if (num2 != 0)
                {
                    ColdFire.add_sp((short)num2);
                }

                // Every return type records a register push before any conversion.
                if (str == "FLOAT")
                {
                    // After a FLOAT return in an integer expression, the result is converted with
                    // cv_ftol. The integer return types below are converted with cv_ltof when the
                    // expression is float.
                    set_push_regf();
                    if (NorvaVan32Net.expr_float == 0)
                    {
                        ColdFire.cv_ftol();
                    }
                }
                if (str == "LONG")
                {
                    set_push_reg();
                    if (NorvaVan32Net.expr_float != 0)
                    {
                        ColdFire.cv_ltof();
                    }
                }
                if (str == "INT")
                {
                    set_push_regwe();
                    if (NorvaVan32Net.expr_float != 0)
                    {
                        ColdFire.cv_ltof();
                    }
                }
                if (str == "UINT")
                {
                    set_push_regw();
                    if (NorvaVan32Net.expr_float != 0)
                    {
                        ColdFire.cv_ltof();
                    }
                }
                if (str == "CHAR")
                {
                    set_push_regbe();
                    if (NorvaVan32Net.expr_float != 0)
                    {
                        ColdFire.scrivi_push();
                        ColdFire.cv_ltof();
                    }
                }
                if (str == "UCHAR")
                {
                    set_push_regb();
                    if (NorvaVan32Net.expr_float != 0)
                    {
                        ColdFire.cv_ltof();
                    }
                }
                NorvaVan32Net.errore = 0;
            }
        }

        /// <summary>
        /// Code 22: float register push, recorded after a call that returns FLOAT.
        /// </summary>
        private static void set_push_regf()
        {
            NorvaVan32Net.flag_push = 22;
        }

        /// <summary>
        /// Stores the top value through the pointer at var.ad with offset mode 0, choosing
        /// popf_punt, pop_punt, popw_punt or popb_punt by form. The value is first converted to the
        /// target's kind: cv_ltof for a float target fed an integer expression, cv_ftol for an
        /// integer target fed a float one. The tipo-4 codes 67..71 only convert and set errore 2.
        /// </summary>
        private static void compila_ASSIGNY()
        {
            if (NorvaVan32Net.cmd == "ASSIGY")
            {
                get_param(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                sbyte b = var.form;
                switch (b)
                {
                    case 1:
                        if (NorvaVan32Net.expr_float == 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        ColdFire.popf_punt(var.ad, 0);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 3:
                    case 19:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.pop_punt(var.ad, 0);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 4:
                    case 5:
                    case 20:
                    case 21:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.popw_punt(var.ad, 0);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 6:
                    case 7:
                    case 22:
                    case 23:
                    case 86:
                    case 87:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.popb_punt(var.ad, 0);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 67:
                    case 68:
                    case 69:
                    case 70:
                    case 71:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.scrivi_push();
                        NorvaVan32Net.errore = 2;
                        break;

                    default:
                        NorvaVan32Net.errore = 2;
                        break;
                }
                // For tipo-4 forms (high nibble 0x40), a ldb_mem_k with constant 1 is emitted 5
                // bytes before var.ad. Example: offset 8 with ad_vsd 0x2000 puts var.ad at 0x201C
                // and the ldb_mem_k at 0x2017.
                if ((var.form & 240) == 0x40)
                {
                    ColdFire.scrivi_push();
                    ColdFire.ldb_mem_k(var.ad - 5, 1);
                }
            }
        }

        /// <summary>
        /// Indexed store through a pointer. ld_punt receives the element width (4, 2 or 1), and the
        /// store uses offset mode 1, the same mode compila_PUSHX reads with. A float target (form
        /// 1) is refused with errore 2. The tipo-4 forms write the PUNTVSD marker and end with
        /// errore 2.
        /// </summary>
        private static void compila_ASSIGNP()
        {
            if (NorvaVan32Net.cmd == "ASSIGP")
            {
                get_param(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                sbyte b = var.form;
                switch (b)
                {
                    case 1:
                        NorvaVan32Net.errore = 2;
                        break;

                    case 3:
                    case 19:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.ld_punt(4);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.pop_punt(var.ad, 1);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 4:
                    case 5:
                    case 20:
                    case 21:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.ld_punt(2);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.popw_punt(var.ad, 1);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 6:
                    case 7:
                    case 22:
                    case 23:
                    case 86:
                    case 87:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.ld_punt(1);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.popb_punt(var.ad, 1);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 67:
                    case 68:
                    case 69:
                    case 70:
                    case 71:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ld_puntvsd();
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.scrivi_push();
                        NorvaVan32Net.errore = 2;
                        break;

                    default:
                        NorvaVan32Net.errore = 2;
                        break;
                }
                if ((var.form & 240) == 0x40)
                {
                    ColdFire.scrivi_push();
                    ColdFire.ldb_mem_k(var.ad - 5, 1);
                }
            }
        }

        /// <summary>
        /// Stores into an element of the vector at var.ad. ld_punt gets the element width (8 for
        /// FLOAT, then 4, 2 or 1), and a pop*_vet emitter writes it. The value is converted to the
        /// target's kind just before the pop. The tipo-4 forms only convert and set errore 2.
        /// </summary>
        private static void compila_ASSIGNV()
        {
            if (NorvaVan32Net.cmd == "ASSIGV")
            {
                get_param(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                sbyte b = var.form;
                switch (b)
                {
                    case 1:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.ld_punt(8);
                        if (NorvaVan32Net.expr_float == 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        ColdFire.popf_vet(var.ad);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 3:
                    case 19:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.ld_punt(4);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.pop_vet(var.ad);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 4:
                    case 5:
                    case 20:
                    case 21:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.ld_punt(2);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.popw_vet(var.ad);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 6:
                    case 7:
                    case 22:
                    case 23:
                    case 86:
                    case 87:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.ld_punt(1);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.popb_vet(var.ad);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 67:
                    case 68:
                    case 69:
                    case 70:
                    case 71:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.scrivi_push();
                        NorvaVan32Net.errore = 2;
                        break;

                    default:
                        NorvaVan32Net.errore = 2;
                        break;
                }
                if ((var.form & 240) == 0x40)
                {
                    ColdFire.scrivi_push();
                    ColdFire.ldb_mem_k(var.ad - 5, 1);
                }
            }
        }

        /// <summary>
        /// Direct store to the variable at var.ad. For tipo-4 forms the address first moves 4 bytes
        /// on, so the trailing ldb_mem_k at var.ad - 5 lands one byte before the original operand
        /// address. Example: offset 8 with ad_vsd 0x2000 stores at 0x2020 and writes the marker at
        /// 0x201B.
        /// </summary>
        private static void compila_ASSIGN()
        {
            int num = 0;
            if (NorvaVan32Net.cmd == "ASSIGN")
            {
                get_param(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                if ((var.form & 240) == 0x40)
                {
                    var.ad += 4;
                }
                sbyte b = var.form;
                switch (b)
                {
                    case 1:
                        if (NorvaVan32Net.expr_float == 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        ColdFire.pop_vf(var.ad);
                        NorvaVan32Net.errore = 0;
                        break;

                    // The integer cases list the plain, tipo-3 (0x10) and tipo-4 (0x40) variants
                    // of each type, and the byte cases also take tipo 5 (0x56, 0x57). Stores of a
                    // float value into them are preceded by cv_ftol.
                    case 3:
                    case 0x13:
                    case 0x43:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.pop_v(var.ad);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 4:
                    case 5:
                    case 20:
                    case 0x15:
                    case 0x44:
                    case 0x45:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.popw_v(var.ad);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 6:
                    case 7:
                    case 0x16:
                    case 0x17:
                    case 70:
                    case 0x47:
                    case 0x56:
                    case 0x57:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.popb_v(var.ad);
                        NorvaVan32Net.errore = 0;
                        break;

                    // The tipo-7 forms go through pop_can with a byte count taken from the base
                    // type. ULONG/LONG (0x62/0x63) give 4, UINT/INT (100/0x65) give 2, and
                    // UCHAR/UCHAR (0x66/0x67) give 1. Example: an INT operand with tipo 7 has form
                    // 5 + 0x60 = 0x65 and passes 2.
                    case 0x62:
                    case 0x63:
                    case 100:
                    case 0x65:
                    case 0x66:
                    case 0x67:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.scrivi_push();
                        if ((var.form == 0x67) || (var.form == 0x66))
                        {
                            num = 1;
                        }
                        if ((var.form == 0x65) || (var.form == 100))
                        {
                            num = 2;
                        }
                        if ((var.form == 0x63) || (var.form == 0x62))
                        {
                            num = 4;
                        }
                        ColdFire.pop_can(num, var.ad);
                        NorvaVan32Net.errore = 0;
                        break;

                    default:
                        NorvaVan32Net.errore = 2;
                        break;
                }
                if ((var.form & 240) == 0x40)
                {
                    ColdFire.scrivi_push();
                    ColdFire.ldb_mem_k(var.ad - 5, 1);
                }
            }
        }

        /// <summary>
        /// Pushes an element address. ld_punt scales by the width (4, 2 or 1), and
        /// push_pvet(var.ad) is emitted after the switch in every case, including those that set
        /// errore 2. The tipo-4 forms write only the PUNTVSD marker.
        /// </summary>
        public static void compila_VECTP()
        {
            if (NorvaVan32Net.cmd == "VETP")
            {
                get_param(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                sbyte b = var.form;
                switch (b)
                {
                    case 1:
                        ColdFire.ld_punt(3);
                        NorvaVan32Net.errore = 2;
                        break;

                    case 3:
                    case 19:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.ld_punt(4);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 4:
                    case 5:
                    case 20:
                    case 21:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.ld_punt(2);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 6:
                    case 7:
                    case 22:
                    case 23:
                    case 86:
                    case 87:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.ld_punt(1);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 67:
                    case 68:
                    case 69:
                    case 70:
                    case 71:
                        ld_puntvsd();
                        NorvaVan32Net.errore = 0;
                        break;

                    default:
                        NorvaVan32Net.errore = 2;
                        break;
                }
                ColdFire.push_pvet(var.ad);
            }
        }

        /// <summary>
        /// Emits no code. It writes the "**** ERRORE: PUNTVSD;" text to the listing stream t and to
        /// ferr, and leaves errore unchanged, so each caller sets errore itself.
        /// </summary>
        private static void ld_puntvsd()
        {
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: PUNTVSD;");
            BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: PUNTVSD;");
        }

        /// <summary>
        /// Reads a vector element onto the stack. For non-tipo-4 forms, ld_punt gets the width (8,
        /// 4, 2 or 1), then the signed or unsigned push*_vet matching the base type is emitted, and
        /// finally the value is converted to the expression's kind. The tipo-4 forms skip ld_punt
        /// and write the PUNTVSD marker.
        /// </summary>
        private static void compila_VECT()
        {
            if (NorvaVan32Net.cmd == "VECT")
            {
                get_param(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                // For LONG in tipo 4 (0x43), the access is bracketed by ldb_mem_k at var.ad + 10,
                // emitted here and again after the switch.
                if (var.form == 0x43)
                {
                    ColdFire.ldb_mem_k(var.ad + 10, 1);
                }
                if ((var.form & 240) == 0x40)
                {
                    ld_puntvsd();
                }
                switch (var.form)
                {
                    case 1:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.ld_punt(8);
                        ColdFire.pushf_vet(var.ad, 1);
                        if (NorvaVan32Net.expr_float == 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        NorvaVan32Net.errore = 0;
                        break;

                    case 3:
                    case 0x13:
                    case 0x43:
                        if (var.form != 0x43)
                        {
                            if (NorvaVan32Net.expr_float != 0)
                            {
                                ColdFire.cv_ftol();
                            }
                            ColdFire.ld_punt(4);
                        }
                        ColdFire.push_vet(var.ad, 1);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        break;

                    case 5:
                    case 0x15:
                    case 0x45:
                        if (var.form != 0x45)
                        {
                            if (NorvaVan32Net.expr_float != 0)
                            {
                                ColdFire.cv_ftol();
                            }
                            ColdFire.ld_punt(2);
                        }
                        ColdFire.pushwe_vet(var.ad, 1);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        break;

                    case 4:
                    case 0x14:
                    case 0x44:
                        if (var.form != 0x44)
                        {
                            if (NorvaVan32Net.expr_float != 0)
                            {
                                ColdFire.cv_ftol();
                            }
                            ColdFire.ld_punt(2);
                        }
                        ColdFire.pushw_vet(var.ad, 1);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        break;

                    case 7:
                    case 0x17:
                    case 0x57:
                    case 0x47:
                        if (var.form != 0x47)
                        {
                            if (NorvaVan32Net.expr_float != 0)
                            {
                                ColdFire.cv_ftol();
                            }
                            ColdFire.ld_punt(1);
                        }
                        ColdFire.pushbe_vet(var.ad, 1);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.scrivi_push();
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        break;

                    case 6:
                    case 0x16:
                    case 0x56:
                    case 70:
                        if (var.form != 70)
                        {
                            if (NorvaVan32Net.expr_float != 0)
                            {
                                ColdFire.cv_ftol();
                            }
                            ColdFire.ld_punt(1);
                        }
                        ColdFire.pushb_vet(var.ad, 1);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        break;

                    default:
                        NorvaVan32Net.errore = 2;
                        break;
                }
                if (var.form == 0x43)
                {
                    ColdFire.scrivi_push();
                    ColdFire.ldb_mem_k(var.ad + 10, 1);
                }
            }
        }

        /// <summary>
        /// Pushes the value that the pointer at var.ad points to, with offset mode 0. The read is
        /// float, 32-bit, signed or unsigned 16-bit, or signed or unsigned 8-bit by form, followed
        /// by conversion to the expression's kind. Every listed form returns early, so only
        /// unlisted forms reach the errore 2 at the end.
        /// </summary>
        public static void compila_PUSHY()
        {
            if (NorvaVan32Net.cmd == "PUSY")
            {
                get_param(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                NorvaVan32Net.errore = 0;
                switch (var.form)
                {
                    case 1:
                        ColdFire.pushf_punt(var.ad, 0);
                        if (NorvaVan32Net.expr_float == 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        NorvaVan32Net.errore = 0;
                        return;

                    case 2:
                    case 3:
                    case 0x13:
                    case 0x43:
                        ColdFire.push_punt(var.ad, 0);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        return;

                    case 5:
                    case 0x15:
                        ColdFire.pushwe_punt(var.ad, 0);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        return;

                    case 4:
                    case 0x14:
                        ColdFire.pushw_punt(var.ad, 0);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        return;

                    case 7:
                    case 0x17:
                    case 0x47:
                    case 0x57:
                        ColdFire.pushbe_punt(var.ad, 0);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        return;

                    case 6:
                    case 0x16:
                    case 70:
                    case 0x56:
                        ColdFire.pushb_punt(var.ad, 0);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        return;
                }
                NorvaVan32Net.errore = 2;
            }
        }

        /// <summary>
        /// PUSX pushes an element addressed by pointer plus scaled index (offset mode 1). The word
        /// cases scale the index by 2 and the byte cases by 1. FLOAT is rejected with errore 2.
        /// </summary>
        public static void compila_PUSHX()
        {
            if (NorvaVan32Net.cmd == "PUSX")
            {
                get_param(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                NorvaVan32Net.errore = 0;
                switch (var.form)
                {
                    case 1:
                        NorvaVan32Net.errore = 2;
                        return;

                    case 2:
                    case 3:
                    case 0x13:
                    case 0x43:
                        // A float expression gets cv_ftol before ld_punt and cv_ltof after the
                        // push, so the element itself is read as an integer of the listed width.
                        // ULONG (form 2) shares this 32-bit case.
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.ld_punt(4);
                        ColdFire.push_punt(var.ad, 1);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        return;

                    case 5:
                    case 0x15:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.ld_punt(2);
                        ColdFire.pushwe_punt(var.ad, 1);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        return;

                    case 4:
                    case 0x14:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.ld_punt(2);
                        ColdFire.pushw_punt(var.ad, 1);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        return;

                    case 7:
                    case 0x17:
                    case 0x47:
                    case 0x57:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.ld_punt(1);
                        ColdFire.pushbe_punt(var.ad, 1);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        return;

                    case 6:
                    case 0x16:
                    case 70:
                    case 0x56:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        ColdFire.ld_punt(1);
                        ColdFire.pushb_punt(var.ad, 1);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        return;
                }
                NorvaVan32Net.errore = 2;
            }
        }

        /// <summary>
        /// Pushes one bit of a variable. get_param1 supplies the bit number, and push_bit gets a
        /// byte address: var.ad + 3 for 32-bit forms, var.ad + 1 for 16-bit, unchanged for 8-bit.
        /// Example: LONG at 100 with bit 9 calls push_bit(103, 9). The limits 31, 15 and 7 only set
        /// errore 7, and push_bit is emitted in every case.
        /// </summary>
        public static void compila_PUSHB()
        {
            if (NorvaVan32Net.cmd == "PUSB")
            {
                ColdFire.scrivi_push();
                get_param1(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                if (var.form == 0x43)
                {
                    ColdFire.ldb_mem_k(var.ad + 10, 1);
                }
                sbyte b = var.form;
                switch (b)
                {
                    case 3:
                    case 19:
                    case 67:
                        var.ad += 3;
                        if ((var.bit < 0) || (var.bit > 0x1f))
                        {
                            NorvaVan32Net.errore = 7;
                        }
                        else
                        {
                            NorvaVan32Net.errore = 0;
                        }
                        break;

                    case 4:
                    case 5:
                    case 20:
                    case 21:
                    case 68:
                    case 69:
                        var.ad++;
                        if ((var.bit < 0) || (var.bit > 15))
                        {
                            NorvaVan32Net.errore = 7;
                        }
                        else
                        {
                            NorvaVan32Net.errore = 0;
                        }
                        break;

                    case 6:
                    case 7:
                    case 22:
                    case 23:
                    case 70:
                    case 71:
                    case 86:
                    case 87:
                        if ((var.bit < 0) || (var.bit > 7))
                        {
                            NorvaVan32Net.errore = 7;
                        }
                        else
                        {
                            NorvaVan32Net.errore = 0;
                        }
                        break;

                    default:
                        NorvaVan32Net.errore = 2;
                        break;
                }
                ColdFire.push_bit(var.ad, var.bit);
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.cv_ltof();
                }
                // After the 3-byte adjustment, the closing ldb_mem_k uses + 7, which is the same
                // address as the opening + 10. Example: operand 200 gives 210 both times.
                if (var.form == 0x43)
                {
                    ColdFire.scrivi_push();
                    ColdFire.ldb_mem_k(var.ad + 7, 1);
                }
            }
        }

        /// <summary>
        /// Pushes an address rather than a value. For stack operands (tipo 9), 16-bit forms move to
        /// the last 2 of the 4 bytes from var.ad and 8-bit forms to the last byte. Example: a CHAR
        /// at 0x7000000C is pushed as 0x7000000F. Any other tipo pushes var.ad as get_param left
        /// it, whatever the form.
        /// </summary>
        public static void compila_PUSHP()
        {
            if (NorvaVan32Net.cmd == "PUSP")
            {
                ColdFire.scrivi_push();
                get_param(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                NorvaVan32Net.errore = 0;
                if (var.tipo == 9)
                {
                    sbyte b = var.form;
                    switch (b)
                    {
                        case 2:
                        case 3:
                        case 19:
                        case 67:
                            set_push_ad(var.ad);
                            return;

                        case 4:
                        case 5:
                        case 20:
                        case 21:
                            set_push_ad(var.ad + 2);
                            return;

                        case 6:
                        case 7:
                        case 22:
                        case 23:
                        case 70:
                        case 71:
                        case 86:
                        case 87:
                            set_push_ad(var.ad + 3);
                            return;

                        default:
                            NorvaVan32Net.errore = 2;
                            return;
                    }
                }
                set_push_ad(var.ad);
            }
        }

        /// <summary>
        /// Same address adjustment, range checks and tipo-4 bracketing as compila_PUSHB, but it
        /// emits push_bitn in place of push_bit.
        /// </summary>
        public static void compila_PUSHBN()
        {
            if (NorvaVan32Net.cmd == "PUSN")
            {
                ColdFire.scrivi_push();
                get_param1(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                if (var.form == 0x43)
                {
                    ColdFire.ldb_mem_k(var.ad + 10, 1);
                }
                sbyte b = var.form;
                switch (b)
                {
                    case 3:
                    case 19:
                    case 67:
                        var.ad += 3;
                        if ((var.bit < 0) || (var.bit > 0x1f))
                        {
                            NorvaVan32Net.errore = 7;
                        }
                        else
                        {
                            NorvaVan32Net.errore = 0;
                        }
                        break;

                    case 4:
                    case 5:
                    case 20:
                    case 21:
                    case 68:
                    case 69:
                        var.ad++;
                        if ((var.bit < 0) || (var.bit > 15))
                        {
                            NorvaVan32Net.errore = 7;
                        }
                        else
                        {
                            NorvaVan32Net.errore = 0;
                        }
                        break;

                    case 6:
                    case 7:
                    case 22:
                    case 23:
                    case 70:
                    case 71:
                    case 86:
                    case 87:
                        if ((var.bit < 0) || (var.bit > 7))
                        {
                            NorvaVan32Net.errore = 7;
                        }
                        else
                        {
                            NorvaVan32Net.errore = 0;
                        }
                        break;

                    default:
                        NorvaVan32Net.errore = 2;
                        break;
                }
                ColdFire.push_bitn(var.ad, var.bit);
                if (NorvaVan32Net.expr_float != 0)
                {
                    ColdFire.cv_ltof();
                }
                if (var.form == 0x43)
                {
                    ColdFire.scrivi_push();
                    ColdFire.ldb_mem_k(var.ad + 7, 1);
                }
            }
        }

        /// <summary>
        /// PUSH and PUSW are handled alike. The recorded push kind follows the form through the
        /// set_push_* codes, and the value is then converted to the expression's kind. A float
        /// variable in an integer expression gets cv_ftol; an integer one in a float expression
        /// gets cv_ltof.
        /// </summary>
        public static void compila_PUSH()
        {
            if ((NorvaVan32Net.cmd == "PUSH") || (NorvaVan32Net.cmd == "PUSW"))
            {
                ColdFire.scrivi_push();
                get_param(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                if (var.form == 0x43)
                {
                    ColdFire.ldb_mem_k(var.ad + 10, 1);
                }
                sbyte b = var.form;
                switch (b)
                {
                    case 1:
                        set_push_vf(var.ad);
                        if (NorvaVan32Net.expr_float == 0)
                        {
                            ColdFire.cv_ftol();
                        }
                        NorvaVan32Net.errore = 0;
                        break;

                    case 3:
                    case 0x13:
                    case 0x43:
                        set_push_v(var.ad);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        break;

                    case 5:
                    case 0x15:
                    case 0x45:
                        set_pushwe_v(var.ad);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        break;

                    case 4:
                    case 0x14:
                    case 0x44:
                        set_pushw_v(var.ad);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        break;

                    case 7:
                    case 0x17:
                    case 0x47:
                    case 0x57:
                        set_pushbe_v(var.ad);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        break;

                    case 6:
                    case 0x16:
                    case 70:
                    case 0x56:
                        set_pushb_v(var.ad);
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        break;

                    // '#' constants: form 0x21 is a FLOAT literal and 0x23 a LONG one. In a float
                    // expression, the double in var.f is recorded through set_push_kf. Otherwise
                    // the int in var.ad is recorded, which get_param set to 0 when the text was
                    // not an integer.
                    case 0x21:
                    case 0x23:
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            set_push_kf(var.f);
                        }
                        else
                        {
                            set_push_k(var.ad);
                        }
                        NorvaVan32Net.errore = 0;
                        break;

                    // Form 40 is a '#' STRING (8 + 0x20). The operand indexes STRING.$$$, and the
                    // value found there plus start is pushed as a constant. The lookup also
                    // overwrites NorvaVan32Net.dati.
                    case 40:
                        NorvaVan32Net.errore = 0;
                        var.ad = cerca_stringa(var.ad) + NorvaVan32Net.start;
                        set_push_k(var.ad);
                        break;

                    // The tipo-7 forms load through push_can, then d0 is shifted right in 8-bit
                    // steps: 24 bits for byte forms, 16 for word forms, none for 32-bit. Example:
                    // if d0 holds 0x12345678, it becomes 0x12 for CHAR/UCHAR and 0x1234 for
                    // INT/UINT. The matching register push is then recorded.
                    case 0x62:
                    case 0x63:
                    case 100:
                    case 0x65:
                    case 0x66:
                    case 0x67:
                        ColdFire.push_can(var.ad);
                        if (var.form == 0x66)
                        {
                            ColdFire.shiftr_d0(8);
                            ColdFire.shiftr_d0(8);
                            ColdFire.shiftr_d0(8);
                            set_push_regb();
                        }
                        else if (var.form == 0x67)
                        {
                            ColdFire.shiftr_d0(8);
                            ColdFire.shiftr_d0(8);
                            ColdFire.shiftr_d0(8);
                            set_push_regbe();
                        }
                        else if (var.form == 100)
                        {
                            ColdFire.shiftr_d0(8);
                            ColdFire.shiftr_d0(8);
                            set_push_regw();
                        }
                        else if (var.form == 0x65)
                        {
                            ColdFire.shiftr_d0(8);
                            ColdFire.shiftr_d0(8);
                            set_push_regwe();
                        }
                        else
                        {
                            set_push_reg();
                        }
                        if (NorvaVan32Net.expr_float != 0)
                        {
                            ColdFire.scrivi_push();
                            ColdFire.cv_ltof();
                        }
                        NorvaVan32Net.errore = 0;
                        break;

                    default:
                        NorvaVan32Net.errore = 2;
                        break;
                }
                if (var.form == 0x43)
                {
                    ColdFire.scrivi_push();
                    ColdFire.ldb_mem_k(var.ad + 10, 1);
                }
            }
        }

        /// <summary>
        /// Decodes a four-field comma list: value, bit number, tipo, type name. The type name sets
        /// the same base codes as get_param, and tipo relocates var.ad and adds a class offset.
        /// Unlike get_param, it has no tipo 7 or 9; those, like any unknown tipo, give form -1.
        /// </summary>
        public static void get_param1(string ps)
        {
            int num = 0;
            string b;
            string[] strArray = ps.Split(new char[] { ',' });
            
            // The marker loop strips '@' and '#' from every field. '#' makes the operand a
            // constant (base code + 0x20, no relocation), '@' clears that, and the last field
            // carrying a marker decides.
            for (int i = 0; i < strArray.Length; i++)
            {
                if (strArray[i].Contains("@"))
                {
                    num = 0;
                    strArray[i] = strArray[i].Replace("@", "").Trim();
                }

                if (strArray[i].Contains("#"))
                {
                    num = 0x20;
                    strArray[i] = strArray[i].Replace("#", "").Trim();
                }
            }

            if (strArray[2] == "FLOAT")
            {
                var.f = BuilderUtils.atof(strArray[0]);
            }
            else
            {
                // int.Parse throws here on non-integer text, unlike get_param's fallback to 0.
                var.ad = int.Parse(strArray[0]);
            }

            // Both fields are parsed as sbyte, so values outside -128..127 throw.
            var.bit = sbyte.Parse(strArray[1]);
            var.tipo = sbyte.Parse(strArray[2]);
            b = strArray[3];

            // Base codes: FLOAT 1, ULONG 2, LONG 3, UINT 4, INT 5, UCHAR 6, CHAR 7, STRING 8, and
            // -1 for anything else.
            if (b == "FLOAT")
            {
                var.form = (sbyte)(1 + num);
            }
            else if (b == "LONG")
            {
                var.form = (sbyte)(3 + num);
            }
            else if (b == "ULONG")
            {
                var.form = (sbyte)(2 + num);
            }
            else if (b == "INT")
            {
                var.form = (sbyte)(5 + num);
            }
            else if (b == "UINT")
            {
                var.form = (sbyte)(4 + num);
            }
            else if (b == "CHAR")
            {
                var.form = (sbyte)(7 + num);
            }
            else if (b == "UCHAR")
            {
                var.form = (sbyte)(6 + num);
            }
            else if (b == "STRING")
            {
                var.form = (sbyte)(8 + num);
            }
            else
            {
                var.form = -1;
            }

            if (num == 0x20)
            {
                return;
            }

            // tipo 1, 8 and 6 add ad_var, START_VSTATIC and START_VSYS. tipo 4 adds ad_vsd + 20
            // and 0x40 to the form, tipo 3 adds ad_vcb and 0x10, and tipo 5 adds ad_vsd and 0x50.
            if (var.tipo == 1)
            {
                var.ad += NorvaVan32Net.ad_var;
            }
            else if (var.tipo == 8)
            {
                var.ad += NorvaVan32Net.START_VSTATIC;
            }
            else if (var.tipo == 6)
            {
                var.ad += NorvaVan32Net.START_VSYS;
            }
            else if (var.tipo == 4)
            {
                var.ad += NorvaVan32Net.ad_vsd + 20;
                var.form = (sbyte)(var.form + 0x40);
                // A zero base for tipo 4, 3 or 5 marks the form -1 after the address has already
                // been moved, so handlers fall to their default case.
                if (NorvaVan32Net.ad_vsd == 0)
                {
                    var.form = -1;
                }
            }
            else if (var.tipo == 3)
            {
                var.ad += NorvaVan32Net.ad_vcb;
                var.form = (sbyte)(var.form + 0x10);
                if (NorvaVan32Net.ad_vcb == 0)
                {
                    var.form = -1;
                }
            }
            else if (var.tipo == 5)
            {
                var.ad += NorvaVan32Net.ad_vsd;
                var.form = (sbyte)(var.form + 0x50);
                if (NorvaVan32Net.ad_vsd == 0)
                {
                    var.form = -1;
                }
            }
            else
            {
                var.form = -1;
            }
            test_align();
        }

        /// <summary>
        /// The three-field decoder used by most handlers: value, tipo, type name, with the same
        /// marker handling and base codes as get_param1. Example: "12,1,LONG" gives form 3 and ad =
        /// 12 + ad_var; "#5,0,LONG" gives form 0x23 and ad 5 with no relocation.
        /// </summary>
        public static void get_param(string ps)
        {
            int num = 0;
            string b;
            string[] strArray = ps.Split(new char[] { ',' });

            for (int i = 0; i < strArray.Length; i++)
            {
                if (strArray[i].Contains("@"))
                {
                    num = 0;
                    strArray[i] = strArray[i].Replace("@", "").Trim();
                }

                if (strArray[i].Contains("#"))
                {
                    num = 0x20;
                    strArray[i] = strArray[i].Replace("#", "").Trim();
                }
            }

            try
            {
                // The value is parsed both as an int, falling back to 0 for text like "1.5", and
                // as a double into var.f, so a float literal keeps its value in var.f.
                var.ad = int.Parse(strArray[0]);
            }
            catch
            {
                var.ad = 0;
            }
            var.f = BuilderUtils.atof(strArray[0]);
            var.tipo = sbyte.Parse(strArray[1]);
            b = strArray[2];

            if (b == "FLOAT")
            {
                var.form = (sbyte)(1 + num);
            }
            else if (b == "LONG")
            {
                var.form = (sbyte)(3 + num);
            }
            else if (b == "ULONG")
            {
                var.form = (sbyte)(2 + num);
            }
            else if (b == "INT")
            {
                var.form = (sbyte)(5 + num);
            }
            else if (b == "UINT")
            {
                var.form = (sbyte)(4 + num);
            }
            else if (b == "CHAR")
            {
                var.form = (sbyte)(7 + num);
            }
            else if (b == "UCHAR")
            {
                var.form = (sbyte)(6 + num);
            }
            else if (b == "STRING")
            {
                var.form = (sbyte)(8 + num);
            }
            else
            {
                var.form = -1;
            }

            // '#' constants return here, before any tipo handling, so var.ad keeps the literal
            // number.
            if (num == 0x20)
            {
                return;
            }

            if (var.tipo == 1)
            {
                var.ad += NorvaVan32Net.ad_var;
            }
            else if (var.tipo == 8)
            {
                var.ad += NorvaVan32Net.START_VSTATIC;
            }
            else if (var.tipo == 9)
            {
                // tipo 9 is a stack operand. A non-negative offset becomes 0x70000000 + 8 +
                // offset, and a negative one 0x70000000 + (-offset - stack_size - 2). Example:
                // offset 4 gives 0x7000000C; offset -6 with stack_size 10 gives 0x70000000 - 6 =
                // 0x6FFFFFFA. The form keeps its plain code.
                if (var.ad >= 0)
                {
                    var.ad = (8 + var.ad) + 0x70000000;
                }
                else
                {
                    var.ad = ((-var.ad - stack_size) - 2) + 0x70000000;
                }
            }
            else if (var.tipo == 6)
            {
                var.ad += NorvaVan32Net.START_VSYS;
            }
            else if (var.tipo == 4)
            {
                var.ad += NorvaVan32Net.ad_vsd + 20;
                var.form = (sbyte)(var.form + 0x40);
                if (NorvaVan32Net.ad_vsd == 0)
                {
                    var.form = -1;
                }
            }
            else if (var.tipo == 3)
            {
                var.ad += NorvaVan32Net.ad_vcb;
                var.form = (sbyte)(var.form + 0x10);
                if (NorvaVan32Net.ad_vcb == 0)
                {
                    var.form = -1;
                }
            }
            else if (var.tipo == 5)
            {
                var.ad += NorvaVan32Net.ad_vsd;
                var.form = (sbyte)(var.form + 0x50);
                if (NorvaVan32Net.ad_vsd == 0)
                {
                    var.form = -1;
                }
            }
            else if (var.tipo == 7)
            {
                // tipo 7 changes only the form (+0x60) and leaves var.ad unrelocated for push_can
                // and pop_can.
                var.form = (sbyte)(var.form + 0x60);
            }
            else
            {
                var.form = -1;
            }
            test_align();
        }

        private static void test_align()
        {
        }

        public static void compila_LABEL()
        {
            if (NorvaVan32Net.cmd == "LABEL")
            {
                sbyte b = NorvaVan32Net.fglobal;
                ColdFire.scrivi_push();
                get_label();
                // $TASK and $INIT record their absolute address pc + start in task and init. The
                // '$' test below makes every '$' label local; an empty label would make label[0]
                // throw.
                if (NorvaVan32Net.label == "$TASK")
                {
                    NorvaVan32Net.task = NorvaVan32Net.pc + NorvaVan32Net.start;
                    b = 0;
                }
                if (NorvaVan32Net.label == "$INIT")
                {
                    NorvaVan32Net.init = NorvaVan32Net.pc + NorvaVan32Net.start;
                    b = 0;
                }
                if (NorvaVan32Net.label[0] == '$')
                {
                    b = 0;
                }
                BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n{0}:\t\t;", NorvaVan32Net.label);
                if (b != 0)
                {
                    BuilderUtils.fprintf(NorvaVan32Net.@global, "{0} {1} {2} {3}\r\n", NorvaVan32Net.label, NorvaVan32Net.pc + NorvaVan32Net.start, NorvaVan32Net.start, NorvaVan32Net.START_CODE);
                }
                else
                {
                    BuilderUtils.fprintf(NorvaVan32Net.lb, "{0} {1}\r\n", NorvaVan32Net.label, NorvaVan32Net.pc);
                }
                NorvaVan32Net.errore = 0;
            }
        }

        /// <summary>
        /// _$STB reads two tokens and keeps the second. BRK-2 defers the break-point to the next
        /// return, saving the whole instruction line in debug_str. Any other token records the line
        /// now at pc + start. debug_ret is cleared at the start of every _$STB, so a deferral lasts
        /// until the next one.
        /// </summary>
        public static void compila_DEBUG()
        {
            if (NorvaVan32Net.cmd == "_$STB")
            {
                debug_ret = 0;
                get_label();
                get_label();
                if (NorvaVan32Net.label == "BRK-2")
                {
                    debug_ret = 1;
                    debug_str = NorvaVan32Net.dati;
                }
                else
                {
                    file_brk(NorvaVan32Net.dati, NorvaVan32Net.pc + NorvaVan32Net.start);
                }
                NorvaVan32Net.errore = 0;
            }
        }

        /// <summary>
        /// Skips spaces from j, then copies printable ASCII up to the first space, comma, control
        /// or non-ASCII character into label. k gets its length, and j is left on the terminator.
        /// Only spaces are skipped, so a comma at j makes the next call return an empty label.
        /// Example: dati "JMP L12" with j at 3 gives label "L12" and j = 7.
        /// </summary>
        public static void get_label()
        {
            string str = "";
            while (NorvaVan32Net.dati[NorvaVan32Net.j] == ' ')
            {
                NorvaVan32Net.j++;
            }
            NorvaVan32Net.k = 0;
            while ((NorvaVan32Net.j < NorvaVan32Net.dati.Length) && ((NorvaVan32Net.dati[NorvaVan32Net.j] > ' ') && ((NorvaVan32Net.dati[NorvaVan32Net.j] <= '\x007f') && (NorvaVan32Net.dati[NorvaVan32Net.j] != ','))))
            {
                str = str + NorvaVan32Net.dati[NorvaVan32Net.j];
                NorvaVan32Net.j++;
                NorvaVan32Net.k++;
            }
            NorvaVan32Net.label = str;
        }

        /// <summary>
        /// Parses the line split on single spaces. Field 1 minus its first character gives x1, and
        /// field 2 minus its first three characters gives x. Field 3, when it contains BRK, gives
        /// x2 after dropping three characters; otherwise x2 is -1. The held line is written only if
        /// one of its numbers passes the test below. The new line, with " #" and the address
        /// appended, then becomes the held one.
        /// </summary>
        public static void file_brk(string dbs, int ad)
        {
            int x1;
            int x2 = -1;
            string[] ss = dbs.Split(new char[] { ' ' });
            ss[1] = ss[1].Remove(0, 1);
            x1 = int.Parse(ss[1]);
            ss[2] = ss[2].Remove(0, 3);
            int x = int.Parse(ss[2]);
            if (ss[3].Contains("BRK"))
            {
                ss[3] = ss[3].Remove(0, 3);
                x2 = int.Parse(ss[3]);
            }
            // Example: with obrk1 7, obrk2 9 and on 3 held, a new x1 of 8 writes the held line
            // because 9 >= 8. A new x1 of 12 fails every test, so the held line is dropped without
            // being written.
            if ((((obrk1 >= x1) || (obrk2 >= x1)) || ((obrk1 < 0) || (obrk2 < 0))) || ((obrk1 <= on) || (obrk2 <= on)))
            {
                BuilderUtils.fprintf(NorvaVan32Net.fbp, str_brk);
            }
            // Each held line carries its own CRLF, so lines written later by close_brk or the next
            // call stay one per line.
            str_brk = dbs + " #" + ad.ToString() + "\r\n";
            obrk1 = x;
            obrk2 = x2;
            on = x1;
        }

        /// <summary>
        /// mskor[n] has only bit n set (1 &lt;&lt; n), and mskand[n] has every bit except n.
        /// set_bit and res_bit index them only after checking the bit against the width, so the
        /// index is always within 0..31.
        /// </summary>
        public static uint[] mskor = new uint[] { 1, 2, 4, 8, 0x10, 0x20, 0x40, 0x80, 0x100, 0x200, 
            0x400, 0x800, 0x1000, 0x2000, 0x4000, 0x8000, 0x10000, 0x20000, 0x40000, 0x80000, 
            0x100000, 0x200000, 0x400000, 0x800000, 0x1000000, 0x2000000, 0x4000000, 0x8000000, 0x10000000, 0x20000000, 0x40000000, 0x80000000 };

        public static uint[] mskand = new uint[] { 0xfffffffe, 0xfffffffd, 0xfffffffb, 0xfffffff7, 0xffffffef, 0xffffffdf, 0xffffffbf, 0xffffff7f, 0xfffffeff, 0xfffffdff,
            0xfffffbff, 0xfffff7ff, 0xffffefff, 0xffffdfff, 0xffffbfff, 0xffff7fff, 0xfffeffff, 0xfffdffff, 0xfffbffff, 0xfff7ffff, 
            0xffefffff, 0xffdfffff, 0xffbfffff, 0xff7fffff, 0xfeffffff, 0xfdffffff, 0xfbffffff, 0xf7ffffff, 0xefffffff, 0xdfffffff, 0xbfffffff, 0x7fffffff };
    }
}
