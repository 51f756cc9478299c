/*
 * Parses user function declarations into generated declaration lines and a function-table entry,
 * and also holds helpers for the type tables, configuration files, diagnostics and cast prefixes.
 * ContrFunzNew splits a declaration into its name, parameters and return type. It resolves each
 * type through TrovaLenPar, inserts generated DIM and FUNCTION lines through InsertFile, may write
 * an export line, and registers the result with SettaFunc. The ChangeFloat methods rewrite byte
 * sizes in the shared TipiVar table, and the two Load methods read settings files into fields such
 * as TipoNg, AbilitaWarningTipo and the near and far memory bounds. Diagnostics go into MyErrors
 * and MyWarnings, and each Add method clears StrError and StrWarning afterwards so the next
 * message starts empty.
 */
using Velrazo.Protocolls;
using System;
using System.IO;
using VTBBuilder.Common.Structures;
using VTBBuilder.Common.Utilities;
using VTBBuilder.ExtendMethod;

namespace VTBBuilder.VtbCompNet
{
    public partial class VtbCompNet
    {
        /// <summary>
        /// Returns -1 for a malformed declaration, an unknown type or a parameter without " AS ", 1
        /// when the closing parenthesis is missing, -2 when a non-external function with the same
        /// name is already in TabFunc, and 0 once the function is registered. Sp is where the name
        /// starts. Line1 keeps the user's casing for the export text, while Lint is upper-cased for
        /// every match.
        /// </summary>
        private int ContrFunzNew(string Lint, int Sp)
        {
            string Line1 = string.Empty;
            string t = string.Empty;
            string par = string.Empty;
            // Holds the raw text of each parameter, so a declaration can carry at most 50
            // parameters; pos counts how many slots are filled.
            string[] data = new string[50];
            string FuncMan = string.Empty;
            string strexp = string.Empty;
            string exp = string.Empty;
            string OrgLine = string.Empty;
            int n;
            int s;
            int pos;
            int i2, i3;
            string TypePar = string.Empty;
            string TypeLen = string.Empty;
            string strOrgLine = string.Empty;
            string NamePar = string.Empty;
            int l;
            // The external marker sets this to 1. External functions get no FUNCTION line and no
            // temporaries, and the flag is passed on to SettaFunc.
            sbyte FlgExt = 0;
            Line1 = Lint;
            Lint = Lint.ToUpper();
            n = BuilderUtils.InStr(Sp, Lint, "(");
            if (n == -1)
            {
                return -1;
            }
            // The name is the text from Sp up to the opening parenthesis, so an empty name, as in
            // "(A AS INT)", is rejected.
            BuilderUtils.strncpy(ref t, Lint.Substring(Sp), (n - Sp) - 1);
            if (t == "")
            {
                return -1;
            }
            // FuncMan is the function-table record, built field by field: name, -1, return-type
            // index, parameter count, then one type index per parameter. For a function F
            // returning type index 3 with one parameter of index 1 it ends as "F,-1,3,1,1".
            BuilderUtils.sprintf(ref FuncMan, "{0},-1", t);
            s = BuilderUtils.InStr(n, Lint, ")");
            if (s == -1)
            {
                return 1;
            }
            BuilderUtils.strncpy(ref par, Lint.Substring(n), (s - n) - 1);
            pos = 0;
            if (par != "")
            {
                for (; ; )
                {
                    // Each comma found from n closes one parameter, and n moves past it for the
                    // next search. The last parameter, with no comma after it, is cut off at the
                    // closing parenthesis s.
                    int scanstartingpos = BuilderUtils.InStr(n, Lint, ",");
                    if (scanstartingpos == -1)
                    {
                        scanstartingpos = s;
                        BuilderUtils.strncpy(ref data[pos], Lint.Substring(n), (scanstartingpos - n) - 1);
                        pos++;
                        break;
                    }
                    BuilderUtils.strncpy(ref data[pos], Lint.Substring(n), (scanstartingpos - n) - 1);
                    pos++;
                    n = scanstartingpos;
                }
            }
            strexp = "";
            // Both markers are searched for only after the closing parenthesis. They are cut from
            // Lint before the AS search, so their text never becomes part of the return type.
            i2 = BuilderUtils.InStr(s, Lint, " $_EXPORT_$");
            if (i2 != -1)
            {
                // The export text is taken from Line1, so it keeps the case the user wrote.
                OrgLine = Line1.Substring(i2 + 11).Trim();
                Lint = Lint.Substring(0, i2).Trim();
                // An export line is built only while CountTask is 2. In any other task the marker
                // raises a warning and strexp stays empty, so nothing is written to ExpFunc.
                if (CountTask == 2)
                {
                    BuilderUtils.sprintf(ref strexp, "{0},{1}", t, OrgLine);
                }
                else
                {
                    WarningRaise("The Function type EXPORT is valid only in the TASK MAIN", NlineaReal, "");
                    AddError();
                    StrError = "";
                }
            }
            i2 = BuilderUtils.InStr(s, Lint, " $_EXTERNAL_$");
            if (i2 != -1)
            {
                Lint = Lint.Substring(0, i2).Trim();
                FlgExt = 1;
            }
            n = BuilderUtils.InStr(s, Lint, "AS ");
            // Up to 100 characters after the "AS" match are taken as the return type; without
            // "AS" the function returns nothing, as with "AS VOID". TrovaLenPar may rewrite exp,
            // so the normalised name is what goes into TypePar and the export line.
            if (n == -1)
            {
                exp = "VOID";
            }
            else
            {
                BuilderUtils.strncpy(ref exp, Lint.Substring(n + 1), 100);
            }
            exp = exp.Trim();
            // An unknown return type ends the parse with -1 before any line has been inserted.
            l = TrovaLenPar(ref exp);
            if (l < 0)
            {
                return -1;
            }
            // A non-zero length for the return type later adds "DIM name AS type"; with zero, no
            // such line is inserted.
            i3 = LenTipiPPar[l];
            BuilderUtils.sprintf(ref strOrgLine, ",{0}", l);
            FuncMan += strOrgLine;
            BuilderUtils.sprintf(ref TypePar, "DIM {0} AS {1}", t, exp);
            // strexp grows alongside FuncMan but records names instead of indices: name, export
            // text, return type, parameter count, then the name and type of each parameter.
            if (strexp != "")
            {
                strexp = strexp + ",";
                strexp += exp;
            }
            BuilderUtils.sprintf(ref strOrgLine, "FUNCTION {0} {1}", t, exp);
            // Each InsertFile call stores its result in Nlinea, and the next call inserts relative
            // to that new value.
            if (FlgExt == 0)
            {
                Nlinea = InsertFile(NlineaReal, Nlinea - 1, strOrgLine);
            }
            BuilderUtils.sprintf(ref strOrgLine, ",{0}", pos);
            FuncMan += strOrgLine;
            if (strexp != "")
            {
                strexp += strOrgLine;
            }
            if (pos > 0)
            {
                i2 = 0;
                while (i2 < pos)
                {
                    // Each parameter becomes a "_$DIM" line holding its original text. A parameter
                    // without " AS " ends the parse with -1.
                    BuilderUtils.sprintf(ref strOrgLine, "_$DIM {0}", data[i2]);
                    Nlinea = InsertFile(NlineaReal, Nlinea - 1, strOrgLine);
                    n = BuilderUtils.InStr(0, data[i2], " AS ");
                    if (n == -1)
                    {
                        return -1;
                    }
                    BuilderUtils.strncpy(ref NamePar, data[i2], n);
                    // strncpy copies the first n characters, which hold the parameter name.
                    NamePar = NamePar.Trim();
                    // The type follows " AS ". TrovaLenPar may strip a leading star from TypeLen,
                    // so the export line records the normalised type.
                    TypeLen = data[i2].Substring(n + 3).Trim();
                    l = TrovaLenPar(ref TypeLen);
                    if (l < 0)
                    {
                        return -1;
                    }
                    if (strexp != "")
                    {
                        strexp = $"{strexp},{NamePar},{TypeLen}";
                    }
                    BuilderUtils.sprintf(ref strOrgLine, ",{0}", l);
                    FuncMan += strOrgLine;
                    i2++;
                }
            }
            if (strexp != "")
            {
                BuilderUtils.fprintf(ExpFunc, "{0}\n", strexp);
            }
            i2 = 0;
            // Only entries not flagged external count as duplicates, so a name already declared
            // external may be declared again.
            while (i2 < Nfunc)
            {
                if (t == TabFunc[i2].Nome && TabFunc[i2].IsExternal == 0)
                {
                    return -2;
                }
                i2++;
            }
            if (i3 > 0)
            {
                Nlinea = InsertFile(NlineaReal, Nlinea - 1, TypePar);
            }
            // Six pointer temporaries, numbered 0 to 5, are declared for every function that is
            // not external. AddVarTemp registers the same six-slot set for each task.
            if (FlgExt == 0)
            {
                BuilderUtils.sprintf(ref TypePar, "DIM _?TASKFUNC_TEMP_STRU0 AS *LONG");
                Nlinea = InsertFile(NlineaReal, Nlinea - 1, TypePar);
                BuilderUtils.sprintf(ref TypePar, "DIM _?TASKFUNC_TEMP_STRU1 AS *LONG");
                Nlinea = InsertFile(NlineaReal, Nlinea - 1, TypePar);
                BuilderUtils.sprintf(ref TypePar, "DIM _?TASKFUNC_TEMP_STRU2 AS *LONG");
                Nlinea = InsertFile(NlineaReal, Nlinea - 1, TypePar);
                BuilderUtils.sprintf(ref TypePar, "DIM _?TASKFUNC_TEMP_STRU3 AS *LONG");
                Nlinea = InsertFile(NlineaReal, Nlinea - 1, TypePar);
                BuilderUtils.sprintf(ref TypePar, "DIM _?TASKFUNC_TEMP_STRU4 AS *LONG");
                Nlinea = InsertFile(NlineaReal, Nlinea - 1, TypePar);
                BuilderUtils.sprintf(ref TypePar, "DIM _?TASKFUNC_TEMP_STRU5 AS *LONG");
                Nlinea = InsertFile(NlineaReal, Nlinea - 1, TypePar);
            }
            // SettaFunc receives the finished record and the external flag, and is reached only
            // after the duplicate check has passed.
            SettaFunc(FuncMan, FlgExt);
            return 0;
        }

