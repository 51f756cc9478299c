/*
 * Holds the state of one compiler run (counters, stream handles, shared static tables and numeric
 * codes) together with the entry point fnVtbcomp and helpers that rewrite source text. fnVtbcomp
 * takes the build settings from a PxBuildFileManager, resets its error counters, normalizes the
 * system and application paths and derives the near-memory limit. It then runs Compila, closes the
 * export and work streams, and hands back the collected errors and warnings. CercaString,
 * CercaVarObjLet, CercaVarObjGet and ContrHex are lookups or literal conversions over the class's
 * shared arrays, gated by NormalFile and EnableProperty. ContrSeStru rewrites structure member
 * accesses in a line into temporary variables, queues the matching assignments in StruTemp and
 * advances SpSt and P_StruTemp, while ResetStreams closes and clears the stream fields it lists.
 */
using System;
using System.IO;

namespace EvvaTo.Compilers.VTB
{
    /// <summary>
    /// PxBuild embeds a compiler VTBFE version 4.0.0
    /// </summary>
    public partial class VtbCompNet
    {
        #region Private variables

        /// <summary>
        /// Build settings given to fnVtbcomp; its SystemPath, ApplicationPath and MemC are read
        /// there before Compila runs.
        /// </summary>
        private PxBuildFileManager _cfgFile;
        private int UltimaNlinea;
        /// <summary>
        /// Reset to true by fnVtbcomp. CercaString appends an unknown string to AreaString only
        /// while this is false; while it is true, an unknown string yields -1 instead.
        /// </summary>
        private bool NormalFile;
        private sbyte LastElement;
        /// <summary>
        /// Reset to 0 at each fnVtbcomp call and handed back through its Result parameter; a
        /// nonzero value makes fnVtbcomp return false even when MyErrors is empty.
        /// </summary>
        private int LastError; 	/* Gestione dell' ultimo errore riscontrato 	*/
        /// <summary>
        /// Reset to 0 by fnVtbcomp before compiling.
        /// </summary>
        private int TotalError; /* Gestione totale degli errori riscontrati 	*/
        private int RealLine; /* Numero di linea effettivo (con le definizioni	*/
        private int ErrorNumber;
        /// <summary>
        /// Gate for the property lookups: while false, CercaVarObjLet and CercaVarObjGet return
        /// false at once, without scanning and with their outputs left empty.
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
        /// Count of used slots in AreaString. CercaString searches indices 0 to PuntAreaString-1
        /// and, when it adds a string, stores it at index PuntAreaString before incrementing this.
        /// </summary>
        private int PuntAreaString;
        private int Define_Ctrl;
        private sbyte FlagU; /* 0=signed 1=unsigned */
        private int LineC;
        private sbyte NoProp; /* viene settato a 1 se non ci sono var float...	*/
        private sbyte VarStep; /* viene settato a 1 se si passa da una linea all'altra */
        private int LineaStep; /* memorizza il numero logico di riga...		*/
        private int Nlinea;
        private int PuntInStackUnary; 	/* Puntatore attuale dello stack NEGATIVO */
        private int PuntInStackOperator; 	/* Puntatore attuale dello stack dell'OPERATORE 	*/
        private int PuntInStackValue; 	/* Puntatore attuale dello stack NEGATIVO 	*/
        private sbyte last_is_operator;
        private int TotalVar;
        private int TotalVarVSD;
        private int TotalVarVCB;
        private int TotalVarSystem;
        private int TotalVarStatic;
        private int TotalVarFar;
        private int PuntLabel; 	/* 28/09/2000 per l'aggiornamento del bytebuffer */
        private sbyte NoFloat; /*allo start si considerano viste virgole 	*/
        /* la variabile flag viene sempre decrementata e mai incrementata ... */
        private sbyte PropFloat; /* viene settato a 1 se c'è almeno una var float...	*/
        private int PuntStruVirg;
        private int PuntStruVar;
        /// <summary>
        /// Number of structure entries in StruVarGen; ContrSeStru searches only that many and
        /// returns false at once when it is 0.
        /// </summary>
        private int PuntStruVarGen;
        private int PuntAddrStru;
        /// <summary>
        /// Number of valid entries in GetVarObj scanned by CercaVarObjGet.
        /// </summary>
        private int PuntGetVarObj;
        /// <summary>
        /// Number of valid entries in LetVarObj scanned by CercaVarObjLet.
        /// </summary>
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
        private int NlineaReal; /* Numero di linea effettivo (senza le definizioni) */
        private int PuntStackSize;
        private int Nfunc;
        private int PuntFunz;
        private int PuntDefine;
        private int TotalScanTime;
        private bool IsPlcFile;
        private sbyte UnSoloValue;
        private sbyte Epunt; /* 0 se non ci sono variabili puntamento 1 se ci sono!!*/
        private int PEpunt;
        private int PuntLabelTolte; 	/* 07/12/2000 per l'aggiornamento del bytebuffer */
        /// <summary>
        /// Set by fnVtbcomp to MAX_MEM_NEAR minus the configured MemC; with MemC 1024 this is 49152
        /// - 1024 = 48128.
        /// </summary>
        private int MaxMemNear;
        private int TotalVarStack;
        private int TotalVarStackNeg;
        private sbyte CompFunc;
        private int SaveNvar;
        private int VarCondivise;
        /// <summary>
        /// Count of queued lines in StruTemp. ContrSeStru appends at this index, or inserts at a
        /// given position by shifting later entries up one, and increments it either way.
        /// </summary>
        private int P_StruTemp;
        private int CountTask;
        /// <summary>
        /// ContrSeStru appends this number to TempNomeVarStru to name each temporary and increments
        /// it after every rewrite, so with SpSt 2 the temporary is TempNomeVarStru followed by 2
        /// and the next one uses 3.
        /// </summary>
        private int SpSt; /* PUNTATORE ATTUALE ALLO STACK DELLE STRUTTURE */
        /// <summary>
        /// Set to true by ContrSeStru when a member is indexed with empty parentheses, which it
        /// rewrites as index 0.
        /// </summary>
        private bool PStr; /* SE TRUE NEL DELIMITATORE VIENE SCRITTO (0)	*/
        private int VersListCmd;
        private bool UseDebug;
        private int LastLineReal;
        private bool UseDelegate;
        private bool Is32Bit;
        /// <summary>
        /// Warning count, reset to 0 by fnVtbcomp before compiling.
        /// </summary>
        private int Warning;
        private bool AbilitaWarningTipo;
        private int StartNearNg;
        private int EndNearNg;
        private int StartFarNg;
        private int EndFarNg;
        private int MaxNearNg;

