/*
 * Compiles a program through fnVtbcomp, which resets the error counters and flags, normalizes the
 * system and application paths, sets the near-memory limit, runs Compila, then closes the output
 * streams and hands back the error and warning lists. Around it sit the compiler's scalar state,
 * static lookup tables shared by every instance, and numeric codes for instructions, operators,
 * memory areas and types. The helpers are used during compilation: a lookup in the AreaString
 * table, property getter and setter lookups, hex literal conversion, and two rewriters that
 * replace structure field accesses written with "." or "->" by temporary variables, queuing an
 * address assignment for each in StruTemp. ErrorRaise and WarningRaise keep only the latest report
 * in shared fields, and the rewriters call AddError right after each ErrorRaise.
 */
using System;
using System.IO;
using VTBBuilder;
using System.Collections.Generic;

namespace VTBBuilder.VtbCompNet
{
    public partial class VtbCompNet
    {
        private int UltimaNlinea;
        /// <summary>
        /// Set to true at the start of each fnVtbcomp run; while it stays true, CercaString only
        /// finds existing entries and never stores new ones.
        /// </summary>
        private bool NormalFile;
        private sbyte LastElement;
        /// <summary>
        /// Reset to 0 by fnVtbcomp and returned through its Result; a nonzero value makes fnVtbcomp
        /// return false even when the error list is empty.
        /// </summary>
        private int LastError;
        /// <summary>
        /// Counts every ErrorRaise call since fnVtbcomp last reset it.
        /// </summary>
        private int TotalError;
        /// <summary>
        /// Line of the latest error or warning; ErrorRaise and WarningRaise both overwrite it, so
        /// only the most recent report survives here.
        /// </summary>
        private int RealLine;
        /// <summary>
        /// Code passed to the most recent ErrorRaise; WarningRaise leaves it unchanged.
        /// </summary>
        private int ErrorNumber;
        /// <summary>
        /// When false, CercaVarObjGet and CercaVarObjLet report no match without scanning their
        /// tables.
        /// </summary>
        private bool EnableProperty;
        private int TotalVarSdo;
        private sbyte ErrorPresetVF;
        private sbyte ContrOggetto;
        private int AddrListVar;
        private sbyte NocontrStru;
        private int PuntAreaSt;
        private sbyte IsAddr;
        private sbyte IsArray;
        private int NjumpBit;
        private int LivelloCompila;
        private int PuntVarMain;
        private sbyte PrimaMain;
        private int AddrSaveVarMain;
        /// <summary>
        /// Number of used entries at the front of AreaString; CercaString searches only these and
        /// appends new strings at this index.
        /// </summary>
        private int PuntAreaString;
        private int Define_Ctrl;
        private sbyte FlagU;
        private int LineC;
        private sbyte NoProp;
        private sbyte VarStep;
        private int LineaStep;
        private int Nlinea;
        private int PuntInStackUnary;
        private int PuntInStackOperator;
        private int PuntInStackValue;
        private sbyte last_is_operator;
        private int TotalVar;
        private int TotalVarVSD;
        private int TotalVarVCB;
        private int TotalVarSystem;
        private int TotalVarStatic;
        private int TotalVarFar;
        private int PuntLabel;
        private sbyte NoFloat;
        private sbyte PropFloat;
        private int PuntStruVirg;
        private int PuntStruVar;
        /// <summary>
        /// Number of StruVarGen entries the rewriters search; at zero both return false at once,
        /// and ContrSePuntStru lowers it by one after each replacement it makes.
        /// </summary>
        private int PuntStruVarGen;
        private int PuntAddrStru;
        /// <summary>
        /// Number of valid entries at the start of GetVarObj scanned by CercaVarObjGet; the next
        /// field does the same for LetVarObj and CercaVarObjLet.
        /// </summary>
        private int PuntGetVarObj;
        private int PuntLetVarObj;
        private int PuntIf;
        private int PuntStack;
        private int PuntFor;
        private int PuntStackFor;
        private sbyte Sost_Define;
        private int PuntWhile;
        private int PuntStackWhile;
        private int PuntSelet;
        private int Nvar;
        private int NlineaReal;
        private int PuntStackSize;
        private int Nfunc;
        private int PuntFunz;
        private int PuntDefine;
        private int TotalScanTime;
        private bool IsPlcFile;
        private sbyte UnSoloValue;
        private sbyte Epunt;
        private int PEpunt;
        private int PuntLabelTolte;
        /// <summary>
        /// Near memory left for the program; fnVtbcomp sets it to MAX_MEM_NEAR minus the caller's
        /// MemC before compiling.
        /// </summary>
        private int MaxMemNear;
        private int TotalVarStack;
        private int TotalVarStackNeg;
        private sbyte CompFunc;
        private int SaveNvar;
        private int VarCondivise;
        /// <summary>
        /// Count of pending assignment strings in StruTemp; the rewriters append at this index or
        /// insert before it, and raise it by one per rewrite.
        /// </summary>
        private int P_StruTemp;
        private int CountTask;
        /// <summary>
        /// Suffix for the next temporary name built from TempNomeVarStru; it rises after each
        /// rewrite, so three structure accesses get three distinct temporaries, such as suffixes 0,
        /// 1 and 2 if it starts at 0.
        /// </summary>
        private int SpSt;
        /// <summary>
        /// Set by the rewriters when a field is written with empty parentheses "()", which they
        /// treat as index (0).
        /// </summary>
        private bool PStr;
        private int VersListCmd;
        private bool UseDebug;
        private int LastLineReal;
        private bool UseDelegate;
        private bool Is32Bit;
        /// <summary>
        /// Count of WarningRaise calls, reset to 0 by fnVtbcomp.
        /// </summary>
        private int Warning;
        private bool AbilitaWarningTipo;
        private int StartNearNg;
        private int EndNearNg;
        private int StartFarNg;
        private int EndFarNg;
        private int MaxNearNg;
        private bool CriptCode;
        private bool PcastFloat;

