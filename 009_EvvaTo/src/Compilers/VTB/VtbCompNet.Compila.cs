/*
 * Drives the VTB compiler. Compila reads a list-command file from the application path and uses
 * the version in its first line to pick the float format and a function-call definition file. It
 * loads the function table from that file, then compiles each listed module in turn through
 * Compila1. Compila1 walks a module's lines between BEGIN CODE and END CODE, strips line numbers
 * and comments, and passes each remaining line to CercaPrimoOp. LastError, Nfunc, CountTask,
 * Stream1 and the output writers are shared state between these methods, and ContrEspr and
 * ContrIfDef evaluate #IF and #IFDEF conditions against DefineArea.
 */
using System;
using System.IO;
using EvvaTo.Utility;
using ValueConverter = EvvaTo.Utility.ValueConverter;

namespace EvvaTo.Compilers.VTB
{
    /// <summary>
    /// Compilatore VTB per PLC
    /// Equivalente a COMPNET_1.EXE
    /// </summary>
    /// <remarks>
    /// Legge un file ASCII che descrive le varie funzioni e compila generando un
    /// .obj compatibile con PxHostAppl. La struttura del'algoritmo è concepita per
    /// la traduzione rapida del linguaggio bpl v2.4 in assembly ideale per l'elaborazione
    /// UC (detto SMLD (Simple Machine Language Dedicated)).
    ///
    /// I comandi previsti sono:
    ///     #body         identifica il corpo principale della funzione.
    ///     #endbody      identifica la fine del corpo principale funzione.
    ///     #param        identifica il parametro di una funzione.
    ///     #local        identifica le variabili locali di una funzione.
    ///     #if           identifica una struttura if.
    ///     #else         identifica il ramo else di una struttura if.
    ///     #endif        identifica la fine di una struttura if.
    ///     #uselib       permette l'uso di una libreria di costanti e macro indicando
    ///                   il nome del file cui riferirsi. Contiene il riferimento a una
    ///                   libreria di costanti (per esempio typedef dei tipi di errore).
    ///     #endfile      identifica la fine del file.
    /// </remarks>
    public partial class VtbCompNet
    {
        #region VTB methods

