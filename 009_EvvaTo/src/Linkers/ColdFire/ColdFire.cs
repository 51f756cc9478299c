/*
 * Turns a stack-based intermediate program into 68000-family machine code, one instruction at a
 * time. The top operand is not pushed right away: NorvaVan32Net.flag_push records where it lives,
 * scrivi_push writes it to the machine stack, and the opt_pop_d0/d1/d2/f0 helpers load it straight
 * into a register. Arithmetic and logic helpers take the right operand that way and pop the left
 * one from A7. They then leave their result pending in D0 (flag 7), D0:D1 (flag 22) or as a
 * comparison byte (flag 11). The plc_* helpers work on bit 0 of D7 and draw local label numbers
 * from NorvaVan32Net.labela, which each one advances past the labels it uses. Any address above
 * START_VSTACK_CMP is treated as frame-relative through A6, and any other address as absolute.
 */
using System;
using EvvaTo.Utility;

namespace EvvaTo.Linkers.ColdFire
{
    /// <summary>
    /// Code generator for 32-bit Motorola-family targets. Every emit helper writes a readable line
    /// to the listing (NorvaVan32Net.t) and the matching machine words through asm_code/asm_16/asm_32.
    /// Branch and jump fix-ups go to NorvaVan32Net.jp and label addresses to NorvaVan32Net.lb. Keep the
    /// listing text and the emitted words in step, because the fix-up file uses NorvaVan32Net.pc after
    /// emission.
    /// </summary>
    public class ColdFire
    {
        /// <summary>
        /// Emits a library call only when the current command is exactly "_$PROT"; any other
        /// command returns at once, leaving errore and the output unchanged.
        /// </summary>
        public static void compila_PROT()
        {
            if (NorvaVan32Net.cmd != "_$PROT")
                return;
            // The pending operand is written out first, so that its instructions come before the
            // JSR and not after it.
            scrivi_push();
            call_lib("CALL_PROT", CALL_PROT);
            // errore is reset only after the call has been emitted, which means the command was
            // handled here.
            NorvaVan32Net.errore = 0;
        }
        /// <summary>
        /// Same pattern as compila_PROT, for the "_$UNPROT" command and the CALL_UNPROT entry.
        /// </summary>
        public static void compila_UNPROT()
        {
            if (NorvaVan32Net.cmd != "_$UNPROT")
                return;
            scrivi_push();
            call_lib("CALL_UNPROT", CALL_UNPROT);
            NorvaVan32Net.errore = 0;
        }
        /// <summary>
        /// Defines local label LAnnnn at the current position. The number is zero-padded to four
        /// digits, so 7 becomes LA0007.
        /// </summary>
        public static void plc_label(int labela)
        {
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\nLA{0:D04}:\t\t;", labela);
            // The lb record pairs the label with the pc of the next instruction to be emitted, so
            // that BR8 records in jp can later be matched against it.
            BuilderUtils.fprintf(NorvaVan32Net.lb, "LA{0:D04} {1}\r\n", labela, NorvaVan32Net.pc);
        }
        /// <summary>
        /// Emits "skip if the accumulator bit is clear": it tests bit 0 of D7 and branches to LA
        /// labela when that bit is zero.
        /// </summary>
        public static void jmp_plcz(int labela)
        {
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BTST #0,D7\t\t;");
            NorvaVan32Net.asm_code(C_TST_0_D7);
            // This is the extension word that holds the bit number, 0, for the BTST #0 form.
            NorvaVan32Net.asm_16(0);
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BEQ.B LA{0:D04}\t\t;", labela);
            NorvaVan32Net.asm_code(C_BEQB);
            // The record is written after the branch word, so NorvaVan32Net.pc here is the address
            // just past the BEQ.B. The record links that position to the target label.
            BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR8 LA{1:D04}\r\n", NorvaVan32Net.pc, labela);
        }
        /// <summary>
        /// Writes the accumulator to an output through two exclusive paths. If bit 0 of D7 is set,
        /// the code from Cp.set_bit runs (Cp.res_bit when neg is nonzero). Otherwise the other
        /// call's code runs. Two labels are used: labela and labela+1.
        /// </summary>
        public static void plc_out(SByte neg)
        {
            // A clear bit 0 jumps to LA labela, where the opposite call's code sits.
            jmp_plcz(NorvaVan32Net.labela);
            if (neg != 0)
            {
                Cp.res_bit();
            }
            else
            {
                Cp.set_bit();
            }
            // After the set-path code, BRA.B skips the opposite path and goes to LA labela+1.
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BRA.B LA{0:D04}\t\t;", (NorvaVan32Net.labela + 1));
            NorvaVan32Net.asm_code(C_BRAB);
            BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR8 LA{1:D04}\r\n", NorvaVan32Net.pc, (NorvaVan32Net.labela + 1));
            plc_label(NorvaVan32Net.labela);
            if (neg != 0)
            {
                Cp.set_bit();
            }
            else
            {
                Cp.res_bit();
            }
            plc_label((NorvaVan32Net.labela + 1));
            // Both labels are now placed, so the counter moves past them and the next helper gets
            // fresh numbers.
            NorvaVan32Net.labela += 2;
        }
        /// <summary>
        /// Edge detection on the accumulator against a stored byte. D7 ends up as current AND NOT
        /// previous in bit 0, so it is 1 only on the scan where the input is set and the stored
        /// byte was clear. The current value is then saved for the next scan.
        /// </summary>
        public static void plc_up(int var)
        {
            // D1 keeps the current accumulator, because D7 is overwritten by the AND below but the
            // unmodified value must be stored.
            ld_d1_plc();
            // Passing clear=0 skips CLR.L D0; only bit 0 of the result matters.
            ldb_d0_mem(var, 0);
            not_d0();
            and_plc();
            // The current input becomes the "previous" byte seen by the next scan.
            ldb_mem_d1(var);
        }
        /// <summary>
        /// Mirror of plc_up: D7 is NOTed instead of D0. Bit 0 becomes previous AND NOT current, so
        /// it is 1 only on the scan where the input goes from set to clear.
        /// </summary>
        public static void plc_dn(int var)
        {
            ld_d1_plc();
            ldb_d0_mem(var, 0);
            not_plc();
            and_plc();
            ldb_mem_d1(var);
        }
        /// <summary>
        /// Stores the low byte of D1 to a variable.
        /// </summary>
        public static void ldb_mem_d1(int ad)
        {
            if (ad > START_VSTACK_CMP)
            {
                // Frame-relative case. For ad = START_VSTACK - 8 the displacement is -8 + OFF_B =
                // -5, the lowest-order byte of that 4-byte big-endian slot.
                ad = (ad - START_VSTACK + OFF_B);
                BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B D1,A6@({0})\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_D1_A6I);
                NorvaVan32Net.asm_16(ad);
                return;
            }
            // Absolute case: the full 32-bit address follows the opcode, and OFF_B is not added.
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B D1,({0:X}H)\t\t;", ad);
            NorvaVan32Net.asm_code(C_MOVB_D1_MEM);
            NorvaVan32Net.asm_32(ad);
        }
        /// <summary>
        /// Copies the accumulator D7 into D1, so that the input value survives later changes to D7.
        /// </summary>
        public static void ld_d1_plc()
        {
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D7,D1\t\t;");
            NorvaVan32Net.asm_code(C_MOV_D7_D1);
        }
        /// <summary>
        /// Timer with a preset at var and a running count at var+2 (b16 nonzero, word) or var+4
        /// (long). While the count is nonzero it is decremented and D7 is forced to 1. When the
        /// count is zero and bit 0 of D7 is set, the count is reloaded from the preset and D7 is
        /// cleared. For preset 3 with the input held: scan 1 loads 3 with output 0, scans 2-4 count
        /// 2, 1, 0 with output 1, and scan 5 reloads.
        /// </summary>
        public static void plc_tp(int var, SByte b16)
        {
            if (b16 != 0)
            {
                ldw_d0_mem((var + 2));
            }
            else {
                ld_d0_mem((var + 4));
            }
            // A zero count branches to LA labela, the reload-or-idle path.
            test_d0();
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BEQ.B LA{0:D04}\t\t;", NorvaVan32Net.labela);
            NorvaVan32Net.asm_code(C_BEQB);
            BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR8 LA{1:D04}\r\n", NorvaVan32Net.pc, NorvaVan32Net.labela);
            dec_d0();
            if (b16 != 0)
            {
                ldw_mem_d0((var + 2));
            }
            else
            {
                ld_mem_d0((var + 4));
            }
            // Running path: the output is 1 and control skips both other paths to LA labela+2.
            set_plc();
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BRA.B LA{0:D04}\t\t;", (NorvaVan32Net.labela + 2));
            NorvaVan32Net.asm_code(C_BRAB);
            BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR8 LA{1:D04}\r\n", NorvaVan32Net.pc, (NorvaVan32Net.labela + 2));
            plc_label(NorvaVan32Net.labela);
            // From a zero count, a clear input jumps straight to LA labela+1, which clears the
            // output without reloading.
            jmp_plcz((NorvaVan32Net.labela + 1));
            // A set input copies the preset into the count slot and then falls into the clear at
            // LA labela+1.
            if (b16 != 0)
            {
                ldw_d0_mem(var);
                ldw_mem_d0(var+2);
            }
            else
            {
                ld_d0_mem(var);
                ld_mem_d0(var + 4);
            }
            plc_label((NorvaVan32Net.labela + 1));
            clear_plc();
            plc_label((NorvaVan32Net.labela + 2));
            // Three labels were used (labela to labela+2), so the counter advances by three.
            NorvaVan32Net.labela += 3;
        }
        /// <summary>
        /// Off-delay timer with the same var layout as plc_tp. While bit 0 of D7 is set, the count
        /// is loaded from the preset and D7 is left at 1. After the input clears, each scan
        /// decrements a nonzero count and forces D7 to 1 until the count reaches zero. For preset
        /// 2: after the input falls, the output stays 1 for two scans (count 1, then 0) and is 0
        /// from the third.
        /// </summary>
        public static void plc_toff(int var, SByte b16)
        {
            // A clear input goes to the countdown path at LA labela.
            jmp_plcz(NorvaVan32Net.labela);
            if (b16 != 0)
            {
                ldw_d0_mem(var);
                ldw_mem_d0(var+2);
            }
            else
            {
                ld_d0_mem(var);
                ld_mem_d0(var + 4);
            }
            // With the input set, D7 already holds 1 in bit 0, so no set_plc is needed before
            // leaving.
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BRA.B LA{0:D04}\t\t;", (NorvaVan32Net.labela + 1));
            NorvaVan32Net.asm_code(C_BRAB);
            BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR8 LA{1:D04}\r\n", NorvaVan32Net.pc, (NorvaVan32Net.labela + 1));
            plc_label(NorvaVan32Net.labela);
            if (b16 != 0)
            {
                ldw_d0_mem((var + 2));
            }
            else
            {
                ld_d0_mem((var + 4));
            }
            // A zero count jumps to the end, where D7 still holds the clear input, so the output
            // is 0.
            test_d0();
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BEQ.B LA{0:D04}\t\t;", (NorvaVan32Net.labela + 1));
            NorvaVan32Net.asm_code(C_BEQB);
            BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR8 LA{1:D04}\r\n", NorvaVan32Net.pc, (NorvaVan32Net.labela + 1));
            dec_d0();
            if (b16 != 0)
            {
                ldw_mem_d0((var + 2));
            }
            else
            {
                ld_mem_d0((var + 4));
            }
            // While the countdown runs, the output is held at 1 even though the input is clear.
            set_plc();
            plc_label(NorvaVan32Net.labela + 1);
            NorvaVan32Net.labela += 2;
        }
        /// <summary>
        /// Sets the accumulator to exactly 1. The immediate is added into the MOVEQ opcode word, so
        /// no operand word follows.
        /// </summary>
        public static void set_plc()
        {
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVEQ.L #1,D7\t\t;");
            NorvaVan32Net.asm_code(C_MOVQ_K_D7 + 1);
        }
        /// <summary>
        /// On-delay timer with the same var layout as plc_tp. While the input is clear, the count
        /// is reloaded from the preset and the output stays 0. While it is set, each scan
        /// decrements a nonzero count and clears D7; once the count is zero, D7 keeps its 1. For
        /// preset 2 with the input held: the count goes 1, then 0, with output 0, and from the
        /// third scan the output is 1.
        /// </summary>
        public static void plc_ton(int var, SByte b16)
        {
            // Unlike the other timers this one tests for a set bit: BNE.B goes to the countdown
            // path.
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BTST #0,D7\t\t;");
            NorvaVan32Net.asm_code(C_TST_0_D7);
            NorvaVan32Net.asm_16(0);
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BNE.B LA{0:D04}\t\t;", NorvaVan32Net.labela);
            NorvaVan32Net.asm_code(C_BNEB);
            BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR8 LA{1:D04}\r\n", NorvaVan32Net.pc, NorvaVan32Net.labela);
            // Clear input: restart the count from the preset. D7 is already 0 in bit 0, so the
            // output needs no change.
            if (b16 != 0)
            {
                ldw_d0_mem(var);
                ldw_mem_d0((var + 2));
            }
            else {
                ld_d0_mem(var);
                ld_mem_d0((var + 4));
            }
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BRA.B LA{0:D04}\t\t;", (NorvaVan32Net.labela + 1));
            NorvaVan32Net.asm_code(C_BRAB);
            BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR8 LA{1:D04}\r\n", NorvaVan32Net.pc, (NorvaVan32Net.labela + 1));
            plc_label(NorvaVan32Net.labela);
            if (b16 != 0)
            {
                ldw_d0_mem((var + 2));
            }
            else {
                ld_d0_mem((var + 4));
            }
            // A count already at zero skips to the end with D7 unchanged, which is 1 on this path.
            test_d0();
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   BEQ.B LA{0:D04}\t\t;", (NorvaVan32Net.labela + 1));
            NorvaVan32Net.asm_code(C_BEQB);
            BuilderUtils.fprintf(NorvaVan32Net.jp, "{0} BR8 LA{1:D04}\r\n", NorvaVan32Net.pc, (NorvaVan32Net.labela + 1));
            dec_d0();
            if (b16 != 0)
            {
                ldw_mem_d0((var + 2));
            }
            else {
                ld_mem_d0((var + 4));
            }
            // The output stays 0 while the delay is still counting.
            clear_plc();
            plc_label((NorvaVan32Net.labela + 1));
            NorvaVan32Net.labela += 2;
        }
        /// <summary>
        /// Clears all 32 bits of the accumulator, which makes the accumulator bit 0.
        /// </summary>
        public static void clear_plc()
        {
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   CLR.L D7\t\t;");
            NorvaVan32Net.asm_code(C_CLR_D7);
        }
        /// <summary>
        /// Conditional set/reset. The code from Cp.set_bit (Cp.res_bit when stato is zero) runs
        /// only when bit 0 of D7 is set; otherwise it is skipped through LA labela. One label is
        /// used.
        /// </summary>
        public static void plc_set(SByte stato)
        {
            jmp_plcz(NorvaVan32Net.labela);
            if (stato != 0)
            {
                Cp.set_bit();
            }
            else {
                Cp.res_bit();
            }
            plc_label(NorvaVan32Net.labela);
            NorvaVan32Net.labela++;
        }
        /// <summary>
        /// Saves the full 32-bit accumulator on the machine stack.
        /// </summary>
        public static void push_plc()
        {
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D7,-(A7)\t\t;");
            NorvaVan32Net.asm_code(C_PUSH_D7);
        }
        /// <summary>
        /// Inverts all bits of D7. Callers use bit 0.
        /// </summary>
        public static void not_plc()
        {
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   NOT.L D7\t\t;");
            NorvaVan32Net.asm_code(C_NOT_D7);
        }
        /// <summary>
        /// Combines D0 into the accumulator with a 32-bit AND. The accumulator result is in bit 0.
        /// </summary>
        public static void and_plc()
        {
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   AND.L D0,D7\t\t;");
            NorvaVan32Net.asm_code(C_AND_D0_D7);
        }
        /// <summary>
        /// 32-bit OR of D0 into the accumulator.
        /// </summary>
        public static void or_plc()
        {
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   OR.L D0,D7\t\t;");
            NorvaVan32Net.asm_code(C_OR_D0_D7);
        }
        /// <summary>
        /// Writes out the operand that is still pending on the virtual stack. NorvaVan32Net.flag_push
        /// says where the top value lives: 0 means it is already on the machine stack (A7). 1-5
        /// mean a variable at Cp.push_v1: long; signed or unsigned word; signed or unsigned byte. 6
        /// is a constant, 7 is D0, 8-11 are D0 still needing word or byte zero- or sign-extension,
        /// 12 is an address, 13 is D1, 21 is a float constant pair, 22 is a float in D0:D1 and 23
        /// is a float variable.
        /// </summary>
        public static void scrivi_push()
        {
            // The loop runs again whenever a pending type conversion emits a library call. That
            // call leaves a new pending value (flag 22 or 7), which also has to be pushed.
            // Example: flag 1 with flag_cv 1 pushes the long, calls CALL_LTOF, then pushes D1 and
            // D0 on the second pass.
            do {
                switch (NorvaVan32Net.flag_push)
                {
                    case 1:
                        push_v(Cp.push_v1);
                        break;
                    case 2:
                        pushwe_v(Cp.push_v1);
                        break;
                    case 3:
                        pushw_v(Cp.push_v1);
                        break;
                    case 4:
                        pushbe_v(Cp.push_v1);
                        break;
                    case 5:
                        pushb_v(Cp.push_v1);
                        break;
                    case 6:
                        push_k(Cp.push_v1);
                        break;
                    case 7:
                        push_d0();
                        break;
                    // D0 holds an unsigned word result, so the upper 16 bits are masked off before
                    // the push.
                    case 8:
                        andi_d0(65535);
                        push_d0();
                        break;
                    // Signed word in D0: EXT.L extends bit 15 through the upper word.
                    case 9:
                        extw_d0();
                        push_d0();
                        break;
                    // Unsigned byte in D0: mask to the low 8 bits.
                    case 10:
                        andi_d0(255);
                        push_d0();
                        break;
                    // Signed byte in D0. This is the form the Scc comparison helpers leave, so
                    // 0xFF becomes -1 and 0x00 stays 0.
                    case 11:
                        extb_d0();
                        push_d0();
                        break;
                    case 12:
                        push_ad(Cp.push_v1);
                        break;
                    case 13:
                        push_d1();
                        break;
                    // push_v2 goes first, so the long from push_v1 ends up on top of the stack.
                    // That is the order opt_pop_f0 expects when it pops D0 first.
                    case 21:
                        push_k(Cp.push_v2);
                        push_k(Cp.push_v1);
                        break;
                    // D1 first and D0 last, so D0's long is on top, the same layout as cases 21
                    // and 23.
                    case 22:
                        push_d1();
                        push_d0();
                        break;
                    // The long at push_v1+4 is pushed first, so the long at push_v1 is on top and
                    // pairs with D0 on the next pop.
                    case 23:
                        push_v(Cp.push_v1 + 4);
                        push_v(Cp.push_v1);
                        break;
                }
                // Once written, the operand lives on the machine stack, which flag 0 means.
                NorvaVan32Net.flag_push = 0;
                // The conversion is applied to the value just pushed. The library call takes it
                // from the stack and sets a new flag_push, so the loop continues.
                if (NorvaVan32Net.flag_cv == 1)
                {
                    cv_ltof1();
                }
                if (NorvaVan32Net.flag_cv == 2)
                {
                    cv_ftol1();
                }
            } while (NorvaVan32Net.flag_push != 0);
        }
        /// <summary>
        /// Pushes a 32-bit variable. For a frame-relative address such as START_VSTACK - 12, the
        /// displacement is -12. No OFF_ adjustment applies to long accesses.
        /// </summary>
        static void push_v(int ad)
        {
            if (ad > START_VSTACK_CMP)
            {
                ad -= START_VSTACK;
                BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L A6@({0}),-(A7)\t\t;", ad);
                NorvaVan32Net.asm_code(C_PUSH_A6P);
                NorvaVan32Net.asm_16(ad);
                return;
            }
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L ({0:X}H),-(A7)\t\t;", ad);
            NorvaVan32Net.asm_code(C_PUSH_V);
            NorvaVan32Net.asm_32(ad);
        }
        /// <summary>
        /// Emits JSR.L to a library entry. The address is rebased when ngm13 or ng29 is set, and
        /// when both are set both rebasings apply, one after the other.
        /// </summary>
        static void call_lib(String label, int ad)
        {
            if (NorvaVan32Net.ngm13 != 0)
            {
                // Example: CALL_FADD 0x20192 with ngm13 set becomes 0x20192 - 0x20000 + 0x4000 =
                // 0x4192.
                ad = ad - BASE_IFS + BASE_NGM13;
            }
            if (NorvaVan32Net.ng29 != 0)
            {
                // Example: 0x20192 with only ng29 set becomes 0x40020192.
                ad = ad - BASE_IFS + BASE_NG29;
            }
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   JSR.L {0}\t\t;", label);
            NorvaVan32Net.asm_code(C_JSRL);
            NorvaVan32Net.asm_32(ad);
        }
        /// <summary>
        /// Loads a signed word into D0 as a 32-bit value. The MOVE.W fills the low word and EXT.L
        /// copies bit 15 upward.
        /// </summary>
        static void ldwe_d0_mem(int ad)
        {
            if (ad > START_VSTACK_CMP)
            {
                ad = (ad - START_VSTACK + OFF_W);
                BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W A6@({0}),D0\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVW_A6I_D0);
                NorvaVan32Net.asm_16(ad);
            }
            else {
                BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W ({0:X}H),D0\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVW_MEM_D0);
                NorvaVan32Net.asm_32(ad);
            }
            extw_d0();
        }
        /// <summary>
        /// Loads an unsigned word into D0.
        /// </summary>
        public static void ldw_d0_mem(int ad)
        {
            // MOVE.W replaces only the low 16 bits, so clearing D0 first makes the result
            // zero-extended.
            clear_d0();
            if (ad > START_VSTACK_CMP)
            {
                ad = (ad - START_VSTACK + OFF_W);
                BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W A6@({0}),D0\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVW_A6I_D0);
                NorvaVan32Net.asm_16(ad);
                return;
            }
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.W ({0:X}H),D0\t\t;", ad);
            NorvaVan32Net.asm_code(C_MOVW_MEM_D0);
            NorvaVan32Net.asm_32(ad);
        }
        /// <summary>
        /// Loads a signed byte into D0 and sign-extends it to 32 bits with EXTB.L.
        /// </summary>
        static void ldbe_d0_mem(int ad)
        {
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK + OFF_B;
                BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B A6@({0}),D0\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_A6I_D0);
                NorvaVan32Net.asm_16(ad);
            }
            else {
                BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B ({0:X}H),D0\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_MEM_D0);
                NorvaVan32Net.asm_32(ad);
            }
            extb_d0();
        }
        /// <summary>
        /// Loads an unsigned byte into D0. The caller chooses clear=0 when the upper 24 bits do not
        /// matter, for example when the value is masked or used only in bit 0 afterwards.
        /// </summary>
        public static void ldb_d0_mem(int ad, Byte clear)
        {
            if (clear != 0)
            {
                clear_d0();
            }
            if (ad > START_VSTACK_CMP)
            {
                ad = ad - START_VSTACK + OFF_B;
                BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B A6@({0}),D0\t\t;", ad);
                NorvaVan32Net.asm_code(C_MOVB_A6I_D0);
                NorvaVan32Net.asm_16(ad);
                return;
            }
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.B ({0:X}H),D0\t\t;", ad);
            NorvaVan32Net.asm_code(C_MOVB_MEM_D0);
            NorvaVan32Net.asm_32(ad);
        }
        /// <summary>
        /// Zeroes D0, so that a following byte or word load is zero-extended.
        /// </summary>
        public static void clear_d0()
        {
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   CLR.L D0\t\t;");
            NorvaVan32Net.asm_code(C_CLR_D0);
        }
        /// <summary>
        /// Sign-extends the word in D0 to a long.
        /// </summary>
        static void extw_d0()
        {
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   EXT.L D0\t\t;");
            NorvaVan32Net.asm_code(C_EXTL_D0);
        }
        /// <summary>
        /// Sign-extends the byte in D0 directly to a long.
        /// </summary>
        static void extb_d0()
        {
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   EXTB.L D0\t\t;");
            NorvaVan32Net.asm_code(C_EXTBL_D0);
        }
        /// <summary>
        /// Pushes D0 onto the machine stack through A7 predecrement.
        /// </summary>
        static void push_d0()
        {
            BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   MOVE.L D0,-(A7)\t\t;");
            NorvaVan32Net.asm_code(C_PUSH_D0);
        }
        /// <summary>
        /// Signed word variable, pushed as a 32-bit value (flag 2).
        /// </summary>
        static void pushwe_v(int ad)
        {
            ldwe_d0_mem(ad);
            push_d0();

        }
        /// <summary>
        /// Unsigned word variable, pushed zero-extended (flag 3).
        /// </summary>
        static void pushw_v(int ad)
        {
            ldw_d0_mem(ad);
            push_d0();
        }
 /// <summary>
 /// Reads bit b of a 32-bit big-endian variable whose lowest-order byte is at ad. It picks the byte
 /// that holds the bit, shifts it down and masks it, leaving 0 or 1 pending in D0. Example: b = 13
 /// reads the byte at ad-1, shifts right by 5 and ANDs with 1.
 /// </summary>
 public static void push_bit(Int32 ad, sbyte b)
        {
									
    if (b<8) ldb_d0_mem(ad,0);
    else if (b<16)
	 {ldb_d0_mem(ad-1,0);b-=8;}
    else if (b < 24)
    { ldb_d0_mem(ad-2,0);b-=16;}
    else {ldb_d0_mem(ad-3,0);b-=24;}
    // b is now within 0-7 for any b below 32, which is inside the range shiftr_d0 accepts.
    shiftr_d0((byte)b);
    andi_d0(1);
    // The result stays in D0 as a pending long, to be pushed or consumed later.
    NorvaVan32Net.flag_push=7;
        }
        
        /// <summary>
        /// Same as push_bit, but the result is inverted: the pending D0 holds 1 when the bit is
        /// clear.
        /// </summary>
        public static void push_bitn(int ad, sbyte b)
        {
    if (b<8) ldb_d0_mem(ad,0);
    else if (b<16)
    {ldb_d0_mem(ad-1,0);b-=8;}
    else if (b<24)
    {ldb_d0_mem(ad-2,0);b-=16;}
    else {ldb_d0_mem(ad-3,0);b-=24;}
    shiftr_d0((byte)b);
// NOT comes before the mask, so only the inverted bit 0 survives the AND with 1.
BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   NOT.L D0\t\t;");
NorvaVan32Net.asm_code(C_NOT);
    andi_d0(1);
    NorvaVan32Net.flag_push=7;
        }
        
        /// <summary>
        /// Loads the pending operand into D2, the index register used by the A0@(0,D2*n) accesses.
        /// </summary>
        public static void ld_punt(int sh)
        {
	opt_pop_d2();
        }

        /// <summary>
        /// Moves the pending operand into D2 without going through the machine stack. Forms that
        /// would need extra work in D0, or that are addresses or floats, report error 13 to the
        /// listing and increment cerr.
        /// </summary>
        static void opt_pop_d2()
        {
    // A pending conversion is flushed first. scrivi_push leaves flag_push at 0, so case 0 then
    // pops the converted value into D2.
    if (NorvaVan32Net.flag_cv!=0)  scrivi_push();
    switch (NorvaVan32Net.flag_push)
    {
    case 0:pop_d2();break;
    case 1:ld_d2_mem(Cp.push_v1);break;
    case 2:ldwe_d2_mem(Cp.push_v1);break;
    case 3:ldw_d2_mem(Cp.push_v1);break;
    case 4:ldbe_d2_mem(Cp.push_v1);break;
    case 5:ldb_d2_mem(Cp.push_v1);break;
    case 6:ld_d2_k(Cp.push_v1);break;
    case 7:ld_d2_d0();break;
    case 8:case 9:case 10:
    case 12:case 21:case 22:case 23:
	String errore=PxLinkerMessages.SetVerboseError(13, "opt_pop_d2", NorvaVan32Net.flag_push);
BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** " + errore);NorvaVan32Net.cerr++;break;
    // The byte in D0 is sign-extended before copying, so a comparison result of 0xFF arrives in D2
    // as -1.
    case 11:extb_d0();ld_d2_d0();break;}
    NorvaVan32Net.flag_push=0;
        }
 /// <summary>
 /// Stores a float: D0 goes to ad and D1 to ad+4, through ld_mem_f0.
 /// </summary>
 public static void pop_vf(Int32 ad)
        {
	opt_pop_f0();
    ld_mem_f0(ad);
        }

        /// <summary>
        /// Stores the pending value, loaded fully into D0, as a long at ad.
        /// </summary>
        public static void pop_v(Int32 ad)
        {
	opt_pop_d0(0);
    ld_mem_d0(ad);
        }

        /// <summary>
        /// Stores the pending value as a byte. Only the low byte is written, so word sources can
        /// use the zero-extended load and no D0-resident flag (7-11) needs extension.
        /// </summary>
        public static void popb_v(Int32 ad)
        {
    if (NorvaVan32Net.flag_cv!=0)  scrivi_push();
    switch (NorvaVan32Net.flag_push)
    {
    case 0:pop_d0();break;
    case 1:ld_d0_mem(Cp.push_v1);break;
    // Signed and unsigned words load the same way, because the upper bits are dropped by the byte
    // store.
    case 2:ldw_d0_mem(Cp.push_v1);break;
    case 3:ldw_d0_mem(Cp.push_v1);break;
    case 4:ldb_d0_mem(Cp.push_v1,0);break;
    case 5:ldb_d0_mem(Cp.push_v1,0);break;
    case 6:ld_d0_k(Cp.push_v1);break;
    case 12:case 13:case 21:case 22:case 23:
    String errore=PxLinkerMessages.SetVerboseError(13, "popb_v",NorvaVan32Net.flag_push);
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** " + errore);NorvaVan32Net.cerr++;break;
    // Flags 7-11 mean the value is already in D0, and its low byte is correct as it stands.
    case 7:break;
    case 8:break;
    case 9:break;
    case 10:break;
    case 11:break;}
    ldb_mem_d0(ad);
    NorvaVan32Net.flag_push=0;
        }
        
        /// <summary>
        /// Stores the low byte of D0. Frame-relative addresses add OFF_B to reach the lowest-order
        /// byte of the slot.
        /// </summary>
        public static void ldb_mem_d0(int ad)
        {
        if (ad > START_VSTACK_CMP)
        {ad = ad - START_VSTACK + OFF_B;
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B D0,A6@({0})\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVB_D0_A6I);NorvaVan32Net.asm_16(ad);return;}
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B D0,({0:X}H)\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVB_D0_MEM);NorvaVan32Net.asm_32(ad);
        }

        /// <summary>
        /// Library call that gets the address of nb bytes inside the long on top of the stack, then
        /// the count nb and three parts of ad.
        /// </summary>
        public static void pop_can(int nb, int ad)
        {
		// PEA A7@(4-nb) addresses the last nb bytes of the top long. For nb = 1 that is A7@(3),
		// the lowest-order byte; for nb = 4 it is A7@(0).
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   PEA A7@({0})\t\t;", 4-nb);
NorvaVan32Net.asm_code(C_PUSH_AD_A7);NorvaVan32Net.asm_16(4-nb);
push_k(nb);
// ad is split into bits 8-15, bits 16-31 (masked to 16 bits) and bits 0-7, pushed in that order.
// Example: 0x012345 pushes 0x23, 0x01, 0x45.
push_k((ad>>8)&255);
push_k((ad>>16)&65535);
push_k(ad&255);
call_lib("CALL_pxco_sdodl",CALL_pxco_sdodl);
// 24 bytes equal the five longs pushed here plus the long on top of the stack that the PEA pointed
// into.
add_sp(24);
        }

        /// <summary>
        /// Stores the pending value as a byte into the array at ad, at the index already in D2.
        /// </summary>
        public static void popb_vet(int ad)
        {
	opt_pop_d0(0);
    ldb_vet_d0(ad);
    NorvaVan32Net.flag_push=0;
        }
        
        /// <summary>
        /// Byte array store: A0 gets the base address, and the element is A0 + D2. Frame-relative
        /// bases report error 12 and emit nothing.
        /// </summary>
        public static void ldb_vet_d0(int ad)
        {if (ad > START_VSTACK_CMP)
        {ad -= START_VSTACK;
	String errore=PxLinkerMessages.SetVerboseError(12, "ldb_vet_d0 VSTACK");
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;return;}
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LEA #0{0:X}H,A0\t\t;", ad);
NorvaVan32Net.asm_code(C_LEA_A0);NorvaVan32Net.asm_32(ad);
 // The extension word after the opcode is the one this helper emits for the A0@(0,D2*1) form shown
 // in the listing.
 EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B D0,A0@(0,D2*1)\t\t;");
NorvaVan32Net.asm_code(C_MOVB_D0_A0);NorvaVan32Net.asm_16(0x2800);
        }

        /// <summary>
        /// Loads a signed word into D1 and sign-extends it to 32 bits.
        /// </summary>
        static void ldwe_d1_mem(int ad)
        {
        if (ad > START_VSTACK_CMP)
        {ad = ad - START_VSTACK + OFF_W;
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W A6@({0}),D1\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVW_A6I_D1);NorvaVan32Net.asm_16(ad);}
        else
        {
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W ({0:X}H),D1\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVW_MEM_D1);NorvaVan32Net.asm_32(ad);}
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   EXT.L D1\t\t;");
NorvaVan32Net.asm_code(C_EXTL_D1);
        }
        /// <summary>
        /// Loads an unsigned word into D1, clearing D1 first for zero extension.
        /// </summary>
        static void ldw_d1_mem(int ad)
        {
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   CLR.L D1\t\t;");
NorvaVan32Net.asm_code(C_CLR_D1);
if (ad > START_VSTACK_CMP)
        {ad = ad - START_VSTACK + OFF_W;
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W A6@({0}),D1\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVW_A6I_D1);NorvaVan32Net.asm_16(ad);return;}
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W ({0:X}H),D1\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVW_MEM_D1);NorvaVan32Net.asm_32(ad);
        }
        
        /// <summary>
        /// Loads a signed byte into D1 and sign-extends it with EXTB.L.
        /// </summary>
        static void ldbe_d1_mem(int ad)
        {
        if (ad > START_VSTACK_CMP)
        {ad = ad - START_VSTACK + OFF_B;
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B A6@({0}),D1\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVB_A6I_D1);NorvaVan32Net.asm_16(ad);}
        else
        {
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B ({0:X}H),D1\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVB_MEM_D1);NorvaVan32Net.asm_32(ad);}
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   EXTB.L D1\t\t;");
NorvaVan32Net.asm_code(C_EXTBL_D1);
        }
        
        /// <summary>
        /// Loads an unsigned byte into D1 after clearing it.
        /// </summary>
        static void ldb_d1_mem(int ad)
        {
        	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   CLR.L D1\t\t;");
NorvaVan32Net.asm_code(C_CLR_D1);
        if (ad > START_VSTACK_CMP)
        {ad = ad - START_VSTACK + OFF_B;
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B A6@({0}),D1\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVB_A6I_D1);NorvaVan32Net.asm_16(ad);return;}
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B ({0:X}H),D1\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVB_MEM_D1);NorvaVan32Net.asm_32(ad);
        }
        
        /// <summary>
        /// Copies D0 to D1 for a pending D0 value being moved into the right-operand register.
        /// </summary>
        static void ld_d1_d0()
        {
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L D0,D1\t\t;");
NorvaVan32Net.asm_code(C_MOV_D0_D1);
        }

        /// <summary>
        /// Loads the pending operand into D1, which the non-commutative helpers (sub, shifts,
        /// cmp_stack) use as the right operand. It accepts the same forms as opt_pop_d2.
        /// </summary>
        static void opt_pop_d1()
        {
    
    if (NorvaVan32Net.flag_cv!=0)  scrivi_push();
    switch (NorvaVan32Net.flag_push)
    {
    case 0:pop_d1();break;
    case 1:ld_d1_mem(Cp.push_v1);break;
    case 2:ldwe_d1_mem(Cp.push_v1);break;
    case 3:ldw_d1_mem(Cp.push_v1);break;
    case 4:ldbe_d1_mem(Cp.push_v1);break;
    case 5:ldb_d1_mem(Cp.push_v1);break;
    case 6:ld_d1_k(Cp.push_v1);break;
    case 7:ld_d1_d0();break;
    case 8:case 9:case 10:
    case 12:case 21:case 22:case 23:
	String errore=PxLinkerMessages.SetVerboseError(13, "opt_pop_d1", NorvaVan32Net.flag_push);
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** " + errore);NorvaVan32Net.cerr++;break;
    // A comparison byte is sign-extended in D0 before the copy, giving 0 or -1 in D1.
    case 11:extb_d0();ld_d1_d0();break;}
    NorvaVan32Net.flag_push=0;
        }

        /// <summary>
        /// Negates the pending value and leaves the result pending in D0.
        /// </summary>
        public static void neg()
        {
	opt_pop_d0(0);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   NEG.L D0\t\t;");
NorvaVan32Net.asm_code(C_NEG);
    NorvaVan32Net.flag_push=7;
        }

        /// <summary>
        /// The right operand goes into D0 and the left operand is popped straight from the stack by
        /// the AND itself. This works because AND is commutative.
        /// </summary>
        public static void and()
        {opt_pop_d0(0);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   AND.L (A7)+,D0\t\t;");
NorvaVan32Net.asm_code(C_AND);
    NorvaVan32Net.flag_push=7;
        }
        /// <summary>
        /// Same scheme as and(), with OR.
        /// </summary>
        public static void or()
        {
	opt_pop_d0(0);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   OR.L (A7)+,D0\t\t;");
NorvaVan32Net.asm_code(C_OR);
    NorvaVan32Net.flag_push=7;
        }

        /// <summary>
        /// The left operand is popped into D1 before the XOR, because the helper applies XOR with a
        /// register source, D1, rather than popping inside the instruction the way and() and or()
        /// do.
        /// </summary>
        public static void xor()
        {opt_pop_d0(0);
pop_d1();
EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   XOR.L D1,D0\t\t;");
NorvaVan32Net.asm_code(C_EOR_D1_D0);
    NorvaVan32Net.flag_push=7;
        }
        
        /// <summary>
        /// Inverts every bit of D0.
        /// </summary>
        public static void not_d0()
        {
			EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   NOT.L D0\t\t;");
NorvaVan32Net.asm_code(C_NOT);
        }

        /// <summary>
        /// Bitwise NOT of the pending value, left in D0.
        /// </summary>
        public static void not()
        {
	opt_pop_d0(0);
    not_d0();
    NorvaVan32Net.flag_push=7;
        }

        /// <summary>
        /// D1 takes the right operand (the shift count) and D0 the popped left operand, so the
        /// result is left &gt;&gt; right, logical.
        /// </summary>
        public static void shiftr()
        {
	opt_pop_d1();
    pop_d0();
EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LSR.L D1,D0\t\t;");
NorvaVan32Net.asm_code(C_LSR);
    NorvaVan32Net.flag_push=7;
        }
        
        /// <summary>
        /// Same operand order as shiftr: the left operand is shifted left by the count taken from
        /// the right operand.
        /// </summary>
        public static void shiftl()
       {
	opt_pop_d1();
    pop_d0();
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LSL.L D1,D0\t\t;");
NorvaVan32Net.asm_code(C_LSL);
    NorvaVan32Net.flag_push=7;
        }

        /// <summary>
        /// ADD pops the left operand from the stack itself, so the order does not matter.
        /// </summary>
        public static void add()
        {opt_pop_d0(0);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   ADD.L (A7)+,D0\t\t;");
NorvaVan32Net.asm_code(C_ADD);
    NorvaVan32Net.flag_push=7;
        }
        
        /// <summary>
        /// Left minus right. For "a - b", a is already on the stack and b is pending: D1 = b, D0 =
        /// a, and SUB D1,D0 gives a - b.
        /// </summary>
        public static void sub()
        {
	opt_pop_d1();
    pop_d0();
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   SUB.L D1,D0\t\t;");
NorvaVan32Net.asm_code(C_SUB);
    NorvaVan32Net.flag_push=7;
        }
        
        /// <summary>
        /// The multiply takes two instruction words, and the listing shows them as one line.
        /// </summary>
        public static void mul()
        {
	opt_pop_d0(0);
            EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MUL.L (A7)+,D0\t\t;");
NorvaVan32Net.asm_code(C_MULA);
NorvaVan32Net.asm_code(C_MULB);
    NorvaVan32Net.flag_push=7;
        }
 /// <summary>
 /// Both longs are pushed and passed to the library. The 8 bytes of arguments are released
 /// afterwards, and the quotient is taken as pending in D0.
 /// </summary>
 public static void div()
        {scrivi_push();
    call_lib("CALL_DIV", CALL_DIV);
    add_sp(8);
    NorvaVan32Net.flag_push=7;
        }
        
        /// <summary>
        /// Two 8-byte floats are passed on the stack. The 16 bytes are released after the call, and
        /// the result is taken as pending in D0:D1 (flag 22).
        /// </summary>
        public static void addf()
        {
	scrivi_push();
    call_lib("CALL_FADD", CALL_FADD);
    add_sp(16);
    NorvaVan32Net.flag_push=22;
        }

        public static void subf()
        {
	scrivi_push();
    call_lib("CALL_FSUB", CALL_FSUB);
    add_sp(16);
    NorvaVan32Net.flag_push=22;
        }
        
        public static void mulf()
        {
	scrivi_push();
    call_lib("CALL_FMUL", CALL_FMUL);
    add_sp(16);
    NorvaVan32Net.flag_push=22;
        }
        public static void divf()
        {
	scrivi_push();
    call_lib("CALL_FDIV", CALL_FDIV);
    add_sp(16);
    NorvaVan32Net.flag_push=22;
        }
        /// <summary>
        /// One-argument float functions release 8 bytes, a single float, and leave their result in
        /// D0:D1.
        /// </summary>
        public static void f_sqr()
        {
	scrivi_push();
    call_lib("CALL_FSQR", CALL_FSQR);
    add_sp(8);
    NorvaVan32Net.flag_push=22;
        }
        public static void f_sin()
        {
	scrivi_push();
    call_lib("CALL_FSIN", CALL_FSIN);
    add_sp(8);
    NorvaVan32Net.flag_push=22;
        }
        public static void f_cos()
        {
	scrivi_push();
    call_lib("CALL_FCOS", CALL_FCOS);
    add_sp(8);
    NorvaVan32Net.flag_push=22;
        }

        public static void f_tan()
        {scrivi_push();
    call_lib("CALL_FTAN", CALL_FTAN);
    add_sp(8);
    NorvaVan32Net.flag_push=22;
        }
        public static void f_asin()
        {scrivi_push();
    call_lib("CALL_FASIN", CALL_FASIN);
    add_sp(8);
    NorvaVan32Net.flag_push=22;
        }
        public static void f_acos()
        {
	scrivi_push();
    call_lib("CALL_FACOS", CALL_FACOS);
    add_sp(8);
    NorvaVan32Net.flag_push=22;
        }
        public static void f_atan()
        {
	scrivi_push();
    call_lib("CALL_FATAN", CALL_FATAN);
    add_sp(8);
    NorvaVan32Net.flag_push=22;
        }

        /// <summary>
        /// Changes the sign of a float in D0:D1 by flipping bit 31 of D0. D1 is untouched, and the
        /// result stays pending as flag 22.
        /// </summary>
        public static void negf()
        {
	opt_pop_f0();
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   EORI.L #80000000H,D0\t\t;");
NorvaVan32Net.asm_code(C_EORI);
NorvaVan32Net.asm_32(unchecked((int)0x80000000));
    NorvaVan32Net.flag_push=22;
        }
        
        /// <summary>
        /// Stores a float through the pointer held in the variable at ad. Without an index, D0 and
        /// D1 go to (A0) and (A0+4). With an index, error 12 is reported and counted, and one long
        /// store at A0 + D2*4 is emitted.
        /// </summary>
        public static void popf_punt(int ad, sbyte idx)
        {
    if (idx!=0)
    {scrivi_push();
    pop_d0();
    }
    else opt_pop_f0();
    ld_a0_mem(ad);
    if (idx!=0)
    {
	String errore=PxLinkerMessages.SetVerboseError(12, "popf_punt");
	BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;
	BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L D0,A0@(0,D2*4)\t\t;");
NorvaVan32Net.asm_code(C_MOVL_D0_A0);NorvaVan32Net.asm_16(0x2c00);}
    else 
    {	BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L D0,(A0)\t\t;");
NorvaVan32Net.asm_code(C_MOVL_D0_PA0);
	BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L D1,(A0+4)\t\t;");
NorvaVan32Net.asm_code(C_MOVL_D1_PA0D);NorvaVan32Net.asm_16(4);
    }
    NorvaVan32Net.flag_push=0;
        }
 /// <summary>
 /// Stores a byte through the pointer at ad, at (A0) or, with an index, at A0 + D2.
 /// </summary>
 public static void popb_punt(int ad, sbyte idx)
        {
    // With an index, the pending value is flushed to the stack and popped into D0. opt_pop_d0 is
    // not used on this path.
    if (idx!=0)
    {scrivi_push();
    pop_d0();
    }
    else   opt_pop_d0(0);
    ld_a0_mem(ad);
    if (idx!=0)
    {BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B D0,A0@(0,D2*1)\t\t;");
NorvaVan32Net.asm_code(C_MOVB_D0_A0);
NorvaVan32Net.asm_16(0x2800);
    }
    else 
      {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B D0,(A0)\t\t;");
NorvaVan32Net.asm_code(C_MOVB_D0_PA0);
}
    NorvaVan32Net.flag_push=0;
        }

        /// <summary>
        /// Word store through a pointer, with the index scaled by 2.
        /// </summary>
        public static void popw_punt(int ad, sbyte idx)
        {
    if (idx!=0)
    {scrivi_push();
    pop_d0();
    }
    else   opt_pop_d0(0);
    ld_a0_mem(ad);
    if (idx!=0)
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W D0,A0@(0,D2*2)\t\t;");
NorvaVan32Net.asm_code(C_MOVW_D0_A0);NorvaVan32Net.asm_16(0x2a00);
    }
    else
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W D0,(A0)\t\t;");
NorvaVan32Net.asm_code(C_MOVW_D0_PA0);}
    NorvaVan32Net.flag_push=0;
        }

        /// <summary>
        /// Long store through a pointer, with the index scaled by 4.
        /// </summary>
        public static void pop_punt(int ad, sbyte idx)
        {
    if (idx!=0)
    {scrivi_push();
    pop_d0();
    }
else
	opt_pop_d0(0);
    ld_a0_mem(ad);
    if (idx != 0)
    {	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L D0,A0@(0,D2*4)\t\t;");
NorvaVan32Net.asm_code(C_MOVL_D0_A0);NorvaVan32Net.asm_16(0x2c00);
    }
else
	{EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L D0,(A0)\t\t;");
NorvaVan32Net.asm_code(C_MOVL_D0_PA0);}
    NorvaVan32Net.flag_push=0;
        }
        
        /// <summary>
        /// Stores the pending value as a word into the array at ad, at index D2.
        /// </summary>
        public static void popw_vet(int ad)
        {opt_pop_d0(0);
    ldw_vet_d0(ad);
    NorvaVan32Net.flag_push=0;
        }

        /// <summary>
        /// Word array store at base plus D2*2; frame-relative bases are rejected with error 12.
        /// </summary>
        public static void ldw_vet_d0(int ad)
        {if (ad > START_VSTACK_CMP)
        {ad -= START_VSTACK;
	String errore=PxLinkerMessages.SetVerboseError(12, "ldw_vet_d0 VSTACK");
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}", errore);NorvaVan32Net.cerr++;return;}
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LEA #0{0:X}H,A0\t\t;", ad);
NorvaVan32Net.asm_code(C_LEA_A0);NorvaVan32Net.asm_32(ad);
 EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W D0,A0@(0,D2*2)\t\t;");
NorvaVan32Net.asm_code(C_MOVW_D0_A0);NorvaVan32Net.asm_16(0x2a00);
        }
 /// <summary>
 /// Stores the pending value as a long into the array at ad, at index D2.
 /// </summary>
 public static void pop_vet(int ad)
        {opt_pop_d0(0);
    ld_vet_d0(ad);
    NorvaVan32Net.flag_push=0;
        }
        
        /// <summary>
        /// Long array store at base plus D2*4; frame-relative bases are rejected with error 12.
        /// </summary>
        public static void ld_vet_d0(int ad)
        {if (ad > START_VSTACK_CMP)
        {ad -= START_VSTACK;
	String errore=PxLinkerMessages.SetVerboseError(12, "ld_vet_d0 VSTACK");
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}", errore);NorvaVan32Net.cerr++;return;}
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LEA #0{0:X}H,A0\t\t;", ad);
NorvaVan32Net.asm_code(C_LEA_A0);NorvaVan32Net.asm_32(ad);
 EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L D0,A0@(0,D2*4)\t\t;");
NorvaVan32Net.asm_code(C_MOVL_D0_A0);NorvaVan32Net.asm_16(0x2c00);
        }
        
        /// <summary>
        /// Stores a float into the array at ad, at index D2. The pending float is first flushed to
        /// the stack, so its two longs are popped one at a time.
        /// </summary>
        public static void popf_vet(int ad)
        {
	scrivi_push();
	if (ad > START_VSTACK_CMP)
        {ad -= START_VSTACK;
	String errore=PxLinkerMessages.SetVerboseError(12, "popf_vet VSTACK");
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** " + errore);NorvaVan32Net.cerr++;}
	else {
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LEA #0{0:X}H,A0\t\t;", ad);
NorvaVan32Net.asm_code(C_LEA_A0);NorvaVan32Net.asm_32(ad);
	    // Doubling D2 and then scaling it by 4 gives 8-byte elements. Index 3 becomes D2 = 6,
	    // which gives offset 24.
	    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LSL.L #1,D2\t\t;");
NorvaVan32Net.asm_code(C_LSL_D2_1);
    // The first pop gets the long that was on top, the D0 half, and stores it at offset 0 of the
    // element.
    pop_d0();
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L D0,A0@(0,D2*4)\t\t;");
NorvaVan32Net.asm_code(C_MOVL_D0_A0);NorvaVan32Net.asm_16(0x2c00);
    // The second pop gets the D1 half, which goes 4 bytes further on.
    pop_d0();
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L D0,A0@(4,D2*4)\t\t;");
NorvaVan32Net.asm_code(C_MOVL_D0_A0);NorvaVan32Net.asm_16(0x2c04);}
    NorvaVan32Net.flag_push=0;
        }
        
        /// <summary>
        /// Stores the pending value as a word. Flags 7-9 already have the right low word in D0, so
        /// they need no case. Flag 10 masks and flag 11 sign-extends, which changes bits 8-15 of a
        /// comparison byte.
        /// </summary>
        public static void popw_v(int ad)
        {if (NorvaVan32Net.flag_cv!=0)  scrivi_push();
    switch (NorvaVan32Net.flag_push)
    {
    case 0:pop_d0();break;
    case 1:ld_d0_mem(Cp.push_v1);break;
    case 2:ldw_d0_mem(Cp.push_v1);break;
    case 3:ldw_d0_mem(Cp.push_v1);break;
    case 4:ldbe_d0_mem(Cp.push_v1);break;
    case 5:ldb_d0_mem(Cp.push_v1,1);break;
    case 6:ld_d0_k(Cp.push_v1);break;
    case 10:andi_d0(255);break;
    case 11:extb_d0();break;
    case 12:case 13:case 21:case 22:case 23:
    {String errore=PxLinkerMessages.SetVerboseError(13, "popw_v",NorvaVan32Net.flag_push);
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;}break;
    }
    ldw_mem_d0(ad);
    NorvaVan32Net.flag_push=0;
        }
 /// <summary>
 /// Stores the low word of D0. Frame-relative addresses add OFF_W to reach the low-order half of
 /// the slot.
 /// </summary>
 public static void ldw_mem_d0(int ad)
        {
        if (ad > START_VSTACK_CMP)
        {
        ad=(ad - START_VSTACK + OFF_W);
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W D0,A6@({0})\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVW_D0_A6I);NorvaVan32Net.asm_16(ad);return;}
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W D0,({0:X}H)\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVW_D0_MEM);NorvaVan32Net.asm_32(ad);
        }

        /// <summary>
        /// Loads the pending operand fully into D0 as a 32-bit value and clears flag_push. Float
        /// forms report error 13.
        /// </summary>
        static void opt_pop_d0(sbyte cmp)
        {
    if (NorvaVan32Net.flag_cv!=0)  scrivi_push();
    switch (NorvaVan32Net.flag_push)
    {
    case 0:pop_d0();break;
    case 1:ld_d0_mem(Cp.push_v1);break;
    case 2:ldwe_d0_mem(Cp.push_v1);break;
    case 3:ldw_d0_mem(Cp.push_v1);break;
    case 4:ldbe_d0_mem(Cp.push_v1);break;
    case 5:ldb_d0_mem(Cp.push_v1,1);break;
    case 6:ld_d0_k(Cp.push_v1);break;
    // With cmp nonzero, a value already in D0 gets an explicit TST, because no instruction is
    // emitted that would set the flags for the branch that follows.
    case 7:if (cmp!=0)  test_d0();break;
    case 8:andi_d0(65535);break;
    case 9:extw_d0();break;
    case 10:andi_d0(255);break;
    case 11:extb_d0();break;
    // An address pending as flag 12 is loaded as a constant. ld_d0_k reports a frame-relative one
    // as error 12.
    case 12:ld_d0_k(Cp.push_v1);break;
    case 13:ld_d0_d1();break;
    case 21:case 22:case 23:
    String errore=PxLinkerMessages.SetVerboseError(13, "opt_pop_d0", NorvaVan32Net.flag_push);
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;break;
    }
    NorvaVan32Net.flag_push=0;
    
        }
 /// <summary>
 /// Loads a byte variable directly into the accumulator D7. The upper bits are not cleared; the PLC
 /// helpers use only bit 0.
 /// </summary>
 public static void ldbv_plc(int ad)
        {
        if (ad > START_VSTACK_CMP)
        {ad=(ad - START_VSTACK + OFF_B);
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B A6@({0}),D7\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVB_A6I_D7);NorvaVan32Net.asm_16(ad);}
        else
        {
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B ({0:X}H),D7\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVB_MEM_D7);NorvaVan32Net.asm_32(ad);}
        }
        /// <summary>
        /// Emits a logical right shift of D0 by an immediate from 1 to 8. Zero emits nothing, and
        /// counts above 8 report error 12.
        /// </summary>
        public static void shiftr_d0(sbyte b)
        {if (b > 8)
        {
		String errore=PxLinkerMessages.SetVerboseError(12, "shift_d0>8");
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** " + errore);NorvaVan32Net.cerr++;
    }
    else if (b != 0)
    {if (b == 8) b = 0;
		// A count of 8 is encoded as 0 in the 3-bit field, so the listing also shows #0.
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LSR.L #{0},D0\t\t;", b);
// The count is added in units of 512, which places it in bits 9-11 of the opcode. Example: 3 adds
// 1536.
NorvaVan32Net.asm_code(C_LSRI + b * 512);
    }
        }
        /// <summary>
        /// Shifts the accumulator right by 1-7 bits. Zero emits nothing. Larger counts build the
        /// error text, increment cerr and emit no instruction.
        /// </summary>
        public static void shr_plc(int b)
{
if (b > 7)
    {
	PxLinkerMessages.SetVerboseError(12, "shift_d7>7");
	NorvaVan32Net.cerr++;}
else if (b != 0)
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LSR.L #{0},D7\t\t;", b);
NorvaVan32Net.asm_code(C_LSRI_D7 + b * 512);}
}
/// <summary>
/// Copies D1 to D0 for a value pending in D1 (flag 13).
/// </summary>
static void ld_d0_d1()
{
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L D1,D0\t\t;");
NorvaVan32Net.asm_code(C_MOV_D1_D0);
}

        /// <summary>
        /// Sets the condition codes from the full 32-bit D0.
        /// </summary>
        static void test_d0()
        {
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   TST.L D0\t\t;");
NorvaVan32Net.asm_code(C_TST_D0);
        }
        /// <summary>
        /// Stores a float from D0:D1, with D0 at ad and D1 at ad+4.
        /// </summary>
        static void ld_mem_f0(Int32 ad)
        {
    ld_mem_d0(ad);
    ld_mem_d1(ad+4);
        }
        
        /// <summary>
        /// Adds 1 to D0 with ADDQ.
        /// </summary>
        public static void inc_d0()
        {
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   ADDQ.L #1,D0\t\t;");
NorvaVan32Net.asm_code(C_INC_D0);
        }
        
        /// <summary>
        /// Subtracts 1 from D0 with SUBQ; the timers use it for counting down.
        /// </summary>
        public static void dec_d0()
        {
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   SUBQ.L #1,D0\t\t;");
NorvaVan32Net.asm_code(C_DEC_D0);
        }
        
        /// <summary>
        /// Stores all 32 bits of D0 to a variable, frame-relative or absolute.
        /// </summary>
        public static void ld_mem_d0(int ad)
        {
    if (ad > START_VSTACK_CMP)
    {ad -= START_VSTACK;
EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L D0,A6@({0})\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVL_D0_A6I);NorvaVan32Net.asm_16(ad);
    }
    else
{
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L D0,({0:X}H)\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVL_D0_MEM);NorvaVan32Net.asm_32(ad);}
        }
        
        /// <summary>
        /// Stores all 32 bits of D1.
        /// </summary>
        static void ld_mem_d1(int ad)
        {
    if (ad > START_VSTACK_CMP)
    {ad -= START_VSTACK;
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L D1,A6@({0})\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVL_D1_A6I);NorvaVan32Net.asm_16(ad);
    }
    else
    {
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L D1,({0:X}H)\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVL_D1_MEM);NorvaVan32Net.asm_32(ad);}
        }
        
        /// <summary>
        /// Loads the pending float into D0:D1 and clears flag_push. Any non-float flag reports
        /// error 13.
        /// </summary>
        static void opt_pop_f0()
        {
    if (NorvaVan32Net.flag_cv!=0)  scrivi_push();
    switch (NorvaVan32Net.flag_push)
    {
    // From the stack, D0 is popped first, matching the order scrivi_push leaves the two halves in.
    case 0:pop_d0();pop_d1();break;
    // A float constant has its halves in push_v1 (D0) and push_v2 (D1).
    case 21:ld_d0_k(Cp.push_v1);ld_d1_k(Cp.push_v2);break;
    case 23:ld_d0_mem(Cp.push_v1);ld_d1_mem(Cp.push_v1+4);break;
    // Flag 22 means the float is already in D0:D1.
    case 22:break;
    default:
	String errore=PxLinkerMessages.SetVerboseError(13, "pop_vf",NorvaVan32Net.flag_push);
		BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** " + errore);NorvaVan32Net.cerr++;break;
    }
    NorvaVan32Net.flag_push=0;
        }

        /// <summary>
        /// Loads all 32 bits of a variable into D1.
        /// </summary>
        static void ld_d1_mem(int ad)
        {
        if (ad > START_VSTACK_CMP)
        {ad -= START_VSTACK;
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L A6@({0}),D1\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVL_A6I_D1);NorvaVan32Net.asm_16(ad);
        }
        else
        {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L ({0:X}H),D1\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVL_MEM_D1);NorvaVan32Net.asm_32(ad);}
        }

        /// <summary>
        /// Loads all 32 bits of a variable into D0.
        /// </summary>
        public static void ld_d0_mem(int ad)
        {
    if (ad > START_VSTACK_CMP)
    {ad -= START_VSTACK;
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L A6@({0}),D0\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVL_A6I_D0);NorvaVan32Net.asm_16(ad);
    }
    else
        {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L ({0:X}H),D0\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVL_MEM_D0);NorvaVan32Net.asm_32(ad);}
        }
        
        /// <summary>
        /// Loads a constant into D1. Values from -128 to 127 use MOVEQ, with the low byte added
        /// into the opcode; the processor sign-extends it. Any other value uses MOVE.L with a
        /// 32-bit operand.
        /// </summary>
        static void ld_d1_k(int push_v1)
        {
    if ((push_v1 > 127) || (push_v1 < -128))
    { EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L #{0},D1\t\t;", push_v1);
NorvaVan32Net.asm_code(C_MOV_K_D1);NorvaVan32Net.asm_32(push_v1);}
    else
        {
    // Example: -5 gives 251 (0xFB), which is both added to the opcode and shown as #251 in the
    // listing.
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVEQ.L #{0},D1\t\t;", (push_v1 & 0xff));
NorvaVan32Net.asm_code(C_MOVQ_K_D1 + (push_v1 & 0xff));
    }
        }
        
        /// <summary>
        /// Pops the top long into D0.
        /// </summary>
        public static void pop_d0()
        {
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L (A7)+,D0\t\t;");
NorvaVan32Net.asm_code(C_POP_D0);
        }


        /// <summary>
        /// Pops the top long into D1.
        /// </summary>
        static void pop_d1()
        {
   EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L (A7)+,D1\t\t;");
NorvaVan32Net.asm_code(C_POP_D1);

        }
        /// <summary>
        /// Pops the top long into D2.
        /// </summary>
        static void  pop_d2()
        {
   BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L (A7)+,D2\t\t;");
NorvaVan32Net.asm_code(C_POP_D2);

        }
        /// <summary>
        /// Copies D0 to D2.
        /// </summary>
        static void ld_d2_d0()
        {
   BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L D0,D2\t\t;");
NorvaVan32Net.asm_code(C_MOV_D0_D2);
        }

        /// <summary>
        /// Loads an unsigned byte into D2, cleared first so it is zero-extended.
        /// </summary>
        static void ldb_d2_mem(int ad)
        {
BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   CLR.L D2\t\t;");
NorvaVan32Net.asm_code(C_CLR_D2);
    if (ad > START_VSTACK_CMP)
    {ad = ad - START_VSTACK + OFF_B;
BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B A6@({0}),D2\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVB_A6I_D2);NorvaVan32Net.asm_16(ad);return;}
    BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B ({0:X}H),D2\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVB_MEM_D2);NorvaVan32Net.asm_32(ad);
        }
        /// <summary>
        /// Loads a constant into D2, with the same MOVEQ/MOVE.L choice as ld_d1_k.
        /// </summary>
        static void ld_d2_k(int push_v1)
        {
    if ((push_v1 > 127) || (push_v1 < -128))
    {BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L #{0},D2\t\t;",  push_v1);
NorvaVan32Net.asm_code(C_MOV_K_D2);NorvaVan32Net.asm_32(push_v1);}
    else
 {BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVEQ.L #{0},D2\t\t;", (push_v1 & 0xff));
NorvaVan32Net.asm_code(C_MOVQ_K_D2 + (push_v1 & 0xff));}
        }

        /// <summary>
        /// Loads a long variable into D2.
        /// </summary>
        static void ld_d2_mem(int ad)
        {
    if (ad > START_VSTACK_CMP)
    {ad -= START_VSTACK;
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L A6@({0}),D2\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVL_A6I_D2);NorvaVan32Net.asm_16(ad);
    }
    else
        {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L ({0:X}H),D2\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVL_MEM_D2);NorvaVan32Net.asm_32(ad);}
        }

	/// <summary>
	/// Loads an unsigned word into D2, cleared first so it is zero-extended.
	/// </summary>
	static void ldw_d2_mem(int ad)
        {
BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   CLR.L D2\t\t;");
NorvaVan32Net.asm_code(C_CLR_D2);
    if (ad > START_VSTACK_CMP)
    {
        ad = (ad - START_VSTACK + OFF_W);
BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W A6@({0}),D2\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVW_A6I_D2);NorvaVan32Net.asm_16(ad);return;}
 BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W ({0:X}H),D2\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVW_MEM_D2);NorvaVan32Net.asm_32(ad);}
        
        /// <summary>
        /// Loads a long through the pointer held at ad, at (A0) or at A0 + D2*4. Any earlier
        /// pending operand is flushed first so D0 is free, and the result is left pending in D0.
        /// </summary>
        public static void push_punt(int ad, sbyte idx)
        {
    scrivi_push();
    ld_a0_mem(ad);
    if (idx!=0)
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L A0@(0,D2*4),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVL_A0_D0);NorvaVan32Net.asm_16(0x2c00);}
    else
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L (A0),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVL_PA0_D0);}
    NorvaVan32Net.flag_push=7;
        }
        
        /// <summary>
        /// Word load through a pointer, zero-extended by clearing D0 before the MOVE.W.
        /// </summary>
        public static void pushw_punt(int ad, sbyte idx)
        {
	scrivi_push();
    clear_d0();
    ld_a0_mem(ad);
    if (idx!=0)
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W A0@(0,D2*2),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVW_A0_D0);NorvaVan32Net.asm_16(0x2a00);}
    else
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W (A0),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVW_PA0_D0);}
    NorvaVan32Net.flag_push=7;
        }
        
        /// <summary>
        /// Byte load through a pointer, zero-extended by clearing D0 first.
        /// </summary>
        public static void pushb_punt(int ad, sbyte idx)
        {
	scrivi_push();
    clear_d0();
    ld_a0_mem(ad);
    if (idx!=0)
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B A0@(0,D2*1),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVB_A0_D0);NorvaVan32Net.asm_16(0x2800);}
    else
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B (A0),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVB_PA0_D0);}
    NorvaVan32Net.flag_push=7;
        }
        
        /// <summary>
        /// Byte load through a pointer, sign-extended with EXTB.L after the load.
        /// </summary>
        public static void pushbe_punt(int ad, sbyte idx)
        {
	scrivi_push();
    ld_a0_mem(ad);
    if (idx!=0)
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B A0@(0,D2*1),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVB_A0_D0);NorvaVan32Net.asm_16(0x2800);}
    else
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B (A0),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVB_PA0_D0);
    }
    extb_d0();
    NorvaVan32Net.flag_push=7;
        }
        
        /// <summary>
        /// Word load through a pointer, sign-extended with EXT.L.
        /// </summary>
        public static void pushwe_punt(int ad, sbyte idx)
        {
	scrivi_push();
    ld_a0_mem(ad);
    if (idx!=0)
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W A0@(0,D2*2),D0\t\t;");
    NorvaVan32Net.asm_code(C_MOVW_A0_D0);NorvaVan32Net.asm_16(0x2a00);}
    else
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W (A0),D0\t\t;");
    NorvaVan32Net.asm_code(C_MOVW_PA0_D0);}
    extw_d0();
    NorvaVan32Net.flag_push=7;
        }
        
        /// <summary>
        /// Signed byte element of the array at absolute address ad. It uses A0 + D2 with an index,
        /// or (A0) without one. A frame-relative base reports error 12 and loads nothing into D0
        /// before the extension.
        /// </summary>
        public static void pushbe_vet(int ad, sbyte idx)
        {
	scrivi_push();
    if (ad > START_VSTACK_CMP)
    {ad -= START_VSTACK;
        	String errore=PxLinkerMessages.SetVerboseError(12, "pushbe_vet VSTACK");
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;
    }
    else {
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LEA #0{0:X}H,A0\t\t;", ad);
NorvaVan32Net.asm_code(C_LEA_A0);NorvaVan32Net.asm_32(ad);
    if (idx!=0)
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B A0@(0,D2*1),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVB_A0_D0);NorvaVan32Net.asm_16(0x2800);}
    else
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B (A0),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVB_PA0_D0);}
    }
    extb_d0();
    NorvaVan32Net.flag_push=7;
        }
        
        /// <summary>
        /// Unsigned byte array element, zero-extended by clearing D0 before any load.
        /// </summary>
        public static void pushb_vet(int ad, sbyte idx)
        {
	scrivi_push();
    clear_d0();
    if (ad > START_VSTACK_CMP)
    {ad -= START_VSTACK;
	String errore=PxLinkerMessages.SetVerboseError(12, "pushb_vet VSTACK");
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;
    }
    else
    {	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LEA #0{0:X}H,A0\t\t;", ad);
NorvaVan32Net.asm_code(C_LEA_A0);NorvaVan32Net.asm_32(ad);
    if (idx!=0)
    {	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B A0@(0,D2*1),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVB_A0_D0);NorvaVan32Net.asm_16(0x2800);}
    else
    {	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B (A0),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVB_PA0_D0);}
    }
    NorvaVan32Net.flag_push=7;
        }
        
        /// <summary>
        /// Adds the array base address to D1 and leaves the sum pending in D1 as flag 13.
        /// </summary>
        public static void push_pvet(int ad)
        {scrivi_push();
    if (ad > START_VSTACK_CMP)
    {ad -= START_VSTACK;
	String errore=PxLinkerMessages.SetVerboseError(12, "push_pvet VSTACK");
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;}
EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t, "\r\n   ADD.L #0{0:X},D1\t\t;", ad);
NorvaVan32Net.asm_code(C_ADDI_D1);NorvaVan32Net.asm_32(ad);NorvaVan32Net.flag_push=13;
        }

        /// <summary>
        /// Unsigned word array element at A0 + D2*2, zero-extended.
        /// </summary>
        public static void pushw_vet(int ad, sbyte idx)
        {
	scrivi_push();
    clear_d0();
    if (ad > START_VSTACK_CMP)
    {ad -= START_VSTACK;
	String errore=PxLinkerMessages.SetVerboseError(12, "pushw_vet VSTACK");
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;
    }
    else
    {	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LEA #0{0:X}H,A0\t\t;", ad);
NorvaVan32Net.asm_code(C_LEA_A0);NorvaVan32Net.asm_32(ad);
    if (idx!=0)
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W A0@(0,D2*2),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVW_A0_D0);NorvaVan32Net.asm_16(0x2a00);}
    else
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W (A0),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVW_PA0_D0);}
    }
    NorvaVan32Net.flag_push=7;
        }
        
        /// <summary>
        /// Signed word array element at A0 + D2*2, sign-extended with EXT.L.
        /// </summary>
        public static void pushwe_vet(int ad, sbyte idx)
        {
	scrivi_push();
    if (ad > START_VSTACK_CMP)
    {ad -= START_VSTACK;
	String errore=PxLinkerMessages.SetVerboseError(12, "pushwe_vet VSTACK");
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;
    }
    else {
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LEA #0{0:X}H,A0\t\t;", ad);
NorvaVan32Net.asm_code(C_LEA_A0);NorvaVan32Net.asm_32(ad);
    if (idx!=0)
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W A0@(0,D2*2),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVW_A0_D0);NorvaVan32Net.asm_16(0x2a00);}
    else
	{EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W (A0),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVW_PA0_D0);}
    }
    extw_d0();
    NorvaVan32Net.flag_push=7;
        }
        
        /// <summary>
        /// Long array element at A0 + D2*4, left pending in D0.
        /// </summary>
        public static void push_vet(int ad, sbyte idx)
        {
	scrivi_push();
    if (ad > START_VSTACK_CMP)
    {ad -= START_VSTACK;
	String errore=PxLinkerMessages.SetVerboseError(12, "push_vet VSTACK;");
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;
    }
    else {
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LEA #0{0:X}H,A0\t\t;", ad);
NorvaVan32Net.asm_code(C_LEA_A0);NorvaVan32Net.asm_32(ad);
    if (idx!=0)
        {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L A0@(0,D2*4),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVL_A0_D0);NorvaVan32Net.asm_16(0x2c00);}
    else
	{EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L (A0),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVL_PA0_D0);}
    }
    NorvaVan32Net.flag_push=7;
        }
        
        /// <summary>
        /// Float array element loaded into D0:D1. As in popf_vet, D2 is doubled so that the *4
        /// scale steps 8 bytes per element. Without an index, error 12 is reported and only D0 is
        /// loaded.
        /// </summary>
        public static void pushf_vet(int ad, sbyte idx)
        {
	scrivi_push();
    if (ad > START_VSTACK_CMP)
    {ad -= START_VSTACK;
	String errore=PxLinkerMessages.SetVerboseError(12, "pushf_vet VSTACK");
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;
    }
    else {
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LEA #0{0:X}H,A0\t\t;", ad);
NorvaVan32Net.asm_code(C_LEA_A0);NorvaVan32Net.asm_32(ad);
    if (idx!=0)
    {	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LSL.L #1,D2\t\t;");
NorvaVan32Net.asm_code(C_LSL_D2_1);
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L A0@(0,D2*4),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVL_A0_D0);NorvaVan32Net.asm_16(0x2c00);
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L A0@(4,D2*4),D1\t\t;");
NorvaVan32Net.asm_code(C_MOVL_A0_D1);NorvaVan32Net.asm_16(0x2c04);}
    else
    {	String errore=PxLinkerMessages.SetVerboseError(12, "pushf_vet idx=0;");
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L (A0),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVL_PA0_D0);}
    }
    NorvaVan32Net.flag_push=22;
        }
        
        /// <summary>
        /// Float load through the pointer at ad: D0 from (A0) and D1 from (A0+4). With an index,
        /// error 12 is reported and only D0 is loaded.
        /// </summary>
        public static void pushf_punt(int ad, sbyte idx)
        {
	scrivi_push();
    ld_a0_mem(ad);
    if (idx != 0)
    {	String errore=PxLinkerMessages.SetVerboseError(12, "pushf_punt");
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}", errore);NorvaVan32Net.cerr++;
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L A0@(0,D2*4),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVL_A0_D0);NorvaVan32Net.asm_16(0x2c00);}
    else
    {	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L (A0),D0\t\t;");
NorvaVan32Net.asm_code(C_MOVL_PA0_D0);
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L (A0+4),D1\t\t;");
NorvaVan32Net.asm_code(C_MOVL_PA0D_D1);NorvaVan32Net.asm_16(4);}
    NorvaVan32Net.flag_push=22;
        }
        /// <summary>
        /// Loads the pointer stored in the variable at ad into A0, for the *_punt helpers.
        /// </summary>
        static void ld_a0_mem(int ad)
        {
        if (ad > START_VSTACK_CMP)
        {ad -= START_VSTACK;
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L A6@({0}),A0\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVL_A6I_A0);NorvaVan32Net.asm_16(ad);}
        else
        {	BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L (0{0:X}H),A0\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVL_MEM_A0);NorvaVan32Net.asm_32(ad);}
        }
        
        /// <summary>
        /// Loads a signed word into D2 and sign-extends it.
        /// </summary>
        static void ldwe_d2_mem(int ad)
        {
        if (ad > START_VSTACK_CMP)
        {ad = (ad - START_VSTACK + OFF_W);
	BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W A6@({0}),D2\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVW_A6I_D2);NorvaVan32Net.asm_16(ad);}
        else
        {	BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.W ({0:X}H),D2\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVW_MEM_D2);NorvaVan32Net.asm_32(ad);}
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   EXT.L D2\t\t;");
NorvaVan32Net.asm_code(C_EXTL_D2);
        }
        /// <summary>
        /// Loads a signed byte into D2 and sign-extends it.
        /// </summary>
        static void ldbe_d2_mem(int ad)
        {
        if (ad > START_VSTACK_CMP)
        {
        	ad = ad - START_VSTACK + OFF_B;
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B A6@({0}),D2\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVB_A6I_D2);NorvaVan32Net.asm_16(ad);}
        else
        {
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B ({0:X}H),D2\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVB_MEM_D2);NorvaVan32Net.asm_32(ad);}
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   EXTB.L D2\t\t;");
NorvaVan32Net.asm_code(C_EXTBL_D2);
        }
        
        /// <summary>
        /// Library call with the same three-part split of ad as pop_can, but without the address
        /// and count. It releases the 12 bytes of its three arguments.
        /// </summary>
        public static void push_can(int ad)
        {push_k((ad>>8)&255);push_k((ad>>16)&65535);push_k(ad&255);
    call_lib("CALL_pxco_readobj", CALL_pxco_readobj);
    add_sp(12);
}

        /// <summary>
        /// Byte overload with the same behaviour as the sbyte shiftr_d0. push_bit and push_bitn
        /// call it through their (byte) cast.
        /// </summary>
        public static void shiftr_d0(Byte b)
        {if (b > 8)
        {
		String errore=PxLinkerMessages.SetVerboseError(12, "shift_d0>8;");
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;
    }
    else if (b != 0)
    {	if (b == 8) b = 0;
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LSR.L #{0},D0\t\t;", b);
NorvaVan32Net.asm_code(C_LSRI + b * 512);
    }
        }
        
        /// <summary>
        /// Signed byte variable, pushed as a sign-extended long (flag 4).
        /// </summary>
        static void pushbe_v(int ad)
        {
    ldbe_d0_mem(ad);
    push_d0();
        }

        /// <summary>
        /// Requests a long-to-float conversion of the pending value. A pending float-to-long
        /// request cancels it instead, so two opposite conversions produce no code.
        /// </summary>
        public static void cv_ltof()
        {if (NorvaVan32Net.flag_cv==2) NorvaVan32Net.flag_cv=0;
    else NorvaVan32Net.flag_cv=1;
        }

        /// <summary>
        /// Unsigned byte variable, pushed zero-extended (flag 5).
        /// </summary>
        static void pushb_v(int ad)
        {
    ldb_d0_mem(ad,1);
    push_d0();
        }

        /// <summary>
        /// Pushes a 32-bit immediate. The listing shows it in decimal.
        /// </summary>
        static void push_k(int k)
        {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L #{0},-(A7)\t\t;", k);
NorvaVan32Net.asm_code(C_PUSH_K);NorvaVan32Net.asm_32(k);
        }

        /// <summary>
        /// Stores the low byte of constant k to an absolute address, through D0. Frame-relative
        /// targets report error 12 after D0 has been loaded.
        /// </summary>
        public static void ldb_mem_k(int ad, int k)
        {
	ld_d0_k(k);
    if (ad > START_VSTACK_CMP)
    {ad =ad - START_VSTACK + OFF_B;
	String errore=PxLinkerMessages.SetVerboseError(12, "ldb_mem_k VSTACK");
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;}
    else{EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.B D0,({0:X}H)\t\t;", ad);
NorvaVan32Net.asm_code(C_MOVB_D0_MEM);NorvaVan32Net.asm_32(ad);}
        }
        
        /// <summary>
        /// Read-modify-write: ORs the zero-extended byte at ad into D0 and stores the low byte
        /// back. D0 keeps the combined value.
        /// </summary>
        public static void orb_mem_d0(int ad)
        {ldb_d1_mem(ad);
EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   OR.L D1,D0\t\t;");
NorvaVan32Net.asm_code(C_OR_D1_D0);
    ldb_mem_d0(ad);
}

        /// <summary>
        /// Word version of orb_mem_d0, using a zero-extended word read and a word store.
        /// </summary>
        public static void orw_mem_d0(int ad)
        {ldw_d1_mem(ad);
EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   OR.L D1,D0\t\t;");
NorvaVan32Net.asm_code(C_OR_D1_D0);
	    ldw_mem_d0(ad);
}
        
        /// <summary>
        /// ANDs the byte at ad with D0 and stores the result back to ad.
        /// </summary>
        public static void andb_mem_d0(int ad)
        {
	ldb_d1_mem(ad);
EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   AND.B D1,D0\t\t;");
NorvaVan32Net.asm_code(C_AND_D1_D0);
    ldb_mem_d0(ad);
        }

        /// <summary>
        /// Word AND-in-place, following the same load, AND and store sequence.
        /// </summary>
        public static void andw_mem_d0(int ad)
        {
	ldw_d1_mem(ad);
EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   AND.W D1,D0\t\t;");
NorvaVan32Net.asm_code(C_AND_D1_D0);
    ldw_mem_d0(ad);
        }
        
        /// <summary>
        /// ANDs D0 directly into a long at an absolute address, with no register round-trip.
        /// Frame-relative targets report error 12.
        /// </summary>
        public static void andl_mem_d0(int ad)
        {
    if (ad > START_VSTACK_CMP)
    {ad -= START_VSTACK;
	String errore=PxLinkerMessages.SetVerboseError(12, "andl_mem_d0 VSTACK");
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;}
    else {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   AND.L D0,({0:X}H)\t\t;", ad);
NorvaVan32Net.asm_code(C_ANDL_D0_MEM);NorvaVan32Net.asm_32(ad);}
        }
        
        /// <summary>
        /// ORs D0 directly into a long at an absolute address. Frame-relative targets report error
        /// 12.
        /// </summary>
        public static void orl_mem_d0(int ad)
        {
    if (ad > START_VSTACK_CMP)
    {ad -= START_VSTACK;
        	String errore=PxLinkerMessages.SetVerboseError(12, "orl_mem_d0 VSTACK");
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;}
    else 
	{	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   OR.L D0,({0:X}H)\t\t;", ad);
NorvaVan32Net.asm_code(C_ORL_D0_MEM);NorvaVan32Net.asm_32(ad);}
        }

        /// <summary>
        /// Loads a constant into D0. A value above START_VSTACK_CMP is taken to be a frame-relative
        /// address rather than a number: it reports error 12 and emits nothing.
        /// </summary>
        public static void ld_d0_k(int push_v1)
        {
    if (push_v1 > START_VSTACK_CMP)
    {push_v1 -= START_VSTACK;
		String errore=PxLinkerMessages.SetVerboseError(12, "ld_d0_k VSTACK;");
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;
    }
    else
    if ((push_v1 > 127) || (push_v1 < -128))
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L #{0},D0\t\t;", push_v1);
NorvaVan32Net.asm_code(C_MOV_K_D0);NorvaVan32Net.asm_32(push_v1);}
    else
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVEQ.L #{0},D0\t\t;",(push_v1 & 0xff));
NorvaVan32Net.asm_code(C_MOVQ_K_D0 + (push_v1 & 0xff));}
        }
        
        /// <summary>
        /// Same encoding as ld_d0_k but without the START_VSTACK_CMP check, so every value is
        /// emitted as a constant.
        /// </summary>
        public static void ld_d0_k_bit(int push_v1)
        {
    if ((push_v1 > 127) || (push_v1 < -128))
    {
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L #{0},D0\t\t;", push_v1);
NorvaVan32Net.asm_code(C_MOV_K_D0);NorvaVan32Net.asm_32(push_v1);}
    else
    {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVEQ.L #{0},D0\t\t;", (push_v1 & 0xff));
NorvaVan32Net.asm_code(C_MOVQ_K_D0 + (push_v1 & 0xff));}
        }
        
        /// <summary>
        /// SEQ sets the low byte of D0 to 0xFF when the Z flag is set and to 0x00 otherwise. Flag
        /// 11 marks that byte for sign extension to -1 or 0.
        /// </summary>
        public static void cmp_eq()
        {
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   SEQ D0\t\t;");
NorvaVan32Net.asm_code(C_SEQ_D0);
    NorvaVan32Net.flag_push=11;
        }
        public static void cmp_ne()
        {
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   SNE D0\t\t;");
NorvaVan32Net.asm_code(C_SNE_D0);
    NorvaVan32Net.flag_push=11;
        }
        public static void cmp_lt()
        {
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   SLT D0\t\t;");
NorvaVan32Net.asm_code(C_SLT_D0);
    NorvaVan32Net.flag_push=11;
        }

        /// <summary>
        /// Sets the flags from left minus right: D1 is the right operand and D0 the popped left
        /// one. It is followed by a cmp_* or jump_* helper, and flag_push is left at 0 by
        /// opt_pop_d1.
        /// </summary>
        public static void cmp_stack()
        {
	opt_pop_d1();
    pop_d0();
EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   CMP.L D1,D0\t\t;");
NorvaVan32Net.asm_code(C_CMP);
        }
        
        /// <summary>
        /// Logical OR of two truth values. The OR sets Z only when both are zero, so SNE gives -1
        /// or 0.
        /// </summary>
        public static void or_stack()
        {
	opt_pop_d1();
    pop_d0();
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   OR.L D1,D0\t\t;");
NorvaVan32Net.asm_code(C_OR_D1_D0);
    cmp_ne();
        }
        /// <summary>
        /// Logical NOT. opt_pop_d0(1) makes sure the flags reflect the operand, so SEQ gives -1
        /// exactly when it is zero.
        /// </summary>
        public static void not_stack()
        {
	opt_pop_d0(1);
    cmp_eq();
        }
        /// <summary>
        /// Logical AND. Each operand is reduced to 0x00/0xFF with SNE: the right one is kept in D1,
        /// and the left one's pop sets the flags for the second SNE. The final SNE tests the AND of
        /// the two bytes.
        /// </summary>
        public static void and_stack()
        {
	opt_pop_d0(1);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   SNE D0\t\t;");
NorvaVan32Net.asm_code(C_SNE_D0);
    ld_d1_d0();
    pop_d0();
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   SNE D0\t\t;");
NorvaVan32Net.asm_code(C_SNE_D0);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   AND.L D1,D0\t\t;");
NorvaVan32Net.asm_code(C_AND_D1_D0);
    cmp_ne();
        }
        /// <summary>
        /// Unconditional jump with a 32-bit zero placeholder. The jp record gives pc - 4, the
        /// address of that placeholder, together with the target label.
        /// </summary>
        public static void jump(String label)
        {
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   JMP.L {0}\t\t;", label);
NorvaVan32Net.asm_code(C_JMPL);
    NorvaVan32Net.asm_32(0);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.jp,"{0} JMP {1}\r\n", (NorvaVan32Net.pc - 4), label);
        }
        /// <summary>
        /// Branches when the pending value is nonzero. opt_pop_d0(1) sets the flags, and the jp
        /// record points at the 16-bit displacement just written (pc - 2).
        /// </summary>
        public static void jump_v(String label)
        {opt_pop_d0(1);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   BNE.W {0}\t\t;", label);
NorvaVan32Net.asm_code(C_BNEW);NorvaVan32Net.asm_16(0);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.jp,"{0} BR {1}\r\n", (NorvaVan32Net.pc - 2), label);
        }
        /// <summary>
        /// Branches when the pending value is zero, with the same flag setup and displacement
        /// record as jump_v.
        /// </summary>
        public static void jump_f(String label)
        {
	opt_pop_d0(1);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   BEQ.W {0}\t\t;", label);
NorvaVan32Net.asm_code(C_BEQW);NorvaVan32Net.asm_16(0);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.jp,"{0} BR {1}\r\n", (NorvaVan32Net.pc - 2), label);
        }
        /// <summary>
        /// Conditional jump only for a pending comparison byte (flag 11). Any other form reports
        /// error 13 and emits no branch.
        /// </summary>
        public static void jumpf_v(String label)
        {
    if (NorvaVan32Net.flag_push==11) {jump_v(label);return;}
	String errore=PxLinkerMessages.SetVerboseError(13, "jump_f float {0};", NorvaVan32Net.flag_push);
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;
        }
    /// <summary>
    /// Zero-branch counterpart of jumpf_v, also limited to flag 11.
    /// </summary>
    public static void jumpf_f(String label)
        {
    if (NorvaVan32Net.flag_push==11) {jump_f(label);return;}
	String errore=PxLinkerMessages.SetVerboseError(13, "jump_f float", NorvaVan32Net.flag_push);
	EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n**** {0}",errore);NorvaVan32Net.cerr++;
        }

        /// <summary>
        /// The jump_eq..jump_ge helpers branch on flags that are already set, usually by cmp_stack
        /// or cmp_stackf, without touching flag_push.
        /// </summary>
        public static void jump_eq(String label)
        {
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   BEQ.W {0}\t\t;", label);
NorvaVan32Net.asm_code(C_BEQW);NorvaVan32Net.asm_16(0);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.jp,"{0} BR {1}\r\n", (NorvaVan32Net.pc - 2), label);
        }
        public static void jump_ne(String label)
        {
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   BNE.W {0}\t\t;", label);
NorvaVan32Net.asm_code(C_BNEW);NorvaVan32Net.asm_16(0);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.jp,"{0} BR {1}\r\n", (NorvaVan32Net.pc - 2), label);
        }
        public static void jump_lt(String label)
        {
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   BLT.W {0}\t\t;", label);
NorvaVan32Net.asm_code(C_BLTW);NorvaVan32Net.asm_16(0);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.jp,"{0} BR {1}\r\n", (NorvaVan32Net.pc - 2), label);
        }
        public static void jump_le(String label)
        {
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   BLE.W {0}\t\t;", label);
NorvaVan32Net.asm_code(C_BLEW);NorvaVan32Net.asm_16(0);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.jp,"{0} BR {1}\r\n", (NorvaVan32Net.pc - 2), label);
        }

        public static void jump_gt(String label)
        {
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   BGT.W {0}\t\t;", label);
NorvaVan32Net.asm_code(C_BGTW);NorvaVan32Net.asm_16(0);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.jp,"{0} BR {1}\r\n", (NorvaVan32Net.pc - 2), label);
        }


        public static void jump_ge(String label)
        {
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   BGE.W {0}\t\t;", label);
NorvaVan32Net.asm_code(C_BGEW);NorvaVan32Net.asm_16(0);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.jp,"{0} BR {1}\r\n", (NorvaVan32Net.pc - 2), label);
        }

        /// <summary>
        /// The cmp_le/gt/ge helpers turn the current flags into a 0x00/0xFF byte in D0, like
        /// cmp_eq.
        /// </summary>
        public static void cmp_le()
        {
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   SLE D0\t\t;");
NorvaVan32Net.asm_code(C_SLE_D0);
    NorvaVan32Net.flag_push=11;
        }
        public static void cmp_gt()
        {
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   SGT D0\t\t;");
NorvaVan32Net.asm_code(C_SGT_D0);
    NorvaVan32Net.flag_push=11;
        }
        public static void cmp_ge()
        {
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   SGE D0\t\t;");
NorvaVan32Net.asm_code(C_SGE_D0);
    NorvaVan32Net.flag_push=11;
        }
        /// <summary>
        /// Float comparison through the library: both 8-byte operands are released (16 bytes), and
        /// D0 is tested so that the jump_* helpers can branch on its sign or zero.
        /// </summary>
        public static void cmp_stackf()
        {
	scrivi_push();
    call_lib("CALL_FCMP", CALL_FCMP);
    add_sp(16);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   TST.L D0\t\t;");
NorvaVan32Net.asm_code(C_TST_D0);
        }
        /// <summary>
        /// Pushes a label's address. The 32-bit zero is a placeholder recorded at pc - 4 for the
        /// label.
        /// </summary>
        public static void push_label(String label)
        {
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L #{0},-(A7)\t\t;",label);
NorvaVan32Net.asm_code(C_PUSH_K);NorvaVan32Net.asm_32(0);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.jp,"{0} JMP {1}\r\n", (NorvaVan32Net.pc - 4), label);
        }
        /// <summary>
        /// Pushes the address of a variable with PEA, A6-relative for frame addresses and absolute
        /// otherwise.
        /// </summary>
        private static void push_ad(int ad)
        {if (ad > START_VSTACK_CMP)
        {ad -= START_VSTACK;
EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   PEA A6@({0})\t\t;",ad );
NorvaVan32Net.asm_code(C_PUSH_AD_A6);NorvaVan32Net.asm_16(ad);}
        else
        {
			EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   PEA ({0:X}H)\t\t;", ad);
NorvaVan32Net.asm_code(C_PUSH_AD);NorvaVan32Net.asm_32(ad);}
        }
        /// <summary>
        /// Pushes D1 onto the machine stack.
        /// </summary>
        private static void push_d1()
        {
					EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVE.L D1,-(A7)\t\t;");
NorvaVan32Net.asm_code(C_PUSH_D1);
        }
        /// <summary>
        /// ANDs D0 with a 32-bit immediate.
        /// </summary>
        private static void andi_d0(int k)
        {
					EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   ANDI.L #{0},D0\t\t;", k);
NorvaVan32Net.asm_code(C_ANDI_D0); NorvaVan32Net.asm_32(k);
        }
       
        /// <summary>
        /// Moves A7 by ss bytes with LEA. A positive ss releases stack space, for example 16 after
        /// a two-float library call.
        /// </summary>
        public static void add_sp(Int16 ss)
        {
				EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LEA A7@({0}),A7\t\t;",ss);
NorvaVan32Net.asm_code(C_LEA_A7I);NorvaVan32Net.asm_16(ss);
        }

        /// <summary>
        /// Requests a float-to-long conversion; a pending long-to-float request cancels it, as in
        /// cv_ltof.
        /// </summary>
        public static void cv_ftol()
        {
	if (NorvaVan32Net.flag_cv == 1) NorvaVan32Net.flag_cv=0;
else NorvaVan32Net.flag_cv=2;
        }

        /// <summary>
        /// Opens a stack frame of ss bytes. LINK needs a negative displacement to reserve space, so
        /// 16 is emitted as -16 while the listing shows #16.
        /// </summary>
        public static void begin_fun(int ss)
        {
				EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   LINK.W A6,#{0}\t\t;", ss);
NorvaVan32Net.asm_code(C_LINK_A6);NorvaVan32Net.asm_16(-ss);
        }
        
        /// <summary>
        /// UNLK restores the A7 and A6 values saved by begin_fun's LINK.
        /// </summary>
        public static void end_fun(int ss)
        {
				EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   UNLINK A6\t\t;");
NorvaVan32Net.asm_code(C_UNLK_A6);
        }
   
        /// <summary>
        /// Returns from the subroutine.
        /// </summary>
        public static void return_call()
        {
				EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   RTS\t\t;");
NorvaVan32Net.asm_code(C_RTS);
        }
        /// <summary>
        /// Loads the return value, t bytes long, from the slot at START_VSTACK - Cp.stack_size.
        /// Sizes 1, 2 and 4 load D0 zero-extended, and size 8 loads D0 and D1. Any other t emits
        /// nothing.
        /// </summary>
        public static void return_val(int t)
        {
    switch(t)
    {
    case 1:ldb_d0_mem(START_VSTACK - Cp.stack_size,1);break;
    case 2:ldw_d0_mem(START_VSTACK - Cp.stack_size);break;
    case 4:ld_d0_mem(START_VSTACK - Cp.stack_size);break;
    case 8:ld_d0_mem(START_VSTACK - Cp.stack_size);
	ld_d1_mem(START_VSTACK - Cp.stack_size+4);break;
    };
        }
        
        /// <summary>
        /// Calls a label through JSR.L with a 32-bit placeholder, recorded for that label at pc -
        /// 4.
        /// </summary>
        public static void call_label(String label)
        {EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   JSR.L {0}\t\t;", label);
NorvaVan32Net.asm_code(C_JSRL);
    NorvaVan32Net.asm_32(0);
		EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.jp,"{0} JMP {1}\r\n", (NorvaVan32Net.pc - 4), label);
        }
        
        /// <summary>
        /// Calls a fixed address. Only the ng29 rebasing is applied here, unlike call_lib.
        /// </summary>
        public static void call_ad(int ad)
        {
    if (NorvaVan32Net.ng29 != 0)
    {
        ad = ad - BASE_IFS + BASE_NG29;
    }
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   JSR.L #{0}\t\t;",ad);
NorvaVan32Net.asm_code(C_JSRL);
    NorvaVan32Net.asm_32(ad);
        }
        
        /// <summary>
        /// Indirect call: the pending value is taken as a code address, moved into A0, and called
        /// through JSR (A0).
        /// </summary>
        public static void call_stack()
        {
	opt_pop_d0(0);
EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   MOVA.L D0,A0\t\t;");
NorvaVan32Net.asm_code(C_MOV_D0_A0);
    EvvaTo.Utility.BuilderUtils.fprintf(NorvaVan32Net.t,"\r\n   JSR.L A0@\t\t;");
NorvaVan32Net.asm_code(C_JSRA0);
        }
                /// <summary>
                /// Performs the queued long-to-float conversion on the long just pushed. It
                /// releases that 4-byte argument, leaves the float in D0:D1 and clears the request.
                /// </summary>
                static void cv_ltof1()
        {call_lib("CALL_LTOF", CALL_LTOF);add_sp(4);
    NorvaVan32Net.flag_push=22;NorvaVan32Net.flag_cv=0;
        }
        /// <summary>
        /// Performs the queued float-to-long conversion, releasing the 8-byte float argument and
        /// leaving the long in D0.
        /// </summary>
        static void cv_ftol1()
        {
	call_lib("CALL_FTOL", CALL_FTOL);
    add_sp(8);
    NorvaVan32Net.flag_push=7;NorvaVan32Net.flag_cv=0;
        }
	/// <summary>
	/// Base of the frame-relative address space: an address ad in that range becomes A6@(ad -
	/// START_VSTACK).
	/// </summary>
	public static int START_VSTACK=0x70000000;
	/// <summary>
	/// Any address above this value (START_VSTACK - 0x10000) is taken as frame-relative, so
	/// displacements from -65535 upward are reachable.
	/// </summary>
	public static int START_VSTACK_CMP=(START_VSTACK-0x10000);
	/// <summary>
	/// Byte offsets inside a 4-byte frame slot for word and byte accesses. They are added only on
	/// the frame-relative path, and absolute addresses already point at the field.
	/// </summary>
	public static int OFF_W=2;
	public static int OFF_B=3;
	/// <summary>
	/// call_lib and call_ad subtract this base and add BASE_NGM13 or BASE_NG29 when rebasing a
	/// library address.
	/// </summary>
	public static int BASE_IFS=0x20000;
	public static int BASE_NGM13=0x4000;
	public static int BASE_NG29=0x40020000;
	/// <summary>
	/// Library entry addresses for the default base, passed to call_lib.
	/// </summary>
	public static int CALL_PROT=0x20174;
	public static int CALL_UNPROT=0x2017A;
	public static int CALL_LTOF=0x20186;
	public static int CALL_FTOL=0x2018C;
	public static int CALL_FADD=0x20192;
	public static int CALL_FSUB=0x20198;
	public static int CALL_FMUL=0x2019E;
	public static int CALL_FDIV=0x201A4;
	public static int CALL_FSQR=0x201AA;
	public static int CALL_FSIN=0x201B0;
	public static int CALL_FCOS=0x201B6;
	public static int CALL_FTAN=0x201BC;
	public static int CALL_FASIN=0x201C2;
	public static int CALL_FACOS=0x201C8;
	public static int CALL_FATAN=0x201CE;


	/// <summary>
	/// Base instruction words written by asm_code. Operand words follow separately through asm_16
	/// or asm_32.
	/// </summary>
	public static int C_PUSH_D0=0x2F00;
	public static int C_PUSH_D1=0x2F01;
	public static int C_PUSH_K=0x2F3C;

	public static int C_PUSH_V=0x2F39;
	public static int C_PUSH_AD=0x4879;

	public static int C_PUSH_AD_A6=0x486E;

	public static int C_PUSH_AD_A7=0x486F;

	public static int C_PUSH_A6P=0x2F2E;
	
	public static int C_POP_D0=0x201F;
	public static int C_POP_D1=0x221F;
	public static int C_POP_D2=0x241F;
	public static int C_POP_V=0x23DF;
	public static int C_POPW_V=0x33DF;
	public static int C_POPB_V=0x13DF;
	public static int C_MOV_K_D0=0x203C;
	public static int C_MOV_K_D1=0x223C;
	public static int C_MOV_K_D2=0x243C;
	
	/// <summary>
	/// MOVEQ bases: the 8-bit immediate is added into the low byte of these words.
	/// </summary>
	public static int C_MOVQ_K_D0=0x7000;
	public static int C_MOVQ_K_D1=0x7200;
	public static int C_MOVQ_K_D2=0x7400;
	public static int C_MOV_D0_D1=0x2200;
	public static int C_MOV_D0_D2=0x2400;
	public static int C_MOV_D1_D0=0x2001;
	public static int C_MOV_D2_D1=0x2202;
	public static int C_MOV_D0_A0=0x2040;

	public static int C_MOVB_D0_MEM=0x13C0;
	public static int C_MOVW_D0_MEM=0x33C0;
	public static int C_MOVL_D0_MEM=0x23C0;
	public static int C_MOVB_D1_MEM=0x13C1;

	public static int C_MOVL_D1_MEM=0x23C1;
	public static int C_MOVB_MEM_D0=0x1039;
	public static int C_MOVW_MEM_D0=0x3039;
	public static int C_MOVL_MEM_D0=0x2039;
	public static int C_MOVB_MEM_D1=0x1239;
	public static int C_MOVW_MEM_D1=0x3239;
	public static int C_MOVL_MEM_D1=0x2239;
	public static int C_MOVB_MEM_D2=0x1439;
	public static int C_MOVW_MEM_D2=0x3439;
	public static int C_MOVL_MEM_D2=0x2439;
	public static int C_MOVB_A6I_D0=0x102E;
	public static int C_MOVL_A6I_D0=0x202E;
	public static int C_MOVW_A6I_D0=0x302E;
	public static int C_MOVB_A6I_D1=0x122E;
	public static int C_MOVL_A6I_D1=0x222E;
	public static int C_MOVW_A6I_D1=0x322E;
	public static int C_MOVB_A6I_D2=0x142E;
	public static int C_MOVL_A6I_D2=0x242E;
	public static int C_MOVW_A6I_D2=0x342E;

	public static int C_MOVB_D0_A6I=0x1D40;
	public static int C_MOVL_D0_A6I=0x2D40;
	public static int C_MOVW_D0_A6I=0x3D40;
	public static int C_MOVB_D1_A6I=0x1D41;
	public static int C_MOVL_D1_A6I=0x2D41;
	public static int C_MOVL_A6I_A0=0x206E;

	public static int C_CLR_D0=0x4280;
	public static int C_CLR_D1=0x4281;
	public static int C_CLR_D2=0x4282;
	public static int C_EXTL_D0=0x48C0;

	public static int C_EXTBL_D0=0x49C0;
	public static int C_EXTL_D1=0x48C1;
	public static int C_EXTBL_D1=0x49C1;
	public static int C_EXTL_D2=0x48C2;

	public static int C_EXTBL_D2=0x49C2;
	public static int C_ANDI_D1=0x0281;
	public static int C_ANDI_D0=0x0280;
	public static int C_ORI_D0=0x0080;
	public static int C_TST_D0=0x4A80;
	public static int C_AND_D1_D0=0xC081;

	public static int C_OR_D1_D0=0x8081;
	public static int C_EOR_D1_D0=0xB380;
	public static int C_EORI=0x0A80;
	public static int C_ORL_D0_MEM=0x81B9;
	public static int C_ANDL_D0_MEM=0xC1B9;

	public static int C_INC_D0=0x5280;

	public static int C_DEC_D0=0x5380;
	public static int C_ADD=0xD09F;
	public static int C_SUB=0x9081;
	public static int C_MULA=0x4C1F;

	public static int C_MULB=0x0800;
	public static int C_NEG=0x4480;

	public static int C_AND=0xC09F;
	public static int C_OR=0x809F;
	public static int C_XOR=0xC09F;
	public static int C_NOT=0x4680;
	public static int C_LSL=0xE3A8;
	public static int C_LSR=0xE2A8;

	public static int C_CMP=0xB081;

	public static int C_SEQ_D0=0x57C0;
	public static int C_SNE_D0=0x56C0;
	public static int C_SGT_D0=0x5EC0;
	public static int C_SGE_D0=0x5CC0;
	public static int C_SLT_D0=0x5DC0;
	public static int C_SLE_D0=0x5FC0;

	public static int C_JMPL=0x4EF9;

	public static int C_JSRL=0x4EB9;

	public static int C_JSRA0=0x4E90;
	public static int C_BNEW=0x6600;
	public static int C_BEQW=0x6700;
	public static int C_BLTW=0x6D00;
	public static int C_BLEW=0x6F00;
	public static int C_BGTW=0x6E00;
	public static int C_BGEW=0x6C00;

	public static int C_LSL_D2_1=0xE38A;

	public static int C_LINK_A6=0x4E56;

	public static int C_UNLK_A6=0x4E5E;

	public static int C_RTS=0x4E75;
	public static int C_LEA_A7I=0x4FEF;
	public static int C_LEA_A0=0x41F9;
	public static int C_MOV_SR_D0=0x40C0;
	public static int C_MOV_D0_SR=0x46C0;

	 public static int CALL_pxco_readobj=0x20426;
	/// <summary>
	/// LSR immediate base for D0: shiftr_d0 adds the count times 512.
	/// </summary>
	public static int C_LSRI=0xE088;
	 public static int CALL_FCMP=0x201CE+12;
	public static int CALL_DIV=0x20180;
	public static int C_PUSH_D7=0x2F07;
	public static int C_CLR_D7=0x4287;
	public static int C_MOVB_MEM_D7=0x1E39;
	public static int C_MOVW_MEM_D7=0x3E39;
	public static int C_MOVL_MEM_D7=0x2E39;
	public static int C_MOVB_A6I_D7=0x1E2E;
	public static int C_MOVL_A6I_D7=0x2E2E;
	public static int C_MOVW_A6I_D7=0x3E2E;
	public static int C_MOVQ_K_D7=0x7E00;
	public static int C_MOV_D7_D1=0x2207;
	public static int C_AND_D0_D7=0xce80;

	public static int C_OR_D0_D7=0x8E80;
	public static int C_ANDI_D7=0x0287;
	public static int C_LSRI_D7=0xE08F;

	public static int C_NOT_D7=0x4687;
	public static int C_TST_D7=0x4A8E;

	/// <summary>
	/// Bit test used by jmp_plcz and plc_ton, followed by a bit-number word of 0.
	/// </summary>
	public static int C_TST_0_D7=0x807;

	/// <summary>
	/// The byte-branch words share their values with the .W forms. The byte-branch helpers record
	/// their position with BR8 in jp.
	/// </summary>
	public static int C_BEQB=0x6700;
	public static int C_BNEB=0x6600;
	public static int C_BCCB=0x6400;
	public static int C_BRAB=0x6000;

	public static int C_MOVB_D0_A0=0x1180;
	public static int C_MOVW_D0_A0=0x3180;
	public static int C_MOVL_D0_A0=0x2180;
	public static int C_MOVB_A0_D0=0x1030;
	public static int C_MOVW_A0_D0=0x3030;
	public static int C_MOVL_A0_D0=0x2030;
	public static int C_MOVL_A0_D1=0x2230;

	public static int C_MOVL_MEM_A0=0x2079;

	public static int C_MOVB_PA0_D0=0x1010;
	public static int C_MOVW_PA0_D0=0x3010;
	public static int C_MOVL_PA0_D0=0x2010;
	public static int C_MOVB_D0_PA0=0x1080;

	public static int C_MOVW_D0_PA0=0x3080;
	public static int C_MOVL_D0_PA0=0x2080;
	public static int C_MOVL_D1_PA0D=0x2141;

	public static int C_MOVL_PA0D_D1=0x2228;
	public static int C_ADDI_D1=0x0681;

	public static int CALL_pxco_sdodl=0x2040E;


	public static IPxLinkVerbose Verbose = null;
    }
}
