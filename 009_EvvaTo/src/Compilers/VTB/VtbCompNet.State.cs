/*
 * Holds the working state of one compilation and builds the language tables that the compiler
 * reads. InitTables fills static tables that every instance shares: keywords and their mnemonics,
 * messages indexed by error number, type names and sizes per memory area, operators with the
 * priority matrix for folding expressions, call parameter types and instruction times. Initialize
 * calls InitTables and then allocates each per-instance table at its MAX_* size. Most object slots
 * are left null for the compiler to fill later.
 */
namespace EvvaTo.Compilers.VTB
{
    public partial class VtbCompNet
    {
        #region Compiler state

        /// <summary>operator_list indexes of the brackets and of the expression markers.</summary>
        private const int OP_OPEN = 1, OP_CLOSE = 2, OP_START = 8, OP_END = 9, OP_UNARY = 10;

        /// <summary>
        /// Starts as a PxBuildVerbose, so the field is not null before any other reporter is
        /// assigned.
        /// </summary>
        private IPxVerbose _verb = new PxBuildVerbose();
        /// <summary>
        /// MyErrors and MyWarnings stay null until Initialize creates them.
        /// </summary>
        private PxBuildErrorList MyErrors;
        private PxBuildErrorList MyWarnings;
        private string AddInfo = string.Empty;
        private string StrError = string.Empty;
        private string StrWarning = string.Empty;
        private string VTbSystemPath = string.Empty;
        private string ApplicationPath = string.Empty;
        private string FileDaCompilare = string.Empty;
        private string FileLst = string.Empty;
        private string StrBox = string.Empty;
        private string StrBox1 = string.Empty;
        private string LastString = string.Empty;
        private string EsprStringa = string.Empty;
        private string PartenzaFunzione = string.Empty;
        private string FineFunzione = string.Empty;
        private string RetFunzTipo = string.Empty;
        private string UltimaFunc = string.Empty;
        private string TempNomeVarStru = string.Empty;
        private string SaveTempNomeVarStru = string.Empty;
        private string StrFor1 = string.Empty;
        private string StrFor2 = string.Empty;
        private string StrFor3 = string.Empty;
        private int LenFloat;
        private int TipoNg;

        /// <summary>
        /// Initialize sizes these arrays but creates no entries, so each slot is null until the
        /// compiler stores an object in it.
        /// </summary>
        private VtbCompNetSvar[] ListVar;
        private VtbCompNetStruVars[] StruVar;
        private VtbCompNetStruVars[] StruVarGen;
        private int[] AddrStru;
        private VtbCompNetStruFunc[] ListFunz;
        /// <summary>
        /// Unlike ListFunz, every TabFunc entry is created in Initialize, so its slots are not null
        /// right after that call.
        /// </summary>
        private VtbCompNetStruFunc[] TabFunc;
        private int[] StackSize;
        private VtbCompNetStruIf[] ListIf;
        private int[] StackIf;
        private VtbCompNetStruWhile[] ListWhile;
        private int[] StackWhile;
        private VtbCompNetStruFor[] ListFor;
        private int[] StackFor;
        private VtbCompNetStruCase[,] ListCase;
        private int[] PuntStCase;
        private int[] VeryStackSelect;
        private int[] StackSelet;
        private string[] EsprSelect;
        private VtbCompNetScase[] StruVirg;
        private VtbCompNetStruDefine[] DefineArea;
        /// <summary>
        /// Each of these two lists starts with 1000 empty entries from its constructor, so indexes
        /// 0-999 exist without any Add.
        /// </summary>
        private VtbCompNetSvarObjList LetVarObj;
        private VtbCompNetSvarObjList GetVarObj;
        private string[] TotalDefr;
        private string[] TotalLabel;
        private string[] StruLabelTolte;
        private string[] AreaSt;
        private string[] AreaString;
        private string[] StruTemp;
        private string[] StruEpunt;
        private string[] EsprPar;
        private int[] TipoStringa;
        private string[] SaveVarMain;
        /// <summary>
        /// The three stacks share MAX_OPERATOR_STACK as their length, and Initialize allocates them
        /// together.
        /// </summary>
        private string[] operator_stack;
        private sbyte[] unary_stack;
        private double[] value_stack;

        #endregion

