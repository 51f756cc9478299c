/*
 * Turns declaration lines into entries of the shared ListVar table. Each storage class gets its
 * address from its own byte counter: TotalVarStatic, TotalVarStack, TotalVarStackNeg, TotalVarVCB
 * or TotalVarSystem, which is then advanced. Most declarations first pass through DiscrDefine for
 * alias expansion and are then uppercased; TrovaStru may rewrite one into a CHAR array when its
 * type names a known struct. The same partial class splits statement lines for CercaIstr and
 * CodeIstr, buffers generated lines in AreaSt and StrBox, scans for paired pushes followed by an
 * arithmetic line, splits comma lists and writes output to Stream101. InitVar must run first,
 * since the parsers write into table slots it allocates.
 */
using System;
using System.Globalization;

using EvvaTo.Utility;
using System.IO;

namespace EvvaTo.Compilers.VTB
{
    public partial class VtbCompNet
    {

        /// <summary>
        /// Declares one static variable from a line of the form name[(count)] AS type. An array
        /// count multiplies the type size, and a struct type loops once through TrovaStru. The
        /// address comes from TotalVarStatic after padding chosen by the type index and
        /// VersListCmd. Every failure reports through ErrorRaise and returns without filling a
        /// ListVar entry.
        /// </summary>
        private void CercaVarStatic(string str)
        {

            bool Rtrov;
            // Set after TrovaStru has rewritten the line, so the second pass does not look the
            // struct up again, and the final address is also logged in AddrStru.
            bool Multistru;
            // 1 when the name carried a bracketed count; stored as Vettore.
            sbyte vett;
            int npunt;
            int npunt1;
            int i;
            // Element count, 1 for a scalar; it multiplies Nbyte for the space reserved and is
            // stored as Vect.
            int Inds;

            string nome = string.Empty;
            string workstr = string.Empty;
            string strapp = string.Empty;
            string strsizeof = string.Empty;

            // Holds the bracket contents first, then the type name used in the table lookup.
            string Fstru = string.Empty;
            int accPartenza;
            string w1 = string.Empty;


            // Alias expansion runs on the raw line before uppercasing, so define names are matched
            // as they are written in the source.
            DiscrDefine(str, ref w1);

            strapp = w1.ToUpper(CultureInfo.InvariantCulture).TrimEnd();
            Multistru = false;

            // Runs at most twice: a struct type makes TrovaStru replace strapp with a CHAR array
            // declaration, and the second pass parses that text instead.
            do
            {
                /*    estrazione nome    */
                npunt = BuilderUtils.InStr(0, strapp, " ");
                // The position of the first space is kept so the later AS search starts after the
                // name and cannot match letters inside it.
                accPartenza = npunt;

                BuilderUtils.strncpy(ref nome, strapp, npunt - 1);
                Inds = 1;
                vett = 0;
                npunt = BuilderUtils.InStr(0, nome, "(");

                /*    var vettore    */
                if (npunt != -1)
                {
                    // Inds briefly holds the ')' position before it becomes the element count.
                    Inds = BuilderUtils.InStr(0, nome, ")");
                    if (Inds == -1)
                    {
                        ErrorRaise(SyntaxError[1], -1, nome, 1);
                        return; // exit function
                    }

                    BuilderUtils.strncpy(ref Fstru, nome.Substring(npunt), Inds - npunt - 1);
                    // ValueConverter.Val turns the bracket text into the element count, and the
                    // name is then cut back to the part before '('.
                    Inds = ValueConverter.Val(Fstru);
                    nome = nome.Substring(0, npunt - 1);
                    vett = 1;
                }

                // verifica se gia' dichiarata
                if (ContrDup(nome))
                {
                    /*     variabile gia' definita     */
                    ErrorRaise(SyntaxError[2], -1, nome, 2);
                    return; // exit function
                }

                // ricerca dichiarazione tipo var.
                npunt1 = BuilderUtils.InStr(accPartenza, strapp, "AS");
                if (npunt1 == -1)
                {
                    //     errore forma dichiarazione     
                    ErrorRaise(SyntaxError[3], -1, strapp, 3);
                    return;
                }

                /*    estrazione del tipo var.    */
                Fstru = strapp.Substring(npunt1 + 2).Trim();
                // The text after AS, trimmed, is the type name; TrovaStru is consulted only on the
                // first pass.
                if (!Multistru)
                    Rtrov = TrovaStru(Fstru, ref strapp, nome) != 0 ? true : false;
                else
                    Rtrov = false;

                // Ciclo x struct
                if (Rtrov)
                {
                    Multistru = true;
                }
                else
                {
                    break;
                }

            } while (true);
            //fine do while
            
            for (i = 1; i <= 53; i++)
            {
                // Slot 0 of TipiVar is never tested, and only entries whose Code is 8 qualify
                // here; the matching slot index itself is stored as Tipo and drives the padding
                // below.
                if (TipiVar[i].Tipo == Fstru && TipiVar[i].Code == 8)
                {

                    ListVar[Nvar].Code = TipiVar[i].Code;
                    ListVar[Nvar].Nome = nome;
                    ListVar[Nvar].Tipo = (sbyte)i;
                    ListVar[Nvar].Vettore = vett;
                    npunt = ListVar[Nvar].Tipo;
                    ListVar[Nvar].IsFunc = 0;
                    // Padding before the address is assigned: with VersListCmd up to 3, every type
                    // index except 1 gets an even offset, e.g. 5 becomes 6.
                    if (VersListCmd <= 3)
                    {
                        if (npunt != 1 && npunt != 1 && npunt != 1)
                        {
                            npunt = TotalVarStatic / 2;
                            if (npunt * 2 != TotalVarStatic)
                                ++TotalVarStatic;
                        }

                    }
                    else
                    {
                        // Later versions leave indexes 1, 4 and 8 unpadded and make indexes 2 and
                        // 5 even. For any other index, an offset that is not a multiple of four
                        // grows by its remainder, e.g. 6 becomes 8.
                        switch (npunt)
                        {
                            case 1:
                            case 4:
                            case 8:
                                break;
                            default:
                                if (npunt == 5 || npunt == 2)
                                {
                                    npunt = TotalVarStatic / 2;
                                    if (npunt * 2 != TotalVarStatic)
                                        ++TotalVarStatic;
                                }
                                else
                                {
                                    npunt = TotalVarStatic / 4;
                                    if (npunt * 4 != TotalVarStatic)
                                    {
                                        TotalVarStatic = TotalVarStatic + TotalVarStatic - npunt * 4;

                                    }
                                }
                                break;
                        }
                    }

                    // The padded counter becomes the variable's address; the counter is advanced
                    // by the full size only afterwards.
                    ListVar[Nvar].Addr = TotalVarStatic;

                    if (Multistru)
                    {
                        // Struct instances also log their address in AddrStru, in declaration
                        // order.
                        AddrStru[PuntAddrStru] = TotalVarStatic;
                        ++PuntAddrStru;
                    }

                    // Example: a type with Nbyte 2 and a count of 10 reserves 20 bytes, and LenTot
                    // records the same 20.
                    TotalVarStatic += TipiVar[i].Nbyte * Inds;
                    ListVar[Nvar].LenTot = TipiVar[i].Nbyte * Inds;
                    ListVar[Nvar].Vect = Inds;
                    IncNvar();
                    return; // exit sub
                }
            }
            // fine for

            /*        errore tipo var.      */
            ErrorRaise(SyntaxError[3], -1, strapp, 3);
        }

