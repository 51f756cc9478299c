namespace EvvaTo.Compilers.VTB {

    /// <summary>
    /// One entry of ListVar: a declared variable, function result or structure member.
    /// </summary>
    public class VtbCompNetSvar {
        public string Nome = string.Empty;
        /// <summary>Index into TipiVar.</summary>
        public sbyte Tipo;
        /// <summary>Memory area, a VAR_CODE value.</summary>
        public int Code;
        public int Addr;
        /// <summary>Number of elements (1 for a scalar).</summary>
        public int Vect;
        /// <summary>1 when declared as an array.</summary>
        public sbyte Vettore;
        public sbyte IsFunc;
        public int LenTot;
        /// <summary>TipiVar index and bit number of the variable that a BIT variable points into.</summary>
        public sbyte TipoOrg;
        public sbyte BitOrg;
        public string TipoDef = string.Empty;
        public string NomeSTruttura = string.Empty;
        public sbyte Prot;
        public bool Delegate;
    }

    /// <summary>
    /// A structure type (StruVar) or a variable of a structure type (StruVarGen) with its members.
    /// </summary>
    public class VtbCompNetStruVars {
        public string NomeStru = string.Empty;
        /// <summary>Name of the structure type that a StruVarGen entry was made from.</summary>
        public string OrgStru = string.Empty;
        public int Lstru;
        public int VettStru;
        public int TotalVar;
        public string[] Nome = new string[VtbCompNet.MaxVarStru];
        public sbyte[] Tipo = new sbyte[VtbCompNet.MaxVarStru];
        public int[] Code = new int[VtbCompNet.MaxVarStru];
        public int[] Addr = new int[VtbCompNet.MaxVarStru];
        public int[] Vect = new int[VtbCompNet.MaxVarStru];
        public sbyte[] Vettore = new sbyte[VtbCompNet.MaxVarStru];
        public sbyte[] TipoOrg = new sbyte[VtbCompNet.MaxVarStru];
        public sbyte[] BitOrg = new sbyte[VtbCompNet.MaxVarStru];
    }

    /// <summary>
    /// A function of the system table (TabFunc, read from ifscall) or a call of one found in the
    /// source (ListFunz).
    /// </summary>
    public class VtbCompNetStruFunc {
        public string Nome = string.Empty;
        public int Addr;
        public int Npar;
        public sbyte[] TipoPar = new sbyte[VtbCompNet.MAX_PAR_FUNC];
        public sbyte TipoReturn;
        public sbyte IsExternal;
        public sbyte EscludiPlc;
        public string Espr = string.Empty;
        public string EsprComp = string.Empty;
    }

    /// <summary>Lines of one IF block.</summary>
    public class VtbCompNetStruIf {
        public int Nlinea;
        public int NlineaReal;
        public int Nelse;
        public int Nendif;
        public int NextLine;
        public int NlineaRElse;
        public int NlineaREndIf;
    }

    /// <summary>Lines and condition of one WHILE block.</summary>
    public class VtbCompNetStruWhile {
        public int Nlinea;
        public int NlineaReal;
        public int NlineaStart;
        public int NlineaEnd;
        public int Nloop;
        public string Nespr = string.Empty;
    }

    /// <summary>Lines and step statement of one FOR block.</summary>
    public class VtbCompNetStruFor {
        public int Nlinea;
        public int Nnext;
        public string Nstep = string.Empty;
        public string LineGen = string.Empty;
    }

    /// <summary>One CASE of a SELECT.</summary>
    public class VtbCompNetStruCase {
        public int NlineaStart;
        public int NlineaEnd;
    }

    /// <summary>One comma-separated value (StruVirg), e.g. of a CASE list.</summary>
    public class VtbCompNetScase {
        public string Param = string.Empty;
    }

    /// <summary>A #define: the name and the text that replaces it.</summary>
    public class VtbCompNetStruDefine {
        public string Nome = string.Empty;
        public string Alias = string.Empty;
    }

    /// <summary>Names of the temporary variables of one task, by parameter type.</summary>
    public class VtbCompNetStruTmpVar {
        public string[] nome = new string[VtbCompNet.NPPAR];
    }

    /// <summary>Execution times of one instruction, by type column.</summary>
    public class VtbCompNetStruTempi {
        public string Nome = string.Empty;
        public int[] Tempo = new int[4];
    }

    /// <summary>Instruction codes that CodeIstr handles (the Istruzioni index).</summary>
    public enum eVtbInstr {
        ISTR_WHILE = 0, VTB_LABEL = 1, VTB_RETURN = 2, ISTR_CALL = 3, ISTR_JMP = 4, ISTR_IF = 5, ISTR_ELSE = 6,
        ISTR_PINC = 7, ISTR_PDEC = 8, ISTR_PSUBBC = 13, ISTR_PDIVBC = 14, ISTR_PMUX = 15, ISTR_PANX = 16,
        ISTR_PORX = 17, ISTR_PMSK = 18, ISTR_PSPE = 19, ISTR_PCAST = 20, ISTR_PDIVX = 21, ISTR_LETOBJ = 22,
        VTB_STRING = 23, VTB_PUSH_STRING = 25, VTB_ERRORE = 26, VTB_MASTER_EVENT = 27,
        ISTR_VETTORE_SDO = 28, VTB_VARVEL_CERCA = 29, ISTR_VARLET = 30, ISTR_VARORD = 31, ISTR_VARTMH = 32,
        ISTR_VARTMS = 33, ISTR_VARTMA = 34, ISTR_VARTMP = 35, ISTR_VARTMD = 36, VTB_VARCOR_X = 37,
        VTB_VELA = 38, VTB_VELA_AGHI = 39, VTB_VELA_MAX = 40, VTB_VARINITMEM = 41, VTB_VARPCA = 42,
        VTB_VARPCB = 43, VTB_VARC210 = 44, VTB_VARPRZ = 45, VTB_VARPSA = 46, VTB_VARSNSD = 47, VTB_VARSNSL = 48,
        ISTR_WN_LETT_LIFE = 49, ISTR_WN_PON_SET = 50, ISTR_WN_PON_CLR = 51, ISTR_WN_RST_CYCLE = 52,
        ISTR_WN_TEST_LAUNCH = 53, ISTR_WN_RST_LAUNCH = 54, ISTR_WN_SET_LAUNCH = 55, ISTR_PREF = 56,
        VTB_ATTENDI_DOWN_ELEM = 57, VTB_VETTORE_X = 58, VTB_VETTORE_X_TEMP = 59, VTB_NOTA = 60,
        VTB_FUNC_DECL = 61, VTB_FUNC_RETURN = 62, VTB_BIT = 63, VTB_BITNEG = 64, ISTR_BRK = 65,
        VTB_INIZIO_PROT = 66, VTB_FINE_PROT = 67, ISTR_STACK = 69, ISTR_PROT = 70, ISTR_PUNPROT = 71,
        VTB_INIZIO_RIGA = 100
    }

    /// <summary>TipiVar indexes that the compiler tests by name.</summary>
    public enum tVAR { VAR_UINT = 2, VAR_LONG = 3, VAR_SINT = 5, VAR_STR = 7, VAR_VSD_ARRAY = 24 }

    /// <summary>Memory areas (TipiVar Code, ListVar Code).</summary>
    public enum VAR_CODE { VAR_DWORD = 2, VAR_VSD = 4, VAR_SDO = 7 }

    /// <summary>Compile levels (LivelloCompila).</summary>
    public enum eVtbLevel { VTB_L4 = 4 }
}
