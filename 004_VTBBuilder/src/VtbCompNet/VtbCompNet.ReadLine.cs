/*
 * Compiles textual expressions and function calls into instruction lines. read_function scans an
 * expression one character at a time. It pushes numeric literals as PUSH lines and hands operators
 * and names to insert_operator between a start marker and an end marker, then reads an integer
 * result from value_stack. ContrSeFunz finds each call to a function in TabFunc within a line,
 * writes the parameter, PROPL/PROPF, CALL and POP lines through InsertFile, and replaces the call
 * text with a temporary variable. All methods share class state such as StrBox, AreaSt, PropFloat,
 * IsAddr, ListFunz, EsprPar and TipoStringa, so a call can change what a later call sees.
 */
using System;
using Tordenia.Converters.VtbModule.Syntax;
using Velrazo.Protocolls;
using VTBBuilder.Utils;
using VTBBuilder.VtbAppl;
using BuilderUtils = VTBBuilder.Utils.BuilderUtils;
using ValueConverter = Velrazo.Protocolls.ValueConverter;

namespace VTBBuilder.VtbCompNet
{
    public partial class VtbCompNet
    {

        /// <summary>
        /// Parses Function_String into instruction lines and puts the integer result, or an empty
        /// string, into Rets. On a syntax error Rets is cleared. The method returns false only when
        /// Define_Ctrl was 1, and in that case it sets Define_Ctrl to -1. Every other path runs
        /// OttimizzaPush and returns true.
        /// </summary>
        private bool read_function(string Function_String, ref string Rets)
        {
            int i;
            int j;
            string valore = string.Empty;
            string curr_char = string.Empty;
            string next_char = string.Empty;
            string esprop = string.Empty;
            string TOperazione = string.Empty;
            string elem = string.Empty;
            bool fine = false;
            bool errore = false;

            // Every parse starts from empty operand, operator and unary stacks, with the float and
            // pointer flags cleared, because these are class fields shared with the helper
            // methods.
            PuntAreaSt = 0;
            // Upper-casing makes operator and name matching case-insensitive for everything that
            // follows.
            Function_String = Function_String.ToUpper();
            j = Function_String.Length; //lunghezza della stringa della funzione

            PuntInStackUnary = PuntInStackOperator = PuntInStackValue = 0;
            Epunt = 0; //Inizialmente il puntatore non è stato utilizzato
            NoFloat = 0;
            PropFloat = 0;
            // The parse runs only when inserting the start marker returns false. A true return
            // from insert_operator is treated as a stop everywhere in this method.
            if (!insert_operator(PartenzaFunzione, 0))
            {
                valore = string.Empty;
                curr_char = string.Empty;
                next_char = string.Empty;
                TOperazione = string.Empty;

                // A PROPL line is prepared in both StrBox and AreaSt[0]. ContrInt32Float later
                // replaces character 4 with 'F', so "PROPL" becomes "PROPF" once a float operand
                // shows up.
                if (NoProp == 0)
                {
                    StrBox = "PROPL\r\n";
                    AreaSt[PuntAreaSt] = "PROPL";
                    PuntAreaSt++;
                }
                else StrBox = string.Empty;

                for (i = 0; i < j; i++)
                {
                    curr_char = string.Empty;
                    BuilderUtils.SetChar(ref curr_char, 0, Function_String[i]);

                    //Predisposizione per l'utilizzo di punt
                    // il [ lo traduco in un (
                    // il ] lo traduco in un )
                    if (curr_char[0] == '[')
                    {
                        Epunt = 1;
                        PEpunt = 0;
                        BuilderUtils.SetChar(ref curr_char, 0, '(');
                    }

                    if (curr_char[0] == ']')
                    {
                        BuilderUtils.SetChar(ref curr_char, 0, ')');
                        Epunt = 2;
                    }
                    if (operator_index(curr_char) > 0)
                    {
                        // The current character and the one after it are gathered so that
                        // two-character operators and "()" can be recognised. At the last
                        // character there is no lookahead.
                        if (i < Function_String.Length - 1)
                        {
                            BuilderUtils.SetChar(ref next_char, 0, Function_String[i + 1]);
                            BuilderUtils.SetChar(ref TOperazione, 1, Function_String[i + 1]);
                        }
                        else
                            next_char = "";

                        BuilderUtils.SetChar(ref TOperazione, 0, Function_String[i]);
                        // IsArray flags that the current operator is an opening parenthesis.
                        if (TOperazione[0] == '(') IsArray = 1;
                        else IsArray = 0;

                        //Verifico che il prossimo carattere sia un ')' senza parametri
                        if (TOperazione[0] == '(' && TOperazione[1] == ')')
                        {
                            // An empty "()" emits $_ISADDR and consumes the ')'. IsAddr = 1 then
                            // keeps ContrInt32Float from switching the prepared line to PROPF.
                            IsAddr = 1;
                            InsertBox("$_ISADDR");
                            i++;
                            curr_char = string.Empty;
                        }
                        else IsAddr = 0;

                        bool fl = false;
                        if (curr_char != "")
                        {
                            // "->" is not treated as an operator. Both characters are appended to
                            // the pending operand, so "P->X" stays one name.
                            if (curr_char[0] == '-' && next_char[0] == '>')
                            {
                                i++;
                                valore = valore + "->";
                                continue;
                            }
                            // fl marks the doubled forms &&, ||, >> and <<, which are then joined
                            // into one two-character token below.
                            if (curr_char[0] == '&' && next_char[0] == '&')
                                fl = true;
                            if (curr_char[0] == '|' && next_char[0] == '|')
                                fl = true;
                            if (curr_char[0] == '>' && next_char[0] == '>')
                                fl = true;
                            if (curr_char[0] == '<' && next_char[0] == '<')
                                fl = true;
                        }
                        bool composto = false;
                        if (next_char != "")
                        {
                            // Two characters are joined when a '<' or '>' is followed by '=' or
                            // '>', or when fl is set. For example, "<=" becomes curr_char "<=" and
                            // i skips the '='. If the joined token is not a known operator, it is
                            // appended to the operand text instead.
                            if (((next_char[0] == '=' || next_char[0] == '>') &&
                                 (curr_char[0] == '<' || curr_char[0] == '>')) |
                                (fl))
                            {
                                BuilderUtils.SetChar(ref curr_char, 1, next_char[0]);
                                i++;
                                if (operator_index(curr_char) <= 0)
                                {
                                    valore = valore + curr_char;
                                    composto = true;
                                }
                            }
                        }
                        // Before an operator is handled, any pending operand text is flushed.
                        // Numbers are pushed as values and anything else goes to insert_operator
                        // as a name.
                        if (!composto)
                        {
                            if (valore != "")
                            {
                                valore = valore.Trim();
                                ContrHex(valore, ref valore);
                                if (BuilderUtils.IsNumeric(valore))
                                {
                                    insert_value(ValueConverter.Val(valore));
                                    // A literal without a '.' is pushed as LONG, and one with a
                                    // '.' as FLOAT with a forced float switch. For example, "3.5"
                                    // gives "PUSH #3.5,1,FLOAT" and turns the prepared PROPL into
                                    // PROPF.
                                    if (valore.IndexOf('.') == -1)
                                    {
                                        elem = "PUSH #" + valore + ",1,LONG";
                                        InsertBox(elem);
                                    }
                                    else
                                    {
                                        ContrInt32Float(0, 1);
                                        elem = "PUSH #" + valore + ",1,FLOAT";
                                        InsertBox(elem);
                                    }
                                }
                                else if (insert_operator(valore, last_is_operator))
                                {
                                    fine = true;
                                    break;
                                }

                                valore = string.Empty;
                            }
                            if ((curr_char != "") && ((curr_char[0] == '[') || (curr_char[0] == ']')))
                                continue;

                            // The operator itself is passed on together with last_is_operator. A
                            // true return ends the scan with fine set, so the end marker is never
                            // inserted.
                            if (insert_operator(curr_char, last_is_operator))
                            {
                                fine = true;
                                break;
                            }
                        }
                    }
                    else
                        valore = valore + curr_char;

                    //caso del fine )
                    if (Epunt == 2 && Scarica() != 0)
                    {
                        // After a ']' a nonzero Scarica result is reported as ISTR_PLC_ORN and
                        // stops the scan.
                        ErrorRaise(SyntaxError[ISTR_PLC_ORN], -1, "", ISTR_PLC_ORN);
                        errore = true;
                        break;
                    }
                }
                if (!fine && !errore)
                {
                    // An operand at the very end of the string has no operator after it to trigger
                    // the flush. It is pushed here with the same numeric or name rules as inside
                    // the loop.
                    if (valore != "")
                    {
                        valore = valore.Trim();
                        ContrHex(valore, ref valore);
                        if (BuilderUtils.IsNumeric(valore))
                        {
                            insert_value(ValueConverter.Val(valore));
                            if (valore.IndexOf('.') == -1)
                            {
                                elem = "PUSH #" + valore + ",1,LONG";
                                InsertBox(elem);
                            }
                            else
                            {
                                ContrInt32Float(0, 1);
                                elem = "PUSH #" + valore + ",1,FLOAT";
                                InsertBox(elem);
                            }
                        }
                        else
                        {
                            // Called with an empty array, TrimEnd removes trailing white space
                            // before the name is passed on.
                            valore = valore.TrimEnd(new Char[] { });
                            fine = insert_operator(valore, last_is_operator);
                        }
                        valore = string.Empty;
                    }
                    if (!fine)
                    {
                        //caso del fine )
                        if (Epunt == 2 && Scarica() != 0)
                        {
                            ErrorRaise(SyntaxError[ISTR_PLC_ORN], -1, "", ISTR_PLC_ORN);
                            errore = true;
                        }
                        else if (!insert_operator(FineFunzione, 0))
                        {
                            if (value_stack[0] > 1)
                            {
                                ErrorRaise(SyntaxError[12], NlineaReal, "", 12);
                                errore = true;
                            }
                            else
                            {
                                //Qui si ricaverà il risultato nello stack
                                if (!PcastFloat)
                                    BuilderUtils.ltoa((int)value_stack[1], ref Rets, 10);
                                else
                                    Rets = string.Empty;
                                // Reports the case where both NoFloat and PropFloat are set for
                                // this expression.
                                ContrLogicF();
                            }
                        }
                    }
                }
            }

            if (errore)
            {
                // During a define check the error is only signalled by the false return, and no
                // error entry is recorded.
                if (Define_Ctrl == 1)
                {
                    Define_Ctrl = -1;
                    Rets = string.Empty;
                    return false;
                }
                if (VarStep == 2)
                    AddError();
                else
                    AddError();

                // esprop is never assigned in this method, so StrError is set to an empty string
                // before the second AddError.
                StrError = esprop;
                AddError();

                StrError = string.Empty;
                StrWarning = string.Empty;
                Rets = string.Empty;
            }
            // Runs on success and also on the error path that returns true.
            OttimizzaPush();
            return true;
        }