        /// <remarks>
        /// ATTENZIONE!!!
        /// Alcune porzioni di questo metodo sono duplicati in Compila1
        /// </remarks>
        public void Compila()
        {
            int moduleIndex;
            string listCmdPath = string.Empty;
            string objPath = string.Empty;
            string errorFilePath = string.Empty;
            string line = string.Empty;
            int pos;
            string ifsCallPath = string.Empty;
            string debugPath = string.Empty;
            string dbgTempPath = string.Empty;
            string exportPath = string.Empty;
            StreamReader listCmd;
            int savedNfunc = 0;

            // Configuration is loaded before anything else, and a nonzero LastError from either
            // loader stops the run before any output file is opened.
            Initialize();
            LoadCfgDbgIni();
            if (LastError != 0)
                return;
            LoadMemCfg();
            if (LastError != 0)
                return;
            listCmdPath = ApplicationPath + NAME_LIST_CMD;
            InitVar();
            // Two export files are opened once for the whole run, one for functions and one for
            // variables, and every module compiled below shares them.
            BuilderUtils.sprintf(ref exportPath, "{0}_exportfunction.exp", (object)ApplicationPath);
            ExpFunc = new StreamWriter(exportPath);
            BuilderUtils.sprintf(ref exportPath, "{0}_exportvar.exp", (object)ApplicationPath);
            ExpVar = new StreamWriter(exportPath);
            ifsCallPath = VTbSystemPath;
            moduleIndex = 0;
            LivelloCompila = 4;
            try
            {
                // If the list-command file cannot be opened, a warning is added and LastError is
                // set to 2, which separates this case from a missing function-call file (LastError
                // 1).
                listCmd = new StreamReader(listCmdPath);
            }
            catch
            {
                string ag = SyntaxError[ISTR_PLC_NE];
                AddWarning(ISTR_PLC_NE, ag);
                LastError = 2;
                return;
            }

            line = listCmd.ReadLine();
            // The first line of the list-command file is a header that carries the optional
            // USE_FULL_DEBUG marker and the version text after "v."; module names come on the
            // later lines.
            pos = BuilderUtils.InStr(0, line, " USE_FULL_DEBUG ");
            if (pos > 0)
                UseDebug = true;
            UseDebug = true;
            pos = BuilderUtils.InStr(0, line, "v.");
            line = line.Substring(0, pos + 2);
            VersListCmd = ValueConverter.Val(line.Substring(pos + 1));
            // The version selects the float format. Version 2 or lower uses 6-byte floats, the
            // base call file and TipoNg reset to 0. Version 3 uses 8-byte floats and 32-bit mode.
            // Version 4 uses 8-byte floats and picks the call file by TipoNg 1 or 2; any other
            // TipoNg appends no file name.
            if (VersListCmd <= 2)
            {
                ifsCallPath += NAME_IFS_CALL;
                LenFloat = 6;
                ChangeFloat16();
                TipoNg = 0;
            }
            if (VersListCmd == 3)
            {
                LenFloat = 8;
                ifsCallPath += NAME_IFS_CALL_WE;
                ChangeFloat();
                Is32Bit = true;
            }
            if (VersListCmd == 4)
            {
                LenFloat = 8;
                if (TipoNg == 1)
                    ifsCallPath += NAME_IFS_CALL_35;
                if (TipoNg == 2)
                    ifsCallPath += NAME_IFS_CALL_13;
                ChangeFloat32();
                Is32Bit = true;
            }
            Nfunc = 0;
            // A reader left open from an earlier run is closed so that Stream1 can be reused for
            // the call file.
            if (Stream1 != null)
            {
                Stream1.Close();
                Stream1 = null;
            }
            // A failure to open the file is swallowed here and caught by the null check below,
            // which reports error 50 with the path and sets LastError to 1.
            try
            {
                Stream1 = new StreamReader(ifsCallPath);
            }
            catch
            {
            }
            if (Stream1 == null)
            {
                string ah = SyntaxError[50] + "(" + ifsCallPath + ")";
                AddWarning(50, ah);
                LastError = 1;
                return;
            }

            // Every TabFunc slot is replaced with a fresh entry before SettaFunc fills the table
            // from the call file, one line at a time, so no entry from an earlier run survives.
            for (int index = 0; index < MAX_STRU_FUNC; index++)
                TabFunc[index] = new VtbCompNetStruFunc();
            while ((line = Stream1.ReadLine()) != null)
                SettaFunc(line, 0);
            Stream1.Close();
            Stream1 = null;
            // These counters are reset once per run. PrimaMain is then incremented after each
            // module, so it counts the modules compiled so far.
            PrimaMain = 0;
            PuntVarMain = 0;
            AddrSaveVarMain = 0;
            while ((line = listCmd.ReadLine()) != null)
            {
                // Lines containing " COD" are skipped. Every other line names a module, and only
                // its first space-separated word is kept.
                pos = BuilderUtils.InStr(0, line, " COD");
                if (pos == -1)
                {
                    pos = BuilderUtils.InStr(0, line, " ");
                    if (pos != -1)
                        line = line.Split(' ')[0];
                    _verb.SetMessage("\nBuild " + line + " module...");
                    // Each module name maps to a task number and a temporary structure name.
                    // Before version 2, taskplc is 0, pagina0 is 1 and anything else is 2. From
                    // version 2 on, taskplc is 0, pagina0 is 1 with the slow-task structure name,
                    // pagina1 is 2 and anything else is 3.
                    if (VersListCmd < 2)
                    {
                        if (line == "taskplc")
                        {
                            IsPlcFile = true;
                            CountTask = 0;
                            BuilderUtils.sprintf(ref TempNomeVarStru, "_?TASKPLC_TEMP_STRU");
                        }
                        else
                        {
                            IsPlcFile = false;
                            if (line == "pagina0")
                            {
                                BuilderUtils.sprintf(ref TempNomeVarStru, "_?TASK0_TEMP_STRU");
                                CountTask = 1;
                            }
                            else
                            {
                                BuilderUtils.sprintf(ref TempNomeVarStru, "_?TASK1_TEMP_STRU");
                                CountTask = 2;
                            }
                        }
                    }
                    else if (line == "taskplc")
                    {
                        IsPlcFile = true;
                        CountTask = 0;
                        BuilderUtils.sprintf(ref TempNomeVarStru, "_?TASKPLC_TEMP_STRU");
                    }
                    else if (line == "pagina0")
                    {
                        IsPlcFile = false;
                        CountTask = 1;
                        BuilderUtils.sprintf(ref TempNomeVarStru, "_?TASKSLOW_TEMP_STRU");
                    }
                    else
                    {
                        IsPlcFile = false;
                        if (line == "pagina1")
                        {
                            BuilderUtils.sprintf(ref TempNomeVarStru, "_?TASK0_TEMP_STRU");
                            CountTask = 2;
                        }
                        else
                        {
                            BuilderUtils.sprintf(ref TempNomeVarStru, "_?TASK1_TEMP_STRU");
                            CountTask = 3;
                        }
                    }
                    // Each module compiles from its .pre file into a .obj of the same name, and
                    // its .dbg debug file is built from a ._db temporary file.
                    BuilderUtils.sprintf(ref FileDaCompilare, "{0}{1}.pre", (object)ApplicationPath, (object)line);
                    BuilderUtils.sprintf(ref objPath, "{0}{1}.obj", (object)ApplicationPath, (object)line);
                    BuilderUtils.sprintf(ref debugPath, "{0}{1}.dbg", (object)ApplicationPath, (object)line);
                    BuilderUtils.sprintf(ref dbgTempPath, "{0}{1}._db", (object)ApplicationPath, (object)line);
                    // The ._db file gets empty struct markers and an open VAR section before
                    // compiling, so that Compila1 can append variables to it; #END VAR is written
                    // only after Compila1 returns.
                    _dbg = new StreamWriter(dbgTempPath);
                    BuilderUtils.fprintf(_dbg, "#BEGIN STRUCT\n");
                    BuilderUtils.fprintf(_dbg, "#END STRUCT\n");
                    BuilderUtils.fprintf(_dbg, "#BEGIN VAR\n");
                    Stream101 = new StreamWriter(objPath);
                    BuilderUtils.sprintf(ref errorFilePath, "{0}error{1}.err", (object)ApplicationPath, (object)moduleIndex);
                    Compila1();
                    PrimaMain++;
                    // The object file is closed before OttLevel2 reopens it by path, and the ._db
                    // file is closed before CreaDebug builds the .dbg.
                    Stream101.Flush();
                    Stream101.Close();
                    BuilderUtils.fprintf(_dbg, "#END VAR\n");
                    _dbg.Flush();
                    _dbg.Close();
                    OttLevel2(objPath);
                    CreaDebug(debugPath);
                    // Nfunc is saved after the module with task number 1 (version below 2) or 2
                    // (version 2 and up). After any module with the next task number it is reset
                    // to that value, so functions added by that module are not counted for the
                    // modules that follow.
                    if (VersListCmd < 2)
                    {
                        if (CountTask == 1)
                            savedNfunc = Nfunc;
                        if (CountTask == 2)
                            Nfunc = savedNfunc;
                    }
                    else
                    {
                        if (CountTask == 2)
                            savedNfunc = Nfunc;
                        if (CountTask == 3)
                            Nfunc = savedNfunc;
                    }
                    moduleIndex++;
                    _verb.SetMessage("Terminated");
                }
            }
            listCmd.Close();
            // The list file is closed, and killfile runs only once, after all modules are done.
            killfile();
            _verb.SetMessage("\n");
        }