        private bool CriptCode = false;
        private bool PcastFloat = false;

        #endregion

        #region Private streams

        private StreamWriter Stream101;
        private StreamWriter Stream2;  /* File di appoggio 			*/
        /// <summary>
        /// Closed by fnVtbcomp after the two export writers, and by ResetStreams if still set.
        /// </summary>
        private StreamReader Stream1;  /* File di input			*/
        private StreamWriter StreamTemp;
        private StreamReader StreamTemp1;
        private StreamReader Stream133; /* ifscall.inf			*/
        private StreamWriter Stream134; /* list.cmd			*/
        private StreamWriter StreamCreaDbg;
        private StreamWriter _dbg; /* DAL 08/06/2007 */
        /// <summary>
        /// Export writer that fnVtbcomp flushes, closes and nulls right after Compila; ExpVar below
        /// is handled the same way, immediately after it.
        /// </summary>
        private StreamWriter ExpFunc;
        private StreamWriter ExpVar;
        private StreamReader StreamReal;

        #endregion

        #region Public variables

        /// <summary>
        /// Static tables are shared by every instance of the class, so contents set through one
        /// compiler object are seen by all of them.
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
        /// <summary>
        /// Per-type table indexed by a structure member's Tipo; ContrSeStru reads Nbyte as the
        /// element size of indexed members and Tipo as the declared type given to the temporary.
        /// </summary>
        public static VtbCompNetSvar1[] TipiVar;
        public static VtbCompNetStruTempi[] IstrTempi;
        public static int[,] priority_matrix;
        /// <summary>
        /// Message table indexed by instruction codes; ContrSeStru reports its two failures through
        /// the ISTR_CVSTRING and ISTR_PLC_OUTN entries.
        /// </summary>
        public static string[] SyntaxError;

        public const int MAX_AREA_ST = 1000;
        public const int MAX_LEN_VSTRINGA = 119;
        public const int MAX_LEN_STRINGA = 500;
        public const int MAX_OPERATOR_STACK = 500;
        public const int MAX_NLABEL = 6000;
        public const int MAX_LEN_LABEL = 50;/* NUMERO MASSIMO CARATTERI DI UNA LABEL	*/
        public const int MAX_STRU_VIRG = 200;
        public const int MAX_STRU_VARS = 1000;
        public const int MAX_STRU_VAROBJ = 1000;
        public const int MAX_STRU_IF = 6000;
        public const int MAX_STRU_FOR = 6000;
        public const int MAX_STRU_WHILE = 6000;
        public const int MAX_STRU_SELET = 6000;
        public const int MAX_STRU_SVAR = 8000;/* DAL 10/01/07 ERA 2500...*/
        public const int MAX_STRU_FUNC = 3000;/* DAL 10/01/07 ERA 220 ....*/
        public const int MAX_STRU_DEFINE = 1000;
        public const int MAX_STRU = 1000;
        public const int MAX_LABEL_TOLTE = 500;/* 31/01/2001 per l'aggiornamento del ByteBuffer*/
        public const int MAX_AREA_STRING = 1000;
        public const int MAX_AREA_STRU = 50;
        public const int MAX_AREA_PSTRU = 50;
        public const int MAX_VAR_TEMP_STRU = 6;
        public const int MAX_VAR_FUNC = 4;
        public const int MAX_VAR_FUNC_MAIN = 2000;/* DAL 10/01/2007 ERANO 200...*/
        public const int MAX_N_FILE_TEMP = 50;
        /// <summary>
        /// Member slots per structure; ContrSeStru compares a member name against all MaxVarStru
        /// entries of StruVarGen[p].Nome.
        /// </summary>
        public const int MaxVarStru = 100;
        public const int TipoChar = 1;
        public const int TipoInt = 1; /* DAL 15/07/02 NELLA 277 PER IL COSTRUTTORE */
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
        public const int PARM_IS_CHAR = 1;
        public const int PARM_IS_UCHAR = 2;
        public const int PARM_IS_INT = 3;
        public const int PARM_IS_UINT = 4;
        public const int PARM_IS_LONG = 5;
        public const int PARM_IS_ULONG = 6;
        public const int PARM_IS_FLOAT = 7;
        public const int PARM_IS_PUNT = 9;
        public const int PARM_IS_PUNT_STACK = 53;