        void EliminaTabIniziali(string LineT, ref string Rets)
        {
            // Trim removes white space at both ends of the line, not only at the start.
            Rets = LineT.Trim();
        }

        /// <summary>
        /// Evaluates a constant expression to an int. The start and end marker names are set before
        /// parsing and set again afterwards, so they hold these values after the call.
        /// </summary>
        private int ValEspr(string Str)
        {
            string Lint = string.Empty;

            PartenzaFunzione = "PARTENZA FUNZIONE";
            FineFunzione = "FINE FUNZIONE";
            read_function(Str, ref Lint);
            PartenzaFunzione = "PARTENZA FUNZIONE";
            FineFunzione = "FINE FUNZIONE";

            // The integer is parsed from the decimal text that read_function wrote into Lint.
            return BuilderUtils.atol(Lint);
        }

        /// <summary>
        /// Returns true when the name is already among the first PuntDefine entries of DefineArea.
        /// The comparison is exact and case-sensitive.
        /// </summary>
        private bool ContrDupDefine(string Nome)
        {
            int i;

            if (PuntDefine == 0) return false;
            for (i = 0; i < PuntDefine; i++)
                if (DefineArea[i].Nome == Nome)
                    return true;
            return false;
        }

        /// <summary>
        /// Tells whether position Sp lies inside double-quoted text: there must be an odd number of
        /// quotes from Sp back to index 1 and from Sp to the end. For example, in A="B,C" with Sp
        /// at the comma (4), one quote lies behind it at 2 and one ahead at 6, so the result is
        /// true. A quote at index 0 is not counted, and Sp = -1 gives false.
        /// </summary>
        bool ContrFraVirg(int Sp, string Lt)
        {
            int j, wh = -1, wh2 = -1;

            if (Sp == (-1)) return false;
            for (j = Sp; j > 0; j--)
                if (Lt[j] == '"')
                {
                    // wh starts at -1, becomes 0 at the first quote and then alternates 1, 0, 1.
                    // So a value of 0 means an odd count.
                    if (wh != 0) wh = 0;
                    else wh = 1;
                }
            for (j = Sp; j < Lt.Length; j++)
                if (Lt[j] == '"')
                {
                    if (wh2 != 0) wh2 = 0;
                    else wh2 = 1;
                }
            if (wh == 0 && wh2 == 0) return true;
            return false;
        }