        /// <summary>
        /// Compiles the current module. Per-module state is reset first, and PresetVar and
        /// PresetFile must both leave LastError and ErrorPresetVF at zero, or nothing is compiled.
        /// </summary>
        private void Compila1()
        {
            string line = string.Empty;
            int savedLineC = 0;
            PcastFloat = false;
            InitVar();
            LastElement = 0;
            PresetVar();
            if (LastError != 0)
                return;
            if (ErrorPresetVF != 0)
                return;
            PresetFile();
            if (LastError != 0)
                return;
            if (ErrorPresetVF != 0)
                return;
            Sost_Define = 0;
            EnableProperty = true;
            sbyte codeStarted = 0;
            LineC = 1;
            ContrOggetto = 0;
            StreamTemp1 = null;
            while (true)
            {
                IsAddr = 0;
                // When NormalFile is cleared, input switches to the temporary cptem.$$$ file.
                // LineC is saved so that, when that file ends, line counting resumes where the
                // main input left off and reading returns to Stream1.
                if (!NormalFile)
                {
                    StreamTemp1 = new StreamReader(GetFilePath("cptem.$$$"));
                    NormalFile = true;
                    savedLineC = LineC;
                }
                if (StreamTemp1 == null)
                {
                    line = Stream1.ReadLine();
                    if (line == null)
                        break;
                }
                else
                {
                    line = StreamTemp1.ReadLine();
                    if (line == null)
                    {
                        LineC = savedLineC;
                        StreamTemp1.Close();
                        StreamTemp1 = null;
                        continue;
                    }
                }
                // END CODE ends the module even while reading the temporary file; lines before
                // BEGIN CODE are read but ignored.
                if (line == "END CODE")
                    break;
                if (codeStarted != 0)
                {
                    if (!string.IsNullOrEmpty(line))
                    {
                        VarStep = 0;
                        // PrendiNlinea splits the source line number into NlineaReal, then the
                        // comment is removed. A line left empty only advances LineC, and every
                        // other line goes to CercaPrimoOp.
                        PrendiNlinea(line, ref NlineaReal, ref line);
                        EliminaCommento(line, ref line);
                        if (string.IsNullOrEmpty(line))
                        {
                            LineC++;
                        }
                        else
                        {
                            CercaPrimoOp(line);
                            LineC++;
                        }
                    }
                }
                else if (line == "BEGIN CODE")
                {
                    codeStarted = 1;
                }
            }
            // If CompFunc is still nonzero when input ends, error ISTR_PLC_RES is raised at the
            // last recorded line and function.
            if (CompFunc != 0)
            {
                ErrorRaise(SyntaxError[ISTR_PLC_RES], UltimaNlinea, UltimaFunc, ISTR_PLC_RES);
                AddError();
            }
        }