        // File I/O streams
        private StreamWriter Stream101;
        /// <summary>
        /// Closed together with Stream1, ExpFunc and ExpVar at the end of fnVtbcomp.
        /// </summary>
        private StreamWriter Stream2;
        private StreamReader Stream1;
        private StreamWriter StreamTemp;
        private StreamReader StreamTemp1;
        private StreamReader Stream133;
        private StreamWriter Stream134;
        private StreamWriter _dbg;
        /// <summary>
        /// ExpFunc and ExpVar are flushed before they are closed in fnVtbcomp, so buffered text is
        /// written out first.
        /// </summary>
        private StreamWriter ExpFunc;
        private StreamWriter ExpVar;

        public const int TIPO32BITNG35 = 1;
        public const int TIPO32BITNGM13 = 2;

        public const string VERSDLL = "4.0.0 18-04-2008";
        public const string DEF_DIR = "C:\\Lavoro VB Jalvizo\\VtbComp\\Vtbcomp\\";
        /// <summary>
        /// Bare file names with no directory part.
        /// </summary>
        public const string NAME_IFS_CALL = "ifscall.inf";
        public const string NAME_LIST_CMD = "list.cmd";
        public const string NAME_CFG_INI = "cfgdbg.ini";
        public const string NAME_IFS_CALL_WE = "ifscallwe.inf";
        public const string NAME_IFS_CALL_35 = "ifscall35.inf";
        public const string NAME_IFS_CALL_13 = "ifscall13.inf";
        public const string NAME_MEM_CFG = "mem.cfg";
        /// <summary>
        /// These tables are static, so every VtbCompNet instance in the process shares them rather
        /// than holding its own copy.
        /// </summary>
        public static VtbCompNetStruTmpVar[] ListVarTmpOld;
        public static VtbCompNetStruTmpVar[] ListVarTmp;
        public static string[] VarSeletRetOld;
        public static string[] VarSeletRet;
        public static string[] FunMat;

        public static string[] operator_list;
        public static string[] operator_property;
        public static string[] Istruzioni;
        public static string[] CvPar;
        public static string[] PPar;
        public static sbyte[] LenTipiPPar;
        public static VtbCompNetSvar1[] TipiVar;
        public static VtbCompNetStruTempi[] IstrTempi;
        public static int[,] priority_matrix;

        public static string[] SyntaxError;