        /// <summary>
        /// Returns the 1-based position of the name in FunMat[1..9], or 0 when it is not found.
        /// FunMat[0] is never compared.
        /// </summary>
        int ContrFunMat(string FunMatO)
        {
            int k;

            for (k = 1; k <= 9; k++)
                if (FunMat[k] == FunMatO) return k;
            return 0;
        }

        /// <summary>
        /// Only LABEL declarations are registered. The label name is upper-cased, a duplicate
        /// raises error 9 with the line text and is not added, and a new name is appended at
        /// PuntLabel.
        /// </summary>
        void ContrLabel(string Nome, string Nome1, string Lint)
        {
            if (Nome.ToUpper() != "LABEL") return;
            Nome1 = Nome1.ToUpper();
            for (var i = 0; i < PuntLabel; i++)
            {
                if (TotalLabel[i] == Nome1)
                {
                    ErrorRaise(SyntaxError[9], NlineaReal, Lint, 9);
                    return;
                }
            }
            TotalLabel[PuntLabel++] = Nome1;
        }

        void ContrLogicF()
        {
            // PropFloat is set by ContrInt32Float. NoFloat is reset at the start of read_function
            // and is set outside this file.
            if (NoFloat == 1 && PropFloat == 1)
                ErrorRaise(SyntaxError[10], NlineaReal, "", 10);
        }

