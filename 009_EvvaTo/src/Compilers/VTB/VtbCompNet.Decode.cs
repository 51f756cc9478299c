/*
 * Works on the compiler's intermediate text streams and on the symbol and type tables kept in this
 * class. ScriviLinee evaluates a compare of two integer constants while compiling, so that only
 * the branch that runs is copied from Stream133 to Stream134. ContrFunzNew parses a function
 * header, inserts the DIM lines it needs through InsertFile and registers the function with
 * SettaFunc, using TrovaLenPar to turn type names into type indexes. Other methods set the byte
 * sizes in TipiVar for a target, read two configuration files from ApplicationPath, record errors
 * and warnings in MyErrors and MyWarnings, and write debug records to Stream101 and _dbg. AddError
 * reads the pending StrError or StrWarning and then clears both, so a message must be set before
 * each call.
 */
using System;
using System.Globalization;
using System.IO;
using EvvaTo.Utility;

namespace EvvaTo.Compilers.VTB
{
    public partial class VtbCompNet
    {
        /// <summary>
        /// Takes two operand lines and the jump line that follows them. When neither operand line
        /// holds FLOAT, it works out the compare now and drops the lines of the branch that does
        /// not run. When either one holds FLOAT, it writes the three lines to Stream134 unchanged.
        /// An unknown Cond returns without writing anything, so all three lines are dropped.
        /// </summary>
        private void ScriviLinee(string Lint, string Lint1, string Lint2, int Cond)
        {
            int pos;
            int elsePos;
            string numText = string.Empty;
            int val1;
            int val2;
            string label = string.Empty;
            string jmpEndIf = string.Empty;
            string elseLabel = string.Empty;
            bool isTrue;
            // FLOAT in either operand line stops the folding, and control falls through to the
            // plain copy at the end. The search starts at offset 6.
            pos = BuilderUtils.InStr(6, Lint, "FLOAT");
            if (pos == -1)
            {
                pos = BuilderUtils.InStr(6, Lint1, "FLOAT");
                if (pos == -1)
                {
                    pos = BuilderUtils.InStr(6, Lint, ",");
                    // Takes the text between offset 6 and the first comma as the operand, and
                    // ValueConverter.Val turns it into an int.
                    BuilderUtils.strncpy(ref numText, Lint.Substring(6), pos - 7);
                    val1 = ValueConverter.Val(numText);
                    pos = BuilderUtils.InStr(6, Lint1, ",");
                    BuilderUtils.strncpy(ref numText, Lint1.Substring(6), pos - 7);
                    val2 = ValueConverter.Val(numText);
                    // Rebuilds the target label as it appears in the stream, from the jump line's
                    // text after its first five characters.
                    BuilderUtils.sprintf(ref label, "LABEL {0}", Lint2.Substring(5));
                    // Example: with val1 = 3 and val2 = 5, Cond 2 gives 3 < 5, which is true. Cond
                    // 6 gives 3 & 5 = 1, which is nonzero and so also true. Cond 1 gives false.
                    switch (Cond)
                    {
                        case 0:
                            {
                                isTrue = val1 == val2;
                                break;
                            }
                        case 1:
                            {
                                isTrue = val1 > val2;
                                break;
                            }
                        case 2:
                            {
                                isTrue = val1 < val2;
                                break;
                            }
                        case 3:
                            {
                                isTrue = val1 != val2;
                                break;
                            }
                        case 4:
                            {
                                isTrue = val1 >= val2;
                                break;
                            }
                        case 5:
                            {
                                isTrue = val1 <= val2;
                                break;
                            }
                        case 6:
                            {
                                isTrue = (val1 & val2) != 0;
                                break;
                            }
                        case 7:
                            {
                                isTrue = (val1 | val2) != 0;
                                break;
                            }
                        default:
                            {
                                return;
                            }
                    }
                    // A false condition means the guarded block never runs. Lines are read and
                    // dropped up to and including the target label, and nothing is written.
                    if (!isTrue)
                    {
                        while (Lint != label)
                        {
                            Lint = Stream133.ReadLine();
                        }
                        return;
                    }
                    // The else label is rebuilt from the jump line. Whether its tail is taken from
                    // offset 12 or offset 11 depends on whether the jump line itself contains
                    // $_ELSE.
                    elsePos = BuilderUtils.InStr(0, Lint2, "$_ELSE");
                    if (elsePos == -1)
                    {
                        BuilderUtils.sprintf(ref elseLabel, "LABEL $_ELSE{0}", Lint2.Substring(12));
                    }
                    else
                    {
                        BuilderUtils.sprintf(ref elseLabel, "LABEL $_ELSE{0}", Lint2.Substring(11));
                    }
                    // When the target is an else label, there is an else branch. The true branch
                    // then ends with a JMP to $END_IF, which is no longer needed and gets dropped.
                    elsePos = BuilderUtils.InStr(0, label, "$_ELSE");
                    if (elsePos != -1)
                    {
                        BuilderUtils.sprintf(ref jmpEndIf, "JMP $END_IF{0}", Lint2.Substring(11));
                    }
                    // Copies the true branch to Stream134 up to and including the target label.
                    // The else label line is left out, and so is the JMP line when there is an
                    // else branch. The first check still sees the first operand line passed in.
                    while (true)
                    {
                        if (Lint == label)
                        {
                            break;
                        }
                        Lint = Stream133.ReadLine();
                        if (elsePos != -1)
                        {
                            if (Lint == jmpEndIf)
                            {
                                continue;
                            }
                        }
                        if (Lint != elseLabel)
                        {
                            BuilderUtils.fprintf(Stream134, "{0}\n", Lint);
                        }
                    }
                    // Without an else branch the copy is complete. With one, the else code is read
                    // and dropped up to its $END_IF label.
                    if (elsePos != -1)
                    {
                        BuilderUtils.sprintf(ref label, "LABEL $END_IF{0}", Lint2.Substring(11));
                    }
                    else
                    {
                        return;
                    }
                    do
                    {
                        Lint = Stream133.ReadLine();
                    } 
                    while (Lint != label);
                    return;
                }
            }
            // Any compare that is not folded goes out as the original three lines.
            BuilderUtils.fprintf(Stream134, "{0}\n", Lint);
            BuilderUtils.fprintf(Stream134, "{0}\n", Lint1);
            BuilderUtils.fprintf(Stream134, "{0}\n", Lint2);
        }