        /// <summary>
        /// Declares a function stack variable. Arrays are rejected with error 11, and duplicates
        /// are checked only against entries flagged IsFunc. A '*' after AS turns the type into PUNT
        /// and keeps the pointer text in TipoDef. The address is the current TotalVarStack, which
        /// then grows by the type size with no padding.
        /// </summary>
        private void CercaVarStack(string str)
        {
            bool Rtrov;
            bool Multistru;
            sbyte vett;
            int npunt;
            int npunt1;
            int i;
            int Inds;

            string nome = string.Empty;
            string workstr = string.Empty;
            string strapp = string.Empty;
            string strsizeof = string.Empty;

            string Fstru;
            int accPartenza;
            string w1 = string.Empty;

            // Defaults to CHAR and is replaced only when the declaration holds a '*'.
            string Tipodef = string.Empty;

            DiscrDefine(str, ref w1);

            strapp = w1.ToUpper(CultureInfo.InvariantCulture).TrimEnd();
            Multistru = false;

            do
            {
                /*    estrazione nome    */
                npunt = BuilderUtils.InStr(0, strapp, " ");
                accPartenza = npunt;

                BuilderUtils.strncpy(ref nome, strapp, npunt - 1);
                Inds = 1;
                vett = 0;
                // var vettore
                npunt = BuilderUtils.InStr(0, nome, "(");
                // Brackets are rejected here, and this also covers the second pass after
                // TrovaStru. Its rewritten line always has the form name(size) AS CHAR, so a
                // struct-typed stack variable ends in this error.
                if (npunt != -1)
                {
                    ErrorRaise(SyntaxError[11], -1, nome, 11);
                    return; // exit function
                }

                // verifica se gia' dichiarata
                if (ContrDupVarFunc(nome))
                {
                    /*     variabile gia' definita     */
                    ErrorRaise(SyntaxError[2], -1, nome, 2);
                    return; // exit function
                }

                // ricerca dichiarazione tipo var.
                npunt1 = BuilderUtils.InStr(accPartenza, strapp, "AS");
                Tipodef = "CHAR";
                if (npunt1 == -1)
                {
                    //     errore forma dichiarazione     
                    ErrorRaise(SyntaxError[3], -1, strapp, 3);
                    return;
                }

                // The '*' search starts at the AS position, so a star anywhere in the type part
                // makes the variable a pointer.
                npunt = BuilderUtils.InStr(npunt1, strapp, "*");
                if (npunt == -1)
                {
                    /*    estrazione del tipo var.    */
                    Fstru = strapp.Substring(npunt1 + 2);
                }
                else
                {
                    Fstru = "PUNT";
                    // TipoDef keeps the text taken at the '*' match, trimmed.
                    Tipodef = strapp.Substring(npunt);

                    Tipodef = Tipodef.Trim();
                }
                Fstru = Fstru.Trim();

                if (!Multistru)
                    Rtrov = TrovaStru(Fstru, ref strapp, nome) != 0 ? true : false;
                else
                    Rtrov = false;

                // Ciclo x struct
                if (Rtrov)
                {
                    Multistru = true;
                }
                else
                {
                    break;
                }


            } while (true);
            //fine do while
            
            for (i = 1; i <= 53; i++)
            {
                // Only Code 9 entries match here, so a pointer declaration succeeds only if the
                // table holds a PUNT entry with Code 9.
                if (TipiVar[i].Tipo == Fstru && TipiVar[i].Code == 9)
                {

                    ListVar[Nvar].Code = TipiVar[i].Code;
                    ListVar[Nvar].Nome = nome;
                    ListVar[Nvar].Tipo = (sbyte)i;
                    ListVar[Nvar].IsFunc = 1;
                    ListVar[Nvar].Vettore = vett;
                    ListVar[Nvar].TipoDef = Tipodef;
                    npunt = ListVar[Nvar].Tipo;

                    ListVar[Nvar].Addr = TotalVarStack;

                    // Only Nbyte is added, because arrays were rejected and Inds is therefore 1;
                    // LenTot is not set for stack variables.
                    TotalVarStack += TipiVar[i].Nbyte;

                    ListVar[Nvar].Vect = Inds;
                    IncNvar();
                    return; // exit sub
                }
            }
            // fine for

            /*        errore tipo var.      */
            ErrorRaise(SyntaxError[3], -1, strapp, 3);
        }