        public const int MAX_AREA_ST = 1000;
        public const int MAX_LEN_VSTRINGA = 119;
        public const int MAX_LEN_STRINGA = 500;
        public const int MAX_OPERATOR_STACK = 500;
        public const int MAX_NLABEL = 5000;
        public const int MAX_LEN_LABEL = 50;
        public const int MAX_STRU_VIRG = 200;
        public const int MAX_STRU_VARS = 1000;
        public const int MAX_STRU_VAROBJ = 1000;
        public const int MAX_STRU_IF = 3000;
        public const int MAX_STRU_FOR = 3000;
        public const int MAX_STRU_WHILE = 3000;
        public const int MAX_STRU_SELET = 3000;
        public const int MAX_STRU_SVAR = 8000;
        public const int MAX_STRU_FUNC = 3000;
        public const int MAX_STRU_DEFINE = 1000;
        public const int MAX_STRU = 1000;
        public const int MAX_LABEL_TOLTE = 500;
        public const int MAX_AREA_STRING = 1000;
        public const int MAX_AREA_STRU = 50;
        public const int MAX_AREA_PSTRU = 50;
        public const int MAX_VAR_TEMP_STRU = 6;
        public const int MAX_VAR_FUNC = 4;
        public const int MAX_VAR_FUNC_MAIN = 2000;
        public const int MAX_N_FILE_TEMP = 50;
        /// <summary>
        /// Number of field slots checked per structure by ContrSeStru and ContrSePuntStru; a field
        /// name not found among these 100 slots is reported as a syntax error.
        /// </summary>
        public const int MaxVarStru = 100;
        /// <summary>
        /// All eight plain type codes share the value 1 and cannot be told apart by value; the
        /// 32-bit codes below give each type, plus a pointer type, its own value from 1 to 9.
        /// </summary>
        public const int TipoChar = 1;
        public const int TipoInt = 1;
        public const int TipoLong = 1;
        public const int TipoUChar = 1;
        public const int TipoUInt = 1;
        public const int TipoULong = 1;
        public const int TipoFloat = 1;
        public const int TipoString = 1;
        public const int TipoChar32 = 1;
        public const int TipoInt32 = 2;
        public const int TipoLong32 = 3;
        public const int TipoUChar32 = 4;
        public const int TipoUInt32 = 5;
        public const int TipoULong32 = 6;
        public const int TipoFloat32 = 7;
        public const int TipoString32 = 8;
        public const int TipoPunt32 = 9;
        /// <summary>
        /// Parameter kind codes; 8 has no name here, and the stack pointer kind stands apart at 53.
        /// </summary>
        public const int PARM_IS_CHAR = 1;
        public const int PARM_IS_UCHAR = 2;
        public const int PARM_IS_INT = 3;
        public const int PARM_IS_UINT = 4;
        public const int PARM_IS_LONG = 5;
        public const int PARM_IS_ULONG = 6;
        public const int PARM_IS_FLOAT = 7;
        public const int PARM_IS_PUNT = 9;
        public const int PARM_IS_PUNT_STACK = 53;
        /// <summary>
        /// Base for MaxMemNear: fnVtbcomp subtracts Par.MemC, so a MemC of 1024 leaves 49152 - 1024
        /// = 48128.
        /// </summary>
        public const int MAX_MEM_NEAR = 49152;
        public const int OFFSET_MEM_FAR = 266240;
        /// <summary>
        /// Arithmetic codes 0 to 3; the OP_ operator codes further down give the same four
        /// operations the values 3 to 6, so the two sets must not be mixed.
        /// </summary>
        public const int PIU = 0;
        public const int MENO = 1;
        public const int PER = 2;
        public const int DIV = 3;
        public const int PosFloat = 7;
        public const int PosFloatStackNeg = 52;
        public const int PosFloatSystem = 31;
        public const int PosFloatStatic = 45;
        public const int InputOp = 8;
        public const int OutOp = 9;
        public const int AreaVSD = 18;
        public const int LenAreaVSD = 2048;
        public const int NseletConcatenati = 5;
        // Istruzioni
        public const int ISTR_IF = 0;
        /// <summary>
        /// Instruction codes run from ISTR_IF at 0 through ISTR_UNPROT at 71 with no gaps, PROPL
        /// and PROPF taking 66 and 67; only ISTR_LET stands apart at 100. The rewriters also use
        /// some of these values as indexes into SyntaxError.
        /// </summary>
        public const int ISTR_LABEL = 1;
        public const int ISTR_RETURN = 2;
        public const int ISTR_GOSUB = 3;
        public const int ISTR_GOTO = 4;
        public const int ISTR_ELSE = 5;
        public const int ISTR_ENDIF = 6;
        public const int ISTR_INC = 7;
        public const int ISTR_DEC = 8;
        public const int ISTR_SELECT = 9;
        public const int ISTR_ENDSELECT = 10;
        public const int ISTR_CASE = 11;
        public const int ISTR_VOID = 12;
        public const int ISTR_CVCHAR = 13;
        public const int ISTR_CVUCHAR = 14;
        public const int ISTR_CVINT = 15;
        public const int ISTR_CVUINT = 16;
        public const int ISTR_CVLONG = 17;
        public const int ISTR_CVULONG = 18;
        public const int ISTR_CVFLOAT = 19;
        public const int ISTR_DIRECT_STACK = 20;
        public const int ISTR_CALL = 21;
        public const int ISTR_POP = 22;
        public const int ISTR_INITVSD = 23;
        public const int ISTR_PRINT = 24;
        public const int ISTR_DIRECT_STACK_STRING = 25;
        public const int ISTR_CVSTRING = 26;
        public const int ISTR_GESTEVENT = 27;
        public const int ISTR_PLC_LD = 28;
        public const int ISTR_PLC_LDN = 29;
        public const int ISTR_PLC_AND = 30;
        public const int ISTR_PLC_ANDN = 31;
        public const int ISTR_PLC_OR = 32;
        public const int ISTR_PLC_ORN = 33;
        public const int ISTR_PLC_OUT = 34;
        public const int ISTR_PLC_OUTN = 35;
        public const int ISTR_PLC_SET = 36;
        public const int ISTR_PLC_RES = 37;
        public const int ISTR_PLC_PUSH = 38;
        public const int ISTR_PLC_ANDS = 39;
        public const int ISTR_PLC_ORS = 40;
        public const int ISTR_PLC_TON = 41;
        public const int ISTR_PLC_TOFF = 42;
        public const int ISTR_PLC_TP = 43;
        public const int ISTR_PLC_UP = 44;
        public const int ISTR_PLC_DOWN = 45;
        public const int ISTR_PLC_CUP = 46;
        public const int ISTR_PLC_CDOWN = 47;
        public const int ISTR_PLC_CRES = 48;
        public const int ISTR_PLC_CMP = 49;
        public const int ISTR_PLC_EQ = 50;
        public const int ISTR_PLC_NE = 51;
        public const int ISTR_PLC_GT = 52;
        public const int ISTR_PLC_GE = 53;
        public const int ISTR_PLC_LT = 54;
        public const int ISTR_PLC_LE = 55;
        public const int ISTR_DIRECT_STACK_PUNT = 56;
        public const int ISTR_SWITCH_DISABLE_PROPERTY = 57;
        public const int ISTR_SWITCH_ENABLE_PROPERTY = 58;
        public const int ISTR_SCAN_TIME = 59;
        public const int ISTR_END_SCAN = 60;
        public const int ISTR_FUNCTION = 61;
        public const int ISTR_ENDFUNCTION = 62;
        public const int ISTR_DIRECT_DIM = 63;
        public const int ISTR_DIM = 64;
        public const int ISTR_STATEMENT = 65;
        public const int PROPL = 66;
        public const int PROPF = 67;
        public const int ISTR_VAR_LET_ENABLE = 68;
        public const int ISTR_CALL_DELEGATE = 69;
        public const int ISTR_PROT = 70;
        public const int ISTR_UNPROT = 71;
        public const int ISTR_LET = 100;
        // Istruzioni Comandi File
        public const int CM_FILE_COMPILE = 1;
        /// <summary>
        /// Command codes start at 1, and so do the ERROR_ codes that follow, so a value such as 2
        /// means different things in the two sets.
        /// </summary>
        public const int CM_DIRECT_COMPILE = 2;
        public const int CM_REQ_VERS = 3;
        public const int ERROR_IFS_OPEN = 1;
        public const int ERROR_CMD_OPEN = 2;
        public const int ERROR_FILE_OPEN = 3;
        public const int ERROR_FILE_VERSION = 4;
        public const int ERROR_OPTIMIZE = 5;
        /// <summary>
        /// Comparison and bit codes 0 to 7; the OP_ codes cover the same comparisons at 11 to 16,
        /// in a different order.
        /// </summary>
        public const int UGUALE = 0;
        public const int MAGGIORE = 1;
        public const int MINORE = 2;
        public const int DIVERSO = 3;
        public const int MAGGIORE_UGUALE = 4;
        public const int MINORE_UGUALE = 5;
        public const int AND_BIT = 6;
        public const int OR_BIT = 7;
        public const int DEBUG_IS_NORMAL_LINE = -1;
        public const int DEBUG_IS_RETURN_STACK = -2;
        public const int DEBUG_IS_GOSUB_LINE = -3;
        public const int DEBUG_IS_LABEL_LINE = -4;
        public const int DEBUG_IS_GOTO_LINE = -5;
        public const int DEBUG_IS_FUNCTION_LINE = -6;
        public const int DEBUG_IS_END_FUNCTION = -7;
        // Errori
        public const int NMAX_ERR = 48;
        public const int MAX_STRU_TIPI = 53;
        public const int MAX_PAR_FUNC = 20;
        /// <summary>
        /// These counts match the sequences they go with: Nistr equals ISTR_UNPROT (71), Noper
        /// equals the highest OP_ code (25), and NfunMat equals the highest MAT_ code (9).
        /// </summary>
        public const int NfunMat = 9;
        public const int Noper = 25;
        public const int Nistr = 71;
        public const int NistrTempi = 84;
        /// <summary>
        /// OP_ codes run from 3 to 25 and skip 8 to 10.
        /// </summary>
        public const int OP_PIU = 3;
        public const int OP_MENO = 4;
        public const int OP_PER = 5;
        public const int OP_DIVISO = 6;
        public const int OP_ELEVATO = 7;
        public const int OP_MAGGIORE = 11;
        public const int OP_MINORE = 12;
        public const int OP_MAGGIORE_UGUALE = 13;
        public const int OP_MINORE_UGUALE = 14;
        public const int OP_DIVERSO = 15;
        public const int OP_UGUALE = 16;
        public const int OP_OR = 17;
        public const int OP_AND = 18;
        public const int OP_OR_BIT = 19;
        public const int OP_AND_BIT = 20;
        public const int OP_NEG = 21;
        public const int OP_TILDE = 22;
        public const int OP_PERCENTO = 23;
        public const int OP_SHIFT_DX = 24;
        public const int OP_SHIFT_SX = 25;
        // Memory Type Codes
        public const int MEMORY_296 = 1;
        /// <summary>
        /// Memory area codes 1 to 9, with MEMORY_VSD_ALL_VECT apart at 24.
        /// </summary>
        public const int MEMORY_BIT = 2;
        public const int MEMORY_VCB = 3;
        public const int MEMORY_VSD = 4;
        public const int MEMORY_VETTORI = 5;
        public const int MEMORY_SYSTEM = 6;
        public const int MEMORY_SDO_CAN = 7;
        public const int MEMORY_STATIC = 8;
        public const int MEMORY_STACK = 9;
        public const int MEMORY_VSD_ALL_VECT = 24;
        // Lenght of Memory Type Codes
        public const int LEN_CHAR = 1;
        /// <summary>
        /// Byte sizes per type; a float takes 6 bytes in the plain case but 4 in each of the
        /// area-specific float sizes below.
        /// </summary>
        public const int LEN_INT = 2;
        public const int LEN_LONG = 4;
        public const int LEN_FLOAT = 6;
        public const int LEN_BIT = 1;
        public const int LEN_FLOAT_VSD = 4;
        public const int LEN_FLOAT_VCB = 4;
        public const int LEN_FLOAT_SYSTEM = 4;
        public const int LEN_FLOAT_SDO_CAN = 4;
        // Costanti per le Funzioni matematiche
        public const int MAT_SIN = 1;
        public const int MAT_COS = 2;
        public const int MAT_LOG = 3;
        public const int MAT_EXP = 4;
        public const int MAT_SQR = 5;
        public const int MAT_TAN = 6;
        public const int MAT_ATAN = 7;
        public const int MAT_ASIN = 8;
        public const int MAT_ACOS = 9;
        public const int NPPAR = 10;

