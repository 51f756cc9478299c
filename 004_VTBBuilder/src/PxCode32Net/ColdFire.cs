/*
 * Emits ColdFire machine code for a compiler back end. Each method prints an assembly line to
 * NorvaVan32Net.t and writes the matching words through asm_code, asm_16 and asm_32. Branch and
 * call targets get zero placeholders that are listed in NorvaVan32Net.jp. Operands stay pending in
 * NorvaVan32Net.flag_push until a consumer either pushes them with scrivi_push or loads them
 * straight into D0, D1 or D2 through the opt_pop helpers, which reset the flag to 0. Addresses
 * above START_VSTACK_CMP become A6 frame offsets; all others stay absolute. The PLC helpers keep a
 * logic result in bit 0 of D7.
 */
using System;
using BuilderUtils;

namespace VTBBuilder.PxCode32Net
{
    /// <summary>
    /// Member names read destination first, then source. ld_d0_mem loads D0 from memory and
    /// ld_mem_d0 stores D0 to memory. A b or w after ld gives byte or word width. A trailing e
    /// means the value is sign-extended with EXT rather than zero-extended by a CLR first. Each C_
    /// field is an opcode word handed to asm_code, usually followed by an extension word or by a
    /// 16- or 32-bit operand. All fields are public, static and writable, so changing one changes
    /// every later emission.
    /// </summary>
    public class ColdFire
    {
        // ***** COSTANTI *****

        // per convertire un indirizzo in quello dello stack
        public static int START_VSTACK = 0x70000000;
        /// <summary>
        /// Threshold for every address test in the class. An int address strictly greater than this
        /// is treated as frame-relative and turned into an A6 displacement with ad - START_VSTACK;
        /// for example, 0x6FFFFFF8 gives A6@(-8). The comparison is signed, so absolute addresses
        /// with bit 31 set compare as negative and stay absolute. The value is computed once when
        /// the type initializes, so assigning START_VSTACK later does not move it.
        /// </summary>
        public static int START_VSTACK_CMP = (START_VSTACK - 0x00010000);

        // offset nello stack per la lettura/scrittura di short e byte
        public static int OFF_W = 2;
        /// <summary>
        /// OFF_W and OFF_B are added only on the frame path, so word and byte accesses hit the
        /// low-order end of a 4-byte slot on this big-endian target. For a slot at A6@(-8), a word
        /// access uses A6@(-6) and a byte access uses A6@(-5). Absolute addresses get no such
        /// adjustment: callers pass the exact byte address.
        /// </summary>
        public static int OFF_B = 3;

        // conversione indirizzi per chiamata libreria di sistema
        public static int BASE_IFS = 0x00020000;

        // per convertire un indirizzo in quello dello stack delle NGM13
        public static int BASE_NGM13 = 0x00004000;

        // per convertire un indirizzo in quello dello stack della MPC555 delle NG29
        public static int BASE_NG29 = 0x40020000;

        // lib di sistema
        public static int CALL_PROT = 0x00020174;
        /// <summary>
        /// The CALL_ entries are absolute entry points in the region that starts at BASE_IFS.
        /// call_lib emits a JSR.L to them and rebases the address onto BASE_NGM13 or BASE_NG29 when
        /// the matching target flag is set. Their arguments are pushed on A7 beforehand, and the
        /// callers in this class remove them afterwards with LEA A7@(n),A7.
        /// </summary>
        public static int CALL_UNPROT = 0x0002017A;
        public static int CALL_LTOF = 0x00020186;
        public static int CALL_FTOL = 0x0002018C;
        /// <summary>
        /// The binary float entries receive two 8-byte operands, 16 bytes in all. The unary ones
        /// from CALL_FSQR onward receive one operand of 8 bytes. These sizes match the LEA cleanups
        /// emitted in addf through f_atan.
        /// </summary>
        public static int CALL_FADD = 0x00020192;
        public static int CALL_FSUB = 0x00020198;
        public static int CALL_FMUL = 0x0002019E;
        public static int CALL_FDIV = 0x000201A4;
        public static int CALL_FSQR = 0x000201AA;
        public static int CALL_FSIN = 0x000201B0;
        public static int CALL_FCOS = 0x000201B6;
        public static int CALL_FTAN = 0x000201BC;
        public static int CALL_FASIN = 0x000201C2;
        public static int CALL_FACOS = 0x000201C8;
        public static int CALL_FATAN = 0x000201CE;

        // file.pex
        public static int C_PUSH_D0 = 0x2F00;
        public static int C_PUSH_D1 = 0x2F01;
        /// <summary>
        /// Opcode words with an immediate or absolute operand, such as C_PUSH_K and C_PUSH_V, are
        /// followed by asm_32 of the constant or address. The A6 and A7 forms, such as C_PUSH_A6P
        /// and C_PUSH_AD_A7, take a 16-bit displacement through asm_16 instead.
        /// </summary>
        public static int C_PUSH_K = 0x2F3C;
        public static int C_PUSH_V = 0x2F39;
        public static int C_PUSH_AD = 0x4879;
        public static int C_PUSH_AD_A6 = 0x486E;
        public static int C_PUSH_AD_A7 = 0x486F;
        public static int C_PUSH_A6P = 0x2F2E;
        public static int C_POP_D0 = 0x201F;
        public static int C_POP_D1 = 0x221F;
        public static int C_POP_D2 = 0x241F;
        public static int C_POP_V = 0x23DF;
        public static int C_POPW_V = 0x33DF;
        public static int C_POPB_V = 0x13DF;
        public static int C_MOV_K_D0 = 0x203C;
        public static int C_MOV_K_D1 = 0x223C;
        public static int C_MOV_K_D2 = 0x243C;
        /// <summary>
        /// The MOVEQ words carry their constant in the low byte. ld_d0_k adds (k &amp; 0xff), so k
        /// = -1 emits 0x70FF and k = 5 emits 0x7005, each a single word. Only -128..127 fit in that
        /// byte; larger constants use the MOVE.L #K form plus a 32-bit operand.
        /// </summary>
        public static int C_MOVQ_K_D0 = 0x7000;
        public static int C_MOVQ_K_D1 = 0x7200;
        public static int C_MOVQ_K_D2 = 0x7400;
        public static int C_MOV_D0_D1 = 0x2200;
        public static int C_MOV_D0_D2 = 0x2400;
        public static int C_MOV_D1_D0 = 0x2001;
        public static int C_MOV_D2_D1 = 0x2202;
        public static int C_MOV_D0_A0 = 0x2040;
        public static int C_MOVB_D0_MEM = 0x13C0;
        public static int C_MOVW_D0_MEM = 0x33C0;
        public static int C_MOVL_D0_MEM = 0x23C0;
        public static int C_MOVB_D1_MEM = 0x13C1;
        public static int C_MOVL_D1_MEM = 0x23C1;
        public static int C_MOVB_MEM_D0 = 0x1039;
        public static int C_MOVW_MEM_D0 = 0x3039;
        public static int C_MOVL_MEM_D0 = 0x2039;
        public static int C_MOVB_MEM_D1 = 0x1239;
        public static int C_MOVW_MEM_D1 = 0x3239;
        public static int C_MOVL_MEM_D1 = 0x2239;
        public static int C_MOVB_MEM_D2 = 0x1439;
        public static int C_MOVW_MEM_D2 = 0x3439;
        public static int C_MOVL_MEM_D2 = 0x2439;
        /// <summary>
        /// The A6I forms address a frame slot, and only a 16-bit signed displacement follows them
        /// through asm_16. A frame offset derived from START_VSTACK must therefore fit in
        /// -32768..32767.
        /// </summary>
        public static int C_MOVB_A6I_D0 = 0x102E;
        public static int C_MOVL_A6I_D0 = 0x202E;
        public static int C_MOVW_A6I_D0 = 0x302E;
        public static int C_MOVB_A6I_D1 = 0x122E;
        public static int C_MOVL_A6I_D1 = 0x222E;
        public static int C_MOVW_A6I_D1 = 0x322E;
        public static int C_MOVB_A6I_D2 = 0x142E;
        public static int C_MOVL_A6I_D2 = 0x242E;
        public static int C_MOVW_A6I_D2 = 0x342E;
        public static int C_MOVB_D0_A6I = 0x1D40;
        public static int C_MOVL_D0_A6I = 0x2D40;
        public static int C_MOVW_D0_A6I = 0x3D40;
        public static int C_MOVB_D1_A6I = 0x1D41;
        public static int C_MOVL_D1_A6I = 0x2D41;
        public static int C_MOVL_A6I_A0 = 0x206E;
        public static int C_CLR_D0 = 0x4280;
        public static int C_CLR_D1 = 0x4281;
        public static int C_CLR_D2 = 0x4282;
        public static int C_EXTL_D0 = 0x48C0;
        public static int C_EXTBL_D0 = 0x49C0;
        public static int C_EXTL_D1 = 0x48C1;
        public static int C_EXTBL_D1 = 0x49C1;
        public static int C_EXTL_D2 = 0x48C2;
        public static int C_EXTBL_D2 = 0x49C2;
        /// <summary>
        /// The ANDI/ORI words take their mask as a following 32-bit operand. andi_d0 uses C_ANDI_D0
        /// this way with masks 0xFF, 0xFFFF or 1.
        /// </summary>
        public static int C_ANDI_D1 = 0x0281;
        public static int C_ANDI_D0 = 0x0280;
        public static int C_ORI_D0 = 0x0080;
        public static int C_TST_D0 = 0x4A80;
        public static int C_AND_D1_D0 = 0xC081;
        public static int C_OR_D1_D0 = 0x8081;
        public static int C_EOR_D1_D0 = 0xB380;
        public static int C_EORI = 0x0A80; // EORIL #80000000H,D0
        public static int C_ORL_D0_MEM = 0x81B9;
        public static int C_ANDL_D0_MEM = 0xC1B9;

        // <<< inc/dec >>>
        public static int C_INC_D0 = 0x5280;
        public static int C_DEC_D0 = 0x5380;

        // <<< add >>>
        public static int C_ADD = 0xD09F;

        // <<< sub >>>
        public static int C_SUB = 0x9081;

        // <<< mul >>>
        public static int C_MULA = 0x4C1F;
        /// <summary>
        /// Second word of the multiply instruction. mul emits C_MULA and then C_MULB, because the
        /// 32-bit multiply needs both words.
        /// </summary>
        public static int C_MULB = 0x0800;


        // <<< neg >>>
        public static int C_NEG = 0x4480;

        // <<< and >>>
        public static int C_AND = 0xC09F;

        // <<< or >>>
        public static int C_OR = 0x809f;

        // <<< xor >>>
        public static int C_XOR = 0xC09f;

        // <<< not >>>
        public static int C_NOT = 0x4680;

        // <<< lsl lsr >>>
        public static int C_LSL = 0xE3A8;
        /// <summary>
        /// C_LSL and C_LSR shift D0 by the count held in D1. shiftl and shiftr use them once
        /// opt_pop_d1 has loaded that count.
        /// </summary>
        public static int C_LSR = 0xE2A8;
        // C_LSRI = C_LSRI + (n)*512
        public static int C_LSRI = 0xE088;

        // <<< cmp >>>
        public static int C_CMP = 0xB081;

        // <<< set e res cond >>>
        public static int C_SEQ_D0 = 0x57C0;
        /// <summary>
        /// The Scc words set only the low byte of D0, to all ones or all zeros, from the current
        /// condition codes. The cmp_ methods therefore record flag_push 11, so that a later EXTB.L
        /// turns the byte into -1 or 0 across the whole register.
        /// </summary>
        public static int C_SNE_D0 = 0x56C0;
        public static int C_SGT_D0 = 0x5EC0;
        public static int C_SGE_D0 = 0x5CC0;
        public static int C_SLT_D0 = 0x5DC0;
        public static int C_SLE_D0 = 0x5FC0;

        // <<< JMP >>>
        public static int C_JMPL = 0x4EF9;
        /// <summary>
        /// C_JMPL and C_JSRL are followed by a 32-bit absolute target. The word branches C_BNEW to
        /// C_BGEW are followed by a 16-bit displacement. The jump methods write both kinds as 0 and
        /// list their positions in jp.
        /// </summary>
        public static int C_JSRL = 0x4EB9;
        public static int C_JSRA0 = 0x4e90;
        public static int C_BNEW = 0x6600;
        public static int C_BEQW = 0x6700;
        public static int C_BLTW = 0x6D00;
        public static int C_BLEW = 0x6F00;
        public static int C_BGTW = 0x6E00;
        public static int C_BGEW = 0x6C00;

        // <<< LSL I >>>
        public static int C_LSL_D2_1 = 0xE38A;

        // *** PROCEDURE AUSILIARIE ***
        public static int C_LINK_A6 = 0x4E56;
        /// <summary>
        /// Frame words: begin_fun emits C_LINK_A6 with a negative 16-bit size, end_fun emits
        /// C_UNLK_A6, and return_call emits C_RTS.
        /// </summary>
        public static int C_UNLK_A6 = 0x4E5E;
        public static int C_RTS = 0x4E75;

        // <<< AGGIUNTA DI UNA COSTANTE ALLO STACK >>>
        public static int C_LEA_A7I = 0x4FEF;

        // <<< COSE >>>
        public static int C_LEA_A0 = 0x41F9;
        public static int C_MOV_SR_D0 = 0x40C0;
        public static int C_MOV_D0_SR = 0x46C0;
        /// <summary>
        /// CALL_pxco_readobj, CALL_FCMP and CALL_DIV are emitted only through call_lib, so they
        /// receive the same NGM13/NG29 rebasing as the other library entries.
        /// </summary>
        public static int CALL_pxco_readobj = 0x020426;
        public static int CALL_FCMP = 0x000201DA;
        public static int CALL_DIV = 0x00020180;

        // <<<LSRI D7>>>
        public static int C_LSRI_D7 = 0xE08F;

        // ***** ASSEMBLER - PLC *****