        /// <summary>
        /// Declares a local at a negative frame offset. It is refused when CompFunc is 0 and
        /// rejects arrays like CercaVarStack. Besides growing TotalVarStackNeg, it adds each size
        /// to the current function's StackSize[PuntStackSize] entry.
        /// </summary>
        private void CercaVarStackNeg(string str)
        {

            sbyte Rtrov;
            bool Multistru;
            sbyte vett;
            int npunt;
            int npunt1;
            int i;
            int Inds;

            string nome = string.Empty;
            string workstr = string.Empty;
            string strapp = string.Empty;
            string strsizeof = string.Empty;

            string Fstru;
            int accPartenza;
            string w1;
            string w2 = str;

            string Tipodef = string.Empty;

            // Locals need an open function, shown by a nonzero CompFunc; this error carries the
            // real line number NlineaReal instead of -1.
            if (CompFunc == 0)
            {
                // errore locale fuori da una funzione
                ErrorRaise(SyntaxError[10], NlineaReal, "", 10);
                return; // exit sub
            }

            DiscrDefine(str, ref w2);

            strapp = w2.ToUpper(CultureInfo.InvariantCulture).TrimEnd();
            Multistru = false;

            do
            {
                /*    estrazione nome    */
                npunt = BuilderUtils.InStr(0, strapp, " ");
                accPartenza = npunt;

                BuilderUtils.strncpy(ref nome, strapp, npunt - 1);
                Inds = 1;
                vett = 0;

                /*    var vettore    */
                npunt = BuilderUtils.InStr(0, nome, "(");
                if (npunt != -1)
                {
                    // errore, non e' possibile definire una var. vettore LOCAL
                    ErrorRaise(SyntaxError[ISTR_PLC_OUT], -1, nome, ISTR_PLC_OUT);
                    return; // exit function
                }

                // verifica se gia' dichiarata
                if (ContrDupVarFunc(nome))
                {
                    /*     variabile gia' definita     */
                    ErrorRaise(SyntaxError[2], -1, nome, 2);
                    return; // exit function
                }

                // ricerca dichiarazione tipo var.
                npunt1 = BuilderUtils.InStr(accPartenza, strapp, "AS");
                Tipodef = "CHAR";
                if (npunt1 == -1)
                {
                    //     errore forma dichiarazione     
                    ErrorRaise(SyntaxError[3], -1, strapp, 3);
                    return;
                }

                npunt = BuilderUtils.InStr(npunt1, strapp, "*");
                if (npunt == -1)
                {
                    /*    estrazione del tipo var.    */
                    Fstru = strapp.Substring(npunt1 + 2);
                }
                else
                {
                    Fstru = "PUNT";
                    Tipodef = strapp.Substring(npunt);
                    Tipodef = Tipodef.Trim();
                }
                Fstru = Fstru.Trim();

                if (!Multistru)
                    /* verifica se si tratta di una stuttura */
                    Rtrov = TrovaStru(Fstru, ref strapp, nome);
                else
                    Rtrov = 0;

                // Ciclo x struct
                if (Rtrov != 0)
                {
                    Multistru = true;
                }
                else
                {
                    break;
                }


            } while (true);
            //fine do while
            
            for (i = 1; i <= 53; i++)
            {

                if (TipiVar[i].Tipo == Fstru && TipiVar[i].Code == 9)
                {

                    ListVar[Nvar].Code = TipiVar[i].Code;
                    ListVar[Nvar].Nome = nome;
                    ListVar[Nvar].Tipo = (sbyte)i;
                    ListVar[Nvar].IsFunc = 1;
                    ListVar[Nvar].Vettore = vett;
                    ListVar[Nvar].TipoDef = Tipodef;
                    npunt = ListVar[Nvar].Tipo;
                    // On the first local the counter is bumped by the size before use, so each
                    // address marks the start of its variable below the frame. Example with a
                    // 2-byte type: the first local gets -2 and leaves the counter at 4, and the
                    // next gets -4 and leaves it at 6.
                    if (TotalVarStackNeg == 0)
                        TotalVarStackNeg += TipiVar[i].Nbyte * Inds;

                    ListVar[Nvar].Addr = -TotalVarStackNeg;

                    if (Multistru)
                    {
                        AddrStru[PuntAddrStru] = -TotalVarStackNeg;
                        ++PuntAddrStru;
                    }

                    TotalVarStackNeg += TipiVar[i].Nbyte * Inds;
                    // StackSize sums only the sizes without that first bump, so it reads 4 after
                    // the two locals in the example above.
                    StackSize[PuntStackSize] += TipiVar[i].Nbyte * Inds;

                    ListVar[Nvar].Vect = Inds;
                    IncNvar();
                    return; // exit sub
                }
            }
            // fine for

            /*        errore tipo var.      */
            ErrorRaise(SyntaxError[3], -1, strapp, 3);

        }

        /// <summary>
        /// Linear, case-sensitive name scan of the first Nvar entries across all storage classes.
        /// On a hit AddrListVar is the matching index; on a miss it stays 0, so only the bool
        /// result tells a miss from a match at index 0.
        /// </summary>
        private bool ContrDup(string Nome)
        {

            AddrListVar = 0;

            if (Nvar == 0)
            {
                return false;
            }

            for (int i = 0; i < Nvar; i++)
            {

                if (ListVar[i].Nome == Nome)
                {
                    AddrListVar = i;
                    return true;
                }
            }

            return false;

        }
        /// <summary>
        /// Same scan as ContrDup but counts only entries with IsFunc 1, so a stack or local
        /// variable may reuse the name of a static one; AddrListVar follows the same rule.
        /// </summary>
        private bool ContrDupVarFunc(string Nome)
        {

            AddrListVar = 0;

            if (Nvar == 0)
            {
                return false;
            }

            for (int i = 0; i < Nvar; i++)
            {

                if (ListVar[i].Nome == Nome && ListVar[i].IsFunc == 1)
                {
                    AddrListVar = i;
                    return true;
                }

            }

            return false;

        }

        /// <summary>
        /// Resets the counters and pointers and allocates a fresh object for every slot of the
        /// fixed tables, so the declaration parsers can write fields into ListVar[Nvar] without
        /// creating it. Nvar, PuntDefine, TotalVarStack, TotalVarStackNeg and PuntAreaString are
        /// not reset here.
        /// </summary>
        private void InitVar()
        {

            VarCondivise = 0;
            PuntStackSize = 0;
            PuntLabelTolte = 0;
            CompFunc = 0;
            TotalVar = 0;
            TotalVarFar = 0;
            TotalVarVSD = 0;
            /* totale var. nei segmenti DGROUP e VSD */
            TotalVarStatic = 0;
            TotalVarVCB = 0;
            TotalVarSystem = 0;
            TotalVarSdo = 0;
            PuntAreaSt = 0;
            StrBox = string.Empty;

            PuntStruVirg = 0;
            StrError = string.Empty;
            PuntLabel = 0;
            // struttura vuota area funzioni
            PuntFunz = 0;
            PartenzaFunzione = "PARTENZA FUNZIONE";
            FineFunzione = "FINE FUNZIONE";

            PuntAddrStru = 0;
            NjumpBit = 0;
            IsAddr = 0;
            PuntStruVar = 0;
            PuntStruVarGen = 0;
            NocontrStru = 0;
            // azzeramento strutture
            for (int i = 0; i < 1000; ++i)
            {
                // Table sizes are fixed here: 1000 struct, object and define slots, 6000 slots
                // each for if, while and for labels, 120 TotalDefr strings, and MAX_ constants for
                // the rest; an index past these sizes throws.
                StruVar[i] = new VtbCompNetStruVars();
                StruVarGen[i] = new VtbCompNetStruVars();
            }

            // strutture var.
            for (int i = 0; i < MAX_STRU_SVAR; ++i)
            {
                ListVar[i] = new VtbCompNetSvar();
                ListVar[i].Prot = 0;
            }
            for (int i = 0; i < 1000; ++i)
            {
                LetVarObj[i] = new VtbCompNetSvarObj();
            }
            for (int i = 0; i < 1000; ++i)
            {
                GetVarObj[i] = new VtbCompNetSvarObj();
            }
            for (int i = 0; i < 1000; ++i)
            {
                DefineArea[i] = new VtbCompNetStruDefine();
            }

            // struttura area variabili funzioni
            for (int i = 0; i < MAX_STRU_FUNC; ++i)
            {
                // StackSize entries start at 0 so CercaVarStackNeg can add local sizes into them.
                StackSize[i] = 0;
                ListFunz[i] = new VtbCompNetStruFunc();
            }

            // struttura di gestione virgole all' interno delle parentesi
            for (int i = 0; i < MAX_STRU_VIRG; ++i)
            {
                StruVirg[i] = new VtbCompNetScase();
            }

            // structura di gestione label if
            for (int i = 0; i < 6000; ++i)
            {
                ListIf[i] = new VtbCompNetStruIf();
            }

            for (int i = 0; i < 120; ++i)
            {
                TotalDefr[i] = string.Empty;
            }

            // struttura di gestione label while
            for (int i = 0; i < 6000; ++i)
            {
                ListWhile[i] = new VtbCompNetStruWhile();
            }

            // struttura di gestione label case
            for (int i = 0; i < MAX_STRU_VIRG; ++i)
            {
                // ListCase is two-dimensional, with 100 entries for each of the MAX_STRU_VIRG
                // first indexes.
                for (int j = 0; j < 100; ++j)
                {
                    ListCase[i, j] = new VtbCompNetStruCase();
                }
            }

            // struttura di gestione label for
            for (int i = 0; i < 6000; ++i)
            {
                ListFor[i] = new VtbCompNetStruFor();
            }
        }