        /// <summary>
        /// Expands the function calls in Lint into instruction lines and rewrites Lint to use the
        /// results. Return values: a negative SintaxControl result is passed through; -6 means the
        /// function is excluded when CountTask is 0; -3 means bad parameters; -4 means a string is
        /// too long; -5 means a void call is not the whole line. With no calls it returns Tot (0,
        /// or the SintaxControl result), and 1 after expansion.
        /// </summary>
        private int ContrSeFunz(ref string Lint, sbyte CrSintax)
        {
            char curr_char;
            int Sparea;
            int Inizio_funz;
            int Fine_funz;
            int r, b, t;
            int Npartn;
            int Prec;
            int j;
            int Tot = 0;
            int[] Ind = new int[10];

            string Ret_str1 = string.Empty;
            string Ret_str2 = string.Empty;
            string appo = string.Empty;
            string par = string.Empty;
            string VarRitorno = string.Empty;
            string nomevar = string.Empty;

            Prec = Inizio_funz = 0;
            PuntFunz = 0;
            if (CrSintax != 0)
            {
                Tot = SintaxControl(Lint);
                if (Tot < 0)
                    return Tot;
            }

            // The first pass collects calls from left to right. Inizio_funz is used as one past
            // the index of "(", so the bracket scan begins at the character after it.
            for (; ; )
            {
                Inizio_funz = BuilderUtils.InStr(Inizio_funz, Lint, "(");
                Fine_funz = Inizio_funz;
                Sparea = BuilderUtils.InStr(Fine_funz, Lint, ")");
                if (Inizio_funz == -1 || Sparea == -1) break;
                Npartn = -1;
                r = Lint.Length;
                sbyte Fst_f = 0;
                // Npartn starts at -1 for the "(" already found. Each ')' adds one and each '('
                // subtracts one, and 0 marks the matching ')'. Characters between a pair of double
                // quotes are skipped.
                for (; ; )
                {
                    // A "(" left open up to the end of the line stops the search.
                    if (Fine_funz >= r)
                    {
                        Sparea = 0;
                        break;
                    }
                    curr_char = Lint[Fine_funz];
                    if (curr_char == '"')
                    {
                        Fst_f++;
                        if (Fst_f == 2) Fst_f = 0;
                    }
                    if (Fst_f != 0) Fine_funz++;
                    else
                    {
                        if (curr_char == ')') Npartn++;
                        if (curr_char == '(') Npartn--;
                        if (Npartn == 0)
                        {
                            Sparea = Fine_funz;
                            break;
                        }
                        if (Fine_funz >= r)
                        {
                            Sparea = 0;
                            break;
                        }
                        Fine_funz++;
                    }
                }
                // If a "(" is never closed, collection stops. Calls that were already found are
                // still expanded.
                if (Sparea == 0) break;

                r = Inizio_funz - 2;
                // A "(" that opens the line has no name before it, so the search goes on after it.
                if (r < 0)
                    continue;
                if (r <= 0)
                    break;

                // Walks back from the character before "(" over the call name. It stops after an
                // operator, a space or a comma, and it steps over '.' and over "->" as a whole, so
                // "A->B(" yields the name "A->B".
                do
                {
                    curr_char = Lint[r];
                    if (curr_char != '.')
                    {
                        if (curr_char == '>' && r > 0 && Lint[r - 1] == '-')
                            r--;
                        else if (operator_index(curr_char.ToString()) > 0 || curr_char == ' ' || curr_char == ',')
                        {
                            r++;
                            break;
                        }
                    }
                    r--;
                } while (r > 0);

                BuilderUtils.strncpy(ref Ret_str1, Lint.Substring(r), Inizio_funz - r - 1);
                Fine_funz = Inizio_funz;

                // The name is searched for again from Prec, and its "(" is then found, so that
                // Inizio_funz and Prec point past this call. If either search fails, the previous
                // position is restored and the scan continues.
                if (Ret_str1 != "")
                {
                    Inizio_funz = BuilderUtils.InStr(Prec, Lint, Ret_str1);
                    if (Inizio_funz == -1)
                    {
                        Inizio_funz = Fine_funz;
                        continue;
                    }
                    Inizio_funz = BuilderUtils.InStr(Inizio_funz, Lint, "(");
                    if (Inizio_funz == -1)
                    {
                        Inizio_funz = Fine_funz;
                        continue;
                    }
                    Prec = Inizio_funz;
                }
                appo = Ret_str1.ToUpper();

                // Only names found in TabFunc are treated as calls. Anything else, such as an
                // array index, is left in Lint.
                for (r = 0; r < Nfunc; r++)
                    if (appo == TabFunc[r].Nome)
                    {
                        if (CountTask == 0 && TabFunc[r].EscludiPlc == 1)
                            return -6;
                        // Ret_str2 takes the text from "(" through the matching ")". That closing
                        // ')' is then replaced with ','. For example, "(A,B)" becomes the Espr
                        // text "A,B,", which is the comma-terminated form that PrendiParametri
                        // expects.
                        BuilderUtils.strncpy(ref Ret_str2, Lint.Substring(Inizio_funz - 1), Sparea - Inizio_funz + 2);
                        ListFunz[PuntFunz].EsprComp = Ret_str1;
                        ListFunz[PuntFunz].EsprComp += Ret_str2;
                        BuilderUtils.SetChar(ref Ret_str2, Sparea - Inizio_funz + 1, ',');
                        ListFunz[PuntFunz].Espr = Ret_str2.Substring(1);
                        ListFunz[PuntFunz].Addr = TabFunc[r].Addr;
                        ListFunz[PuntFunz].Npar = TabFunc[r].Npar;
                        for (j = 0; j < 20; j++)
                            ListFunz[PuntFunz].TipoPar[j] = TabFunc[r].TipoPar[j];
                        ListFunz[PuntFunz].TipoReturn = TabFunc[r].TipoReturn;
                        // Ind keeps the TabFunc row for each collected call. The second pass uses
                        // it for the function name.
                        Ind[PuntFunz] = r;
                        PuntFunz++;
                        Tot = 1;
                        break;
                    }
            }
            if (PuntFunz == 0)
                return Tot; // Non ci sono funzioni


            // Calls are expanded from last found to first. An inner call such as G in F(G(X)) is
            // collected after F, so it is emitted first, and its text is replaced in F's Espr and
            // EsprComp before F is expanded.
            for (t = PuntFunz - 1; t >= 0; t--)
            {
                if (VersListCmd >= 2)
                    VarRitorno = ListVarTmp[CountTask].nome[ListFunz[t].TipoReturn];
                else
                    VarRitorno = ListVarTmpOld[CountTask].nome[ListFunz[t].TipoReturn];

                sbyte CtrlFunc = 0;
                // A typed return value needs its own variable named ?FUNC_<name>_<index>, for
                // example ?FUNC_F_0. It is declared through CercaVar if ContrVar cannot find it.
                // Return type 7 is preceded by PROPF and any other non-zero type by PROPL.
                if (ListFunz[t].TipoReturn != 0)
                {
                    if (ListFunz[t].TipoReturn == 7) CtrlFunc = 1;
                    else CtrlFunc = 2;

                    BuilderUtils.sprintf(ref nomevar, "?FUNC_{0}_{1}", TabFunc[Ind[t]].Nome, t);
                    if (ContrVar(nomevar) == -1)
                    {
                        var elem = nomevar + " AS " + PPar[ListFunz[t].TipoReturn];
                        if (PrimaMain < 3)
                        {
                            SaveVarMain[PuntVarMain] = elem;
                            PuntVarMain++;
                        }
                        CercaVar(elem);
                    }
                    VarRitorno = nomevar;
                }
                // PrendiParametri fills EsprPar and TipoStringa for this call. A true return means
                // a malformed argument list.
                if (PrendiParametri(ListFunz[t].Espr, ListFunz[t].Npar, t))
                    return -3;

                par = PPar[ListFunz[t].TipoReturn] + ",";
                // Parameters are emitted from last to first, each followed by its CvPar line. par
                // lists the return type and then the parameter types in that same reversed order.
                for (j = ListFunz[t].Npar - 1; j >= 0; j--)
                {
                    // Type 9 parameters depend on TipoStringa. A value of 9 (no quoted literal) is
                    // pushed directly, using the _PUNT form when the text contains "()". A value
                    // of 8 (quoted literal) is stored in AreaString and pushed by its index, and
                    // an existing identical entry found by CercaString is reused.
                    if (ListFunz[t].TipoPar[j] == 9 && TipoStringa[j] == 9)
                    {
                        if (BuilderUtils.InStr(0, EsprPar[j], "()") == -1)
                            BuilderUtils.sprintf(ref Ret_str2, "_?$DIRECT_STACK {0}", EsprPar[j]);
                        else
                            BuilderUtils.sprintf(ref Ret_str2, "_?$DIRECT_STACK_PUNT {0}", EsprPar[j]);
                        Nlinea = InsertFile(NlineaReal, Nlinea, Ret_str2);
                    }
                    else if (ListFunz[t].TipoPar[j] == 9 && TipoStringa[j] == 8)
                    {
                        if (EsprPar[j].Length > MAX_LEN_VSTRINGA)
                            return -4;
                        b = CercaString(EsprPar[j]);
                        if (b == -1)
                        {
                            AreaString[PuntAreaString] = EsprPar[j];
                            BuilderUtils.sprintf(ref Ret_str2, "_?$DIRECT_STACK_STRING {0}", PuntAreaString++);
                            Nlinea = InsertFile(NlineaReal, Nlinea, Ret_str2);
                        }
                        else
                        {
                            BuilderUtils.sprintf(ref Ret_str2, "_?$DIRECT_STACK_STRING {0}", b);
                            Nlinea = InsertFile(NlineaReal, Nlinea, Ret_str2);
                        }
                    }
                    else
                    {
                        Ret_str2 = "_?$DIRECT_STACK " + EsprPar[j];
                        Nlinea = InsertFile(NlineaReal, Nlinea, Ret_str2);
                    }
                    par = par + PPar[ListFunz[t].TipoPar[j]] + ",";
                    Nlinea = InsertFile(NlineaReal, Nlinea, CvPar[ListFunz[t].TipoPar[j]]);
                }
                // A non-negative address calls by number. Otherwise the call is made by the
                // function name.
                if (ListFunz[t].Addr >= 0)
                    BuilderUtils.sprintf(ref Ret_str1, "CALL #{0},{1}", ListFunz[t].Addr, par);
                else
                    BuilderUtils.sprintf(ref Ret_str1, "CALL {0},{1}", TabFunc[Ind[t]].Nome, par);

                if (CtrlFunc == 1)
                    Nlinea = InsertFile(NlineaReal, Nlinea, "PROPF");
                if (CtrlFunc == 2)
                    Nlinea = InsertFile(NlineaReal, Nlinea, "PROPL");

                Nlinea = InsertFile(NlineaReal, Nlinea, Ret_str1);

                if (ListFunz[t].TipoReturn != 0)
                {
                    BuilderUtils.sprintf(ref Ret_str2, "POP {0}", VarRitorno);
                    Nlinea = InsertFile(NlineaReal, Nlinea, Ret_str2);
                }
                if (ListFunz[t].TipoReturn != 0)
                {
                    // The call text is replaced by the result variable in Lint and in every
                    // collected entry. That way outer calls receive the variable as an argument
                    // instead of the nested call.
                    SostituteStr(ListFunz[t].EsprComp, VarRitorno, ref Lint);
                    for (j = PuntFunz - 1; j >= 0; j--)
                        SostituteStr(ListFunz[t].EsprComp, VarRitorno, ref ListFunz[j].Espr);
                    for (j = PuntFunz - 1; j >= 0; j--)
                        if (t != j)
                            SostituteStr(ListFunz[t].EsprComp, VarRitorno, ref ListFunz[j].EsprComp);
                }
                else
                {
                    // A void call must be the whole statement. After substitution Lint has to
                    // equal "VOID", otherwise -5 is returned. Lint is then emptied because the
                    // emitted lines replace it.
                    SostituteStr(ListFunz[t].EsprComp, VarRitorno, ref Lint);
                    if (Lint != "VOID") return -5;
                    Lint = "";
                }
            }

            return 1;
        }