        /// <summary>
        /// Parses a header of the form NAME(P AS TYPE, ...) AS TYPE starting at offset Sp, which
        /// may end with $_EXPORT_$ or $_EXTERNAL_$. It returns 0 on success and -1 for a missing
        /// "(", an empty name, a parameter without AS or an unknown type. It returns 1 when ")" is
        /// missing and -2 when TabFunc already has a non-external function of that name.
        /// </summary>
        private int ContrFunzNew(string Lint, int Sp)
        {
            string original = string.Empty;
            string funcName = string.Empty;
            string paramText = string.Empty;
            var parameters = new string[50];
            string funcDef = string.Empty;
            string exportLine = string.Empty;
            string returnType = string.Empty;
            int pos;
            int closePos;
            int sepPos;
            int paramCount;
            int index;
            int typeIndex;
            string text = string.Empty;
            string paramName = string.Empty;
            string paramType = string.Empty;
            string dimLine = string.Empty;
            string exportName = string.Empty;
            int keywordPos;
            int returnLen;
            sbyte isExternal = 0;

            // Keeps the text as written because the export name is taken from it with its case
            // unchanged. Everything else is parsed in upper case.
            original = Lint;
            Lint = Lint.ToUpper(CultureInfo.InvariantCulture);
            pos = BuilderUtils.InStr(Sp, Lint, "(");
            if (pos == -1)
            {
                return -1;
            }
            BuilderUtils.strncpy(ref funcName, Lint.Substring(Sp), pos - Sp - 1);
            if (funcName == "")
            {
                return -1;
            }
            // funcDef collects NAME,-1,return type index,parameter count and then one type index
            // per parameter, for SettaFunc. For FOO(A AS INT) AS LONG it ends as FOO,-1,(index of
            // LONG),1,(index of INT).
            BuilderUtils.sprintf(ref funcDef, "{0},-1", funcName);
            closePos = BuilderUtils.InStr(pos, Lint, ")");
            if (closePos == -1)
            {
                return 1;
            }
            BuilderUtils.strncpy(ref paramText, Lint.Substring(pos), closePos - pos - 1);
            paramCount = 0;
            // Splits the list at commas. Each piece runs from the previous separator up to the
            // next comma, or up to ")" for the last piece. An empty list leaves paramCount at 0.
            if (paramText != "")
            {
                while (true)
                {
                    sepPos = BuilderUtils.InStr(pos, Lint, ",");
                    if (sepPos == -1)
                    {
                        sepPos = closePos;
                        BuilderUtils.strncpy(ref parameters[paramCount], Lint.Substring(pos), sepPos - pos - 1);
                        paramCount++;
                        break;
                    }
                    BuilderUtils.strncpy(ref parameters[paramCount], Lint.Substring(pos), sepPos - pos - 1);
                    paramCount++;
                    pos = sepPos;
                }
            }
            exportLine = "";
            // An export line is built only while CountTask is 2. In any other task a warning is
            // recorded instead, and the parse still goes on.
            keywordPos = BuilderUtils.InStr(closePos, Lint, " $_EXPORT_$");
            if (keywordPos != -1)
            {
                exportName = original.Substring(keywordPos + 11).Trim();
                Lint = Lint.Substring(0, keywordPos).Trim();
                if (CountTask == 2)
                {
                    BuilderUtils.sprintf(ref exportLine, "{0},{1}", funcName, exportName);
                }
                else
                {
                    WarningRaise("The Function type EXPORT is valid only in the TASK MAIN", NlineaReal, "");
                    AddError();
                    StrError = "";
                }
            }
            // An external function is registered, but it gets no FUNCTION line and no temporary
            // DIM lines.
            keywordPos = BuilderUtils.InStr(closePos, Lint, " $_EXTERNAL_$");
            if (keywordPos != -1)
            {
                Lint = Lint.Substring(0, keywordPos).Trim();
                isExternal = 1;
            }
            // The return type is the text after the first "AS " found past the closing
            // parenthesis, up to 100 characters. Without it the type is VOID.
            sepPos = BuilderUtils.InStr(closePos, Lint, "AS ");
            if (sepPos == -1)
            {
                // No "AS" after the parameters: the function returns nothing, as with "AS VOID".
                returnType = "VOID";
            }
            else
            {
                BuilderUtils.strncpy(ref returnType, Lint.Substring(sepPos + 1), 100);
            }
            returnType = returnType.Trim();
            // TrovaLenPar may rewrite returnType by dropping a leading *, so the DIM and FUNCTION
            // lines below use the bare type name.
            typeIndex = TrovaLenPar(ref returnType);
            if (typeIndex < 0)
            {
                return -1;
            }
            // When the LenTipiPPar entry for this type is 0, no DIM line for the return value is
            // inserted further down.
            returnLen = LenTipiPPar[typeIndex];
            BuilderUtils.sprintf(ref text, ",{0}", typeIndex);
            funcDef += text;
            BuilderUtils.sprintf(ref dimLine, "DIM {0} AS {1}", funcName, returnType);
            if (exportLine != "")
            {
                exportLine += ",";
                exportLine += returnType;
            }
            BuilderUtils.sprintf(ref text, "FUNCTION {0} {1}", funcName, returnType);
            if (isExternal == 0)
            {
                // Each InsertFile call is given Nlinea - 1, and its result is stored back in
                // Nlinea, so the next insert uses the updated position.
                Nlinea = InsertFile(NlineaReal, Nlinea - 1, text);
            }
            BuilderUtils.sprintf(ref text, ",{0}", paramCount);
            funcDef += text;
            if (exportLine != "")
            {
                exportLine += text;
            }
            // Each parameter becomes a _$DIM line and adds its type index to funcDef. The export
            // line gets the parameter's name and type text, for example ,A,INT.
            if (paramCount > 0)
            {
                index = 0;
                while (index < paramCount)
                {
                    BuilderUtils.sprintf(ref text, "_$DIM {0}", parameters[index]);
                    Nlinea = InsertFile(NlineaReal, Nlinea - 1, text);
                    pos = BuilderUtils.InStr(0, parameters[index], " AS ");
                    if (pos == -1)
                    {
                        return -1;
                    }
                    BuilderUtils.strncpy(ref paramName, parameters[index], pos);
                    paramName = paramName.Trim();
                    paramType = parameters[index].Substring(pos + 3).Trim();
                    typeIndex = TrovaLenPar(ref paramType);
                    if (typeIndex < 0)
                    {
                        return -1;
                    }
                    if (exportLine != "")
                    {
                        exportLine = exportLine + "," + paramName + "," + paramType;
                    }
                    BuilderUtils.sprintf(ref text, ",{0}", typeIndex);
                    funcDef += text;
                    index++;
                }
            }
            if (exportLine != "")
            {
                BuilderUtils.fprintf(ExpFunc, "{0}\n", exportLine);
            }
            // By the time this check runs, the FUNCTION and _$DIM lines have already been inserted
            // and any export line has been written.
            for (index = 0; index < Nfunc; index++)
            {
                if ((funcName == TabFunc[index].Nome) && (TabFunc[index].IsExternal == 0))
                {
                    return -2;
                }
            }
            if (returnLen > 0)
            {
                Nlinea = InsertFile(NlineaReal, Nlinea - 1, dimLine);
            }
            // Declares six pointer temporaries, numbered 0 to 5, for each non-external function.
            if (isExternal == 0)
            {
                BuilderUtils.sprintf(ref dimLine, "DIM _?TASKFUNC_TEMP_STRU0 AS *LONG");
                Nlinea = InsertFile(NlineaReal, Nlinea - 1, dimLine);
                BuilderUtils.sprintf(ref dimLine, "DIM _?TASKFUNC_TEMP_STRU1 AS *LONG");
                Nlinea = InsertFile(NlineaReal, Nlinea - 1, dimLine);
                BuilderUtils.sprintf(ref dimLine, "DIM _?TASKFUNC_TEMP_STRU2 AS *LONG");
                Nlinea = InsertFile(NlineaReal, Nlinea - 1, dimLine);
                BuilderUtils.sprintf(ref dimLine, "DIM _?TASKFUNC_TEMP_STRU3 AS *LONG");
                Nlinea = InsertFile(NlineaReal, Nlinea - 1, dimLine);
                BuilderUtils.sprintf(ref dimLine, "DIM _?TASKFUNC_TEMP_STRU4 AS *LONG");
                Nlinea = InsertFile(NlineaReal, Nlinea - 1, dimLine);
                BuilderUtils.sprintf(ref dimLine, "DIM _?TASKFUNC_TEMP_STRU5 AS *LONG");
                Nlinea = InsertFile(NlineaReal, Nlinea - 1, dimLine);
            }
            SettaFunc(funcDef, isExternal);
            return 0;
        }