        /// <summary>
        /// If Tipo names a struct in StruVar, records a new instance in StruVarGen and rewrites the
        /// declaration Lt into a CHAR array of the right size, then returns 1. The instance keeps
        /// the name, the original type and copied member tables. It returns 0 with Lt untouched
        /// when NocontrStru is 1, no struct is defined or the name is unknown. Example with Lstru
        /// 12: 'P(3) AS PUNTO' becomes 'P(36) AS CHAR' with VettStru 3, and 'P AS PUNTO' becomes
        /// 'P(12) AS CHAR' with VettStru 1.
        /// </summary>
        private sbyte TrovaStru(string Tipo, ref string Lt, string Nome)
        {

            int l;
            int n;
            int Inds;
            int ar;
            bool Rtrov;

            string Fstr = string.Empty;

            // ricerca definizione tipo struct
            if (NocontrStru == 1 || PuntStruVar == 0)
                return 0; //exit function

            Rtrov = false;
            // The bound is inclusive, so slot PuntStruVar is compared too; l keeps the index of
            // the first match.
            for (l = 0; l <= PuntStruVar; l++)
            {
                if (StruVar[l].NomeStru == Tipo)
                {
                    Rtrov = true;
                    break;//exit for
                }
            }

            if (!Rtrov)
                return 0; //exit function

            sbyte Retv = 1;

            //    trovato    
            StruVarGen[PuntStruVarGen].NomeStru = Nome;
            StruVarGen[PuntStruVarGen].OrgStru = Tipo;

            // Copies TotalVar + 1 member slots from every member array.
            for (n = 0; n <= StruVar[l].TotalVar; n++)
            {
                StruVarGen[PuntStruVarGen].Addr[n] = StruVar[l].Addr[n];
                StruVarGen[PuntStruVarGen].BitOrg[n] = StruVar[l].BitOrg[n];
                StruVarGen[PuntStruVarGen].Code[n] = StruVar[l].Code[n];
                StruVarGen[PuntStruVarGen].Nome[n] = StruVar[l].Nome[n];
                StruVarGen[PuntStruVarGen].Tipo[n] = StruVar[l].Tipo[n];
                StruVarGen[PuntStruVarGen].TipoOrg[n] = StruVar[l].TipoOrg[n];
                StruVarGen[PuntStruVarGen].Vect[n] = StruVar[l].Vect[n];
                StruVarGen[PuntStruVarGen].Vettore[n] = StruVar[l].Vettore[n];
            }

            // setup di struttura var.
            StruVarGen[PuntStruVarGen].Lstru = StruVar[l].Lstru;
            StruVarGen[PuntStruVarGen].TotalVar = StruVar[l].TotalVar;

            // A '(' anywhere in the declaration means an array of structs; its row count is read
            // with ValEspr rather than ValueConverter.Val.
            n = BuilderUtils.InStr(0, Lt, "(");
            if (n == -1)
            {
                // struct vett semplice
                BuilderUtils.sprintf(ref Lt, "{0}({1}) AS CHAR", Nome, StruVar[l].Lstru);
                StruVarGen[PuntStruVarGen].VettStru = 1;
            }
            else
            {
                // sintassi per determinare dimensione n. di righe
                Inds = BuilderUtils.InStr(n, Lt, ")");
                BuilderUtils.strncpy(ref Fstr, Lt.Substring(n), Inds - n - 1);
                {
                    int nrighe = ValEspr(Fstr);
                    StruVarGen[PuntStruVarGen].VettStru = nrighe;
                    ar = nrighe * StruVar[l].Lstru;
                }
                BuilderUtils.sprintf(ref Lt, "{0}({1}) AS CHAR", Nome, ar);
            }
            // PuntStruVarGen advances once per instance, and DiscrSizeOf later scans these
            // entries.
            ++PuntStruVarGen;

            return Retv;
        }

        /// <summary>
        /// Looks up an exact, case-sensitive name among the first PuntDefine DefineArea entries and
        /// returns its alias. It returns an empty string when nothing matches, and the first match
        /// wins if a name appears twice.
        /// </summary>
        private void CercaDef(string Def, ref string Rets)
        {

            Rets = string.Empty;

            for (int i = 0; i < PuntDefine; i++)
            {

                if (Def == DefineArea[i].Nome)
                {
                    Rets = DefineArea[i].Alias;
                    return;
                }

            }

        }

        /// <summary>
        /// Rebuilds Lint with every define name replaced by its alias. A word ends at an operator
        /// from operator_list, a space, a comma or a control character, and that delimiter is
        /// copied after the word or its alias. Example, with a define MAXV aliased to 10: 'X AS
        /// MAXV' becomes 'X AS 10'.
        /// </summary>
        private void DiscrDefine(string Lint, ref string Rets)
        {

            int lun;
            int i;
            sbyte vir;

            string strapp = string.Empty;
            string strapp1 = string.Empty;
            string strapp2 = string.Empty;
            string strapp3 = string.Empty;

            lun = Lint.Length;
            vir = 0;

            for (i = 0; i < lun; i++)
            {

                // vir flips on each double quote and only decides whether an apostrophe starts a
                // comment, so words inside a string literal are still looked up.
                if (Lint[i] == '\"')
                {

                    if (vir != 0)
                        vir = 0;
                    else
                        vir = 1;
                }


                // From an apostrophe outside quotes, the rest of the line, apostrophe included, is
                // appended unchanged. The word collected just before it is appended without a
                // define lookup.
                if (Lint[i] == '\'' && vir == 0)
                {// e' un commento ' esco
                    strapp3 += strapp;
                    BuilderUtils.strncpy(ref strapp2, Lint.Substring(i), Lint.Length - i);
                    strapp3 += strapp2;
                    Rets = strapp3;
                    return; // exit sub
                }

                if (operator_index((Lint[i]).ToString()) > 0 || Lint[i] == ' ' || Lint[i] == ',' || Lint[i] < ' ')
                {
                    // if char =  operatore o ' '
                    // fine stringa
                    // discrimina la stringa
                    CercaDef(strapp, ref strapp1);
                    if (!string.IsNullOrEmpty(strapp1))
                    {
                        // costante def. trovata
                        BuilderUtils.sprintf(ref strapp2, "{0}{1}", strapp1, Lint[i]);
                        strapp3 += strapp2;
                    }
                    else
                    {// scarica la stringa 
                        BuilderUtils.sprintf(ref strapp2, "{0}{1}", strapp, Lint[i]);
                        strapp3 += strapp2;
                    }
                    strapp = string.Empty;
                }
                else
                {
                    // if char <> operatore o ' '
                    // continuo la stringa
                    strapp = strapp + (Lint[i]).ToString();
                }

            }
            // fine for

            CercaDef(strapp, ref strapp1);
            // The last word has no delimiter after it and is expanded on its own.
            if (!string.IsNullOrEmpty(strapp1))
            {
                strapp3 += strapp1;
            }
            else
            {
                strapp3 += strapp;
            }
            Rets = strapp3;

        }