        /// <summary>
        /// Replaces every occurrence of Sost in Lint with Var until none is left. For example, in
        /// "X=F(A)+1", the text F(A) replaced by ?FUNC_F_0 gives "X=?FUNC_F_0+1". The positions
        /// from InStr are used as one past the 0-based index, which the i - 1 and i + j - 1
        /// arithmetic follows.
        /// </summary>
        private void SostituteStr(string Sost, string Var, ref string Lint)
        {
            int i, j;
            string StrRest = string.Empty;

            do
            {
                i = BuilderUtils.InStr(0, Lint, Sost);
                if (i == -1)
                    return;
                j = Sost.Length;
                BuilderUtils.strncpy(ref StrRest, Lint, i - 1);
                StrRest = StrRest + Var + Lint.Substring(i + j - 1);
                Lint = StrRest;
            } while (true);
        }

        /// <summary>
        /// Splits the comma-terminated Espr into EsprPar[0..Npar-1] and returns true on error: a
        /// missing comma, an empty parameter, or a comma left after the last expected parameter.
        /// For example, "A,B+1," with Npar 2 gives "A" and "B+1" and returns false, while "A,B,C,"
        /// with Npar 2 returns true.
        /// </summary>
        private bool PrendiParametri(string Espr, int Npar, int Index)
        {
            int i, j, z, u;
            int Blocked = 0;
            bool nonvalida = false;
            bool stringa;

            if (Npar == 0) return false;
            i = j = z = u = 0;
            TipoStringa[0] = 9; //se senza stringa
            u = -1;
            while (Npar > 0)
            {
                stringa = false;
                u = BuilderUtils.InStr(u + 1, Espr, ",");
                TipoStringa[z] = ListFunz[Index].TipoPar[z];
                // For a type 9 parameter, a quoted literal is taken without its quotes and marked
                // with TipoStringa 8. If both quotes lie after this parameter's comma, the literal
                // belongs to a later parameter, so this one is parsed as plain text and i is
                // restored.
                if (ListFunz[Index].TipoPar[z] == 9)
                {
                    Blocked = i;
                    i = BuilderUtils.InStr(i, Espr, "\"");
                    j = BuilderUtils.InStr(i, Espr, "\"");

                    if (i > u && j > u)
                        nonvalida = true;
                    if (i == -1 || j == -1 || nonvalida)
                    {
                        i = Blocked; nonvalida = false;
                    }
                    else
                    {
                        TipoStringa[z] = 8;
                        BuilderUtils.strncpy(ref EsprPar[z], Espr.Substring(i), j - i - 1);
                        j = BuilderUtils.InStr(j, Espr, ",");
                        stringa = true;
                    }
                }
                if (!stringa)
                {
                    // A plain parameter runs from the character after the previous comma up to the
                    // next comma, trimmed. An empty result counts as an error.
                    j = BuilderUtils.InStr(i, Espr, ",");
                    if (j == -1) return true;

                    BuilderUtils.strncpy(ref EsprPar[z], Espr.Substring(i), j - i - 1);
                    EsprPar[z] = EsprPar[z].Trim();
                    if (string.IsNullOrEmpty(EsprPar[z]))
                        return true;
                }
                i = j;
                Npar--;
                z++;
            }
            j = BuilderUtils.InStr(i, Espr, ",");
            if (j != -1) return true;
            return false;
        }