        // =====================================================================
        // FUNCTION fnVtbcomp
        // =====================================================================
        public bool fnVtbcomp(ParamBuild Par, out List<VtbErrors> Errors, out List<VtbErrors> WarningT, ref int Result)
        {
            // Reset on every call so counts and flags from an earlier compile on the same instance
            // do not carry into this one.
            LastError = 0;
            TotalError = 0;
            Warning = 0;
            NormalFile = true;
            UnSoloValue = 0;
            PuntLabelTolte = 0;
            VersListCmd = 0;

            // Normalizza paths
            VTbSystemPath = BuilderUtils.NormalizzaPath(Par.VTBSystemPath);
            ApplicationPath = BuilderUtils.NormalizzaPath(Par.ApplicationPath);

            // Must be set before Compila runs on the next line. For example, a Par.MemC of 2048
            // gives 49152 - 2048 = 47104.
            MaxMemNear = MAX_MEM_NEAR - Par.MemC;
            Compila();

            // chiudo i file di out
            try
            {
                // A single try covers all six calls, so an exception from any of them skips the
                // closes after it and is discarded; the result is reported either way.
                ExpFunc.Flush();
                ExpFunc.Close();
                ExpVar.Flush();
                ExpVar.Close();
                Stream1.Close();
                Stream2.Close();
            }
            catch
            {
                // Ignore errors on cleanup
            }

            // The out parameters receive the MyErrors and MyWarnings list objects themselves,
            // since lists are reference types.
            Errors = MyErrors;
            WarningT = MyWarnings;
            Result = LastError;
            // Success needs both an empty error list and LastError equal to 0; failing either one
            // gives false.
            if ((MyErrors.Count == 0) & Result == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        // =====================================================================
        // SUBROUTINE CercaString
        // =====================================================================
        private int CercaString(string Str)
        {
            // Searches the first PuntAreaString entries of AreaString, comparing whole strings
            // with ==, which is ordinal and case-sensitive. If nothing matches, i ends equal to
            // PuntAreaString, the first free slot.
            int i;
            for (i = 0; i < (PuntAreaString); i++)
            {
                if ((AreaString[i] == Str))
                {
                    return i;
                }
            }

            // A missing string is stored only when NormalFile is false. For example, with 3
            // entries a new string goes to index 3, PuntAreaString becomes 4, and 3 is returned.
            if (!NormalFile)
            {
                AreaString[i] = Str;
                PuntAreaString++;
                return i;
            }
            else
            {
                // With NormalFile true, an unknown string gives -1 and AreaString is left
                // unchanged.
                return -1;
            }
        }

        // =====================================================================
        // SUBROUTINE CercaVarObjLet
        // =====================================================================
        private bool CercaVarObjLet(string Nome, ref string Rets, string Espr1, ref string Rets1)
        {
            int i;
            // Both outputs are cleared first, so the caller gets empty strings on every false
            // return.
            Rets = string.Empty;
            Rets1 = string.Empty;
            if (!EnableProperty)
            {
                return false;
            }

            // Only entries with Index -1 can match; the first one with an equal name wins, so
            // later duplicates are never reached.
            for (i = 0; i < (PuntLetVarObj); i++)
            {
                if ((LetVarObj[i].Nome == Nome) & LetVarObj[i].Index == -1)
                {
                    // Rets gets the entry's Fcall in both branches; a nonzero Fstringa also
                    // produces Rets1, which copies Espr1 into the property through strcpy.
                    if (LetVarObj[i].Fstringa == 0)
                    {
                        Rets = LetVarObj[i].Fcall;
                    }
                    else
                    {
                        Rets = LetVarObj[i].Fcall;
                        
                        // For example, Nome Title and Espr1 "abc" (with its quotes) give Rets1 =
                        // strcpy(Title(),"abc").
                        BuilderUtils.sprintf(ref Rets1, "strcpy({0}(),{1})", Nome, Espr1);
                    }

                    return true;
                }
            }

            return false;
        }

        // =====================================================================
        // SUBROUTINE CercaVarObjGet
        // =====================================================================
        private bool CercaVarObjGet(string Nome, ref string Rets)
        {
            int i;
            // Follows the same rule as CercaVarObjLet: Rets is cleared, the table is skipped when
            // EnableProperty is false, and the first GetVarObj entry with an equal name and Index
            // -1 supplies its Fcall text.
            Rets = string.Empty;

            if (!EnableProperty)
            {
                return false;
            }

            for (i = 0; i < (PuntGetVarObj); i++)
            {
                if ((GetVarObj[i].Nome == Nome) & GetVarObj[i].Index == -1)
                {
                    Rets = GetVarObj[i].Fcall;
                    return true;
                }
            }

            return false;
        }

        // =====================================================================
        // SUBROUTINE ContrHex
        // =====================================================================
        private bool ContrHex(string Dati, ref string Rets)
        {
            int a;
            // Rets starts as the input, so on every false return the caller gets Dati back
            // unchanged.
            Rets = Dati;
            if ((Dati.Length < 2))
            {
                return false;
            }

            // Only text that BuilderUtils.StrNcmp matches against "0X" is converted; any other
            // text returns false.
            if (BuilderUtils.StrNcmp(Dati, "0X", 0))
            {
                // Convert.ToInt32 with base 16 accepts the 0X prefix itself, so "0X1F" gives 31
                // and Rets becomes "31". Eight digits with the top bit set come back negative, so
                // "0XFFFFFFFF" gives "-1". More than eight digits throw OverflowException and
                // non-hex characters throw FormatException; neither is caught here.
                a = Convert.ToInt32(Dati, 16);
                Rets = a.ToString();
                return true;
            }
            else
            {
                return false;
            }
        }

        // =====================================================================
        // SUBROUTINE ContrSeStru
        // =====================================================================
        private bool ContrSeStru(ref string Lin, ref string Rets, int Sposta)
        {
            int p;
            int a;
            int i;
            int j;
            int n;
            bool Esiste;
            bool Esiste1;
            int ind1;
            int i2;
            string RListStru = string.Empty;
            string NomeCampo = string.Empty;
            string RPar = string.Empty;
            string RSpace = string.Empty;
            string RSpace1 = string.Empty;
            string Ret1 = string.Empty;
            string Ret2 = string.Empty;
            int LenStru;
            string Str1 = string.Empty;

            // With no structure types registered, there is nothing to rewrite.
            if (PuntStruVarGen == 0)
                return false;

            // NextPosition is where the next search for "." starts; after a rewrite it moves past
            // the inserted temporary so the same access is not found again.
            int NextPosition = 0;
            bool ContrSeStru = false;
            Rets = Lin;
            while (true)
            {
                // ScanStru takes Lin by reference, so Lin may change before each search.
                ScanStru(ref Lin, NextPosition);
                // When no dot remains, the loop ends and returns whether at least one rewrite took
                // place.
                p = BuilderUtils.InStr(NextPosition, Lin, ".");
                NextPosition = p + 1;
                if ((p == -1))
                {
                    return ContrSeStru;
                }

                BuilderUtils.strncpy(ref RListStru, Lin, p - 1);
                RListStru = RListStru.Trim();
                LenStru = 0;
                // Walks left from just before the dot to find where the operand starts. Closing
                // parentheses raise LenStru and opening ones lower it, so an operator inside an
                // index such as S(i+1) does not stop the scan. The first non-parenthesis character
                // met at level 0 sets LenStru to -1000, so from then on the first operator
                // character or space ends the operand.
                for (i = (p - 2); i >= 0; i -= 1)
                {
                    Str1 = RListStru[i].ToString();
                    if ((RListStru[i] == ' '))
                    {
                        break;
                    }

                    if ((RListStru[i] != ')' & RListStru[i] != '(') & LenStru == 0)
                        LenStru = -1000;
                    if ((RListStru[i] == ')'))
                        LenStru += 1;
                    if ((RListStru[i] == '('))
                        LenStru -= 1;
                    if ((operator_index(Str1) > 0) & LenStru < 0)
                    {
                        break;
                    }
                }

                // Rets keeps the text before the operand; RListStru becomes the operand itself,
                // which is then split at its first "(" into the structure name and its index text
                // RPar.
                BuilderUtils.strncpy(ref Rets, RListStru, i + 1);
                RListStru = RListStru.Substring(i + 1);
                RListStru = RListStru.Trim();
                a = BuilderUtils.InStr(0, RListStru, "(");
                if ((a == -1))
                    RPar = string.Empty;
                else
                {
                    RPar = RListStru.Substring(a - 1);
                    RListStru = RListStru.Substring(0, a - 1);
                    RPar = RPar.Trim();
                }

                Esiste = false;
                // Looks up the operand name among the registered structures; when none matches,
                // the loop moves on to the next dot with no rewrite.
                for (i = 0; i < PuntStruVarGen; i += 1)
                {
                    if (StruVarGen[i].NomeStru == RListStru)
                    {
                        Esiste = true;
                        break;
                    }
                }

                if (Esiste)
                {
                    LenStru = 0;
                    Str1 = string.Empty;
                    // Walks right from the dot to find where the field ends: at an operator
                    // character at parenthesis level 0, or at a ")" that closes an outer
                    // expression (level -1). In both cases except an operator that is itself ")",
                    // j steps back one so that character stays in the rest of the line.
                    for (j = p; j < Lin.Length; j += 1)
                    {
                        Str1 = Lin[j].ToString();
                        if ((Lin[j] != ' '))
                        {
                            if ((Lin[j] == '('))
                                LenStru += 1;
                            if ((Lin[j] == ')'))
                                LenStru -= 1;
                            if ((operator_index(Str1) > 0) & LenStru == 0)
                            {
                                if ((Str1[0] != ')'))
                                    j -= 1;
                                break;
                            }
                            if ((LenStru == -1))
                            {
                                j -= 1;
                                break;
                            }
                        }
                    }

                    // Ret2 holds the text after the field, which is joined back on after the
                    // temporary.
                    BuilderUtils.strncpy(ref NomeCampo, Lin.Substring(p), j - p + 1);
                    if (j == Lin.Length)
                    {
                        Ret2 = Lin.Substring(j);
                    }
                    else
                    {
                        Ret2 = Lin.Substring(j + 1);
                    }

                    if ((j - p + 1) < NomeCampo.Length)
                    {
                        NomeCampo = NomeCampo.Substring(0, j - p + 1).Trim();
                    }
                    else
                    {
                        NomeCampo = NomeCampo.Trim();
                    }

                    LenStru = NomeCampo.Length;
                    // A trailing "()" is removed before the split, then any remaining "("
                    // separates the field name from its element index RSpace.
                    if ((NomeCampo[LenStru - 1] == ')' && NomeCampo[LenStru - 2] == '('))
                        NomeCampo = NomeCampo.Substring(0, LenStru - 2);
                    a = BuilderUtils.InStr(0, NomeCampo, "(");
                    if ((a == -1))
                        RSpace = string.Empty;
                    else
                    {
                        RSpace = NomeCampo.Substring(a - 1);
                        NomeCampo = NomeCampo.Substring(0, a - 1).Trim();
                    }

                    Esiste1 = false;
                    for (n = 0; n < MaxVarStru; n += 1)
                    {
                        if (StruVarGen[i].Nome[n] == NomeCampo)
                        {
                            Esiste1 = true;
                            break;
                        }
                    }

                    // A field name that is not in the structure's slots ends the rewrite with a
                    // syntax error.
                    if (!(Esiste1))
                    {
                        ErrorRaise(SyntaxError[ISTR_CVSTRING], NlineaReal, "", ISTR_CVSTRING);
                        AddError();
                        return false;
                    }

                    // i2 is the byte size of the field's type, used to scale an element index.
                    i2 = (TipiVar[StruVarGen[i].Tipo[n]].Nbyte);
                    // The whole access in the line is replaced by element 0 of a temporary whose
                    // name is TempNomeVarStru followed by SpSt.
                    BuilderUtils.sprintf(ref Ret1, "{0}{1}[0]", TempNomeVarStru, SpSt);
                    Rets = Rets + Ret1;
                    // With a structure index, the offset is index times structure length plus
                    // field address. For example, RPar "(2)", Lstru 10 and Addr 4 give
                    // "(((2)*10)+4)", with the element index times i2 added in the second form.
                    if (RPar != "")
                    {
                        if (RSpace == "")
                        {
                            BuilderUtils.sprintf(ref Ret1, "((");
                            Ret1 = Ret1 + RPar;
                            BuilderUtils.sprintf(ref RSpace1, "{0}{1}{2}{3}{4}", "*", StruVarGen[i].Lstru, ")+", StruVarGen[i].Addr[n], ")");
                            Ret1 = Ret1 + RSpace1;
                        }
                        else
                        {
                            BuilderUtils.sprintf(ref Ret1, "((");
                            Ret1 = Ret1 + RPar;
                            BuilderUtils.sprintf(ref RSpace1, "{0}{1}{2}{3}{4}{5}{6}{7}{8}", "*", StruVarGen[i].Lstru, ")+(", RSpace, "*", i2, ")+", StruVarGen[i].Addr[n], ")");
                            Ret1 = Ret1 + RSpace1;
                        }
                    }
                    else
                    {
                        // A field written with "()" counts as element 0 and sets PStr.
                        if (RSpace == "()")
                        {
                            RSpace = "(0)";
                            PStr = true;
                        }

                        // Without a structure index, the offset is just the field address, plus
                        // index times size when one is given. For example, Addr 4, RSpace "(3)"
                        // and i2 2 give "((4)+((3)*2))".
                        if (RSpace == "")
                        {
                            BuilderUtils.sprintf(ref Ret1, "({0}{1}", StruVarGen[i].Addr[n], ")");
                        }
                        else
                        {
                            BuilderUtils.sprintf(ref Ret1, "({0}{1}{2}{3}{4}{5}{6}", "(", StruVarGen[i].Addr[n], ")+(", RSpace, "*", i2, "))");
                        }
                    }

                    // Rets becomes the line with the temporary in place of the access, and Lin is
                    // updated to match so later searches run on the rewritten text.
                    NextPosition = Rets.Length;
                    Rets = Rets + Ret2;
                    Lin = Rets;
                    BuilderUtils.sprintf(ref Ret2, "{0}{1}", TempNomeVarStru, SpSt);
                    // The temporary must already exist as a variable; if it does not, the rewrite
                    // stops with an error.
                    ind1 = ContrVar(Ret2);
                    if ((ind1 == -1))
                    {
                        ErrorRaise(SyntaxError[ISTR_PLC_OUTN], NlineaReal, "", ISTR_PLC_OUTN);
                        AddError();
                        return false;
                    }

                    // The temporary takes the field's type name, so later code treats it as that
                    // type.
                    ListVar[ind1].TipoDef = TipiVar[StruVarGen[i].Tipo[n]].Tipo;
                    // The queued assignment sets the temporary to the structure base, obtained by
                    // calling its name, plus the offset, e.g. name followed by "=S() +
                    // (((2)*10)+4)".
                    BuilderUtils.sprintf(ref Ret2, "{0}{1}={2}() + {3}", TempNomeVarStru, SpSt, RListStru, Ret1);
                    // Sposta -1 appends the assignment. Any other value inserts it at Sposta,
                    // shifting later entries up one, and then ends the loop after this single
                    // rewrite.
                    if (Sposta == -1)
                    {
                        StruTemp[P_StruTemp] = Ret2;
                        P_StruTemp += 1;
                    }
                    else
                    {
                        for (n = P_StruTemp; n > Sposta; n -= 1)
                        {
                            StruTemp[n] = StruTemp[n - 1];
                        }

                        P_StruTemp += 1;
                        StruTemp[Sposta] = Ret2;
                    }

                    SpSt += 1;
                    ContrSeStru = true;
                    if (Sposta != -1)
                        break;
                }
            }
            // Reached only through the break, so a positioned insert always reports true.
            return true;
        }

        // =====================================================================
        // SUBROUTINE ContrSePuntStru
        // =====================================================================
        private bool ContrSePuntStru(ref string Lin, ref string Rets, int Sposta)
        {
            int p;
            int p1;
            int LenStru;
            int i;
            int i1;
            int i2;
            int j;
            int n;
            bool Esiste;
            bool Esiste1;
            string RListStru = string.Empty;
            string NomeCampo = string.Empty;
            string RPar = string.Empty;
            string RSpace = string.Empty;
            string RSpace1 = string.Empty;
            string Ret1 = string.Empty;
            string Ret2 = string.Empty;
            int ind1;
            string Str1 = string.Empty;

            if (PuntStruVarGen == 0)
                return false;

            int NextPosition = 0;
            bool ContrSePuntStru = false;
            Rets = Lin;

            while (true)
            {
                // Works like ContrSeStru but on "->": the operand before it must be a declared
                // variable whose type names a structure, and the field scan starts one character
                // later to skip the two-character arrow.
                p = BuilderUtils.InStr(NextPosition, Lin, "->");
                NextPosition = p + 1;
                if ((p == -1))
                {
                    return ContrSePuntStru;
                }

                BuilderUtils.strncpy(ref RListStru, Lin, p - 1);
                RListStru = RListStru.Trim();
                LenStru = 0;
                // Uses the same leftward operand scan as ContrSeStru, with the same -1000 marker
                // for text outside parentheses.
                for (p1 = p - 2; p1 >= 0; p1 -= 1)
                {
                    Str1 = RListStru[p1].ToString();
                    if ((RListStru[p1] == ' '))
                    {
                        break;
                    }

                    if ((RListStru[p1] != ')' & RListStru[p1] != '(') & LenStru == 0)
                        LenStru = -1000;
                    if ((RListStru[p1] == ')'))
                        LenStru += 1;
                    if ((RListStru[p1] == '('))
                        LenStru -= 1;
                    if ((operator_index(Str1) > 0) & LenStru < 0)
                    {
                        break;
                    }
                }

                BuilderUtils.strncpy(ref Rets, RListStru, p1 + 1);
                RListStru = RListStru.Substring(p1 + 1).Trim();
                i = BuilderUtils.InStr(0, RListStru, "(");
                if ((i == -1))
                    RPar = string.Empty;
                else
                {
                    RPar = RListStru.Substring(i - 1).Trim();
                    RListStru = RListStru.Substring(0, i - 1);
                }

                // An undeclared pointer variable ends the rewrite with an error.
                i2 = ContrVar(RListStru);
                if ((i2 == -1))
                {
                    ErrorRaise(SyntaxError[ISTR_PLC_LD], NlineaReal, "", ISTR_PLC_LD);
                    AddError();
                    return false;
                }

                BuilderUtils.sprintf(ref Ret1, "{0} AS {1}", RListStru, ListVar[i2].TipoDef);
                // TrovaStru is given the variable's declared type and an "name AS type" text; a
                // zero result means the structure is unknown and is reported as an error.
                Esiste = (TrovaStru(ListVar[i2].TipoDef, ref Ret1, RListStru)) != 0;
                if (!(Esiste))
                {
                    ErrorRaise(SyntaxError[ISTR_PLC_LD], NlineaReal, RListStru, ISTR_PLC_LD);
                    AddError();
                    return false;
                }

                Esiste = false;
                // The search then needs a StruVarGen entry named after the variable itself;
                // without one, the loop moves on to the next arrow with no rewrite.
                for (i = 0; i < PuntStruVarGen; i += 1)
                {
                    if (StruVarGen[i].NomeStru == RListStru)
                    {
                        Esiste = true;
                        break;
                    }
                }

                if (Esiste)
                {
                    LenStru = 0;
                    Str1 = string.Empty;
                    for (j = p + 1; j < Lin.Length; j += 1)
                    {
                        Str1 = Lin[j].ToString();
                        if ((Lin[j] != ' '))
                        {
                            if ((Lin[j] == '('))
                                LenStru += 1;
                            if ((Lin[j] == ')'))
                                LenStru -= 1;
                            if ((operator_index(Str1) > 0) & LenStru == 0)
                            {
                                if ((Str1[0] != ')'))
                                    j -= 1;
                                break;
                            }
                            if ((LenStru == -1))
                            {
                                j -= 1;
                                break;
                            }
                        }
                    }

                    // The field text starts after the arrow, so its length is j - p rather than j
                    // - p + 1 as in ContrSeStru.
                    BuilderUtils.strncpy(ref NomeCampo, Lin.Substring(p + 1), j - p);
                    if (j == Lin.Length)
                    {
                        Ret2 = Lin.Substring(j);
                    }
                    else
                    {
                        Ret2 = Lin.Substring(j + 1);
                    }

                    NomeCampo = NomeCampo.Trim();
                    LenStru = NomeCampo.Length;
                    if ((NomeCampo[LenStru - 1] == ')' && NomeCampo[LenStru - 2] == '('))
                        NomeCampo = NomeCampo.Substring(0, LenStru - 2);
                    n = BuilderUtils.InStr(0, NomeCampo, "(");
                    if ((n == -1))
                        RSpace = string.Empty;
                    else
                    {
                        RSpace = NomeCampo.Substring(n - 1).Trim();
                        NomeCampo = NomeCampo.Substring(0, n - 1);
                    }

                    Esiste1 = false;
                    for (p1 = 0; p1 < MaxVarStru; p1 += 1)
                    {
                        if (StruVarGen[i].Nome[p1] == NomeCampo)
                        {
                            Esiste1 = true;
                            break;
                        }
                    }

                    if (!(Esiste1))
                    {
                        ErrorRaise(SyntaxError[ISTR_CVSTRING], NlineaReal, "", ISTR_CVSTRING);
                        AddError();
                        return false;
                    }

                    i1 = (TipiVar[StruVarGen[i].Tipo[p1]].Nbyte);
                    BuilderUtils.sprintf(ref Ret1, "{0}{1}[0]", TempNomeVarStru, SpSt);
                    Rets = Rets + Ret1;
                    if (RPar != "")
                    {
                        if (RSpace == "")
                        {
                            BuilderUtils.sprintf(ref Ret1, "((");
                            Ret1 = Ret1 + RPar;
                            BuilderUtils.sprintf(ref RSpace1, "{0}{1}{2}{3}{4}", "*", StruVarGen[i].Lstru, ")+", StruVarGen[i].Addr[p1], ")");
                            Ret1 = Ret1 + RSpace1;
                        }
                        else
                        {
                            BuilderUtils.sprintf(ref Ret1, "((");
                            Ret1 = Ret1 + RPar;
                            BuilderUtils.sprintf(ref RSpace1, "{0}{1}{2}{3}{4}{5}{6}{7}{8}", "*", StruVarGen[i].Lstru, ")+(", RSpace, "*", i1, ")+", StruVarGen[i].Addr[p1], ")");
                            Ret1 = Ret1 + RSpace1;
                        }
                    }
                    else
                    {
                        if (RSpace == "()")
                        {
                            RSpace = "(0)";
                            PStr = true;
                        }

                        if (RSpace == "")
                        {
                            BuilderUtils.sprintf(ref Ret1, "({0}{1}", StruVarGen[i].Addr[p1], ")");
                        }
                        else
                        {
                            BuilderUtils.sprintf(ref Ret1, "({0}{1}{2}{3}{4}{5}{6}", "(", StruVarGen[i].Addr[p1], ")+(", RSpace, "*", i1, "))");
                        }
                    }

                    NextPosition = Rets.Length;
                    Rets = Rets + Ret2;
                    Lin = Rets;
                    BuilderUtils.sprintf(ref Ret2, "{0}{1}", TempNomeVarStru, SpSt);
                    ind1 = ContrVar(Ret2);
                    if ((ind1 == -1))
                    {
                        ErrorRaise(SyntaxError[ISTR_PLC_OUTN], NlineaReal, "", ISTR_PLC_OUTN);
                        AddError();
                        return false;
                    }

                    ListVar[ind1].TipoDef = TipiVar[StruVarGen[i].Tipo[p1]].Tipo;
                    // The base here is the pointer variable's value, with no call parentheses,
                    // e.g. name followed by "=P + ((4))".
                    BuilderUtils.sprintf(ref Ret2, "{0}{1}={2} + {3}", TempNomeVarStru, SpSt, RListStru, Ret1);
                    if (Sposta == -1)
                    {
                        StruTemp[P_StruTemp] = Ret2;
                        P_StruTemp += 1;
                    }
                    else
                    {
                        for (p1 = P_StruTemp; p1 > Sposta; p1 -= 1)
                        {
                            StruTemp[p1] = StruTemp[p1 - 1];
                        }

                        P_StruTemp += 1;
                        StruTemp[Sposta] = Ret2;
                    }

                    SpSt += 1;
                    ContrSePuntStru = true;
                    // Each rewrite drops the last StruVarGen entry from the range the rewriters
                    // search.
                    PuntStruVarGen -= 1;
                    if (Sposta != -1)
                        break;
                }
            }

            return true;
        }

        // =====================================================================
        // SUBROUTINE Errori
        // =====================================================================
        private void ErrorRaise(string Err, int Nlinea, string Add_Info, int Error_Number)
        {
            // Keeps only the latest error in shared fields and raises TotalError; it does not add
            // to the error list, so the rewriters call AddError right after it.
            StrError = Err;
            TotalError++;
            RealLine = Nlinea;
            AddInfo = Add_Info;
            ErrorNumber = Error_Number;
        }

        // =====================================================================
        // SUBROUTINE Errori
        // =====================================================================
        private void WarningRaise(string Err, int Nlinea, string Add_Info)
        {
            // Like ErrorRaise, but it counts into Warning and stores no error number; RealLine and
            // AddInfo are shared with ErrorRaise, so a warning overwrites the location of an
            // earlier error.
            StrWarning = Err;
            Warning += 1;
            RealLine = Nlinea;
            AddInfo = Add_Info;
        }
    }
}
