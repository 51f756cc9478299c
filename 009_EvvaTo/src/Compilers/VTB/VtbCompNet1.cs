namespace EvvaTo.Compilers.VTB
{
    public partial class VtbCompNet
    {
        #region Compiler state

        private IPxVerbose _verb = new PxBuildVerbose();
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

        private VtbCompNetSvar[] ListVar;
        private VtbCompNetStruVars[] StruVar;
        private VtbCompNetStruVars[] StruVarGen;
        private int[] AddrStru;
        private VtbCompNetStruFunc[] ListFunz;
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
        private string[] operator_stack;
        private sbyte[] unary_stack;
        private double[] value_stack;

        #endregion

        /// <summary>
        /// Allocates the compiler's tables; InitVar then fills them for each compilation.
        /// </summary>
        private void Initialize()
        {
            MyErrors = new PxBuildErrorList();
            MyWarnings = new PxBuildErrorList();
            ListVar = new VtbCompNetSvar[MAX_STRU_SVAR];
            StruVar = new VtbCompNetStruVars[MAX_STRU_VARS];
            StruVarGen = new VtbCompNetStruVars[MAX_STRU_VARS];
            AddrStru = new int[MAX_STRU_VARS];
            ListFunz = new VtbCompNetStruFunc[MAX_STRU_FUNC];
            TabFunc = new VtbCompNetStruFunc[MAX_STRU_FUNC];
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
            ListCase = new VtbCompNetStruCase[MAX_STRU_VIRG, 100];
            PuntStCase = new int[MAX_STRU_SELET];
            VeryStackSelect = new int[NseletConcatenati];
            StackSelet = new int[NseletConcatenati];
            EsprSelect = new string[NseletConcatenati];
            StruVirg = new VtbCompNetScase[MAX_STRU_VIRG];
            DefineArea = new VtbCompNetStruDefine[MAX_STRU_DEFINE];
            LetVarObj = new VtbCompNetSvarObjList();
            GetVarObj = new VtbCompNetSvarObjList();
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