        public const int MAX_MEM_NEAR = 49152;
        public const int OFFSET_MEM_FAR = 266240;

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
        /* numero massimo di select concatenate .. es: select-->select-->endselect-->endselect */
        public const int ISTR_IF = 0;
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
        public const int ISTR_DIRECT_STACK_STRING=25; /* 09/01/2001 */
        public const int ISTR_CVSTRING					= 26; /* 20/02/2001 */
        public const int ISTR_GESTEVENT				= 27;
        /* ISTRUZIONI DI PLC CON CONTATTI - ATTENZIONE CONTROLLARE "CONTRISTRPLC()" E MAX_ISTR_PLC*/
        public const int ISTR_PLC_LD					=28; /* LD */
        public const int ISTR_PLC_LDN					=29; /* LD NOT */
        public const int ISTR_PLC_AND					=30; /* AND */
        public const int ISTR_PLC_ANDN					=31; /* AND NOT */
        public const int ISTR_PLC_OR					=32; /* OR */
        public const int ISTR_PLC_ORN					=33; /* OR NOT */
        public const int ISTR_PLC_OUT					=34; /* OUT */
        public const int ISTR_PLC_OUTN					=35; /* OUT NOT */
        public const int ISTR_PLC_SET					=36; /* SET */
        public const int ISTR_PLC_RES					=37; /* RES */
        /* ISTRUZIONI DI COMPARE A CONTATTI SEMPLICI  PLC*/
        public const int ISTR_PLC_PUSH				=38; /* inserimento di due int (put in operator) */
        public const int ISTR_PLC_ANDS				=39; /* and con la test_bit di come input */
        public const int ISTR_PLC_ORS					=40; /* and con la test_bit di come input */
        /* ISTRUZIONI DI PLC A FUNZIONE*/
        public const int ISTR_PLC_TON					=41; /* ritardo alla eccitazione a textint ritardo */
        public const int ISTR_PLC_TOFF				=42; /* ritardo alla diseccitazione . */
        public const int ISTR_PLC_TP					=43; /* impulso */
        public const int ISTR_PLC_UP					=44; /* contatore in UP*/
        public const int ISTR_PLC_DOWN				=45; /* contatore in DOWN*/
        public const int ISTR_PLC_CUP					=46; /* contatore in UP*/
        public const int ISTR_PLC_CDOWN				=47; /* contatore in DOWN*/
        public const int ISTR_PLC_CRES					=48; /* resetta contatore */
        /* DAL 18/01/2001 */
        public const int ISTR_PLC_CMP					=49;
        public const int ISTR_PLC_EQ					=50;
        public const int ISTR_PLC_NE					=51;
        public const int ISTR_PLC_GT					=52;
        public const int ISTR_PLC_GE					=53;
        public const int ISTR_PLC_LT					=54;
        public const int ISTR_PLC_LE					=55;
        public const int ISTR_DIRECT_STACK_PUNT		= 56; /* 18/01/2001 */
        public const int ISTR_SWITCH_DISABLE_PROPERTY = 57; /* 31/01/2001 */
        public const int ISTR_SWITCH_ENABLE_PROPERTY	= 58; /* 31/01/2001 */
        public const int ISTR_SCAN_TIME               = 59; /* 10/06/2001 */
        public const int ISTR_END_SCAN                		=60; /* 10/06/2001 */
        public const int ISTR_FUNCTION                		=61; /* 21/09/2001 */
        public const int ISTR_ENDFUNCTION             =62; /* 21/09/2001 */
        public const int ISTR_DIRECT_DIM              =63; /* 25/09/2001 */
        public const int ISTR_DIM                     =64; /* 25/09/2001 */
        public const int ISTR_STATEMENT						=65; /* 06/02/2002 */
        public const int PROPL = 66; /* 07/02/2002 */
        public const int PROPF = 67; /* 07/02/2002 */
        public const int ISTR_VAR_LET_ENABLE        =68;/* DAL 23/12/02 PER IL COSTRUTTORE VALUTAZIONE STACK */
        public const int ISTR_CALL_DELEGATE					= 69;/* DAL 22/09/04 PER LE FUNZIONI ESTERNE CON PUNTATORI*/
        public const int ISTR_PROT 							= 70;/* DAL 10/11/04 PER IL SUPPORTO COMPILATORE LINUX*/
        public const int ISTR_UNPROT 						= 71;/* DAL 10/11/04 PER IL SUPPORTO COMPILATORE LINUX*/
        public const int ISTR_LET 							= 100;/* 23/12/02 PER IL COSTRUTTORE VALUTAZIONE STACK */