        /// <summary>
        /// Turns a type name into a type index. A name starting with * gives 9 when the rest
        /// matches the OrgStru of a known structure, and 5 otherwise. A plain name gives its
        /// position among the first ten PPar entries, and anything else gives -1. The * is removed
        /// from the caller's string through the ref parameter, so *LONG comes back as LONG.
        /// </summary>
        private int TrovaLenPar(ref string ParRit)
        {
            int index;
            if (BuilderUtils.StrNcmp(ParRit, "*", 0))
            {
                BuilderUtils.SetChar(ref ParRit, 0, ' ');
                ParRit = ParRit.Trim();
                for (index = 0; index < PuntStruVarGen; index++)
                {
                    if (StruVarGen[index].OrgStru == ParRit)
                    {
                        return 9;
                    }
                }
                return 5;
            }
            for (index = 0; index < 10; index++)
            {
                if (ParRit == PPar[index])
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Declares six *LONG temporaries through CercaVar for each of TASKPLC, TASKSLOW, TASK0 and
        /// TASK1, in that order. TASKSLOW is included only when VersListCmd is at least 2, giving
        /// 18 or 24 declarations in all.
        /// </summary>
        private void AddVarTemp()
        {
            int index;
            string line = string.Empty;
            for (index = 0; index < 6; index++)
            {
                BuilderUtils.sprintf(ref line, "_?TASKPLC_TEMP_STRU{0} AS *LONG", index);
                CercaVar(line);
            }
            if (VersListCmd >= 2)
            {
                for (index = 0; index < 6; index++)
                {
                    BuilderUtils.sprintf(ref line, "_?TASKSLOW_TEMP_STRU{0} AS *LONG", index);
                    CercaVar(line);
                }
            }
            for (index = 0; index < 6; index++)
            {
                BuilderUtils.sprintf(ref line, "_?TASK0_TEMP_STRU{0} AS *LONG", index);
                CercaVar(line);
            }
            for (index = 0; index < 6; index++)
            {
                BuilderUtils.sprintf(ref line, "_?TASK1_TEMP_STRU{0} AS *LONG", index);
                CercaVar(line);
            }
        }

        /// <summary>
        /// The limit error is raised only when Nvar equals MAX_STRU_SVAR after the increment, so it
        /// fires as the count reaches the limit.
        /// </summary>
        private void IncNvar()
        {
            Nvar++;
            if (Nvar == MAX_STRU_SVAR)
            {
                ErrorRaise(SyntaxError[ISTR_PLC_SET], -1, "", ISTR_PLC_SET);
            }
        }

        /// <summary>
        /// Writes one _$STB record to Stream101 when UseDebug is set, and skips a line equal to
        /// LastLineReal. The Nlinea parameter hides the field of the same name. Example: 12, 3 and
        /// 4 with no Etch give _$STB N12 BRK3 BRK4. When Etch is set, the two break numbers are
        /// ignored and Etch follows BRK.
        /// </summary>
        private void WriteDebugFile(int Nlinea, int NlineaBr, int NlineaBr1, string Etch)
        {
            if (!UseDebug)
            {
                return;
            }
            if (Nlinea == LastLineReal)
            {
                return;
            }
            if (string.IsNullOrEmpty(Etch))
            {
                BuilderUtils.fprintf(Stream101, "_$STB N{0} BRK{1} BRK{2}\n", Nlinea, NlineaBr, NlineaBr1);
            }
            else
            {
                BuilderUtils.fprintf(Stream101, "_$STB N{0} BRK{1}\n", Nlinea, Etch);
            }
        }

        /// <summary>
        /// Writes the most recently added variable, the one at Nvar - 1, to _dbg, so Nvar must be
        /// at least 1. The line has seven comma-separated fields: name, address, type name, Code,
        /// Vect, the Code of its TipoOrg type, and BitOrg. When Tipo is 9, the type name has an
        /// underscore and TipoDef appended.
        /// </summary>
        private void WriteTmpDbg()
        {
            string typeName = string.Empty;
            int LenTastoNullo = Nvar - 1;
            if (ListVar[LenTastoNullo].Tipo == 9)
            {
                BuilderUtils.sprintf(ref typeName, "{0}_{1}", TipiVar[ListVar[LenTastoNullo].Tipo].Tipo, ListVar[LenTastoNullo].TipoDef);
                BuilderUtils.fprintf(_dbg, "{0},{1},{2},{3},{4},{5},{6}\n", ListVar[LenTastoNullo].Nome, ListVar[LenTastoNullo].Addr, typeName, ListVar[LenTastoNullo].Code, ListVar[LenTastoNullo].Vect, TipiVar[ListVar[LenTastoNullo].TipoOrg].Code, ListVar[LenTastoNullo].BitOrg);
            }
            else
            {
                BuilderUtils.fprintf(_dbg, "{0},{1},{2},{3},{4},{5},{6}\n", ListVar[LenTastoNullo].Nome, ListVar[LenTastoNullo].Addr, TipiVar[ListVar[LenTastoNullo].Tipo].Tipo, ListVar[LenTastoNullo].Code, ListVar[LenTastoNullo].Vect, TipiVar[ListVar[LenTastoNullo].TipoOrg].Code, ListVar[LenTastoNullo].BitOrg);
            }
        }

        /// <summary>
        /// Sets byte sizes in the first 53 TipiVar entries. FLOAT with Code 1 or 8 takes LenFloat,
        /// and FLOAT with Code 9 takes 2. CHAR, INT, LONG, UCHAR, UINT and PUNT with Code 9 take 1.
        /// Other entries keep their sizes, and ChangeFloat32 and ChangeFloat16 write the same
        /// entries, so whichever of the three runs last decides them.
        /// </summary>
        private void ChangeFloat()
        {
            for (int index = 0; index < 53; index++)
            {
                if (TipiVar[index].Tipo == "FLOAT" && TipiVar[index].Code == 1)
                {
                    TipiVar[index].Nbyte = LenFloat;
                }
                if (TipiVar[index].Tipo == "FLOAT" && TipiVar[index].Code == 8)
                {
                    TipiVar[index].Nbyte = LenFloat;
                }
                if (TipiVar[index].Tipo == "FLOAT" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 2;
                }
                if (TipiVar[index].Tipo == "CHAR" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 1;
                }
                if (TipiVar[index].Tipo == "INT" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 1;
                }
                if (TipiVar[index].Tipo == "LONG" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 1;
                }

                if (TipiVar[index].Tipo == "UCHAR" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 1;
                }
                if (TipiVar[index].Tipo == "UINT" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 1;
                }
                if (TipiVar[index].Tipo == "PUNT" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 1;
                }
            }
        }

        /// <summary>
        /// Works like ChangeFloat, except that FLOAT with Code 9 takes LenFloat and the other Code
        /// 9 types take 4. It also sets MaxMemNear to 2048000000, which the other two leave alone.
        /// </summary>
        private void ChangeFloat32()
        {
            for (int index = 0; index < 53; index++)
            {
                if (TipiVar[index].Tipo == "FLOAT" && TipiVar[index].Code == 1)
                {
                    TipiVar[index].Nbyte = LenFloat;
                }
                if (TipiVar[index].Tipo == "FLOAT" && TipiVar[index].Code == 8)
                {
                    TipiVar[index].Nbyte = LenFloat;
                }
                if (TipiVar[index].Tipo == "FLOAT" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = LenFloat;
                }
                if (TipiVar[index].Tipo == "CHAR" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 4;
                }
                if (TipiVar[index].Tipo == "INT" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 4;
                }
                if (TipiVar[index].Tipo == "LONG" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 4;
                }
                if (TipiVar[index].Tipo == "UCHAR" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 4;
                }
                if (TipiVar[index].Tipo == "UINT" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 4;
                }
                if (TipiVar[index].Tipo == "PUNT" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 4;
                }
            }
            MaxMemNear = 2048000000;
        }

        /// <summary>
        /// Works like ChangeFloat, except for the Code 9 entries. FLOAT takes LenFloat, LONG and
        /// PUNT take 4, and CHAR, INT, UCHAR and UINT take 2.
        /// </summary>
        private void ChangeFloat16()
        {
            for (int index = 0; index < 53; index++)
            {
                if (TipiVar[index].Tipo == "FLOAT" && TipiVar[index].Code == 1)
                {
                    TipiVar[index].Nbyte = LenFloat;
                }
                if (TipiVar[index].Tipo == "FLOAT" && TipiVar[index].Code == 8)
                {
                    TipiVar[index].Nbyte = LenFloat;
                }
                if (TipiVar[index].Tipo == "FLOAT" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = LenFloat;
                }
                if (TipiVar[index].Tipo == "CHAR" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 2;
                }
                if (TipiVar[index].Tipo == "INT" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 2;
                }
                if (TipiVar[index].Tipo == "LONG" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 4;
                }
                if (TipiVar[index].Tipo == "UCHAR" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 2;
                }
                if (TipiVar[index].Tipo == "UINT" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 2;
                }
                if (TipiVar[index].Tipo == "PUNT" && TipiVar[index].Code == 9)
                {
                    TipiVar[index].Nbyte = 4;
                }
            }
        }

        /// <summary>
        /// Looks for "()" after a structure name and, if the token before it names a known
        /// structure, rewrites it with a "." inserted; the rewritten line is passed back in Nome.
        /// </summary>
        private void ScanStru(ref string Nome, int Start)
        {
            string head = string.Empty;
            string full = string.Empty;
            string tail = string.Empty;
            string prefix = string.Empty;
            string afterParen = string.Empty;
            int depth;
            int pos = BuilderUtils.InStr(Start, Nome, "()");
            if (pos == -1)
            {
                return;
            }
            if (Nome[pos - 1] == '.')
            {
                return;
            }
            // tail starts at the "()" pair, and head holds everything before it, trimmed.
            tail = Nome.Substring(pos - 1);
            BuilderUtils.strncpy(ref head, Nome, pos - 1);
            head = head.Trim();
            depth = 0;
            int index;
            // Walks head from its last character leftwards to find where the token before "()"
            // begins. A closing parenthesis raises depth and an opening one lowers it, so a
            // balanced group at the end brings depth back to 0. The first other character seen at
            // depth 0 sets depth to -1000. After that an operator ends the walk, while operators
            // inside the group, where depth is above 0, do not. A space also ends the walk, and
            // reaching the start leaves index at -1.
            for (index = pos - 2; index >= 0; index--)
            {
                if (head[index] == ' ')
                {
                    break;
                }
                if (head[index] != ')' && head[index] != '(')
                {
                    if (depth == 0)
                    {
                        depth = -1000;
                    }
                }
                if (head[index] == ')')
                {
                    depth++;
                }
                if (head[index] == '(')
                {
                    depth--;
                }
                if (operator_index(head[index].ToString()) > 0)
                {
                    if (depth < 0)
                        break;
                }
            }
            BuilderUtils.strncpy(ref prefix, head, index + 1);
            full = head;
            // head now holds only the token. For Y=ST(1)(), if operator_index counts =, the walk
            // stops at = and head becomes ST(1).
            head = head.Substring(index + 1).Trim();
            int parenPos;
            parenPos = BuilderUtils.InStr(0, head, "(");
            // Only a token that carries its own parentheses, such as NAME(...), qualifies. A dot
            // after its first "(" means it is already a member access.
            if (parenPos == -1)
            {
                return;
            }
            afterParen = head.Substring(parenPos - 1);
            if (BuilderUtils.InStr(0, afterParen, ".") != -1)
            {
                return;
            }
            // The whole token, parentheses included, must equal a NomeStru. Then a "." goes in
            // before "()", so Y=ST(1)() becomes Y=ST(1).().
            for (index = 0; index < PuntStruVarGen; index++)
            {
                if (StruVarGen[index].NomeStru == head)
                {
                    full = full + "." + tail;
                    Nome = full;
                    return;
                }
            }
        }

        /// <summary>
        /// Reads the configuration file under ApplicationPath line by line and sets TipoNg from its
        /// #TIPOH lines. It then sets AbilitaWarningTipo from the debug level in _cfgFile.
        /// </summary>
        private void LoadCfgDbgIni()
        {
            string path = string.Empty;
            string line = string.Empty;
            path = ApplicationPath + NAME_CFG_INI;
            // A missing file adds a warning, sets LastError to 3, and leaves TipoNg and
            // AbilitaWarningTipo as they were.
            if (!File.Exists(path))
            {
                var message = SyntaxError[ISTR_PLC_CMP] + $"({path})";
                AddWarning(ISTR_PLC_CMP, message);
                LastError = 3;
                return;
            }
            var reader = new StreamReader(path);
            while (true)
            {
                line = reader.ReadLine();
                if (line == null)
                {
                    break;
                }
                // Lines must match exactly, with no trimming. Three of the #TIPOH values give
                // TipoNg 1 and three give 2, and other lines are ignored. When several lines
                // match, the last one wins.
                if (line == "#TIPOH NG35_$32BIT")
                {
                    TipoNg = 1;
                }
                else if (line == "#TIPOH NGWARP_$32BIT")
                {
                    TipoNg = 1;
                }
                else if (line == "#TIPOH PEC70_$32BIT")
                {
                    TipoNg = 1;
                }
                else if (line == "#TIPOH NGM13_$32BIT")
                {
                    TipoNg = 2;
                }
                else if (line == "#TIPOH NGMEVO_$32BIT")
                {
                    TipoNg = 2;
                }
                else if (line == "#TIPOH NGQ_$32BIT")
                {
                    TipoNg = 2;
                }
            }
            reader.Close();
            // A debug level of 0 turns type warnings off and any other level turns them on.
            // Without _cfgFile the flag keeps its value.
            if (_cfgFile != null)
            {
                if (_cfgFile.DebugLevel == 0)
                {
                    AbilitaWarningTipo = false;
                }
                else
                {
                    AbilitaWarningTipo = true;
                }
            }
        }

        /// <summary>
        /// Records the pending message together with the source text of line NlineaReal, which
        /// CercaReal fetches. A non-empty StrError becomes an error with ErrorNumber; otherwise
        /// StrWarning becomes a warning numbered -1. Both strings are then cleared so the next
        /// message starts empty.
        /// </summary>
        private void AddError()
        {
            string realLine = "";
            CercaReal(NlineaReal, ref realLine);
            if (StrError != "")
            {
                MyErrors.Add(new PxBuildError(ErrorNumber, StrError, realLine, AddInfo, NlineaReal));
            }
            else
            {
                MyWarnings.Add(new PxBuildError(-1, StrWarning, realLine, AddInfo, NlineaReal));
            }
            StrWarning = "";
            StrError = "";
        }

        /// <summary>
        /// Adds an error with no source line, shown by empty texts and line -1, and clears both
        /// pending message strings.
        /// </summary>
        private void AddError(int errNo, string str)
        {
            MyErrors.Add(new PxBuildError(errNo, str, string.Empty, string.Empty, -1));
            StrWarning = "";
            StrError = "";
        }

        /// <summary>
        /// Same as the two-argument AddError, but the entry goes into MyWarnings.
        /// </summary>
        private void AddWarning(int errNo, string str)
        {
            MyWarnings.Add(new PxBuildError(errNo, str, string.Empty, string.Empty, -1));
            StrWarning = "";
            StrError = "";
        }

        /// <summary>
        /// Reads the memory layout file under ApplicationPath. A line starting with DATA sets the
        /// near area, which is StartNearNg, EndNearNg and its size MaxNearNg. A line containing
        /// FARDATA sets the far bounds. A missing file adds a warning and sets LastError to 3.
        /// </summary>
        private void LoadMemCfg()
        {
            string path = string.Empty;
            string line = string.Empty;
            int firstHex;
            int secondHex;
            string hex = "";
            path = ApplicationPath + NAME_MEM_CFG;
            if (!File.Exists(path))
            {
                var message = SyntaxError[ISTR_PLC_CMP] + $"({path})";
                AddWarning(ISTR_PLC_CMP, message);
                LastError = 3;
                return;
            }
            var reader = new StreamReader(path);
            while (true)
            {
                line = reader.ReadLine();
                if (line == null)
                {
                    break;
                }
                // Because InStr must return 1 here, FARDATA lines stay out of this branch: in them
                // DATA is found further along the line.
                if (BuilderUtils.InStr(0, line, "DATA") == 1)
                {
                    // Takes ten characters from each of the first two 0x positions, which is 0x
                    // plus eight hex digits; Convert.ToInt32 with base 16 accepts the 0x prefix.
                    // Example: 0x00010000 and 0x00030000 give 65536 and 196608, so MaxNearNg is
                    // 131072. Values above 0x7FFFFFFF come back negative, because base-16 text is
                    // read as a 32-bit two's-complement pattern.
                    firstHex = BuilderUtils.InStr(0, line, "0x");
                    secondHex = BuilderUtils.InStr(firstHex + 2, line, "0x");
                    BuilderUtils.strncpy(ref hex, line.Substring(firstHex - 1), 10);
                    StartNearNg = Convert.ToInt32(hex, 16);
                    BuilderUtils.strncpy(ref hex, line.Substring(secondHex - 1), 10);
                    EndNearNg = Convert.ToInt32(hex, 16);
                    MaxNearNg = EndNearNg - StartNearNg;
                }
                // Only the bounds of the far area are kept; no size is computed for it.
                if (BuilderUtils.InStr(0, line, "FARDATA") != -1)
                {
                    firstHex = BuilderUtils.InStr(0, line, "0x");
                    secondHex = BuilderUtils.InStr(firstHex + 2, line, "0x");
                    BuilderUtils.strncpy(ref hex, line.Substring(firstHex - 1), 10);
                    StartFarNg = Convert.ToInt32(hex, 16);
                    BuilderUtils.strncpy(ref hex, line.Substring(secondHex - 1), 10);
                    EndFarNg = Convert.ToInt32(hex, 16);
                }
            }
            reader.Close();
        }

        /// <summary>
        /// Returns true only for a type other than FLOAT on a line that StrNcmp matches with PROPF.
        /// A FLOAT type never gives a warning.
        /// </summary>
        private bool ContrWarningTipo(string Line, string TipoVar)
        {
            if (TipoVar == "FLOAT")
            {
                return false;
            }
            if (BuilderUtils.StrNcmp(Line, "PROPF", 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// When Line starts with a cast written exactly as (LONG), removes the cast and returns
        /// true. Otherwise it returns false and leaves Line unchanged. The name is compared as
        /// written, so ( LONG) or (long) do not match, and a line with no ")" fails.
        /// </summary>
        private bool CrCastInt32(ref string Line)
        {
            int pos;
            int index;
            bool closed;
            string castType = string.Empty;
            if (string.IsNullOrEmpty(Line))
            {
                return false;
            }
            if (Line[0] != '(')
            {
                return false;
            }
            pos = 1;
            closed = false;
            // Leaves pos one past the first ")". Example: for (LONG)X+1, pos ends at 6, the text
            // at offsets 1 to 4 is LONG, and Line becomes X+1.
            do
            {
                if (pos == Line.Length)
                {
                    break;
                }
                if (Line[pos++] == ')')
                {
                    closed = true;
                    break;
                }
            } 
            while (true);
            if (!closed)
            {
                return false;
            }
            castType = string.Empty;
            // Builds the cast name one character at a time. Empty parentheses give an empty name,
            // which does not match.
            for (index = 1; index < pos - 1; index++)
            {
                BuilderUtils.SetChar(ref castType, index - 1, Line[index]);
            }
            if (castType == "LONG")
            {
                Line = Line.Substring(pos, Line.Length - pos);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the same scan as CrCastInt32, but removes a leading (FLOAT) cast instead.
        /// </summary>
        private bool CrCastFloat(ref string Line)
        {
            int pos;
            int index;
            bool closed;
            string castType = string.Empty;
            if (string.IsNullOrEmpty(Line))
            {
                return false;
            }
            if (Line[0] != '(')
            {
                return false;
            }
            pos = 1;
            closed = false;
            do
            {
                if (pos == Line.Length)
                {
                    break;
                }
                if (Line[pos++] == ')')
                {
                    closed = true;
                    break;
                }
            } 
            while (true);
            if (!closed)
            {
                return false;
            }
            castType = string.Empty;
            for (index = 1; index < pos - 1; index++)
            {
                BuilderUtils.SetChar(ref castType, index - 1, Line[index]);
            }
            if (castType == "FLOAT")
            {
                Line = Line.Substring(pos, Line.Length - pos);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns Lint into text three hex digits at a time. Each chunk's value plus 254, divided by
        /// 9 in integer division, gives one character code, which is appended to Rets. Rets starts
        /// empty, an empty Lint leaves it empty, and the loop stops once pos reaches the end of
        /// Lint.
        /// </summary>
        private void UnCrpit(string Lint, ref string Rets)
        {
            int pos = 0;
            Rets = "";
            for (int index = 0; index < Lint.Length; index++)
            {
                string chunk = Lint.Substring(pos, 3);
                pos += 3;
                char ch = Convert.ToChar((Convert.ToInt32(chunk, 16) + 254) / 9);
                Rets += ch;
                if (pos == Lint.Length)
                {
                    break;
                }
            }
        }

        private void killfile()
        {
        }

        /// <summary>
        /// Joins by plain concatenation with no separator added, so ApplicationPath must end with
        /// one unless the name starts with one.
        /// </summary>
        private string GetFilePath(string name)
        {
            return ApplicationPath + name;
        }
    }
}