        /// <summary>
        /// Maps a type name to a type index and may rewrite ParRit in place. If the name passes the
        /// StrNcmp test against "*", that first character is blanked and trimmed off; the result is
        /// 9 when the rest matches the OrgStru of a StruVarGen entry and 5 otherwise. Any other
        /// name returns its position among the first ten PPar entries, or -1 when none matches
        /// exactly.
        /// </summary>
        private int TrovaLenPar(ref string ParRit)
        {
            int i;

            if (BuilderUtils.StrNcmp(ParRit, "*", 0))
            {
                BuilderUtils.SetChar(ref ParRit, 0, ' ');
                ParRit = ParRit.Trim();
                for (i = 0; i < PuntStruVarGen; i++)
                {
                    if (StruVarGen[i].OrgStru == ParRit)
                    {
                        return 9;
                    }
                }

                return 5;
            }

            for (i = 0; i < 10; i++)
            {
                if (ParRit == PPar[i])
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Registers six pointer temporaries, numbered 0 to 5, for each task through CercaVar. The
        /// PLC task, task 0 and task 1 are always covered, and the slow task only when VersListCmd
        /// is at least 2, giving 18 or 24 calls.
        /// </summary>
        private void AddVarTemp()
        {
            int i;
            string str = string.Empty;
            for (i = 0; i < 6; i++)
            {
                BuilderUtils.sprintf(ref str, "_?TASKPLC_TEMP_STRU{0} AS *LONG", i);
                CercaVar(str);
            }
            if (VersListCmd >= 2)
            {
                for (i = 0; i < 6; i++)
                {
                    BuilderUtils.sprintf(ref str, "_?TASKSLOW_TEMP_STRU{0} AS *LONG", i);
                    CercaVar(str);
                }
            }
            for (i = 0; i < 6; i++)
            {
                BuilderUtils.sprintf(ref str, "_?TASK0_TEMP_STRU{0} AS *LONG", i);
                CercaVar(str);
            }
            for (i = 0; i < 6; i++)
            {
                BuilderUtils.sprintf(ref str, "_?TASK1_TEMP_STRU{0} AS *LONG", i);
                CercaVar(str);
            }
        }

        /// <summary>
        /// The error fires on the increment that makes Nvar equal MAX_STRU_SVAR. Because the test
        /// is for equality, later increments past that value do not raise it again.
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
        /// Writes one breakpoint record to Stream101 when debugging is on, skipping a line equal to
        /// LastLineReal. With no Etch, both break numbers are written. With an Etch, it takes their
        /// place and NlineaBr and NlineaBr1 are not used.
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
        /// Writes the most recently added variable, ListVar[Nvar - 1], to _dbg as seven
        /// comma-separated fields, so Nvar must be at least 1. For Tipo 9 the type field is the
        /// TipiVar type name joined to TipoDef with an underscore, so a name T with TipoDef 4 gives
        /// "T_4". Other types write the type name alone.
        /// </summary>
        private void WriteTmpDbg()
        {
            string temp = string.Empty;
            int i = Nvar - 1;
            if (ListVar[i].Tipo == 9)
            {
                BuilderUtils.sprintf(ref temp, "{0}_{1}", TipiVar[ListVar[i].Tipo].Tipo, ListVar[i].TipoDef);
                BuilderUtils.fprintf(_dbg, "{0},{1},{2},{3},{4},{5},{6}\n", ListVar[i].Nome, ListVar[i].Addr, temp, ListVar[i].Code, ListVar[i].Vect, TipiVar[ListVar[i].TipoOrg].Code, ListVar[i].BitOrg);
            }
            else
            {
                BuilderUtils.fprintf(_dbg, "{0},{1},{2},{3},{4},{5},{6}\n", ListVar[i].Nome, ListVar[i].Addr, TipiVar[ListVar[i].Tipo].Tipo, ListVar[i].Code, ListVar[i].Vect, TipiVar[ListVar[i].TipoOrg].Code, ListVar[i].BitOrg);
            }
        }

        /// <summary>
        /// Resets byte sizes in the first 53 TipiVar entries. FLOAT entries with Code 1 or 8 take
        /// LenFloat. Entries with Code 9 take 2 for FLOAT and 1 for CHAR, INT, LONG, UCHAR, UINT
        /// and PUNT. Entries of other types or codes keep their size.
        /// </summary>
        private void ChangeFloat()
        {
            int i;
            for (i = 0; i < 53; i++)
            {
                if (TipiVar[i].Tipo == "FLOAT" && TipiVar[i].Code == 1)
                {
                    TipiVar[i].Nbyte = LenFloat;
                }

                if (TipiVar[i].Tipo == "FLOAT" && TipiVar[i].Code == 8)
                {
                    TipiVar[i].Nbyte = LenFloat;
                }

                if (TipiVar[i].Tipo == "FLOAT" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 2;
                }

                if (TipiVar[i].Tipo == "CHAR" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 1;
                }

                if (TipiVar[i].Tipo == "INT" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 1;
                }

                if (TipiVar[i].Tipo == "LONG" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 1;
                }

                if (TipiVar[i].Tipo == "UCHAR" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 1;
                }

                if (TipiVar[i].Tipo == "UINT" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 1;
                }

                if (TipiVar[i].Tipo == "PUNT" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 1;
                }
            }
        }

        /// <summary>
        /// Same pass as ChangeFloat, but with Code 9 every listed type takes 4 bytes except FLOAT,
        /// which takes LenFloat. MaxMemNear is then raised to 2048000000.
        /// </summary>
        private void ChangeFloat32()
        {
            int i;
            for (i = 0; i < 53; i++)
            {
                if (TipiVar[i].Tipo == "FLOAT" && TipiVar[i].Code == 1)
                {
                    TipiVar[i].Nbyte = LenFloat;
                }

                if (TipiVar[i].Tipo == "FLOAT" && TipiVar[i].Code == 8)
                {
                    TipiVar[i].Nbyte = LenFloat;
                }

                if (TipiVar[i].Tipo == "FLOAT" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = LenFloat;
                }

                if (TipiVar[i].Tipo == "CHAR" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 4;
                }

                if (TipiVar[i].Tipo == "INT" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 4;
                }

                if (TipiVar[i].Tipo == "LONG" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 4;
                }

                if (TipiVar[i].Tipo == "UCHAR" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 4;
                }

                if (TipiVar[i].Tipo == "UINT" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 4;
                }

                if (TipiVar[i].Tipo == "PUNT" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 4;
                }
            }
            MaxMemNear = 2048000000;
        }

        /// <summary>
        /// Same pass again with a mixed layout for Code 9: CHAR, INT, UCHAR and UINT take 2 bytes,
        /// LONG and PUNT take 4, and FLOAT takes LenFloat. Unlike ChangeFloat32, it leaves
        /// MaxMemNear as it is.
        /// </summary>
        private void ChangeFloat16()
        {
            int i;
            for (i = 0; i < 53; i++)
            {
                if (TipiVar[i].Tipo == "FLOAT" && TipiVar[i].Code == 1)
                {
                    TipiVar[i].Nbyte = LenFloat;
                }

                if (TipiVar[i].Tipo == "FLOAT" && TipiVar[i].Code == 8)
                {
                    TipiVar[i].Nbyte = LenFloat;
                }

                if (TipiVar[i].Tipo == "FLOAT" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = LenFloat;
                }

                if (TipiVar[i].Tipo == "CHAR" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 2;
                }

                if (TipiVar[i].Tipo == "INT" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 2;
                }

                if (TipiVar[i].Tipo == "LONG" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 4;
                }

                if (TipiVar[i].Tipo == "UCHAR" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 2;
                }

                if (TipiVar[i].Tipo == "UINT" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 2;
                }

                if (TipiVar[i].Tipo == "PUNT" && TipiVar[i].Code == 9)
                {
                    TipiVar[i].Nbyte = 4;
                }
            }
        }

        /// <summary>
        /// Looks for "()" in NomeVar from Start. When the operand just before it names a StruVarGen
        /// structure, NomeVar is rewritten as the text before the "()", a ".", then the tail nff.
        /// NomeVar stays unchanged when there is no "()", when a dot already precedes it, when the
        /// operand has no parenthesis, when the operand's tail taken at its parenthesis holds a
        /// dot, or when no structure name matches.
        /// </summary>
        private void ScanStru(ref string NomeVar, int Start)
        {
            string nome1 = string.Empty;
            string nome2 = string.Empty;
            string nff = string.Empty;
            string add1 = string.Empty;
            string add2 = string.Empty;
            int i, j;
            int i1 = BuilderUtils.InStr(Start, NomeVar, "()");
            if (i1 == -1)
            {
                return;
            }

            if (NomeVar[i1 - 1] == '.')
            {
                return;
            }

            nff = NomeVar.Substring(i1 - 1);
            BuilderUtils.strncpy(ref nome1, NomeVar, i1 - 1);
            nome1 = nome1.Trim();
            // Walks back from the end of the prefix to find where the operand starts. j drops to
            // -1000 at the first character that is not a parenthesis; after that each ')' adds one
            // and each '(' takes one away. An operator stops the walk only while j is negative,
            // and a space always stops it.
            j = 0;
            for (i = i1 - 2; i >= 0; i--)
            {
                var asc = nome1[i];
                if (nome1[i] == ' ')
                {
                    break;
                }

                if (nome1[i] != ')' && nome1[i] != '(' && j == 0)
                {
                    j = -1000;
                }

                if (nome1[i] == ')')
                {
                    j += 1;
                }

                if (nome1[i] == '(')
                {
                    j -= 1;
                }

                if (operator_index(asc.ToString()) > 0 && j < 0)
                {
                    break;
                }
            }
            BuilderUtils.strncpy(ref add1, nome1, i + 1);
            nome2 = nome1;
            // If the walk runs off the front, i is -1, and the whole prefix becomes the operand.
            nome1 = nome1.Substring(i + 1).Trim();
            int v = BuilderUtils.InStr(0, nome1, "(");
            if (v == -1)
            {
                return;
            }

            add2 = nome1.Substring(v - 1);
            if (BuilderUtils.InStr(0, add2, ".") != -1)
            {
                return;
            }

            // Matching against NomeStru is exact. The rewrite uses nome2, the whole trimmed
            // prefix, not just the operand.
            for (i = 0; i < PuntStruVarGen; i++)
            {
                if (StruVarGen[i].NomeStru == nome1)
                {
                    nome2 = nome2 + "." + nff;
                    NomeVar = nome2;
                    return;
                }
            }
        }

        /// <summary>
        /// Reads the configuration file under VTbSystemPath. If the file is missing, a warning
        /// naming the path is stored and LastError is set to 3.
        /// </summary>
        private void LoadCfgDbgIni()
        {
            string pnam = string.Empty;
            string Line = string.Empty;

            pnam = VTbSystemPath + NAME_CFG_INI;
            if (!File.Exists(pnam))
            {
                var str = SyntaxError[ISTR_PLC_CMP] + "(" + pnam + ")";
                AddWarning(ISTR_PLC_CMP, str);
                LastError = 3;
                return;
            }
            StreamReader sr = new StreamReader(pnam);
            if (sr == null)
            {
                return;
            }

            // Reading stops at end of file or at the first recognised #TIPOH line, which sets
            // TipoNg to 1 or 2. Warning-level lines take effect only if they come before that
            // line, and the last one read wins.
            while (true)
            {
                Line = sr.ReadLine();
                if (Line == null)
                {
                    break;
                }

                if (Line == "#TIPOH NG35_$32BIT")
                {
                    TipoNg = 1;
                    break;
                }

                if (Line == "#TIPOH PEC70_$32BIT")
                {
                    TipoNg = 1;
                    break;
                }

                if (Line == "#TIPOH NGM13_$32BIT" || Line == "#TIPOH NGMEVO_$32BIT" || Line == "#TIPOH NGQ_$32BIT")
                {
                    TipoNg = 2;
                    break;
                }

                if (Line == "#WARNING LEVEL1")
                {
                    AbilitaWarningTipo = true;
                }

                if (Line == "#WARNING LEVEL0")
                {
                    AbilitaWarningTipo = false;
                }
            }
            sr.Close();
        }

        /// <summary>
        /// Files the pending message for the current source line: an error with ErrorNumber when
        /// StrError holds text, otherwise a warning numbered -1 with StrWarning. CercaReal fills
        /// str from NlineaReal before either entry is stored.
        /// </summary>
        private void AddError()
        {
            string str = "";

            CercaReal(NlineaReal, ref str);

            if (StrError != "")
            {
                MyErrors.Add(new VtbErrors(ErrorNumber, StrError, str, AddInfo, NlineaReal));
            }
            else
            {
                MyWarnings.Add(new VtbErrors(-1, StrWarning, str, AddInfo, NlineaReal));
            }
            StrWarning = "";
            StrError = "";
        }

        /// <summary>
        /// Stores an error with empty context and line -1, for messages not tied to a source line,
        /// and clears both pending message fields as AddError does.
        /// </summary>
        private void AddError(int errNo, string str)
        {
            MyErrors.Add(new VtbErrors(errNo, str, string.Empty, string.Empty, -1));
            StrWarning = "";
            StrError = "";
        }

        /// <summary>
        /// Warning counterpart of the two-argument AddError, with the same empty context and line
        /// -1.
        /// </summary>
        private void AddWarning(int errNo, string str)
        {
            MyWarnings.Add(new VtbErrors(errNo, str, string.Empty, string.Empty, -1));
            StrWarning = "";
            StrError = "";
        }

        /// <summary>
        /// Reads memory bounds from the file under ApplicationPath. A missing file gives the same
        /// warning and LastError of 3 as LoadCfgDbgIni.
        /// </summary>
        private void LoadMemCfg()
        {
            string pnam = string.Empty;
            string Line = string.Empty;
            int strpos, strpos1;
            string s = "";

            pnam = ApplicationPath + NAME_MEM_CFG;
            if (!File.Exists(pnam))
            {
                var str = SyntaxError[ISTR_PLC_CMP] + "(" + pnam + ")";
                AddWarning(ISTR_PLC_CMP, str);
                LastError = 3;
                return;
            }
            StreamReader sr = new StreamReader(pnam);
            while (true)
            {
                Line = sr.ReadLine();
                if (Line == null)
                {
                    break;
                }

                // A line where InStr reports DATA at 1 gives the near-memory bounds: the first two
                // "0x" values, each read as ten characters, are the start and the end. For
                // example, 0x00100000 and 0x00180000 give 1048576 and 1572864, so MaxNearNg is
                // 524288.
                if (BuilderUtils.InStr(0, Line, "DATA") == 1)
                {
                    strpos = BuilderUtils.InStr(0, Line, "0x");
                    strpos1 = BuilderUtils.InStr(strpos + 2, Line, "0x");
                    BuilderUtils.strncpy(ref s, Line.Substring(strpos - 1), 10);
                    // Convert.ToInt32 with base 16 accepts the 0x prefix, and an eight-digit value
                    // above 0x7FFFFFFF comes back negative.
                    StartNearNg = Convert.ToInt32(s, 16);
                    BuilderUtils.strncpy(ref s, Line.Substring(strpos1 - 1), 10);
                    EndNearNg = Convert.ToInt32(s, 16);
                    MaxNearNg = EndNearNg - StartNearNg;
                }

                // FARDATA may appear anywhere on the line and sets only the far start and end,
                // with no size field. A line starting with FARDATA does not pass the DATA test
                // above.
                if (BuilderUtils.InStr(0, Line, "FARDATA") != -1)
                {
                    strpos = BuilderUtils.InStr(0, Line, "0x");
                    strpos1 = BuilderUtils.InStr(strpos + 2, Line, "0x");
                    BuilderUtils.strncpy(ref s, Line.Substring(strpos - 1), 10);
                    StartFarNg = Convert.ToInt32(s, 16);
                    BuilderUtils.strncpy(ref s, Line.Substring(strpos1 - 1), 10);
                    EndFarNg = Convert.ToInt32(s, 16);
                }
            }
            sr.Close();
        }

        /// <summary>
        /// Returns true only for a non-FLOAT type on a line that passes the StrNcmp test against
        /// "PROPF". A FLOAT type returns false whatever the line holds.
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
        /// Strips a leading "(LONG)" cast from Line and returns true. Any other line, including one
        /// with a different cast or no closing parenthesis, is left unchanged and returns false.
        /// </summary>
        private bool CrCastInt32(ref string Line)
        {
            int lp, end, index;
            bool flg;
            string ss = string.Empty;
            int i;
            if (string.IsNullOrEmpty(Line))
            {
                return false;
            }

            if (Line[0] != '(')
            {
                return false;
            }

            lp = 1;
            flg = false;
            // lp ends one past the first ')', so the cast name is characters 1 to lp - 2. Tracing
            // "(LONG)A+1": ')' is at 5, lp becomes 6, ss is "LONG", and the copy from 6 leaves
            // "A+1".
            for (; ; )
            {
                if (lp == Line.Length)
                {
                    break;
                }

                if (Line[lp++] == ')')
                {
                    flg = true;
                    break;
                }
            }
            if (flg == false)
            {
                return false;
            }
            ss = string.Empty;
            for (i = 1; i < (lp - 1); i++)
            {
                BuilderUtils.SetChar(ref ss, i - 1, Line[i]);
            }

            if (ss == "LONG")
            {
                end = Line.Length;
                index = 0;
                // Characters from lp are shifted to the front, and the string is cut at the copied
                // count, which drops the old tail.
                for (i = lp; i < end; i++)
                {
                    BuilderUtils.SetChar(ref Line, index++, Line[i]);
                }
                Line = Line.Substring(0, index);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same scan as CrCastInt32 for "(FLOAT)". The rest of the line is shifted left and the
        /// string is truncated at the new length.
        /// </summary>
        private bool CrCastFloat(ref string Line)
        {
            int lp, end, index;
            bool flg;
            string ss = string.Empty;
            int i;
            if (string.IsNullOrEmpty(Line))
            {
                return false;
            }

            if (Line[0] != '(')
            {
                return false;
            }
            lp = 1;
            flg = false;
            for (; ; )
            {
                if (lp == Line.Length)
                {
                    break;
                }

                if (Line[lp++] == ')')
                {
                    flg = true;
                    break;
                }
            }
            if (flg == false)
            {
                return false;
            }
            ss = string.Empty;
            for (i = 1; i < (lp - 1); i++)
            {
                BuilderUtils.SetChar(ref ss, i - 1, Line[i]);
            }

            // For "(FLOAT)X*2", lp is 7 after the ')' at 6, and Line becomes "X*2".
            if (ss == "FLOAT")
            {
                end = Line.Length;
                index = 0;
                for (i = lp; i < end; i++)
                {
                    BuilderUtils.SetChar(ref Line, index++, Line[i]);
                }
                Line = Line.Substring(0, index);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns Lint into Rets three hex digits at a time: each group's value plus 254, divided by
        /// 9 with integer division, becomes one character code. The loop stops once the position
        /// reaches the end of Lint, so the length must be a multiple of three. An empty Lint leaves
        /// Rets empty.
        /// </summary>
        private void UnCrpit(string Lint, ref string Rets)
        {
            int i = 0;
            Rets = "";
            int i2;
            for (i2 = 0; i2 < Lint.Length; i2++)
            {
                string t = Lint.Substring(i, 3);
                i += 3;
                char v = Convert.ToChar((Convert.ToInt32(t, 16) + 254) / 9);
                Rets += v;
                if (i == Lint.Length)
                {
                    break;
                }
            }
        }

        private void killfile()
        {
        }
    }
}