        /// <summary>
        /// Replaces each SIZEOF(type) in Lint by the Lstru of the first StruVarGen entry whose
        /// OrgStru equals the type. It repeats until no SIZEOF remains or a name is not found, and
        /// Rets holds the text as it stood at the start of the last pass. Example with a PUNTO
        /// instance of Lstru 12: 'N = SIZEOF(PUNTO) * 2' gives 'N = 12 * 2'.
        /// </summary>
        private void DiscrSizeOf(string Lint, ref string Rets)
        {
            int lun;
            int i;
            int ActPos;
            int Num;
            int f;

            string Fstr = string.Empty;
            string upstr = string.Empty;
            string strint = string.Empty;
            string workstr = string.Empty;

            do
            {

                Rets = Lint;
                // converte in maiuscolo tutta la stringa
                upstr = Lint.ToUpper(CultureInfo.InvariantCulture);

                ActPos = BuilderUtils.InStr(0, upstr, "SIZEOF(");
                if (ActPos == -1)
                    return;

                // The ')' search starts at the SIZEOF match, so it finds the first closing bracket
                // after it.
                lun = BuilderUtils.InStr(ActPos, Lint, ")");
                if (lun == -1)
                    return;

                // estract. della stringa rappres. il tipo
                Fstr = string.Empty;
                Num = 0;
                // Copies the characters between the brackets into Fstr; trimming and case folding
                // follow the copy.
                for (i = ActPos + 6; i < lun - 1; i++)
                {
                    BuilderUtils.SetChar(ref Fstr, Num++, Lint[i]);
                }
                Fstr = Fstr.Trim();
                Fstr = Fstr.ToUpper(CultureInfo.InvariantCulture);

                // ricarica la struttura
                bool ricarica = false;
                for (i = 0; i < PuntStruVarGen; i++)
                {
                    // Only struct types that some declaration has already instantiated are known
                    // here, because StruVarGen is filled by TrovaStru.
                    if (Fstr == StruVarGen[i].OrgStru)
                    {
                        f = StruVarGen[i].Lstru;

                        BuilderUtils.strncpy(ref strint, Lint, ActPos - 1);
                        BuilderUtils.sprintf(ref workstr, "{0}", f);
                        strint += workstr;
                        upstr = Lint.Substring(lun);
                        strint += upstr;
                        Lint = strint;
                        ricarica = true;
                        break;
                    }
                }

                // An unknown type stops the loop, so that SIZEOF and any later ones stay as
                // written.
                if (!ricarica)
                    break;
            } while (true);
            // fine do while

        }
        

        private int operator_index(string operator_v)
        {
            // stabilisce se nella stringa passata ce' un operatore
            // restituisce l'indice dell' operatore
            // nessun operatore = 0

            for (int i = 1; i <= 25; i++)
            {
                // Only slots 1 to 25 are compared, which keeps 0 free as the not-found result.
                if (operator_list[i] == operator_v)
                    return i;
            }

            // operatore non trovato
            return 0;

        }

        /// <summary>
        /// While Epunt is nonzero, the line is diverted to StruEpunt and appears in neither AreaSt
        /// nor StrBox. Otherwise the bare line goes into AreaSt at PuntAreaSt, and StrBox and
        /// LastString get it with CRLF appended.
        /// </summary>
        private void InsertBox(string Strc)
        {
            // aggiunge una stringa prevista di "CRLF" alla struttura Box

            string str1 = string.Empty;

            str1 = Strc;

            if (Epunt != 0)
            {
                StruEpunt[PEpunt++] = str1;
                return; // exit sub
            }

            /*    aggiunge un elemento all' area    */
            AreaSt[PuntAreaSt] = str1;
            PuntAreaSt++;

            str1 += "\r" + "\n"; ;
            StrBox += str1;
            LastString = str1;

        }

        /// <summary>
        /// Scans AreaSt for two consecutive lines starting with 'PUSH #' followed by a line holding
        /// only +, -, * or /. For each match it calls GetRes with that position and operator code
        /// 0, 1, 2 or 3, then restarts the scan from the top. Once no match is left, StrBox is
        /// rebuilt from AreaSt through InsertBox.
        /// </summary>
        private void OttimizzaPush()
        {

            int w;
            int i;
            string SpcPush = string.Empty;

            // prosegue finche' la push e' alta
            w = 0;

            do
            {
                // Fewer than three lines cannot hold the pattern; the test sits inside the loop so
                // it is rechecked after every GetRes call.
                if (PuntAreaSt < 3)
                    break; //exit loop

                BuilderUtils.strncpy(ref SpcPush, AreaSt[w], 6);
                if (SpcPush == "PUSH #")
                {
                    // e' una push di un elemento a video
                    BuilderUtils.strncpy(ref SpcPush, AreaSt[w + 1], 6);
                    if (SpcPush == "PUSH #")
                    {

                        if (AreaSt[w + 2] == "+")
                        {
                            // Somma alta
                            GetRes(w, 0);
                            w = 0;
                            continue;
                        }

                        if (AreaSt[w + 2] == "-")
                        {
                            // sottrazione alta
                            GetRes(w, 1);
                            w = 0;
                            continue;
                        }

                        if (AreaSt[w + 2] == "*")
                        {
                            // moltiplicazione alta
                            GetRes(w, 2);
                            w = 0;
                            continue;
                        }

                        if (AreaSt[w + 2] == "/")
                        {
                            /// divisione alta
                            GetRes(w, 3);
                            w = 0;
                            continue;
                        }
                    }
                } //fine on. push alta

                // pass istruz
                ++w;
                // Stops two lines before the end, so w + 2 is only read while it is still inside
                // the area.
                if (w >= PuntAreaSt - 2)
                    break; //exit loop

            } while (true);
            //fine do while

            // ricompone la struttura

            // azzeramento della struttura

            StrBox = string.Empty;
            // PuntAreaSt is zeroed and each line is re-inserted at its own index, so AreaSt keeps
            // its content while StrBox receives it again with CRLF. This relies on Epunt being 0,
            // since otherwise InsertBox sends the lines to StruEpunt.
            w = PuntAreaSt;
            PuntAreaSt = 0;
            for (i = 0; i < w; i++)
            {
                InsertBox(AreaSt[i]);
            }
        }