        /// <summary>
        /// Evaluates a #IF condition to 1 or 0. With exactly one '=', the left name is replaced by
        /// its DefineArea alias and compared as text with the right side; for example, "#IF MODE=2"
        /// with MODE aliased to 2 gives 1. Otherwise the text is a constant where anything but 0 is
        /// true and a leading '!' inverts the result, so "#IF 0" gives 0 and "#IF !0" gives 1.
        /// </summary>
        private sbyte ContrEspr(string Lint)
        {

            string[] strArray = Lint.Replace("#IF", "").Trim().Split('=');
            if (strArray.Length == 0)
                return 0;
            if (strArray.Length != 2)
            {
                bool flag = false;
                if (strArray[0].IndexOf('!') == 0)
                    flag = true;
                if (!(strArray[0].Replace("!", "") == "0"))
                    return !flag ? (sbyte)1 : (sbyte)0;
                if (!flag)
                    return 0;
                return 1;
            }
            string var = strArray[0].Trim();
            // Only the first define whose Nome matches is used, and an undefined name is compared
            // exactly as written.
            foreach (VtbCompNetStruDefine compNetStruDefine in DefineArea)
            {
                if (compNetStruDefine.Nome == var)
                {
                    var = compNetStruDefine.Alias;
                    break;
                }
            }
            string str = strArray[1].Trim();
            if (var == str)
                return 1;
            return 0;
        }

        /// <note>
        /// L'obbiettivo di questo metodo è implementare la direttiva #ifdef di C.
        /// </note>
        private bool ContrIfDef(string Lint)
        {
            // Expects the directive and the name separated by one space, as in "#ifdef DEBUG". The
            // directive is matched regardless of case, but the name must equal a Nome in
            // DefineArea exactly.
            string[] strArray = Lint.Split(' ');
            if (strArray.Length < 2)
                return false;
            string upper = strArray[0].Trim().ToUpper();
            string var = strArray[1].Trim();
            if (String.IsNullOrEmpty(upper))
                return false;
            if (upper != "#IFDEF")
                return false;
            foreach (VtbCompNetStruDefine compNetStruDefine in DefineArea)
            {
                if (compNetStruDefine.Nome == var)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
