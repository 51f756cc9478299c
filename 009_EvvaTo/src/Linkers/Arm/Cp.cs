/*
 * Translates one intermediate instruction at a time into ARM code. tab_compila passes the mnemonic
 * in PxArmCod32Net.cmd to every handler; each compila_* here returns unless cmd is its own
 * mnemonic, and the one that matches emits code through Arm and sets PxArmCod32Net.errore.
 * Operands come from PxArmCod32Net.dati at index j: get_label reads them token by token, and
 * get_param and get_param1 parse them into the shared var record that the handlers switch on.
 * PxArmCod32Net.expr_float selects the float or integer path and decides when cv_ltof or cv_ftol
 * is emitted. The set_push_* methods emit nothing; they only record a pending push in flag_push,
 * push_v1 and push_v2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace EvvaTo.Linkers.Arm
{
    public class Cp
    {
        /// <summary>
        /// Single-bit OR masks where entry i equals 1 &lt;&lt; i for i from 0 to 31, so set_bit can
        /// turn a bit number into an immediate; bit 5 gives 32 (0x20). Indexing outside 0..31
        /// throws, which is why set_bit checks var.bit against the operand width before using it.
        /// </summary>
        public static uint[] mskor = {
    1, 2, 4, 8, 16, 32, 64, 128,
    0x100, 0x200, 0x400, 0x800, 0x1000, 0x2000, 0x4000, 0x8000,
    0x10000, 0x20000, 0x40000, 0x80000, 0x100000, 0x200000, 0x400000, 0x800000,
    0x1000000, 0x2000000, 0x4000000, 0x8000000, 0x10000000, 0x20000000, 0x40000000, 0x80000000
    };
        /// <summary>
        /// Complement of mskor: entry i equals ~(1 &lt;&lt; i), with every bit set except bit i;
        /// entry 3 is 0xFFFFFFF7, and ANDing a value with it clears exactly bit 3.
        /// </summary>
        public static uint[] mskand = {
    0xFFFFFFFe, 0xFFFFFFFd, 0xFFFFFFFb, 0xFFFFFFF7, 0xFFFFFFEF, 0xFFFFFFDF, 0xFFFFFFBF, 0xFFFFFF7F,
    0xFFFFFEFF, 0xFFFFFDFF, 0xFFFFFBFF, 0xFFFFF7FF, 0xFFFFEFFF, 0xFFFFDFFF, 0xFFFFBFFF, 0xFFFF7FFF,
    0xFFFEFFFF, 0xFFFDFFFF, 0xFFFBFFFF, 0xFFF7FFFF, 0xFFEFFFFF, 0xFFDFFFFF, 0xFFBFFFFF, 0xFF7FFFFF,
    0xFEFFFFFF, 0xFDFFFFFF, 0xFBFFFFFF, 0xF7FFFFFF, 0xEFFFFFFF, 0xDFFFFFFF, 0xBFFFFFFF, 0x7FFFFFFF
    
    };
        /// <summary>
        /// Writes the breakpoint record that file_brk still holds in str_brk, then flushes and
        /// closes PxArmCod32Net.fbp. It must run after the last file_brk call: the newest record is
        /// written only here, and the stream cannot be written once closed.
        /// </summary>
        public static void close_brk()
        {
            EvvaTo.Utility.BuilderUtils.fprintf(PxArmCod32Net.fbp, str_brk);
            PxArmCod32Net.fbp.Flush();
            PxArmCod32Net.fbp.Close();
        }
        /// <summary>
        /// Resets the state that file_brk compares against: both previous bit fields to 0 and the
        /// previous record number to -1. With these values, a first file_brk call with a positive
        /// record number passes none of its write tests, so it writes nothing and only starts
        /// holding its own record.
        /// </summary>
        public static void init_brk()
        {
            obrk1 = obrk2 = 0;
            on = -1;
        }
        /// <summary>
        /// Looks a label up by exact name, first in pth + "LB.$$$" and then in pth + "GLOBAL.$$$",
        /// reading each line as a name and an integer separated by a space; the first matching line
        /// wins. A hit in the first file returns its number unchanged. A hit in the second returns
        /// the number minus PxArmCod32Net.start, so a stored 0x1040 with start 0x1000 gives 0x40.
        /// No hit in either file gives -1.
        /// </summary>
        public static int cerca_label(string str,string pth)
        {
            System.IO.StreamReader pf = new System.IO.StreamReader(pth + "LB.$$$");
            int pos=0;
            string str1;
            while (true)
            {
                // A null line means the first file ended without a match, so it is closed and the
                // search moves on to the second file with the same line format.
                string line = pf.ReadLine();
                if (line == null)
                {
                    pf.Close();
                  pf = new System.IO.StreamReader(pth + "GLOBAL.$$$");
                    if (pf==null)
                    {
                        return -1;
                    }
                    pos = 0;
                    while (true)
                    {
                       string dt = pf.ReadLine();
                        if (dt == null)
                        {
                            pf.Close();
                            return -1;
                        }
                        // Only the first two space-separated fields are used; any further fields
                        // on a line are ignored.
                        string[] st1 = dt.Split(' ');
                        str1 = st1[0];
                        // int.Parse throws on a line whose second field is not an integer, so a
                        // malformed line ends the search with an exception rather than -1.
                        pos  =int.Parse(st1[1]);
                        if ( str1 == str) break;
                    }
                    pf.Close();
                    return (pos- PxArmCod32Net.start);
                }
                string[] st = line.Split(' ');
               str1 = st[0];
                pos=  int.Parse(st[1]);
                if ( str1 ==str) break;
            }
            pf.Close();
            return pos;
        }
        /// <summary>
        /// Offers the current instruction to every handler in a fixed sequence. Each handler in
        /// this class tests cmd against a different mnemonic, so at most one of them emits code per
        /// call, and the others leave errore untouched. A matching handler sets errore to 0 on
        /// success, 2 for an operand form it has no case for, 3 for an operation the current
        /// expr_float mode rejects, 6 when the string table is too short, and 7 for a bit number
        /// outside the operand width.
        /// </summary>
        public static void tab_compila()
        {
            Arm.compila_PROT() ;
            Arm.compila_UNPROT();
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
        /// Increments a variable in place with a load, inc_d0, store sequence whose width follows
        /// the form. The 32-bit path takes only plain PC_LONG; INT/UINT go through the 16-bit path
        /// also via PC_PIND; CHAR/UCHAR go through the 8-bit path also via PC_PIND or PC_EXT. Any
        /// other form, including floats, constants and the -1 that get_param gives for an unknown
        /// type, ends in errore 2 without an increment being emitted.
        /// </summary>
        private static void compila_INC()
        {
            if (PxArmCod32Net.cmd != "INC") return;
            Arm.scrivi_push();
            // Only the text from index j onward is parsed, so j must already point past the
            // mnemonic.
            get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
            switch (var.form)
            {
                case PC_LONG:
                    Arm.ld_d0_mem(var.ad);
                    Arm.inc_d0();
                    Arm.ld_mem_d0(var.ad);
                    PxArmCod32Net.errore = 0;
                    return;

                case PC_INT:
                case PC_UINT:
                case PC_INT + PC_PIND:
                case PC_UINT + PC_PIND:
                    Arm.ldw_d0_mem(var.ad);
                    Arm.inc_d0();
                    Arm.ldw_mem_d0(var.ad);
                    PxArmCod32Net.errore = 0;
                    return;

                case PC_CHAR:
                case PC_UCHAR:
                case PC_CHAR + PC_PIND:
                case PC_UCHAR + PC_PIND:
                case PC_CHAR + PC_EXT:
                case PC_UCHAR + PC_EXT:
                    Arm.ldb_d0_mem(var.ad);
                    Arm.inc_d0();
                    Arm.ldb_mem_d0(var.ad);
                    PxArmCod32Net.errore = 0;
                    return;

                default:
                    PxArmCod32Net.errore = 2;
                    return;
            }
        }
        /// <summary>
        /// Converts the current value with cv_ltof only when the expression is in integer mode; in
        /// float mode no code is emitted. errore is 0 either way, and expr_float itself is not
        /// changed here.
        /// </summary>
        private static void compila_TOFLOAT()
        {
            if (PxArmCod32Net.cmd != "CVFLOAT") return;
            Arm.scrivi_push();
            if (PxArmCod32Net.expr_float == 0) Arm.cv_ltof();
            PxArmCod32Net.errore = 0;
        }
        /// <summary>
        /// SETBIT takes get_param1's four-field operand, so the bit number arrives in var.bit;
        /// set_bit then checks the range and emits the code.
        /// </summary>
        private static void compila_SETB()
        {
            if (PxArmCod32Net.cmd != "SETBIT") return;

            Arm.scrivi_push();
            get_param1(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
            set_bit();
        }
        /// <summary>
        /// RESBIT parses its operand the same way as SETBIT and leaves the range check and code to
        /// res_bit.
        /// </summary>
        private static void compila_RESB()
        {
            if (PxArmCod32Net.cmd != "RESBIT") return;
            Arm.scrivi_push();
            get_param1(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
            res_bit();
        }
        /// <summary>
        /// Emits a read-modify-write that ORs in mskor[var.bit], with the load/store width taken
        /// from var.form. The bit must fit the width: 0..31 for LONG, 0..15 for INT/UINT, 0..7 for
        /// CHAR/UCHAR; otherwise errore is 7 and nothing is emitted. Bit 9 on a UINT loads the
        /// halfword, ORs 0x200 and stores it back, while bit 9 on a CHAR gives errore 7. Forms not
        /// listed, such as PC_EXT ones or -1, give errore 2.
        /// </summary>
        public static void set_bit()
        {
            switch (var.form) { 
                case PC_LONG:
                case PC_LONG + PC_PIND:
                    if (var.bit >= 0 && var.bit < 32)
                    {
                        Arm.ld_d0_mem(var.ad);
                        // The uint mask is cast to int for or_d0. For bit 31, 0x80000000 becomes
                        // int.MinValue in the default unchecked context: the same 32-bit pattern
                        // read as a negative number.
                        Arm.or_d0((int)mskor[var.bit]);
                        Arm.ld_mem_d0(var.ad);
                        PxArmCod32Net.errore = 0;
                    }
                    else {
                        PxArmCod32Net.errore = 7;
                    }
                    break;
                case PC_INT:
                case PC_UINT:
                case PC_INT + PC_PIND:
                case PC_UINT + PC_PIND:
                    if (var.bit >= 0 && var.bit < 16)
                    {
                        Arm.ldw_d0_mem(var.ad);
                        Arm.or_d0((int)mskor[var.bit]);
                        Arm.ldw_mem_d0(var.ad);
                        PxArmCod32Net.errore = 0;
                    }
                    else
                    {
                        PxArmCod32Net.errore = 7;
                    }
                    break;
                case PC_CHAR:
                case PC_UCHAR:
                case PC_CHAR + PC_PIND:
                case PC_UCHAR + PC_PIND:
                    if (var.bit >= 0 && var.bit < 8)
                    {
                        Arm.ldb_d0_mem(var.ad);
                        Arm.or_d0((int)mskor[var.bit]);
                        Arm.ldb_mem_d0(var.ad);
                        PxArmCod32Net.errore = 0;
                    }
                    else
                    {
                        PxArmCod32Net.errore = 7;
                    }
                    break;

                default:
                    PxArmCod32Net.errore = 2;
                    break;
            }
        }
        /// <summary>
        /// Uses the same width rules and error codes as set_bit, but clears the bit with
        /// Arm.clear_bits, given the same number as both bounds, which is a range one bit wide. Bit
        /// 4 of a LONG clears only the 0x10 bit and keeps the other 31.
        /// </summary>
        public static void res_bit()
        {
            switch (var.form)
            {
                case PC_LONG:
                case PC_LONG + PC_PIND:
                    if (var.bit >= 0 && var.bit < 32)
                    {
                        Arm.ld_d0_mem(var.ad);
                        Arm.clear_bits(var.bit, var.bit);
                        Arm.ld_mem_d0(var.ad);
                        PxArmCod32Net.errore = 0;
                    }
                    else
                    {
                        PxArmCod32Net.errore = 7;
                    }
                    break;
                case PC_INT:
                case PC_UINT:
                case PC_INT + PC_PIND:
                case PC_UINT + PC_PIND:
                    if (var.bit >= 0 && var.bit < 16)
                    {
                        Arm.ldw_d0_mem(var.ad);
                        Arm.clear_bits(var.bit, var.bit);
                        Arm.ldw_mem_d0(var.ad);
                        PxArmCod32Net.errore = 0;
                    }
                    else
                    {
                        PxArmCod32Net.errore = 7;
                    }
                    break;
                case PC_CHAR:
                case PC_UCHAR:
                case PC_CHAR + PC_PIND:
                case PC_UCHAR + PC_PIND:
                    if (var.bit >= 0 && var.bit < 8)
                    {
                        Arm.ldb_d0_mem(var.ad);
                        Arm.clear_bits(var.bit, var.bit);
                        Arm.ldb_mem_d0(var.ad);
                        PxArmCod32Net.errore = 0;
                    }
                    else
                    {
                        PxArmCod32Net.errore = 7;
                    }
                    break;

                default:
                    PxArmCod32Net.errore = 2;
                    break;
            }
        }

        /// <summary>
        /// All five integer conversion mnemonics emit the same thing: cv_ftol when the expression
        /// is in float mode, and nothing otherwise. No narrowing to 16 or 8 bits is emitted here,
        /// and errore is 0 in both cases.
        /// </summary>
        private static void compila_TOLONG()
        {
            if (!(PxArmCod32Net.cmd == "CVLONG" ||
                PxArmCod32Net.cmd == "CVINT" ||
                PxArmCod32Net.cmd == "CVUINT" ||
                PxArmCod32Net.cmd == "CVCHAR" ||
                PxArmCod32Net.cmd == "CVUCHAR"))
                return;
            if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
            PxArmCod32Net.errore = 0;
        }
       /// <summary>
       /// Mirrors compila_INC with dec_d0 in place of inc_d0. It accepts the same forms, uses the
       /// same load/store widths and gives errore 2 for everything else.
       /// </summary>
       private static void compila_DEC()
        {
            if (PxArmCod32Net.cmd != "DEC") return;
            Arm.scrivi_push();
            get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
            switch (var.form)
            {
                case PC_LONG:
                    Arm.ld_d0_mem(var.ad);
                    Arm.dec_d0();
                    Arm.ld_mem_d0(var.ad);
                    PxArmCod32Net.errore = 0;
                    return;

                case PC_INT:
                case PC_UINT:
                case PC_INT + PC_PIND:
                case PC_UINT + PC_PIND:
                    Arm.ldw_d0_mem(var.ad);
                    Arm.dec_d0();
                    Arm.ldw_mem_d0(var.ad);
                    PxArmCod32Net.errore = 0;
                    return;

                case PC_CHAR:
                case PC_UCHAR:
                case PC_CHAR + PC_PIND:
                case PC_UCHAR + PC_PIND:
                case PC_CHAR + PC_EXT:
                case PC_UCHAR + PC_EXT:
                    Arm.ldb_d0_mem(var.ad);
                    Arm.dec_d0();
                    Arm.ldb_mem_d0(var.ad);
                    PxArmCod32Net.errore = 0;
                    return;

                default:
                    PxArmCod32Net.errore = 2;
                    return;
            }
        }
        /// <summary>
        /// The set_push_* family emits no code. Each method records in PxArmCod32Net.flag_push what
        /// kind of push is pending and, where a value is needed, puts the address or constant in
        /// push_v1. A trailing e marks the signed forms: set_pushwe_v gives FPUSH_INT, set_pushw_v
        /// gives FPUSH_UINT, and set_pushbe_v and set_pushb_v do the same for CHAR and UCHAR. This
        /// method marks a float variable at address var.
        /// </summary>
        public static void set_push_vf(int var)
        {
            PxArmCod32Net.flag_push = FPUSH_FLOAT;
            push_v1 = var;
        }
        public static void set_push_v(int var)
        {
            PxArmCod32Net.flag_push = FPUSH_LONG;
            push_v1= var;
        }
        public static void set_pushwe_v(int var)
        {
            PxArmCod32Net.flag_push = FPUSH_INT;
            push_v1 = var;
        }
        public static void set_pushw_v(int var)
        {
            PxArmCod32Net.flag_push = FPUSH_UINT;
            push_v1 = var;
        }
        public static void set_pushbe_v(int var)
        {
            PxArmCod32Net.flag_push = FPUSH_CHAR;
            push_v1 = var;
        }
        public static void set_pushb_v(int var)
        {
            PxArmCod32Net.flag_push = FPUSH_UCHAR;
            push_v1 = var;
        }
        /// <summary>
        /// Records an address, not the value stored at it, as the pending push; compila_PUSHP uses
        /// it for every variable kind.
        /// </summary>
        public static void set_push_ad(int var)
        {
            PxArmCod32Net.flag_push = FPUSH_AT;
            push_v1 = var;
        }
        /// <summary>
        /// Records a 32-bit constant; compila_PUSH also uses it for a string's absolute address
        /// taken from the string table.
        /// </summary>
        public static void set_push_k(int var)
        {
            PxArmCod32Net.flag_push = FPUSH_KLONG;
            push_v1 = var;
        }
        /// <summary>
        /// The register kinds carry no value, so push_v1 keeps whatever the last value-carrying
        /// call left in it.
        /// </summary>
        public static void set_push_reg()
        {
            PxArmCod32Net.flag_push = FPUSH_RLONG;
        }
        public static void set_push_regb() {
            PxArmCod32Net.flag_push = FPUSH_RUCHAR;
        }
        public static void set_push_regbe() {
            PxArmCod32Net.flag_push = FPUSH_RCHAR;
        }
        public static void set_push_regw() {
            PxArmCod32Net.flag_push = FPUSH_RUINT;
        }
        public static void set_push_regwe() {
            PxArmCod32Net.flag_push = FPUSH_RINT;
        }
        /// <summary>
        /// Splits the 64-bit pattern of the double var into two 32-bit halves: bytes 0–3 go into
        /// push_v2 and bytes 4–7 into push_v1. BitConverter returns the bytes in the host's byte
        /// order, so on a little-endian host push_v1 gets the high word. For example, 1.0
        /// (0x3FF0000000000000) gives push_v1 = 0x3FF00000 and push_v2 = 0.
        /// </summary>
        public static void set_push_kf(double var)
        {
            PxArmCod32Net.flag_push = FPUSH_KFLOAT;
            byte[] bytes = new byte[8];
            bytes = BitConverter.GetBytes(var);
            // Each byte is weighted by 256 to the power of its position. When the top byte is 0x80
            // or more, the sum exceeds int.MaxValue and, in the default unchecked context, wraps
            // to a negative int with the same 32 bits; -2.0 gives push_v1 = 0xC0000000 and push_v2
            // = 0.
            push_v2 = bytes[0] + bytes[1] * 0x100 + bytes[2] * 0x10000 + bytes[3] * 0x1000000;
            push_v1 = bytes[4] + bytes[5] * 0x100 + bytes[6] * 0x10000 + bytes[7] * 0x1000000;

        }
        /// <summary>
        /// Returns the integer on line ns, counting from 0, of AppPath + "STRING.$$$"; ns = 2 skips
        /// two lines and parses the third. The lines are read into the shared PxArmCod32Net.dati,
        /// which replaces the instruction text held there, so it may only be called once the
        /// operands have been parsed, as compila_PUSH does. If the file ends first, errore becomes
        /// 6 and 0 is returned; a line that is not an integer makes int.Parse throw.
        /// </summary>
        public static int cerca_stringa(int ns)
        {
            int size;
            // AppPath is joined by plain concatenation, so it must be empty or end with a
            // directory separator.
            System.IO.StreamReader fp = new System.IO.StreamReader(AppPath + "STRING.$$$");
            for (size = 0; size < ns; size++)
            {
                if ((PxArmCod32Net.dati = fp.ReadLine()) == null)
                {
                    PxArmCod32Net.errore = 6;
                }
            }
            if ((PxArmCod32Net.dati = fp.ReadLine()) == null)
            {
                PxArmCod32Net.errore = 6;
                fp.Close();
                return 0;
            }
            size = int.Parse(PxArmCod32Net.dati);
            fp.Close();
            return size;
        }
        /// <summary>
        /// Picks Arm.addf or Arm.add from expr_float. Both modes are accepted, so errore is always
        /// 0 here; SUB, MUL, DIV and NEG below follow the same pattern with their own float and
        /// integer routines.
        /// </summary>
        private static void compila_ADD()
        {
            if (PxArmCod32Net.cmd != "+") return;
           
            if (PxArmCod32Net.expr_float != 0) Arm.addf();
            else Arm.add();
            PxArmCod32Net.errore = 0;
        }
        private static void compila_SUB()
        {
            if (PxArmCod32Net.cmd != "-") return;
           
            if (PxArmCod32Net.expr_float != 0) Arm.subf();
            else Arm.sub();
            PxArmCod32Net.errore = 0;
        }
        private static void compila_MUL()
        {
            if (PxArmCod32Net.cmd != "*") return;
            if (PxArmCod32Net.expr_float != 0) Arm.mulf();
            else Arm.mul();
            PxArmCod32Net.errore = 0;
        }
        private static void compila_DIV()
        {
            if (PxArmCod32Net.cmd != "/") return;
            if (PxArmCod32Net.expr_float != 0) Arm.divf();
            else Arm.div();
            PxArmCod32Net.errore = 0;
        }
        /// <summary>
        /// Square root and the trigonometric handlers below exist only in float mode. In integer
        /// mode they emit nothing and set errore 3, the reverse of the bitwise handlers, which set
        /// 3 in float mode.
        /// </summary>
        private static void compila_SQR()
        {
            if (PxArmCod32Net.cmd != "SQR") return;
            if (PxArmCod32Net.expr_float != 0)
            {
                Arm.f_sqr();
                PxArmCod32Net.errore = 0;
            }
            else PxArmCod32Net.errore = 3;
        }
        private static void compila_SIN()
        {
            if (PxArmCod32Net.cmd != "SIN") return;
            if (PxArmCod32Net.expr_float !=0) { Arm.f_sin(); PxArmCod32Net.errore = 0; }
            else PxArmCod32Net.errore = 3;
        }
        private static void compila_COS()
        {
            if (PxArmCod32Net.cmd != "COS") return;
            if (PxArmCod32Net.expr_float != 0) { Arm.f_cos(); PxArmCod32Net.errore = 0; }
            else PxArmCod32Net.errore = 3;
        }
        private static void compila_TAN()
        {
            if (PxArmCod32Net.cmd != "TAN") return;
            if (PxArmCod32Net.expr_float != 0) { Arm.f_tan(); PxArmCod32Net.errore = 0; }
            else PxArmCod32Net.errore = 3;
        }
        private static void compila_ASIN()
        {
            if (PxArmCod32Net.cmd != "ASIN") return;
            if (PxArmCod32Net.expr_float != 0) { Arm.f_asin(); PxArmCod32Net.errore = 0; }
            else PxArmCod32Net.errore = 3;
        }
        private static void compila_ACOS()
        {
            if (PxArmCod32Net.cmd != "ACOS") return;
            if (PxArmCod32Net.expr_float != 0) { Arm.f_acos(); PxArmCod32Net.errore = 0; }
            else PxArmCod32Net.errore = 3;
        }
        private static void compila_ATAN()
        {
            if (PxArmCod32Net.cmd != "ATAN") return;
            if (PxArmCod32Net.expr_float != 0) { Arm.f_atan(); PxArmCod32Net.errore = 0; }
            else PxArmCod32Net.errore = 3;
        }
        private static void compila_NEG()
        {
            if (PxArmCod32Net.cmd != "NEG") return;
            if (PxArmCod32Net.expr_float != 0) Arm.negf();
            else Arm.neg();
            PxArmCod32Net.errore = 0;
        }
        /// <summary>
        /// Bitwise AND is integer-only, so in float mode it returns with errore 3 before anything
        /// is emitted. OR, XOR, NOT and both shifts below apply the same rule.
        /// </summary>
        private static void compila_AND()
        {
            if (PxArmCod32Net.cmd != "&") return;
            if (PxArmCod32Net.expr_float != 0)
            {
                PxArmCod32Net.errore = 3;
                return;
            }
            Arm.and();
            PxArmCod32Net.errore = 0;
        }
        private static void compila_OR()
        {
            if (PxArmCod32Net.cmd != "|") return;
            if (PxArmCod32Net.expr_float != 0)
            {
                PxArmCod32Net.errore = 3;
                return;
            }
            Arm.or();
            PxArmCod32Net.errore = 0;
        }
        private static void compila_XOR()
        {
            if (PxArmCod32Net.cmd != "^") return;
            if (PxArmCod32Net.expr_float != 0)
            {
                PxArmCod32Net.errore = 3;
                return;
            }
            Arm.xor();
            PxArmCod32Net.errore = 0;
        }
        private static void compila_NOT()
        {
            if (PxArmCod32Net.cmd != "~") return;
            if (PxArmCod32Net.expr_float != 0)
            {
                PxArmCod32Net.errore = 3;
                return;
            }
            Arm.not();
            PxArmCod32Net.errore = 0;
        }
        private static void compila_SHR()
        {
            if (PxArmCod32Net.cmd != ">>") return;
            if (PxArmCod32Net.expr_float != 0)
            {
                PxArmCod32Net.errore = 3;
                return;
            }
            Arm.shiftr();
            PxArmCod32Net.errore = 0;
        }
        private static void compila_SHL()
        {
            if (PxArmCod32Net.cmd != "<<") return;
            if (PxArmCod32Net.expr_float != 0)
            {
                PxArmCod32Net.errore = 3;
                return;
            }
            Arm.shiftl();
            PxArmCod32Net.errore = 0;
        }
        /// <summary>
        /// Every relational operator emits two steps. The first is the compare for the current
        /// mode: cmp_stackf in float mode, cmp_stack in integer mode. The second is the cmp_* call
        /// for its own condition: = uses cmp_eq, &lt;&gt; uses cmp_ne, and so on. Comparisons are
        /// accepted in both modes, so errore is always 0.
        /// </summary>
        private static void compila_EQ()
        {
           
            if (PxArmCod32Net.cmd != "=") return;
            if (PxArmCod32Net.expr_float != 0) Arm.cmp_stackf();
            else Arm.cmp_stack();
            Arm.cmp_eq();
            PxArmCod32Net.errore = 0;
        }
        private static void compila_NEQ()
        {
            if (PxArmCod32Net.cmd != "<>") return;
            if (PxArmCod32Net.expr_float != 0) Arm.cmp_stackf();
            else Arm.cmp_stack();
            Arm.cmp_ne();
            PxArmCod32Net.errore = 0;
        }
        private static void compila_GT()
        {
            if (PxArmCod32Net.cmd != ">") return;
            if (PxArmCod32Net.expr_float != 0) Arm.cmp_stackf();
            else Arm.cmp_stack();
            Arm.cmp_gt();
            PxArmCod32Net.errore = 0;
        }
        private static void compila_GE()
        {
            if (PxArmCod32Net.cmd != ">=") return;
            if (PxArmCod32Net.expr_float != 0) Arm.cmp_stackf();
            else Arm.cmp_stack();
            Arm.cmp_ge();
            PxArmCod32Net.errore = 0;
        }
        private static void compila_LT()
        {
            if (PxArmCod32Net.cmd != "<") return;
            if (PxArmCod32Net.expr_float != 0) Arm.cmp_stackf();
            else Arm.cmp_stack();
            Arm.cmp_lt();
            PxArmCod32Net.errore = 0;
        }
        private static void compila_LE()
        {
            if (PxArmCod32Net.cmd != "<=") return;
            if (PxArmCod32Net.expr_float != 0) Arm.cmp_stackf();
            else Arm.cmp_stack();
            Arm.cmp_le();
            PxArmCod32Net.errore = 0;
        }
        /// <summary>
        /// Logical &amp;&amp; is integer-only like the bitwise operators and sets errore 3 in float
        /// mode; when accepted, it emits and_stack rather than the bitwise and().
        /// </summary>
        private static void compila_ANDC()
        {
            if (PxArmCod32Net.cmd != "&&") return;
            if (PxArmCod32Net.expr_float != 0)
            {
                PxArmCod32Net.errore = 3;
                return;
            }
            Arm.and_stack();
            PxArmCod32Net.errore = 0;
        }
        /// <summary>
        /// Logical || emits or_stack without checking expr_float, so it is accepted in either mode,
        /// unlike &amp;&amp; and !.
        /// </summary>
        private static void compila_ORC()
        {
            if (PxArmCod32Net.cmd != "||") return;
            Arm.or_stack();
            PxArmCod32Net.errore = 0;
        }
        private static void compila_NOTC()
        {
            if (PxArmCod32Net.cmd != "!") return;
            if (PxArmCod32Net.expr_float != 0)
            {
                PxArmCod32Net.errore = 3;
                return;
            }
            Arm.not_stack();
            PxArmCod32Net.errore = 0;
        }
        /// <summary>
        /// Emits an unconditional jump. After scrivi_push, get_label reads the target name from
        /// dati at j into PxArmCod32Net.label, and Arm.jump receives it by name.
        /// </summary>
        private static void compila_JMP()
        {
            if (PxArmCod32Net.cmd != "JMP") return;
            Arm.scrivi_push();
            get_label();
            Arm.jump(PxArmCod32Net.label);
            PxArmCod32Net.errore = 0;
        }
        /// <summary>
        /// JMPF and JMPV read the target label the same way but call scrivi_push first only in JMP,
        /// not here. In float mode the float variants jumpf_f and jumpf_v are chosen.
        /// </summary>
        private static void compila_JMPF()
        {
            if (PxArmCod32Net.cmd != "JMPF") return;
            get_label();
            if (PxArmCod32Net.expr_float != 0) Arm.jumpf_f(PxArmCod32Net.label);
            else Arm.jump_f(PxArmCod32Net.label);
            PxArmCod32Net.errore = 0;
        }
        private static void compila_JMPV()
        {
            if (PxArmCod32Net.cmd != "JMPV") return;
            get_label();
            if (PxArmCod32Net.expr_float != 0) Arm.jumpf_v(PxArmCod32Net.label);
            else Arm.jump_v(PxArmCod32Net.label);
            PxArmCod32Net.errore = 0;
        }
        /// <summary>
        /// Handles compare-and-branch: the label is read first, then the compare for the current
        /// mode is emitted, and the matching jump_* follows. Only JMPE keeps the P; the others are
        /// matched as JMNE, JMLT, JMLE, JMGT and JMGE, four letters each.
        /// </summary>
        private static void compila_JMPE()
        {
            if (PxArmCod32Net.cmd != "JMPE") return;
            get_label();
            if (PxArmCod32Net.expr_float != 0) Arm.cmp_stackf();
            else Arm.cmp_stack();
            PxArmCod32Net.errore = 0;
            Arm.jump_eq(PxArmCod32Net.label);
        }
        private static void compila_JMPNE()
        {
            if (PxArmCod32Net.cmd != "JMNE") return;
            get_label();
            if (PxArmCod32Net.expr_float != 0) Arm.cmp_stackf();
            else Arm.cmp_stack();
            PxArmCod32Net.errore = 0;
            Arm.jump_ne(PxArmCod32Net.label);
        }
        private static void compila_JMPLT()
        {
            if (PxArmCod32Net.cmd != "JMLT") return;
            get_label();
            if (PxArmCod32Net.expr_float != 0) Arm.cmp_stackf();
            else Arm.cmp_stack();
            PxArmCod32Net.errore = 0;
            Arm.jump_lt(PxArmCod32Net.label);
        }
        private static void compila_JMPLE()
        {
            if (PxArmCod32Net.cmd != "JMLE") return;
            get_label();
            if (PxArmCod32Net.expr_float != 0) Arm.cmp_stackf();
            else Arm.cmp_stack();
            PxArmCod32Net.errore = 0;
            Arm.jump_le(PxArmCod32Net.label);
        }
        private static void compila_JMPGT()
        {
            if (PxArmCod32Net.cmd != "JMGT") return;
            get_label();
            if (PxArmCod32Net.expr_float != 0) Arm.cmp_stackf();
            else Arm.cmp_stack();
            PxArmCod32Net.errore = 0;
            Arm.jump_gt(PxArmCod32Net.label);
        }
        private static void compila_JMPGE()
        {
            if (PxArmCod32Net.cmd != "JMGE") return;
            get_label();
            if (PxArmCod32Net.expr_float != 0) Arm.cmp_stackf();
            else Arm.cmp_stack();
            PxArmCod32Net.errore = 0;
            Arm.jump_ge(PxArmCod32Net.label);
        }
        /// <summary>
        /// Pushes a label's address instead of jumping to it: the name that follows the mnemonic
        /// goes to Arm.push_label.
        /// </summary>
        private static void compila_PUSA()
        {
            if ((PxArmCod32Net.cmd != "PUSA")) return;
            Arm.scrivi_push();
            get_label();
            Arm.push_label(PxArmCod32Net.label);
            PxArmCod32Net.errore = 0;
        }
        /// <summary>
        /// Calls a label directly. Unlike compila_CALL, it reads no argument or return types, so no
        /// stack cleanup or result push is set up here.
        /// </summary>
        private static void compila_GOSUB()
        {
            if (PxArmCod32Net.cmd != "GOSUB") return;
            Arm.scrivi_push();
            get_label();
            Arm.call_label(PxArmCod32Net.label);
            PxArmCod32Net.errore = 0;
        }
        /// <summary>
        /// Reads the frame size as a decimal token, keeps it in stack_size and emits begin_fun with
        /// it. The stored value is reused by compila_RETF for end_fun and by get_param to place
        /// negative stack offsets, so this instruction must come before both within a function. A
        /// token that is not an integer makes int.Parse throw.
        /// </summary>
        private static void compila_STACK()
        {
            if (PxArmCod32Net.cmd != "_$STACK_SIZE") return ;
            Arm.scrivi_push();
            get_label();
            stack_size = int.Parse(PxArmCod32Net.label);
            Arm.begin_fun(stack_size);
            PxArmCod32Net.errore = 0;
        }
        /// <summary>
        /// Emits a function return. return_val gets the byte width of the declared return type: 8
        /// for FLOAT, 4 for LONG or ULONG, 2 for INT or UINT, 1 for CHAR or UCHAR; any other label
        /// skips it. Then end_fun is emitted with the frame size from the last _$STACK_SIZE, and
        /// finally return_call.
        /// </summary>
        private static void compila_RETF()
        {
            if (PxArmCod32Net.cmd != "RETURN_FUNCTION") return;
            Arm.scrivi_push();
            get_label();
            if (PxArmCod32Net.label == "FLOAT") Arm.return_val(8);
            if (PxArmCod32Net.label == "LONG" || PxArmCod32Net.label == "ULONG") Arm.return_val(4);
            if (PxArmCod32Net.label == "INT" || PxArmCod32Net.label == "UINT") Arm.return_val(2);
            if (PxArmCod32Net.label == "CHAR" || PxArmCod32Net.label == "UCHAR") Arm.return_val(1);
            Arm.end_fun(stack_size);
            // A breakpoint deferred by a BRK-2 marker in compila_DEBUG is recorded here at the
            // absolute address pc + start, after the frame teardown and before the return
            // instruction.
            if (debug_ret != 0) file_brk(debug_str, PxArmCod32Net.pc + PxArmCod32Net.start);
            Arm.return_call();
            PxArmCod32Net.errore = 0;
        }
        /// <summary>
        /// Emits a plain return with no value and no frame teardown; a deferred BRK-2 breakpoint is
        /// recorded at the return instruction's address, as in compila_RETF.
        /// </summary>
        private static void compila_RETURN()
        {
            if (PxArmCod32Net.cmd != "RETURN") return;
            Arm.scrivi_push();
            if (debug_ret != 0) file_brk(debug_str, PxArmCod32Net.pc + PxArmCod32Net.start);
            Arm.return_call();
            PxArmCod32Net.errore = 0;
        }
        /// <summary>
        /// Splits dati on spaces and commas into: the mnemonic (field 0, skipped), the target, the
        /// return type, and one type per argument. The target is a label name for call_label, a
        /// #-marked number for call_ad, or a #-marked token containing STACK for call_stack. After
        /// the call, add_sp removes the argument bytes, 8 per FLOAT and 4 per other listed type.
        /// The return type then selects a pending register push. For "CALL f LONG INT FLOAT", size
        /// is 12, add_sp(12) is emitted, and FPUSH_RLONG is recorded.
        /// </summary>
        private static void compila_CALL()
        {
            int size = 0;
            string st = "";
            sbyte pushLong = 0;

            if (PxArmCod32Net.cmd != "CALL") return;
            // pushLong starts at 0, since size is still 0 here, so the first type field after the
            // target is taken as the return type and every later one as an argument type.
            pushLong = (sbyte)size;
            char[] sep = {' ',','};
            string[] str = EvvaTo.Utility.BuilderExtension.Split(PxArmCod32Net.dati, sep, true);
            
            if (str[1].Contains("#"))
            {
                if(str[1].Contains("STACK"))
                {
                    // The STACK form calls through call_stack and is the only target form that
                    // does not call scrivi_push first.
                    Arm.call_stack();
                }
                else
                {
                    Arm.scrivi_push();
                    str[1] = str[1].Replace("#", "").Trim();
                    // For a target such as "#4096", the # is removed and the rest is parsed as a
                    // decimal address; a non-numeric rest makes int.Parse throw.
                    Arm.call_ad(int.Parse(str[1]));
                }
            }
            else
            {
                Arm.scrivi_push();
                Arm.call_label(str[1]);
            }
            for(int j = 2; j < str.Length; j++ )
            {
                PxArmCod32Net.label = str[j];
   
                if (pushLong == 0)
                {
                    st = PxArmCod32Net.label;
                    pushLong = 1;
                }
                else 
                { 
                    if (PxArmCod32Net.label == "FLOAT") size+=8;
                    if (PxArmCod32Net.label == "LONG" || PxArmCod32Net.label == "ULONG") size+=4;
                    if (PxArmCod32Net.label == "INT") size += 4;
                    if (PxArmCod32Net.label == "UINT") size += 4;
                    if (PxArmCod32Net.label == "CHAR") size += 4;
                    if (PxArmCod32Net.label == "UCHAR") size += 4;
                    if (PxArmCod32Net.label == "STRING") size += 4;
                    if (PxArmCod32Net.label == "PUNT") size += 4;
                }
            }
            // The total is cast to short for add_sp. A call with no sized arguments emits no
            // cleanup, and an unknown type name adds nothing to the total.
            if (size != 0) Arm.add_sp((short)size);
            // A FLOAT result is marked as a pending float register push and, in integer mode,
            // cv_ftol follows. The integer results are marked by width and signedness and get
            // cv_ltof in float mode. A return type outside the six handled names records no result
            // push.
            if (st =="FLOAT"){
                set_push_regf();
                if(PxArmCod32Net.expr_float==0) Arm.cv_ftol();
            }
            if (st == "LONG")
            {
                set_push_reg();
                if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
            }
            if (st == "INT")
            {
                set_push_regwe();
                if (PxArmCod32Net.expr_float!=0) Arm.cv_ltof();
            }
                if (st == "UINT")
                {
                    set_push_regw();
                if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
            }
            if (st == "CHAR")
            {
                set_push_regbe();
                if (PxArmCod32Net.expr_float != 0) { Arm.scrivi_push(); Arm.cv_ltof(); }
            }
            if (st == "UCHAR")
            {
                set_push_regb();
                if (PxArmCod32Net.expr_float!=0) Arm.cv_ltof();
            }
            PxArmCod32Net.errore = 0;
        }
        private static void set_push_regf()
        {
            PxArmCod32Net.flag_push = FPUSH_RFLOAT;
        }
        /// <summary>
        /// Stores the current value with pop*_punt(var.ad, 0), choosing the float, 32-, 16- or
        /// 8-bit routine from the form. It first converts so the value matches the target: cv_ltof
        /// for a FLOAT target in integer mode, cv_ftol for integer targets in float mode. PC_IND
        /// forms emit only the conversion and scrivi_push, then report errore 2.
        /// </summary>
        private static void compila_ASSIGNY()
        {
            if (PxArmCod32Net.cmd != "ASSIGY") return;
            get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
            switch (var.form)
            {
                case PC_FLOAT:
                    if (PxArmCod32Net.expr_float == 0) Arm.cv_ltof();
                    Arm.popf_punt(var.ad, 0);
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_LONG:
                case PC_LONG + PC_PIND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.pop_punt(var.ad, 0);
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_INT:
                case PC_UINT:
                case PC_INT + PC_PIND:
                case PC_UINT + PC_PIND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.popw_punt(var.ad, 0);
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_CHAR:
                case PC_UCHAR:
                case PC_CHAR + PC_PIND:
                case PC_UCHAR + PC_PIND:
                case PC_CHAR + PC_EXT:
                case PC_UCHAR + PC_EXT:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.popb_punt(var.ad, 0);
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_LONG + PC_IND:
                case PC_UINT + PC_IND:
                case PC_INT + PC_IND:
                case PC_UCHAR + PC_IND:
                case PC_CHAR + PC_IND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.scrivi_push();
                    PxArmCod32Net.errore = 2;
                    break;
                default:
                    PxArmCod32Net.errore = 2;
                    break;
            }
            // Forms 0x40–0x4F are the PC_IND forms, since PC_IND is 64 and the base types stay
            // below 16; a CHAR operand through T_IND is 7 + 64 = 71 = 0x47. After the store, these
            // forms get ldb_mem_k(var.ad - 5, 1), preceded by scrivi_push. PC_EXT (80) and PC_REF
            // (96) fall outside this range; the other store handlers repeat this step.
            if ((var.form & 0xF0) == 0x40)
            {
                Arm.scrivi_push();
                Arm.ldb_mem_k(var.ad - 5, 1);
            }

        }
        /// <summary>
        /// Emits an indexed store. ld_punt receives the element width (4, 2 or 1), then pop*_punt
        /// gets var.ad with 1 as its second argument, where compila_ASSIGNY passes 0 without
        /// ld_punt. In float mode, cv_ftol is emitted both before and after ld_punt. FLOAT targets
        /// are rejected with errore 2 and no code.
        /// </summary>
        private static void compila_ASSIGNP()
        {
            if (PxArmCod32Net.cmd != "ASSIGP") return;
            get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
            switch (var.form)
            {
                case PC_FLOAT:
                    PxArmCod32Net.errore = 2;
                    break;

                case PC_LONG:
                case PC_LONG + PC_PIND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(4);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.pop_punt(var.ad, 1);
                    PxArmCod32Net.errore = 0;
                    break;

                case PC_INT:
                case PC_UINT:
                case PC_INT + PC_PIND:
                case PC_UINT + PC_PIND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(2);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.popw_punt(var.ad, 1);
                    PxArmCod32Net.errore = 0;
                    break;

                case PC_CHAR:
                case PC_UCHAR:
                case PC_CHAR + PC_PIND:
                case PC_UCHAR + PC_PIND:
                case PC_CHAR + PC_EXT:
                case PC_UCHAR + PC_EXT:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(1);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.popb_punt(var.ad, 1);
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_LONG + PC_IND:
                case PC_UINT + PC_IND:
                case PC_INT + PC_IND:
                case PC_UCHAR + PC_IND:
                case PC_CHAR + PC_IND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    ld_puntvsd();
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.scrivi_push();
                    PxArmCod32Net.errore = 2;
                    break;
                default:
                    PxArmCod32Net.errore = 2;
                    break;
            }
            if ((var.form & 0xF0) == 0x40)
            {
                Arm.scrivi_push();
                Arm.ldb_mem_k(var.ad - 5, 1);
            }

        }

        /// <summary>
        /// Stores into a vector element. The width passed to ld_punt (8 for FLOAT; 4, 2 or 1 for
        /// the integer forms) matches the pop*_vet routine that follows. In the FLOAT case, cv_ftol
        /// comes before ld_punt in float mode and cv_ltof after it in integer mode; the integer
        /// cases emit cv_ftol before and after ld_punt in float mode.
        /// </summary>
        private static void compila_ASSIGNV()
        {
            if (PxArmCod32Net.cmd != "ASSIGV") return;
            get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
            switch (var.form)
            {
                case PC_FLOAT:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(8);
                    if (PxArmCod32Net.expr_float == 0) Arm.cv_ltof();
                    Arm.popf_vet(var.ad);
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_LONG:
                case PC_LONG + PC_PIND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(4);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.pop_vet(var.ad);
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_INT:
                case PC_UINT:
                case PC_INT + PC_PIND:
                case PC_UINT + PC_PIND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(2);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.popw_vet(var.ad);
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_CHAR:
                case PC_UCHAR:
                case PC_CHAR + PC_PIND:
                case PC_UCHAR + PC_PIND:
                case PC_CHAR + PC_EXT:
                case PC_UCHAR + PC_EXT:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(1);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.popb_vet(var.ad);
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_LONG + PC_IND:
                case PC_UINT + PC_IND:
                case PC_INT + PC_IND:
                case PC_UCHAR + PC_IND:
                case PC_CHAR + PC_IND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.scrivi_push();
                    PxArmCod32Net.errore = 2;
                    break;
                default:
                    PxArmCod32Net.errore = 2;
                    break;
            }
            if ((var.form & 0xF0) == 0x40)
            {
                Arm.scrivi_push();
                Arm.ldb_mem_k(var.ad - 5, 1);
            }
        }
        /// <summary>
        /// Emits a plain store of the current value with pop_vf, pop_v, popw_v or popb_v according
        /// to the form, converting to the target's kind first. Unlike the other store handlers, it
        /// accepts the PC_IND forms as ordinary stores. Reference forms store through pop_can with
        /// a width of 1, 2 or 4.
        /// </summary>
        private static void compila_ASSIGN()
        {
            int i = 0;

            if (PxArmCod32Net.cmd != "ASSIGN") return;
            get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
            // With an indirect operand at 1028, the store goes to 1032, and the trailing ldb_mem_k
            // then targets 1032 - 5 = 1027.
            if ((var.form & 0xF0) == 0x40) var.ad += 4; /* posto indietro di 5 il byte rsp */
            switch (var.form)
            {
                case PC_FLOAT:
                    if (PxArmCod32Net.expr_float == 0) Arm.cv_ltof();
                    Arm.pop_vf(var.ad);
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_LONG:
                case PC_LONG + PC_PIND:
                case PC_LONG + PC_IND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.pop_v(var.ad);
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_INT:
                case PC_UINT:
                case PC_INT + PC_PIND:
                case PC_UINT + PC_PIND:
                case PC_INT + PC_IND:
                case PC_UINT + PC_IND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.popw_v(var.ad);
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_CHAR:
                case PC_UCHAR:
                case PC_CHAR + PC_PIND:
                case PC_UCHAR + PC_PIND:
                case PC_CHAR + PC_IND:
                case PC_UCHAR + PC_IND:
                case PC_CHAR + PC_EXT:
                case PC_UCHAR + PC_EXT:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.popb_v(var.ad);
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_ULONG + PC_REF:
                case PC_LONG + PC_REF:
                case PC_UINT + PC_REF:
                case PC_INT + PC_REF:
                case PC_UCHAR + PC_REF:
                case PC_CHAR + PC_REF:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.scrivi_push();
                    // pop_can gets its width from the base type: 1 for CHAR/UCHAR, 2 for INT/UINT,
                    // 4 for LONG/ULONG; PC_CHAR + PC_REF = 103 gives a width of 1.
                    if (var.form == PC_CHAR + PC_REF || var.form == PC_UCHAR + PC_REF) i = 1;
                    if (var.form == PC_INT + PC_REF || var.form == PC_UINT + PC_REF) i = 2;
                    if (var.form == PC_LONG + PC_REF || var.form == PC_ULONG + PC_REF) i = 4;
                    Arm.pop_can(i, var.ad);
                    PxArmCod32Net.errore = 0;
                    break;
                default:
                    PxArmCod32Net.errore = 2;
                    break;
            }
            if ((var.form & 0xF0) == 0x40)
            {
                Arm.scrivi_push();
                Arm.ldb_mem_k(var.ad - 5, 1);
            }
        }

        /// <summary>
        /// Prepares a vector element address for a later push. ld_punt gets the element width (4, 2
        /// or 1) after any cv_ftol, and PC_IND forms call ld_puntvsd instead of ld_punt.
        /// push_pvet(var.ad) is emitted after the switch whatever errore has become.
        /// </summary>
        public static void compila_VECTP()
        {
            if (PxArmCod32Net.cmd != "VETP") return;
            get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
            switch (var.form)
            {
                case PC_FLOAT:
                    Arm.ld_punt(3);
                    PxArmCod32Net.errore = 2;
                    break;
                case PC_LONG:
                case PC_LONG + PC_PIND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(4);
                    PxArmCod32Net.errore = 0;
                    break;

                case PC_INT:
                case PC_UINT:
                case PC_INT + PC_PIND:
                case PC_UINT + PC_PIND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(2);
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_CHAR:
                case PC_UCHAR:
                case PC_CHAR + PC_PIND:
                case PC_UCHAR + PC_PIND:
                case PC_CHAR + PC_EXT:
                case PC_UCHAR + PC_EXT:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(1);
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_LONG + PC_IND:
                case PC_UINT + PC_IND:
                case PC_INT + PC_IND:
                case PC_UCHAR + PC_IND:
                case PC_CHAR + PC_IND:
                    ld_puntvsd();
                    PxArmCod32Net.errore = 0;
                    break;
                default:
                    PxArmCod32Net.errore = 2;
                    break;
            }
            Arm.push_pvet(var.ad);
        }
        /// <summary>
        /// Writes one message line to the listing stream t and to the error stream ferr. It emits
        /// no code and leaves errore to the caller.
        /// </summary>
        static void ld_puntvsd()
        {
            EvvaTo.Utility.BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: PUNTVSD;");
            EvvaTo.Utility.BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: PUNTVSD;");
        }
        /// <summary>
        /// Loads a vector element. For direct and PC_PIND forms, ld_punt gets the width and
        /// push*_vet follows; PC_IND forms skip ld_punt. Integer elements get cv_ltof in float
        /// mode, and the FLOAT case converts with cv_ftol in integer mode. LONG + PC_IND is
        /// bracketed by ldb_mem_k at var.ad + 10, the trailing call emitted after scrivi_push.
        /// </summary>
        private static void compila_VECT()
        {
            if (PxArmCod32Net.cmd != "VECT") return;
            get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
            if (var.form == PC_LONG + PC_IND) Arm.ldb_mem_k(var.ad + 10, 1);
            // Any PC_IND form (0x40–0x4F) also writes the PUNTVSD message line before its case
            // runs.
            if ((var.form & 0xF0) == 0x40) ld_puntvsd();
            switch (var.form)
            {
                case PC_FLOAT:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(8);
                    Arm.pushf_vet(var.ad, 1);
                    if (PxArmCod32Net.expr_float == 0) Arm.cv_ftol();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_LONG:
                case PC_LONG + PC_PIND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(4);
                    Arm.push_vet(var.ad);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_LONG + PC_IND:
                    Arm.push_vet(var.ad);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_INT:
                case PC_INT + PC_PIND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(2);
                    Arm.pushwe_vet(var.ad);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_INT + PC_IND:
                    Arm.pushwe_vet(var.ad);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_UINT:
                case PC_UINT + PC_PIND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(2);
                    Arm.pushw_vet(var.ad);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_UINT + PC_IND:
                    Arm.pushw_vet(var.ad);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_CHAR:
                case PC_CHAR + PC_PIND:
                case PC_CHAR + PC_EXT:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(1);
                    Arm.pushbe_vet(var.ad, 1);
                    if (PxArmCod32Net.expr_float != 0) { Arm.scrivi_push(); Arm.cv_ltof(); }
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_CHAR + PC_IND:
                    Arm.pushbe_vet(var.ad, 1);
                    if (PxArmCod32Net.expr_float != 0) { Arm.scrivi_push(); Arm.cv_ltof(); }
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_UCHAR:
                case PC_UCHAR + PC_PIND:
                case PC_UCHAR + PC_EXT:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(1);
                    Arm.pushb_vet(var.ad);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_UCHAR + PC_IND:
                    Arm.pushb_vet(var.ad);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                default:
                    PxArmCod32Net.errore = 2;
                    break;
            }
            if (var.form == PC_LONG + PC_IND)
            {
                Arm.scrivi_push();
                Arm.ldb_mem_k(var.ad + 10, 1);
            }

        }
        /// <summary>
        /// Pushes a value through pushf/push/pushwe/pushw/pushbe/pushb_punt with 0 as the second
        /// argument, chosen by width and signedness. In float mode, integer results get cv_ltof;
        /// the FLOAT case gets cv_ftol in integer mode. errore is cleared up front, and only the
        /// default case sets it to 2.
        /// </summary>
        public static void compila_PUSHY()
        {
            if (PxArmCod32Net.cmd != "PUSY") return;
            get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
            PxArmCod32Net.errore = 0;
            switch (var.form)
            {
                case PC_FLOAT:
                    Arm.pushf_punt(var.ad, 0);
                    if (PxArmCod32Net.expr_float == 0) Arm.cv_ftol();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_ULONG:
                case PC_LONG:
                case PC_LONG + PC_PIND:
                case PC_LONG + PC_IND:
                    Arm.push_punt(var.ad, 0);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_INT:
                case PC_INT + PC_PIND:
                    Arm.pushwe_punt(var.ad, 0);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_UINT:
                case PC_UINT + PC_PIND:
                    Arm.pushw_punt(var.ad, 0);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_CHAR:
                case PC_CHAR + PC_PIND:
                case PC_CHAR + PC_IND:
                case PC_CHAR + PC_EXT:
                    Arm.pushbe_punt(var.ad, 0);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_UCHAR:
                case PC_UCHAR + PC_PIND:
                case PC_UCHAR + PC_IND:
                case PC_UCHAR + PC_EXT:
                    Arm.pushb_punt(var.ad, 0);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                default:
                    PxArmCod32Net.errore = 2;
                    break;
            }

        }
        /// <summary>
        /// Indexed counterpart of compila_PUSHY. ld_punt takes the width (4, 2 or 1), then the
        /// *_punt push gets 1 as its second argument. In float mode, cv_ftol comes before ld_punt
        /// and cv_ltof after the push. FLOAT targets give errore 2 and no code.
        /// </summary>
        public static void compila_PUSHX()
        {
            if (PxArmCod32Net.cmd != "PUSX") return;
            get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
            PxArmCod32Net.errore = 0;
            switch (var.form)
            {
                case PC_FLOAT:
                    PxArmCod32Net.errore = 2;
                    break;
                case PC_ULONG:
                case PC_LONG:
                case PC_LONG + PC_PIND:
                case PC_LONG + PC_IND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(4);
                    Arm.push_punt(var.ad, 1);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_INT:
                case PC_INT + PC_PIND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(2);
                    Arm.pushwe_punt(var.ad, 1);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_UINT:
                case PC_UINT + PC_PIND:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(2);
                    Arm.pushw_punt(var.ad, 1);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_CHAR:
                case PC_CHAR + PC_PIND:
                case PC_CHAR + PC_IND:
                case PC_CHAR + PC_EXT:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(1);
                    Arm.pushbe_punt(var.ad, 1);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_UCHAR:
                case PC_UCHAR + PC_PIND:
                case PC_UCHAR + PC_IND:
                case PC_UCHAR + PC_EXT:
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ftol();
                    Arm.ld_punt(1);
                    Arm.pushb_punt(var.ad, 1);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                default:
                    PxArmCod32Net.errore = 2;
                    break;
            }
        }
        /// <summary>
        /// Pushes a single bit of a variable, with operands parsed by get_param1 so they carry a
        /// bit field. The bit is checked against the width (0–31, 0–15, 0–7), and errore becomes 7
        /// when it is out of range. push_bit is emitted after the switch in every case, followed by
        /// cv_ltof in float mode.
        /// </summary>
        public static void compila_PUSHB()
        {

            if (PxArmCod32Net.cmd != "PUSB") return;
            Arm.scrivi_push();
            get_param1(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
            if (var.form == PC_LONG + PC_IND) Arm.ldb_mem_k(var.ad + 10, 1);
            switch (var.form)
            {
                case PC_LONG:
                case PC_LONG + PC_PIND:
                case PC_LONG + PC_IND:
                    if (var.bit >= 0 && var.bit <=31)  PxArmCod32Net.errore = 0;
                    else PxArmCod32Net.errore = 7; 
                    break;
                case PC_INT:
                case PC_UINT:
                case PC_INT + PC_PIND:
                case PC_UINT + PC_PIND:
                case PC_INT + PC_IND:
                case PC_UINT + PC_IND:
                    if (var.bit >= 0 && var.bit <= 15) PxArmCod32Net.errore = 0;
                    else PxArmCod32Net.errore = 7; 
                    break;
                case PC_CHAR:
                case PC_UCHAR:
                case PC_CHAR + PC_PIND:
                case PC_UCHAR + PC_PIND:
                case PC_CHAR + PC_IND:
                case PC_UCHAR + PC_IND:
                case PC_CHAR + PC_EXT:
                case PC_UCHAR + PC_EXT:
                    if (var.bit >= 0 && var.bit <= 7) PxArmCod32Net.errore = 0;
                    else PxArmCod32Net.errore = 7; 
                    break;
                default:
                    PxArmCod32Net.errore = 2;
                    break;
            }
            Arm.push_bit(var.ad, var.bit);
            if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
            if (var.form == PC_LONG + PC_IND)
            {
                Arm.scrivi_push();
                Arm.ldb_mem_k(var.ad + 10, 1);
            }
        }
        /// <summary>
        /// Records the address of a variable as a pending push instead of its value. For a stack
        /// variable, the address is offset by width: +0 for 32-bit, +2 for 16-bit, +3 for 8-bit, so
        /// a CHAR at 0x200 pushes 0x203, and a stack FLOAT gives errore 2. Any other tipo pushes
        /// var.ad unchanged without checking the form.
        /// </summary>
        public static void compila_PUSHP()
        {
            if (PxArmCod32Net.cmd != "PUSP") return;
            Arm.scrivi_push();
            get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
            PxArmCod32Net.errore = 0;
            if (var.tipo == T_STACK)
            {
                switch (var.form)
                {
                    case PC_ULONG:
                    case PC_LONG:
                    case PC_LONG + PC_PIND:
                    case PC_LONG + PC_IND:
                        set_push_ad(var.ad);
                        break;
                    case PC_UINT:
                    case PC_INT:
                    case PC_UINT + PC_PIND:
                    case PC_INT + PC_PIND:
                        set_push_ad(var.ad + 2);
                        break;
                    case PC_UCHAR:
                    case PC_CHAR:
                    case PC_UCHAR + PC_PIND:
                    case PC_CHAR + PC_PIND:
                    case PC_UCHAR + PC_IND:
                    case PC_CHAR + PC_IND:
                    case PC_UCHAR + PC_EXT:
                    case PC_CHAR + PC_EXT:
                        set_push_ad(var.ad + 3);
                        break;
                    default:
                        PxArmCod32Net.errore = 2;
                        break;
                }
                return;
            }
            set_push_ad(var.ad);
        }
        /// <summary>
        /// Same as compila_PUSHB, but emits push_bitn instead of push_bit; the bit checks and error
        /// codes are identical.
        /// </summary>
        public static void compila_PUSHBN()
        {
            if (PxArmCod32Net.cmd != "PUSN") return;
            Arm.scrivi_push();
            get_param1(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
            if (var.form == PC_LONG + PC_IND) Arm.ldb_mem_k(var.ad + 10, 1);
            switch (var.form)
            {
                case PC_LONG:
                case PC_LONG + PC_PIND:
                case PC_LONG + PC_IND:
                    if (var.bit >= 0 && var.bit <= 31) PxArmCod32Net.errore = 0;
                    else PxArmCod32Net.errore = 7; 
                    break;
                case PC_INT:
                case PC_UINT:
                case PC_INT + PC_PIND:
                case PC_UINT + PC_PIND:
                case PC_INT + PC_IND:
                case PC_UINT + PC_IND:
                    if (var.bit >= 0 && var.bit <= 15) PxArmCod32Net.errore = 0;
                    else PxArmCod32Net.errore = 7; 
                    break;
                case PC_CHAR:
                case PC_UCHAR:
                case PC_CHAR + PC_PIND:
                case PC_UCHAR + PC_PIND:
                case PC_CHAR + PC_IND:
                case PC_UCHAR + PC_IND:
                case PC_CHAR + PC_EXT:
                case PC_UCHAR + PC_EXT:
                    if (var.bit >= 0 && var.bit <= 7) PxArmCod32Net.errore = 0;
                    else PxArmCod32Net.errore = 7; 
                    break;
                default:
                    PxArmCod32Net.errore = 2;
                    break;
            }
            Arm.push_bitn(var.ad, var.bit);
            if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
            if (var.form == PC_LONG + PC_IND)
            {
                Arm.scrivi_push();
                Arm.ldb_mem_k(var.ad + 10, 1);
            }
        }
        /// <summary>
        /// Main value push for PUSH and PUSW. Variables become a pending push by width and
        /// signedness through set_push_*. Numeric constants go through set_push_k or set_push_kf,
        /// string constants become an absolute address from the string table, and reference forms
        /// are loaded through push_can.
        /// </summary>
        public static void compila_PUSH()
        {
            if (PxArmCod32Net.cmd != "PUSH" && PxArmCod32Net.cmd != "PUSW") return;
            Arm.scrivi_push();
            get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
            // Only for LONG + PC_IND, ldb_mem_k(var.ad + 10, 1) is emitted before the push and
            // again after the switch, following scrivi_push. With ad_vsd 1000 and operand offset
            // 4, var.ad is 1024, and both calls target 1034.
            if (var.form == PC_LONG + PC_IND) Arm.ldb_mem_k(var.ad + 10, 1);
            switch (var.form)
            {
                case PC_FLOAT:
                    set_push_vf(var.ad);/* attenzione, interpretazine particolare */
                    // A float variable gets cv_ftol in integer mode; the integer variable forms
                    // below get cv_ltof in float mode instead.
                    if (PxArmCod32Net.expr_float == 0) Arm.cv_ftol();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_LONG:
                case PC_LONG + PC_PIND:
                case PC_LONG + PC_IND:
                    set_push_v(var.ad);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_INT:
                case PC_INT + PC_PIND:
                case PC_INT + PC_IND:
                    set_pushwe_v(var.ad);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;  
                    break;
                case PC_UINT:
                case PC_UINT + PC_PIND:
                case PC_UINT + PC_IND:
                    set_pushw_v(var.ad);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_CHAR:
                case PC_CHAR + PC_PIND:
                case PC_CHAR + PC_IND:
                case PC_CHAR + PC_EXT:
                    set_pushbe_v(var.ad);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_UCHAR:
                case PC_UCHAR + PC_PIND:
                case PC_UCHAR + PC_IND:
                case PC_UCHAR + PC_EXT:
                    set_pushb_v(var.ad);
                    if (PxArmCod32Net.expr_float != 0) Arm.cv_ltof();
                    PxArmCod32Net.errore = 0;
                    break;
                case PC_FLOAT + PC_CONST:
                case PC_LONG + PC_CONST:
                    // Numeric constants follow the expression's mode, not the constant's own type
                    // name. In float mode the double that get_param parsed into var.f is pushed,
                    // otherwise the int in var.ad; "#3" in a float expression pushes 3.0 as two
                    // words through set_push_kf.
                    if (PxArmCod32Net.expr_float != 0) set_push_kf(var.f);
                    else set_push_k(var.ad);
                    PxArmCod32Net.errore = 0;
                    break;

                case PC_STRING + PC_CONST:
                    PxArmCod32Net.errore = 0;
                    // var.ad holds the string's index here. cerca_stringa turns it into the offset
                    // stored in the table, and start makes that absolute: index 0 with a stored
                    // offset 16 and start 0x8000 pushes 0x8010.
                    var.ad = cerca_stringa(var.ad) + PxArmCod32Net.start;
                    set_push_k(var.ad);
                    break;

                case PC_ULONG + PC_REF:
                case PC_LONG + PC_REF:
                case PC_UINT + PC_REF:
                case PC_INT + PC_REF:
                case PC_UCHAR + PC_REF:
                case PC_CHAR + PC_REF:
                    Arm.push_can(var.ad);
                    // After push_can, the narrow forms call shiftr_reg(0, 8) three times (24 bits
                    // in total) for CHAR/UCHAR and twice (16 bits) for INT/UINT. Then the register
                    // push is recorded with the matching width and signedness; LONG and ULONG
                    // record FPUSH_RLONG with no shift.
                    if (var.form == PC_UCHAR + PC_REF)
                    {
                        Arm.shiftr_reg(0, 8);
                        Arm.shiftr_reg(0, 8);
                        Arm.shiftr_reg(0, 8);
                        set_push_regb();
                    }
                    else if (var.form == PC_CHAR + PC_REF)
                    {
                        Arm.shiftr_reg(0, 8);
                        Arm.shiftr_reg(0, 8);
                        Arm.shiftr_reg(0, 8);
                        set_push_regbe();
                    }
                    else if (var.form == PC_UINT + PC_REF)
                    {
                        Arm.shiftr_reg(0, 8);
                        Arm.shiftr_reg(0, 8);
                        set_push_regw();
                    }
                    else if (var.form == PC_INT + PC_REF)
                    {
                        Arm.shiftr_reg(0, 8);
                        Arm.shiftr_reg(0, 8);
                        set_push_regwe();
                    }
                    else set_push_reg();
                    if (PxArmCod32Net.expr_float != 0) { Arm.scrivi_push(); Arm.cv_ltof(); }
                    PxArmCod32Net.errore = 0;
                    break;
                default:
                    PxArmCod32Net.errore = 2;
                    break;
            }
            if (var.form == PC_LONG + PC_IND)
            {
                Arm.scrivi_push();
                Arm.ldb_mem_k(var.ad + 10, 1);
            }
        }
        /// <summary>
        /// Parses a bit operand of four comma-separated fields: value, bit number, tipo, type name.
        /// A field containing # sets the PC_CONST offset h to 32, and one containing @ sets it back
        /// to 0; both marks are removed, and the later field wins. Constants return before any base
        /// address is added. Otherwise var.ad is moved into its area by tipo as in get_param, but
        /// T_STACK and T_REF have no case here, so those operands get form -1 and the handlers
        /// report errore 2.
        /// </summary>
        public static void get_param1(string ps)
        {
            int h = 0;
            string s;
            string[] tmp = ps.Split(',');

            for(int i = 0; i < tmp.Length; i++){
                
                if (tmp[i].Contains("@"))
                {
                    h = 0;
                    tmp[i] = tmp[i].Replace("@", "").Trim();
                }
                if (tmp[i].Contains("#"))
                {
                    h = 32;
                    tmp[i] = tmp[i].Replace("#", "").Trim();
                }
            }
            if (tmp[2] == "FLOAT") var.f = EvvaTo.Utility.BuilderUtils.atof(tmp[0]);
            else var.ad = int.Parse(tmp[0]);
            // sbyte.Parse accepts only -128..127, so a bit number or tipo outside that range
            // throws.
            var.bit = sbyte.Parse(tmp[1]);
            var.tipo = sbyte.Parse(tmp[2]);
            s = tmp[3];
            if (s == "FLOAT") var.form = (sbyte)(PC_FLOAT + h);
            else if (s == "LONG") var.form = (sbyte)(PC_LONG + h);
            else if (s == "ULONG") var.form = (sbyte)(PC_ULONG + h);
            else if (s == "INT") var.form = (sbyte)(PC_INT + h);
            else if (s == "UINT") var.form = (sbyte)(PC_UINT + h);
            else if (s == "CHAR") var.form = (sbyte)(PC_CHAR + h);
            else if (s == "UCHAR") var.form = (sbyte)(PC_UCHAR + h);
            else if (s == "STRING") var.form = (sbyte)(PC_STRING + h);
            else var.form = -1;
            if (h == 32) return;
            switch (var.tipo)
            {
                case T_REG:
                    var.ad += PxArmCod32Net.ad_var;
                    break;
                case T_STATIC:
                    var.ad += PxArmCod32Net.START_VSTATIC;
                    break;
                case T_SYS:
                    var.ad += PxArmCod32Net.START_VSYS;
                    break;
                case T_IND:
                    var.ad += PxArmCod32Net.ad_vsd + 20;
                    var.form += 64;
                    if (PxArmCod32Net.ad_vsd == 0) var.form = -1;
                    break;
                case T_PIND:
                    var.ad += PxArmCod32Net.ad_vcb;
                    var.form += 16;
                    if (PxArmCod32Net.ad_vcb == 0) var.form = -1;
                    break;
                case T_EXT:
                    var.ad += PxArmCod32Net.ad_vsd;
                    var.form += PC_EXT;
                    if (PxArmCod32Net.ad_vsd == 0) var.form = -1;
                    break;

                default: var.form = -1; break;
            }
            test_align();

        }
        /// <summary>
        /// Parses a three-field operand (value, tipo, type name) into var. The value field is read
        /// both as an int into var.ad, or 0 when it is not an integer, and as a double into var.f,
        /// so handlers can use either. The type name gives the base form 1..8, plus 32 when #
        /// marked a constant; an unknown name gives -1. Non-constants then get their area's base
        /// added to var.ad, so "12,1,LONG" with ad_var 0x400 gives ad 0x40C and form 3.
        /// </summary>
        public static void get_param(string ps)
        {
            int h = 0;
            string s;
            string[] tmp = ps.Split(',');

            for(int i = 0; i < tmp.Length; i++){
                
                if (tmp[i].Contains('@'))
                {
                    h = 0;
                    tmp[i] = tmp[i].Replace("@", "").Trim();
                }
                if (tmp[i].Contains('#'))
                {
                    h = 32;
                    tmp[i] = tmp[i].Replace("#", "").Trim();
                }
                
            }
            // A value such as 2.5 fails int.Parse, so var.ad becomes 0 while var.f gets 2.5.
            try { var.ad = int.Parse(tmp[0]); }
            catch{ var.ad = 0; }
                var.f = EvvaTo.Utility.BuilderUtils.atof(tmp[0]);
                var.tipo = sbyte.Parse(tmp[1]);
                s = tmp[2];
                if (s == "FLOAT") var.form = (sbyte)(PC_FLOAT + h);
                else if (s == "LONG") var.form = (sbyte)(PC_LONG + h);
                else if (s == "ULONG") var.form = (sbyte)(PC_ULONG + h);
                else if (s == "INT") var.form = (sbyte)(PC_INT + h);
                else if (s == "UINT") var.form = (sbyte)(PC_UINT + h);
                else if (s == "CHAR") var.form = (sbyte)(PC_CHAR + h);
                else if (s == "UCHAR") var.form = (sbyte)(PC_UCHAR + h);
                else if (s == "STRING") var.form = (sbyte)(PC_STRING + h);
                else var.form = -1;
            if (h == 32) return;
            switch (var.tipo)
            {
                case T_REG: var.ad += PxArmCod32Net.ad_var;break;
                case T_STATIC:var.ad += PxArmCod32Net.START_VSTATIC;break;
                // Non-negative stack offsets are placed from Arm.PARSTACK_OFFSET. Negative ones
                // are placed from Arm.VARSTACK_OFFSET, counted back by stack_size: with stack_size
                // 16, -4 gives 4 - 16 = -12 past VARSTACK_OFFSET + START_VSTACK. stack_size must
                // already hold the current frame's value.
                case T_STACK: if (var.ad >= 0) var.ad = Arm.PARSTACK_OFFSET + var.ad + Arm.START_VSTACK;
                              else var.ad = -var.ad - stack_size + Arm.VARSTACK_OFFSET + Arm.START_VSTACK;
                break;
                case T_SYS: var.ad += PxArmCod32Net.START_VSYS;break;
                    
                // Indirect operands are based at ad_vsd + 20 and gain 64 (PC_IND) in form. T_PIND
                // uses ad_vcb and adds 16, and T_EXT uses ad_vsd without the extra 20 and adds 80.
                // In each of these cases a zero base marks the operand invalid with form -1.
                case T_IND: var.ad += PxArmCod32Net.ad_vsd + 20;
                            var.form+=64;
                            if(PxArmCod32Net.ad_vsd==0) var.form=-1;
                    break;
                case T_PIND:var.ad+=PxArmCod32Net.ad_vcb;
                            var.form +=16;
                            if(PxArmCod32Net.ad_vcb==0) var.form=-1;
                    break;
                case T_EXT: var.ad+=PxArmCod32Net.ad_vsd;
                            var.form += PC_EXT;
                            if(PxArmCod32Net.ad_vsd==0) var.form=-1;break;
                // A reference keeps its raw value in var.ad and only gains PC_REF (96) in form;
                // the handlers pass that value to push_can or pop_can.
                case T_REF: var.form += PC_REF;break;
                default: var.form=-1;break;
              }
              test_align();

        }
        static void test_align()
        {
        }

        /// <summary>
        /// Defines a label at the current position and writes "label:" to the listing stream t.
        /// $TASK and $INIT store the absolute address pc + start in PxArmCod32Net.task or init and
        /// have Arm.push_pc emitted after the label. Any name beginning with $ is kept local
        /// whatever fglobal says.
        /// </summary>
        public static void compila_LABEL()
        {
            if (PxArmCod32Net.cmd != "LABEL") return;
            sbyte isglobal=PxArmCod32Net.fglobal;
            sbyte s=0;
            Arm.scrivi_push();
            get_label();
            if (PxArmCod32Net.label == "$TASK")
            {
                PxArmCod32Net.task = PxArmCod32Net.pc + PxArmCod32Net.start;
                s = 1;
                isglobal = 0;
            }
            if (PxArmCod32Net.label == "$INIT")
            {
                PxArmCod32Net.init = PxArmCod32Net.pc + PxArmCod32Net.start;
                s = 1;
                isglobal = 0;
            }
            if (PxArmCod32Net.label[0] == '$') isglobal = 0;
            EvvaTo.Utility.BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n{0}:\t\t;",PxArmCod32Net.label);
            Arm.opt_r6 = -1;
            // Global lines carry four space-separated fields: name, absolute address pc + start,
            // start and START_CODE. Local lines carry only the name and the start-relative pc.
            if (isglobal != 0) EvvaTo.Utility.BuilderUtils.fprintf(PxArmCod32Net.@global, "{0} {1} {2} {3}\r\n", PxArmCod32Net.label, PxArmCod32Net.pc + PxArmCod32Net.start, PxArmCod32Net.start, PxArmCod32Net.START_CODE);
            else
                EvvaTo.Utility.BuilderUtils.fprintf(PxArmCod32Net.lb, "{0} {1}\r\n", PxArmCod32Net.label, PxArmCod32Net.pc);
            if (s == 1) Arm.push_pc();
            PxArmCod32Net.errore = 0;
        }
        /// <summary>
        /// Handles a breakpoint marker. The first get_label call consumes one token, and the second
        /// leaves the next token in label. BRK-2 defers the record: the whole line goes into
        /// debug_str and debug_ret is set, so the next RETURN or RETURN_FUNCTION records it at its
        /// own address. Any other marker records the line now at pc + start. debug_ret is cleared
        /// on every marker, so only the latest BRK-2 stays pending.
        /// </summary>
        public static void compila_DEBUG()
        {
            if (PxArmCod32Net.cmd != "_$STB") return;
            debug_ret = 0;
            get_label();
            get_label();
            if (PxArmCod32Net.label == "BRK-2")
            {
                debug_ret = 1;
                debug_str = PxArmCod32Net.dati;
            }
            else
                file_brk(PxArmCod32Net.dati, PxArmCod32Net.pc + PxArmCod32Net.start);
            PxArmCod32Net.errore = 0;
        }

        /// <summary>
        /// Reads one token from dati starting at j. Leading spaces are skipped, then characters are
        /// collected while they are above space, at most 127, and not a comma. j is left on the
        /// terminating character and k holds the token length, so repeated calls read successive
        /// space-separated tokens; if j rests on a comma, the result is empty. With dati "JMP L12"
        /// and j at 3, label becomes "L12", j becomes 7 and k becomes 3.
        /// </summary>
        public static void get_label()
        {
            string label = "";
            
            while (PxArmCod32Net.dati[PxArmCod32Net.j] == ' ') PxArmCod32Net.j++;
            for (PxArmCod32Net.k = 0; PxArmCod32Net.j < PxArmCod32Net.dati.Length && PxArmCod32Net.dati[PxArmCod32Net.j] > ' ' && PxArmCod32Net.dati[PxArmCod32Net.j] <= 127 && PxArmCod32Net.dati[PxArmCod32Net.j] != ','; PxArmCod32Net.j++)
            {
                label += PxArmCod32Net.dati[PxArmCod32Net.j];
                PxArmCod32Net.k++;
            }
            PxArmCod32Net.label = label;
        }
        /// <summary>
        /// Parses a breakpoint line of at least four space-separated fields. Field 1 without its
        /// first character is the record number n; field 2 without its first three characters is
        /// b1; field 3, when it contains BRK, gives b2 after its first three characters are
        /// removed, otherwise b2 is -1. The previously held record is written to fbp only if it
        /// passes the test below. This line, plus " #" and ad, is then held in str_brk until the
        /// next call or close_brk.
        /// </summary>
        public static void file_brk(string dbs, int ad)
        {
            int n, b1, b2 = -1;

            string pos = dbs.Split(' ')[1].Remove(0, 1);
            n = int.Parse(pos);
            pos = dbs.Split(' ')[2].Remove(0, 3);
            b1 = int.Parse(pos);
            if (dbs.Split(' ')[3].Contains("BRK"))
            {
                pos = dbs.Split(' ')[3].Remove(0, 3);
                b2 = int.Parse(pos);
            }

            // Example: a held record has n 10, b1 12, b2 15. A next call with n 11 writes it,
            // since 12 >= 11. A next call with n 20 instead replaces it without writing: 12 and 15
            // are below 20, neither is negative, and both exceed 10. A record whose field 3 had no
            // BRK has b2 = -1, so it is always written when the next call arrives.
            if (obrk1 >= n || obrk2 >= n || obrk1 < 0 || obrk2 < 0 || obrk1 <= on || obrk2 <= on)
                EvvaTo.Utility.BuilderUtils.fprintf(PxArmCod32Net.fbp, str_brk);
            
            // The held line ends with " #", the decimal address and CRLF, and close_brk writes it
            // in this same form.
            str_brk = dbs + " #" + ad.ToString() + "\r\n";
            obrk1 = b1;
            obrk2 = b2;
            on = n;
        }

        /// <summary>
        /// Directory prefix for STRING.$$$ in cerca_stringa. It is empty by default, in which case
        /// the file is opened relative to the process's current directory.
        /// </summary>
        public  static string AppPath = string.Empty;
        /// <summary>
        /// Breakpoint line held back by file_brk; it is written by the next qualifying file_brk
        /// call or by close_brk, and it is null until the first file_brk call.
        /// </summary>
        static string str_brk;

        /// <summary>
        /// Operand form codes kept in var.form. Values 1..8 give the base type, and PC_PIND (16),
        /// PC_CONST (32), PC_IND (64), PC_EXT (80) and PC_REF (96) are added to it, so one value
        /// carries both; UINT through T_PIND is 4 + 16 = 20. Because the offsets are added rather
        /// than ORed, (form &amp; 0xF0) == 0x40 picks out exactly the PC_IND forms.
        /// </summary>
        private const int PC_FLOAT = 1;
        private const int PC_ULONG = 2;
        private const int PC_LONG = 3;
        private const int PC_UINT = 4;
        private const int PC_INT = 5;
        private const int PC_UCHAR = 6;
        private const int PC_CHAR = 7;
        private const int PC_STRING = 8;
        private const int PC_PIND = 16;
        private const int PC_CONST = 32;
        private const int PC_IND = 64;
        private const int PC_EXT = 80;
        private const int PC_REF = 96;

        /// <summary>
        /// Storage kinds read into var.tipo by get_param and get_param1. Each one selects the base
        /// address added to var.ad and, for T_PIND, T_IND, T_EXT and T_REF, the offset added to the
        /// form.
        /// </summary>
        private const int T_REG = 1;
        private const int T_PIND = 3;
        private const int T_IND = 4;
        private const int T_EXT = 5;
        private const int T_SYS = 6;
        private const int T_REF = 7;
        private const int T_STATIC = 8;
        private const int T_STACK = 9;

        /// <summary>
        /// Pending push kinds stored in PxArmCod32Net.flag_push by the set_push_* methods. Values
        /// 1..5 are a variable by width and signedness, 6 a 32-bit constant, 7..11 a register
        /// result, 12 an address, and 21..23 the float constant, float register and float variable
        /// kinds.
        /// </summary>
        private const int FPUSH_LONG = 1;
        private const int FPUSH_INT = 2;
        private const int FPUSH_UINT = 3;
        private const int FPUSH_CHAR = 4;
        private const int FPUSH_UCHAR = 5;
        private const int FPUSH_KLONG = 6;
        private const int FPUSH_RLONG = 7;
        private const int FPUSH_RUINT = 8;
        private const int FPUSH_RINT = 9;
        private const int FPUSH_RUCHAR = 10;
        private const int FPUSH_RCHAR = 11;
        private const int FPUSH_AT = 12;
        private const int FPUSH_KFLOAT = 21;
        private const int FPUSH_RFLOAT = 22;
        private const int FPUSH_FLOAT = 23;

        /// <summary>
        /// State of the breakpoint writer: the held record's b1, b2 and record number, which
        /// file_brk compares against and init_brk resets.
        /// </summary>
        static int obrk1, obrk2, on;
        /// <summary>
        /// Set to 1 by a BRK-2 marker in compila_DEBUG and cleared by the next marker. While it is
        /// set, compila_RETURN and compila_RETF record debug_str, the saved marker line, at their
        /// return address.
        /// </summary>
        public static sbyte debug_ret;
        public static string debug_str;
        /// <summary>
        /// Set by compila_STACK and read by compila_RETF for end_fun and by get_param for negative
        /// stack offsets.
        /// </summary>
        public static int stack_size; /*DIMENSIONE STACK*/

        /// <summary>
        /// Value slots for the pending push. push_v1 holds the address or 32-bit constant, or the
        /// high word of a float constant on a little-endian host; push_v2 is written only by
        /// set_push_kf and holds the other word.
        /// </summary>
        public static int push_v1, push_v2;
    }
}