        /// <summary>
        /// Splits Fstr at every comma into StruVirg[].Param and leaves the piece count in
        /// PuntStruVirg. Brackets and quotes are not tracked, and only the last piece goes through
        /// Trim. Input without commas gives one piece, so the count is at least 1.
        /// </summary>
        private void PrendiVirgole(string Fstr)
        {
            int lun;
            int i;
            string strapp = string.Empty;

            PuntStruVirg = 0;
            i = 0;

            do
            {
                lun = BuilderUtils.InStr(i, Fstr, ",");
                if (lun == -1)
                {
                    // ultima istruzione
                    strapp = Fstr.Substring(i).Trim();
                    StruVirg[PuntStruVirg].Param = strapp;
                    ++PuntStruVirg;
                    return;
                }

                BuilderUtils.strncpy(ref strapp, Fstr.Substring(i), lun - i - 1);
                StruVirg[PuntStruVirg].Param = strapp;
                PuntStruVirg++;
                i = lun;
            } while (true);

        }

        /// <summary>
        /// Writes Str to Stream101, writing each '\r' as '\n' and skipping the character after it.
        /// A final '\n' is added unless Str ends in '\r' plus one character. So 'ABC' and 'ABC\r\n'
        /// both give 'ABC\n', and an empty string gives a bare '\n'.
        /// </summary>
        private void Scrivi101(string Str)
        {// scrive su stream 

            int i;
            int Len = Str.Length;
            char[] chr = Str.ToCharArray();

            for (i = 0; i < Len; i++)
            {
                if (chr[i] == '\r')
                {
                    Stream101.Write('\n');
                    i++;
                }
                else
                {
                    Stream101.Write(chr[i]);
                }
            }

            if (Str == "")
            {
                Stream101.Write('\n');
                return;
            }

            if (Len < 2 || Str[Len - 2] != '\r')
            {
                Stream101.Write('\n');
            }
        }

        /// <summary>
        /// Writes a STRING block: the header line, then each of the first PuntAreaString entries of
        /// AreaString on its own line, then ENDS.
        /// </summary>
        private void SeletAreaString()
        {
            // scrive la \STRING

            int i;

            string Fstr = string.Empty;
            Scrivi101("STRING");
            for (i = 0; i < PuntAreaString; i++)
            {
                // Only an opening double quote is added; the entry follows unchanged.
                Fstr = "\"";
                Fstr += AreaString[i];
                Scrivi101(Fstr);
            }
            Scrivi101("ENDS");

        }

        /// <summary>
        /// Returns the index of the first exact, case-sensitive match in Istruzioni, or -1 when the
        /// word is not an instruction.
        /// </summary>
        private int CercaIstr(string Fstring)
        {// confronta una istruzione 

            for (int i = 0; i <= 71; i++)
            {// 72 istruzioni valide
                if (Istruzioni[i] == Fstring)
                {
                    return i;
                }
            }

            return -1;
        }
        
        /// <summary>
        /// Prepares one statement line and compiles it. The first string literal is saved in
        /// EsprStringa and keeps its original case while the rest is uppercased. ContrSeStru and
        /// ContrSePuntStru then handle struct references, and any temporaries they collect in
        /// StruTemp are compiled before the line itself goes to CercaPrimoOp1. A rise in TotalError
        /// during the first struct checks returns before CercaPrimoOp1 runs.
        /// </summary>
        private void CercaPrimoOp(string Fstring)
        {

            int npunt1;
            int npunt, n, w2;

            string Fstr = string.Empty;

            string tmpstr = string.Empty;


            // Only the first pair of double quotes is considered; an unmatched quote leaves
            // EsprStringa empty.
            n = BuilderUtils.InStr(0, Fstring, "\"");
            // determina se ce' una stringa
            // in tal caso mette incolonnato

            int npunt2 = 0;
            EsprStringa = string.Empty;
            if (n != -1)
            {
                npunt2 = BuilderUtils.InStr(n + 1, Fstring, "\"");
                if (npunt2 != -1)
                {
                    BuilderUtils.strncpy(ref EsprStringa, Fstring.Substring(n), npunt2 - n - 1);
                }
            }

            // conversione maiuscolo
            Fstring = Fstring.ToUpper(CultureInfo.InvariantCulture);

            if (EsprStringa != "")
            {
                npunt = 0;
                // Writes the saved literal back over the uppercased copy, character by character,
                // so string contents keep their case.
                for (n = n; n < npunt2 - 1; n++)
                {
                    BuilderUtils.SetChar(ref Fstring, n, EsprStringa[npunt++]);
                }

            }

            // Each statement starts from an empty AreaSt and no collected temporaries.
            PuntAreaSt = 0;
            SpSt = 0;
            P_StruTemp = 0;
            // identifica la parte opz.
            
            w2 = TotalError;
            PStr = false;

            // TotalError was sampled just before these two calls, so a rise means they reported an
            // error and the line is dropped.
            ContrSeStru(ref Fstring, ref tmpstr, -1);
            ContrSePuntStru(ref Fstring, ref tmpstr, -1);
            if (TotalError != w2)
                return;

            // backup area variabili...x struct puntatore/array
            if (P_StruTemp > 0)
            {
                n = 0;

                // Runs over StruTemp again, restarting near the front whenever either check
                // returns true, until a pass reaches P_StruTemp.
                do
                {
                    if (ContrSeStru(ref StruTemp[n], ref tmpstr, n))
                    {
                        n = 0;
                    }
                    if (ContrSePuntStru(ref StruTemp[n], ref tmpstr, n))
                    {
                        n = 0;
                    }
                    n++;
                    if (n >= P_StruTemp)
                        break; //exit loop
                } while (true);
                //fine do while

                //ripristino oggetto di calcolo
                n = 0;
                // Temporaries are compiled in collection order, ahead of the main statement.
                for (n = 0; n < P_StruTemp; n++)
                {
                    CercaPrimoOp1(StruTemp[n]);
                }
            }

            // When the checks set PStr, the statement is cut at its first '[0]' match before being
            // compiled.
            if (PStr)
            {
                /* determina indice per puntatori e disttance...skip etc...
                                 "&[0] */
                npunt = BuilderUtils.InStr(0, Fstring, "[0]");
                if (npunt != -1)
                {
                    Fstring = Fstring.Substring(npunt - 1);
                }
            }

            CercaPrimoOp1(Fstring);
        }