        public const int CM_FILE_COMPILE = 1; /* opcode mandato al compilatore da vtbedit/vtbcomp */
        public const int CM_DIRECT_COMPILE = 2; /* opcode mandato al compilatore da vtbedit/vtbcomp */
        public const int CM_REQ_VERS = 3; /* opcode mandato al compilatore da vtbedit/vtbcomp */

        public const int ERROR_IFS_OPEN = 1;
        public const int ERROR_CMD_OPEN = 2;
        public const int ERROR_FILE_OPEN = 3;
        public const int ERROR_FILE_VERSION = 4;
        public const int ERROR_OPTIMIZE = 5;
        public const int UGUALE = 0;
        public const int MAGGIORE = 1;
        public const int MINORE = 2;
        public const int DIVERSO = 3;
        public const int MAGGIORE_UGUALE = 4;
        public const int MINORE_UGUALE = 5;
        public const int AND_BIT = 6;
        public const int OR_BIT = 7;

        /**************************************************************************	*/
        /* Costanti di debug															*/
        /**************************************************************************	*/
        public const int DEBUG_IS_NORMAL_LINE   = -1; /* 08/06/2007 */
        public const int DEBUG_IS_RETURN_STACK  = -2;
        public const int DEBUG_IS_GOSUB_LINE    = -3;
        public const int DEBUG_IS_LABEL_LINE    = -4;
        public const int DEBUG_IS_GOTO_LINE    = -5;
        public const int DEBUG_IS_FUNCTION_LINE = -6;
        public const int DEBUG_IS_END_FUNCTION  = -7;

        /**************************************************************************	*/
        /* Costanti errori di compilazione												*/
        /**************************************************************************	*/
        public const int NMAX_ERR			= 48;
        public const int MAX_STRU_TIPI	= 53;
        public const int MAX_PAR_FUNC		= 20;
        public const int NfunMat			= 9;  /* DAL 27/07/01 C'ERA 5 */
        public const int Noper				= 25; /* DAL 16/06/01 aggiunto "~" - C'ERA 23*/
        public const int Nistr				= 71;
        public const int NistrTempi		= 84;
        /* NistrTempi DEVE SEMPRE PARTIRE DA 100 */

        public const int OP_PIU = PIU + 3;
        /// <summary>
        /// The OP_ codes for the four arithmetic operators are PIU to DIV shifted by 3, so OP_PIU
        /// is 3, OP_MENO 4, OP_PER 5 and OP_DIVISO 6.
        /// </summary>
        public const int OP_MENO = MENO + 3;
        public const int OP_PER = PER + 3;
        public const int OP_DIVISO = DIV + 3;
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
        public const int OP_TILDE = 22; /* DAL 16/06/01 COMPLEMENTO A 1 */
        public const int OP_PERCENTO = 23;
        public const int OP_SHIFT_DX = 24;
        public const int OP_SHIFT_SX = 25;
        public const int MEMORY_296 = 1;
        public const int MEMORY_BIT = 2;
        public const int MEMORY_VCB = 3;
        public const int MEMORY_VSD = 4;
        public const int MEMORY_VETTORI = 5;
        public const int MEMORY_SYSTEM = 6;
        public const int MEMORY_SDO_CAN = 7;
        public const int MEMORY_STATIC = 8;
        public const int MEMORY_STACK = 9;
        public const int MEMORY_VSD_ALL_VECT = 24; /* 09/01/2001 */

        public const int LEN_CHAR = 1;
        public const int LEN_INT = 2;
        public const int LEN_LONG = 4;
        public const int LEN_FLOAT = 6;
        public const int LEN_BIT = 1;
        public const int LEN_FLOAT_VSD = 4;
        public const int LEN_FLOAT_VCB = 4;
        public const int LEN_FLOAT_SYSTEM = 4;
        public const int LEN_FLOAT_SDO_CAN = 4;

        public const int MAT_SIN = 1;
        public const int MAT_COS = 2;
        public const int MAT_LOG = 3; /* 20/10/2000 nuova funzione logaritmo */
        public const int MAT_EXP = 4; /* 22/08/2000 nuova funzione exp */
        public const int MAT_SQR = 5;
        public const int MAT_TAN = 6;
        public const int MAT_ATAN = 7;
        public const int MAT_ASIN = 8;
        public const int MAT_ACOS = 9;
        public const int NPPAR = 10; /* 22/08/2000 */
        public const string VERSDLL						= "4.0.0 18-04-2008";
        public const string DEF_DIR						= "C:\\Lavoro VB Dario\\VtbComp\\Vtbcomp\\";
        public const int TIPO32BITNG35				= 1;
        public const int TIPO32BITNGM13				= 2;
        public const string NAME_IFS_CALL	= "ifscall.inf";
        public const string NAME_LIST_CMD	= "list.cmd";
        public const string NAME_CFG_INI	= "cfgdbg.ini";
        public const string NAME_IFS_CALL_WE = "ifscallwe.inf";
        public const string NAME_IFS_CALL_35 = "ifscall35.inf";
        public const string NAME_IFS_CALL_13 = "ifscall13.inf";
        public const string NAME_MEM_CFG = "mem.cfg";

