/*
 * Translates assignment statements and expressions into text instructions such as PROPL/PROPF,
 * PUSH, ASSIGN, ASSIGV, SETBIT and CALL, and provides lookups for if/else entries, defines, labels
 * and variables. LetFun drives an assignment: it parses the value with read_function, keeps that
 * code in StrBox1, parses the destination with NoProp set, and rebuilds the destination's last
 * instruction into a store opcode. read_function and its helpers keep parse state in shared fields
 * (StrBox, AreaSt, LastString, the operator and value stacks, Define_Ctrl, PcastFloat, NoProp), so
 * each parse overwrites the previous one and callers must copy results before parsing again.
 * ContrSeFunz expands function calls into per-parameter stack lines, a CALL and a POP into a
 * temporary, all written through InsertFile to Stream2 or, when NormalFile is false, to
 * StreamTemp.
 */
using System;
using System.Linq;
using EvvaTo.Utility;
using EvvaTo;
using System.IO;
using System.Globalization;


namespace EvvaTo.Compilers.VTB
{
    public partial class VtbCompNet
    {
        /// <summary>
        /// process a read Let in a function
        /// Espr1 = var expression
        /// Espr = value expression
        /// </summary>
        /// <param name="Espr1"></param>
        /// <param name="Espr"></param>
        private void LetFun(string Espr1, string Espr)
        {
            // Espr1 is parsed first as the value and Espr second as the destination; the
            // destination's parse is used only for its last instruction and its leading code, and
            // the value's code is normally written ahead of the store line. Each error returns at
            // once, so nothing after the failing step is written.
            int c;
            string TmpLet = string.Empty;
            string Out = string.Empty, E1 = string.Empty;
            string ArrayString = string.Empty;
            string Esprx = string.Empty, FllabX = string.Empty, FllabX1 = string.Empty, FllabFin = string.Empty;
            string n = string.Empty, Nome = string.Empty;
            string VarName = string.Empty;
            string CodeArray = string.Empty;
            string CodeMat = string.Empty;
            string CodePost = string.Empty;
            string UpEspr1 = string.Empty;
            string MatAr = string.Empty, CallFunc = string.Empty;
            int i, StartFunc;
            bool IsMaint;
            string TypeName = string.Empty;
            sbyte NoArrayCod = 0;
            bool IsfloatInt = false, IsfloatInt3 = false;

            NoArrayCod = 0;

            // An empty value text is reported as syntax error 4 and nothing is written.
            if (Espr1 == "")
            {
                ErrorRaise(SyntaxError[4], NlineaReal, Espr1, 4);
                return;
            }
            // Two double-quote characters in the value make it a string literal: expression
            // translation is skipped and control jumps to stl1, where it is accepted only if
            // CercaVarObjLet returns true, otherwise syntax error 8 is raised.
            c = BuilderUtils.InStr(0, Espr1, "\"");
            sbyte IsString = 0;
            sbyte Arr = 0;
            if (c != -1)
            {
                c = BuilderUtils.InStr(c + 1, Espr1, "\"");
                if (c != -1)
                {
                    IsString = 1;
                    goto stl1;
                }
            }

            // return direct from call - PUSHL
            for (int k = 0; k < Nfunc; k++)
            {
                // A value that is exactly the name of a known function is pushed directly as PROPL
                // then PUSA name, bypassing read_function; Arr = 1 later keeps the normal path
                // from writing StrBox1.
                if (Espr1 == TabFunc[k].Nome)
                {
                    BuilderUtils.sprintf(ref ArrayString, "PROPL\nPUSA {0}", Espr1);
                    Scrivi101(ArrayString);
                    Arr = 1;
                    goto stl;
                }
            }

            // Both cast helpers get Espr1 by reference and may rewrite it before parsing;
            // IsfloatInt suppresses the later type-mismatch warning, and IsfloatInt3 is published
            // in PcastFloat, which makes read_function leave Rets empty instead of giving the
            // integer result.
            IsfloatInt = CrCastInt32(ref Espr1);
            IsfloatInt3 = CrCastFloat(ref Espr1);
            PcastFloat = IsfloatInt3;

            // test if Espr contains var dynamic castin for float
            Esprx = Espr;
            // Only the destination text before its first parenthesis is looked up, so an indexed
            // destination is typed by its base variable; ContrVar may also switch the parse to
            // float through ContrInt32Float.
            c = BuilderUtils.InStr(0, Esprx, "(");
            if (c != -1)
            {
                // remove array or function
                Esprx = Esprx.Substring(0, c - 1);
            }
            i = ContrVar(Esprx);
            // A FLOAT destination forces float translation of the value unless an integer cast was
            // found, so an integer expression stored into a float is evaluated under PROPF.
            if (i >= 0 && TipiVar[ListVar[i].Tipo].Tipo == "FLOAT" && IsfloatInt == false)
            {
                IsfloatInt3 = true;
                PcastFloat = true;
            }

            // Define_Ctrl = 1 sends a bracket or stack error inside read_function out through its
            // return-false path; StartFunc records TotalError so that any error counted during the
            // value parse abandons the statement below.
            Define_Ctrl = 1; StartFunc = TotalError;
            read_function(Espr1, ref CodeArray);
            // Index 4 of "PROPL" is the L, so setting it to 'F' turns the leading PROPL of the
            // value code into PROPF.
            if (IsfloatInt3 && BuilderUtils.StrNcmp(StrBox, "PROPL", 0))    // force for floating translate
                BuilderUtils.SetChar(ref StrBox, 4, 'F');

            if (TotalError != StartFunc)
            {
                return;
            }
        // The normal path and the function-name path join here; the destination lookup is repeated
        // because the function-name path skipped the earlier one.
        stl:

            // test if Espr contains var dynamic castin for float
            Esprx = Espr;
            c = BuilderUtils.InStr(0, Esprx, "(");
            if (c != -1)
            {
                // remove array or function
                Esprx = Esprx.Substring(0, c - 1);
            }
            i = ContrVar(Esprx);

            // An unknown destination is checked by ContrWarningTipo as LONG.
            if (i < 0)
            {
                TypeName = "LONG";
            }
            else
            {
                TypeName = TipiVar[ListVar[i].Tipo].Tipo;
            }

            // StrBox1 keeps the value code because the destination parse below overwrites StrBox;
            // Define_Ctrl 0 lets errors in that parse be counted normally.
            Define_Ctrl = 0;
            StrBox1 = StrBox;
            // The mismatch warning is raised only when AbilitaWarningTipo is set and no integer
            // cast was given, and it is also passed through AddError.
            if (AbilitaWarningTipo && IsfloatInt == false && ContrWarningTipo(StrBox, TypeName))
            {
                WarningRaise("The expression contains Variable of different type. Probable data loss...", NlineaReal, "");
                AddError();
            }

            // NoProp = 1 stops read_function from opening StrBox with PROPL and makes
            // ContrInt32Float return at once, so the destination parse never switches to float.
            // CodePost saves the value's last instruction before this parse replaces LastString;
            // ContrOggetto is set only for the duration of this parse.
            NoProp = 1;
            CodePost = LastString;
            ContrOggetto = 1;
            read_function(Espr, ref CodeArray);
            ContrOggetto = 0;
            int Llength = LastString.Length;
            // The destination's last instruction is split at its first space into opcode and
            // operand; with no space there is nothing to store into, which is syntax error 4.
            c = BuilderUtils.InStr(0, LastString, " ");
            if (c < 0)
            {
                ErrorRaise(SyntaxError[4], NlineaReal, Espr, 4);
                return;
            }
            Out = "ASSIGN ";

            sbyte Vett = 0;
            // A destination ending in a VECT instruction is an indexed element, so ASSIGV replaces
            // ASSIGN and Vett marks that the index code must be kept.
            if (BuilderUtils.strncmp(LastString, "VECT", c - 1) == 0)
            {
                Out = "ASSIGV ";
                Vett = 1;
            }
            // A PUSB destination is a single bit. When the value's last instruction is the
            // constant push "PUSH #1," or "PUSH #0," the bit is set or reset directly and the
            // value code is dropped by emptying StrBox1.
            if (BuilderUtils.strncmp(LastString, "PUSB", c - 1) == 0)
            {
                // valutazione per il settaggio della variabile a livello di bit
                if (BuilderUtils.strncmp(CodePost, "PUSH #1,", 8) == 0)
                {
                    Out = "SETBIT ";
                    StrBox1 = string.Empty;
                }
                else if (BuilderUtils.strncmp(CodePost, "PUSH #0,", 8) == 0)
                {
                    Out = "RESBIT ";
                    StrBox1 = string.Empty;
                }
                else
                {
                    // Any other value gets a branch: JMPV jumps to the first label, the
                    // fall-through does RESBIT and jumps past, the first label does SETBIT and the
                    // second label ends the block. With NjumpBit at 5 the labels are
                    // $_LABEL_J_BIT_5 and $_LABEL_J_BIT_6 and the counter ends at 7. The value
                    // code and this block are written and the method ends.
                    BuilderUtils.sprintf(ref FllabX, "$_LABEL_J_BIT_{0}", NjumpBit);
                    NjumpBit++;
                    BuilderUtils.sprintf(ref FllabX1, "$_LABEL_J_BIT_{0}", NjumpBit);
                    NjumpBit++;
                    LastString = LastString.Substring(c);
                    BuilderUtils.sprintf(ref Out, "JMPV {0}\r\nRESBIT {1}JMP {2}\r\nLABEL {3}\r\nSETBIT {4}LABEL {5}",
                        FllabX, LastString, FllabX1, FllabX, LastString, FllabX1);
                    Scrivi101(StrBox1);
                    Scrivi101(Out);
                    return;

                }
            }

            // Out becomes the chosen opcode followed by the destination's operand.
            LastString = LastString.Substring(c);
            Out = Out + LastString;
            // An operand starting with # comes from a constant push, so storing into a literal is
            // rejected as syntax error 4.
            if (BuilderUtils.strncmp(Out, "ASSIGN #", 8) == 0)
            {
                ErrorRaise(SyntaxError[4], NlineaReal, Espr, 4);
                return;
            }
            // VarName starts as the whole destination code and is rebuilt below into the line that
            // performs the store.
            VarName = StrBox;

            //--------------------------------------------------------

            int a1 = BuilderUtils.InStr(0, VarName, "PUSX");
            // A destination containing PUSX is written right after the value code. For an element,
            // the code before the VECT is kept and the ASSIGV line appended; when a second VECT
            // follows the first, the split is made at that one. Otherwise the text after PUSX
            // becomes the operand of ASSIGP and the code before it is kept.
            if (a1 != -1)
            {
                Scrivi101(StrBox1);
                if (Vett == 1)
                {
                    c = BuilderUtils.InStr(0, VarName, "VECT");
                    // search double vect
                    int cx = BuilderUtils.InStr(c + 4, VarName, "VECT");
                    if (cx != -1)
                        c = cx;

                    // Without any VECT the store line is not written; only the value code has been
                    // output.
                    if (c == -1)
                    {
                        return;
                    }
                    BuilderUtils.strncpy(ref Esprx, VarName, c - 1);
                    VarName = Esprx + Out;
                }
                else
                {
                    Esprx = VarName.Substring(a1 + 4);
                    VarName = VarName.Substring(0, a1 - 1);
                    VarName = VarName + "ASSIGP " + Esprx;
                }
                Scrivi101(VarName);

                return;
            }

            // Outside the PUSX case an element store keeps the index code before the VECT and
            // appends the ASSIGV line, while a plain store is just the ASSIGN line.
            if (Vett == 1)
            {
                c = BuilderUtils.InStr(0, VarName, "VECT");
                // search double vect
                int cx = BuilderUtils.InStr(c + 4, VarName, "VECT");
                if (cx != -1)
                    c = cx;

                if (c == -1)
                {
                    return;
                }
                BuilderUtils.strncpy(ref Esprx, VarName, c - 1);
                VarName = Esprx + Out;
            }
            else
            {
                VarName = Out;
            }

            // With Arr set the value was already written as PUSA, so StrBox1 is not written again.
            if (Arr == 0)
            {
                Scrivi101(StrBox1);
            }
            //-------------------------------------
            // OTTIMIZZA MAT ARRAY
            //-------------------------------------
            int a = BuilderUtils.InStr(0, VarName, "PUSH #");
            // A store with exactly one constant push, an ASSIGV after it, and no VECT or PUSH @ is
            // folded into a direct ASSIGN @ to a computed address, so no index is computed when
            // the code runs.
            int b = BuilderUtils.InStr(a + 1, VarName, "PUSH #");
            int b1 = BuilderUtils.InStr(a + 1, VarName, "ASSIGV");
            c = BuilderUtils.InStr(0, VarName, "VECT");
            int c1 = BuilderUtils.InStr(0, VarName, "PUSH @");
            int Star = b1;
            if (a != -1 && b == -1 && Star != -1 && c == -1 && c1 == -1)
            {
                // trovato PUSH # senza un altro PUSH # e senza ASSIGV
                c = BuilderUtils.InStr(b1, VarName, ",");
                string cx = " ";
                BuilderUtils.SetChar(ref cx, 0, VarName[c]);
                b = BuilderUtils.InStr(c + 1, VarName, ",");
                string s = VarName;
                BuilderUtils.strncpy(ref UpEspr1, VarName.Substring(b), 3);
                // Element size comes from the three characters of the type name read after the
                // following comma: INT or UIN gives 2, LON or ULO gives 4, FLO gives LenFloat,
                // anything else 1; a '4' at the checked position overrides it with 18.
                int TipoD = 1;
                if (UpEspr1 == "INT" || UpEspr1 == "UIN")
                {
                    TipoD = 2;
                }
                if (UpEspr1 == "LON" || UpEspr1 == "ULO")
                {
                    TipoD = 4;
                }
                if (UpEspr1 == "FLO")
                {
                    TipoD = LenFloat;
                }
                if (cx[0] == '4')                   // array doppio in plc
                    TipoD = 18;
                c = BuilderUtils.InStr(a, VarName, ",");
                BuilderUtils.strncpy(ref UpEspr1, VarName.Substring(a + 5), c - a - 6);
                // Index is the constant from the PUSH # times the element size, and Index1 adds
                // the base address read after '@' in the ASSIGV operand; PUSH #3 with a LONG
                // element and base @100 gives ASSIGN @ 112.
                int Index = ValueConverter.Val(UpEspr1) * TipoD;
                c = BuilderUtils.InStr(Star, VarName, ",");
                Star = BuilderUtils.InStr(Star, VarName, "@");
                BuilderUtils.strncpy(ref UpEspr1, VarName.Substring(Star), c - Star - 1);
                int Index1 = ValueConverter.Val(UpEspr1) + Index;
                VarName = "ASSIGN @ " + Index1.ToString();
                // The rest of the original text, from the comma after the base address, is
                // appended unchanged.
                VarName += s.Substring(c - 1);
            }
            //------------------------

        stl1:
            bool IsFunc = CercaVarObjLet(Espr, ref MatAr, Espr1, ref CallFunc);
            // A string literal is accepted only when CercaVarObjLet returned true.
            if (IsString == 1 && IsFunc == false)
            {
                ErrorRaise(SyntaxError[8], NlineaReal, "", 8);
                return;
            }
            // With object code but no call, the store line and then the object code are written
            // and the method ends.
            if (MatAr != "")
            {
                if (CallFunc == "")
                {
                    Scrivi101(VarName);
                    Scrivi101(MatAr);
                    return;
                }
                // A call is expanded into the temporary file: NormalFile = false makes InsertFile
                // write to StreamTemp, and the stream is flushed and closed before returning. A
                // call error is reported as the code pass reports it, and the setter is not written.
                NormalFile = false;
                StreamTemp = new StreamWriter(GetFilePath("cptem.$$$"));
                // CrSintax 0 skips SintaxControl. Each negative result maps to its own syntax
                // error: -6 a function flagged EscludiPlc while CountTask is 0, -5 a call without
                // return value used inside an expression, -4 a string literal too long, -3 a
                // rejected parameter list. Any other result writes MatAr into the temporary file.
                int RetFunz = ContrSeFunz(ref CallFunc, 0);
                if (RetFunz == -6)
                    ErrorRaise(SyntaxError[45], NlineaReal, Espr, 45);
                else if (RetFunz == -5)
                    ErrorRaise(SyntaxError[42], NlineaReal, Espr, 42);
                else if (RetFunz == -4)
                    ErrorRaise(SyntaxError[39], NlineaReal, Espr, 39);
                else if (RetFunz == -3)
                    ErrorRaise(SyntaxError[32], NlineaReal, Espr, 32);
                else
                    Nlinea = InsertFile(NlineaReal, Nlinea, MatAr);
                StreamTemp.Flush();
                StreamTemp.Close();
                return;			// ha fatto output negli statement superiori
            }
            // Normal end: the store line follows the value code already written.
            Scrivi101(VarName);
        }