        /// <summary>
        /// Splits one statement into keyword and operands and passes them to CodeIstr. Three forms
        /// are told apart. The call form keyword(...) applies when '(' comes before any space and
        /// the text before it is in Istruzioni. Keyword operands applies when the first word is an
        /// instruction. Anything else is an assignment, name = expression, coded with instruction
        /// code 100. Errors left in StrError are handed to AddError at the end.
        /// </summary>
        private void CercaPrimoOp1(string str)
        {
            int ptepos;
            int npunt;
            int espos;
            int Istr;
            string Fs6 = string.Empty;
            string Fs7 = string.Empty;
            string Fs8 = string.Empty;

            Istr = 0;
            NoProp = 0;
            espos = 1;

            int ptrqspc;

            sbyte IstrCPROG = 0;
            string Fs2 = str;
            EliminaSp(str, ref Fs2);
            // The positions of the first space, '(' and '=' decide the form; -1 means absent.
            ptepos = BuilderUtils.InStr(0, Fs2, " ");
            ptrqspc = BuilderUtils.InStr(0, Fs2, "(");
            npunt = BuilderUtils.InStr(0, Fs2, "=");

            // Needed because a missing space is -1, which would make the next comparison fail.
            if (ptepos == -1 && ptrqspc != -1)
                IstrCPROG = 1;

            if (ptrqspc != -1 && ptrqspc < ptepos)
            {
                IstrCPROG = 1;
            }

            if (IstrCPROG != 0)
            {
                // If the word before '(' is not an instruction, the call form is dropped and the
                // line is parsed as words or an assignment.
                BuilderUtils.strncpy(ref Fs6, Fs2, ptrqspc - 1);
                Istr = CercaIstr(Fs6);
                if (Istr != -1)
                {
                    ptepos = ptrqspc;
                }
                else
                {
                    IstrCPROG = 0;
                }
            }

            // A space before '=' splits off the first word, and espos is placed at the split so
            // the assignment path can walk on to '='.
            if (ptepos != -1 && ptepos < npunt && IstrCPROG == 0)
            {
                BuilderUtils.strncpy(ref Fs6, Fs2, ptepos - 1);
                Fs7 = Fs2.Substring(ptepos);
                espos = ptepos - 1;
            }
            else
            {
                // 30000 replaces -1 so that '=' always compares as coming first; it is tested
                // again below to mean the line had no space.
                if (ptepos == -1)
                    ptepos = 30000;

                if (npunt != -1 && npunt < ptepos && IstrCPROG == 0)
                {
                    BuilderUtils.strncpy(ref Fs6, Fs2, npunt - 1);
                    espos = npunt - 1;
                }
                else if (ptepos != -1)
                {

                    if (IstrCPROG != 0)
                    {
                        Fs7 = Fs2.Substring(ptepos - 1).Trim();
                    }
                    else if (ptepos == 30000)
                    {
                        // A line with no space and no '=' is taken whole as the keyword, with no
                        // operands.
                        Fs6 = Fs2;
                        Fs7 = string.Empty;
                    }
                    else
                    {
                        BuilderUtils.strncpy(ref Fs6, Fs2, ptepos - 1);
                        Fs7 = Fs2.Substring(ptepos).Trim();
                    }
                }
            }

            if (IstrCPROG != 0)
            {
                CodeIstr(Istr, Fs7, "");
            }
            else
            {
                // A first word that is not an instruction is read as the target of an assignment.
                Istr = CercaIstr(Fs6);

                //errore sintassi
                if (Istr == -1)
                {

                    // Spaces are skipped from espos to reach '='. Example: for 'X = 5', X is not
                    // an instruction, so CodeIstr gets code 100 with X and 5. Reading past the end
                    // of Fs2 is caught and rethrown as IndexOutOfRangeException carrying Fs6.
                    try
                    {
                        // non e' una istruzione, e' una variabile
                        while (Fs2[espos] == ' ')
                            espos++;

                        if (Fs2[espos] == '=')
                        {
                            Fs7 = Fs2.Substring(espos + 1).Trim();
                            CodeIstr(100, Fs6, Fs7);
                        }
                        else
                        {
                            // errore assenza operatore di assegnamento
                            ErrorRaise(SyntaxError[25] + Fs6, NlineaReal, "", 25);
                        }

                    }// fine try
                    catch (Exception e)
                    {
                        throw new IndexOutOfRangeException("Codice : " + Fs6, e);
                    }
                }
                else
                {
                    CodeIstr(Istr, Fs7, "");
                }
            }// fine controllo near jump

            // StrError collected while coding is handed to AddError and cleared, so it does not
            // carry into the next statement.
            if (StrError == "")
                return;
            
            AddError();
            StrError = string.Empty;
            return;

        }

        /// <summary>
        /// Returns in Rets the Nreal-th line after the 'BEGIN CODE' marker of FileLst, counting
        /// from 1, passed through EliminaTabIniziali. It returns an empty string for Nreal of 0 or
        /// less, or when 'END CODE' or the end of the file comes first. The file is opened and read
        /// from its start on every call.
        /// </summary>
        private void CercaReal(int Nreal, ref string Rets)
        {

            int i;
            sbyte Ttrov;
            string tmpstr;

            if (Nreal <= 0)
            {
                Rets = "";
                return;
            }

            StreamReal = new StreamReader(FileLst);

            Ttrov = 0;

            i = 1;

            
            do
            {
                tmpstr = StreamReal.ReadLine();                
                if (tmpstr == null)
                    break;

                //fine codice lented...(exit loop)
                if (tmpstr == "END CODE")
                    break;

                // Lines are counted only after the marker has been seen; the marker line itself is
                // skipped by the continue below.
                if (Ttrov != 0)
                {

                    if (i == Nreal)
                    {// trovata linea esco
                        // The reader is closed and cleared before returning, on the found path
                        // here and on the not-found path after the loop.
                        StreamReal.Close();
                        StreamReal = null;
                        EliminaTabIniziali(tmpstr, ref Rets);
                        return;
                    }
                    ++i;

                }

                // cerco un begin driver
                if (tmpstr == "BEGIN CODE")
                {// inizio codice
                    Ttrov = 1;
                    continue;
                }

            } while (true);
            // fine do while

            StreamReal.Close();
            StreamReal = null;

            Rets = string.Empty;            

        }