        #endregion

        /// <summary>
        /// Closes each listed stream field that is not null and sets it to null, so a second call
        /// finds nothing left to close; fields already null are skipped.
        /// </summary>
        public void ResetStreams()
        {

            if (Stream1 != null)
            {
                Stream1.Close();
                Stream1 = null;
            }

            if (Stream2 != null)
            {
                Stream2.Close();
                Stream2 = null;
            }

            if (StreamTemp != null)
            {
                StreamTemp.Close();
                StreamTemp = null;
            }

            if (StreamTemp1 != null)
            {
                StreamTemp1.Close();
                StreamTemp1 = null;
            }

            if (Stream133 != null)
            {
                Stream133.Close();
                Stream133 = null;
            }

            if (Stream134 != null)
            {
                Stream134.Close();
                Stream134 = null;
            }

            if (_dbg != null)
            {
                _dbg.Close();
                _dbg = null;
            }

            if (ExpFunc != null)
            {
                ExpFunc.Close();
                ExpFunc = null;

            }

            if (ExpVar != null)
            {
                ExpVar.Close();
                ExpVar = null;
            }

            if (StreamCreaDbg != null)
            {
                StreamCreaDbg.Close();
                StreamCreaDbg = null;
            }

            if (StreamReal != null)
            {
                StreamReal.Close();
                StreamReal = null;
            }
        }