        // file
        public static int C_PUSH_D7 = 0x2F07;
        /// <summary>
        /// The D7 words serve the PLC helpers. These keep the running logic result in D7, and the
        /// tests in this class read only bit 0 of it.
        /// </summary>
        public static int C_CLR_D7 = 0x4287;
        public static int C_MOVB_MEM_D7 = 0x1E39;
        public static int C_MOVW_MEM_D7 = 0x3E39;
        public static int C_MOVL_MEM_D7 = 0x2E39;
        public static int C_MOVB_A6I_D7 = 0x1E2E;
        public static int C_MOVL_A6I_D7 = 0x2E2E;
        public static int C_MOVW_A6I_D7 = 0x3E2E;
        public static int C_MOVQ_K_D7 = 0x7E00;
        public static int C_MOV_D7_D1 = 0x2207;
        public static int C_AND_D0_D7 = 0xce80;
        public static int C_OR_D0_D7 = 0x8e80;
        public static int C_ANDI_D7 = 0x0287;  // ANDIL #0000000YH,D7
        // C_LSRI_D7 = C_LSRI_D7+(n)*512
        public static int C_NOT_D7 = 0x4687;
        public static int C_TST_D7 = 0x4a8e;
        /// <summary>
        /// BTST with an immediate bit number. jmp_plcz and plc_ton follow it with asm_16(0) to
        /// select bit 0 of D7.
        /// </summary>
        public static int C_TST_0_D7 = 0x0807;
        /// <summary>
        /// The .B branches are emitted as the bare opcode word, with a zero 8-bit displacement in
        /// its low byte. Each use writes a BR8 entry to jp naming the target label. An 8-bit
        /// displacement limits these jumps to -128..127 bytes, which is enough for the short PLC
        /// sequences.
        /// </summary>
        public static int C_BEQB = 0x6700;
        public static int C_BNEB = 0x6600;
        public static int C_BCCB = 0x6400;
        public static int C_BRAB = 0x6000;
        /// <summary>
        /// Indexed A0 forms are followed by a brief extension word. The code pairs 0x2800, 0x2A00
        /// and 0x2C00 with the listings A0@(0,D2*1), A0@(0,D2*2) and A0@(0,D2*4), and pairs 0x2C04
        /// with the same scaled form at displacement 4.
        /// </summary>
        public static int C_MOVB_D0_A0 = 0x1180;
        public static int C_MOVW_D0_A0 = 0x3180;
        public static int C_MOVL_D0_A0 = 0x2180;
        public static int C_MOVB_A0_D0 = 0x1030;
        public static int C_MOVW_A0_D0 = 0x3030;
        public static int C_MOVL_A0_D0 = 0x2030;
        public static int C_MOVL_A0_D1 = 0x2230;
        public static int C_MOVL_MEM_A0 = 0x2079;
        public static int C_MOVB_PA0_D0 = 0x1010;
        public static int C_MOVW_PA0_D0 = 0x3010;
        public static int C_MOVL_PA0_D0 = 0x2010;
        public static int C_MOVB_D0_PA0 = 0x1080;
        public static int C_MOVW_D0_PA0 = 0x3080;
        public static int C_MOVL_D0_PA0 = 0x2080;
        /// <summary>
        /// The PA0D forms take a 16-bit displacement from A0. popf_punt and pushf_punt pass 4 to
        /// reach the second long of an 8-byte float.
        /// </summary>
        public static int C_MOVL_D1_PA0D = 0x2141;
        public static int C_MOVL_PA0D_D1 = 0x2228;
        /// <summary>
        /// Used only by push_pvet, which follows it with the 32-bit base address to add into D1.
        /// </summary>
        public static int C_ADDI_D1 = 0x0681;

        public static int CALL_pxco_sdodl = 0x02040e;     // CALL_SDODL

        #region ***** PROCEDURE *****

        // ***** PROCEDURE *****

        // *** PROT ***
        public static void compila_PROT()
        {
            // Does nothing unless NorvaVan32Net.cmd compares equal to "_$PROT". In that case it
            // flushes any pending operand to the stack with scrivi_push, emits the library JSR,
            // and clears NorvaVan32Net.errore.
            if (String.Compare(NorvaVan32Net.cmd, "_$PROT") != 0)
            {
                return;
            }
            scrivi_push();
            call_lib("CALL_PROT", CALL_PROT);
            NorvaVan32Net.errore = 0;
            return;
        }
    	// *** UNPROT ***

        public static void compila_UNPROT()
        {
            // Same shape as compila_PROT, keyed on "_$UNPROT" and calling CALL_UNPROT.
            if (String.Compare(NorvaVan32Net.cmd, "_$UNPROT") != 0)
            {
                return;
            }
            scrivi_push();
            call_lib("CALL_UNPROT", CALL_UNPROT);
            NorvaVan32Net.errore = 0;
            return;
        }
        #endregion

        #region ***** PLC *****
        // ***** PLC *****

        // ********************
        //     <<< LABEL >>>
        //     LA0000:
        // ********************
        public static void plc_label(int labela)
        {
            // Places label LAnnnn: it prints the label in the listing and writes the name with the
            // current pc to NorvaVan32Net.lb. The BR8 entries in jp name these same labels, so
            // together the two lists give both ends of every short branch. Label numbers come from
            // the NorvaVan32Net.labela counter; each PLC construct uses a block of consecutive
            // numbers and then advances the counter past them.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\nLA{0:04}:\t\t;", labela);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.lb, "LA{0:04} {1}\r\n", labela, NorvaVan32Net.pc);
            return;
        }

        // ***************************
        //    <<< JMP IF C==0 >>>
        //     TST.L D7    (CP==0?)
        //     BEQ LA0000  (se CP==0 salta)
        // ***************************
        public static void jmp_plcz(int labela)
        {
            // Skips to the label when bit 0 of D7 is clear, so the code that follows runs only
            // when the PLC result is true. The word after BTST selects bit 0. The BEQ.B goes out
            // with a zero displacement byte, and the jp entry records the pc after that opcode
            // word together with the target label.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BTST #0,D7\t\t;");
            NorvaVan32Net.asm_code(C_TST_0_D7);
            NorvaVan32Net.asm_16(0);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BEQ.B LA{0:04}\t\t;", labela);
            NorvaVan32Net.asm_code(C_BEQB);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR8 LA{1:04}\r\n", NorvaVan32Net.pc, labela);
            return;
        }

        /// <summary>
        /// Picks between Cp.set_bit and Cp.res_bit according to bit 0 of D7, with the roles swapped
        /// when neg is nonzero. For neg = 0 and labela = 10 the shape is: BTST/BEQ.B LA10, then the
        /// Cp.set_bit part, BRA.B LA11, LA10:, the Cp.res_bit part, LA11:. At run time exactly one
        /// of the two parts executes. Two labels are consumed.
        /// </summary>
        public static void plc_out(SByte neg)
        {
            jmp_plcz(NorvaVan32Net.labela);
            if (neg != 0)
            {
                Cp.res_bit();
            }
            else
            {
                Cp.set_bit();
            }
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BRA.B LA{0:04}\t\t;", NorvaVan32Net.labela + 1);
            NorvaVan32Net.asm_code(C_BRAB);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR8 LA{1:04}\r\n", NorvaVan32Net.pc, NorvaVan32Net.labela + 1);
            plc_label(NorvaVan32Net.labela);
            if (neg != 0)
            {
                Cp.set_bit();
            }
            else
            {
                Cp.res_bit();
            }
            plc_label(NorvaVan32Net.labela + 1);
            NorvaVan32Net.labela = NorvaVan32Net.labela + 2;
            return;
        }
        /// <summary>
        /// Rising edge. D1 keeps the incoming D7, and D0 gets the byte stored at var; D0 is not
        /// cleared because only bit 0 matters. NOT and AND then leave D7 = input AND NOT previous,
        /// and the raw input is written back to var for the next pass. Example: previous 0 and
        /// input 1 give bit 0 = 1. On the next pass previous is 1, so the result drops to 0 while
        /// the input stays 1.
        /// </summary>
        public static void plc_up(int var)
        {
            ld_d1_plc();
            ldb_d0_mem(var, 0);
            not_d0();
            and_plc();
            ldb_mem_d1(var);
            return;
        }
        /// <summary>
        /// Falling edge. It has the same shape as plc_up but inverts D7 instead of D0, giving D7 =
        /// NOT input AND previous: true only on the pass where the input goes from 1 to 0. The save
        /// to var uses D1, the copy taken before D7 changed, so var always holds the raw input.
        /// </summary>
        public static void plc_dn(int var)
        {
            ld_d1_plc();
            ldb_d0_mem(var, 0);
            not_plc();
            and_plc();
            ldb_mem_d1(var);
            return;
        }