        /// <summary>
        /// Fills the static language tables that the compiler reads: keywords and mnemonics,
        /// messages, types, operators and their priorities, math functions, parameter types and
        /// instruction times. TipiVar is rebuilt on each call because ChangeFloat* resize it.
        /// </summary>
        private static void InitTables()
        {
            // Index = ISTR_* code. Each entry is the source keyword that CercaIstr matches and the
            // mnemonic that CodeIstr writes into the module.
            Istruzioni = new string[] {
                "IF", "LABEL", "RETURN", "GOSUB", "GOTO", "ELSE", "ENDIF", "INC", "DEC", "SELECT",
                "ENDSELECT", "CASE", "VOID", "CVCHAR", "CVUCHAR", "CVINT", "CVUINT", "CVLONG", "CVULONG", "CVFLOAT",
                "_?$DIRECT_STACK", "CALL", "POP", "INITVSD", "PRINT", "_?$DIRECT_STACK_STRING", "CVSTRING", "GESTEVENT",
                "PLC_LD", "PLC_LDN", "PLC_AND", "PLC_ANDN", "PLC_OR", "PLC_ORN", "PLC_OUT", "PLC_OUTN", "PLC_SET", "PLC_RES",
                "PLC_PUSH", "PLC_ANDS", "PLC_ORS", "PLC_TON", "PLC_TOFF", "PLC_TP", "PLC_UP", "PLC_DOWN", "PLC_CUP", "PLC_CDOWN",
                "PLC_CRES", "PLC_CMP", "PLC_EQ", "PLC_NE", "PLC_GT", "PLC_GE", "PLC_LT", "PLC_LE",
                "_?$DIRECT_STACK_PUNT", "_?$DISABLE_PROPERTY", "_?$ENABLE_PROPERTY", "#SCAN_TIME", "#END_SCAN",
                "FUNCTION", "ENDFUNCTION", "_$DIM", "DIM", "_$STB", "PROPL", "PROPF", "_?$VAR_LET_ENABLE",
                "_?$CALL_DELEGATE", "_$PROT", "_$UNPROT" };

            // Index = error number given to ErrorRaise (several are ISTR_* constants).
            SyntaxError = new string[] {
                "",
                "Wrong array declaration",
                "Variable already declared",
                "Wrong declaration or unknown type",
                "Variable not declared: ",
                "Define already declared",
                "Wrong define declaration (NAME AS VALUE)",
                "Wrong bit number or bit of a variable that has no bits",
                "Wrong operand",
                "Label already declared",
                "Not allowed here: LOCAL outside a function or float in a bit operation",
                "An array cannot be a function parameter",
                "Syntax error",
                "FOR: the end value cannot be a constant",
                "NEXT without FOR",
                "EXITFOR without FOR",
                "LOOP without WHILE",
                "EXITWHILE without WHILE",
                "Too many nested SELECT",
                "CASE without SELECT",
                "ENDSELECT without SELECT",
                "ELSE without IF",
                "ENDIF without IF",
                "IF without ENDIF",
                "",
                "Missing assignment operator: ",
                "Structure member not found",
                "Wrong function call",
                "Not a structure pointer",
                "Wrong function declaration",
                "Function already declared",
                "FUNCTION inside a FUNCTION",
                "Wrong function parameters",
                "Wrong index expression",
                "A LOCAL variable cannot be an array",
                "Structure temporary variable not declared",
                "Too many variables",
                "FUNCTION without ENDFUNCTION",
                "SELECT without ENDSELECT",
                "String parameter too long",
                "INC/DEC not allowed on a structure temporary",
                "The variable is not a DELEGATE",
                "A VOID function cannot be used in an expression",
                "FOR without NEXT",
                "",
                "Function not allowed in the PLC task",
                "ENDFUNCTION without FUNCTION",
                "Instruction not supported by this target",
                "Too many labels",
                "File not found ",
                "Function table not found ",
                "Cannot open the module list",
                "#ERROR " };

            // Index = TipiVar index (ListVar.Tipo); Code is the memory area (MEMORY_*), so each
            // area repeats the type names: 1-9 data (with BIT and PUNT), 10-16 VCB, 17-23 VSD,
            // 24 the whole VSD area, 25-31 SYSTEM, 32-38 SDO, 39-45 STATIC, 46-53 stack.
            TipiVar = new VtbCompNetSvar1[MAX_STRU_TIPI + 1];
            // Index 0 is an empty entry with area 0 and size 0; the named types start at 1.
            TipiVar[0] = new VtbCompNetSvar1(string.Empty, 0, 0);
            // The three arrays line up by area. For area a, the loop writes seven entries from
            // first[a] and uses lenFloat[a] as the FLOAT size. For example, a = 1 writes VCB
            // CHAR..FLOAT into 10-16 with LEN_FLOAT_VCB. STATIC and the stack use the same
            // LEN_FLOAT as the data area.
            int[] areas = { MEMORY_296, MEMORY_VCB, MEMORY_VSD, MEMORY_SYSTEM, MEMORY_SDO_CAN, MEMORY_STATIC, MEMORY_STACK };
            int[] first = { 1, 10, 17, 25, 32, 39, 46 };
            int[] lenFloat = { LEN_FLOAT, LEN_FLOAT_VCB, LEN_FLOAT_VSD, LEN_FLOAT_SYSTEM, LEN_FLOAT_SDO_CAN, LEN_FLOAT, LEN_FLOAT };
            for (int a = 0; a < areas.Length; a++)
            {
                // Offsets 0-6 are always CHAR, INT, LONG, UCHAR, UINT, ULONG, FLOAT, so a type's
                // offset from first[a] is the same in every area.
                int i = first[a];
                TipiVar[i] = new VtbCompNetSvar1("CHAR", areas[a], LEN_CHAR);
                TipiVar[i + 1] = new VtbCompNetSvar1("INT", areas[a], LEN_INT);
                TipiVar[i + 2] = new VtbCompNetSvar1("LONG", areas[a], LEN_LONG);
                TipiVar[i + 3] = new VtbCompNetSvar1("UCHAR", areas[a], LEN_CHAR);
                TipiVar[i + 4] = new VtbCompNetSvar1("UINT", areas[a], LEN_INT);
                TipiVar[i + 5] = new VtbCompNetSvar1("ULONG", areas[a], LEN_LONG);
                TipiVar[i + 6] = new VtbCompNetSvar1("FLOAT", areas[a], lenFloat[a]);
            }
            // These four entries are written after the loop, so they replace any loop entry at the
            // same index. BIT gets its own MEMORY_BIT area, and both PUNT entries are LEN_LONG
            // wide.
            TipiVar[8] = new VtbCompNetSvar1("BIT", MEMORY_BIT, LEN_BIT);
            TipiVar[TipoPunt32] = new VtbCompNetSvar1("PUNT", MEMORY_296, LEN_LONG);
            TipiVar[MEMORY_VSD_ALL_VECT] = new VtbCompNetSvar1("CHAR", MEMORY_VETTORI, LEN_CHAR);
            TipiVar[PARM_IS_PUNT_STACK] = new VtbCompNetSvar1("PUNT", MEMORY_STACK, LEN_LONG);

            // 1-based (OP_* constants); 1, 2 and 8-10 are the brackets and the markers that
            // read_function and insert_operator push around an expression and a unary operator.
            operator_list = new string[] {
                "", "(", ")", "+", "-", "*", "/", "^", "PARTENZA FUNZIONE", "FINE FUNZIONE", "FUNZIONE UNARIA",
                ">", "<", ">=", "<=", "<>", "=", "||", "&&", "|", "&", "!", "~", "%", ">>", "<<" };
            // Each operator starts as BINARIO if it lies in OP_PER..OP_ELEVATO or at OP_MAGGIORE
            // and above; otherwise it starts empty. The two lines after the loop then override
            // plus, minus, OP_NEG and OP_TILDE.
            operator_property = new string[Noper + 1];
            for (int i = 0; i <= Noper; i++)
            {
                operator_property[i] = (i >= OP_PER && i <= OP_ELEVATO) || i >= OP_MAGGIORE ? "BINARIO" : string.Empty;
            }
            operator_property[OP_PIU] = operator_property[OP_MENO] = "UNARIO BINARIO";
            operator_property[OP_NEG] = operator_property[OP_TILDE] = "UNARIO";

            // priority_matrix[top, new]: 1 folds the operator on the stack, 0 pushes the new one,
            // -1 drops a matching "(" ")" or start/end marker pair.
            int[] level = new int[Noper + 1];
            // A higher level binds tighter. Every index not set here stays 0, and the matrix below
            // treats a 0 level as not an operator.
            level[OP_UNARY] = 11;
            level[OP_ELEVATO] = 10;
            level[OP_PER] = level[OP_DIVISO] = level[OP_PERCENTO] = 9;
            level[OP_PIU] = level[OP_MENO] = 8;
            level[OP_SHIFT_DX] = level[OP_SHIFT_SX] = 7;
            level[OP_MAGGIORE] = level[OP_MINORE] = level[OP_MAGGIORE_UGUALE] = level[OP_MINORE_UGUALE] = 6;
            level[OP_DIVERSO] = level[OP_UGUALE] = 5;
            level[OP_AND_BIT] = 4;
            level[OP_OR_BIT] = 3;
            level[OP_AND] = 2;
            level[OP_OR] = 1;
            priority_matrix = new int[Noper + 1, Noper + 1];
            // Worked cases: top * (level 9) against new + (level 8) gives 1, so the product folds
            // first. Top + against new * gives 0, so * is pushed. Top - against new + gives 1
            // because equal levels fold, so a-b+c runs left to right; ^ against ^ folds the same
            // way.
            for (int top = 1; top <= Noper; top++)
            {
                for (int nw = 1; nw <= Noper; nw++)
                {
                    // A closing bracket or end marker gets -1 against its own matching opener.
                    // Against any top with a level above 0 it gets 1, which folds that operator.
                    // Otherwise it gets 0, e.g. ( on top with the end marker.
                    if (nw == OP_CLOSE || nw == OP_END)
                    {
                        priority_matrix[top, nw] = (top == OP_OPEN && nw == OP_CLOSE) || (top == OP_START && nw == OP_END) ? -1 : level[top] > 0 ? 1 : 0;
                    }
                    else if (level[top] > 0 && level[nw] > 0 && nw != OP_UNARY)
                    {
                        priority_matrix[top, nw] = level[top] >= level[nw] ? 1 : 0;
                    }
                }
            }

            // Index 0 is empty, so the function names sit at 1-9.
            FunMat = new string[] { "", "SIN", "COS", "LOG", "EXP", "SQR", "TAN", "ATAN", "ASIN", "ACOS" };

            // Index = PARM_IS_* (ifscall return and parameter types): the type name written in
            // CALL lines and declarations, the conversion line after each parameter push, and the
            // size of a return value.
            PPar = new string[] { "VOID", "CHAR", "UCHAR", "INT", "UINT", "LONG", "ULONG", "FLOAT", "STRING", "PUNT" };
            // These line up with PPar by index. ULONG and PUNT convert with CVLONG. VOID and
            // STRING have no conversion line and a return size of 0.
            CvPar = new string[] { "", "CVCHAR", "CVUCHAR", "CVINT", "CVUINT", "CVLONG", "CVLONG", "CVFLOAT", "", "CVLONG" };
            LenTipiPPar = new sbyte[] { 0, LEN_CHAR, LEN_CHAR, LEN_INT, LEN_INT, LEN_LONG, LEN_LONG, LEN_FLOAT, 0, LEN_LONG };

            // Temporary names by return type for each task; only VOID is read (a VOID call leaves
            // "VOID" in the line).
            ListVarTmp = new VtbCompNetStruTmpVar[4];
            // ListVarTmpOld holds references to the first three ListVarTmp objects, not copies, so
            // a name changed through one list shows in the other. The fourth ListVarTmp entry has
            // no Old counterpart. Only nome[0] is set; the other slots of each nome stay null.
            ListVarTmpOld = new VtbCompNetStruTmpVar[3];
            for (int i = 0; i < ListVarTmp.Length; i++)
            {
                ListVarTmp[i] = new VtbCompNetStruTmpVar();
                ListVarTmp[i].nome[0] = "VOID";
                if (i < ListVarTmpOld.Length)
                {
                    ListVarTmpOld[i] = ListVarTmp[i];
                }
            }

            // Relative execution times of the module instructions, by column LONG, INT, CHAR,
            // FLOAT, summed per scan slot of the PLC task into PlcTime.$$$.
            string[] names = {
                "RETURN", "RETURN_FUNCTION", "CALL", "GOSUB", "JMP", "JMPF", "JMPV", "JMPE", "JMNE", "JMLT", "JMLE",
                "JMGT", "JMGE", "PUSH", "PUSW", "PUSB", "PUSN", "PUSP", "PUSX", "PUSY", "PUSA", "VECT", "ASSIGN",
                "ASSIGV", "ASSIGP", "ASSIGY", "+", "-", "&", "|", "^", "~", "!", "&&", "||", "<<", ">>", "=", "<>",
                "<", "<=", ">", ">=", "NEG", "INC", "DEC", "CVCHAR", "CVUCHAR", "CVINT", "CVUINT", "CVLONG",
                "CVFLOAT", "SETBIT", "RESBIT", "PLC_LD", "PLC_LDN", "PLC_AND", "PLC_ANDN", "PLC_OR", "PLC_ORN",
                "PLC_PUSH", "PLC_ANDS", "PLC_ORS", "PLC_OUT", "PLC_OUTN", "PLC_SET", "PLC_RES", "PLC_TON",
                "PLC_TOFF", "PLC_TP", "PLC_UP", "PLC_DOWN", "PLC_CUP", "PLC_CDOWN", "PLC_CRES",
                "*", "/", "SQR", "SIN", "COS", "TAN", "ASIN", "ACOS", "ATAN" };
            // names holds 84 entries, so NistrTempi must not exceed 84 or names[i] throws
            // IndexOutOfRangeException. Entries 0-74 are plain instructions, 75-76 are multiply
            // and divide, and 77-83 are the math functions.
            IstrTempi = new VtbCompNetStruTempi[NistrTempi];
            for (int i = 0; i < NistrTempi; i++)
            {
                // Plain instructions cost 1 (3 in float), multiply and divide 4 (8), math
                // functions 40 in float.
                int t = i < 75 ? 1 : i < 77 ? 4 : 0;
                IstrTempi[i] = new VtbCompNetStruTempi();
                IstrTempi[i].Nome = names[i];
                IstrTempi[i].Tempo = new int[] { t, t, t, t == 0 ? 40 : t == 1 ? 3 : 8 };
            }
        }

