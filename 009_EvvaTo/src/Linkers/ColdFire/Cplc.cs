/*
 * Turns PLC-style instructions into ColdFire routine calls: each compila_ method acts only when
 * NorvaVan32Net.cmd holds its exact mnemonic, calls ColdFire.scrivi_push first, and then emits the
 * calls for that instruction. Because the mnemonics are all distinct, a caller can try every
 * method in turn and at most one of them emits anything. Instructions with an operand parse
 * NorvaVan32Net.dati from index j with Cp.get_param1 and then switch on @var.form, using @var.ad
 * and @var.bit. NorvaVan32Net.errore is left at 0 on the accepted paths, set to 2 for an
 * unsupported form and to 7 for an out-of-range bit. Each counter instruction uses up one
 * NorvaVan32Net.labela number.
 */
namespace EvvaTo.Linkers.ColdFire
{
    public class Cplc
    {
        public static void ld_bit_plc()
        {
            // Cleared first so that a code left by an earlier instruction does not survive a valid
            // operand.
            NorvaVan32Net.errore = 0;
            Cp.get_param1(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
            // A copy, so the position inside the byte can be reduced while @var.bit keeps the
            // original index for the range checks.
            sbyte bit = @var.bit;
            // The form groups set the operand width; any form outside them sets errore to 2.
            switch (@var.form)
            {
                case 3:
                case 0x13:
                    // Bits 24..31 come from the byte at ad, 16..23 from ad+1, 8..15 from ad+2 and
                    // 0..7 from ad+3. Example: bit 20 loads ad+1 and leaves 20-16 = 4 as the
                    // shift.
                    if ((@var.bit < 0) || (@var.bit > 0x1f))
                    {
                        NorvaVan32Net.errore = 7;
                    }
                    else if (@var.bit <= 0x17)
                    {
                        if (@var.bit > 15)
                        {
                            ColdFire.ldbv_plc(@var.ad + 1);
                            bit = (sbyte) (bit - 0x10);
                        }
                        else if (@var.bit > 7)
                        {
                            ColdFire.ldbv_plc(@var.ad + 2);
                            bit = (sbyte) (bit - 8);
                        }
                        else
                        {
                            ColdFire.ldbv_plc(@var.ad + 3);
                        }
                    }
                    else
                    {
                        ColdFire.ldbv_plc(@var.ad);
                        bit = (sbyte) (bit - 0x18);
                    }
                    break;

                case 4:
                case 5:
                case 20:
                case 0x15:
                    // Bits 8..15 sit in the byte at ad and bits 0..7 in ad+1; bit 11 loads ad and
                    // shifts by 3.
                    if ((@var.bit < 0) || (@var.bit > 15))
                    {
                        NorvaVan32Net.errore = 7;
                    }
                    else if (@var.bit > 7)
                    {
                        ColdFire.ldbv_plc(@var.ad);
                        bit = (sbyte) (bit - 8);
                    }
                    else
                    {
                        ColdFire.ldbv_plc(@var.ad + 1);
                    }
                    break;

                case 6:
                case 7:
                case 0x16:
                case 0x17:
                    // A one-byte operand is loaded as it is, and the bit index itself is the shift
                    // count.
                    if ((@var.bit < 0) || (@var.bit > 7))
                    {
                        NorvaVan32Net.errore = 7;
                    }
                    else
                    {
                        ColdFire.ldbv_plc(@var.ad);
                    }
                    break;

                default:
                    NorvaVan32Net.errore = 2;
                    break;
            }
            // No shift is emitted when the bit is already bit 0 of the loaded byte, for example
            // bit 8 of a two-byte operand.
            if (bit != 0)
            {
                ColdFire.shr_plc(bit);
            }
        }

        /// <summary>
        /// Uses the same byte and shift selection as ld_bit_plc, but emits through ldb_d0_mem and
        /// shiftr_d0, and also accepts form 2 as a four-byte operand. The AND/OR family calls it so
        /// that and_plc or or_plc can combine the loaded bit with the current result.
        /// </summary>
        public static void ld_bit()
        {
            NorvaVan32Net.errore = 0;
            Cp.get_param1(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
            sbyte bit = @var.bit;
            switch (@var.form)
            {
                case 2:
                case 3:
                case 0x13:
                    // The byte offsets match ld_bit_plc: bit 30 loads ad and shifts by 6, and bit
                    // 3 loads ad+3 with no shift.
                    if ((@var.bit < 0) || (@var.bit > 0x1f))
                    {
                        NorvaVan32Net.errore = 7;
                    }
                    else if (@var.bit <= 0x17)
                    {
                        if (@var.bit > 15)
                        {
                            ColdFire.ldb_d0_mem(@var.ad + 1, 0);
                            bit = (sbyte) (bit - 0x10);
                        }
                        else if (@var.bit > 7)
                        {
                            ColdFire.ldb_d0_mem(@var.ad + 2, 0);
                            bit = (sbyte) (bit - 8);
                        }
                        else
                        {
                            ColdFire.ldb_d0_mem(@var.ad + 3, 0);
                        }
                    }
                    else
                    {
                        ColdFire.ldb_d0_mem(@var.ad, 0);
                        bit = (sbyte) (bit - 0x18);
                    }
                    break;

                case 4:
                case 5:
                case 20:
                case 0x15:
                    // Two-byte layout: bits 8..15 at ad and bits 0..7 at ad+1.
                    if ((@var.bit < 0) || (@var.bit > 15))
                    {
                        NorvaVan32Net.errore = 7;
                    }
                    else if (@var.bit > 7)
                    {
                        ColdFire.ldb_d0_mem(@var.ad, 0);
                        bit = (sbyte) (bit - 8);
                    }
                    else
                    {
                        ColdFire.ldb_d0_mem(@var.ad + 1, 0);
                    }
                    break;

                case 6:
                case 7:
                case 0x16:
                case 0x17:
                    // A one-byte operand needs no offset: bit 5 loads ad and shifts by 5.
                    if ((@var.bit < 0) || (@var.bit > 7))
                    {
                        NorvaVan32Net.errore = 7;
                    }
                    else
                    {
                        ColdFire.ldb_d0_mem(@var.ad, 0);
                    }
                    break;

                default:
                    NorvaVan32Net.errore = 2;
                    break;
            }
            // The shift count is the bit's position inside the loaded byte, so bit 0 of any byte
            // needs no shift.
            if (bit != 0)
            {
                ColdFire.shiftr_d0(bit);
            }
        }

        /// <summary>
        /// The bit loaded by ld_bit goes to and_plc; errore is whatever ld_bit set.
        /// </summary>
        public static void compila_plcAND()
        {
            // A case-sensitive exact comparison; any other cmd leaves the output and errore
            // untouched.
            if (NorvaVan32Net.cmd == "PLC_AND")
            {
                ColdFire.scrivi_push();
                ld_bit();
                ColdFire.and_plc();
            }
        }

        /// <summary>
        /// not_d0 inverts the loaded bit before it is combined, giving AND with the negated
        /// operand.
        /// </summary>
        public static void compila_plcANDN()
        {
            if (NorvaVan32Net.cmd == "PLC_ANDN")
            {
                ColdFire.scrivi_push();
                ld_bit();
                ColdFire.not_d0();
                ColdFire.and_plc();
            }
        }

        /// <summary>
        /// Takes no operand: the second value comes from pop_d0, so it pairs with an earlier
        /// PLC_PUSH. errore is set here because no get_param1 path resets it.
        /// </summary>
        public static void compila_plcANDS()
        {
            if (NorvaVan32Net.cmd == "PLC_ANDS")
            {
                ColdFire.scrivi_push();
                ColdFire.pop_d0();
                ColdFire.and_plc();
                NorvaVan32Net.errore = 0;
            }
        }

        /// <summary>
        /// The counter update is emitted between a jmp_plcz that targets label labela and the
        /// plc_label that places it. The label is placed even when the form is rejected, and labela
        /// is then advanced so the next counter gets a fresh number.
        /// </summary>
        public static void compila_plcCDOWN()
        {
            if (NorvaVan32Net.cmd == "PLC_CDOWN")
            {
                ColdFire.scrivi_push();
                Cp.get_param1(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                switch (@var.form)
                {
                    // Form 3 reads and writes the counter with the ld routines, forms 4 and 5 with
                    // ldw, and forms 6 and 7 with ldb; the value is read from @var.ad, decremented
                    // and written back to the same address.
                    case 3:
                        ColdFire.jmp_plcz((short) NorvaVan32Net.labela);
                        ColdFire.ld_d0_mem(@var.ad);
                        ColdFire.dec_d0();
                        ColdFire.ld_mem_d0(@var.ad);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 4:
                    case 5:
                        ColdFire.jmp_plcz((short) NorvaVan32Net.labela);
                        ColdFire.ldw_d0_mem(@var.ad);
                        ColdFire.dec_d0();
                        ColdFire.ldw_mem_d0(@var.ad);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 6:
                    case 7:
                        ColdFire.jmp_plcz((short) NorvaVan32Net.labela);
                        ColdFire.ldb_d0_mem(@var.ad, 0);
                        ColdFire.dec_d0();
                        ColdFire.ldb_mem_d0(@var.ad);
                        NorvaVan32Net.errore = 0;
                        break;

                    default:
                        NorvaVan32Net.errore = 2;
                        break;
                }
                ColdFire.plc_label((ushort) NorvaVan32Net.labela);
                // Incremented only after plc_label, so the jump and the label above share one
                // number.
                NorvaVan32Net.labela++;
            }
        }

        /// <summary>
        /// Same shape as PLC_CDOWN, but it stores a cleared d0 instead of a decremented value, so
        /// the counter is written with zero without being read.
        /// </summary>
        public static void compila_plcCRES()
        {
            if (NorvaVan32Net.cmd == "PLC_CRES")
            {
                ColdFire.scrivi_push();
                Cp.get_param1(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                switch (@var.form)
                {
                    case 3:
                        ColdFire.jmp_plcz((short) NorvaVan32Net.labela);
                        ColdFire.clear_d0();
                        ColdFire.ld_mem_d0(@var.ad);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 4:
                    case 5:
                        ColdFire.jmp_plcz((short) NorvaVan32Net.labela);
                        ColdFire.clear_d0();
                        ColdFire.ldw_mem_d0(@var.ad);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 6:
                    case 7:
                        ColdFire.jmp_plcz((short) NorvaVan32Net.labela);
                        ColdFire.clear_d0();
                        ColdFire.ldb_mem_d0(@var.ad);
                        NorvaVan32Net.errore = 0;
                        break;

                    default:
                        NorvaVan32Net.errore = 2;
                        break;
                }
                ColdFire.plc_label((ushort) NorvaVan32Net.labela);
                NorvaVan32Net.labela++;
            }
        }

        /// <summary>
        /// Same shape as PLC_CDOWN, with inc_d0 in place of dec_d0.
        /// </summary>
        public static void compila_plcCUP()
        {
            if (NorvaVan32Net.cmd == "PLC_CUP")
            {
                ColdFire.scrivi_push();
                Cp.get_param1(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                switch (@var.form)
                {
                    case 3:
                        ColdFire.jmp_plcz((short) NorvaVan32Net.labela);
                        ColdFire.ld_d0_mem(@var.ad);
                        ColdFire.inc_d0();
                        ColdFire.ld_mem_d0(@var.ad);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 4:
                    case 5:
                        ColdFire.jmp_plcz((short) NorvaVan32Net.labela);
                        ColdFire.ldw_d0_mem(@var.ad);
                        ColdFire.inc_d0();
                        ColdFire.ldw_mem_d0(@var.ad);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 6:
                    case 7:
                        ColdFire.jmp_plcz((short) NorvaVan32Net.labela);
                        ColdFire.ldb_d0_mem(@var.ad, 0);
                        ColdFire.inc_d0();
                        ColdFire.ldb_mem_d0(@var.ad);
                        NorvaVan32Net.errore = 0;
                        break;

                    default:
                        NorvaVan32Net.errore = 2;
                        break;
                }
                ColdFire.plc_label((ushort) NorvaVan32Net.labela);
                NorvaVan32Net.labela++;
            }
        }

        /// <summary>
        /// Accepts only forms 6 and 7 and passes the address to plc_dn; every other form, including
        /// 0x16 and 0x17, sets errore to 2.
        /// </summary>
        public static void compila_plcDOWN()
        {
            if (NorvaVan32Net.cmd == "PLC_DOWN")
            {
                ColdFire.scrivi_push();
                Cp.get_param1(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                sbyte form = @var.form;
                if ((form == 6) || (form == 7))
                {
                    ColdFire.plc_dn(@var.ad);
                    NorvaVan32Net.errore = 0;
                }
                else
                {
                    NorvaVan32Net.errore = 2;
                }
            }
        }

        /// <summary>
        /// Loads the bit through ld_bit_plc, so unlike PLC_AND it does not accept form 2.
        /// </summary>
        public static void compila_plcLD()
        {
            if (NorvaVan32Net.cmd == "PLC_LD")
            {
                ColdFire.scrivi_push();
                ld_bit_plc();
            }
        }

        /// <summary>
        /// not_plc inverts the value that ld_bit_plc loaded.
        /// </summary>
        public static void compila_plcLDN()
        {
            if (NorvaVan32Net.cmd == "PLC_LDN")
            {
                ColdFire.scrivi_push();
                ld_bit_plc();
                ColdFire.not_plc();
            }
        }

        /// <summary>
        /// OR counterpart of PLC_AND, with the same form rules and error codes as ld_bit.
        /// </summary>
        public static void compila_plcOR()
        {
            if (NorvaVan32Net.cmd == "PLC_OR")
            {
                ColdFire.scrivi_push();
                ld_bit();
                ColdFire.or_plc();
            }
        }

        /// <summary>
        /// The operand is negated by not_d0 before or_plc combines it.
        /// </summary>
        public static void compila_plcORN()
        {
            if (NorvaVan32Net.cmd == "PLC_ORN")
            {
                ColdFire.scrivi_push();
                ld_bit();
                ColdFire.not_d0();
                ColdFire.or_plc();
            }
        }

        /// <summary>
        /// Pops the value saved by a PLC_PUSH and ORs it in; errore is set here because no operand
        /// is parsed.
        /// </summary>
        public static void compila_plcORS()
        {
            if (NorvaVan32Net.cmd == "PLC_ORS")
            {
                ColdFire.scrivi_push();
                ColdFire.pop_d0();
                ColdFire.or_plc();
                NorvaVan32Net.errore = 0;
            }
        }

        /// <summary>
        /// errore is cleared before parsing and is not changed afterwards in this method. plc_out
        /// gets 0 here and 1 for PLC_OUTN.
        /// </summary>
        public static void compila_plcOUT()
        {
            if (NorvaVan32Net.cmd == "PLC_OUT")
            {
                NorvaVan32Net.errore = 0;
                ColdFire.scrivi_push();
                Cp.get_param1(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                ColdFire.plc_out(0);
            }
        }

        public static void compila_plcOUTN()
        {
            if (NorvaVan32Net.cmd == "PLC_OUTN")
            {
                NorvaVan32Net.errore = 0;
                ColdFire.scrivi_push();
                Cp.get_param1(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                ColdFire.plc_out(1);
            }
        }

        /// <summary>
        /// Saves the current result with push_plc for a later PLC_ANDS or PLC_ORS; no operand is
        /// read.
        /// </summary>
        public static void compila_plcPUSH()
        {
            if (NorvaVan32Net.cmd == "PLC_PUSH")
            {
                ColdFire.scrivi_push();
                ColdFire.push_plc();
                NorvaVan32Net.errore = 0;
            }
        }

        /// <summary>
        /// Shares plc_set with PLC_SET, passing 0 instead of 1; no form is checked in this method.
        /// </summary>
        public static void compila_plcRES()
        {
            if (NorvaVan32Net.cmd == "PLC_RES")
            {
                NorvaVan32Net.errore = 0;
                ColdFire.scrivi_push();
                Cp.get_param1(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                ColdFire.plc_set(0);
            }
        }

        public static void compila_plcSET()
        {
            if (NorvaVan32Net.cmd == "PLC_SET")
            {
                NorvaVan32Net.errore = 0;
                ColdFire.scrivi_push();
                Cp.get_param1(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                ColdFire.plc_set(1);
            }
        }

        /// <summary>
        /// Only forms 3 and 4 are accepted, and the second plc_toff argument is 0 for form 3 and 1
        /// for form 4. Any other form sets errore to 2, and nothing is emitted after scrivi_push.
        /// </summary>
        public static void compila_plcTOFF()
        {
            if (NorvaVan32Net.cmd == "PLC_TOFF")
            {
                ColdFire.scrivi_push();
                Cp.get_param1(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                switch (@var.form)
                {
                    case 3:
                        ColdFire.plc_toff(@var.ad, 0);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 4:
                        ColdFire.plc_toff(@var.ad, 1);
                        NorvaVan32Net.errore = 0;
                        break;

                    default:
                        NorvaVan32Net.errore = 2;
                        break;
                }
            }
        }

        /// <summary>
        /// Same form mapping as PLC_TOFF: form 3 passes 0 and form 4 passes 1.
        /// </summary>
        public static void compila_plcTON()
        {
            if (NorvaVan32Net.cmd == "PLC_TON")
            {
                ColdFire.scrivi_push();
                Cp.get_param1(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                switch (@var.form)
                {
                    case 3:
                        ColdFire.plc_ton(@var.ad, 0);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 4:
                        ColdFire.plc_ton(@var.ad, 1);
                        NorvaVan32Net.errore = 0;
                        break;

                    default:
                        NorvaVan32Net.errore = 2;
                        break;
                }
            }
        }

        /// <summary>
        /// Unlike PLC_TON and PLC_TOFF, this accepts form 2 alongside form 3, and both pass 0; form
        /// 4 passes 1.
        /// </summary>
        public static void compila_plcTP()
        {
            if (NorvaVan32Net.cmd == "PLC_TP")
            {
                ColdFire.scrivi_push();
                Cp.get_param1(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                switch (@var.form)
                {
                    case 2:
                    case 3:
                        ColdFire.plc_tp(@var.ad, 0);
                        NorvaVan32Net.errore = 0;
                        break;

                    case 4:
                        ColdFire.plc_tp(@var.ad, 1);
                        NorvaVan32Net.errore = 0;
                        break;

                    default:
                        NorvaVan32Net.errore = 2;
                        break;
                }
            }
        }

        /// <summary>
        /// Mirror of PLC_DOWN through plc_up, likewise limited to forms 6 and 7.
        /// </summary>
        public static void compila_plcUP()
        {
            if (NorvaVan32Net.cmd == "PLC_UP")
            {
                ColdFire.scrivi_push();
                Cp.get_param1(NorvaVan32Net.dati.Substring(NorvaVan32Net.j));
                sbyte form = @var.form;
                if ((form == 6) || (form == 7))
                {
                    ColdFire.plc_up(@var.ad);
                    NorvaVan32Net.errore = 0;
                }
                else
                {
                    NorvaVan32Net.errore = 2;
                }
            }
        }
    }
}