        // OUTd1 ram
        public static void ldb_mem_d1(int ad)
        {
            // Stores the low byte of D1; the edge detectors use it to save the input state. A
            // frame address gets OFF_B so the byte lands at the low-order end of the slot. An
            // absolute address is written exactly as given.
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK + OFF_B;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B D1,A6@({0})\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_D1_A6I);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B D1,({0:X}H)\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_D1_MEM);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }
        /// <summary>
        /// Copies D7 to D1 so that the original logic result survives the NOT/AND that plc_up and
        /// plc_dn apply next.
        /// </summary>
        public static void ld_d1_plc()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D7,D1\t\t;");
            NorvaVan32Net.asm_code(C_MOV_D7_D1);
            return;
        }
        /// <summary>
        /// Pulse timer over a preset followed by a down-counter: longs at var and var+4, or words
        /// at var and var+2 when b16 is nonzero. While the counter is nonzero it is decremented and
        /// stored, and D7 is set to 1. At zero, a true input reloads the counter from the preset;
        /// either way D7 is cleared. With preset 3 and the input held true, the output repeats
        /// 0,1,1,1. Labels labela to labela+2 are consumed.
        /// </summary>
        public static void plc_tp(int var, SByte b16)
        {
            if (b16 != 0)
            {
                ldw_d0_mem(var + 2);
            }
            else
            {
                ld_d0_mem(var + 4);
            }
            test_d0();
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BEQ.B LA{0:04}\t\t;", NorvaVan32Net.labela);
            NorvaVan32Net.asm_code(C_BEQB);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR8 LA{1:04}\r\n", NorvaVan32Net.pc, NorvaVan32Net.labela);
            // This point is reached only with a nonzero counter, because the BEQ.B above catches
            // zero. The decrement therefore never takes the counter below zero.
            dec_d0();
            if (b16 != 0)
            {
                ldw_mem_d0(var + 2);
            }
            else
            {
                ld_mem_d0(var + 4);
            }
            set_plc();
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BRA.B LA{0:04}\t\t;", NorvaVan32Net.labela + 2);
            NorvaVan32Net.asm_code(C_BRAB);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR8 LA{1:04}\r\n", NorvaVan32Net.pc, NorvaVan32Net.labela + 2);
            // The counter is zero here. A false input jumps straight to labela+1; a true input
            // first reloads the counter from the preset. Both paths reach labela+1, which clears
            // D7.
            plc_label(NorvaVan32Net.labela);
            jmp_plcz(NorvaVan32Net.labela + 1);
            if (b16 != 0)
            {
                ldw_d0_mem(var);
                ldw_mem_d0(var + 2);
            }
            else
            {
                ld_d0_mem(var);
                ld_mem_d0(var + 4);
            }
            plc_label(NorvaVan32Net.labela + 1);
            clear_plc();
            plc_label(NorvaVan32Net.labela + 2);
            NorvaVan32Net.labela = NorvaVan32Net.labela + 3;
            return;
        }
        /// <summary>
        /// Off-delay timer. A true input reloads the counter and leaves D7 unchanged, so the output
        /// stays true. With a false input, a nonzero counter is decremented and stored with D7
        /// forced to 1, while a zero counter leaves D7 false. With preset 2, after the input drops
        /// the output stays 1 for two more passes and then follows the input. The variable layout
        /// is the same as in plc_tp, and labels labela and labela+1 are consumed.
        /// </summary>
        public static void plc_toff(int var, SByte b16)
        {
            jmp_plcz(NorvaVan32Net.labela);
            if (b16 != 0)
            {
                ldw_d0_mem(var);
                ldw_mem_d0(var + 2);
            }
            else
            {
                ld_d0_mem(var);
                ld_mem_d0(var + 4);
            }
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BRA.B LA{0:04}\t\t;", NorvaVan32Net.labela + 1);
            NorvaVan32Net.asm_code(C_BRAB);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR8 LA{1:04}\r\n", NorvaVan32Net.pc, NorvaVan32Net.labela + 1);
            plc_label(NorvaVan32Net.labela);
            if (b16 != 0)
            {
                ldw_d0_mem(var + 2);
            }
            else
            {
                ld_d0_mem(var + 4);
            }
            test_d0();
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BEQ.B LA{0:04}\t\t;", NorvaVan32Net.labela + 1);
            NorvaVan32Net.asm_code(C_BEQB);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR8 LA{1:04}\r\n", NorvaVan32Net.pc, NorvaVan32Net.labela + 1);
            dec_d0();
            if (b16 != 0)
            {
                ldw_mem_d0(var + 2);
            }
            else
            {
                ld_mem_d0(var + 4);
            }
            set_plc();
            plc_label(NorvaVan32Net.labela + 1);
            NorvaVan32Net.labela = NorvaVan32Net.labela + 2;
            return;
        }
        /// <summary>
        /// MOVEQ #1 into D7. The constant 1 goes into the low byte of C_MOVQ_K_D7, which forces the
        /// PLC result true and clears the rest of D7.
        /// </summary>
        public static void set_plc()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVEQ.L #1,D7\t\t;");
            NorvaVan32Net.asm_code(C_MOVQ_K_D7 + 1);
            return;
        }
        /// <summary>
        /// On-delay timer. A false input reloads the counter and leaves D7 false. With a true
        /// input, a nonzero counter is decremented and D7 cleared; only a counter already at zero
        /// lets D7 keep its true bit. With preset 2, the passes after the input rises give 0, 0,
        /// then 1 from the third pass on. The BTST/BNE.B is written inline rather than through
        /// jmp_plcz because the branch sense is reversed.
        /// </summary>
        public static void plc_ton(int var, SByte b16)
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BTST #0,D7\t\t;");
            NorvaVan32Net.asm_code(C_TST_0_D7);
            NorvaVan32Net.asm_16(0);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BNE.B LA{0:04}\t\t;", NorvaVan32Net.labela);
            NorvaVan32Net.asm_code(C_BNEB);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR8 LA{1:04}\r\n", NorvaVan32Net.pc, NorvaVan32Net.labela);
            if (b16 != 0)
            {
                ldw_d0_mem(var);
                ldw_mem_d0(var + 2);
            }
            else
            {
                ld_d0_mem(var);
                ld_mem_d0(var + 4);
            }
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BRA.B LA{0:04}\t\t;", NorvaVan32Net.labela + 1);
            NorvaVan32Net.asm_code(C_BRAB);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR8 LA{1:04}\r\n", NorvaVan32Net.pc, NorvaVan32Net.labela + 1);
            plc_label(NorvaVan32Net.labela);
            if (b16 != 0)
            {
                ldw_d0_mem(var + 2);
            }
            else
            {
                ld_d0_mem(var + 4);
            }
            test_d0();
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BEQ.B LA{0:04}\t\t;", NorvaVan32Net.labela + 1);
            NorvaVan32Net.asm_code(C_BEQB);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR8 LA{1:04}\r\n", NorvaVan32Net.pc, NorvaVan32Net.labela + 1);
            dec_d0();
            if (b16 != 0)
            {
                ldw_mem_d0(var + 2);
            }
            else
            {
                ld_mem_d0(var + 4);
            }
            clear_plc();
            plc_label(NorvaVan32Net.labela + 1);
            NorvaVan32Net.labela = NorvaVan32Net.labela + 2;
            return;
        }
        /// <summary>
        /// Forces the PLC result false by clearing all of D7. The timers use it on their counting
        /// paths.
        /// </summary>
        public static void clear_plc()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   CLR.L D7\t\t;");
            NorvaVan32Net.asm_code(C_CLR_D7);
            return;
        }
        /// <summary>
        /// Latch. Only when bit 0 of D7 is set does the part produced by Cp.set_bit (stato nonzero)
        /// or Cp.res_bit (stato zero) run. A false input skips it and leaves the target as it was.
        /// One label is consumed.
        /// </summary>
        public static void plc_set(SByte stato)
        {
            jmp_plcz(NorvaVan32Net.labela);
            if (stato != 0)
            {
                Cp.set_bit();
            }
            else
            {
                Cp.res_bit();
            }
            plc_label(NorvaVan32Net.labela);
            NorvaVan32Net.labela++;
            return;
        }
        /// <summary>
        /// Saves D7 as a long on the A7 stack, lowering A7 by 4.
        /// </summary>
        public static void push_plc()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D7,-(A7)\t\t;");
            NorvaVan32Net.asm_code(C_PUSH_D7);
            return;
        }
        /// <summary>
        /// Inverts every bit of D7. Consumers test only bit 0, so the upper bits need not be kept
        /// clean.
        /// </summary>
        public static void not_plc()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   NOT.L D7\t\t;");
            NorvaVan32Net.asm_code(C_NOT_D7);
            return;
        }
        /// <summary>
        /// Combines D0 into D7 with AND. Only bit 0 of the result is tested later, so D0 may carry
        /// leftover upper bits, such as those ldb_d0_mem leaves when called with clear 0.
        /// </summary>
        public static void and_plc()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   AND.L D0,D7\t\t;");
            NorvaVan32Net.asm_code(C_AND_D0_D7);
            return;
        }
        /// <summary>
        /// OR counterpart of and_plc, with the same rule that only bit 0 of the result matters.
        /// </summary>
        public static void or_plc()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   OR.L D0,D7\t\t;");
            NorvaVan32Net.asm_code(C_OR_D0_D7);
            return;
        }
        #endregion

        #region ***** LETTURA *****
        // ***** LETTURA *****
        public static void scrivi_push()
        {

            // Flushes the pending operand onto A7. By flag_push code: 1 pushes the long at
            // Cp.push_v1; 2/3 push a word, sign- or zero-extended; 4/5 do the same for a byte; 6
            // pushes a constant; 7 pushes D0; 8-11 push D0 after masking or extension; 12 pushes a
            // variable address; 13 pushes D1; 21-23 push the two longs of a float. Codes not
            // listed push nothing. The float cases push the high half first, so the first long
            // ends on top of the stack.
            do
            {
                switch (NorvaVan32Net.flag_push)
                {
                    // push V
                    case 1: push_v(Cp.push_v1); break;
                    // push WE
                    case 2: pushwe_v(Cp.push_v1); break;
                    // push W
                    case 3: pushw_v(Cp.push_v1); break;
                    // push BE
                    case 4: pushbe_v(Cp.push_v1); break;
                    // push B
                    case 5: pushb_v(Cp.push_v1); break;
                    // push K
                    case 6: push_k(Cp.push_v1); break;
                    // push D0
                    case 7: push_d0(); break;
                    // andi D0,0000FFFF (uword)
                    case 8: andi_d0(0xffff); push_d0(); break;
                    // extl D0 (word)
                    case 9: extw_d0(); push_d0(); break;
                    // andi D0,000000FF (ubyte)
                    case 10: andi_d0(0xff); push_d0(); break;
                    // extbl D0 (byte)
                    case 11: extb_d0(); push_d0(); break;
                    // push @ w V
                    case 12: push_ad(Cp.push_v1); break;
                    // push D1
                    case 13: push_d1(); break;
                    // push f k
                    case 21: push_k(Cp.push_v2); push_k(Cp.push_v1); break;
                    // push f d1:d0
                    case 22: push_d1(); push_d0(); break;
                    // push f v
                    case 23: push_v(Cp.push_v1 + 4); push_v(Cp.push_v1); break;
                }
                // flag_push is cleared before the conversion check because cv_ltof1 and cv_ftol1
                // set it again when they leave a result in registers, and that is what repeats the
                // do-while. Example: flag_push 1 with flag_cv 1 pushes the long, converts it into
                // a float in D0:D1, then the second pass pushes D1 and D0 and stops. If flag_push
                // is already 0, the conversion applies to whatever is on top of the stack.
                NorvaVan32Net.flag_push = 0;
                // conversioni
                if (NorvaVan32Net.flag_cv == 1)
                {
                    cv_ltof1();
                }
                if (NorvaVan32Net.flag_cv == 2)
                {
                    cv_ftol1();
                }

            } while (NorvaVan32Net.flag_push != 0);
            return;
        }

        // *** push ***
        private static void push_v(int ad)
        {
            // Pushes a long variable. A frame address becomes MOVE.L A6@(off),-(A7) with a 16-bit
            // offset; any other address becomes MOVE.L (abs),-(A7) with a 32-bit address. There is
            // no OFF_ adjustment because the whole 4-byte slot is read.
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L A6@({0}),-(A7)\t\t;", ad);
                NorvaVan32Net.asm_code(C_PUSH_A6P);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L ({0:X}H),-(A7)\t\t;", ad);
                NorvaVan32Net.asm_code(C_PUSH_V);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }

        // chiama librerie
        private static void call_lib(string label, int ad)
        {
            // base stack
            if (NorvaVan32Net.ngm13 != 0)
            {
                // Rebases a library address out of the BASE_IFS region. With ngm13 set, CALL_FADD
                // 0x20192 becomes 0x4192; with ng29 set it becomes 0x40020192. The two flags are
                // tested independently, so with both set the shifts add up and 0x20192 ends as
                // 0x40004192. The label text appears only in the listing; the JSR.L carries the
                // rebased address.
                ad = ad - BASE_IFS + BASE_NGM13;
            }
            if (NorvaVan32Net.ng29 != 0)
            {
                ad = ad - BASE_IFS + BASE_NG29;
            }
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   JSR.L {0}\t\t;", label);
            NorvaVan32Net.asm_code(C_JSRL);
            NorvaVan32Net.asm_32(ad);
            return;
        }
        // push w in stack
        private static void pushwe_v(int ad)
        {
            // Signed word push: the value is loaded into D0 with sign extension and then pushed as
            // a long.
            ldwe_d0_mem(ad);
            push_d0();
            return;
        }
        /// <summary>
        /// Word load followed by EXT.L, so 0xFFFE in memory becomes -2 in D0. No CLR is needed
        /// first: MOVE.W replaces the low word and EXT overwrites the high word anyway.
        /// </summary>
        private static void ldwe_d0_mem(int ad)
        {
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK + OFF_W;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W A6@({0}),D0\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVW_A6I_D0);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W ({0:X}H),D0\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVW_MEM_D0);
                NorvaVan32Net.asm_32(ad);
            }
            extw_d0();
            return;
        }

        /// <summary>
        /// Unsigned word load: CLR.L and then MOVE.W, so 0xFFFE becomes 65534 in D0. The CLR must
        /// come first because MOVE.W leaves the high word of D0 untouched. The method is public
        /// because the PLC timers read their 16-bit counters with it.
        /// </summary>
        public static void ldw_d0_mem(int ad)
        {
            clear_d0();
            ///// LETTURA /////
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK + OFF_W;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W A6@({0}),D0\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVW_A6I_D0);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W ({0:X}H),D0\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVW_MEM_D0);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }
        /// <summary>
        /// Signed byte load: MOVE.B and then EXTB.L, so 0x80 becomes -128. A frame address gets
        /// OFF_B to reach the low-order byte of the slot.
        /// </summary>
        private static void ldbe_d0_mem(int ad)
        {
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK + OFF_B;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B A6@({0}),D0\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_A6I_D0);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B ({0:X}H),D0\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_MEM_D0);
                NorvaVan32Net.asm_32(ad);
            }
            extb_d0();
            return;
        }
        /// <summary>
        /// Clears D0 first only when clear is nonzero. With clear 0 the upper 24 bits keep whatever
        /// D0 held. That is enough for callers that mask the result, like push_bit, or look only at
        /// bit 0, like plc_up and plc_dn. Callers that use the full value, such as pushb_v and
        /// return_val, pass 1.
        /// </summary>
        public static void ldb_d0_mem(int ad, byte clear)
        {
            if (clear != 0)
            {
                clear_d0();
            }

            ///// LETTURA /////
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK + OFF_B;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B A6@({0}),D0\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_A6I_D0);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B ({0:X}H),D0\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_MEM_D0);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }

        // * CLEAR D0 *
        public static void clear_d0()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   CLR.L D0\t\t;");
            NorvaVan32Net.asm_code(C_CLR_D0);
            return;
        }
        // *** EXTL D0 ***
        private static void extw_d0()
        {
            // Sign-extends the low word of D0 to a long. It serves flag_push 9 and the signed word
            // loads.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   EXT.L D0\t\t;");
            NorvaVan32Net.asm_code(C_EXTL_D0);
            return;
        }
        // *** EXTBL D0 ***
        private static void extb_d0()
        {
            // Sign-extends the low byte of D0 to a long. Besides signed byte loads, it turns an
            // Scc result of 0xFF/0x00 into -1/0 for flag_push 11.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   EXTB.L D0\t\t;");
            NorvaVan32Net.asm_code(C_EXTBL_D0);
            return;
        }
        // *** PUSH D0 ***
        private static void push_d0()
        {
            // Pushes D0 as a long; A7 drops by 4.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D0,-(A7)\t\t;");
            NorvaVan32Net.asm_code(C_PUSH_D0);
            return;
        }
        private static void pushw_v(int ad)
        {
            // Unsigned word push: the value is loaded zero-extended into D0 and then pushed as a
            // long.
            ldw_d0_mem(ad);
            push_d0();
            return;
        }

        /// <summary>
        /// Reads bit b of a 32-bit value into D0 as 0 or 1 and marks it with flag_push 7, so no
        /// push is emitted yet. Bits 0-7 come from the byte at ad, 8-15 from ad-1, 16-23 from ad-2
        /// and 24-31 from ad-3, so ad names the low-order byte of a big-endian long. Example b =
        /// 13: the byte at ad-1 is loaded, shifted right by 5 and ANDed with 1. D0 is not cleared
        /// first because the AND discards the upper bits.
        /// </summary>
        public static void push_bit(int ad, SByte b)
        {
            if (b < 8)
            {
                ldb_d0_mem(ad, 0);
            }
            else if (b < 16)
            {
                ldb_d0_mem(ad - 1, 0);
                b = (sbyte) (b - 8);
            }
            else if (b < 24)
            {
                ldb_d0_mem(ad - 2, 0);
                b = (sbyte) (b - 16);
            }
            else
            {
                ldb_d0_mem(ad - 3, 0);
                b = (sbyte) (b - 24);
            }
            shiftr_d0((byte) b);
            andi_d0(1);
            NorvaVan32Net.flag_push = 7;
            return;
        }
        /// <summary>
        /// Same byte selection and shift as push_bit, but NOT.L comes before the AND with 1, so D0
        /// ends as the inverted bit: a set bit gives 0 and a clear bit gives 1.
        /// </summary>
        public static void push_bitn(int ad, SByte b)
        {
            if (b < 8)
            {
                ldb_d0_mem(ad, 0);
            }
            else if (b < 16)
            {
                ldb_d0_mem(ad - 1, 0);
                b = (sbyte) (b - 8);
            }
            else if (b < 24)
            {
                ldb_d0_mem(ad - 2, 0);
                b = (sbyte) (b - 16);
            }
            else
            {
                ldb_d0_mem(ad - 3, 0);
                b = (sbyte) (b - 24);
            }
            shiftr_d0((byte) b);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   NOT.L D0\t\t;");
            NorvaVan32Net.asm_code(C_NOT);
            andi_d0(1);
            NorvaVan32Net.flag_push = 7;
            return;
        }
        #endregion

        #region ***** ITEM PUNTATORI, VETTORI *****
        // ***** ITEM PUNTATORI, VETTORI *****

        // legge punt[idx]
        public static void ld_punt(int sh)
        {
            // Moves the pending operand, the index, into D2. D2 is the index register behind every
            // A0@(0,D2*n) access in this class.
            opt_pop_d2();

            return;
        }

        // <<< OPTIMIZER >>>
        private static void opt_pop_d2()
        {
            // Loads the pending operand into D2 without going through the stack. A pending
            // conversion is flushed first, which leaves flag_push 0, so D2 is then popped from A7.
            // Codes 2 and 4 sign-extend, 3 and 5 zero-extend, 6 uses MOVEQ when the constant fits
            // a byte, and 7 and 11 copy from D0. Codes 8-10, 12 and 21-23 only report an error to
            // the listing and ferr and bump cerr, leaving D2 unloaded.
            if (NorvaVan32Net.flag_cv != 0)
            {
                scrivi_push();
            }
            switch (NorvaVan32Net.flag_push)
            {
                // V n,
                case 0: pop_d2(); break;
                // MOVE.L V,D2
                case 1: ld_d2_mem(Cp.push_v1); break;
                // MOVE.W WE veloce
                case 2: ldwe_d2_mem(Cp.push_v1); break;
                // MOVE.W W lento
                case 3: ldw_d2_mem(Cp.push_v1); break;
                // MOVE.B BE veloce
                case 4: ldbe_d2_mem(Cp.push_v1); break;
                // MOVE.B B2 lento
                case 5: ldb_d2_mem(Cp.push_v1); break;
                // MOVE.L #K,D2
                case 6: ld_d2_k(Cp.push_v1); break;
                // dati su D0
                case 7: ld_d2_d0(); break;
                // scrive kB,
                case 8: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: opt_pop_d2 {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: opt_pop_d2 {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                // scrive kW,
                case 9: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: opt_pop_d2 {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: opt_pop_d2 {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                // scrive k,
                case 10: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: opt_pop_d2 {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: opt_pop_d2 {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                // extbl D0
                case 11: extb_d0(); ld_d2_d0(); break;
                // @&var
                case 12: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: opt_pop_d2 {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: opt_pop_d2 {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                case 21: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: opt_pop_d2 {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: opt_pop_d2 {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                case 22: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: opt_pop_d2 {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: opt_pop_d2 {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                case 23: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: opt_pop_d2 {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: opt_pop_d2 {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
            }
            NorvaVan32Net.flag_push = 0;
            return;
        }

        // <<< VVAL, CVAL >>>
        // scrive V,
        public static void pop_vf(int ad)
        {
            // Stores a float. opt_pop_f0 brings the 8-byte value into D0:D1, then D0 goes to ad
            // and D1 to ad+4, the same order in which scrivi_push case 23 reads a float variable
            // back.
            opt_pop_f0();
            ld_mem_f0(ad);
            return;
        }
        // scrive V,
        public static void pop_v(int ad)
        {
            // Stores a long. The pending operand is loaded into D0 with whatever extension its
            // flag_push code calls for, then written as a full long to ad.
            opt_pop_d0(0);
            ld_mem_d0(ad);
            return;
        }
        // scrive VB,
        public static void popb_v(int ad)
        {
            // Stores a byte. Only the low byte of D0 reaches memory, so the signed and unsigned
            // cases share plain loads with no extension or clearing. Codes 7-11 need no
            // instruction at all: D0 already holds the value, and masking or extending would not
            // change its low byte. Address, D1 and float codes are reported as errors, and the
            // MOVE.B is emitted afterwards in every case.
            if (NorvaVan32Net.flag_cv != 0)
            {
                scrivi_push();
            }
            switch (NorvaVan32Net.flag_push)
            {
                // V n,
                case 0: pop_d0(); break;
                // MOVE.L V,D0
                case 1: ld_d0_mem(Cp.push_v1); break;
                // MOVE.W WE veloce
                case 2: ldw_d0_mem(Cp.push_v1); break;
                // MOVE.W W lento
                case 3: ldw_d0_mem(Cp.push_v1); break;
                // MOVE.B BE veloce
                case 4: ldb_d0_mem(Cp.push_v1, 0); break;
                // MOVE.B B lento
                case 5: ldb_d0_mem(Cp.push_v1, 0); break;
                // MOVE.L #K,D0
                case 6: ld_d0_k(Cp.push_v1); break;
                // @&var
                case 12: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: popb_v {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: popb_v {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                case 13: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: popb_v {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: popb_v {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                case 21: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: popb_v {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: popb_v {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                case 22: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: popb_v {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: popb_v {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                case 23: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: popb_v {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: popb_v {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
            }
            ldb_mem_d0(ad);
            NorvaVan32Net.flag_push = 0;
            return;
        }
        public static void ldb_mem_d0(int ad)
        {
            // Byte store from D0. A frame address gets OFF_B; an absolute address is written
            // exactly as passed.
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK + OFF_B;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B D0,A6@({0})\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_D0_A6I);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B D0,({0:X}H)\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_D0_MEM);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }
        /// <summary>
        /// Builds an argument block and calls CALL_pxco_sdodl. It pushes the address A7 + (4 - nb),
        /// then nb, then (ad &gt;&gt; 8) &amp; 0xFF, (ad &gt;&gt; 16) &amp; 0xFFFF and ad &amp;
        /// 0xFF. For ad = 0x00123456, the last three are 0x34, 0x12 and 0x56. For nb = 2 the PEA
        /// yields A7@(2), the last two bytes of the long on top of the stack on this big-endian
        /// target. That value must already be there, because nothing here pushes it.
        /// </summary>
        public static void pop_can(int nb, int ad)
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   PEA A7@({0})\t\t;", 4 - nb);
            NorvaVan32Net.asm_code(C_PUSH_AD_A7);
            NorvaVan32Net.asm_16(4 - nb);
            push_k(nb);
            push_k((ad >> 8) & 0xff);
            push_k((ad >> 16) & 0xffff);
            push_k(ad & 0xff);
            call_lib("CALL_pxco_sdodl", CALL_pxco_sdodl);
            // 24 bytes are the five longs pushed above (20 bytes) plus the long that was already
            // on top of the stack, the one the PEA pointed into, so that long is removed as well.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA A7@(24),A7\t\t;");
            NorvaVan32Net.asm_code(C_LEA_A7I);
            NorvaVan32Net.asm_16(24);
        	
            return;
        }
        // ***************************************
        // *SCRIVO NEL VETTORE INTERNO B[idx]
        public static void popb_vet(int ad)
        {
            // Stores a byte into an internal vector element. The value goes into D0 through
            // opt_pop_d0. D2 must already hold the index; ld_punt loads it there.
            opt_pop_d0(0);
            ldb_vet_d0(ad);
            NorvaVan32Net.flag_push = 0;
            return;
        }

        // *** MOVE Dn,[idx] ***
        public static void ldb_vet_d0(int ad)
        {
            // Vector stores accept only an absolute base address; a frame address is reported as
            // an error and no store is emitted. Otherwise LEA puts the base in A0 and the indexed
            // MOVE.B writes at base + D2. Example: base 0x1000 with D2 = 5 writes the byte at
            // 0x1005.
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: ldb_vet_d0 VSTACK;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: ldb_vet_d0 VSTACK;");
                NorvaVan32Net.cerr++;
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA #0{0:X}H,A0\t\t;", ad);
                NorvaVan32Net.asm_code(C_LEA_A0);
                NorvaVan32Net.asm_32(ad);
                // MOVE.B D0,A0@(0,D2*1)
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B D0,A0@(0,D2*1)\t\t;");
                NorvaVan32Net.asm_code(C_MOVB_D0_A0);
                NorvaVan32Net.asm_16(0x2800);
            }
            return;
        }
        // *** W ***
        private static void ldwe_d1_mem(int ad)
        {
            ///// LETTURA /////
            if (ad > START_VSTACK_CMP)
            {
                // Signed word into D1: MOVE.W and then EXT.L D1, so opt_pop_d1 case 2 gives D1 the
                // same value that ldwe_d0_mem would give D0.
                ad = ad - START_VSTACK + OFF_W;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W A6@({0}),D1\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVW_A6I_D1);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W ({0:X}H),D1\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVW_MEM_D1);
                NorvaVan32Net.asm_32(ad);
            }
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   EXT.L D1\t\t;");
            NorvaVan32Net.asm_code(C_EXTL_D1);
            return;
        }
        /// <summary>
        /// Unsigned word into D1, with CLR.L D1 first because MOVE.W leaves the high word.
        /// orw_mem_d0 and andw_mem_d0 also use it to read the old memory word.
        /// </summary>
        private static void ldw_d1_mem(int ad)
        {
            // CLR D1
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   CLR.L D1\t\t;");
            NorvaVan32Net.asm_code(C_CLR_D1);
            ///// LETTURA /////
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK + OFF_W;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W A6@({0}),D1\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVW_A6I_D1);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W ({0:X}H),D1\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVW_MEM_D1);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }

        // *** B ***

        private static void ldbe_d1_mem(int ad)
        {
            ///// LETTURA /////
            if (ad > START_VSTACK_CMP)
            {
                // Signed byte into D1, with EXTB.L after the load. It serves opt_pop_d1 case 4.
                ad = ad - START_VSTACK + OFF_B;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B A6@({0}),D1\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_A6I_D1);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B ({0:X}H),D1\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_MEM_D1);
                NorvaVan32Net.asm_32(ad);
            }
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   EXTB.L D1\t\t;");
            NorvaVan32Net.asm_code(C_EXTBL_D1);
            return;
        }
        /// <summary>
        /// Unsigned byte into D1, cleared first. It is also the read half of orb_mem_d0 and
        /// andb_mem_d0.
        /// </summary>
        private static void ldb_d1_mem(int ad)
        {
            // CLEAR D1
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   CLR.L D1\t\t;");
            NorvaVan32Net.asm_code(C_CLR_D1);
            ///// LETTURA /////
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK + OFF_B;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B A6@({0}),D1\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_A6I_D1);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B ({0:X}H),D1\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_MEM_D1);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }
        // move d0,d1
        private static void ld_d1_d0()
        {
            // Copies D0 to D1. and_stack uses it to keep the first truth value while D0 is
            // reloaded.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D0,D1\t\t;");
            NorvaVan32Net.asm_code(C_MOV_D0_D1);
            return;
        }
        // <<< OPTIMIZER >>>
        private static void opt_pop_d1()
        {
            // D1 counterpart of opt_pop_d0. It loads the right operand of non-commutative
            // operations such as sub, the shifts and cmp_stack. Case 7 copies D0 into D1, which
            // frees D0 for the pop of the left operand that callers emit next. Codes 8-10, 12 and
            // 21-23 are reported as errors. Code 13 emits nothing because the value is already in
            // D1.
            if (NorvaVan32Net.flag_cv != 0)
            {
                scrivi_push();
            }
            switch (NorvaVan32Net.flag_push)
            {
                // POP D1
                case 0: pop_d1(); break;
                // MOVE.L V,D1
                case 1: ld_d1_mem(Cp.push_v1); break;
                // MOVE.W WE veloce
                case 2: ldwe_d1_mem(Cp.push_v1); break;
                // MOVE.W W lento
                case 3: ldw_d1_mem(Cp.push_v1); break;
                // MOVE.B BE veloce
                case 4: ldbe_d1_mem(Cp.push_v1); break;
                // MOVE.B B lento
                case 5: ldb_d1_mem(Cp.push_v1); break;
                // MOVE.L #K,D1
                case 6: ld_d1_k(Cp.push_v1); break;
                // mov d1,d0
                case 7: ld_d1_d0(); break;
                // scrive kB, 
                case 8: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: opt_pop_d1 {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: opt_pop_d1 {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                // scrive kW,
                case 9: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: opt_pop_d1 {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: opt_pop_d1 {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                // scrive k, 
                case 10: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: opt_pop_d1 {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: opt_pop_d1 {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                // extbl D0
                case 11: extb_d0(); ld_d1_d0(); break;
                // @&var
                case 12: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: opt_pop_d1 {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: opt_pop_d1 {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                case 21: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: opt_pop_d1 {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: opt_pop_d1 {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                case 22: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: opt_pop_d1 {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: opt_pop_d1 {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                case 23: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: opt_pop_d1 {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: opt_pop_d1 {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
            }
            NorvaVan32Net.flag_push = 0;
            return;
        }
        #endregion

        #region ***** OPERAZIONI *****
        // ***** OPERAZIONI *****

        // *** NEGATIVO D0 ***
        public static void neg()
        {
            // Loads the operand into D0 and negates it in place. The result stays in D0 as
            // flag_push 7 instead of being pushed, so the next operation can use it directly.
            opt_pop_d0(0);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   NEG.L D0\t\t;");
            NorvaVan32Net.asm_code(C_NEG);
            NorvaVan32Net.flag_push = 7;  // dati su D0
            return;
        }

        // *** AND D0,-(A7)
        public static void and()
        {
            // Commutative binary operations need only one register. The right operand, still
            // pending, goes to D0, and AND.L (A7)+,D0 takes the left operand from the stack and
            // pops it in the same step. The result stays in D0 with flag_push 7.
            opt_pop_d0(0);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   AND.L (A7)+,D0\t\t;");
            NorvaVan32Net.asm_code(C_AND);
            NorvaVan32Net.flag_push = 7;
            return;
        }
        // *** OR D0,-(A7)
        public static void or()
        {
            // Same single-register pattern as and: the pending right operand goes to D0, the left
            // is consumed from the stack by OR.L (A7)+,D0, and the result stays in D0.
            opt_pop_d0(0);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   OR.L (A7)+,D0\t\t;");
            NorvaVan32Net.asm_code(C_OR);
            NorvaVan32Net.flag_push = 7;
            return;
        }
        // *** XOR D0,-(A7)
        public static void xor()
        {
            // EOR has no memory-source form on this architecture. The left operand is therefore
            // popped into D1 first, and EOR.L D1,D0 combines the two registers.
            opt_pop_d0(0);
            pop_d1();
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   XOR.L D1,D0\t\t;");
            NorvaVan32Net.asm_code(C_EOR_D1_D0);
            NorvaVan32Net.flag_push = 7;
            return;
        }
        // *** NOT D0 ***
        public static void not_d0()
        {
            // Bitwise complement of D0, without touching flag_push. not and plc_up use it.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   NOT.L D0\t\t;");
            NorvaVan32Net.asm_code(C_NOT);
            return;
        }
        // *** NOT D0 ***
        public static void not()
        {
            // Loads the pending operand into D0, complements it, and leaves the result in D0 as
            // flag_push 7.
            opt_pop_d0(0);
            not_d0();
            NorvaVan32Net.flag_push = 7;
            return;
        }

        // *** SHIFTR D0,(-A7) ***
        public static void shiftr()
        {
            // A shift is not commutative, so the count (right operand) goes into D1 first and the
            // left operand is popped into D0. The order matters: with both operands on the stack,
            // opt_pop_d1 pops the top one, which is the right operand. LSR is logical, so zeros
            // enter from the top even for negative values.
            opt_pop_d1();
            pop_d0();
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LSR.L D1,D0\t\t;");
            NorvaVan32Net.asm_code(C_LSR);
            NorvaVan32Net.flag_push = 7;
            return;
        }
        // *** SHIFTL D0,(-A7) ***
        public static void shiftl()
        {
            // Same operand order as shiftr, with LSL.L D1,D0 shifting the left operand up by the
            // count in D1.
            opt_pop_d1();
            pop_d0();
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LSL.L D1,D0\t\t;");
            NorvaVan32Net.asm_code(C_LSL);
            NorvaVan32Net.flag_push = 7;
            return;
        }
    	// *** ADD D0,-(A7) ***

        public static void add()
        {
            // Single-register pattern: the pending right operand goes to D0, and ADD.L (A7)+,D0
            // adds and pops the left one.
            opt_pop_d0(0);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   ADD.L (A7)+,D0\t\t;");
            NorvaVan32Net.asm_code(C_ADD);
            NorvaVan32Net.flag_push = 7;
            return;
        }
        // *** SUB (-A7),-A7 ***
        public static void sub()
        {
            // Computes D0 = left - right. opt_pop_d1 takes the right operand, pending or from the
            // top of the stack, and pop_d0 takes the left one beneath it. Example 10 - 3: D1 = 3,
            // D0 = 10, and SUB.L D1,D0 leaves 7.
            opt_pop_d1();
            pop_d0();
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   SUB.L D1,D0\t\t;");
            NorvaVan32Net.asm_code(C_SUB);
            NorvaVan32Net.flag_push = 7;
            return;
        }
        // *** MUL D0,(A7)+ ***
        public static void mul()
        {
            // Same pattern as add: the pending operand goes to D0 and the other comes from the
            // stack. The two opcode words of the multiply are emitted back to back.
            opt_pop_d0(0);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MUL.L (A7)+,D0\t\t;");
            NorvaVan32Net.asm_code(C_MULA);
            NorvaVan32Net.asm_code(C_MULB);
            NorvaVan32Net.flag_push = 7;
            return;
        }
        // *** DIV D0,(A7)+ ***
        public static void div()
        {
            // Integer division goes through CALL_DIV. Both operands are flushed to the stack, the
            // library is called, and the two 4-byte arguments are dropped with LEA A7@(8). The
            // result is then taken as being in D0, flag_push 7.
            scrivi_push();
            call_lib("CALL_DIV", CALL_DIV);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA A7@(8),A7\t\t;");
            NorvaVan32Net.asm_code(C_LEA_A7I);
            NorvaVan32Net.asm_16(8);
            NorvaVan32Net.flag_push = 7;
            return;
        }
        // *** ADD float La libreria spara su stack i risultati
        public static void addf()
        {
            // Float binary operation. scrivi_push makes sure both 8-byte operands are on the
            // stack, applying any pending conversion, then the library is called and LEA A7@(16)
            // drops the two operands. flag_push 22 marks the result as sitting in D0:D1, so a
            // following store can write it without a push.
            scrivi_push();
            call_lib("CALL_FADD", CALL_FADD);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA A7@(16),A7\t\t;");
            NorvaVan32Net.asm_code(C_LEA_A7I);
            NorvaVan32Net.asm_16(16);
            NorvaVan32Net.flag_push = 22;
            return;
        }
        // *** SUB float La libreria spara su stack i risultati
        public static void subf()
        {
            // Same sequence as addf with CALL_FSUB. The operand pushed first stays deeper on the
            // stack, so the library receives the operands in source order.
            scrivi_push();
            call_lib("CALL_FSUB", CALL_FSUB);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA A7@(16),A7\t\t;");
            NorvaVan32Net.asm_code(C_LEA_A7I);
            NorvaVan32Net.asm_16(16);
            NorvaVan32Net.flag_push = 22;
            return;
        }
        // *** MUL float La libreria spara su stack i risultati
        public static void mulf()
        {
            // Same sequence as addf with CALL_FMUL: 16 bytes of arguments dropped, result in
            // D0:D1.
            scrivi_push();
            call_lib("CALL_FMUL", CALL_FMUL);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA A7@(16),A7\t\t;");
            NorvaVan32Net.asm_code(C_LEA_A7I);
            NorvaVan32Net.asm_16(16);
            NorvaVan32Net.flag_push = 22;
            return;
        }
        // *** DIV float La libreria spara su stack i risultati
        public static void divf()
        {
            // Same sequence as addf with CALL_FDIV: 16 bytes of arguments dropped, result in
            // D0:D1.
            scrivi_push();
            call_lib("CALL_FDIV", CALL_FDIV);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA A7@(16),A7\t\t;");
            NorvaVan32Net.asm_code(C_LEA_A7I);
            NorvaVan32Net.asm_16(16);
            NorvaVan32Net.flag_push = 22;
            return;
        }
        // *** FSQR float La libreria spara su stack i risultati
        public static void f_sqr()
        {
            // Unary float function. One 8-byte argument is dropped with LEA A7@(8), and the result
            // is marked as D0:D1. f_sin through f_atan differ only in the library entry they call.
            scrivi_push();
            call_lib("CALL_FSQR", CALL_FSQR);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA A7@(8),A7\t\t;");
            NorvaVan32Net.asm_code(C_LEA_A7I);
            NorvaVan32Net.asm_16(8);
            NorvaVan32Net.flag_push = 22;
            return;
        }
        // *** FSIN float L' argomento e' in radianti
        public static void f_sin()
        {
            scrivi_push();
            call_lib("CALL_FSIN", CALL_FSIN);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA A7@(8),A7\t\t;");
            NorvaVan32Net.asm_code(C_LEA_A7I);
            NorvaVan32Net.asm_16(8);
            NorvaVan32Net.flag_push = 22;
            return;
        }
        // *** FSIN float L' argomento e' in radianti
        public static void f_cos()
        {
            // Unary pattern of f_sqr with CALL_FCOS. The same 8-byte cleanup applies here and in
            // f_tan, f_asin, f_acos and f_atan.
            scrivi_push();
            call_lib("CALL_FCOS", CALL_FCOS);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA A7@(8),A7\t\t;");
            NorvaVan32Net.asm_code(C_LEA_A7I);
            NorvaVan32Net.asm_16(8);
            NorvaVan32Net.flag_push = 22;
            return;
        }
        // *** FSIN float L' argomento e' in radianti
        public static void f_tan()
        {
            scrivi_push();
            call_lib("CALL_FTAN", CALL_FTAN);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA A7@(8),A7\t\t;");
            NorvaVan32Net.asm_code(C_LEA_A7I);
            NorvaVan32Net.asm_16(8);
            NorvaVan32Net.flag_push = 22;
            return;
        }
        // *** FSIN float Il risultato e' in radianti
        public static void f_asin()
        {
            scrivi_push();
            call_lib("CALL_FASIN", CALL_FASIN);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA A7@(8),A7\t\t;");
            NorvaVan32Net.asm_code(C_LEA_A7I);
            NorvaVan32Net.asm_16(8);
            NorvaVan32Net.flag_push = 22;
            return;
        }
        // *** FSIN float Il risultato e' in radianti
        public static void f_acos()
        {
            scrivi_push();
            call_lib("CALL_FACOS", CALL_FACOS);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA A7@(8),A7\t\t;");
            NorvaVan32Net.asm_code(C_LEA_A7I);
            NorvaVan32Net.asm_16(8);
            NorvaVan32Net.flag_push = 22;
            return;
        }
        // *** FSIN float Il risultato e' in radianti
        public static void f_atan()
        {
            scrivi_push();
            call_lib("CALL_FATAN", CALL_FATAN);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA A7@(8),A7\t\t;");
            NorvaVan32Net.asm_code(C_LEA_A7I);
            NorvaVan32Net.asm_16(8);
            NorvaVan32Net.flag_push = 22;
            return;
        }
        // *** NEG float ***
        public static void negf()
        {
            // Float negation without a library call. The value is brought into D0:D1 and only bit
            // 31 of D0, the first long, is flipped with EORI.L; D1 is unchanged. The 0x80000000
            // literal needs unchecked because it does not fit a signed int.
            opt_pop_f0();
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   EORI.L #80000000H,D0\t\t;");
            NorvaVan32Net.asm_code(C_EORI);
            NorvaVan32Net.asm_32(unchecked((int)0x80000000));
            NorvaVan32Net.flag_push = 22;  // dati su D0:D1 float
            return;
        }

        // <<< OPTIMIZER >>>
        // scrive punt[idx]
        public static void popf_punt(int ad, sbyte idx)
        {
            // Stores a float through a pointer variable. Without an index, opt_pop_f0 brings the
            // value into D0:D1. Only then is the pointer loaded into A0, since ld_a0_mem
            // overwrites A0. The two longs go to (A0) and 4(A0). The indexed form is reported as
            // an error and emits a single long store at A0 + D2*4.
            if (idx != 0)
            {
                scrivi_push();
                pop_d0();
            }
            else
            {
                opt_pop_f0();
            }

            ld_a0_mem(ad);
            if (idx != 0)
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: popf_punt;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: popf_punt;");
                NorvaVan32Net.cerr++;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D0,A0@(0,D2*4)\t\t;");
                NorvaVan32Net.asm_code(C_MOVL_D0_A0);
                NorvaVan32Net.asm_16(0x2c00);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D0,(A0)\t\t;");
                NorvaVan32Net.asm_code(C_MOVL_D0_PA0);
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D1,(A0+4)\t\t;");
                NorvaVan32Net.asm_code(C_MOVL_D1_PA0D);
                NorvaVan32Net.asm_16(4);
            }
            NorvaVan32Net.flag_push = 0;
            return;
        }
        // scrive punt[idx]
        public static void popb_punt(int ad, sbyte idx)
        {
            // Byte store through a pointer. With an index, the value is flushed and popped into D0
            // rather than loaded by opt_pop_d0, and D2 must already hold the index. The pointer is
            // then read into A0, and the byte is written at A0 + D2 or at (A0).
            if (idx != 0)
            {
                scrivi_push();
                pop_d0();
            }
            else
            {
                opt_pop_d0(0);
            }
            ld_a0_mem(ad);
            if (idx != 0)
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B D0,A0@(0,D2*1)\t\t;");
                NorvaVan32Net.asm_code(C_MOVB_D0_A0);
                NorvaVan32Net.asm_16(0x2800);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B D0,(A0)\t\t;");
                NorvaVan32Net.asm_code(C_MOVB_D0_PA0);
            }
            NorvaVan32Net.flag_push = 0;
            return;
        }
        // scrive punt[idx]
        public static void popw_punt(int ad, sbyte idx)
        {
            // Word store through a pointer, with the same operand handling as popb_punt. The index
            // is scaled by 2: with D2 = 3 the word goes to A0 + 6.
            if (idx != 0)
            {
                scrivi_push();
                pop_d0();
            }
            else
            {
                opt_pop_d0(0);
            }
            ld_a0_mem(ad);
            if (idx != 0)
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W D0,A0@(0,D2*2)\t\t;");
                NorvaVan32Net.asm_code(C_MOVW_D0_A0);
                NorvaVan32Net.asm_16(0x2a00);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W D0,(A0)\t\t;");
                NorvaVan32Net.asm_code(C_MOVW_D0_PA0);
            }
            NorvaVan32Net.flag_push = 0;
            return;
        }
        // scrive punt[idx]
        public static void pop_punt(int ad, sbyte idx)
        {
            // Long store through a pointer, with the same operand handling as popb_punt. The index
            // is scaled by 4: with D2 = 3 the long goes to A0 + 12.
            if (idx != 0)
            {
                scrivi_push();
                pop_d0();
            }
            else
            {
                opt_pop_d0(0);
            }
            ld_a0_mem(ad);
            if (idx != 0)
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D0,A0@(0,D2*4)\t\t;");
                NorvaVan32Net.asm_code(C_MOVL_D0_A0);
                NorvaVan32Net.asm_16(0x2c00);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D0,(A0)\t\t;");
                NorvaVan32Net.asm_code(C_MOVL_D0_PA0);
            }
            NorvaVan32Net.flag_push = 0;
            return;
        }

        // <<< VETTORI INTERNI >>>

        // *** W int
        // scrive W[idx]
        public static void popw_vet(int ad)
        {
            // Stores a word into an internal vector element. The value goes to D0, and D2 must
            // hold the index.
            opt_pop_d0(0);
            ldw_vet_d0(ad);
            NorvaVan32Net.flag_push = 0;
            return;
        }

        // *** MOVE Dn,[idx] ***
        public static void ldw_vet_d0(int ad)
        {
            // Word vector store; only an absolute base is accepted. Example: base 0x2000 with D2 =
            // 4 writes at 0x2000 + 4*2 = 0x2008.
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: ldw_vet_d0 VSTACK;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: ldw_vet_d0 VSTACK;");
                NorvaVan32Net.cerr++;
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA #0{0:X}H,A0\t\t;", ad);
                NorvaVan32Net.asm_code(C_LEA_A0);
                NorvaVan32Net.asm_32(ad);
                // MOVE.W D0,A0@(0,D2*2)
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W D0,A0@(0,D2*2)\t\t;");
                NorvaVan32Net.asm_code(C_MOVW_D0_A0);
                NorvaVan32Net.asm_16(0x2A00);
            }
            return;
        }

        // *** INT
        // scrive V[idx]
        public static void pop_vet(int ad)
        {
            // Stores a long into an internal vector element. The value goes to D0, and D2 must
            // hold the index.
            opt_pop_d0(0);
            ld_vet_d0(ad);
            NorvaVan32Net.flag_push = 0;
            return;
        }
        // *** MOVE Dn,[idx] ***
        public static void ld_vet_d0(int ad)
        {
            // Long vector store; only an absolute base is accepted. Example: base 0x2000 with D2 =
            // 4 writes at 0x2000 + 4*4 = 0x2010.
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: ld_vet_d0 VSTACK;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: ld_vet_d0 VSTACK;");
                NorvaVan32Net.cerr++;
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA #0{0:X}H,A0\t\t;", ad);
                NorvaVan32Net.asm_code(C_LEA_A0);
                NorvaVan32Net.asm_32(ad);
                // MOVE.L D0,A0@(0,D2*4)
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D0,A0@(0,D2*4)\t\t;");
                NorvaVan32Net.asm_code(C_MOVL_D0_A0);
                NorvaVan32Net.asm_16(0x2c00);
            }
            return;
        }

        // <<< FVAL
        // scrive V[idx]
        public static void popf_vet(int ad)
        {
            // Stores a float vector element taken from the stack. After the base is in A0, D2 is
            // shifted left once so that D2*4 steps by 8 bytes: index 3 becomes 6, which is offset
            // 24. The first pop goes to offset 0 and the second to offset 4, so the long on top of
            // the stack lands first in memory, matching the order in which scrivi_push pushes D1
            // and then D0.
            scrivi_push();
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: popf_vet VSTACK;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: popf_vet VSTACK;");
                NorvaVan32Net.cerr++;
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA #0{0:X}H,A0\t\t;", ad);
                NorvaVan32Net.asm_code(C_LEA_A0);
                NorvaVan32Net.asm_32(ad);
                // LSL #1,D2
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LSL.L #1,D2\t\t;");
                NorvaVan32Net.asm_code(C_LSL_D2_1);
                // MOVE.L D0,A0@(0,D2*4)
                pop_d0();
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D0,A0@(0,D2*4)\t\t;");
                NorvaVan32Net.asm_code(C_MOVL_D0_A0);
                NorvaVan32Net.asm_16(0x2c00);
                // MOVE.L D0,A0@(4,D2*4)
                pop_d0();
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D0,A0@(4,D2*4)\t\t;");
                NorvaVan32Net.asm_code(C_MOVL_D0_A0);
                NorvaVan32Net.asm_16(0x2c04);
            }
            NorvaVan32Net.flag_push = 0;
            return;
        }
        // <<< VALW
        // *** scrive v ***
        public static void popw_v(int ad)
        {
            // Stores a word. Only the low 16 bits reach memory, so codes 7-9 need nothing. Codes
            // 10 and 11 still emit ANDI 0xFF or EXTB because those change bits 8-15. Example: a
            // signed byte 0x80 stored as a word becomes 0xFF80 through case 4 or case 11, not
            // 0x0080. Case 5 clears D0 before the byte load so the stored word is 0-255.
            if (NorvaVan32Net.flag_cv != 0)
            {
                scrivi_push();
            }
            // pop D0
            switch (NorvaVan32Net.flag_push)
            {
                // V n,
                case 0: pop_d0(); break;
                // MOVE.L V,D0
                case 1: ld_d0_mem(Cp.push_v1); break;
                // MOVE.W WE veloce
                case 2: ldw_d0_mem(Cp.push_v1); break;
                // MOVE.W W lento
                case 3: ldw_d0_mem(Cp.push_v1); break;
                // MOVE.B BE veloce
                case 4: ldbe_d0_mem(Cp.push_v1); break;
                // MOVE.B B lento tieni solo se 255
                case 5: ldb_d0_mem(Cp.push_v1, 1); break;
                // MOVE.L #K,D0
                case 6: ld_d0_k(Cp.push_v1); break;
                // andi d0,00000FF (se veniva da ubyte)
                case 10: andi_d0(0xff); break;
                // extbl D0
                case 11: extb_d0(); break;
                // @&var
                case 12: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: popw_v {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: popw_v {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                case 13: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: popw_v {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: popw_v {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                case 21: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: popw_v {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: popw_v {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                case 22: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: popw_v {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: popw_v {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                case 23: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: popw_v {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: popw_v {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
            }
            ldw_mem_d0(ad);
            NorvaVan32Net.flag_push = 0;
            return;
        }
        /// <summary>
        /// Word store from D0; a frame address gets OFF_W. The method is public because the PLC
        /// timers write their 16-bit counters with it.
        /// </summary>
        public static void ldw_mem_d0(int ad)
        {
            ///// SCRITTURA /////
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK + OFF_W;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W D0,A6@({0})\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVW_D0_A6I);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W D0,({0:X}H)\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVW_D0_MEM);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }
        // *** OPTIMIZER ***
        // colloca tutto in D0
        // cmp se 1 mette test D0
        private static void opt_pop_d0(SByte cmp)
        {
            // Loads the pending operand into D0, choosing a direct load for its flag_push code
            // instead of a push and a pop. cmp matters only for code 7: a value already in D0 may
            // carry stale flags, so TST.L D0 is added when a branch or Scc follows. The loading
            // cases end with a MOVE, MOVEQ, ANDI or EXT, which set the flags themselves. Example:
            // flag 6 with Cp.push_v1 = 5 emits MOVEQ #5,D0. Float codes are errors.
            if (NorvaVan32Net.flag_cv != 0)
            {
                scrivi_push();
            }
            switch (NorvaVan32Net.flag_push)
            {
                // V n,
                case 0: pop_d0(); break;
                // MOVE.L V,D0
                case 1: ld_d0_mem(Cp.push_v1); break;
                // MOVE.W WE veloce
                case 2: ldwe_d0_mem(Cp.push_v1); break;
                // MOVE.W W lento
                case 3: ldw_d0_mem(Cp.push_v1); break;
                // MOVE.B BE veloce
                case 4: ldbe_d0_mem(Cp.push_v1); break;
                // MOVE.B B lento
                case 5: ldb_d0_mem(Cp.push_v1, 1); break;
                // MOVE.L #K,D0
                case 6: ld_d0_k(Cp.push_v1); break;
                // gia su D0
                case 7: if (cmp != 0) { test_d0(); } break;
                // andi d0,0000FFFF (se veniva da uword)
                case 8: andi_d0(0xffff); break;
                // extl D0
                case 9: extw_d0(); break;
                // andi d0,00000FF (se veniva da ubyte)
                case 10: andi_d0(0xff); break;
                // extbl D0
                case 11: extb_d0(); break;
                // @&var
                case 12: ld_d0_k(Cp.push_v1); break;
                // The value is already in D1, where push_pvet leaves it, so MOVE.L D1,D0 copies it
                // over and also sets the flags.
                case 13: ld_d0_d1(); break;
                case 21: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: opt_pop_d0 {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: opt_pop_d0 {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                case 22: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: opt_pop_d0 {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: opt_pop_d0 {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
                case 23: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: opt_pop_d0 {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: opt_pop_d0 {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
            }
            NorvaVan32Net.flag_push = 0;
            return;
        }

        #endregion

        #region ***** I/O *****
        // ***** I/O *****

        // *** MOVE.B PLC,D7 [R40,1~0]
        public static void ldbv_plc(int ad)
        {
            // Loads the PLC result from a byte variable. Only the low byte of D7 is replaced,
            // which is enough because the tests here read bit 0 alone.
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK + OFF_B;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B A6@({0}),D7\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_A6I_D7);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B ({0:X}H),D7\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_MEM_D7);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }    	// <<< LSR.L #b,D0
        /// <summary>
        /// Immediate logical right shift of D0 by b. The count sits in a 3-bit field placed by b *
        /// 512, in bits 9-11, where the value 0 stands for 8; that is why b = 8 is rewritten to 0.
        /// b = 0 emits nothing, and b above 8 is reported as an error. Example b = 3: 0xE088 +
        /// 0x600 = 0xE688.
        /// </summary>
        public static void shiftr_d0(SByte b)
        {
            if (b > 8)
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: shift_d0>8 ;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: shift_d0>8 ;");
                NorvaVan32Net.cerr++;
                return;
            }
            if (b == 0)
            {
                return;
            }
            if (b == 8)
            {
                b = 0;
            }
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LSR.L #{0},D0\t\t;", b);
            NorvaVan32Net.asm_code(C_LSRI + b * 512);
            return;
        }
        // <<< SHR D7,#n
        public static void shr_plc(int b)
        {
            // Same immediate-shift encoding applied to D7. Counts above 7 are rejected, so the
            // 0-means-8 form never appears here, and b = 0 emits nothing.
            if (b > 7)
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: shift_d7>7 ;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: shift_d7>7 ;");
                NorvaVan32Net.cerr++;
                return;
            }
            if (b == 0)
            {
                return;
            }
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LSR.L #{0},D7\t\t;", b);
            NorvaVan32Net.asm_code(C_LSRI_D7 + b * 512);
        	
            return;

        }
        #endregion

        #region ***** TEST *****
        // ***** TEST *****

        // move d1,d0
        private static void ld_d0_d1()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D1,D0\t\t;");
            NorvaVan32Net.asm_code(C_MOV_D1_D0);
        }
        /// <summary>
        /// Sets the condition codes from all 32 bits of D0. It is used when D0 was produced
        /// earlier, or when a later step tests the whole register.
        /// </summary>
        private static void test_d0()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   TST.L D0\t\t;");
            NorvaVan32Net.asm_code(C_TST_D0);
        }
        /// <summary>
        /// Writes the float in D0:D1 to ad and ad+4 as two longs. For a frame address each half is
        /// converted separately, so ad = START_VSTACK - 8 gives A6@(-8) and A6@(-4).
        /// </summary>
        private static void ld_mem_f0(int ad)
        {
            ld_mem_d0(ad);
            ld_mem_d1(ad + 4);
            return;
        }

        public static void inc_d0()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   ADDQ.L #1,D0\t\t;");
            NorvaVan32Net.asm_code(C_INC_D0);
            return;
        }
        /// <summary>
        /// The PLC timers use it on their counters only after a zero test has been passed, so a
        /// counter never goes below zero.
        /// </summary>
        public static void dec_d0()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   SUBQ.L #1,D0\t\t;");
            NorvaVan32Net.asm_code(C_DEC_D0);
            return;
        }
        /// <summary>
        /// Long store from D0, with no OFF_ adjustment because the whole slot is written. It stores
        /// long variables, the first half of a float, and the 32-bit timer counters.
        /// </summary>
        public static void ld_mem_d0(int ad)
        {
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D0,A6@({0})\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVL_D0_A6I);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D0,({0:X}H)\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVL_D0_MEM);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }
        /// <summary>
        /// Long store from D1; ld_mem_f0 uses it for the second half of a float.
        /// </summary>
        private static void ld_mem_d1(int ad)
        {
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D1,A6@({0})\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVL_D1_A6I);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D1,({0:X}H)\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVL_D1_MEM);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }
        /// <summary>
        /// Brings a pending float into D0:D1, with D0 holding the long that sits at the lower
        /// address or on top of the stack. Code 0 pops D0 and then D1. Code 21 loads the halves
        /// from Cp.push_v1 and Cp.push_v2. Code 23 reads ad and ad+4. Code 22 needs nothing. An
        /// integer reaches this point as a float only through a pending cv_ltof, which scrivi_push
        /// resolves before the switch; other codes are errors.
        /// </summary>
        private static void opt_pop_f0()
        {
            if (NorvaVan32Net.flag_cv != 0)
            {
                scrivi_push();
            }
            switch (NorvaVan32Net.flag_push)
            {
                // POP D0-D1
                case 0: pop_d0(); pop_d1(); break;
                // <POP k
                case 21: ld_d0_k(Cp.push_v1); ld_d1_k(Cp.push_v2); break;
                // <POP V
                case 23: ld_d0_mem(Cp.push_v1); ld_d1_mem(Cp.push_v1 + 4); break;
                // <POP d1:d0
                case 22: break;
                // <POP myerror
                default: BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: pop_vf {0};", NorvaVan32Net.flag_push);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: pop_vf {0};", NorvaVan32Net.flag_push);
                    NorvaVan32Net.cerr++;
                    break;
            }
            NorvaVan32Net.flag_push = 0;
            return;
        }
        /// <summary>
        /// Long load into D1. It serves opt_pop_d1 case 1 and the second half of a float variable
        /// or return value.
        /// </summary>
        private static void ld_d1_mem(int ad)
        {
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L A6@({0}),D1\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVL_A6I_D1);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L ({0:X}H),D1\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVL_MEM_D1);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }
        /// <summary>
        /// Long load into D0. It is used for flag_push 1, by the timers, and for long and float
        /// return values.
        /// </summary>
        public static void ld_d0_mem(int ad)
        {
            ///// LETTURA /////
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L A6@({0}),D0\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVL_A6I_D0);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L ({0:X}H),D0\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVL_MEM_D0);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }
        /// <summary>
        /// Same MOVEQ-or-MOVE.L choice as ld_d0_k. The MOVEQ listing shows the masked byte, so -1
        /// is printed as #255 while the emitted word is 0x72FF.
        /// </summary>
        private static void ld_d1_k(int push_v1)
        {
            if ((push_v1 > 127) || (push_v1 < -128))
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L #{0},D1\t\t;", push_v1);
                NorvaVan32Net.asm_code(C_MOV_K_D1);
                NorvaVan32Net.asm_32(push_v1);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVEQ.L #{0},D1\t\t;", push_v1 & 0xff);
                NorvaVan32Net.asm_code(C_MOVQ_K_D1 + ((push_v1) & 0xff));
            }
            return;
        }
        /// <summary>
        /// The pop helpers emit MOVE.L (A7)+,Dn, which takes the long on top of the stack and
        /// raises A7 by 4. They do not touch flag_push.
        /// </summary>
        public static void pop_d0()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L (A7)+,D0\t\t;");
            NorvaVan32Net.asm_code(C_POP_D0);
        }
        private static void pop_d1()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L (A7)+,D1\t\t;");
            NorvaVan32Net.asm_code(C_POP_D1);
        }
        private static void pop_d2()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L (A7)+,D2\t\t;");
            NorvaVan32Net.asm_code(C_POP_D2);
        }
        /// <summary>
        /// Copies D0 into D2, so a value computed in D0 becomes the index for the A0@(0,D2*n)
        /// forms.
        /// </summary>
        private static void ld_d2_d0()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D0,D2\t\t;");
            NorvaVan32Net.asm_code(C_MOV_D0_D2);
        }
        /// <summary>
        /// Unsigned byte into D2, cleared first so that an index of 200 stays 200 instead of
        /// becoming negative.
        /// </summary>
        private static void ldb_d2_mem(int ad)
        {
            // CLEAR D2
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   CLR.L D2\t\t;");
            NorvaVan32Net.asm_code(C_CLR_D2);
            ///// LETTURA /////
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK + OFF_B;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B A6@({0}),D2\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_A6I_D2);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B ({0:X}H),D2\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_MEM_D2);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }
        // *** MOVE.L #K,Dn ***
        private static void ld_d2_k(int push_v1)
        {
            // Index constant into D2. A value in -128..127 uses a one-word MOVEQ; anything else
            // uses MOVE.L with a 32-bit operand.
            if ((push_v1 > 127) || (push_v1 < -128))
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L #{0},D2\t\t;", push_v1);
                NorvaVan32Net.asm_code(C_MOV_K_D2);
                NorvaVan32Net.asm_32(push_v1);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVEQ.L #{0},D2\t\t;", push_v1 & 0xff);
                NorvaVan32Net.asm_code(C_MOVQ_K_D2 + ((push_v1) & 0xff));
            }
            return;
        }
        private static void ld_d2_mem(int ad)
        {
            ///// LETTURA /////
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L A6@({0}),D2\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVL_A6I_D2);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L ({0:X}H),D2\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVL_MEM_D2);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }
        /// <summary>
        /// Unsigned word into D2. CLR.L comes first because MOVE.W leaves the upper half of D2
        /// unchanged.
        /// </summary>
        private static void ldw_d2_mem(int ad)
        {
            // CLR D2
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   CLR.L D2\t\t;");
            NorvaVan32Net.asm_code(C_CLR_D2);
            ///// LETTURA /////
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK + OFF_W;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W A6@({0}),D2\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVW_A6I_D2);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W ({0:X}H),D2\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVW_MEM_D2);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }

        /// <summary>
        /// Reads a long through a pointer variable. Pending work is flushed first because D0 is
        /// about to be overwritten. The pointer goes to A0, and the value read is left in D0 as
        /// flag_push 7. With idx nonzero, D2 must hold the element index: D2 = 2 reads A0 + 8.
        /// </summary>
        public static void push_punt(int ad, sbyte idx)
        {
            scrivi_push();
            ld_a0_mem(ad);
            if (idx != 0)
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L A0@(0,D2*4),D0\t\t;");
                NorvaVan32Net.asm_code(C_MOVL_A0_D0);
                NorvaVan32Net.asm_16(0x2c00);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L (A0),D0\t\t;");
                NorvaVan32Net.asm_code(C_MOVL_PA0_D0);
            }
            NorvaVan32Net.flag_push = 7;
            return;
        }
        /// <summary>
        /// CLR.L D0 before the word read makes the result unsigned. pushwe_punt leaves the clear
        /// out and applies EXT.L afterwards for a signed result. With an index, D2 = 3 reads A0 +
        /// 6.
        /// </summary>
        public static void pushw_punt(int ad, sbyte idx)
        {
            scrivi_push();
            clear_d0();
            ld_a0_mem(ad);
            if (idx != 0)
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W A0@(0,D2*2),D0\t\t;");
                NorvaVan32Net.asm_code(C_MOVW_A0_D0);
                NorvaVan32Net.asm_16(0x2a00);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W (A0),D0\t\t;");
                NorvaVan32Net.asm_code(C_MOVW_PA0_D0);
            }
            NorvaVan32Net.flag_push = 7;
            return;
        }
        /// <summary>
        /// Unsigned byte through a pointer: D0 is cleared first, then the byte at A0 + D2 or at
        /// (A0) is read.
        /// </summary>
        public static void pushb_punt(int ad, sbyte idx)
        {
            scrivi_push();
            clear_d0();
            ld_a0_mem(ad);
            if (idx != 0)
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B A0@(0,D2*1),D0\t\t;");
                NorvaVan32Net.asm_code(C_MOVB_A0_D0);
                NorvaVan32Net.asm_16(0x2800);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B (A0),D0\t\t;");
                NorvaVan32Net.asm_code(C_MOVB_PA0_D0);
            }
            NorvaVan32Net.flag_push = 7;
            return;
        }
        /// <summary>
        /// Signed byte through a pointer: the byte is read without a clear, then EXTB.L extends it,
        /// so 0xFF becomes -1.
        /// </summary>
        public static void pushbe_punt(int ad, sbyte idx)
        {
            scrivi_push();
            ld_a0_mem(ad);
            if (idx != 0)
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B A0@(0,D2*1),D0\t\t;");
                NorvaVan32Net.asm_code(C_MOVB_A0_D0);
                NorvaVan32Net.asm_16(0x2800);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B (A0),D0\t\t;");
                NorvaVan32Net.asm_code(C_MOVB_PA0_D0);
            }
            extb_d0();
            NorvaVan32Net.flag_push = 7;
            return;

        }
        /// <summary>
        /// Signed word through a pointer: the word is read without a clear, then EXT.L extends it,
        /// so 0x8000 becomes -32768.
        /// </summary>
        public static void pushwe_punt(int ad, sbyte idx)
        {
            scrivi_push();
            ld_a0_mem(ad);
            if (idx != 0)
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W A0@(0,D2*2),D0\t\t;");
                NorvaVan32Net.asm_code(C_MOVW_A0_D0);
                NorvaVan32Net.asm_16(0x2a00);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W (A0),D0\t\t;");
                NorvaVan32Net.asm_code(C_MOVW_PA0_D0);
            }
            extw_d0();
            NorvaVan32Net.flag_push = 7;
            return;

        }
    	// *** PUSH BEVET[idx] ***

        public static void pushbe_vet(int ad, sbyte idx)
        {
            // Signed byte read from an internal vector. LEA puts the base in A0, the byte is read
            // at A0 + D2, or at the base when idx is 0, and EXTB.L extends it. Only an absolute
            // base is accepted; a frame base is reported as an error.
            scrivi_push();
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: pushbe_vet VSTACK;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: pushbe_vet VSTACK;");
                NorvaVan32Net.cerr++;
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA #0{0:X}H,A0\t\t;", ad);
                NorvaVan32Net.asm_code(C_LEA_A0);
                NorvaVan32Net.asm_32(ad);
                if (idx != 0)
                {
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B A0@(0,D2*1),D0\t\t;");
                    NorvaVan32Net.asm_code(C_MOVB_A0_D0);
                    NorvaVan32Net.asm_16(0x2800);
                }
                else
                {
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B (A0),D0\t\t;");
                    NorvaVan32Net.asm_code(C_MOVB_PA0_D0);
                }
            }
            extb_d0();
            NorvaVan32Net.flag_push = 7;
            return;
        }
        // *** PUSH BVET[i] ***
        public static void pushb_vet(int ad, sbyte idx)
        {
            // Unsigned byte read from an internal vector. D0 is cleared before the indexed read,
            // so the result is 0-255.
            scrivi_push();
            clear_d0();
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: pushb_vet VSTACK;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: pushb_vet VSTACK;");
                NorvaVan32Net.cerr++;
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA #0{0:X}H,A0\t\t;", ad);
                NorvaVan32Net.asm_code(C_LEA_A0);
                NorvaVan32Net.asm_32(ad);
                if (idx != 0)
                {
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B A0@(0,D2*1),D0\t\t;");
                    NorvaVan32Net.asm_code(C_MOVB_A0_D0);
                    NorvaVan32Net.asm_16(0x2800);
                }
                else
                {
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B (A0),D0\t\t;");
                    NorvaVan32Net.asm_code(C_MOVB_PA0_D0);
                }
            }
            NorvaVan32Net.flag_push = 7;
            return;
        }
        // *** PUSH @VET ***
        public static void push_pvet(int ad)
        {
            // Adds the vector base to D1 and leaves the sum there, marked as flag_push 13.
            // opt_pop_d0 later copies it into D0, and scrivi_push pushes D1. D1 is used as it is,
            // without scaling. Example: D1 = 8 with base 0x3000 gives 0x3008.
            scrivi_push();
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: push_pvet VSTACK;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: push_pvet VSTACK;");
                NorvaVan32Net.cerr++;
            }
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   ADD.L #0{0:X},D1\t\t;", ad);
            NorvaVan32Net.asm_code(C_ADDI_D1);
            NorvaVan32Net.asm_32(ad);
            NorvaVan32Net.flag_push = 13;
            return;
        }
        // *** PUSH WVET[idx] ***

        public static void pushw_vet(int ad, sbyte idx)
        {
            // Unsigned word read from an internal vector: D0 is cleared, then the word at base +
            // D2*2 is read. Example: base 0x2000 with D2 = 4 reads 0x2008.
            scrivi_push();
            clear_d0();
            /////////////
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: pushw_vet VSTACK;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: pushw_vet VSTACK;");
                NorvaVan32Net.cerr++;
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA #0{0:X}H,A0\t\t;", ad);
                NorvaVan32Net.asm_code(C_LEA_A0);
                NorvaVan32Net.asm_32(ad);
                if (idx != 0)
                {
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W A0@(0,D2*2),D0\t\t;");
                    NorvaVan32Net.asm_code(C_MOVW_A0_D0);
                    NorvaVan32Net.asm_16(0x2A00);
                }
                else
                {
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W (A0),D0\t\t;");
                    NorvaVan32Net.asm_code(C_MOVW_PA0_D0);
                }
            }
            NorvaVan32Net.flag_push = 7;
            return;
        }

        // *** PUSH WEVET[idx] ***
        // carica word e push

        public static void pushwe_vet(int ad, sbyte idx)
        {
            // Signed word read from an internal vector. There is no clear; the word at base + D2*2
            // is followed by EXT.L.
            scrivi_push();
            /////////////
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: pushwe_vet VSTACK;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: pushwe_vet VSTACK;");
                NorvaVan32Net.cerr++;
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA #0{0:X}H,A0\t\t;", ad);
                NorvaVan32Net.asm_code(C_LEA_A0);
                NorvaVan32Net.asm_32(ad);
                if (idx != 0)
                {
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W A0@(0,D2*2),D0\t\t;");
                    NorvaVan32Net.asm_code(C_MOVW_A0_D0);
                    NorvaVan32Net.asm_16(0x2A00);
                }
                else
                {
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W (A0),D0\t\t;");
                    NorvaVan32Net.asm_code(C_MOVW_PA0_D0);
                }
            }
            extw_d0();
            NorvaVan32Net.flag_push = 7;
            return;
        }
        // *** PUSH VET[idx] ***
        public static void push_vet(int ad, sbyte idx)
        {
            // Long read from an internal vector at base + D2*4. Example: base 0x2000 with D2 = 4
            // reads 0x2010.
            scrivi_push();
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: push_vet VSTACK;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: push_vet VSTACK;");
                NorvaVan32Net.cerr++;
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA #0{0:X}H,A0\t\t;", ad);
                NorvaVan32Net.asm_code(C_LEA_A0);
                NorvaVan32Net.asm_32(ad);
                if (idx != 0)
                {
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L A0@(0,D2*4),D0\t\t;");
                    NorvaVan32Net.asm_code(C_MOVL_A0_D0);
                    NorvaVan32Net.asm_16(0x2c00);
                }
                else
                {
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L (A0),D0\t\t;");
                    NorvaVan32Net.asm_code(C_MOVL_PA0_D0);
                }
            }
            NorvaVan32Net.flag_push = 7;
            return;
        }

        // *** PUSH FLOAT FVET[idx] ***
        public static void pushf_vet(int ad, sbyte idx)
        {
            // Float vector read into D0:D1, flag_push 22. D2 is doubled so that D2*4 steps by 8
            // bytes: index 3 reads the longs at base + 24 and base + 28. idx 0 is reported as an
            // error and only one long is loaded.
            scrivi_push();
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: pushf_vet VSTACK;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: pushf_vet VSTACK;");
                NorvaVan32Net.cerr++;
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA #0{0:X}H,A0\t\t;", ad);
                NorvaVan32Net.asm_code(C_LEA_A0);
                NorvaVan32Net.asm_32(ad);
                if (idx != 0)
                {
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LSL.L #1,D2\t\t;");
                    NorvaVan32Net.asm_code(C_LSL_D2_1);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L A0@(0,D2*4),D0\t\t;");
                    NorvaVan32Net.asm_code(C_MOVL_A0_D0);
                    NorvaVan32Net.asm_16(0x2c00);
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L A0@(4,D2*4),D1\t\t;");
                    NorvaVan32Net.asm_code(C_MOVL_A0_D1);
                    NorvaVan32Net.asm_16(0x2c04);
                }
                else
                {
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: pushf_vet idx=0;");
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: pushf_vet idx=0;");
                    NorvaVan32Net.cerr++;
                    BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L (A0),D0\t\t;");
                    NorvaVan32Net.asm_code(C_MOVL_PA0_D0);
                }
            }
            NorvaVan32Net.flag_push = 22;
            return;
        }

        // *** PUSH FLOAT FPUNT[idx] ***
        public static void pushf_punt(int ad, sbyte idx)
        {
            // Float read through a pointer. Without an index, both halves come from (A0) and 4(A0)
            // and the result is marked as D0:D1. The indexed form is reported as an error and
            // loads only D0.
            scrivi_push();
            ld_a0_mem(ad);
            if (idx != 0)
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: pushf_punt;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: pushf_punt;");
                NorvaVan32Net.cerr++;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L A0@(0,D2*4),D0\t\t;");
                NorvaVan32Net.asm_code(C_MOVL_A0_D0);
                NorvaVan32Net.asm_16(0x2c00);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L (A0),D0\t\t;");
                NorvaVan32Net.asm_code(C_MOVL_PA0_D0);
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L (A0+4),D1\t\t;");
                NorvaVan32Net.asm_code(C_MOVL_PA0D_D1);
                NorvaVan32Net.asm_16(4);
            }
            NorvaVan32Net.flag_push = 22;
            return;
        }


        // *** LEGGE PUNT DA [x] ***
        // N.B. altera A0!
        private static void ld_a0_mem(int ad)
        {
            ///// LETTURA /////
            if (ad > START_VSTACK_CMP)
            {
                // Loads a pointer value, the contents of the variable rather than its address,
                // into A0. The pointer accesses call it only after their operand is already in
                // registers, because A0 is overwritten here.
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L A6@({0}),A0\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVL_A6I_A0);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L (0{0:X}H),A0\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVL_MEM_A0);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }
        private static void ldwe_d2_mem(int ad)
        {
            ///// LETTURA /////
            if (ad > START_VSTACK_CMP)
            {
                // Signed word into D2 with EXT.L afterwards, so a negative word index stays
                // negative across all 32 bits.
                ad = ad - START_VSTACK + OFF_W;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W A6@({0}),D2\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVW_A6I_D2);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W ({0:X}H),D2\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVW_MEM_D2);
                NorvaVan32Net.asm_32(ad);
            }
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   EXT.L D2\t\t;");
            NorvaVan32Net.asm_code(C_EXTL_D2);
            return;
        }
        private static void ldbe_d2_mem(int ad)
        {
            ///// LETTURA /////
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK + OFF_B;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B A6@({0}),D2\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_A6I_D2);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B ({0:X}H),D2\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_MEM_D2);
                NorvaVan32Net.asm_32(ad);
            }
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   EXTB.L D2\t\t;");
            NorvaVan32Net.asm_code(C_EXTBL_D2);
            return;
        }
        // *** PUSH_CAN adr,idx,var ***
        public static void push_can(int ad)
        {
            // Pushes three longs derived from ad, in the same order as pop_can: (ad >> 8) & 0xFF,
            // (ad >> 16) & 0xFFFF, then ad & 0xFF. For ad = 0x00123456 these are 0x34, 0x12 and
            // 0x56. After CALL_pxco_readobj, LEA A7@(12) drops exactly those 12 bytes. flag_push
            // is left as it was.
            push_k((ad >> 8) & 0xff);
            push_k((ad >> 16) & 0xffff);
            push_k(ad & 0xff);
            call_lib("CALL_pxco_readobj", CALL_pxco_readobj);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA A7@(12),A7\t\t;");
            NorvaVan32Net.asm_code(C_LEA_A7I);
            NorvaVan32Net.asm_16(12);
        	
            return;

        }

        // b = byte da utilizzare su D0 e rimetterlo su D0
        public static void shiftr_d0(byte b)
        {
            // Byte overload with the same body as the SByte version. push_bit and push_bitn cast
            // their count to byte, so C# overload resolution selects this one.
            if (b > 8)
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: shift_d0>8 ;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: shift_d0>8 ;");
                NorvaVan32Net.cerr++;
                return;
            }
            if (b == 0)
            {
                return;
            }
            if (b == 8)
            {
                b = 0;
            }
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LSR.L #{0},D0\t\t;", b);
            NorvaVan32Net.asm_code(C_LSRI + b * 512);
            return;
        }

        private static void pushbe_v(int ad)
        {
            ldbe_d0_mem(ad);
            push_d0();
            return;
        }
        /// <summary>
        /// Only records a long-to-float request. A pending float-to-long (2) cancels to 0; anything
        /// else becomes 1. The library call itself is emitted at the next flush by scrivi_push or
        /// an opt_pop helper, through cv_ltof1.
        /// </summary>
        public static void cv_ltof()
        {
            if (NorvaVan32Net.flag_cv == 2)
            {
                NorvaVan32Net.flag_cv = 0;
            }
            else
            {
                NorvaVan32Net.flag_cv = 1;
            }
            return;
        }
        /// <summary>
        /// Unsigned byte push: ldb_d0_mem is called with clear 1, so D0 holds 0-255 before the
        /// push.
        /// </summary>
        private static void pushb_v(int ad)
        {
            ldb_d0_mem(ad, 1);
            push_d0();
            return;
        }
        /// <summary>
        /// Always emits the six-byte MOVE.L #k,-(A7) form, even for small k. Only the register
        /// loads such as ld_d0_k choose MOVEQ.
        /// </summary>
        private static void push_k(int k)
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L #{0},-(A7)\t\t;", k);
            NorvaVan32Net.asm_code(C_PUSH_K);
            NorvaVan32Net.asm_32(k);
            return;
        }
        /// <summary>
        /// Stores constant k as a byte. k goes into D0 first, through MOVEQ when it fits, then
        /// MOVE.B writes it to an absolute address. A frame address is reported as an error instead
        /// of being written.
        /// </summary>
        public static void ldb_mem_k(int ad, int k)
        {
            ld_d0_k(k);
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK + OFF_B;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: ldb_mem_k VSTACK;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: ldb_mem_k VSTACK;");
                NorvaVan32Net.cerr++;
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B D0,({0:X}H)\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_D0_MEM);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }
        /// <summary>
        /// Read-modify-write OR of D0 into a byte variable. The old byte is read zero-extended into
        /// D1, ORed into D0, and the low byte of D0 is written back. Afterwards D0 holds the
        /// combined value and D1 the old byte.
        /// </summary>
        public static void orb_mem_d0(int ad)
        {
            ldb_d1_mem(ad);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   OR.L D1,D0\t\t;");
            NorvaVan32Net.asm_code(C_OR_D1_D0);
            ldb_mem_d0(ad);
            return;
        }
        /// <summary>
        /// Word version of orb_mem_d0: the old word goes into D1, OR combines it into D0, and the
        /// low 16 bits are stored back.
        /// </summary>
        public static void orw_mem_d0(int ad)
        {
            ldw_d1_mem(ad);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   OR.L D1,D0\t\t;");
            NorvaVan32Net.asm_code(C_OR_D1_D0);
            ldw_mem_d0(ad);
            return;
        }
        /// <summary>
        /// AND counterpart of orb_mem_d0. The old byte goes into D1, is combined into D0 with
        /// C_AND_D1_D0, and the low byte is written back.
        /// </summary>
        public static void andb_mem_d0(int ad)
        {
            ldb_d1_mem(ad);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   AND.B D1,D0\t\t;");
            NorvaVan32Net.asm_code(C_AND_D1_D0);
            ldb_mem_d0(ad);
            return;
        }
        /// <summary>
        /// Word AND read-modify-write: the old word goes into D1, is combined into D0, and the low
        /// 16 bits are written back.
        /// </summary>
        public static void andw_mem_d0(int ad)
        {
            ldw_d1_mem(ad);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   AND.W D1,D0\t\t;");
            NorvaVan32Net.asm_code(C_AND_D1_D0);
            ldw_mem_d0(ad);
            return;
        }
        /// <summary>
        /// Long AND straight into memory using the memory-destination form, so no read into D1 is
        /// needed. Only absolute addresses are accepted.
        /// </summary>
        public static void andl_mem_d0(int ad)
        {
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: andl_mem_d0 VSTACK;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: andl_mem_d0 VSTACK;");
                NorvaVan32Net.cerr++;
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   AND.L D0,({0:X}H)\t\t;", ad);
                NorvaVan32Net.asm_code(C_ANDL_D0_MEM);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }
        /// <summary>
        /// Long OR straight into memory using the memory-destination form. Only absolute addresses
        /// are accepted; a frame address is reported as an error.
        /// </summary>
        public static void orl_mem_d0(int ad)
        {
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: orl_mem_d0 VSTACK;");
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: orl_mem_d0 VSTACK;");
                NorvaVan32Net.cerr++;
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   OR.L D0,({0:X}H)\t\t;", ad);
                NorvaVan32Net.asm_code(C_ORL_D0_MEM);
                NorvaVan32Net.asm_32(ad);
            }
            return;
        }
        // *** MOVE.L #K,Dn ***
        public static void ld_d0_k(int push_v1)
        {
            // Picks MOVEQ for -128..127, a single word with the constant in its low byte;
            // otherwise emits MOVE.L #k,D0 with a 32-bit operand. Example: k = 200 takes the
            // MOVE.L path, while k = -5 emits 0x7000 + 0xFB = 0x70FB.
            if ((push_v1 > 127) || (push_v1 < -128))
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L #{0},D0\t\t;", push_v1);
                NorvaVan32Net.asm_code(C_MOV_K_D0);
                NorvaVan32Net.asm_32(push_v1);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVEQ.L #{0},D0\t\t;", push_v1 & 0xff);
                NorvaVan32Net.asm_code(C_MOVQ_K_D0 + ((push_v1) & 0xff));
            }
            return;
        }

        // *** B1~B0 ***
        // *** SEQ D0 ***
        public static void cmp_eq()
        {
            // SEQ sets the low byte of D0 to 0xFF when the last compare or test found equality,
            // and to 0x00 otherwise. flag_push 11 defers the EXTB.L that turns this into -1 or 0.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   SEQ D0\t\t;");
            NorvaVan32Net.asm_code(C_SEQ_D0);
            NorvaVan32Net.flag_push = 11;
            return;
        }
        // *** SNE D0 ***
        public static void cmp_ne()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   SNE D0\t\t;");
            NorvaVan32Net.asm_code(C_SNE_D0);
            NorvaVan32Net.flag_push = 11;
            return;
        }

        public static void cmp_lt()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   SLT D0\t\t;");
            NorvaVan32Net.asm_code(C_SLT_D0);
            NorvaVan32Net.flag_push = 11;
            return;
        }
        public static void cmp_stack()
        {
            // Compares left with right. D1 gets the right operand, pending or from the top of the
            // stack, and D0 gets the left one from the stack. CMP.L D1,D0 sets the flags as for D0
            // - D1, so a following cmp_lt means left < right. No Scc is emitted and flag_push ends
            // at 0, so a cmp_ or jump_ method must follow.
            opt_pop_d1();
            pop_d0();
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   CMP.L D1,D0\t\t;");
            NorvaVan32Net.asm_code(C_CMP);
        }
        public static void or_stack()
        {
            // Logical OR: the two values are ORed and SNE is applied, so the result is true when
            // either operand is nonzero. Example: 0 and 4 OR to 4, and SNE sets 0xFF.
            opt_pop_d1();
            pop_d0();
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   OR.L D1,D0\t\t;");
            NorvaVan32Net.asm_code(C_OR_D1_D0);
            cmp_ne();
            return;
        }
        public static void not_stack()
        {
            // Logical NOT. opt_pop_d0 with cmp 1 makes sure the flags describe D0, and SEQ then
            // gives true exactly when the operand was 0.
            opt_pop_d0(1);
            cmp_eq();
            return;
        }
        public static void and_stack()
        {
            // Logical AND. Each operand is reduced by SNE to 0xFF or 0 in its low byte, and an
            // operand that was zero stays entirely zero. The AND of the two registers is therefore
            // nonzero exactly when both operands were nonzero, and the final SNE gives the truth
            // value. The right operand is handled first because it is the pending one; popping the
            // left operand sets the flags for the second SNE.
            opt_pop_d0(1);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   SNE D0\t\t;");
            NorvaVan32Net.asm_code(C_SNE_D0);
            ld_d1_d0();
            pop_d0();
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   SNE D0\t\t;");
            NorvaVan32Net.asm_code(C_SNE_D0);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   AND.L D1,D0\t\t;");
            NorvaVan32Net.asm_code(C_AND_D1_D0);
            cmp_ne();
            return;
        }

        public static void jump(string label)
        {
            // Unconditional JMP.L with a zero 32-bit placeholder. The jp entry records pc - 4,
            // back over that placeholder, with the label name, so the absolute target can be
            // written in later.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   JMP.L {0}\t\t;", label);
            NorvaVan32Net.asm_code(C_JMPL);
            NorvaVan32Net.asm_32(0);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} JMP {1}\r\n", NorvaVan32Net.pc - 4, label);
            return;
        }
        public static void jump_v(string label)
        {
            // Branches when the pending value is true: opt_pop_d0(1) leaves flags that describe
            // D0, and BNE.W jumps on nonzero. The 16-bit displacement is written as 0, and its
            // position, pc - 2, is recorded as a BR entry.
            opt_pop_d0(1);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BNE.W {0}\t\t;", label);
            NorvaVan32Net.asm_code(C_BNEW);
            NorvaVan32Net.asm_16(0);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR {1}\r\n", NorvaVan32Net.pc - 2, label);
        	
            return;

        }
        public static void jump_f(string label)
        {
            // Mirror of jump_v: it branches when the pending value is zero, using BEQ.W with the
            // same BR placeholder entry.
            opt_pop_d0(1);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BEQ.W {0}\t\t;", label);
            NorvaVan32Net.asm_code(C_BEQW);
            NorvaVan32Net.asm_16(0);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR {1}\r\n", NorvaVan32Net.pc - 2, label);
        	
            return;

        }
        public static void jumpf_v(string label)
        {
            // Accepts only flag_push 11, a pending Scc result, and then behaves like jump_v. Any
            // other code, for example 22 (a float still in D0:D1), is reported as an error and no
            // branch is emitted.
            if (NorvaVan32Net.flag_push == 11)
            {
                jump_v(label);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: jump_f float {0};", NorvaVan32Net.flag_push);
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: jump_f float {0};", NorvaVan32Net.flag_push);
                NorvaVan32Net.cerr++;
            }
            return;
        }
        public static void jumpf_f(string label)
        {
            // Same guard as jumpf_v, followed by the branch-on-false path of jump_f.
            if (NorvaVan32Net.flag_push == 11)
            {
                jump_f(label);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n**** ERRORE: jump_f float {0};", NorvaVan32Net.flag_push);
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.ferr, "\r\n**** ERRORE: jump_f float {0};", NorvaVan32Net.flag_push);
                NorvaVan32Net.cerr++;
            }
            return;
        }

        public static void jump_eq(string label)
        {
            // The conditional jump_ methods branch on flags that are already set, for example by
            // cmp_stack or cmp_stackf, and leave flag_push alone. Each writes a BR entry at pc - 2
            // for its zero displacement, so the target must lie within the signed 16-bit range of
            // the branch.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BEQ.W {0}\t\t;", label);
            NorvaVan32Net.asm_code(C_BEQW);
            NorvaVan32Net.asm_16(0);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR {1}\r\n", NorvaVan32Net.pc - 2, label);
        	
            return;

        }
        public static void jump_ne(string label)
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BNE.W {0}\t\t;", label);
            NorvaVan32Net.asm_code(C_BNEW);
            NorvaVan32Net.asm_16(0);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR {1}\r\n", NorvaVan32Net.pc - 2, label);
        	
            return;

        }
        public static void jump_lt(string label)
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BLT.W {0}\t\t;", label);
            NorvaVan32Net.asm_code(C_BLTW);
            NorvaVan32Net.asm_16(0);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR {1}\r\n", NorvaVan32Net.pc - 2, label);
        	
            return;

        }
        public static void jump_le(string label)
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BLE.W {0}\t\t;", label);
            NorvaVan32Net.asm_code(C_BLEW);
            NorvaVan32Net.asm_16(0);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR {1}\r\n", NorvaVan32Net.pc - 2, label);
		
            return;

        }
        public static void jump_gt(string label)
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BGT.W {0}\t\t;", label);
            NorvaVan32Net.asm_code(C_BGTW);
            NorvaVan32Net.asm_16(0);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR {1}\r\n", NorvaVan32Net.pc - 2, label);
		
            return;

        }
        public static void jump_ge(string label)
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BGE.W {0}\t\t;", label);
            NorvaVan32Net.asm_code(C_BGEW);
            NorvaVan32Net.asm_16(0);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR {1}\r\n", NorvaVan32Net.pc - 2, label);
		
            return;

        }
        // *** SLE D0 ***
        public static void cmp_le()
        {
            // SLE sets the low byte of D0 to 0xFF when left <= right after cmp_stack, then marks
            // flag_push 11 for the later extension.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   SLE D0\t\t;");
            NorvaVan32Net.asm_code(C_SLE_D0);
            NorvaVan32Net.flag_push = 11;
            return;

        }
        // *** SGT D0 ***
        public static void cmp_gt()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   SGT D0\t\t;");
            NorvaVan32Net.asm_code(C_SGT_D0);
            NorvaVan32Net.flag_push = 11;
            return;

        }
        // *** SGE D0 ***
        public static void cmp_ge()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   SGE D0\t\t;");
            NorvaVan32Net.asm_code(C_SGE_D0);
            NorvaVan32Net.flag_push = 11;
            return;

        }
        // *** COMPARE FLOAT ***
        public static void cmp_stackf()
        {
            // Float compare. Both 8-byte operands are pushed, CALL_FCMP is called and the 16 bytes
            // are dropped. TST.L D0 then sets the flags from D0 after the call, so a following
            // cmp_ or jump_ method can read them.
            scrivi_push();
            call_lib("CALL_FCMP", CALL_FCMP);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA A7@(16),A7\t\t;");
            NorvaVan32Net.asm_code(C_LEA_A7I);
            NorvaVan32Net.asm_16(16);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   TST.L D0\t\t;");
            NorvaVan32Net.asm_code(C_TST_D0);
            return;
        }

        // <<<<<<< PUSH LABEL >>>> >>>>
        public static void push_label(string label)
        {
            // Pushes the address of a label as a 32-bit constant. The MOVE.L #0 placeholder is
            // recorded at pc - 4 with kind JMP, the same kind that jump and call_label use for
            // absolute targets.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L #{0},-(A7)\t\t;", label);
            NorvaVan32Net.asm_code(C_PUSH_K);
            NorvaVan32Net.asm_32(0);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} JMP {1}\r\n", NorvaVan32Net.pc - 4, label);
		
            return;

        }
    	// push @var
        private static void push_ad(int ad)
        {
            // Pushes the address of a variable with PEA. For a frame variable, A6@(off) yields A6
            // plus the offset at run time; otherwise the absolute address itself is pushed. No
            // OFF_ adjustment is applied, so the address is that of the whole slot.
            if (ad > START_VSTACK_CMP)
            {
                ad -= START_VSTACK;
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   PEA A6@({0})\t\t;", ad);
                NorvaVan32Net.asm_code(C_PUSH_AD_A6);
                NorvaVan32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   PEA ({0:X}H)\t\t;", ad);
                NorvaVan32Net.asm_code(C_PUSH_AD);
                NorvaVan32Net.asm_32(ad);
            }
            return;

        }
        // push D1
        private static void push_d1()
        {
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D1,-(A7)\t\t;");
            NorvaVan32Net.asm_code(C_PUSH_D1);
            return;
        }
        // *** ANDL D0,#k
        private static void andi_d0(int k)
        {
            // Masks D0 with a 32-bit immediate. Masks 0xFF and 0xFFFF zero-extend a byte or word
            // left in D0 (flag_push 10 and 8), and mask 1 isolates a single bit for push_bit and
            // push_bitn.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   ANDI.L #{0},D0\t\t;", k);
            NorvaVan32Net.asm_code(C_ANDI_D0);
            NorvaVan32Net.asm_32(k);
            return;
        }
        // aggiunge 2^16
        public static void add_sp(short ss)
        {
            // Moves A7 by the signed 16-bit ss through LEA, so ss is limited to -32768..32767. A
            // positive value drops stack data and a negative one reserves space.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA A7@({0}),A7\t\t;", ss);
            // costante
            NorvaVan32Net.asm_code(C_LEA_A7I);
            NorvaVan32Net.asm_16(ss);
            return;
        }

        // cv  - facendo due cv indietro non converte
        public static void cv_ftol()
        {
            // Mirror of cv_ltof: a pending long-to-float (1) cancels to 0; otherwise 2 is recorded
            // for the next flush.
            if (NorvaVan32Net.flag_cv == 1)
            {
                NorvaVan32Net.flag_cv = 0;
            }
            else
            {
                NorvaVan32Net.flag_cv = 2;
            }
            return;
        }
        public static void begin_fun(int ss)
        {
            // Opens a frame. The listing shows ss, but the emitted LINK displacement is -ss, so ss
            // = 16 reserves the 16 bytes below A6. Frame variables at START_VSTACK - 16 and above
            // map into that area.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LINK.W A6,#{0}\t\t;", ss);
            NorvaVan32Net.asm_code(C_LINK_A6);
            NorvaVan32Net.asm_16(-ss);
            return;

        }
        public static void end_fun(int ss)
        {
            // UNLK A6 restores A7 from A6 and pops the saved A6, undoing begin_fun.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   UNLINK A6\t\t;");
            NorvaVan32Net.asm_code(C_UNLK_A6);
            return;

        }
        public static void return_call()
        {
            // Emits RTS, returning to the address pushed by the JSR that entered the routine.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   RTS\t\t;");
            NorvaVan32Net.asm_code(C_RTS);
            return;

        }

        public static void return_val(int t)
        {

            // Loads the function result from the frame slot at offset -Cp.stack_size into D0, plus
            // D1 for 8-byte floats. t is the size in bytes: 1 reads a zero-extended byte, 2 a
            // zero-extended word, and 4 and 8 read longs. With Cp.stack_size = 8, a byte result
            // comes from A6@(-5) and a float from A6@(-8) and A6@(-4). Any other t emits nothing.
            switch (t)
            {
                case 1: // byte
                    ldb_d0_mem(START_VSTACK - Cp.stack_size, 1);
                    break;
                case 2: // word
                    ldw_d0_mem(START_VSTACK - Cp.stack_size);
                    break;
                case 4: // int
                    ld_d0_mem(START_VSTACK - Cp.stack_size);
                    break;
                case 8: // float
                    ld_d0_mem(START_VSTACK - Cp.stack_size);
                    ld_d1_mem(START_VSTACK - Cp.stack_size + 4);
                    break;
            }
        	
            return;

        }
        // call
        public static void call_label(string label)
        {
            // Emits JSR.L with a zero placeholder, recorded at pc - 4 as a JMP entry, the same
            // patching kind that jump uses.
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   JSR.L {0}\t\t;", label);
            NorvaVan32Net.asm_code(C_JSRL);
            NorvaVan32Net.asm_32(0);
            // salva indietro
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} JMP {1}\r\n", NorvaVan32Net.pc - 4, label);
		
            return;

        }
        // call
        public static void call_ad(int ad)
        {
            // base stack NG29
            if (NorvaVan32Net.ng29 != 0)
            {
                // Absolute call. Only the NG29 rebasing from call_lib is applied here, not the
                // NGM13 one. Example: ad = 0x20192 with ng29 set becomes 0x40020192.
                ad = ad - BASE_IFS + BASE_NG29;
            }
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   JSR.L #{0}\t\t;", ad);
            NorvaVan32Net.asm_code(C_JSRL);
            NorvaVan32Net.asm_32(ad);
            return;

        }
        // call su stack
        public static void call_stack()
        {
            // Indirect call. The target address, pending like any other operand, is loaded into
            // D0, moved to A0, and called with JSR (A0).
            opt_pop_d0(0);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVA.L D0,A0\t\t;");
            NorvaVan32Net.asm_code(C_MOV_D0_A0);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   JSR.L A0@\t\t;");
            NorvaVan32Net.asm_code(C_JSRA0);
            return;

        }
        // *** OUT D0 COME FLOAT ***
        private static void cv_ltof1()
        {
            // Performs a pending long-to-float. The long must already be on the stack; scrivi_push
            // pushes it just before calling here. CALL_LTOF is called, 4 bytes are dropped, and
            // the result is marked as a float in D0:D1. Clearing flag_cv keeps scrivi_push from
            // converting again on its next pass.
            call_lib("CALL_LTOF", CALL_LTOF);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA A7@(4),A7\t\t;");
            NorvaVan32Net.asm_code(C_LEA_A7I);
            NorvaVan32Net.asm_16(4);
            NorvaVan32Net.flag_push = 22; // dati su D0:D1 float
            NorvaVan32Net.flag_cv = 0;
            return;
        }
        // *** OUT D0:D1 COME INT ***
        private static void cv_ftol1()
        {
            // Float-to-long counterpart of cv_ltof1. It drops the 8-byte float argument, leaves
            // the long in D0 as flag_push 7, and clears flag_cv.
            call_lib("CALL_FTOL", CALL_FTOL);
            BuilderUtils.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   LEA A7@(8),A7\t\t;");
            NorvaVan32Net.asm_code(C_LEA_A7I);
            NorvaVan32Net.asm_16(8);
            NorvaVan32Net.flag_push = 7; // dati su D0
            NorvaVan32Net.flag_cv = 0;
            return;
        }
        #endregion
    }
}
