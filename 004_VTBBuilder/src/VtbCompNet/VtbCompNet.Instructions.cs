/*
 * Turns one parsed source statement, chosen by the numeric code Istr, into text passed to
 * Scrivi101, and compiles assignments through LetFun. Most cases call read_function to compile an
 * expression into the shared StrBox field, then cut or patch that text by character position
 * before writing it. The positions come from BuilderUtils.InStr, which gives a 1-based position or
 * -1. Flags such as Define_Ctrl, ContrOggetto and UseDelegate are set just around a read_function
 * call and cleared after it. Function start and end share CompFunc, SaveNvar, RetFunzTipo and
 * TempNomeVarStru, so an opening code must come before its closing code. QualeIf, QIf and
 * QualeElse find if blocks in ListIf by line, and cases 0 and 5 build matching jump labels from
 * the index found.
 */
using Velrazo.Protocolls;
using VTB2.Utils;

/* ReSharper disable once CheckNamespace */
namespace VTBBuilder.VtbCompNet
{
    public partial class VtbCompNet
    {
        /// <summary>
        /// Istr picks the statement kind and Espr is its main operand. Espr1 is a second operand
        /// that only the assignment, increment and decrement cases read. Codes with no matching
        /// case write nothing. The local strings are scratch buffers reused across cases: ag, for
        /// example, receives read_function's second result in some cases and CercaVarObjLet's extra
        /// lines in others.
        /// </summary>
        private void CodeIstr(int Istr, string Espr, string Espr1)
        {
            int b, c, d, f, i, j, k, n, s;
            string t = string.Empty;
            string ad = string.Empty, af = string.Empty, ag = string.Empty;
            string ah = string.Empty, ai = string.Empty, aj = string.Empty, ak = string.Empty;
            int al, am;
            string geString;
            string az = string.Empty;
            // StrBox is the shared output buffer of read_function and InsertBox. Clearing it here
            // keeps text from the previous statement out of this one.
            StrBox = string.Empty;
            switch (Istr)
            {
                // Codes 58 and 57 only toggle EnableProperty, and nothing is written for them.
                case 58:
                    {
                        EnableProperty = true;
                        break;
                    }

                case 57:
                    {
                        EnableProperty = false;
                        break;
                    }

                // Codes 28 to 37 take the operand that read_function placed after PUSB and put it
                // behind this code's mnemonic from Istruzioni. With f the 1-based position of
                // PUSB, Substring(f + 4) skips the four letters and one separator. An expression
                // that does not compile to a PUSB is a syntax error.
                case 28:
                case 29:
                case 30:
                case 31:
                case 32:
                case 33:
                case 34:
                case 35:
                case 36:
                case 37:
                    {
                        read_function(Espr, ref ag);
                        f = BuilderUtils.InStr(0, StrBox, "PUSB");
                        if (f == -1)
                        {
                            ErrorRaise(SyntaxError[8], NlineaReal, "", 8);
                            return;
                        }
                        ai = StrBox.Substring(f + 4);
                        t = string.Format("{0} {1}", Istruzioni[Istr], ai);
                        Scrivi101(t);
                        break;
                    }

                // Codes 38, 39, 40 and the other bare codes below write the mnemonic alone, with
                // no operand.
                case 38:
                    {
                        Scrivi101(Istruzioni[Istr]);
                        break;
                    }

                case 39:
                    {
                        Scrivi101(Istruzioni[Istr]);
                        break;
                    }

                case 40:
                    {
                        Scrivi101(Istruzioni[Istr]);
                        break;
                    }

                // Codes 41 to 48 match only the three letters PUS, so any opcode starting with
                // them is accepted. The f + 4 offset still assumes a four-letter opcode plus one
                // separator before the operand.
                case 41:
                case 42:
                case 43:
                case 44:
                case 45:
                case 46:
                case 47:
                case 48:
                    {
                        read_function(Espr, ref ag);
                        f = BuilderUtils.InStr(0, StrBox, "PUS");
                        if (f == -1)
                        {
                            ErrorRaise(SyntaxError[8], NlineaReal, "", 8);
                            return;
                        }
                        ai = StrBox.Substring(f + 4);
                        t = string.Format("{0} {1}", Istruzioni[Istr], ai);
                        Scrivi101(t);
                        break;
                    }

                // Codes 49 to 55 accept a PUSH. When the pushed value is a literal after '#', a
                // LONG literal that fits in 16 bits is narrowed to INT, and a NEG marker becomes a
                // minus sign in front of the literal. Without '#', the operand is copied
                // unchanged.
                case 49:
                case 50:
                case 51:
                case 52:
                case 53:
                case 54:
                case 55:
                    {
                        read_function(Espr, ref ag);
                        t = StrBox;
                        f = BuilderUtils.InStr(0, t, "PUSH");
                        if (f == -1)
                        {
                            ErrorRaise(SyntaxError[8], NlineaReal, "", 8);
                            return;
                        }
                        c = BuilderUtils.InStr(f, t, "#");
                        if (c == -1)
                        {
                            ai = t.Substring(f + 4);
                            t = string.Format("{0} {1}", Istruzioni[Istr], ai);
                        }
                        else
                        {
                            // d is the comma that ends the literal, so copying d - c - 1
                            // characters from just after '#' takes exactly its digits. For t =
                            // "PUSH #5,1,LONG", c = 6 and d = 8, so ad = "5".
                            d = BuilderUtils.InStr(c, t, ",");
                            BuilderUtils.strncpy(ref ad, t.Substring(c), d - c - 1);
                            ad = ad.Trim();
                            n = ValueConverter.Val(ad);
                            // A NEG found after that comma makes the value negative before the
                            // range test, so a negated 32768 still counts as in range.
                            i = BuilderUtils.InStr(d, t, "NEG");
                            if (i != -1)
                            {
                                n = -n;
                            }

                            // The bounds are the signed 16-bit range. In the example, n = 5 passes
                            // and t becomes "PUSH #5,1,INT ".
                            if (n >= -32768 & n <= 32767)
                            {
                                j = BuilderUtils.InStr(d, t, "LONG");
                                // InStr counts from 1, so the 'L' of LONG is at j - 1 and the
                                // four letters are rewritten as "INT ".
                                BuilderUtils.SetChar(ref t, j, 'N');
                                BuilderUtils.SetChar(ref t, j - 1, 'I');
                                BuilderUtils.SetChar(ref t, j + 1, 'T');
                                BuilderUtils.SetChar(ref t, j + 2, ' ');
                            }

                            // With NEG, only the i - c - 1 characters between '#' and NEG are kept
                            // and a '-' is written before them, so the NEG word is dropped.
                            // Otherwise everything after '#' is kept, including the rewritten
                            // type.
                            if (i != -1)
                            {
                                BuilderUtils.strncpy(ref ai, t.Substring(c), i - c - 1);
                                t = string.Format("{0} #-{1}", Istruzioni[Istr], ai);
                            }
                            else
                            {
                                ai = t.Substring(c);
                                t = string.Format("{0} #{1}", Istruzioni[Istr], ai);
                            }
                        }

                        Scrivi101(t);
                        break;
                    }

                // Code 27 writes a debug record and the GOSUB line, then one of two CALL literals
                // chosen by Is32Bit. When Is32Bit is true and TipoNg is 2, an error is raised
                // instead of a CALL, but the GOSUB line is already written.
                case 27:
                    {
                        WriteDebugFile(NlineaReal, -1, -1, "");
                        Scrivi101("GOSUB _$MASTER_EVENT");
                        if (Is32Bit == false)
                        {
                            Scrivi101("CALL #16745352,VOID,");
                        }
                        else if (TipoNg == 2)
                        {
                            ErrorRaise(SyntaxError[ISTR_PLC_CDOWN], NlineaReal, "", ISTR_PLC_CDOWN);
                        }
                        else
                        {
                            Scrivi101("CALL #131096,VOID,");
                        }

                        break;
                    }

                // Codes 26 and 6 are accepted and produce no output.
                case 26:
                    {
                        break;
                    }

                // Code 23 writes the mnemonic followed by Espr unchanged.
                case 23:
                    {
                        ai = string.Format("{0} {1}", Istruzioni[Istr], Espr);
                        Scrivi101(ai);
                        break;
                    }

                // Code 25 pushes Espr as a literal with the fixed suffix ",1,STRING", without
                // passing it through read_function.
                case 25:
                    {
                        ai = string.Format("PUSH #{0},1,STRING", Espr);
                        Scrivi101(ai);
                        break;
                    }

                case 66:
                    {
                        Scrivi101(Istruzioni[Istr]);
                        break;
                    }

                case 67:
                    {
                        Scrivi101(Istruzioni[Istr]);
                        break;
                    }

                // Code 61 opens a function. A nonzero CompFunc means a function is already open,
                // so nesting is rejected with error 31.
                case 61:
                    {
                        if (CompFunc != 0)
                        {
                            ErrorRaise(SyntaxError[31], -1, "", 31);
                            return;
                        }

                        // Espr holds "name type". Everything from the first space onward is kept
                        // as the return type. The name keeps the characters before the space.
                        k = BuilderUtils.InStr(0, Espr, " ");
                        // For Espr = "F LONG", k = 2, so RetFunzTipo = "LONG" and Espr becomes
                        // "F".
                        RetFunzTipo = Espr.Substring(k);
                        Espr = Espr.Substring(0, k - 1);
                        // Nvar is saved here so that code 62 can set it back to this value when
                        // the function closes.
                        SaveNvar = Nvar;
                        // The function name may not equal any of the first PuntLabel entries of
                        // TotalLabel.
                        for (b = 0; b < PuntLabel; b++)
                        {
                            if (TotalLabel[b] == Espr)
                            {
                                ErrorRaise(SyntaxError[ISTR_PLC_AND], -1, "", ISTR_PLC_AND);
                                return;
                            }
                        }

                        // With debugging on, a debug record and a #FUNCTION# line carrying the
                        // name and source line are written to the debug output.
                        if (UseDebug)
                        {
                            ak = "-4 &";
                            ak += Espr;
                            WriteDebugFile(NlineaReal, -1, -1, ak);
                            BuilderUtils.fprintf(_dbg, "#FUNCTION# {0} @{1}\n", Espr, NlineaReal);
                        }

                        // From here the function is open. CompFunc = 1 makes code 2 write
                        // RETURN_FUNCTION and makes code 62 valid. Both stack counters restart for
                        // the new function, and TempNomeVarStru is swapped for the function's
                        // temporary structure name after its old value is saved for code 62.
                        CompFunc = 1;
                        ai = string.Format("{0} {1} ", Istruzioni[Istr], Espr);
                        UltimaFunc = Espr;
                        UltimaNlinea = NlineaReal;
                        Scrivi101(ai);
                        TotalVarStack = 0;
                        TotalVarStackNeg = 2;
                        SaveTempNomeVarStru = TempNomeVarStru;
                        TempNomeVarStru = string.Format("_?TASKFUNC_TEMP_STRU");
                        break;
                    }

                // Code 62 closes the function opened by code 61 and is an error when none is open.
                // It restores Nvar and TempNomeVarStru and writes the return with the type saved
                // at the opening. It also logs StackSize at the current PuntStackSize before
                // advancing that index, so each closed function reads its own StackSize slot.
                case 62:
                    {
                        if (CompFunc == 0)
                        {
                            ErrorRaise(SyntaxError[ISTR_PLC_CUP], NlineaReal, "", ISTR_PLC_CUP);
                            return;
                        }

                        WriteDebugFile(NlineaReal, -2, -7, "");
                        Nvar = SaveNvar;
                        ai = string.Format("RETURN_FUNCTION {0} ", RetFunzTipo);
                        BuilderUtils.fprintf(_dbg, "#ENDFUNCTION# @{0} ${1}\n", NlineaReal, StackSize[PuntStackSize]);
                        Scrivi101(ai);
                        CompFunc = 0;
                        PuntStackSize += 1;
                        TempNomeVarStru = SaveTempNomeVarStru;
                        break;
                    }

                // Codes 63 and 64 pass Espr to CercaVarStack or CercaVarStackNeg and then call
                // WriteTmpDbg. Nothing is written through Scrivi101 here.
                case 63:
                    {
                        CercaVarStack(Espr);
                        WriteTmpDbg();
                        break;
                    }

                case 64:
                    {
                        CercaVarStackNeg(Espr);
                        WriteTmpDbg();
                        break;
                    }

                // Code 20 reads Espr with Define_Ctrl set for that one call. If the result
                // mentions FLOAT, index 4 of StrBox is overwritten with 'F', which turns a leading
                // PROPL into PROPF.
                case 20:
                    {
                        Define_Ctrl = 1;
                        read_function(Espr, ref af);
                        Define_Ctrl = 0;
                        k = BuilderUtils.InStr(0, StrBox, "FLOAT");
                        if (k == -1)
                        {
                            Scrivi101(StrBox);
                        }
                        else
                        {
                            BuilderUtils.SetChar(ref StrBox, 4, 'F');
                            Scrivi101(StrBox);
                        }

                        break;
                    }

                // Code 56 sets Define_Ctrl before read_function and tests it afterwards. If it is
                // still 1, StrBox is replaced by a PROPL line and a PUSH of the numeric value of
                // af. IsAddr is cleared at the end of every code 56 statement.
                case 56:
                    {
                        Define_Ctrl = 1;
                        b = BuilderUtils.InStr(0, Espr, "_?TASK");
                        if (b != -1)
                        {
                            b = BuilderUtils.InStr(0, Espr, "_TEMP_STRU");
                            if (b != -1)
                            {
                                b = Espr.Length;
                                // A task temporary structure name ending in "[0]" loses those
                                // three characters, so "_?TASKFUNC_TEMP_STRU[0]" is read as
                                // "_?TASKFUNC_TEMP_STRU".
                                if (Espr[b - 1] == ']' & Espr[b - 2] == '0' & Espr[b - 3] == '[')
                                {
                                    Espr = Espr.Substring(0, b - 3);
                                }
                            }
                        }

                        read_function(Espr, ref af);
                        if (Define_Ctrl == 1)
                        {
                            BuilderUtils.sprintf(ref StrBox, "PROPL\r\nPUSH #{0},1,LONG\r\n", ValueConverter.Val(af));
                        }

                        Define_Ctrl = 0;
                        Scrivi101(StrBox);
                        IsAddr = 0;
                        break;
                    }

                case 19:
                    {
                        Scrivi101(Istruzioni[Istr]);
                        break;
                    }

                case 18:
                    {
                        Scrivi101(Istruzioni[Istr]);
                        break;
                    }

                case 17:
                    {
                        Scrivi101(Istruzioni[Istr]);
                        break;
                    }

                case 16:
                    {
                        Scrivi101(Istruzioni[Istr]);
                        break;
                    }

                case 15:
                    {
                        Scrivi101(Istruzioni[Istr]);
                        break;
                    }

                case 14:
                    {
                        Scrivi101(Istruzioni[Istr]);
                        break;
                    }

                case 13:
                    {
                        Scrivi101(Istruzioni[Istr]);
                        break;
                    }

                // Code 21 writes the mnemonic and Espr as given. When debugging, the debug record
                // carries the name before the first comma unless Espr starts with '#'.
                case 21:
                    {
                        if (UseDebug)
                        {
                            if (Espr[0] != '#')
                            {
                                ak = "-6 &";
                                // k is 1-based, so the first k - 1 characters are the text before
                                // the comma: for "CNT,1", k = 4 and "CNT" is recorded.
                                k = BuilderUtils.InStr(0, Espr, ",");
                                if (k > 0)
                                    k -= 1;
                                ak += Espr.Substring(0, k);
                                WriteDebugFile(NlineaReal, -1, -1, ak);
                            }
                            else
                            {
                                WriteDebugFile(NlineaReal, -1, -1, "");
                            }
                        }

                        ai = string.Format("{0} {1}", Istruzioni[Istr], Espr);
                        Scrivi101(ai);
                        break;
                    }

                // Codes 70 and 71 write fixed markers and take no operand.
                case 70:
                    {
                        Scrivi101("_$PROT");
                        break;
                    }

                case 71:
                    {
                        Scrivi101("_$UNPROT");
                        break;
                    }

                // Code 69 reads Espr with UseDelegate set, writes that code, then a call through
                // the stack. The flag is cleared only after the CALL line is written.
                case 69:
                    {
                        UseDelegate = true;
                        read_function(Espr, ref ai);
                        Scrivi101(StrBox);
                        ai = string.Format("CALL #STACK,VOID,VOID");
                        Scrivi101(ai);
                        UseDelegate = false;
                        break;
                    }

                // Code 22 picks ASSISS over ASSIGN only when LivelloCompila is at least 4 and Espr
                // begins with "?FUNC_". An operand shorter than six characters is compared whole,
                // so it can never match.
                case 22:
                    {
                        read_function(Espr, ref ai);
                        if (LivelloCompila < 4)
                        {
                            t = "ASSIGN ";
                        }
                        else
                        {
                            ai = Espr.Length >= 6 ? Espr.Substring(0, 6) : Espr;
                            if (ai == "?FUNC_")
                            {
                                t = "ASSISS ";
                            }
                            else
                            {
                                t = "ASSIGN ";
                            }
                        }

                        ad = StrBox;
                        // The operand is StrBox from its first '@' on. f is 1-based, so
                        // Substring(f - 1) starts on the '@' itself.
                        f = BuilderUtils.InStr(0, ad, "@");
                        ad = ad.Substring(f - 1);
                        t += ad;
                        Scrivi101(t);
                        break;
                    }

                // Code 7 increments a variable, and operands naming a task temporary structure are
                // rejected. ContrOggetto is set while the operand is read. If the code contains
                // VECT, INC is appended after the whole read code. Otherwise INC takes the operand
                // after PUSH, or after PUSP when no PUSH is found. CercaVarObjLet may return extra
                // lines in ag, which are written after the INC.
                case 7:
                    {
                        f = BuilderUtils.InStr(0, Espr, "_?TASK");
                        if (f != -1)
                        {
                            f = BuilderUtils.InStr(0, Espr, "_TEMP_STRU");
                            if (f != -1)
                            {
                                ErrorRaise(SyntaxError[ISTR_PLC_ORS], NlineaReal, "", ISTR_PLC_ORS);
                                return;
                            }
                        }

                        WriteDebugFile(NlineaReal, -1, -1, "");
                        ContrOggetto = 1;
                        read_function(Espr, ref ai);
                        ContrOggetto = 0;
                        t = StrBox;
                        f = BuilderUtils.InStr(0, t, "VECT");
                        if (f != -1)
                        {
                            ai = string.Format("{0}INC ", t);
                            Scrivi101(ai);
                        }
                        else
                        {
                            f = BuilderUtils.InStr(0, t, "PUSH");
                            if (f == -1)
                                f = BuilderUtils.InStr(0, t, "PUSP");
                            ai = string.Format("INC {0}", t.Substring(f + 4));
                            Scrivi101(ai);
                        }

                        CercaVarObjLet(Espr, ref ag, Espr1, ref ah);
                        if (ag != "")
                        {
                            Scrivi101(ag);
                        }

                        break;
                    }

                // Code 8 mirrors code 7 with DEC in place of INC, including the same rejection,
                // the VECT test and the extra lines from CercaVarObjLet.
                case 8:
                    {
                        f = BuilderUtils.InStr(0, Espr, "_?TASK");
                        if (f != -1)
                        {
                            f = BuilderUtils.InStr(0, Espr, "_TEMP_STRU");
                            if (f != -1)
                            {
                                ErrorRaise(SyntaxError[ISTR_PLC_ORS], NlineaReal, "", ISTR_PLC_ORS);
                                return;
                            }
                        }

                        WriteDebugFile(NlineaReal, -1, -1, "");
                        ContrOggetto = 1;
                        read_function(Espr, ref ai);
                        ContrOggetto = 0;
                        t = StrBox;
                        f = BuilderUtils.InStr(0, t, "VECT");
                        if (f != -1)
                        {
                            ai = string.Format("{0}DEC ", t);
                            Scrivi101(ai);
                        }
                        else
                        {
                            // As in the increment path, PUSH is searched first and then PUSP.
                            f = BuilderUtils.InStr(0, t, "PUSH");
                            if (f == -1)
                                f = BuilderUtils.InStr(0, t, "PUSP");
                            ai = string.Format("DEC {0}", t.Substring(f + 4));
                            Scrivi101(ai);
                        }

                        CercaVarObjLet(Espr, ref ag, Espr1, ref ah);
                        if (ag != "")
                        {
                            Scrivi101(ag);
                        }

                        break;
                    }

                case 6:
                    {
                        break;
                    }

                // Code 5 marks an else. QualeElse finds the if block whose Nelse is this line, and
                // the jump uses the same index s as the $END_IF label of code 0, so s = 3 gives
                // "JMP $END_IF3". QualeElse returns 0 when nothing matches.
                case 5:
                    {
                        s = QualeElse(LineC);
                        WriteDebugFile(NlineaReal, ListIf[s].NlineaREndIf, ListIf[s].NlineaREndIf, "");
                        ai = "JMP $END_IF";
                        BuilderUtils.ltoa(s, ref az, 10);
                        ai += az;
                        Scrivi101(ai);
                        break;
                    }

                // Code 0 opens an if. The block is found by LineC, and its Nelse is -1 when it has
                // no else. The debug record points at the next line and at either the else line or
                // the end line.
                case 0:
                    {
                        s = QualeIf(LineC);
                        if (ListIf[s].Nelse != -1)
                        {
                            WriteDebugFile(NlineaReal, ListIf[s].NextLine, ListIf[s].NlineaRElse, "");
                        }
                        else
                        {
                            WriteDebugFile(NlineaReal, ListIf[s].NextLine, ListIf[s].NlineaREndIf, "");
                        }

                        // CrCastFloat may rewrite Espr before it is read. When it reports a float
                        // cast, a result starting with PROPL is switched to PROPF.
                        bool castFloat = CrCastFloat(ref Espr);

                        read_function(Espr, ref ai);
                        if (castFloat && BuilderUtils.StrNcmp(StrBox, "PROPL", 0))
                            BuilderUtils.SetChar(ref StrBox, 4, 'F');
                        Scrivi101(StrBox);
                        // A false condition jumps to $_ELSE<s> when the block has an else, and to
                        // $END_IF<s> otherwise. These pair with the labels that code 5 uses for
                        // the same index s.
                        if (ListIf[s].Nelse != -1)
                        {
                            ai = "JMPF $_ELSE";
                            BuilderUtils.ltoa(s, ref az, 10);
                            ai += az;
                        }
                        else
                        {
                            ai = "JMPF $END_IF";
                            BuilderUtils.ltoa(s, ref az, 10);
                            ai += az;
                        }

                        Scrivi101(ai);
                        break;
                    }

                // Codes 1, 3 and 4 build LABEL, CALL and JMP lines through InsertBox and then
                // write StrBox, so the line written is what InsertBox leaves there. Each writes a
                // debug record with its own leading number only when UseDebug is on.
                case 1:
                    {
                        if (UseDebug)
                        {
                            ak = "-4 &";
                            ak += Espr;
                            WriteDebugFile(NlineaReal, -1, -1, ak);
                        }

                        ai = "LABEL ";
                        ai += Espr;
                        InsertBox(ai);
                        Scrivi101(StrBox);
                        break;
                    }

                // Code 2 writes RETURN_FUNCTION with the saved type while code 61 has CompFunc
                // set, and plain RETURN otherwise.
                case 2:
                    {
                        WriteDebugFile(NlineaReal, -2, -2, "");
                        if (CompFunc != 0)
                        {
                            ai = string.Format("RETURN_FUNCTION {0} ", RetFunzTipo);
                            InsertBox(ai);
                        }
                        else
                        {
                            InsertBox("RETURN");
                        }

                        Scrivi101(StrBox);
                        break;
                    }

                // Code 100 is an assignment: Espr is the destination and Espr1 the source, passed
                // to LetFun in the order source first. A numeric destination is a syntax error.
                // PcastFloat, which LetFun may set, is cleared afterwards.
                case 100:
                    {
                        if (BuilderUtils.IsNumeric(Espr))
                        {
                            ErrorRaise(SyntaxError[8], NlineaReal, "", 8);
                            return;
                        }

                        WriteDebugFile(NlineaReal, -1, -1, "");
                        LetFun(Espr1, Espr);
                        PcastFloat = false;
                        break;
                    }

                case 3:
                    {
                        if (UseDebug)
                        {
                            ak = "-3 &";
                            ak += Espr;
                            WriteDebugFile(NlineaReal, -1, -1, ak);
                        }

                        ai = "CALL ";
                        ai += Espr;
                        InsertBox(ai);
                        Scrivi101(StrBox);
                        break;
                    }

                case 4:
                    {
                        if (UseDebug)
                        {
                            ak = "-5 &";
                            ak += Espr;
                            WriteDebugFile(NlineaReal, -1, -1, ak);
                        }

                        ai = "JMP ";
                        ai += Espr;
                        InsertBox(ai);
                        Scrivi101(StrBox);
                        break;
                    }

                // Code 65 with a BRK-8 or BRK-9 marker keeps the operand from the marker onward
                // and appends two BRK line numbers. These come from the ListWhile entry whose
                // index follows the second BRK. BRK-8 uses that loop's start and end lines:
                // NlineaStart 10 and NlineaEnd 25 give "BRK10 BRK25". Both marker paths record
                // LastLineReal and return. Without a marker, the mnemonic and Espr are written
                // unchanged.
                case 65:
                    {
                        f = BuilderUtils.InStr(0, Espr, "BRK-8");
                        if (f != -1)
                        {
                            LastLineReal = NlineaReal;
                            ai = Istruzioni[Istr];
                            ai = ai + " ";
                            b = BuilderUtils.InStr(f + 1, Espr, "BRK");
                            // The loop index is read right after the second "BRK" (InStr counts
                            // from 1), so the text there must parse as a number.
                            geString = Espr.Substring(b + 2);
                            am = ValueConverter.Val(geString);

                            al = ListWhile[am].NlineaStart;
                            c = ListWhile[am].NlineaEnd;
                            // Substring(f - 1) starts on the B of the marker, so any text before
                            // the marker is dropped.
                            Espr = Espr.Substring(f - 1);
                            ai = ai + Espr;
                            BuilderUtils.sprintf(ref aj, "BRK{0} BRK{1}", al, c);
                            ai = ai + aj;
                            Scrivi101(ai);
                            return;
                        }

                        // BRK-9 uses the loop's NlineaReal for both numbers.
                        f = BuilderUtils.InStr(0, Espr, "BRK-9");
                        if (f != -1)
                        {
                            LastLineReal = NlineaReal;
                            ai = Istruzioni[Istr];
                            ai = ai + " ";
                            b = BuilderUtils.InStr(f + 1, Espr, "BRK");
                            geString = Espr.Substring(b + 2);
                            am = ValueConverter.Val(geString);
                            al = ListWhile[am].NlineaReal;
                            Espr = Espr.Substring(f - 1);
                            ai = ai + Espr;
                            BuilderUtils.sprintf(ref aj, "BRK{0} BRK{1}", al, al);
                            ai = ai + aj;
                            Scrivi101(ai);
                            return;
                        }

                        ai = Istruzioni[Istr] + " " + Espr;
                        Scrivi101(ai);
                        break;
                    }

                // Codes 59 and 60 write the mnemonic and Espr unchanged.
                case 59:
                    {
                        ai = Istruzioni[Istr] + " " + Espr;
                        Scrivi101(ai);
                        break;
                    }

                case 60:
                    {
                        ai = Istruzioni[Istr] + " " + Espr;
                        Scrivi101(ai);
                        break;
                    }
            }
        }