        /// <summary>
        /// return if position in array is if
        /// </summary>
        /// <param name="Linea"></param>
        /// <returns></returns>
        private int QualeIf(int Linea)
        {
            // Linear search of ListIf entries 0 through PuntIf inclusive by Nlinea; a miss also
            // returns 0, the same as a match in the first entry.
            for (int i = 0; i <= PuntIf; i++)
            {
                if (ListIf[i].Nlinea == Linea)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// return if position in array is if1
        /// </summary>
        /// <param name="Linea"></param>
        /// <returns></returns>
        private int QIf(int Linea)
        {
            // Same search by NlineaReal, but a miss returns -1, so absence can be told apart from
            // the first entry.
            for (int i = 0; i <= PuntIf; i++)
            {
                if (ListIf[i].NlineaReal == Linea)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// return if position in array is else
        /// </summary>
        /// <param name="Linea"></param>
        /// <returns></returns>
        private int QualeElse(int Linea)
        {
            // Matches the Nelse field; like QualeIf it returns 0 when nothing matches.
            for (int i = 0; i <= PuntIf; i++)
            {
                if (ListIf[i].Nelse == Linea)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// (keep expressions in full) (e.g. 2+a)
        /// </summary>
        /// <param name="Function_String"></param>
        /// <param name="Rets"></param>
        /// <returns></returns>
        private bool read_function(string Function_String, ref string Rets)
        {
            // Translates an expression into instruction text in StrBox through InsertBox, and into
            // the shared operator and value stacks through insert_operator and insert_value.
            // Characters are read one by one: non-operator characters build a token, and each
            // operator flushes that token as a number push or a name before being pushed itself.
            // Rets receives the integer left on the value stack. False is returned only when
            // Define_Ctrl is 1 and a bracket or stack error occurs; every other ending, error or
            // not, runs OttimizzaPush and returns true.
            int i, Length;
            string tokn_Temp = string.Empty;
            string Operator = string.Empty, Operatorx = string.Empty;
            string tokn = string.Empty;
            string TempC = string.Empty;
            string TempCx = string.Empty;
            string OUt = string.Empty;

            // Each call resets the area pointer and all three stacks, so a parse never continues
            // another and callers must copy StrBox, LastString or Rets before the next call.
            PuntAreaSt = 0;

            // Names and operators are compared in upper case from here on.
            Function_String = Function_String.ToUpper(CultureInfo.InvariantCulture);
            Length = Function_String.Length;
            PuntInStackUnary = 0;
            PuntInStackOperator = 0;
            PuntInStackValue = 0;
            Epunt = 0;
            NoFloat = 0;
            PropFloat = 0;

            // The start marker PartenzaFunzione is pushed first; a true result from
            // insert_operator means stop, so the whole body is skipped and only OttimizzaPush
            // runs.
            if (insert_operator(PartenzaFunzione, 0) == false)
            {

                tokn_Temp = string.Empty;
                Operator = string.Empty;
                TempC = string.Empty;
                TempCx = string.Empty;

                // The leading PROPL is kept both in StrBox and in AreaSt[0]; ContrInt32Float
                // patches index 4 of both to turn it into PROPF.
                if (NoProp == 0)
                {
                    StrBox = "PROPL\r\n";
                    AreaSt[PuntAreaSt++] = "PROPL";
                }
                else
                {
                    StrBox = string.Empty;
                }
                for (i = 0; i < Length; i++)
                {
                    Operator = "";
                    BuilderUtils.SetChar(ref Operator, 0, Function_String[i]);


                    // Square brackets are parsed as parentheses; Epunt records an open bracket (1)
                    // or a closed one (2), and the closed state makes Scarica run after the
                    // character is handled.
                    if (Operator[0] == '[')
                    {
                        Epunt = 1;
                        PEpunt = 0;
                        BuilderUtils.SetChar(ref Operator, 0, '(');
                    }

                    if (Operator[0] == ']')
                    {
                        BuilderUtils.SetChar(ref Operator, 0, ')');
                        Epunt = 2;
                    }

                    // operator_index above 0 marks an operator character; anything else is
                    // appended to tokn_Temp.
                    if (operator_index(Operator) > 0)
                    {
                        if (i < Function_String.Length - 1)
                        {
                            // TempC holds the next character, empty at the end of the text, and
                            // TempCx the current and next characters, used to spot "()" and
                            // two-character operators.
                            BuilderUtils.SetChar(ref TempC, 0, Function_String[i + 1]);
                            BuilderUtils.SetChar(ref TempCx, 1, Function_String[i + 1]);
                        }
                        else
                        {
                            TempC = "";
                        }
                        BuilderUtils.SetChar(ref TempCx, 0, Function_String[i]);
                        if (TempCx[0] == '(')
                        {
                            IsArray = 1;
                        }
                        else
                        {
                            IsArray = 0;
                        }

                        // "()" marks an address use: $_ISADDR is inserted, the closing parenthesis
                        // is consumed and Operator emptied so no parenthesis is pushed; IsAddr = 1
                        // also stops ContrInt32Float from switching to float.
                        if (TempCx[0] == '(' && TempCx[1] == ')')
                        {
                            IsAddr = 1;
                            InsertBox("$_ISADDR");
                            i++;
                            Operator = string.Empty;
                        }
                        else
                        {
                            IsAddr = 0;
                        }
                        if (Operator != "")
                        {
                            // "->" is kept inside the token, so member access is read as part of a
                            // name rather than as minus followed by greater-than.
                            if (Operator[0] == '-' && TempC[0] == '>')
                            {
                                i++;
                                tokn_Temp += "->";
                                continue;
                            }
                        }
                        // Doubled &, |, > and < characters are combined into one two-character
                        // operator.
                        bool IsComb = false;
                        if (Operator != "")
                        {
                            if (Operator[0] == '&' && TempC[0] == '&')
                            {
                                IsComb = true;
                            }
                            if (Operator[0] == '|' && TempC[0] == '|')
                            {
                                IsComb = true;
                            }
                            if (Operator[0] == '>' && TempC[0] == '>')
                            {
                                IsComb = true;
                            }
                            if (Operator[0] == '<' && TempC[0] == '<')
                            {
                                IsComb = true;
                            }
                        }
                        if (TempC != "")
                        {
                            // <=, >=, <> and the doubled forms take the next character into
                            // Operator and skip it; if the pair is not a known operator, both
                            // characters are added to the token and the flush is skipped.
                            if (((TempC[0] == '=' || TempC[0] == '>') &&
                                (Operator[0] == '<' || Operator[0] == '>')) |
                                IsComb)
                            {
                                BuilderUtils.SetChar(ref Operator, 1, TempC[0]);
                                i++;
                                if (operator_index(Operator) <= 0)
                                {
                                    tokn_Temp += Operator;
                                    goto checkEpunt;
                                }
                            }
                        }

                        // Flush of the pending token: after ContrHex, a numeric token is pushed as
                        // a LONG constant, or as FLOAT when it contains a dot; anything else goes
                        // to insert_operator as a name, whose true result ends the parse. For
                        // example "2.5" gives "PUSH #2.5,1,FLOAT" and, unless NoProp or IsAddr is
                        // set, turns PROPL into PROPF.
                        if (tokn_Temp != "")
                        {
                            tokn_Temp = tokn_Temp.Trim();
                            ContrHex(tokn_Temp, ref tokn_Temp);
                            if (BuilderUtils.IsNumeric(tokn_Temp))
                            {
                                insert_value((double)ValueConverter.Val(tokn_Temp));
                                if (BuilderUtils.InStr(0, tokn_Temp, ".") == -1)
                                {
                                    OUt = "PUSH #" + tokn_Temp + ",1,LONG";
                                    InsertBox(OUt);
                                }
                                else
                                {
                                    ContrInt32Float(0, 1);
                                    OUt = "PUSH #" + tokn_Temp + ",1,FLOAT";
                                    InsertBox(OUt);
                                }
                            }
                            else if (insert_operator(tokn_Temp, last_is_operator))
                            {
                                goto stop;
                            }

                            tokn_Temp = string.Empty;
                        }
                        if (Operator != "" && (Operator[0] == '[' || Operator[0] == ']'))
                        {
                            continue;
                        }

                        // The operator itself is pushed after its left operand; a true result
                        // again ends the parse.
                        if (insert_operator(Operator, last_is_operator))
                        {
                            goto stop;
                        }
                        goto checkEpunt;
                    }

                    tokn_Temp += Operator;
                // While Epunt is 2, Scarica is called after the character; a nonzero result is
                // error ISTR_PLC_ORN and goes to the error path.
                checkEpunt:
                    if (Epunt == 2 && Scarica() != 0)
                    {
                        ErrorRaise(SyntaxError[ISTR_PLC_ORN], -1, string.Empty, ISTR_PLC_ORN);
                        goto erorr;
                    }
                }

                // insert last value
                if (tokn_Temp != "")
                {
                    // The token still pending at the end of the text is flushed the same way as
                    // inside the loop.
                    tokn_Temp = tokn_Temp.Trim();
                    ContrHex(tokn_Temp, ref tokn_Temp);
                    if (BuilderUtils.IsNumeric(tokn_Temp))
                    {
                        insert_value((double)ValueConverter.Val(tokn_Temp));
                        if (BuilderUtils.InStr(0, tokn_Temp, ".") == -1)
                        {
                            OUt = "PUSH #" + tokn_Temp + ",1,LONG";
                            InsertBox(OUt);
                        }
                        else
                        {
                            ContrInt32Float(0, 1);
                            OUt = "PUSH #" + tokn_Temp + ",1,FLOAT";
                            InsertBox(OUt);
                        }
                    }
                    else
                    {
                        tokn_Temp = tokn_Temp.TrimEnd();
                        if (insert_operator(tokn_Temp, last_is_operator))
                        {
                            goto stop;
                        }
                    }
                    tokn_Temp = string.Empty;
                }

                // Epunt still 2 after the loop calls Scarica once more, with the same error
                // handling.
                if (Epunt == 2)
                {
                    if (Scarica() != 0)
                    {
                        ErrorRaise(SyntaxError[ISTR_PLC_ORN], -1, string.Empty, ISTR_PLC_ORN);
                        goto erorr;
                    }
                }

                // The end marker closes the stack. value_stack[0] above 1 is error 12; otherwise
                // Rets gets value_stack[1] truncated to int as base-10 text, unless PcastFloat is
                // set, and ContrLogicF checks the float flags.
                if (insert_operator(FineFunzione, 0) == false)
                {
                    if (value_stack[0] > 1)
                    {
                        ErrorRaise(SyntaxError[12], NlineaReal, string.Empty, 12);
                        goto erorr;
                    }
                    if (PcastFloat == false)
                    {
                        BuilderUtils.ltoa((int)value_stack[1], ref Rets, 10);
                    }
                    else
                    {
                        Rets = string.Empty;
                    }
                    ContrLogicF();
                }
            }
        // OttimizzaPush runs on every ending that returns true, including those after an error.
        stop:
            OttimizzaPush();
            return true;

        // With Define_Ctrl 1 the error is left to the caller: Define_Ctrl becomes -1, Rets is
        // emptied and false is returned. Otherwise AddError is called once in either VarStep
        // branch and once more with StrError set, the message fields are cleared, and the parse
        // ends through stop.
        erorr:

            if (Define_Ctrl == 1)
            {
                Define_Ctrl = -1;
                Rets = string.Empty;
                return false;
            }
            if (VarStep == 2)
            {
                AddError();
            }
            else
            {
                AddError();
            }
            StrError = tokn;
            AddError();
            StrError = string.Empty;
            StrWarning = string.Empty;
            Rets = string.Empty;
            goto stop;
        }

        /// <summary>
        /// remove spaces at strig begin
        /// </summary>
        /// <param name="LineT"></param>
        /// <param name="Rets"></param>
        private void EliminaTabIniziali(string LineT, ref string Rets)
        {
            // Trim removes whitespace at both ends of the line, not only at the start.
            Rets = LineT.Trim();
        }

        /// <summary>
        /// valitatore espression in table NO VAR
        /// </summary>
        /// <param name="Str"></param>
        /// <returns></returns>
        private int ValEspr(string Str)
        {
            // Evaluates a constant expression: the start and end markers are set, the text is
            // parsed and the integer text in Rets converted with atol. An empty Rets, as after an
            // error or with PcastFloat set, gives -1.
            string OUt = string.Empty;

            PartenzaFunzione = "PARTENZA FUNZIONE";
            FineFunzione = "FINE FUNZIONE";

            bool a = read_function(Str, ref OUt);
            if (string.IsNullOrEmpty(OUt))
            {
                return -1;
            }
            PartenzaFunzione = "PARTENZA FUNZIONE";
            FineFunzione = "FINE FUNZIONE";
            return BuilderUtils.atol(OUt);
        }

        /// <summary>
        /// restore data that indicate if error flag in define string (true)
        /// </summary>
        /// <param name="Nome"></param>
        /// <returns></returns>
        private bool ContrDupDefine(string Nome)
        {
            // Exact, case-sensitive match against the names in DefineArea below PuntDefine; true
            // means the name is already defined.
            if (PuntDefine == 0)
            {
                return false;
            }
            for (int i = 0; i < PuntDefine; i++)
            {
                if (DefineArea[i].Nome == Nome)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// control if Comma is between "
        /// </summary>
        /// <param name="Sp"></param>
        /// <param name="Lt"></param>
        /// <returns></returns>
        private bool ContrFraVirg(int Sp, string Lt)
        {
            // Tells whether position Sp lies inside a quoted span: quotes are counted from Sp down
            // to index 1 and from Sp to the end, and each side must hold an odd count. In
            // a,"x,y",b with Sp = 4, the inner comma, there is one quote on each side, giving
            // true; Sp = 1 has none before it, giving false.
            int i;
            int Cont = -1;
            int Contx = -1;
            if (Sp == -1)
            {
                return false;
            }

            // before
            for (i = Sp; i > 0; i--)
            {
                if (Lt[i] == '"')
                {
                    if (Cont != 0)
                    {
                        Cont = 0;
                    }
                    else
                    {
                        Cont = 1;
                    }
                }
            }

            // after
            for (i = Sp; i < Lt.Length; i++)
            {
                if (Lt[i] == '"')
                {
                    if (Contx != 0)
                    {
                        Contx = 0;
                    }
                    else
                    {
                        Contx = 1;
                    }
                }
            }

            if (Cont == 0 && Contx == 0)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// control if is function indicated
        /// </summary>
        /// <param name="FunMatO"></param>
        /// <returns></returns>
        private int ContrFunMat(string FunMatO)
        {
            // Only FunMat slots 1 through 9 are compared, so 0 means not found.
            for (int i = 1; i <= 9; i++)
            {
                if (FunMat[i] == FunMatO)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// path A
        /// controls that the label was not twice entered
        /// </summary>
        /// <param name="Nome"></param>
        /// <param name="Nome1"></param>
        private void ContrLabel(string Nome, string Nome1, string Lint)
        {
            string APO = string.Empty;
            // Only LABEL statements are checked; names are compared in upper case, a repeat raises
            // syntax error 9, and a new name is appended at PuntLabel.
            if (Nome.ToUpper(CultureInfo.InvariantCulture) != "LABEL")
            {
                return;
            }
            Nome1 = Nome1.ToUpper(CultureInfo.InvariantCulture);
            for (int i = 0; i < PuntLabel; i++)
            {
                if (TotalLabel[i] == Nome1)
                {
                    ErrorRaise(SyntaxError[9], NlineaReal, Lint, 9);
                    return;
                }
            }
            TotalLabel[PuntLabel++] = Nome1;
        }

        /// <summary>
        /// path B 
        /// control where are float, then stop
        /// </summary>
        private void ContrLogicF()
        {
            string APO = string.Empty;
            // NoFloat and PropFloat are reset at the start of each read_function call; both set in
            // the same parse is syntax error 10.
            if (NoFloat == 1 && PropFloat == 1)
            {
                ErrorRaise(SyntaxError[10], NlineaReal, "", 10);
            }
        }

        /// <summary>
        /// path AC - used
        /// controls the function call
        /// </summary>
        /// <param name="Lint"></param>
        /// <param name="CrSintax"></param>
        /// <returns></returns>
        private int ContrSeFunz(ref string Lint, sbyte CrSintax)
        {
            // Expands the function calls in Lint into stack and CALL lines written through
            // InsertFile, replacing each call in the text with the variable holding its result.
            // Calls are first collected into ListFunz by matching each '(' with its ')' and
            // reading the name before it, then emitted from last to first. Returns a negative code
            // on error, 1 after expanding at least one call, and otherwise RetErr, which is 0
            // unless SintaxControl supplied another value.
            int a, d, e, k, i, j, a1, cp, KExt, NPar;
            sbyte InQuote;
            char FRC;
            string SubS = string.Empty;
            string NmFunz = string.Empty, NmFunz1 = string.Empty, NmFunz2 = string.Empty;
            int s;
            char Q;
            string NomeO = string.Empty;
            string NomeOx = string.Empty;
            string NomeO1 = string.Empty;
            string NomeO2 = string.Empty;
            int RetErr = 0;

            // RETURN VALUE < 0 ERROR

            int[] FuncNp = new int[10];
            k = a1 = 0;
            PuntFunz = 0;
            // Nonzero CrSintax runs SintaxControl first and returns its negative code unchanged.
            if (CrSintax != 0)
            {
                RetErr = SintaxControl(Lint);
                if (RetErr < 0)
                {
                    return RetErr;
                }
            }

            // Each pass searches for the next '(' from a1; the loop ends when no '(' or no ')'
            // remains.
            while (true)
            {
                a = BuilderUtils.InStr(a1, Lint, "(");
                d = a;
                e = BuilderUtils.InStr(d, Lint, ")");
                if (a == -1 || e == -1)
                {
                    break;
                }

                // The scan starts at the position InStr reported with cp at -1; each '(' lowers it
                // and each ')' raises it, and the first point where it reaches 0 is taken as the
                // call's closing parenthesis in e. Characters between double quotes are not
                // counted, and running off the end sets e to 0, which ends the whole search.
                cp = -1;
                j = Lint.Length;

                InQuote = 0;
                while (true)
                {
                    if (d >= j)
                    {
                        e = 0;
                        break;
                    }
                    try
                    {
                        Q = Lint[d];
                    }
                    catch (Exception ex)
                    {
                        throw new IndexOutOfRangeException(ex.Message + "\nCode : " + Lint + "\nIndex : " + d + "\n" + ex.StackTrace);
                    }
                    if (Q == '\"')
                    {              // se ctu (x,x,1)
                        InQuote++;
                        if (InQuote == 2)
                        {
                            InQuote = 0;
                        }
                    }

                    if (InQuote == 0)
                    {            // se ctu (x,x,1)
                        if (Q == ')')
                        {
                            cp++;
                        }
                        if (Q == '(')
                        {
                            cp--;
                        }
                        if (cp == 0)
                        {
                            e = d;
                            break;
                        }

                        if (d >= j)
                        {
                            e = 0;
                            break;
                        }
                        d++;
                    }
                    else
                    {
                        d++;
                    }
                }
                if (e == 0)
                {
                    break;
                }
                // The name is found by walking back from a - 2: dots belong to the name, a "->"
                // pair is stepped over, and an operator character, space or comma marks where the
                // name starts. With no room before the parenthesis there is no name and the search
                // resumes from a.
                i = a - 2;
                if (i < 0)
                {
                    a1 = a;
                    continue;
                }

                while (i > 0)
                {
                    FRC = Lint[i];

                    if (FRC != '.')
                    {
                        if (FRC == '>' && i > 0 && Lint[i - 1] == '-')
                        {
                            i--;
                        }
                        else if (operator_index(FRC.ToString()) > 0 || FRC == ' ' || FRC == ',')
                        {
                            i++;
                            break;
                        }
                    }
                    i--;
                }

                // With a name, a is moved to the next occurrence of that name from k and then to
                // its '(', so repeated uses of one name are matched in order; k remembers that
                // position.
                BuilderUtils.strncpy(ref NmFunz, Lint.Substring(i), a - i - 1);
                int Cpy = a;
                if (NmFunz != "")
                {
                    a = BuilderUtils.InStr(k, Lint, NmFunz);
                    if (a == -1)
                    {
                        a = Cpy;
                        a1 = a;
                        continue;
                    }
                    a = BuilderUtils.InStr(a, Lint, "(");
                    if (a == -1)
                    {
                        a = Cpy;
                        a1 = a;
                        continue;
                    }
                    k = a;
                }
                NomeO = NmFunz.ToUpper(CultureInfo.InvariantCulture);
                // Only names listed in TabFunc are recorded; other parentheses, such as grouping,
                // are passed over.
                for (i = 0; i < Nfunc; i++)
                {
                    if (NomeO == TabFunc[i].Nome)
                    {
                        // A function flagged EscludiPlc is refused with -6 when CountTask is 0.
                        if (CountTask == 0 && TabFunc[i].EscludiPlc == 1)
                        {
                            return -6;
                        }
                        // NmFunz2 takes the parenthesised argument text; EsprComp becomes name
                        // plus that text, and Espr drops the '(' and turns the ')' into a comma so
                        // every argument ends in a comma for PrendiParametri. For f(a,b), EsprComp
                        // is "f(a,b)" and Espr "a,b,". FuncNp maps each record back to its TabFunc
                        // entry.
                        BuilderUtils.strncpy(ref NmFunz2, Lint.Substring(a - 1), e - a + 2);
                        ListFunz[PuntFunz].EsprComp = NmFunz;
                        ListFunz[PuntFunz].EsprComp += NmFunz2;
                        BuilderUtils.SetChar(ref NmFunz2, e - a + 1, ',');
                        ListFunz[PuntFunz].Espr = NmFunz2.Substring(1);
                        ListFunz[PuntFunz].Addr = TabFunc[i].Addr;
                        ListFunz[PuntFunz].Npar = TabFunc[i].Npar;
                        for (int j1 = 0; j1 < 20; j1++)
                        {
                            ListFunz[PuntFunz].TipoPar[j1] = TabFunc[i].TipoPar[j1];
                        }
                        ListFunz[PuntFunz].TipoReturn = TabFunc[i].TipoReturn;
                        FuncNp[PuntFunz] = i;
                        PuntFunz++;
                        RetErr = 1;
                        break;
                    }
                }
                a1 = a;
            }

            // Without any recorded call nothing is written.
            if (PuntFunz == 0)
            {
                return RetErr;
            }

            // Calls are emitted from last to first. A nested call is found after the call that
            // encloses it, so it is expanded first and its result variable is substituted into the
            // enclosing call's argument text before that text is split.
            for (i = PuntFunz - 1; i >= 0; i--)
            {
                // NomeO starts as the name indexed by the return type in ListVarTmp, or
                // ListVarTmpOld when VersListCmd is below 2, for the entry at CountTask; a call
                // with a return value replaces it with a temporary below.
                if (VersListCmd >= 2)
                {
                    NomeO = ListVarTmp[CountTask].nome[ListFunz[i].TipoReturn];
                }
                else
                {
                    NomeO = ListVarTmpOld[CountTask].nome[ListFunz[i].TipoReturn];
                }

                // KExt picks the prefix before CALL: 1 for return type 7 writes PROPF, 2 for any
                // other nonzero type writes PROPL, 0 writes none.
                KExt = 0;
                // chiamata funzione
                if (ListFunz[i].TipoReturn != 0)
                {
                    // in precedenza NO FIXED
                    if (ListFunz[i].TipoReturn == 7)
                    {
                        KExt = 1;
                    }
                    else
                    {
                        KExt = 2;
                    }
                    // The result goes to a temporary named from the function and the record index,
                    // e.g. ?FUNC_SUM_1 for the record at index 1 calling SUM. It is declared
                    // through CercaVar with type name PPar[TipoReturn] only when ContrVar does not
                    // know it, and is also saved into SaveVarMain while PrimaMain is below 3.
                    BuilderUtils.sprintf(ref NomeOx, "?FUNC_{0}_{1}", TabFunc[FuncNp[i]].Nome, i);
                    if (ContrVar(NomeOx) == -1)
                    {
                        NomeO1 = NomeOx + " AS " + PPar[ListFunz[i].TipoReturn];
                        if (PrimaMain < 3)
                        {
                            SaveVarMain[PuntVarMain] = NomeO1;
                            PuntVarMain++;
                        }
                        CercaVar(NomeO1);
                    }
                    NomeO = NomeOx;
                }
                // A parameter list rejected by PrendiParametri returns -3 before anything is
                // written for this call.
                if (PrendiParametri(ListFunz[i].Espr, ListFunz[i].Npar, i))
                {
                    return -3;
                }

                // SubS lists the return type name and then each parameter's type name, each
                // followed by a comma, in reverse parameter order.
                SubS = PPar[ListFunz[i].TipoReturn] + ",";

                // Parameters go out last to first; each is a _?$DIRECT_STACK line followed by the
                // conversion line CvPar for its type.
                for (int j1 = ListFunz[i].Npar - 1; j1 >= 0; j1--)
                {
                    // A string parameter (type 9) given as an expression uses _?$DIRECT_STACK_PUNT
                    // when its text contains "()", else _?$DIRECT_STACK; one given as a quoted
                    // literal (TipoStringa 8) is pushed by its index in AreaString.
                    if (ListFunz[i].TipoPar[j1] == 9 && TipoStringa[j1] == 9)      // se stringa indexata
                    {
                        if (BuilderUtils.InStr(0, EsprPar[j1], "()") == -1)
                        {
                            BuilderUtils.sprintf(ref NmFunz2, "_?$DIRECT_STACK {0}", EsprPar[j1]);
                        }
                        else
                        {
                            BuilderUtils.sprintf(ref NmFunz2, "_?$DIRECT_STACK_PUNT {0}", EsprPar[j1]);
                        }
                        Nlinea = InsertFile(NlineaReal, Nlinea, NmFunz2);
                    }
                    else if (ListFunz[i].TipoPar[j1] == 9 && TipoStringa[j1] == 8)
                    {
                        // Literals longer than MAX_LEN_VSTRINGA return -4. A literal already held
                        // in AreaString reuses its index, and a new one is appended at
                        // PuntAreaString.
                        if (EsprPar[j1].Length > MAX_LEN_VSTRINGA)
                        {
                            return -4;
                        }
                        s = CercaString(EsprPar[j1]);
                        if (s == -1)
                        {
                            AreaString[PuntAreaString] = EsprPar[j1];
                            BuilderUtils.sprintf(ref NmFunz2, "_?$DIRECT_STACK_STRING {0}", PuntAreaString++);
                            Nlinea = InsertFile(NlineaReal, Nlinea, NmFunz2);
                        }
                        else
                        {
                            BuilderUtils.sprintf(ref NmFunz2, "_?$DIRECT_STACK_STRING {0}", s);
                            Nlinea = InsertFile(NlineaReal, Nlinea, NmFunz2);
                        }
                    }
                    else
                    {
                        NmFunz2 = "_?$DIRECT_STACK " + EsprPar[j1];
                        Nlinea = InsertFile(NlineaReal, Nlinea, NmFunz2);
                    }

                    SubS = SubS + PPar[ListFunz[i].TipoPar[j1]] + ",";
                    Nlinea = InsertFile(NlineaReal, Nlinea, CvPar[ListFunz[i].TipoPar[j1]]);
                }

                // A nonnegative Addr calls by address as CALL #addr; otherwise the function is
                // called by name. Both forms carry SubS.
                if (ListFunz[i].Addr >= 0)
                {
                    BuilderUtils.sprintf(ref NmFunz1, "CALL #{0},{1}", ListFunz[i].Addr, SubS);
                }
                else
                {
                    BuilderUtils.sprintf(ref NmFunz1, "CALL {0},{1}", TabFunc[FuncNp[i]].Nome, SubS);
                }

                if (KExt == 1)
                {
                    Nlinea = InsertFile(NlineaReal, Nlinea, "PROPF");
                }
                if (KExt == 2)
                {
                    Nlinea = InsertFile(NlineaReal, Nlinea, "PROPL");
                }
                Nlinea = InsertFile(NlineaReal, Nlinea, NmFunz1);


                // per le funzioni a Return inserisco la pop e cambio la var chiamante della funzione con
                // la variabile di pop
                if (ListFunz[i].TipoReturn != 0)
                {
                    // POP stores the returned value into the temporary NomeO right after the CALL.
                    BuilderUtils.sprintf(ref NmFunz1, "POP {0}", NomeO);
                    Nlinea = InsertFile(NlineaReal, Nlinea, NmFunz1);
                }

                if (ListFunz[i].TipoReturn != 0)
                {
                    // Every occurrence of the call text, in Lint, in all recorded Espr and in the
                    // other records' EsprComp, is replaced by the temporary's name, so enclosing
                    // calls and the statement read the result variable.
                    SostituteStr(ListFunz[i].EsprComp, NomeO, ref Lint);
                    for (int j1 = PuntFunz - 1; j1 >= 0; j1--)
                    {
                        SostituteStr(ListFunz[i].EsprComp, NomeO, ref ListFunz[j1].Espr);
                    }
                    for (int j1 = PuntFunz - 1; j1 >= 0; j1--)
                    {
                        if (i != j1)
                        {
                            SostituteStr(ListFunz[i].EsprComp, NomeO, ref ListFunz[j1].EsprComp);
                        }
                    }
                }
                else
                {
                    // For a call without return value, Lint after replacement must equal VOID,
                    // meaning the call stood alone; otherwise -5 is returned. Lint is then
                    // emptied.
                    SostituteStr(ListFunz[i].EsprComp, NomeO, ref Lint);
                    if (Lint != "VOID")
                    {
                        return -5;
                    }
                    Lint = "";
                }
            }
            // 1 is returned after every recorded call has been written.
            return 1;
        }

        /// <summary>
        /// substitute string in another
        /// </summary>
        /// <param name="Sost"></param>
        /// <param name="Var"></param>
        /// <param name="Lint"></param>
        private void SostituteStr(string Sost, string Var, ref string Lint)
        {
            // Repeatedly finds Sost from the start of Lint and splices Var in its place until no
            // occurrence remains, so an occurrence created by a splice is replaced too.
            int a, j;
            string Tmp = string.Empty;
            while (true)
            {
                a = BuilderUtils.InStr(0, Lint, Sost);
                if (a == -1)
                {
                    break;
                }

                j = Sost.Length;

                BuilderUtils.strncpy(ref Tmp, Lint, a - 1);
                Tmp = Tmp + Var + Lint.Substring(a + j - 1);
                Lint = Tmp;
            }
        }

        /// <summary>
        /// test pars in list
        /// </summary>
        /// <param name="Espr"></param>
        /// <param name="Npar"></param>
        /// <param name="Index"></param>
        /// <returns></returns>
        private bool PrendiParametri(string Espr, int Npar, int Index)
        {
            // Splits Espr, in which each argument ends in a comma, into EsprPar below Npar and
            // fills TipoStringa: 8 for a string parameter given as a quoted literal, otherwise the
            // declared parameter type. Returns true on a missing comma, an empty argument, or a
            // comma left after Npar arguments; with Npar 0 it returns false without reading Espr.
            // "A,B," with Npar 2 gives A and B and false; "A,B,C," gives true.
            int a, b, i, j, x;
            bool IsError = false;
            if (Npar == 0)
            {
                return false;
            }
            a = 0;
            b = 0;
            i = 0;
            TipoStringa[0] = 9;


            x = -1;          // evita errore su -1

            while (Npar > 0)
            {
                x = BuilderUtils.InStr(x + 1, Espr, ",");
                TipoStringa[i] = ListFunz[Index].TipoPar[i];
                // For a string parameter the first two quote marks from a are taken as a literal,
                // unless both lie beyond the comma x that ends this argument; then a is restored
                // and the argument is read as an expression.
                if (ListFunz[Index].TipoPar[i] == 9)
                {
                    j = a;
                    a = BuilderUtils.InStr(a, Espr, "\"");
                    b = BuilderUtils.InStr(a, Espr, "\"");
                    if (a > x && b > x)         // la stringa è dopo la virgola
                        IsError = true;

                    if ((a == -1 || b == -1) | IsError == true)                 // occhio
                    {
                        a = j;
                        IsError = false;
                    }
                    else
                    {
                        // The text between the quotes is stored, b moves to the next comma, and
                        // the plain split is skipped.
                        TipoStringa[i] = 8;
                        BuilderUtils.strncpy(ref EsprPar[i], Espr.Substring(a), b - a - 1);
                        b = BuilderUtils.InStr(b, Espr, ",");
                        goto stl;
                    }
                }
                // Plain argument: the text up to the next comma, trimmed; an empty result is an
                // error.
                b = BuilderUtils.InStr(a, Espr, ",");
                if (b == -1)
                {
                    return true;
                }
                BuilderUtils.strncpy(ref EsprPar[i], Espr.Substring(a), b - a - 1);
                EsprPar[i] = EsprPar[i].Trim();
                if (string.IsNullOrEmpty(EsprPar[i]))
                {
                    return true;
                }
            stl:
                a = b;
                Npar--;
                i++;
            }
            // Any further comma means more arguments than Npar.
            b = BuilderUtils.InStr(a, Espr, ",");
            if (b != -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// inset line in file (with file test)
        /// </summary>
        /// <param name="Nlinear"></param>
        /// <param name="Nlinea"></param>
        /// <param name="Dato"></param>
        /// <returns></returns>
        private int InsertFile(int Nlinear, int Nlinea, string Dato)
        {
            // Writes "N<line> <text>" with the Nlinear number to Stream2, or to StreamTemp when
            // NormalFile is false, and returns Nlinea + 1, which callers store back into the
            // Nlinea field. For 12 and "PROPL" the line is "N12 PROPL".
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
        /// path AD
        /// </summary>
        /// <param name="Index"></param>
        private void ContrInt32Float(int Index, sbyte Force)
        {
            // Switches the current parse to float; skipped while NoProp or IsAddr is set. Force,
            // or a variable type of 7, 52, 31 or 45, sets PropFloat and turns the PROPL in StrBox
            // and AreaSt[0] into PROPF; with Force nonzero ListVar[Index] is not read.
            if (NoProp == 1)
            {
                return;
            }
            if (IsAddr == 1)
            {
                return;
            }
            if (Force != 0 || ListVar[Index].Tipo == 7 || ListVar[Index].Tipo == 52 ||
                ListVar[Index].Tipo == 31 || ListVar[Index].Tipo == 45)
            {
                PropFloat = 1;
                BuilderUtils.SetChar(ref StrBox, 4, 'F');
                BuilderUtils.SetChar(ref AreaSt[0], 4, 'F');
            }
        }

        /// <summary>
        /// get data from list of vars
        /// </summary>
        /// <param name="NomeVar"></param>
        /// <returns></returns>
        private int ContrVar(string NomeVar)
        {
            // Names are trimmed and compared exactly. When CompFunc is nonzero, entries flagged
            // IsFunc are searched first so they take precedence over same-named entries. A hit
            // also calls ContrInt32Float, so a lookup can switch the current expression to float;
            // -1 means not found.
            NomeVar = NomeVar.Trim();
            int a;
            if (CompFunc != 0)
            {
                for (a = 0; a < Nvar; a++)
                {
                    if (ListVar[a].IsFunc != 0 && ListVar[a].Nome == NomeVar)
                    {
                        ContrInt32Float(a, 0);
                        return a;
                    }
                }
            }
            for (a = 0; a < Nvar; a++)
            {
                if (ListVar[a].Nome == NomeVar)
                {
                    ContrInt32Float(a, 0);
                    return a;
                }
            }
            return -1;
        }

        /// <summary>
        /// path A - replace tabulator with spaces
        /// </summary>
        /// <param name="LineT"></param>
        /// <param name="Rets"></param>
        private void EliminaTab(string LineT, ref string Rets)
        {
            int Length;
            int i;
            char c;
            string Tmp = string.Empty;
            Length = LineT.Length;
            for (i = 0; i < Length; i++)
            {
                c = LineT[i];
                // Tabs (char 9) become spaces and other characters below space are dropped before
                // trimming, so a tab, A, a control character and B give "AB".
                if (c == 9)
                {
                    c = ' ';
                }
                if (c >= ' ')
                {
                    Tmp += c.ToString();
                }
            }
            Rets = Tmp.Trim();
        }

    }
}