        /// <summary>
        /// Declares a VCB variable with the same name, array and duplicate parsing as
        /// CercaVarStatic, but without struct or padding handling. Only Code 3 types match, and the
        /// address comes from TotalVarVCB. A ' $_EXPORT_$' marker is cut off before the type
        /// lookup. With CountTask at 2, the text after the marker is written with the name to
        /// ExpVar; above 2 it raises a warning and an error instead.
        /// </summary>
        private void CercaVarVcb(string str)
        {
            sbyte vett;
            int npunt;
            int npunt1;
            int i;
            int Inds;
            string nome = string.Empty;
            string workstr = string.Empty;
            string strapp = string.Empty;
            string strsizeof = string.Empty;

            string Estern;
            string w1 = string.Empty;
            int npos;
            string workst = string.Empty;

            DiscrDefine(str, ref w1);

            strapp = w1.ToUpper(CultureInfo.InvariantCulture).TrimEnd();

            /*    estrazione nome    */
            npunt = BuilderUtils.InStr(0, strapp, " ");
            // npunt1 keeps the first space so the AS search skips the name.
            npunt1 = npunt;

            BuilderUtils.strncpy(ref nome, strapp, npunt - 1);
            Inds = 1;
            vett = 0;

            // verifica se si tratta di un var. vettore
            npunt = BuilderUtils.InStr(0, nome, "(");
            if (npunt != -1)
            {
                Inds = BuilderUtils.InStr(0, nome, ")");
                if (Inds == -1)
                {   
                    // errore definizione di var. vettore
                    ErrorRaise(SyntaxError[1], -1, nome, 1);
                    return; // exit function
                }

                BuilderUtils.strncpy(ref workstr, nome.Substring(npunt), Inds - npunt - 1);
                Inds = ValueConverter.Val(workstr);
                nome = nome.Substring(0, npunt - 1);
                vett = 1;
            }

            // verifica se gia' dichiarata
            if (ContrDup(nome))
            {
                // var gia' dichiarata
                ErrorRaise(SyntaxError[2], -1, nome, 2);
                return; // exit function
            }

            // VERIFICA SE ESTERNA
            npos = BuilderUtils.InStr(0, strapp, " $_EXPORT_$");
            if (npos != -1)
            {// si tratta di variabile esterna
                // The export name is the trimmed text after the marker, and strapp keeps only the
                // part before it, so the marker never reaches the type name.
                Estern = strapp.Substring(npos + 11).Trim();
                strapp = strapp.Substring(0, npos).Trim();

                // CountTask values below 2 neither write nor warn.
                if (CountTask == 2)
                {
                    BuilderUtils.fprintf(ExpVar, "{0} {1}\n", nome, Estern);
                }
                if (CountTask > 2)
                {
                    WarningRaise("The Variable type EXPORT is used only in the TASK MAIN", NlineaReal, "");
                    AddError();
                }
            }

            /* ricerca dichiarazione tipo var. */
            npunt1 = BuilderUtils.InStr(npunt1, strapp, "AS");
            if (npunt1 != -1)
            {
                // appropriazione del tipo var.
                workstr = strapp.Substring(npunt1 + 2).Trim();
                for (i = 1; i <= 53; i++)
                {
                    if (TipiVar[i].Tipo == workstr && TipiVar[i].Code == 3)
                    {
                        ListVar[Nvar].Code = 3;
                        ListVar[Nvar].Nome = nome;
                        ListVar[Nvar].Tipo = (sbyte)i;
                        ListVar[Nvar].Vettore = vett;
                        ListVar[Nvar].Addr = TotalVarVCB;
                        // Example: a count of 4 of a 2-byte type reserves 8 bytes starting at the
                        // current TotalVarVCB.
                        TotalVarVCB += TipiVar[i].Nbyte * Inds;
                        ListVar[Nvar].LenTot = TipiVar[i].Nbyte * Inds;
                        ListVar[Nvar].Vect = Inds;
                        ListVar[Nvar].IsFunc = 0;
                        IncNvar();
                        return; // exit function
                    }
                } //fine for

                ErrorRaise(SyntaxError[3], -1, strapp, 3);
                return; // exit function
            }

            //errore forma dichiarazione
            ErrorRaise(SyntaxError[3], -1, strapp, 3);

        }

        /// <summary>
        /// Declares a system variable like CercaVarVcb, but on the raw uppercased line, with no
        /// define expansion and no export marker. Only Code 6 types match, and TotalVarSystem
        /// supplies the address.
        /// </summary>
        private void CercaVarSystem(string str)
        {
            sbyte vett;
            int npunt;
            int npunt1;
            int i;
            int Inds;
            string nome = string.Empty;
            string workstr = string.Empty;
            string strapp = string.Empty;
            string strsizeof = string.Empty;

            string w1 = str.ToUpper(CultureInfo.InvariantCulture).TrimEnd();

            //estrazione nome
            npunt = BuilderUtils.InStr(0, w1, " ");
            npunt1 = npunt;

            BuilderUtils.strncpy(ref nome, w1, npunt - 1);
            Inds = 1;
            vett = 0;

            // verifica se si tratta di un var. vettore
            npunt = BuilderUtils.InStr(0, nome, "(");
            if (npunt != -1)
            {
                Inds = BuilderUtils.InStr(0, nome, ")");
                if (Inds == -1)
                {   
                    // errore definizione di var. vettore
                    ErrorRaise(SyntaxError[1], -1, nome, 1);
                    return; // exit function
                }
                BuilderUtils.strncpy(ref workstr, nome.Substring(npunt), Inds - npunt - 1);
                Inds = ValueConverter.Val(workstr);
                nome = nome.Substring(0, npunt - 1);
                vett = 1;
            }

            // verifica se gia' dichiarata
            if (ContrDup(nome))
            {
                // var gia' dichiarata
                ErrorRaise(SyntaxError[2], -1, nome, 2);
                return; // exit function
            }

            // ricerca dichiarazione tipo var.
            npunt1 = BuilderUtils.InStr(npunt1, w1, "AS");
            if (npunt1 != -1)
            {
                // appropriazione del tipo var.
                workstr = w1.Substring(npunt1 + 2).Trim();
                // The trimmed text after AS must equal a TipiVar type name exactly; slot 0 is
                // never tested.
                for (i = 1; i <= 53; i++)
                {
                    if (TipiVar[i].Tipo == workstr && TipiVar[i].Code == 6)
                    {
                        ListVar[Nvar].Code = 6;
                        ListVar[Nvar].Nome = nome;
                        ListVar[Nvar].Tipo = (sbyte)i;
                        ListVar[Nvar].IsFunc = 0;
                        ListVar[Nvar].Vettore = vett;
                        ListVar[Nvar].Addr = TotalVarSystem;
                        TotalVarSystem += TipiVar[i].Nbyte * Inds;
                        ListVar[Nvar].LenTot = TipiVar[i].Nbyte * Inds;
                        ListVar[Nvar].Vect = Inds;
                        IncNvar();
                        return; // exit functione
                    }
                } //fine for

                ErrorRaise(SyntaxError[3], -1, w1, 3);
                return; // exit function
            }

            //     errore forma dichiarazione     
            ErrorRaise(SyntaxError[3], -1, w1, 3);

        }

    }// end class
}// end namespace