        /// <summary>
        /// Allocates the compiler's tables; InitVar then fills them for each compilation.
        /// </summary>
        private void Initialize()
        {
            // This runs on every Initialize, so each new instance rebuilds the shared static
            // tables and puts TipiVar back to its default float sizes.
            InitTables();
            MyErrors = new PxBuildErrorList();
            MyWarnings = new PxBuildErrorList();
            ListVar = new VtbCompNetSvar[MAX_STRU_SVAR];
            StruVar = new VtbCompNetStruVars[MAX_STRU_VARS];
            StruVarGen = new VtbCompNetStruVars[MAX_STRU_VARS];
            AddrStru = new int[MAX_STRU_VARS];
            ListFunz = new VtbCompNetStruFunc[MAX_STRU_FUNC];
            TabFunc = new VtbCompNetStruFunc[MAX_STRU_FUNC];
            // TabFunc is the only array here whose entries are created up front; the other object
            // arrays keep null slots.
            for (int i = 0; i < MAX_STRU_FUNC; ++i)
            {
                TabFunc[i] = new VtbCompNetStruFunc();
            }
            StackSize = new int[MAX_STRU_FUNC];
            ListIf = new VtbCompNetStruIf[MAX_STRU_IF];
            StackIf = new int[MAX_STRU_IF];
            ListWhile = new VtbCompNetStruWhile[MAX_STRU_WHILE];
            StackWhile = new int[MAX_STRU_WHILE];
            ListFor = new VtbCompNetStruFor[MAX_STRU_FOR];
            StackFor = new int[MAX_STRU_FOR];
            // Rows are sized by MAX_STRU_VIRG, with a fixed 100 columns.
            ListCase = new VtbCompNetStruCase[MAX_STRU_VIRG, 100];
            // PuntStCase uses MAX_STRU_SELET, while the three SELECT arrays below share
            // NseletConcatenati as their length.
            PuntStCase = new int[MAX_STRU_SELET];
            VeryStackSelect = new int[NseletConcatenati];
            StackSelet = new int[NseletConcatenati];
            EsprSelect = new string[NseletConcatenati];
            StruVirg = new VtbCompNetScase[MAX_STRU_VIRG];
            DefineArea = new VtbCompNetStruDefine[MAX_STRU_DEFINE];
            LetVarObj = new VtbCompNetSvarObjList();
            GetVarObj = new VtbCompNetSvarObjList();
            // Fixed at 120 entries rather than a MAX_* constant.
            TotalDefr = new string[120];
            TotalLabel = new string[MAX_NLABEL];
            StruLabelTolte = new string[MAX_LABEL_TOLTE];
            AreaSt = new string[MAX_AREA_ST];
            AreaString = new string[MAX_AREA_STRING];
            StruTemp = new string[MAX_AREA_STRU];
            StruEpunt = new string[MAX_AREA_PSTRU];
            EsprPar = new string[MAX_PAR_FUNC];
            TipoStringa = new int[MAX_PAR_FUNC];
            SaveVarMain = new string[MAX_VAR_FUNC_MAIN];
            operator_stack = new string[MAX_OPERATOR_STACK];
            unary_stack = new sbyte[MAX_OPERATOR_STACK];
            value_stack = new double[MAX_OPERATOR_STACK];
        }
    }
}