        /// <summary>
        /// LetFun compiles the source into ao, then the destination, and picks the store from the
        /// destination's leading opcode. The choices are ASSIGN, ASSIGV for VECT, SETBIT, RESBIT or
        /// a jump sequence for PUSB, and ASSIGP when PUSX appears. A source holding a quoted string
        /// skips all of this and goes straight to CercaVarObjLet. Errors return early, and the bit
        /// and PUSX paths return before CercaVarObjLet.
        /// </summary>
        private void LetFun(string Espr1, string Espr)
        {
            int b, c, f, i, j, k, l, n, s, t, ad, af, ag, ah, ai;
            sbyte aj, ak;
            string al = string.Empty, am = string.Empty, an = string.Empty, ao = string.Empty;
            string ap = string.Empty, aq = string.Empty, ar = string.Empty;
            string @as = string.Empty;
            string at = string.Empty, au = string.Empty, av = string.Empty;
            string aw = string.Empty, ax = string.Empty;
            int ay;
            bool az;
            string ba = string.Empty;
            sbyte bb;
            bool bc = false, bd = false;
            bb = 0;
            // An empty source is error 4, reported with the empty text.
            if (Espr1 == "")
            {
                ErrorRaise(SyntaxError[4], NlineaReal, Espr1, 4);
                return;
            }

            // ak becomes 1 only when Espr1 contains at least two double quotes.
            b = BuilderUtils.InStr(0, Espr1, "\"");
            ak = 0;
            if (b != -1)
            {
                b = BuilderUtils.InStr(b + 1, Espr1, "\"");
                if (b != -1)
                {
                    ak = 1;
                }
            }

            if (ak == 0)
            {
                // A source equal to a name in TabFunc is written at once as its address push.
                // Setting bb = 1 keeps the source from being read or written again below.
                for (n = 0; n < Nfunc; n++)
                {
                    if (Espr1 == TabFunc[n].Nome)
                    {
                        ax = string.Format("PROPL\nPUSA {0}", Espr1);
                        Scrivi101(ax);
                        bb = 1;
                        break;
                    }
                }

                if (bb == 0)
                {
                    // The cast helpers may rewrite Espr1. A FLOAT destination forces float
                    // evaluation unless an Int32 cast was found.
                    bc = CrCastInt32(ref Espr1);
                    bd = CrCastFloat(ref Espr1);

                    PcastFloat = bd;
                    ba = Espr;
                    b = BuilderUtils.InStr(0, ba, "(");
                    if (b != -1)
                    {
                        // b is 1-based, so the first b - 1 characters are the name before '(':
                        // "ARR(3)" gives "ARR".
                        ba = ba.Substring(0, b - 1);
                    }

                    ag = ContrVar(ba);
                    if (ag >= 0)
                    {
                        if (TipiVar[ListVar[ag].Tipo].Tipo == "FLOAT" && !bc)
                        {
                            bd = true;
                            PcastFloat = true;
                        }
                    }

                    Define_Ctrl = 1;

                    // TotalError is compared before and after the read, so any error raised while
                    // compiling the source ends the assignment before anything is written.
                    ay = TotalError;
                    read_function(Espr1, ref ar);
                    if (bd && BuilderUtils.StrNcmp(StrBox, "PROPL", 0))
                        BuilderUtils.SetChar(ref StrBox, 4, 'F');
                    if (TotalError != ay)
                    {
                        return;
                    }
                }

                ba = Espr;
                b = BuilderUtils.InStr(0, ba, "(");
                if (b != -1)
                {
                    ba = ba.Substring(0, b - 1);
                }

                ag = ContrVar(ba);
                // An unknown destination is treated as LONG for the type warning.
                if (ag < 0)
                {
                    at = "LONG";
                }
                else
                {
                    at = TipiVar[ListVar[ag].Tipo].Tipo;
                }

                Define_Ctrl = 0;
                ao = StrBox;
                // The type warning runs only with AbilitaWarningTipo on and no Int32 cast. It
                // compares the compiled source against the destination type.
                if (AbilitaWarningTipo && !bc)
                {
                    if (ContrWarningTipo(StrBox, at))
                    {
                        WarningRaise("The expression contains Variable of different type. Probable data loss...", NlineaReal, "");
                    }
                }

                // an saves the source read's LastString before the destination read replaces it.
                // The bit path tests it for a constant 1 or 0.
                NoProp = 1;
                an = LastString;
                ContrOggetto = 1; // destinazione
                read_function(Espr, ref ar);
                ContrOggetto = 0;
                b = BuilderUtils.InStr(0, LastString, " ");
                al = "ASSIGN ";
                aj = 0;
                // b is the 1-based position of the first space in LastString, so its first b - 1
                // characters are the opcode.
                if (BuilderUtils.strncmp(LastString, "VECT", b - 1) == 0)
                {
                    al = "ASSIGV ";
                    aj = 1;
                }

                // A bit destination with a constant source of 1 or 0 becomes SETBIT or RESBIT, and
                // the source code is dropped.
                if (BuilderUtils.strncmp(LastString, "PUSB", b - 1) == 0)
                {
                    if (BuilderUtils.strncmp(an, "PUSH #1,", 8) == 0)
                    {
                        al = "SETBIT ";
                        ao = string.Empty;
                    }
                    else if (BuilderUtils.strncmp(an, "PUSH #0,", 8) == 0)
                    {
                        al = "RESBIT ";
                        ao = string.Empty;
                    }
                    else

                    {
                        // Any other source uses two new labels from NjumpBit, which advances by
                        // two. With NjumpBit = 4, the labels are $_LABEL_J_BIT_4 and
                        // $_LABEL_J_BIT_5. JMPV goes to the first, where SETBIT runs, and the
                        // RESBIT path jumps over it to the second.
                        BuilderUtils.sprintf(ref ap, "$_LABEL_J_BIT_{0}", NjumpBit);
                        NjumpBit += 1;
                        BuilderUtils.sprintf(ref aq, "$_LABEL_J_BIT_{0}", NjumpBit);
                        NjumpBit += 1;

                        ax = LastString.Substring(b);
                        LastString = ax;
                        BuilderUtils.sprintf(ref al, "JMPV {0}\r\nRESBIT {1}JMP {2}\r\nLABEL {3}\r\nSETBIT {4}LABEL {5}", ap, LastString, aq, ap, LastString, aq);
                        Scrivi101(ao);
                        Scrivi101(al);
                        return;
                    }
                }

                // LastString now keeps only the destination operand after the opcode, and al is
                // the store opcode followed by that operand.
                ax = LastString.Substring(b);
                LastString = ax;
                al = al + LastString;
                // A store into a literal, whose operand starts with '#', is error 4.
                if (BuilderUtils.strncmp(al, "ASSIGN #", 8) == 0)
                {
                    ErrorRaise(SyntaxError[4], NlineaReal, Espr, 4);
                    return;
                }

                am = StrBox;
                // When the destination code contains PUSX, the source is written first, then the
                // store is written here and the method returns.
                l = BuilderUtils.InStr(0, am, "PUSX");
                if (l != -1)
                {
                    Scrivi101(ao);
                    if (aj == 1)
                    {
                        // The store is spliced in at the second VECT when there are two, or else
                        // at the first. The text before that VECT is kept and al follows it. With
                        // no VECT, nothing more is written.
                        b = BuilderUtils.InStr(0, am, "VECT");
                        ad = BuilderUtils.InStr(b + 4, am, "VECT");
                        if (ad != -1)
                        {
                            b = ad;
                        }

                        if (b == -1)
                        {
                            return;
                        }

                        BuilderUtils.strncpy(ref ax, am, b - 1);
                        am = ax + al;
                    }
                    else
                    {
                        // Without VECT, PUSX is replaced: the text before it, then ASSIGP, then
                        // the operand that followed PUSX and its separator.
                        ax = am.Substring(l + 4);
                        am = am.Substring(0, l - 1);
                        am = am + "ASSIGP " + ax;
                    }

                    Scrivi101(am);
                    return;
                }

                // The same VECT splice applies outside the PUSX path, and a scalar store is just
                // al.
                if (aj == 1)
                {
                    b = BuilderUtils.InStr(0, am, "VECT");
                    ad = BuilderUtils.InStr(b + 4, am, "VECT");
                    if (ad != -1)
                    {
                        b = ad;
                    }

                    if (b == -1)
                    {
                        return;
                    }

                    BuilderUtils.strncpy(ref ax, am, b - 1);
                    am = ax + al;
                }
                else
                {
                    am = al;
                }

                // When bb is 1, the source was already written as an address push.
                if (bb == 0)
                {
                    Scrivi101(ao);
                }

                // The block below folds an ASSIGV whose index is a single constant PUSH # into a
                // direct ASSIGN @ address. It runs only when am has no second PUSH #, no VECT and
                // no PUSH @.
                s = BuilderUtils.InStr(0, am, "PUSH #");
                f = BuilderUtils.InStr(s + 1, am, "PUSH #");
                i = BuilderUtils.InStr(s + 1, am, "ASSIGV");
                j = BuilderUtils.InStr(0, am, "VECT");
                k = BuilderUtils.InStr(0, am, "PUSH @");
                t = i;
                if (s != -1 & f == -1 & t != -1 & j == -1 & k == -1)
                {
                    c = BuilderUtils.InStr(i, am, ",");
                    aw = " ";
                    BuilderUtils.SetChar(ref aw, 0, am[c]);
                    f = BuilderUtils.InStr(c + 1, am, ",");
                    string be = am;

                    // The three letters after the second comma past ASSIGV choose the element
                    // size: 2 for INT or UIN, 4 for LON or ULO, LenFloat for FLO, and 1 otherwise.
                    // The size is 18 instead when the first character after ASSIGV's first comma
                    // is '4'.
                    BuilderUtils.strncpy(ref @as, am.Substring(f), 3);
                    af = 1;
                    if (@as == "INT" | @as == "UIN")
                    {
                        af = 2;
                    }

                    if (@as == "LON" | @as == "ULO")
                    {
                        af = 4;
                    }

                    if (@as == "FLO")
                    {
                        af = LenFloat;
                    }

                    if (aw[0] == '4' )
                        af = 18;

                    // The constant after "PUSH #" up to its comma is the index, and the number
                    // after '@' up to the next comma is the base. Take index 3, LONG elements,
                    // base 100 and no '4' flag: then ah = 12 and ai = 112, and am becomes "ASSIGN
                    // @ 112" followed by the original text from that comma on.
                    c = BuilderUtils.InStr(s, am, ",");
                    BuilderUtils.strncpy(ref @as, am.Substring(s + 5), c - s - 6);
                    ah = ValueConverter.Val(@as) * af;
                    c = BuilderUtils.InStr(t, am, ",");
                    t = BuilderUtils.InStr(t, am, "@");
                    BuilderUtils.strncpy(ref @as, am.Substring(t), c - t - 1);
                    ai = ValueConverter.Val(@as) + ah;
                    am = "ASSIGN @ " + ai.ToString();
                    am += be.Substring(c - 1);
                }
            }

            // CercaVarObjLet runs on every path that reaches here, including the string path. A
            // string source it does not accept is error 8.
            az = CercaVarObjLet(Espr, ref au, Espr1, ref av);
            if (ak == 1 && az == false)
            {
                ErrorRaise(SyntaxError[8], NlineaReal, "", 8);
                return;
            }

            // Extra lines in au are written after the store, and with av empty they go straight
            // out.
            if (au != "")
            {
                if (av == "")
                {
                    Scrivi101(am);
                    Scrivi101(au);
                }
                else
                {
                    // With av set, NormalFile is cleared and StreamTemp opens the file cptem.$$$
                    // before ContrSeFunz checks the call text in av. On success, InsertFile adds
                    // au and gives the new Nlinea. The stream is flushed and closed whether or not
                    // an error was raised.
                    NormalFile = false;
                    StreamTemp = new System.IO.StreamWriter("cptem.$$$");
                    // A call error is reported as the code pass reports it, and the update is not
                    // written.
                    int RetFunz = ContrSeFunz(ref av, 0);
                    if (RetFunz == -6)
                        ErrorRaise(SyntaxError[45], NlineaReal, Espr, 45);
                    else if (RetFunz == -5)
                        ErrorRaise(SyntaxError[ISTR_PLC_TOFF], NlineaReal, Espr, ISTR_PLC_TOFF);
                    else if (RetFunz == -4)
                        ErrorRaise(SyntaxError[ISTR_PLC_ANDS], NlineaReal, Espr, ISTR_PLC_ANDS);
                    else if (RetFunz == -3)
                        ErrorRaise(SyntaxError[ISTR_PLC_OR], NlineaReal, Espr, ISTR_PLC_OR);
                    else
                        Nlinea = InsertFile(NlineaReal, Nlinea, au);
                    StreamTemp.Flush();
                    StreamTemp.Close();
                }
            }
            else
            {
                Scrivi101(am);
            }
        }