        /// <summary>
        /// Writes "N&lt;Nlinear&gt; &lt;Dato&gt;" to Stream2 when NormalFile is set, and to
        /// StreamTemp otherwise, then returns Nlinea + 1. Callers must store that result. For
        /// example, InsertFile(12, 40, "PROPL") writes "N12 PROPL" and returns 41.
        /// </summary>
        private int InsertFile(int Nlinear, int Nlinea, string Dato)
        {
            if (NormalFile)
            {
                BuilderUtils.fprintf(Stream2, "N{0} {1}\n", Nlinear, Dato);
                Nlinea++;
                return Nlinea;
            }

            BuilderUtils.fprintf(StreamTemp, "N{0} {1}\n", Nlinear, Dato);
            Nlinea++;
            return Nlinea;
        }

        /// <summary>
        /// Switches the prepared PROPL line in StrBox and AreaSt[0] to PROPF and sets PropFloat.
        /// This happens when Force is nonzero or ListVar[Index] has type 7, 52, 31 or 45. Nothing
        /// is done when NoProp or IsAddr is 1.
        /// </summary>
        private void ContrInt32Float(int Index, sbyte Force)
        {
            if (NoProp == 1)
                return;
            if (IsAddr == 1)
                return;
            if (Force != 0 || ListVar[Index].Tipo == 7 || ListVar[Index].Tipo == 52 || ListVar[Index].Tipo == 31 ||
                ListVar[Index].Tipo == 45)
            {
                PropFloat = 1;
                BuilderUtils.SetChar(ref StrBox, 4, 'F');
                BuilderUtils.SetChar(ref AreaSt[0], 4, 'F');
            }
        }