        /// <summary>
        /// Entry point for one compilation. A null verb leaves any earlier _verb in place. The
        /// counters and flags below are reset before Compila, so a reused instance starts over for
        /// these fields. Result always receives LastError, and the method returns true only when
        /// MyErrors is empty and LastError is 0.
        /// </summary>
        public bool fnVtbcomp(PxBuildFileManager Par, IPxVerbose verb, out PxBuildErrorList Errors, out PxBuildErrorList WarningT, ref int Result)
        {
            if (verb != null)
            {
                _verb = verb;
            }
            _cfgFile = Par;

            LastError = 0;
            TotalError = 0;
            Warning = 0;
            NormalFile = true;
            UnSoloValue = 0;
            PuntLabelTolte = 0;
            VersListCmd = 0;
            // Both paths go through BuilderUtils.NormalizzaPath before Compila runs.
            VTbSystemPath = EvvaTo.Utility.BuilderUtils.NormalizzaPath(_cfgFile.SystemPath);
            ApplicationPath = EvvaTo.Utility.BuilderUtils.NormalizzaPath(_cfgFile.ApplicationPath);
            MaxMemNear = MAX_MEM_NEAR - _cfgFile.MemC;

            // Everything after this reads the results Compila left in the shared fields and
            // streams.
            Compila();

            /*--- 06-10-2005 PER RIGESTIRE GLI EXPORTS---*/
            try
            {
                // Streams are closed in a fixed order. An exception at any step, such as one from
                // a null handle, stops the sequence there and is discarded by the empty catch, and
                // ResetStreams closes whatever is still set.
                ExpFunc.Flush();
                ExpFunc.Close();
                ExpFunc = null;

                ExpVar.Flush();
                ExpVar.Close();
                ExpVar = null;
                Stream1.Close();
                Stream1 = null;

                Stream2.Close();
                Stream2 = null;
            }
            catch
            {

            }

            // Errors and WarningT receive MyErrors and MyWarnings as gathered during Compila.
            Errors = MyErrors;
            WarningT = MyWarnings;

            Result = LastError;

            // Success needs both conditions: a run with no listed error but a nonzero LastError
            // still returns false.
            if (MyErrors.Count == 0 && Result == 0)  /*--- 06-10-2005 PER RIGESTIRE GLI EXPORTS---*/
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Linear search of AreaString that returns the index of an exact match. When the string is
        /// absent and NormalFile is false, the loop has left a equal to PuntAreaString, so the
        /// string is stored there and that index returned: with 3 strings stored, a new one goes to
        /// index 3 and PuntAreaString becomes 4. When it is absent and NormalFile is true, -1 is
        /// returned. A string already present is never added twice, since the match returns first.
        /// </summary>
        private int CercaString(string Str)
        {
            int a;
            for (a = 0; a < PuntAreaString; a++)
            {
                if (AreaString[a] == Str)
                {
                    return (a);
                }
            }
            if (!NormalFile)
            {
                AreaString[a] = Str;
                PuntAreaString++;
                return (a);
            }
            return (-1);
        }

        //DAL 25/09/04 MODIFICATA LA GESTIONE DELLE PROPERTY DELLE VARIABILI OGGETTO
        private bool CercaVarObjLet(string Nome, ref string Rets, string Espr1, ref string Rets1)
        {
            // Looks up a write property for Nome among the LetVarObj entries; only entries with
            // Index -1 match, and the first one wins. Both outputs are emptied first, so a false
            // result leaves them empty. For a non-string property Rets gets the call text. For a
            // string property Rets gets it too, and Rets1 gets a strcpy call built from Nome and
            // Espr1: Nome Spd and Espr1 buf give strcpy(Spd(),buf).
            int s = 0;
            Rets = string.Empty;
            Rets1 = string.Empty;
            if (!EnableProperty)
            {
                return false;
            }
            for (s = 0; s < PuntLetVarObj; s++)
            {
                if (LetVarObj[s].Nome == Nome && LetVarObj[s].Index == -1)
                { //Discriminazione tra stringa o no
                    if (LetVarObj[s].Fstringa == 0)
                    {//NO
                        Rets = LetVarObj[s].Fcall;
                        return true;
                    }
                    else
                    {//SI
                        Rets = LetVarObj[s].Fcall;
                        EvvaTo.Utility.BuilderUtils.sprintf(ref Rets1, "strcpy({0}(),{1})", Nome, Espr1);//Costruzione dell'istruzione
                    }
                    return (true);
                }
            }
            return false;
        }

        private bool CercaVarObjGet(string Nome, ref string Rets)
        {
            // Read-property counterpart of CercaVarObjLet. Returns the Fcall text of the first
            // GetVarObj entry with the same Nome and Index -1, or false with Rets empty when none
            // matches or EnableProperty is false.
            int s = 0;
            Rets = string.Empty;
            if (!EnableProperty)
            {
                return false;
            }
            for (s = 0; s < PuntGetVarObj; s++)
            {
                if (GetVarObj[s].Nome == Nome && GetVarObj[s].Index == -1)
                {
                    Rets = GetVarObj[s].Fcall;
                    return true;
                }
            }
            return false;
        }

        private bool ContrHex(string Dati, ref string Rets)
        {
            // Rets starts as Dati, so on false the caller gets the input back unchanged. Text
            // shorter than two characters is rejected before the prefix test.
            Rets = Dati;
            if (Dati.Length < 2)
            {
                // 10/04/2007
                // Per la corretta compilazione delle stringhe con un solo carattere...
                return false;
            }
            if (EvvaTo.Utility.BuilderUtils.StrNcmp(Dati, "0X", 0))
            {
                // Convert.ToInt32 with base 16 accepts the 0X prefix, so 0X1F gives 31.
                // Eight-digit values at or above 0X80000000 come out negative (0XFFFFFFFF gives
                // -1), and Convert throws on more than eight digits or on non-hex characters.
                int T = Convert.ToInt32(Dati, 16);
                Rets = T.ToString();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rewrites structure member accesses in Lin. Each access becomes element 0 of a new
        /// temporary named TempNomeVarStru plus SpSt, and an assignment of the structure's base
        /// call plus the member's offset is queued in StruTemp. With Sposta -1 the loop keeps
        /// rewriting until no dot remains and returns whether any rewrite happened. Otherwise only
        /// the first rewrite is made, inserted at index Sposta, and true is returned. An unknown
        /// member or a missing temporary raises an error and returns false. Lin and Rets both end
        /// up holding the rewritten line.
        /// </summary>
        private bool ContrSeStru(ref string Lin, ref string Rets, int Sposta)
        {
            int r, p, f, n, n1;
            int IdxVar;
            bool VarFound;
            string NomeStru = string.Empty;
            string NomeVar = string.Empty;
            string NomeFunzioni = string.Empty;
            string NomeBf = string.Empty;
            string Bf = string.Empty;
            string Buff = string.Empty;
            string Vari = string.Empty;
            int cp;
            string car = string.Empty;


            if (PuntStruVarGen == 0)
            {
                return false;
            }

            bool Ret;
            int Start = 0;

            Ret = false;
            Rets = Lin;
            while (true)
            {/* 13/12/05, modificato il primo operatore '.' errato nella lin...*/
                // ScanStru is run on the current line from Start before each search for the next
                // dot.
                ScanStru(ref Lin, Start);
                // Start moves past each dot found, so a dot whose prefix is not a known structure
                // is simply passed over on the next round; with no dot left, the rewrite flag is
                // returned.
                r = EvvaTo.Utility.BuilderUtils.InStr(Start, Lin, ".");
                Start = r + 1;
                if (r == -1)
                {
                    return Ret;
                }
                // The text before the dot is taken as the candidate structure expression.
                EvvaTo.Utility.BuilderUtils.strncpy(ref NomeStru, Lin, r - 1);
                NomeStru = NomeStru.Trim();

                /* scansione del nome stru per rimuovere piu' cast per la stessa stru */
                cp = 0;
                // Scans backward to find where the structure name begins. It stops at the first
                // space. The first character other than a parenthesis seen while the count is 0
                // sets the count to -1000, so the next operator ends the scan. Closing parentheses
                // raise the count and opening ones lower it, and while the count is not negative
                // an operator does not end the scan.
                for (n = r - 2; n >= 0; n--)
                { /* inizia a scansionare indietro */
                    car = NomeStru[n].ToString();
                    if (NomeStru[n] == ' ')
                    {
                        break; /* ci fermiamo al primo spazio trovato*/
                    }
                    if (NomeStru[n] != ')' && NomeStru[n] != '(' && cp == 0)
                    {
                        cp = -1000; /* inseriamo un carattere non accettato es: pippo(myStru)((BYTE)myStru2). */
                    }
                    if (NomeStru[n] == ')')
                    {
                        cp++;
                    }
                    if (NomeStru[n] == '(')
                    {
                        cp--;
                    }
                    if (operator_index(car) > 0 && cp < 0)
                    {
                        break; /* anche ci fermiamo per operatori non accettati */
                    }
                }
                // Rets keeps everything before the structure name, and NomeStru keeps only the
                // name from that point on.
                EvvaTo.Utility.BuilderUtils.strncpy(ref Rets, NomeStru, n + 1);
                NomeStru = NomeStru.Substring(n + 1); //Da v.280 
                NomeStru = NomeStru.Trim();

                /* fine RIPULITURE */
                f = EvvaTo.Utility.BuilderUtils.InStr(0, NomeStru, "(");
                // A parenthesis after the name splits off NomeFunzioni, which is later multiplied
                // by the structure length Lstru as an element index.
                if (f == -1)
                {
                    NomeFunzioni = string.Empty;
                }
                else
                {
                    NomeFunzioni = NomeStru.Substring(f - 1);
                    NomeStru = NomeStru.Substring(0, f - 1);
                    NomeFunzioni = NomeFunzioni.Trim();
                }
                VarFound = false;
                /* NOMESTRU CONTIENE IL NOME DELLA STRUTTURA */
                for (p = 0; p < PuntStruVarGen; p++)
                {
                    // p keeps the index of the matching structure for the member lookup below;
                    // when nothing matches, this dot is left unchanged.
                    if (StruVarGen[p].NomeStru == NomeStru)
                    {
                        VarFound = true;
                        break;
                    }
                }

                if (VarFound)
                {
                    cp = 0;
                    car = string.Empty;
                    // Scans forward from the dot to where the member expression ends. It stops at
                    // an operator outside parentheses, which is excluded unless it is a closing
                    // parenthesis. It also stops at a closing parenthesis that drives the count to
                    // -1, which belongs to the enclosing expression and is excluded.
                    for (n = r; n < Lin.Length; n++)
                    {
                        car = Lin[n].ToString();
                        if (Lin[n] != ' ')
                        {
                            if (Lin[n] == '(')
                            {
                                cp++;
                            }
                            if (Lin[n] == ')')
                            {
                                cp--;
                            }
                            if (operator_index(car) > 0 && cp == 0)
                            {
                                if (car[0] == ')')
                                {
                                    break;
                                }
                                n--;
                                break; /* PERMESSO L' OK ...DA TUTTI GLI OPERATORI */
                            }
                            if (cp == -1)
                            {
                                n--;
                                break;
                            }
                        }
                    }
                    // NomeVar gets the member text and Bf the rest of the line after it; when the
                    // scan ran to the end of Lin, Bf is empty.
                    EvvaTo.Utility.BuilderUtils.strncpy(ref NomeVar, Lin.Substring(r), n - r + 1);
                    if (n == Lin.Length)
                    {
                        Bf = Lin.Substring(n);
                    }
                    else
                    {
                        Bf = Lin.Substring(n + 1);
                    }
                    if (n - r + 1 < NomeVar.Length)
                    {
                        NomeVar = NomeVar.Substring(0, n - r + 1).Trim();
                    }
                    else
                    {
                        NomeVar = NomeVar.Trim();
                    }
                    // n1 is the trimmed member length, used to drop trailing empty parentheses so
                    // that Spd() is treated as Spd.
                    n1 = NomeVar.Length;
                    //Solito Bug datato nel Tempo. Vedi 14/01/2005. Questo fix inserisce fino a due..
                    if (NomeVar[n1 - 1] == ')' && NomeVar[n1 - 2] == '(')
                    {
                        NomeVar = NomeVar.Substring(0, n1 - 2);
                    }
                    /* NOMEVAR CONTIENE IL NOME DELLA VARIABILE */
                    f = EvvaTo.Utility.BuilderUtils.InStr(0, NomeVar, "(");
                    // An index in parentheses after the member goes to NomeBf and is later scaled
                    // by the member's byte size.
                    if (f == -1)
                    {
                        NomeBf = string.Empty;
                    }
                    else
                    {
                        NomeBf = NomeVar.Substring(f - 1);
                        /* Spazio per creare la selezione */
                        NomeVar = NomeVar.Substring(0, f - 1).Trim();
                    }
                    VarFound = false;
                    // The member name is matched across all MaxVarStru slots of the chosen
                    // structure; n then indexes its Addr and Tipo arrays.
                    for (n = 0; n < MaxVarStru; n++)
                    {
                        if (StruVarGen[p].Nome[n] == NomeVar)
                        {
                            VarFound = true;
                            break;
                        }
                    }
                    if (!VarFound)
                    {
                        // An unknown member reports the ISTR_CVSTRING message at NlineaReal,
                        // counts the error and abandons the line with false.
                        ErrorRaise(SyntaxError[ISTR_CVSTRING], NlineaReal, string.Empty, ISTR_CVSTRING);
                        AddError();
                        return false;
                    }
                    // f now holds the member's element size in bytes, taken from TipiVar.
                    f = TipiVar[(int)StruVarGen[p].Tipo[n]].Nbyte;
                    // The member access in the line is replaced by element 0 of the temporary.
                    EvvaTo.Utility.BuilderUtils.sprintf(ref Buff, "{0}{1}[0]", TempNomeVarStru, SpSt);
                    Rets = Rets + Buff;
                    // Buff is the offset expression added to the structure base. With Lstru 10,
                    // Addr 4 and element size 2, NomeFunzioni (2) alone gives (((2)*10)+4), and
                    // with member index (3) as well it gives (((2)*10)+((3)*2)+4).
                    if (NomeFunzioni != string.Empty)
                    {
                        if (NomeBf == string.Empty)
                        {
                            EvvaTo.Utility.BuilderUtils.sprintf(ref Buff, "((");
                            Buff = Buff + NomeFunzioni;
                            EvvaTo.Utility.BuilderUtils.sprintf(ref Vari, "{0}{1}{2}{3}{4}", "*", StruVarGen[p].Lstru, ")+", StruVarGen[p].Addr[n], ")");
                            Buff = Buff + Vari;
                        }
                        else
                        {
                            EvvaTo.Utility.BuilderUtils.sprintf(ref Buff, "((");
                            Buff = Buff + NomeFunzioni;
                            EvvaTo.Utility.BuilderUtils.sprintf(ref Vari, "{0}{1}{2}{3}{4}{5}{6}{7}{8}", "*", StruVarGen[p].Lstru, ")+(", NomeBf, "*", f, ")+", StruVarGen[p].Addr[n], ")");
                            Buff = Buff + Vari;
                        }
                    }
                    else
                    {
                        // Without a structure index the offset is just the member address, as in
                        // (4), or with member index (3) and size 2 it is ((4)+((3)*2)); empty
                        // parentheses count as index 0.
                        if (NomeBf == "()")
                        {
                            NomeBf = "(0)";
                            PStr = true;
                        }
                        if (NomeBf == string.Empty)
                        {
                            EvvaTo.Utility.BuilderUtils.sprintf(ref Buff, "({0}{1}", StruVarGen[p].Addr[n], ")");
                        }
                        else
                        {
                            EvvaTo.Utility.BuilderUtils.sprintf(ref Buff, "({0}{1}{2}{3}{4}{5}{6}", "(", StruVarGen[p].Addr[n], ")+(", NomeBf, "*", f, "))");
                        }
                    }
                    // Start is set to the end of the rewritten prefix, so the next dot search
                    // begins after the temporary.
                    Start = Rets.Length;
                    Rets = Rets + Bf;
                    Lin = Rets; //L'importante è non modificare lin prima del print di Debug.
                    /* dal 19/07/02 serve a riconoscere l'istruzione di output */
                    EvvaTo.Utility.BuilderUtils.sprintf(ref Vari, "{0}{1}", TempNomeVarStru, SpSt);
                    // The temporary must already be known to ContrVar; its ListVar entry then
                    // takes the member's type, so later code treats it as that type.
                    IdxVar = ContrVar(Vari);

                    if (IdxVar == -1)
                    {
                        ErrorRaise(SyntaxError[ISTR_PLC_OUTN], NlineaReal, string.Empty, ISTR_PLC_OUTN);
                        AddError();
                        return false;
                    }

                    ListVar[IdxVar].TipoDef = TipiVar[(int)StruVarGen[p].Tipo[n]].Tipo;
                    // The queued line assigns the structure's base call plus the offset to the
                    // temporary; for structure Mot with offset (4), the text after the temporary's
                    // name is =Mot() + (4).
                    EvvaTo.Utility.BuilderUtils.sprintf(ref Vari, "{0}{1}={2}() + {3}", TempNomeVarStru, SpSt, NomeStru, Buff);
                    if (Sposta == -1)
                    {
                        StruTemp[P_StruTemp++] = Vari;
                    }
                    else
                    {
                        // Insertion at Sposta shifts the later entries up by one before storing,
                        // keeping their order; with 3 entries and Sposta 1, entries 1 and 2 move
                        // to 2 and 3.
                        for (n = P_StruTemp; n > Sposta; n--)
                        {
                            StruTemp[n] = StruTemp[n - 1];
                        }
                        P_StruTemp++; /* In questo modo diventa P_StruTemp + 1 */
                        StruTemp[Sposta] = Vari;
                    }
                    // Each rewrite uses up one temporary number.
                    SpSt++;
                    Ret = true;
                    // In insertion mode only one access is rewritten per call.
                    if (Sposta != -1)
                    {
                        break;
                    }
                }
            }
            // Reached only through the break in insertion mode.
            return true;
        }
    }
}
