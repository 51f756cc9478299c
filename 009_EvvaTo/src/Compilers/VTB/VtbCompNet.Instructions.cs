/*
 * Turns parsed VTB source lines into symbol-table entries and intermediate assembly text. The
 * declaration handlers parse uppercase definition text and fill ListVar slots at Nvar, calling
 * IncNvar afterwards, or fill DefineArea at PuntDefine. SostituteAlias expands define names inside
 * other defines' aliases. CodeIstr maps one instruction code and its expression strings onto
 * output lines written through Scrivi101. Keywords are located with BuilderUtils.InStr, where -1
 * means not found, and the Substring and strncpy offsets treat a found position as one-based;
 * expression text comes back from read_function through the shared StrBox field, and errors go
 * through ErrorRaise and end the current handler early.
 */
namespace EvvaTo.Compilers.VTB
{
    using System.Globalization;
    using Utility;
    public partial class VtbCompNet
    {
        /// <summary>
        /// Registers a variable declared as NAME AS TYPE AT pos ID index. The name is the text
        /// before the first space, the type sits between AS and AT, and the address packs the two
        /// numbers as pos*256+index. The type must match a TipiVar entry in slots 1 to 53 whose
        /// Code is VAR_SDO, and that entry's index is stored as the new entry's Tipo.
        /// </summary>
        private void CercaVarSdo(string str)
        {
            int i, k1, k2, k3;
            string? tipo = string.Empty;
            string? pos = string.Empty;
            string? t = string.Empty;
            string? tiposdo = string.Empty;
            string? tipoloc = string.Empty;
            string? Lt = string.Empty;
            int ind, npos;

            // DiscrDefine writes the cleaned definition into Lt; every later search runs on its
            // uppercase form, so type names are compared in uppercase.
            DiscrDefine(str, ref Lt);
            Lt = Lt.ToUpper(CultureInfo.InvariantCulture).TrimEnd();

            k1 = BuilderUtils.InStr(0, Lt, " ");
            BuilderUtils.strncpy(ref tipo, Lt, k1 - 1);
            // A name already known to ContrDup is rejected with error 2 before anything else is
            // parsed.
            if(ContrDup(tipo))
            {
                ErrorRaise(SyntaxError[2], -1, tipo, 2);
                return;
            }

            // Each keyword is searched with a space on both sides, so it must stand as a separate
            // word; with one-based positions, Substring(k + 3) starts just after the keyword and
            // its trailing space.
            k1 = BuilderUtils.InStr(0, Lt, " AS ");
            k2 = BuilderUtils.InStr(0, Lt, " AT ");
            k3 = BuilderUtils.InStr(0, Lt, " ID ");
            // tiposdo is the text between AS and AT, pos the text between AT and ID, and t
            // everything after ID, each trimmed.
            BuilderUtils.strncpy(ref tiposdo, Lt.Substring(k1 + 3), k2 - k1 - 3);
            tiposdo = tiposdo.Trim();
            BuilderUtils.strncpy(ref pos, Lt.Substring(k2 + 3), k3 - k2 - 3);
            pos = pos.Trim();
            t = Lt.Substring(k3 + 3).Trim();
            // Worked example: AT 2 ID 5 gives npos = 2 * 256 + 5 = 517, which becomes the entry's
            // Addr.
            npos = ValueConverter.Val(pos);
            npos *= 256;
            ind = ValueConverter.Val(t);
            npos += ind;

            if (k1 != -1)
            {
                // Slot 0 of TipiVar is not examined; the first slot in 1 to 53 with both the same
                // type name and the VAR_SDO code wins.
                for (i = 1; i <= 53; i++)
                {
                    if (TipiVar[i].Tipo == tiposdo && (TipiVar[i].Code == (int)VAR_CODE.VAR_SDO))
                    {
                        // Vettore 0 with Vect 1 is the single-element form; CercaVarVSD sets
                        // Vettore 1 and a larger Vect for a declared count.
                        ListVar[Nvar].Code = (sbyte)VAR_CODE.VAR_SDO;
                        ListVar[Nvar].Nome = tipo;
                        ListVar[Nvar].Tipo = (sbyte)i;
                        ListVar[Nvar].Addr = npos;
                        ListVar[Nvar].Vettore = 0;
                        ListVar[Nvar].Vect = 1;
                        ListVar[Nvar].IsFunc = 0;
                        // TotalVarSdo counts the entries registered here; IncNvar is called only
                        // after the Nvar slot is completely filled, as in the other ListVar
                        // handlers of this file.
                        TotalVarSdo++;
                        IncNvar();
                        return;
                    }
                }

                // Reached when no TipiVar entry matches the type; error 3 reports the whole
                // uppercase line, as it does when AS is missing.
                ErrorRaise(SyntaxError[3], -1, Lt, 3);
            }
            else
                ErrorRaise(SyntaxError[3], -1, Lt, 3);
        }
        /// <summary>
        /// Registers a variable declared as NAME AS TYPE or NAME(n) AS TYPE against a TipiVar entry
        /// whose Code is VAR_VSD. A count in parentheses makes the entry an array with Vettore 1
        /// and Vect n; without one Vect stays 1. Each accepted declaration takes its address from
        /// the running TotalVarVSD counter.
        /// </summary>
        private void CercaVarVSD(string str)
        {
            sbyte vet;
            int max, k1, k2, k3, u;
            string? tipo = string.Empty;
            string? lun = string.Empty;
            string? tipoloc = string.Empty;
            string? Lt = string.Empty;

            DiscrDefine(str, ref Lt);
            Lt = Lt.ToUpper(CultureInfo.InvariantCulture).TrimEnd();

            // k2 keeps the position of the first space so that the later AS search starts after
            // the name instead of inside it.
            k3 = BuilderUtils.InStr(0, Lt, " ");
            k2 = k3;
            BuilderUtils.strncpy(ref tipo, Lt, k3 - 1);
            max = 1;
            vet = 0;
            // The reserved form _VETT_VSD() skips the duplicate and type checks and registers an
            // array entry at address 0 whose length is LenAreaVSD; no Code is assigned to it here.
            if (tipo == "_VETT_VSD()")
            {
                ListVar[Nvar].Nome = "_VETT_VSD";
                ListVar[Nvar].Tipo = (sbyte)tVAR.VAR_VSD_ARRAY;
                ListVar[Nvar].Addr = 0;
                ListVar[Nvar].Vect = LenAreaVSD;
                ListVar[Nvar].Vettore = 1;

                IncNvar();
                return;
            }

            // For NAME(n), lun gets the text between the parentheses and tipo is cut back to the
            // part before '('. Example: BUF(10) gives tipo BUF, max 10 and vet 1. A '(' without a
            // ')' raises error 1.
            k3 = BuilderUtils.InStr(0, tipo, "(");
            if (k3 != -1)
            {
                u = BuilderUtils.InStr(0, tipo, ")");
                if (u == -1)
                {
                    ErrorRaise(SyntaxError[1], -1, tipo, 1);
                    return;
                }
                BuilderUtils.strncpy(ref lun, tipo.Substring(k3), u - k3 - 1);
                max = ValueConverter.Val(lun);
                tipo = tipo.Substring(0, k3 - 1);
                vet = 1;
            }

            // The duplicate check runs on the bare name, after any count has been stripped off.
            if (ContrDup(tipo))
            {
                ErrorRaise(SyntaxError[2], -1, tipo, 2);
                return;
            }

            // AS is searched without surrounding spaces, starting at the first space; the type
            // name is all text after it, trimmed.
            k3 = BuilderUtils.InStr(k2, Lt, "AS");
            if (k3 != -1)
            {
                lun = Lt.Substring(k3 + 2).Trim();

                for (k1 = 1; k1 <= 53; k1++)
                {
                    if (TipiVar[k1].Tipo == lun && (TipiVar[k1].Code == (int)VAR_CODE.VAR_VSD))
                    {
                        ListVar[Nvar].Code = (sbyte)VAR_CODE.VAR_VSD;
                        ListVar[Nvar].Nome = tipo;
                        ListVar[Nvar].Tipo = (sbyte)k1;
                        ListVar[Nvar].Vettore = vet;
                        // TotalVarVSD advances by 18 for each accepted declaration, so three
                        // declarations in a row receive the addresses 0, 18 and 36.
                        ListVar[Nvar].Addr = TotalVarVSD;
                        TotalVarVSD += 18;
                        ListVar[Nvar].Vect = max;
                        ListVar[Nvar].IsFunc = 0;

                        IncNvar();
                        return;
                    }
                }

                ErrorRaise(SyntaxError[3], -1, Lt, 3);
            }
            else
                ErrorRaise(SyntaxError[3], -1, Lt, 3);
        }
        /// <summary>
        /// Declares NAME AS SOURCE.bit or NAME AS SOURCE(n).bit, an entry that points at one bit of
        /// an existing variable. Its Addr is the source's Addr plus a byte offset for element n,
        /// BitOrg holds the bit number, TipoOrg the source's type and Tipo the caller-supplied
        /// InpOp. Lt is passed by reference and is overwritten with its cleaned uppercase form,
        /// which the caller therefore sees afterwards.
        /// </summary>
        private void CercaVarBit(ref string Lt, int InpOp)
        {
            int us, usb, k3, last;
            string? NomeVar = string.Empty;
            string? NomeVarDest = string.Empty;
            string? lun = string.Empty;
            string? bit_str = string.Empty;
            string? strnum = string.Empty;
            int num = -1;

            DiscrDefine(Lt, ref Lt);
            Lt = Lt.ToUpper(CultureInfo.InvariantCulture).TrimEnd();

            k3 = BuilderUtils.InStr(0, Lt, " ");
            us = k3;

            // The new name is the text before the first space and must not already exist; the
            // error text shows both the name and the line.
            BuilderUtils.strncpy(ref NomeVar, Lt, k3 - 1);

            if (ContrDup(NomeVar))
            {
                string? str1 = "Var:" + NomeVar + " - " + Lt;
                ErrorRaise(SyntaxError[2], -1, str1, 2);
                return;
            }

            // The AS search starts at the first space, so it never matches inside the new name.
            k3 = BuilderUtils.InStr(us, Lt, "AS");
            if (k3 != -1)
            {
                /*
                 * Estraggo Nome della Variabile Origine
                 * e la salvo in NomeVarDest  
                 */
                last = BuilderUtils.InStr(k3, Lt, ".");
                if (last == -1)
                {
                    ErrorRaise(SyntaxError[3], -1, Lt, 3);
                    return;
                }
                // The loop walks forward to the last dot after AS, so a source name containing
                // dots keeps them and only the final segment is read as the bit number. Example:
                // AS S.A.3 yields the source S.A and bit 3.
                int new_pos = last;
                while (true)
                {
                    last = BuilderUtils.InStr(last + 1, Lt, ".");
                    if (last == -1)
                        break;
                    new_pos = last;
                }

                last = new_pos;

                BuilderUtils.strncpy(ref NomeVarDest, Lt.Substring(k3 + 2), last - k3 - 3);
                NomeVarDest = NomeVarDest.Trim();

                // An optional (n) after the source name is an element index: bit_str takes the
                // text inside the parentheses, atoi converts it, and the name is cut back to the
                // part before '('.
                usb = BuilderUtils.InStr(0, NomeVarDest, "(");
                if (usb != -1)
                {
                    bit_str = NomeVarDest.Substring(usb);
                    NomeVarDest = NomeVarDest.Substring(0, usb - 1);

                    usb = BuilderUtils.InStr(0, bit_str, ")");
                    bit_str = bit_str.Substring(0, usb - 1).Trim();
                    num = BuilderUtils.atoi(bit_str);
                }

                // Here the check has to succeed, because the source must be a known variable;
                // otherwise error 4 names it at NlineaReal. The entry read below at AddrListVar is
                // treated as this source, and nothing in this method sets AddrListVar, so it must
                // point at the source's entry once ContrDup returns true.
                if (ContrDup(NomeVarDest) == false)
                {
                    ErrorRaise(SyntaxError[4] + NomeVarDest, NlineaReal, "", 4);
                    return;
                }

                /* Estraggo il numero di BIT */
                strnum = Lt.Substring(last).Trim();

                // The bit number is the text after the last dot and must be numeric, and a
                // string-typed source is refused with the same error 7.
                if (BuilderUtils.IsNumeric(strnum) == false)
                {
                    ErrorRaise(SyntaxError[7], -1, NomeVarDest + "." + strnum, 7);
                    return;
                }

                if (ListVar[AddrListVar].Tipo == (sbyte)tVAR.VAR_STR)
                {
                    ErrorRaise(SyntaxError[7], -1, NomeVarDest + "." + strnum, 7);
                    return;
                }

                // The element size in bytes is 1 by default, 2 for VAR_UINT and VAR_SINT, and 4
                // for VAR_LONG. Example: a LONG source with index 3 gives num = 3 * 4 = 12, so
                // Addr is the source's Addr plus 12; with no index num is 0 and Addr equals the
                // source's Addr.
                int offset;
                if (num != -1)
                {
                    offset = 1;
                    if ((ListVar[AddrListVar].Tipo == (int)tVAR.VAR_UINT) ||
                        (ListVar[AddrListVar].Tipo == (int)tVAR.VAR_SINT))
                    {
                        offset = 2;
                    }

                    if (ListVar[AddrListVar].Tipo == (int)tVAR.VAR_LONG)
                    {
                        offset = 4;
                    }

                    num = num * offset;
                }
                else num = 0;

                us = (sbyte)ValueConverter.Val(strnum);

                // The new entry is coded VAR_DWORD whatever the source's type, and that type is
                // kept separately in TipoOrg.
                ListVar[Nvar].Code = (sbyte)VAR_CODE.VAR_DWORD;
                ListVar[Nvar].Nome = NomeVar;
                ListVar[Nvar].Tipo = (sbyte)InpOp;
                ListVar[Nvar].Addr = ListVar[AddrListVar].Addr + num;
                ListVar[Nvar].Vettore = 0;
                ListVar[Nvar].Vect = 1;
                ListVar[Nvar].IsFunc = 0;
                ListVar[Nvar].TipoOrg = ListVar[AddrListVar].Tipo;
                ListVar[Nvar].BitOrg = (sbyte)us;

                IncNvar();         /* Totale variabili create        */
            }
            else
            {
                ErrorRaise(SyntaxError[3], -1, Lt, 3);
            }
        }
        /// <summary>
        /// Records a define written as NAME AS ALIAS in DefineArea at PuntDefine. The name is the
        /// text before the first space; AS is located in an uppercase copy, but the name and the
        /// alias are both cut from the original Lt, so they keep their case. A duplicate name
        /// raises error 5 and a missing AS raises error 6.
        /// </summary>
        private void CercaDefine(string Lt)
        {
            int k1;
            string? NomeDef = string.Empty;
            string? AliasDef = string.Empty;
            string? LtUpper = string.Empty;

            k1 = BuilderUtils.InStr(0, Lt, " ");
            BuilderUtils.strncpy(ref NomeDef, Lt, k1);
            NomeDef = NomeDef.Trim();
            if (ContrDupDefine(NomeDef))
            {
                ErrorRaise(SyntaxError[5], -1, NomeDef, 5);
                return;
            }

            LtUpper = Lt.ToUpper(CultureInfo.InvariantCulture);
            k1 = BuilderUtils.InStr(0, LtUpper, " AS ");
            if (k1 != -1)
            {
                // ToUpper keeps the string length, so the position found in LtUpper indexes Lt
                // directly.
                AliasDef = Lt.Substring(k1 + 3).Trim();

                DefineArea[PuntDefine].Nome = NomeDef;
                DefineArea[PuntDefine].Alias = AliasDef;
                PuntDefine++;
            }
            else
            {
                ErrorRaise(SyntaxError[6], -1, Lt, 6);
            }
        }
        /// <summary>
        /// Expands define names inside the aliases of other defines. For each define name a1, every
        /// alias is searched, and a hit is replaced only when the characters around it pass the
        /// operator_index or space-or-control test below, or the hit touches the start or end of
        /// the alias. After a replacement the same alias is scanned again, which also catches later
        /// occurrences and names brought in by the inserted text.
        /// </summary>
        private void SostituteAlias()
        {
            int strloc, y, i1, ik, ik1;
            string? a1 = string.Empty;
            string? a2 = string.Empty;
            string? a3 = string.Empty;
            string? a4 = string.Empty;

            ik = 0;
            ik1 = 0;
            for (y = 0; y < PuntDefine; y++)
            {
                a1 = DefineArea[y].Nome;

                for (i1 = 0; i1 < PuntDefine; i1++)
                {
                // L1 repeats the search from ik1: when ContrFraVirg accepts the found position,
                // that hit is passed over and the search resumes one character further on.
                L1:
                    strloc = BuilderUtils.InStr(ik1, DefineArea[i1].Alias, a1);
                    if (ContrFraVirg(strloc, DefineArea[i1].Alias))
                    {
                        ik1 = strloc + 1;
                        goto L1;
                    }

                    // ik1 is reset so the next search, on this alias or the next one, starts from
                    // the beginning again.
                    ik1 = 0;

                    /*  L'alias e' trovato all'interno dell'altro alias */
                    if (strloc != -1)
                    {
                        ik = 0;
                        bool flag = false;

                        // strloc 1 means the name opens the alias, so there is no preceding
                        // character and only the following one decides.
                        if (strloc == 1)
                        {
                            flag = true; //Esce la presenza di un separatore
                        }

                        if (flag == false)
                        {
                            /*
                         * ALIAS PLACE VARIABILE.AB                 | ALIAS PLACE VARIABILE
                         */
                            if ((strloc - 1 + a1.Length) == DefineArea[i1].Alias.Length)
                            {
                                /* Controllo se e' presente un . fra alias precedente e alias attuale */
                                if (strloc > 2)
                                {
                                    // The name ends the alias and starts at its third character or
                                    // later, so only the preceding character is tested: an
                                    // operator or a space or control character allows the
                                    // replacement.
                                    BuilderUtils.SetChar(ref a3, 0, DefineArea[i1].Alias[strloc - 2]);
                                    if ((operator_index(a3) > 0) || (a3[0] <= ' '))
                                    {
                                        ik = 1;
                                        goto fine;
                                    }
                                    ik = 0;
                                    goto fine;
                                } /* fine strloc>2 */

                                // Reached when the name ends the alias and starts at its second
                                // character; the replacement is made without testing the first
                                // character.
                                ik = 1;
                                goto fine;
                            }

                            /*
                         * ASD ALIAS PLACE "ASD.ALIAS"              | TMP.ALIAS
                         */
                            char tmpChar = DefineArea[i1].Alias[strloc - 2];
                            // The name sits inside the alias: a3 now holds the preceding
                            // character, which the block below tests first.
                            BuilderUtils.SetChar(ref a3, 0, tmpChar);
                        }

                        // For a name at the start, a3 becomes the following character, or '\0'
                        // when the name fills the whole alias; '\0' passes the <= ' ' test, so an
                        // alias equal to the name is replaced. A following character that fails
                        // leaves ik at 0, because the block below tests the same a3 again.
                        if (flag)
                        {
                            if (a1.Length >= DefineArea[i1].Alias.Length)
                                BuilderUtils.SetChar(ref a3, 0, '\0');
                            else
                            {
                                BuilderUtils.SetChar(ref a3, 0, DefineArea[i1].Alias[strloc - 1 + a1.Length]);
                            }
                            /* Devo controllare se il carattere precedente e' un operatore */
                            if ((operator_index(a3) > 0) || (a3[0] <= ' '))
                            {
                                ik = 1;
                                goto fine;
                            }
                        }

                        /*
                         * ALIAS PLACE "VARIABILE.ALIAS",          | TMP.ALIAS
                         * ALIAS PLACE "VARIABILE+ALIAS",          | 1+ALIAS
                         */
                        if ((operator_index(a3) > 0) || (a3[0] <= ' '))
                        {
                            if (a1.Length >= DefineArea[i1].Alias.Length)
                                BuilderUtils.SetChar(ref a3, 0, '\0');
                            else
                            {
                                BuilderUtils.SetChar(ref a3, 0, DefineArea[i1].Alias[strloc - 1 + a1.Length]);
                            }
                            // Both neighbours of the name passed the test, so the hit is marked
                            // for replacement.
                            if ((operator_index(a3) > 0) || (a3[0] <= ' '))
                            {
                                ik = 1;
                            }
                        }
                    // Worked example: defines W AS 10 and H AS W * 2. With a1 = W, the hit in H's
                    // alias is at 1 and followed by a space, so ik is 1; a2 is the empty prefix,
                    // a4 is " * 2", and H's alias becomes "10 * 2".
                    fine:
                        if (ik != 0)
                        {
                            BuilderUtils.strncpy(ref a2, DefineArea[i1].Alias, strloc - 1);
                            a4 = DefineArea[i1].Alias.Substring(strloc - 1 + a1.Length);
                            a2 += DefineArea[y].Alias + a4;
                            DefineArea[i1].Alias = a2;
                            // Decrementing i1 makes the loop revisit the same alias after the
                            // replacement, so every remaining qualifying occurrence is handled
                            // before the next alias.
                            i1--;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes the intermediate code for one instruction code Istr, using Espr as the main
        /// operand text and Espr1 as a second one for the increment, decrement and line-start
        /// cases. Operands are compiled with read_function, and the resulting StrBox text is then
        /// patched: a mnemonic is prefixed, an immediate is rewritten, or PROPL becomes PROPF.
        /// Function declare and function return calls must alternate, since they share CompFunc,
        /// SaveNvar, RetFunzTipo and TempNomeVarStru. Codes without a case produce nothing.
        /// </summary>
        private void CodeIstr(int Istr, string Espr, string Espr1)
        {
            int k, k1, k2, k3, u, m, num, num1, flag;
            string? cp = string.Empty;
            string? str2 = string.Empty;
            string? str = string.Empty;
            string? str1 = string.Empty;
            string? cs = string.Empty;
            int nblocco;
            string? Ris = string.Empty;

            // StrBox is cleared first so that the text inspected after read_function or InsertBox
            // belongs to this instruction alone.
            StrBox = string.Empty;

            switch (Istr)
            {
                // These two codes only switch EnableProperty on or off and write no output.
                case (int)eVtbInstr.VTB_VETTORE_X:
                    EnableProperty = true;
                    break;
                case (int)eVtbInstr.VTB_ATTENDI_DOWN_ELEM:
                    EnableProperty = false;
                    break;
                case (int)eVtbInstr.ISTR_VETTORE_SDO:
                case (int)eVtbInstr.VTB_VARVEL_CERCA:
                case (int)eVtbInstr.ISTR_VARLET:
                case (int)eVtbInstr.ISTR_VARORD:
                case (int)eVtbInstr.ISTR_VARTMH:
                case (int)eVtbInstr.ISTR_VARTMS:
                case (int)eVtbInstr.ISTR_VARTMA:
                case (int)eVtbInstr.ISTR_VARTMP:
                case (int)eVtbInstr.ISTR_VARTMD:
                case (int)eVtbInstr.VTB_VARCOR_X:
                    // The operand is the text after the first PUSB in the compiled code; with
                    // one-based positions, k + 4 skips the four letters and the separator after
                    // them. A missing PUSB raises error 8.
                    read_function(Espr, ref str2);
                    k = BuilderUtils.InStr(0, StrBox, "PUSB");
                    if (k == -1)
                    {
                        ErrorRaise(SyntaxError[8], NlineaReal, "", 8);
                        return;
                    }

                    str = StrBox.Substring(k + 4);
                    BuilderUtils.sprintf(ref cp, "{0} {1}", Istruzioni[Istr], str);

                    Scrivi101(cp);
                    break;
                case (int)eVtbInstr.VTB_VELA:
                    Scrivi101(Istruzioni[Istr]);
                    break;
                case (int)eVtbInstr.VTB_VELA_AGHI:
                    Scrivi101(Istruzioni[Istr]);
                    break;
                case (int)eVtbInstr.VTB_VELA_MAX:
                    Scrivi101(Istruzioni[Istr]);
                    break;
                case (int)eVtbInstr.VTB_VARINITMEM:
                case (int)eVtbInstr.VTB_VARPCA:
                case (int)eVtbInstr.VTB_VARPCB:
                case (int)eVtbInstr.VTB_VARC210:
                case (int)eVtbInstr.VTB_VARPRZ:
                case (int)eVtbInstr.VTB_VARPSA:
                case (int)eVtbInstr.VTB_VARSNSD:
                case (int)eVtbInstr.VTB_VARSNSL:
                    read_function(Espr, ref str2);
                    // Only PUS is sought here, so the first mnemonic beginning with those letters,
                    // such as PUSH, PUSB or PUSP, is accepted; the cut at k + 4 again skips four
                    // letters and one separator.
                    k = BuilderUtils.InStr(0, StrBox, "PUS");
                    if (k == -1)
                    {
                        ErrorRaise(SyntaxError[8], NlineaReal, "", 8);
                        return;
                    }

                    str = StrBox.Substring(k + 4);
                    BuilderUtils.sprintf(ref cp, "{0} {1}", Istruzioni[Istr], str);

                    Scrivi101(cp);
                    break;
                // These codes need a PUSH operand; an immediate value introduced by '#' is parsed
                // and may be narrowed from LONG to INT before the mnemonic is prefixed.
                case (int)eVtbInstr.ISTR_WN_LETT_LIFE:
                case (int)eVtbInstr.ISTR_WN_PON_SET:
                case (int)eVtbInstr.ISTR_WN_PON_CLR:
                case (int)eVtbInstr.ISTR_WN_RST_CYCLE:
                case (int)eVtbInstr.ISTR_WN_TEST_LAUNCH:
                case (int)eVtbInstr.ISTR_WN_RST_LAUNCH:
                case (int)eVtbInstr.ISTR_WN_SET_LAUNCH:
                    read_function(Espr, ref str2);
                    cp = StrBox;
                    k = BuilderUtils.InStr(0, cp, "PUSH");
                    if (k == -1)
                    {
                        ErrorRaise(SyntaxError[8], NlineaReal, "", 8);
                        return;
                    }

                    /* verifivo la presenza di neg  */
                    k1 = BuilderUtils.InStr(k, cp, "#");
                    // Without an immediate, the whole operand after PUSH is copied unchanged.
                    if (k1 == -1)
                    {
                        str = cp.Substring(k + 4);
                        BuilderUtils.sprintf(ref cp, "{0} {1}", Istruzioni[Istr], str);
                    }
                    else
                    {
                        // The number runs from after '#' to just before the next comma, and a NEG
                        // found after that comma flips its sign.
                        k2 = BuilderUtils.InStr(k1, cp, ",");
                        BuilderUtils.strncpy(ref str1, cp.Substring(k1), k2 - k1 - 1);
                        str1 = str1.Trim();
                        flag = ValueConverter.Val(str1);
                        k3 = BuilderUtils.InStr(k2, cp, "NEG");
                        if (k3 != -1)
                        {
                            flag = -flag;
                        }

                        /* Forzo long -> integer se il numero è compreso tra (-32768 e 32767)*/
                        if (flag >= -32768 && flag <= 32767)
                        {
                            // A value from -32768 to 32767 fits a 16-bit signed integer, so the
                            // LONG after the comma is overwritten in place with INT and a space,
                            // keeping the string length. Example: #5,1,LONG becomes #5,1,INT
                            // followed by a space.
                            u = BuilderUtils.InStr(k2, cp, "LONG");
                            BuilderUtils.SetChar(ref cp, u, 'N');
                            BuilderUtils.SetChar(ref cp, u - 1, 'I');
                            BuilderUtils.SetChar(ref cp, u + 1, 'T');
                            BuilderUtils.SetChar(ref cp, u + 2, ' ');
                        }

                        // With NEG, the text from after '#' up to just before NEG is written
                        // behind #-; otherwise everything after '#' follows a plain #.
                        if (k3 != -1)
                        {
                            BuilderUtils.strncpy(ref str, cp.Substring(k1), k3 - k1 - 1);
                            BuilderUtils.sprintf(ref cp, "{0} #-{1}", Istruzioni[Istr], str);
                        }
                        else
                        {
                            str = cp.Substring(k1);
                            BuilderUtils.sprintf(ref cp, "{0} #{1}", Istruzioni[Istr], str);
                        }
                    }

                    Scrivi101(cp);
                    break;
                // Writes a GOSUB to the master event routine, then a CALL whose target depends on
                // Is32Bit; on a 32-bit target with TipoNg 2 the error is raised after the GOSUB
                // line has already been written.
                case (int)eVtbInstr.VTB_MASTER_EVENT:
                    WriteDebugFile(NlineaReal, -1, -1, "");
                    Scrivi101("GOSUB _$MASTER_EVENT");
                    if (Is32Bit == false)
                    {
                        Scrivi101("CALL #16745352,VOID,");
                    }
                    else
                    {
                        if (TipoNg == 2)
                        {
                            ErrorRaise(SyntaxError[ISTR_PLC_CDOWN], NlineaReal, "", ISTR_PLC_CDOWN);
                            return;
                        }

                        Scrivi101("CALL #131096,VOID,");
                    }
                    break;
                case (int)eVtbInstr.VTB_ERRORE:
                    break;
                case (int)eVtbInstr.VTB_STRING:
                    BuilderUtils.sprintf(ref str, "{0} {1}", Istruzioni[Istr], Espr);
                    Scrivi101(str);
                    break;
                case (int)eVtbInstr.VTB_PUSH_STRING:
                    BuilderUtils.sprintf(ref str, "PUSH #{0},1,STRING", Espr);
                    Scrivi101(str);
                    break;
                case (int)eVtbInstr.VTB_INIZIO_PROT:
                    Scrivi101(Istruzioni[Istr]);
                    break;
                case (int)eVtbInstr.VTB_FINE_PROT:
                    Scrivi101(Istruzioni[Istr]);
                    break;
                // Opens a function body; Espr holds the name, a space and the return type. A
                // declaration while another is open raises error 31, and a name already present in
                // TotalLabel up to PuntLabel is refused.
                case (int)eVtbInstr.VTB_FUNC_DECL:

                    if (CompFunc != 0)
                    {
                        ErrorRaise(SyntaxError[31], -1, "", 31);
                        return;
                    }

                    // RetFunzTipo keeps the text after the first space for the RETURN_FUNCTION
                    // lines that VTB_RETURN and VTB_FUNC_RETURN write, and Espr is cut back to the
                    // bare name.
                    k1 = BuilderUtils.InStr(0, Espr, " ");
                    RetFunzTipo = Espr.Substring(k1);
                    Espr = Espr.Substring(0, k1 - 1);

                    // VTB_FUNC_RETURN sets Nvar back to this value, so the ListVar slots filled
                    // inside the function become free again once it closes.
                    SaveNvar = Nvar;

                    for (k = 0; k < PuntLabel; k++)
                    {
                        if (TotalLabel[k] == Espr)
                        {
                            ErrorRaise(SyntaxError[ISTR_PLC_AND], -1, "", ISTR_PLC_AND);
                            return;
                        }
                    }

                    // With debugging on, the function name is logged with its tag and a #FUNCTION#
                    // marker with the source line goes to _dbg.
                    if (UseDebug)
                    {
                        Ris = "-4 &";
                        Ris += Espr;
                        WriteDebugFile(NlineaReal, -1, -1, Ris);
                        BuilderUtils.fprintf(_dbg, "#FUNCTION# {0} @{1}\n", Espr, NlineaReal);
                    }

                    // CompFunc 1 marks an open function; while it is set, VTB_RETURN writes
                    // RETURN_FUNCTION instead of RETURN.
                    CompFunc = 1;
                    BuilderUtils.sprintf(ref cp, "{0} {1} ", Istruzioni[Istr], Espr);
                    UltimaFunc = Espr;
                    UltimaNlinea = NlineaReal;

                    Scrivi101(cp);
                    // TotalVarStack and TotalVarStackNeg restart for every function, at 0 and 2
                    // respectively.
                    TotalVarStack = 0;
                    TotalVarStackNeg = 2;

                    /* prendo il vecchio nome di var stru di quella function */
                    SaveTempNomeVarStru = TempNomeVarStru;
                    // The previous structure name is saved in SaveTempNomeVarStru and restored by
                    // VTB_FUNC_RETURN, so _?TASKFUNC_TEMP_STRU is used only inside the function
                    // body.
                    BuilderUtils.sprintf(ref TempNomeVarStru, "_?TASKFUNC_TEMP_STRU");
                    break;
                // Closes the function opened by VTB_FUNC_DECL; with no open function the call
                // raises ISTR_PLC_CUP and writes nothing.
                case (int)eVtbInstr.VTB_FUNC_RETURN:
                    /* controllo se function_enddeclare senza function_declare */
                    if (CompFunc == 0)
                    {
                        ErrorRaise(SyntaxError[ISTR_PLC_CUP], NlineaReal, "", ISTR_PLC_CUP);
                        return;
                    }

                    WriteDebugFile(NlineaReal, -2, -7, "");

                    Nvar = SaveNvar;
                    BuilderUtils.sprintf(ref cp, "RETURN_FUNCTION {0} ", RetFunzTipo);
                    // StackSize is consumed in order: PuntStackSize advances at each function
                    // close, so the nth function closed reports the nth entry.
                    BuilderUtils.fprintf(_dbg, "#ENDFUNCTION# @{0} ${1}\n", NlineaReal, StackSize[PuntStackSize]);
                    Scrivi101(cp);
                    CompFunc = 0;
                    PuntStackSize++;
                    /* recupero il vecchio nome di var stru di quella function */
                    TempNomeVarStru = SaveTempNomeVarStru;
                    break;
                // VTB_BIT and VTB_BITNEG pass Espr to the stack-variable search and then call
                // WriteTmpDbg; no output line is written here.
                case (int)eVtbInstr.VTB_BIT:
                    CercaVarStack(Espr);
                    WriteTmpDbg();
                    break;
                case (int)eVtbInstr.VTB_BITNEG:
                    CercaVarStackNeg(Espr);
                    WriteTmpDbg();
                    break;
                // Define_Ctrl is 1 only while read_function runs. When the compiled text contains
                // FLOAT, the fifth character of StrBox is set to F, the same edit that the
                // ISTR_WHILE case applies to a leading PROPL to make PROPF.
                case (int)eVtbInstr.ISTR_PCAST:
                    Define_Ctrl = 1;
                    read_function(Espr, ref Ris);
                    Define_Ctrl = 0;
                    k1 = BuilderUtils.InStr(0, StrBox, "FLOAT");
                    if (k1 == -1)
                    {
                        Scrivi101(StrBox);
                        break;
                    }

                    BuilderUtils.SetChar(ref StrBox, 4, 'F');

                    Scrivi101(StrBox);
                    break;
                case (int)eVtbInstr.ISTR_PREF:
                    Define_Ctrl = 1;
                    // A task temporary-structure name, one containing both _?TASK and _TEMP_STRU,
                    // that ends in [0] loses that subscript before it is compiled. Example:
                    // X_?TASKY_TEMP_STRU[0] is compiled as X_?TASKY_TEMP_STRU.
                    k = BuilderUtils.InStr(0, Espr, "_?TASK");
                    if (k != -1)
                    {
                        k = BuilderUtils.InStr(0, Espr, "_TEMP_STRU");
                        if (k != -1)
                        {
                            k = Espr.Length;
                            if (Espr[k - 1] == ']' && Espr[k - 2] == '0' && Espr[k - 3] == '[')
                            {
                                Espr = Espr.Substring(0, k - 3);
                            }
                        }
                    }

                    read_function(Espr, ref Ris);

                    // If Define_Ctrl is still 1 after read_function, StrBox is replaced by a PROPL
                    // line followed by a LONG push of Val(Ris); if read_function cleared it, the
                    // compiled text is kept.
                    if (Define_Ctrl == 1)
                    {
                        BuilderUtils.sprintf(ref StrBox, "PROPL\r\nPUSH #{0},1,LONG\r\n", ValueConverter.Val(Ris));
                    }

                    Define_Ctrl = 0;
                    Scrivi101(StrBox);
                    IsAddr = 0;
                    break;
                case (int)eVtbInstr.ISTR_PSPE:
                    Scrivi101(Istruzioni[Istr]);
                    break;
                case (int)eVtbInstr.ISTR_PMSK:
                    Scrivi101(Istruzioni[Istr]);
                    break;
                case (int)eVtbInstr.ISTR_PORX:
                    Scrivi101(Istruzioni[Istr]);
                    break;
                case (int)eVtbInstr.ISTR_PANX:
                    Scrivi101(Istruzioni[Istr]);
                    break;
                case (int)eVtbInstr.ISTR_PMUX:
                    Scrivi101(Istruzioni[Istr]);
                    break;
                case (int)eVtbInstr.ISTR_PDIVBC:
                    Scrivi101(Istruzioni[Istr]);
                    break;
                case (int)eVtbInstr.ISTR_PSUBBC:
                    Scrivi101(Istruzioni[Istr]);
                    break;
                // With debugging on, an operand not starting with '#' is logged with the text
                // before its first comma; k1-- turns the one-based comma position into the length
                // of that prefix. Example: AB,1 has its comma at 3, so AB is logged.
                case (int)eVtbInstr.ISTR_PDIVX:
                    if (UseDebug)
                    {
                        if (Espr[0] != '#')
                        {
                            Ris = "-6 &";
                            k1 = BuilderUtils.InStr(0, Espr, ",");
                            if (k1 > 0)
                            {
                                k1--;
                            }

                            str2 = Espr.Substring(0, k1);
                            Ris += str2;
                            WriteDebugFile(NlineaReal, -1, -1, Ris);
                        }
                        else
                        {
                            WriteDebugFile(NlineaReal, -1, -1, "");
                        }
                    }

                    BuilderUtils.sprintf(ref cp, "{0} {1}", Istruzioni[Istr], Espr);
                    Scrivi101(cp);
                    break;
                case (int)eVtbInstr.ISTR_PROT:
                    Scrivi101("_$PROT");
                    break;
                case (int)eVtbInstr.ISTR_PUNPROT:
                    Scrivi101("_$UNPROT");
                    break;
                // UseDelegate is true only while the operand is compiled; the compiled text is
                // written first, then a CALL to #STACK.
                case (int)eVtbInstr.ISTR_STACK:
                    UseDelegate = true;
                    read_function(Espr, ref cp);
                    Scrivi101(StrBox);
                    BuilderUtils.sprintf(ref cp, "CALL #STACK,VOID,VOID");
                    Scrivi101(cp);
                    UseDelegate = false;
                    break;
                // Writes an assignment whose operand is the compiled text from the first '@' on;
                // the mnemonic depends on LivelloCompila and on the destination's prefix.
                case (int)eVtbInstr.ISTR_LETOBJ:
                    read_function(Espr, ref cp);
                    if (LivelloCompila < (int)eVtbLevel.VTB_L4)
                    {
                        str = "ASSIGN ";
                    }
                    else
                    {
                        // From level L4 onward, destinations starting with "?FUNC_" use ASSISS
                        // instead of ASSIGN. Shorter destinations always use ASSIGN.
                        cp = Espr.Length >= 6 ? Espr.Substring(0, 6) : Espr;
                        str = (cp == "?FUNC_") ? "ASSISS " : "ASSIGN ";
                    }

                    // With a one-based k, Substring(k - 1) keeps the '@' itself. Example: compiled
                    // text xx@V gives @V, written as ASSIGN @V.
                    str1 = StrBox;
                    k = BuilderUtils.InStr(0, str1, "@");
                    str1 = str1.Substring(k - 1);
                    str += str1;

                    Scrivi101(str);
                    break;
                // Increments a variable. Task temporary structures are refused with ISTR_PLC_ORS,
                // and ContrOggetto is 1 only while the operand is compiled.
                case (int)eVtbInstr.ISTR_PINC:

                    k = BuilderUtils.InStr(0, Espr, "_?TASK");
                    if (k != -1)
                    {
                        k = BuilderUtils.InStr(0, Espr, "_TEMP_STRU");
                        if (k != -1)
                        {
                            ErrorRaise(SyntaxError[ISTR_PLC_ORS], NlineaReal, "", ISTR_PLC_ORS);
                            return;
                        }
                    }

                    WriteDebugFile(NlineaReal, -1, -1, "");

                    ContrOggetto = 1;
                    read_function(Espr, ref cp);
                    ContrOggetto = 0;

                    str = StrBox;
                    // When the compiled text contains VECT, INC is appended to the whole text;
                    // otherwise INC takes the operand after the first PUSH, or after PUSP when
                    // there is no PUSH, cut at k + 4.
                    k = BuilderUtils.InStr(0, str, "VECT");
                    if (k != -1)
                    {
                        BuilderUtils.sprintf(ref cp, "{0}INC ", str);
                        Scrivi101(cp);
                    }
                    else
                    {
                        k = BuilderUtils.InStr(0, str, "PUSH");
                        if (k == -1)
                            k = BuilderUtils.InStr(0, str, "PUSP");

                        BuilderUtils.sprintf(ref cp, "INC {0}", str.Substring(k + 4));
                        Scrivi101(cp);
                    }

                    // CercaVarObjLet can return further code in str2, built from Espr and Espr1,
                    // and that code is written only when it is not empty.
                    CercaVarObjLet(Espr, ref str2, Espr1, ref str1);
                    if (str2 != "")
                    {
                        Scrivi101(str2);
                    }
                    break;
                // Mirrors ISTR_PINC with DEC in place of INC, including the refusal of task
                // temporary structures and the trailing CercaVarObjLet output.
                case (int)eVtbInstr.ISTR_PDEC:

                    k = BuilderUtils.InStr(0, Espr, "_?TASK");
                    if (k != -1)
                    {
                        k = BuilderUtils.InStr(0, Espr, "_TEMP_STRU");
                        if (k != -1)
                        {
                            ErrorRaise(SyntaxError[ISTR_PLC_ORS], NlineaReal, "", ISTR_PLC_ORS);
                            return;
                        }
                    }

                    WriteDebugFile(NlineaReal, -1, -1, "");

                    ContrOggetto = 1;
                    read_function(Espr, ref cp);

                    ContrOggetto = 0;

                    str = StrBox;
                    k = BuilderUtils.InStr(0, str, "VECT");
                    if (k != -1)
                    {
                        BuilderUtils.sprintf(ref cp, "{0}DEC ", str);
                        Scrivi101(cp);
                    }
                    else
                    {
                        // As for INC, a PUSP mnemonic is searched for when no PUSH is found.
                        k = BuilderUtils.InStr(0, str, "PUSH");
                        if (k == -1)
                            k = BuilderUtils.InStr(0, str, "PUSP");
                        BuilderUtils.sprintf(ref cp, "DEC {0}", str.Substring(k + 4));
                        Scrivi101(cp);
                    }

                    CercaVarObjLet(Espr, ref str2, Espr1, ref str1);
                    if (str2 != "")
                    {
                        Scrivi101(str2);
                    }
                    break;
                // ISTR_ELSE writes nothing.
                case (int)eVtbInstr.ISTR_ELSE:
                    break;
                // Writes an unconditional jump to the end label of the block that QualeElse finds
                // for LineC. Example: block 3 gives JMP $END_IF3.
                case (int)eVtbInstr.ISTR_IF:
                    nblocco = QualeElse(LineC);
                    WriteDebugFile(NlineaReal, ListIf[nblocco].NlineaREndIf, ListIf[nblocco].NlineaREndIf, "");

                    cp = "JMP $END_IF";
                    BuilderUtils.ltoa(nblocco, ref cs, 10);
                    cp += cs;
                    Scrivi101(cp);
                    break;
                // Compiles a condition and writes a jump-if-false for the block that QualeIf finds
                // for LineC: to $_ELSE<n> when the block has an else (Nelse is not ~0, which
                // equals -1), otherwise to $END_IF<n>.
                case (int)eVtbInstr.ISTR_WHILE:
                    nblocco = QualeIf(LineC);
                    if (ListIf[nblocco].Nelse != -1)
                        WriteDebugFile(NlineaReal, ListIf[nblocco].NextLine, ListIf[nblocco].NlineaRElse, "");
                    else
                        WriteDebugFile(NlineaReal, ListIf[nblocco].NextLine, ListIf[nblocco].NlineaREndIf, "");

                    // CrCastFloat can rewrite Espr and reports whether a float cast applies; only
                    // then, and only when the compiled text begins with PROPL, is its fifth
                    // character changed so that it reads PROPF.
                    bool verificaIsPcast = CrCastFloat(ref Espr);
                    read_function(Espr, ref cp);
                    if (verificaIsPcast == true && (BuilderUtils.StrNcmp(StrBox, "PROPL", 0) == true))
                    {
                        BuilderUtils.SetChar(ref StrBox, 4, 'F');
                    }

                    Scrivi101(StrBox);
                    if (ListIf[nblocco].Nelse != ~0)
                    {
                        cp = "JMPF $_ELSE";
                        BuilderUtils.ltoa(nblocco, ref cs, 10);
                        cp += cs;
                    }
                    else
                    {
                        cp = "JMPF $END_IF";
                        BuilderUtils.ltoa(nblocco, ref cs, 10);
                        cp += cs;
                    }

                    Scrivi101(cp);
                    break;
                // Label, call and jump lines go through InsertBox and are written from StrBox;
                // with debugging on, each one is first logged with its own tag and the operand
                // text.
                case (int)eVtbInstr.VTB_LABEL:
                    if (UseDebug)
                    {
                        Ris = "-4 &";
                        Ris += Espr;
                        WriteDebugFile(NlineaReal, -1, -1, Ris);
                    }

                    cp = "LABEL ";
                    cp += Espr;

                    InsertBox(cp);
                    Scrivi101(StrBox);
                    break;
                // Inside an open function (CompFunc not 0) a return becomes RETURN_FUNCTION with
                // the declared return type; anywhere else it is a plain RETURN.
                case (int)eVtbInstr.VTB_RETURN:
                    WriteDebugFile(NlineaReal, -2, -2, "");

                    if (CompFunc != 0)
                    {
                        BuilderUtils.sprintf(ref cp, "RETURN_FUNCTION {0} ", RetFunzTipo);
                        InsertBox(cp);
                    }
                    else
                    {
                        InsertBox("RETURN");
                    }

                    Scrivi101(StrBox);
                    break;
                // Starts a statement line: a purely numeric Espr is refused with error 8,
                // otherwise LetFun compiles it with Espr1 passed first, and PcastFloat is cleared
                // after every line.
                case (int)eVtbInstr.VTB_INIZIO_RIGA:

                    if (BuilderUtils.IsNumeric(Espr))
                    {
                        ErrorRaise(SyntaxError[8], NlineaReal, "", 8);
                        return;
                    }

                    WriteDebugFile(NlineaReal, -1, -1, "");

                    LetFun(Espr1, Espr);

                    PcastFloat = false;

                    break;
                case (int)eVtbInstr.ISTR_CALL:
                    if (UseDebug)
                    {
                        Ris = "-3 &";
                        Ris += Espr;
                        WriteDebugFile(NlineaReal, -1, -1, Ris);
                    }

                    cp = "CALL ";
                    cp += Espr;

                    InsertBox(cp);
                    Scrivi101(StrBox);
                    break;
                case (int)eVtbInstr.ISTR_JMP:
                    if (UseDebug)
                    {
                        Ris = "-5 &";
                        Ris += Espr;
                        WriteDebugFile(NlineaReal, -1, -1, Ris);
                    }

                    cp = "JMP ";
                    cp += Espr;
                    InsertBox(cp);
                    Scrivi101(StrBox);
                    break;
                // Lines tagged BRK-8 or BRK-9 get two BRK line numbers taken from ListWhile
                // appended, and LastLineReal records the current line; any other Espr is written
                // unchanged after the mnemonic.
                case (int)eVtbInstr.ISTR_BRK:
                    k1 = BuilderUtils.InStr(0, Espr, "BRK-8");
                    if (k1 != -1)
                    {
                        LastLineReal = NlineaReal;

                        cp = Istruzioni[Istr];
                        cp += " ";
                        // m is read from the text right after the next BRK past the tag. Example:
                        // if m is 4 and ListWhile[4] has start 10 and end 20, BRK10 BRK20 is
                        // appended.
                        k = BuilderUtils.InStr(k1 + 1, Espr, "BRK");
                        m = ValueConverter.Val(Espr.Substring(k + 2));
                        num = ListWhile[m].NlineaStart;
                        num1 = ListWhile[m].NlineaEnd;
                        // Espr is cut so that it starts at the tag itself, dropping anything
                        // before it.
                        Espr = Espr.Substring(k1 - 1);
                        cp += Espr;
                        BuilderUtils.sprintf(ref str, "BRK{0} BRK{1}", num, num1);
                        cp += str;

                        Scrivi101(cp);
                    }
                    else
                    {
                        k1 = BuilderUtils.InStr(0, Espr, "BRK-9");
                        if (k1 != -1)
                        {
                            LastLineReal = NlineaReal;

                            cp = Istruzioni[Istr];
                            cp += " ";
                            k = BuilderUtils.InStr(k1 + 1, Espr, "BRK");
                            m = ValueConverter.Val(Espr.Substring(k + 2));
                            // For BRK-9, both appended numbers are that loop entry's NlineaReal.
                            num = ListWhile[m].NlineaReal;
                            Espr = Espr.Substring(k1 - 1);
                            cp += Espr;
                            BuilderUtils.sprintf(ref str, "BRK{0} BRK{1}", num, num);
                            cp += str;

                            Scrivi101(cp);
                        }
                        else
                        {
                            cp = Istruzioni[Istr] + " " + Espr;
                            Scrivi101(cp);
                        }
                    }
                    break;
                // These two codes write their mnemonic followed by Espr unchanged.
                case (int)eVtbInstr.VTB_VETTORE_X_TEMP:
                    cp = Istruzioni[Istr] + " " + Espr;
                    Scrivi101(cp);
                    break;
                case (int)eVtbInstr.VTB_NOTA:
                    cp = Istruzioni[Istr] + " " + Espr;
                    Scrivi101(cp);
                    break;
// Any other code writes no output and raises no error.
default:
break;
            }
        }
    }
}