        /// <summary>
        /// QualeIf scans ListIf from 0 through PuntIf inclusive for the entry whose Nlinea equals
        /// Linea. It returns 0 when none matches, which looks the same as a match at index 0.
        /// </summary>
        private int QualeIf(int Linea)
        {
            int b;
            int loopTo = PuntIf;
            for (b = 0; b <= loopTo; b++)
            {
                if (ListIf[b].Nlinea == Linea)
                {
                    return b;
                }
            }

            return 0;
        }

        /// <summary>
        /// QIf matches NlineaReal over the same range and returns -1 on a miss, so a caller can
        /// tell a miss from index 0.
        /// </summary>
        private int QIf(int Linea)
        {
            int b;
            int loopTo = PuntIf;
            for (b = 0; b <= loopTo; b++)
            {
                if (ListIf[b].NlineaReal == Linea)
                {
                    return b;
                }
            }

            return -1;
        }

        /// <summary>
        /// QualeElse matches Nelse, the else line, over the same range. Like QualeIf, it returns 0
        /// on a miss.
        /// </summary>
        private int QualeElse(int Linea)
        {
            int b;
            int loopTo = PuntIf;
            for (b = 0; b <= loopTo; b++)
            {
                if (ListIf[b].Nelse == Linea)
                {
                    return b;
                }
            }

            return 0;
        }


    }


}
