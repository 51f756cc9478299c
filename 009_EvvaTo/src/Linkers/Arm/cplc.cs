/*
 * Compiles PLC-style instructions by handing each step to Arm's code-writing methods. Every
 * compila_plc method compares the shared PxArmCod32Net.cmd with its own opcode text and does
 * nothing on a mismatch, so a caller can try them all in turn and only the matching one acts.
 * Operands are parsed from PxArmCod32Net.dati starting at offset j by Cp.get_param1 or
 * Cp.get_param, and are then read from @var's form, ad and bit fields. The outcome goes back
 * through PxArmCod32Net.errore: 0 for success, 2 for an operand form the instruction refuses, and
 * 7 for a bit number outside the operand's width.
 */
namespace EvvaTo.Linkers.Arm
{
    public class Cplc
    {
        /// <summary>
        /// Emits a load of one bit of a memory operand through ldbv_plc. It loads only the byte
        /// that holds the bit and then shifts right so the bit ends up at position 0.
        /// </summary>
        public static void ld_bit_plc()
        {
            PxArmCod32Net.errore = 0;
            // The parsed operand is not returned; it is read back from @var on the following
            // lines.
            Cp.get_param1(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
            // i starts as the requested bit number and is reduced by 8, 16 or 24 once the
            // containing byte is chosen, leaving the bit's position inside that byte.
            sbyte i = @var.bit;
            switch (@var.form)
            {
                // Forms 3 and 19 accept bits 0 to 31 and pick one of four bytes; for example, bit
                // 26 loads byte ad+3 and leaves i = 2.
                case 3:
                case 19:
                    if ((@var.bit < 0) || (@var.bit > 31)) { PxArmCod32Net.errore = 7; break; }
                    if (@var.bit > 23)
                    { Arm.ldbv_plc((int)@var.ad + 3); i -= 24; }   //ld d0,[val+3];
                    else if (@var.bit > 15)
                    { Arm.ldbv_plc((int)@var.ad + 2); i -= 16; }   //ld d0,[val+2];
                    else if (@var.bit > 7)
                    { Arm.ldbv_plc((int)@var.ad + 1); i -= 8; }    //ld d0,[val+1];
                    else
                    { Arm.ldbv_plc((int)@var.ad + 0); }           //ld d0,[val];
                    break;

                // Forms 4, 5, 20 and 21 accept bits 0 to 15 over two bytes; for example, bit 9
                // loads byte ad+1 and leaves i = 1.
                case 4:
                case 5:
                case 20:
                case 21:
                    if ((@var.bit < 0) || (@var.bit > 15)) { PxArmCod32Net.errore = 7; break; }
                    if (@var.bit > 7)
                    { Arm.ldbv_plc((int)@var.ad + 1); i -= 8; }    //ld d0,[val+1];
                    else
                    { Arm.ldbv_plc((int)@var.ad + 0); }           //ld d0,[val];
                    break;

                // Forms 6, 7, 22 and 23 accept bits 0 to 7 in a single byte, so no byte offset is
                // added and i keeps the bit number.
                case 6:
                case 7:
                case 22:
                case 23:
                    if ((@var.bit < 0) || (@var.bit > 7)) { PxArmCod32Net.errore = 7; break; }
                    Arm.ldbv_plc((int)@var.ad);
                    break;

                default:
                    PxArmCod32Net.errore = 2;     // tipo di operanda non ammesso
                    break;
            }
            // No shift is emitted when the bit is already at position 0, for example bit 8 of a
            // form 4 operand, which reduces i to 0.
            if (i != 0) { Arm.shr_plc(i); }
        }
        /// <summary>
        /// Uses the same byte-select and shift scheme as ld_bit_plc, but loads with ldb_d0_mem and
        /// shifts with shiftr_reg. It also accepts form 2 alongside 3 and 19 in the 32-bit group,
        /// which ld_bit_plc rejects.
        /// </summary>
        public static void ld_bit()
        {
            PxArmCod32Net.errore = 0;
            Cp.get_param1(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
            sbyte i = @var.bit;
            switch (@var.form)
            {
                case 2:
                case 3:
                case 19:
                    if ((@var.bit < 0) || (@var.bit > 31)) { PxArmCod32Net.errore = 7; break; }
                    if (@var.bit > 23)
                    { Arm.ldb_d0_mem((int)@var.ad + 3); i -= 24; }   //ld d0,[val+3];
                    else if (@var.bit > 15)
                    { Arm.ldb_d0_mem((int)@var.ad + 2); i -= 16; }   //ld d0,[val+2];
                    else if (@var.bit > 7)
                    { Arm.ldb_d0_mem((int)@var.ad + 1); i -= 8; }    //ld d0,[val+1];
                    else
                    { Arm.ldb_d0_mem((int)@var.ad + 0); }           //ld d0,[val];
                    break;

                case 4:
                case 5:
                case 20:
                case 21:
                    if ((@var.bit < 0) || (@var.bit > 15)) { PxArmCod32Net.errore = 7; break; }
                    if (@var.bit > 7)
                    { Arm.ldb_d0_mem((int)@var.ad + 1); i -= 8; }    //ld d0,[val+1];
                    else
                    { Arm.ldb_d0_mem((int)@var.ad + 0); }           //ld d0,[val];
                    break;

                case 6:
                case 7:
                case 22:
                case 23:
                    if ((@var.bit < 0) || (@var.bit > 7)) { PxArmCod32Net.errore = 7; break; }
                    Arm.ldb_d0_mem((int)@var.ad);
                    break;

                default:
                    PxArmCod32Net.errore = 2;     // tipo di operanda non ammesso
                    break;
            }
            // Passes 0 as shiftr_reg's first argument and shifts by the leftover in-byte position
            // i, so a shift appears only when that position is nonzero.
            if (i != 0) { Arm.shiftr_reg(0, i); }
        }

        /// <summary>
        /// Starts a new logic value from a bit operand through ld_bit_plc, whereas AND and OR load
        /// their operand through ld_bit and then combine it.
        /// </summary>
        public static void compila_plcLD()
        {
            if (PxArmCod32Net.cmd == "PLC_LD")
            {
                // Every compila_plc method here calls scrivi_push first, before any operand
                // parsing or other emitted step.
                Arm.scrivi_push();
                ld_bit_plc();
            }
        }
        public static void compila_plcLDN()
        {
            if (PxArmCod32Net.cmd == "PLC_LDN")
            {
                Arm.scrivi_push();
                ld_bit_plc();
                // Inverts the loaded bit after the load, so LDN yields the complement of what LD
                // would.
                Arm.not_plc();
            }
        }
        /// <summary>
        /// Loads the operand with ld_bit and then combines it through and_plc.
        /// </summary>
        public static void compila_plcAND()
        {
            if (PxArmCod32Net.cmd == "PLC_AND")
            {
                Arm.scrivi_push();
                ld_bit();
                Arm.and_plc();
            }
        }
        public static void compila_plcANDN()
        {
            if (PxArmCod32Net.cmd == "PLC_ANDN")
            {
                Arm.scrivi_push();
                ld_bit();
                // The inversion is applied to the freshly loaded operand before and_plc, so only
                // the operand is negated and not the combined result.
                Arm.not_d0();
                Arm.and_plc();
            }
        }
        public static void compila_plcOR()
        {
            if (PxArmCod32Net.cmd == "PLC_OR")
            {
                Arm.scrivi_push();
                ld_bit();
                Arm.or_plc();
            }
        }
        public static void compila_plcORN()
        {
            if (PxArmCod32Net.cmd == "PLC_ORN")
            {
                Arm.scrivi_push();
                ld_bit();
                Arm.not_d0();
                Arm.or_plc();
            }
        }
        /// <summary>
        /// Takes no operand, so nothing is parsed and no form is checked.
        /// </summary>
        public static void compila_plcPUSH()
        {
            if (PxArmCod32Net.cmd == "PLC_PUSH")
            {
                Arm.scrivi_push();
                Arm.push_plc();
                // errore is cleared explicitly because this path never reaches an operand check
                // that would set it.
                PxArmCod32Net.errore = 0;
            }
        }
        /// <summary>
        /// Combines with a value taken back from the pile through pop_d0 rather than with a memory
        /// operand; ORS follows the same pattern with or_plc.
        /// </summary>
        public static void compila_plcANDS()
        {
            if (PxArmCod32Net.cmd == "PLC_ANDS")
            {
                Arm.scrivi_push();
                Arm.pop_d0();                       // estrae il dato dalla pila
                Arm.and_plc();
                PxArmCod32Net.errore = 0;
            }
        }
        public static void compila_plcORS()
        {
            if (PxArmCod32Net.cmd == "PLC_ORS")
            {
                Arm.scrivi_push();
                Arm.pop_d0();                       // estrae il dato dalla pila
                Arm.or_plc();
                PxArmCod32Net.errore = 0;
            }
        }
        /// <summary>
        /// Writes the current logic value to the parsed operand through plc_out; OUTN differs only
        /// in passing 1 instead of 0.
        /// </summary>
        public static void compila_plcOUT()
        {
            if (PxArmCod32Net.cmd == "PLC_OUT")
            {
                // errore is cleared before parsing so that a code left by an earlier instruction
                // does not carry over, since plc_out here does not set it.
                PxArmCod32Net.errore = 0;
                Arm.scrivi_push();
                Cp.get_param1(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
                Arm.plc_out(0);
            }
        }
        public static void compila_plcOUTN()
        {
            if (PxArmCod32Net.cmd == "PLC_OUTN")
            {
                PxArmCod32Net.errore = 0;
                Arm.scrivi_push();
                Cp.get_param1(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
                Arm.plc_out(1);
            }
        }
        /// <summary>
        /// SET and RES share plc_set and differ only in its argument: 1 for SET and 0 for RES.
        /// </summary>
        public static void compila_plcSET()
        {
            if (PxArmCod32Net.cmd == "PLC_SET")
            {
                PxArmCod32Net.errore = 0;
                Arm.scrivi_push();
                Cp.get_param1(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
                Arm.plc_set(1);
            }
        }
        public static void compila_plcRES()
        {
            if (PxArmCod32Net.cmd == "PLC_RES")
            {
                PxArmCod32Net.errore = 0;
                Arm.scrivi_push();
                Cp.get_param1(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
                Arm.plc_set(0);
            }
        }
        /// <summary>
        /// Parses with Cp.get_param, not get_param1, because only form and ad are used and no bit
        /// number is needed.
        /// </summary>
        public static void compila_plcTON()
        {
            if (PxArmCod32Net.cmd == "PLC_TON")
            {
                Arm.scrivi_push();

                Cp.get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
                switch (@var.form)
                {
                    // Form 3 passes 0 as plc_ton's second argument and form 4 passes 1, so the
                    // emitted code can tell the two operand forms apart.
                    case 3: { Arm.plc_ton((int)@var.ad, 0); PxArmCod32Net.errore = 0; break; }
                    case 4: { Arm.plc_ton((int)@var.ad, 1); PxArmCod32Net.errore = 0; break; }
                    default: { PxArmCod32Net.errore = 2; break; }
                }
            }
        }
        public static void compila_plcTOFF()
        {
            if (PxArmCod32Net.cmd == "PLC_TOFF")
            {
                Arm.scrivi_push();

                Cp.get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
                switch (@var.form)
                {
                    // Same form-to-flag mapping as TON: form 3 gives 0 and form 4 gives 1.
                    case 3: { Arm.plc_toff((int)@var.ad, 0); PxArmCod32Net.errore = 0; break; }
                    case 4: { Arm.plc_toff((int)@var.ad, 1); PxArmCod32Net.errore = 0; break; }
                    default: { PxArmCod32Net.errore = 2; break; }
                }
            }
        }
        public static void compila_plcTP()
        {
            if (PxArmCod32Net.cmd == "PLC_TP")
            {
                Arm.scrivi_push();

                Cp.get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
                switch (@var.form)
                {
                    // TP also accepts form 2 and treats it like form 3, with flag 0.
                    case 2:
                    case 3: { Arm.plc_tp((int)@var.ad, 0); PxArmCod32Net.errore = 0; break; }
                    case 4: { Arm.plc_tp((int)@var.ad, 1); PxArmCod32Net.errore = 0; break; }
                    default: { PxArmCod32Net.errore = 2; break; }
                }
            }
        }
        public static void compila_plcUP()
        {
            if (PxArmCod32Net.cmd == "PLC_UP")
            {
                Arm.scrivi_push();

                Cp.get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
                switch (@var.form)
                {
                    // Edge instructions accept only forms 6 and 7; every other form sets errore to
                    // 2.
                    case 6:
                    case 7: { Arm.plc_up((int)@var.ad); PxArmCod32Net.errore = 0; break; }
                    default: { PxArmCod32Net.errore = 2; break; }
                }
            }
        }
        public static void compila_plcDOWN()
        {
            if (PxArmCod32Net.cmd == "PLC_DOWN")
            {
                Arm.scrivi_push();

                Cp.get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));
                switch (@var.form)
                {
                    case 6:
                    case 7: { Arm.plc_dn((int)@var.ad); PxArmCod32Net.errore = 0; break; }
                    default: { PxArmCod32Net.errore = 2; break; }
                }
            }
        }
        /// <summary>
        /// The increment is emitted between jmp_plcz and a new label, so a taken jump skips the
        /// counter update.
        /// </summary>
        public static void compila_plcCUP()
        {
            if (PxArmCod32Net.cmd == "PLC_CUP")
            {
                Arm.scrivi_push();
                Cp.get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));

                switch (@var.form)
                {
                    case 3:
                        {
                            Arm.jmp_plcz(PxArmCod32Net.labela);
                            Arm.ld_d0_mem((int)@var.ad);
                            Arm.inc_d0();
                            Arm.ld_mem_d0((int)@var.ad);
                            PxArmCod32Net.errore = 0;
                            break;
                        }
                    case 4:
                    case 5:
                        {
                            Arm.jmp_plcz(PxArmCod32Net.labela);
                            // The load and store width follows the form: form 3 uses the ld_ pair,
                            // forms 4 and 5 use ldw, and forms 6 and 7 use ldb, so the counter is
                            // read and written at the same size.
                            Arm.ldw_d0_mem((int)@var.ad);
                            Arm.inc_d0();
                            Arm.ldw_mem_d0((int)@var.ad);
                            PxArmCod32Net.errore = 0;
                            break;
                        }
                    case 6:
                    case 7:
                        {
                            Arm.jmp_plcz(PxArmCod32Net.labela);
                            Arm.ldb_d0_mem((int)@var.ad);
                            Arm.inc_d0();
                            Arm.ldb_mem_d0((int)@var.ad);
                            PxArmCod32Net.errore = 0;
                            break;
                        }
                    default:
                        {
                            PxArmCod32Net.errore = 2;
                            break;
                        }
                }
                // The label is placed after the switch whatever the form, and labela is then
                // advanced so the next counter instruction gets a fresh number; for example,
                // labela 5 gives a jump to label 5, then label 5, then labela 6.
                Arm.plc_label(PxArmCod32Net.labela);
                PxArmCod32Net.labela++;
            }
        }
        /// <summary>
        /// Mirrors CUP, with dec_d0 in place of inc_d0 and the same label handling.
        /// </summary>
        public static void compila_plcCDOWN()
        {
            if (PxArmCod32Net.cmd == "PLC_CDOWN")
            {
                Arm.scrivi_push();
                Cp.get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));

                switch (@var.form)
                {
                    case 3:
                        {
                            Arm.jmp_plcz(PxArmCod32Net.labela);
                            Arm.ld_d0_mem((int)@var.ad);
                            Arm.dec_d0();
                            Arm.ld_mem_d0((int)@var.ad);
                            PxArmCod32Net.errore = 0;
                            break;
                        }
                    case 4:
                    case 5:
                        {
                            Arm.jmp_plcz(PxArmCod32Net.labela);
                            Arm.ldw_d0_mem((int)@var.ad);
                            Arm.dec_d0();
                            Arm.ldw_mem_d0((int)@var.ad);
                            PxArmCod32Net.errore = 0;
                            break;
                        }
                    case 6:
                    case 7:
                        {
                            Arm.jmp_plcz(PxArmCod32Net.labela);
                            Arm.ldb_d0_mem((int)@var.ad);
                            Arm.dec_d0();
                            Arm.ldb_mem_d0((int)@var.ad);
                            PxArmCod32Net.errore = 0;
                            break;
                        }
                    default:
                        {
                            PxArmCod32Net.errore = 2;
                            break;
                        }
                }
                Arm.plc_label(PxArmCod32Net.labela);
                PxArmCod32Net.labela++;
            }
        }
        /// <summary>
        /// Resets the counter by clearing d0 and storing it, with no prior load, at the width set
        /// by the form; it is skipped through the same jmp_plcz and label scheme as CUP.
        /// </summary>
        public static void compila_plcCRES()
        {
            if (PxArmCod32Net.cmd == "PLC_CRES")
            {
                Arm.scrivi_push();
                Cp.get_param(PxArmCod32Net.dati.Substring(PxArmCod32Net.j));

                switch (@var.form)
                {
                    case 3:
                        {
                            Arm.jmp_plcz(PxArmCod32Net.labela);
                            Arm.clear_d0();
                            Arm.ld_mem_d0((int)@var.ad);
                            PxArmCod32Net.errore = 0;
                            break;
                        }
                    case 4:
                    case 5:
                        {
                            Arm.jmp_plcz(PxArmCod32Net.labela);
                            Arm.clear_d0();
                            Arm.ldw_mem_d0((int)@var.ad);
                            PxArmCod32Net.errore = 0;
                            break;
                        }
                    case 6:
                    case 7:
                        {
                            Arm.jmp_plcz(PxArmCod32Net.labela);
                            Arm.clear_d0();
                            Arm.ldb_mem_d0((int)@var.ad);
                            PxArmCod32Net.errore = 0;
                            break;
                        }
                    default:
                        {
                            PxArmCod32Net.errore = 2;
                            break;
                        }
                }
                Arm.plc_label(PxArmCod32Net.labela);
                PxArmCod32Net.labela++;
            }
        }
    }
}