        /// <summary>
        /// Returns the index of the variable with the trimmed, exact name, or -1 if there is none.
        /// When CompFunc is set, function entries are searched first. A match also runs
        /// ContrInt32Float, so a lookup can switch the current PROPL line to PROPF.
        /// </summary>
        int ContrVar(string NomeVar)
        {
            int i;

            NomeVar = NomeVar.Trim();
            if (CompFunc != 0)
                for (i = 0; i < Nvar; i++)
                    if (ListVar[i].IsFunc != 0)
                        if (ListVar[i].Nome == NomeVar)
                        {
                            ContrInt32Float(i, 0);
                            return i;
                        }
            for (i = 0; i < Nvar; i++)
                if (ListVar[i].Nome == NomeVar)
                {
                    ContrInt32Float(i, 0);
                    return i;
                }
            return -1;
        }

        void EliminaTab(string LineT, ref string Rets)
        {
            int i, j;
            char c;
            string Lint = string.Empty;

            // Tabs become spaces, and other characters below space, such as CR or LF, are dropped
            // before trimming. For example, "\tA\rB " gives "AB".
            for (j = LineT.Length, i = 0; i < j; i++)
            {
                c = LineT[i];
                if (c == '\t') c = ' ';
                if (c >= ' ') Lint += c.ToString();
            }
            Rets = Lint.Trim();
        }
    }
}
