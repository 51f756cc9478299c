/*
 * Turns the output of a controller build into the source of a .NET class library. Init reads
 * frmw.cfg from the compile directory, then memory-area bases, export lists and debug listings
 * from the directory it names. From these it collects exported functions with call addresses,
 * plain exported variables, system variables and structured variables, each with an absolute
 * address. Build then reads the function file for generic classes and copies the template into the
 * solution file, pasting generated members and classes at five marker lines, before handing the
 * file to the subclass's CompilaDll. Init must succeed before Build, and the loaders share scratch
 * struct fields and the ClassProg counter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Collections;

namespace EvvaTo.Exporters.DotNET
{
    /// <summary>
    /// Classe astratta per la generazione delle dll .NET in base ai file .exp .brk e .frmw
    /// </summary>
    public abstract class PxDotNETFrameworkGenerator : PxExporterBase
    {
        #region Protected Struct for function generation
        /// <summary>
        /// One entry of _exportfunction.exp. NomiPar and TipiPar are parallel arrays and both are
        /// null when the function takes no parameters. Addr starts at 0 and LoadAddrFunction fills
        /// it in.
        /// </summary>
        protected struct ExpF
        {
            public string Nome;
            public string Class;
            public string ParRit;
            public string[] NomiPar;
            public string[] TipiPar;
            public int Addr;
        };
        /// <summary>
        /// Describes one method to generate, as DiscrTypeFunc consumes it. It is filled either from
        /// the function file by LoadGenericFunz or converted from an ExpF in AddFunc. Help lines
        /// are emitted verbatim above the method, and Addr is kept as text because it is pasted
        /// straight into the generated call.
        /// </summary>
        protected struct Fnz
        {
            public string Nome;
            public Boolean IsReAddr;
            public string Addr;
            public string ParRet;
            /// <summary>
            /// One code per parameter: 6 for a parameter whose type name is exactly "Double", 4 for
            /// every other type. DiscrTypeFunc counts code 6 as 8 bytes and any other code as its
            /// own value in bytes.
            /// </summary>
            public byte[] TipoPar;
            public string[] NomeTipoPar;
            public string[] NomePar;
            public string[] Help;
        };
        /// <summary>
        /// Each line is comma-separated: name, class, return type, parameter count, then a name and
        /// type pair for each parameter.
        /// </summary>
        protected const string NomeExportFunction = @"_exportfunction.exp";
        protected ArrayList ExportFunction;
        protected ExpF ExportF;
        protected string[] ArrayClassFunc;
        protected const string DefaultCEVersion = "v35";
        protected const string DefaultPCVersion = "v35";
        /// <summary>
        /// These statics are shared by every generator instance. Whichever call to CheckCE or
        /// CheckPC succeeded last decides the target and the DotNetFramework text.
        /// </summary>
        protected static bool _toCE = false;
        protected static string _ceTarget = DefaultCEVersion;
        protected static string _pcTarget = DefaultPCVersion;
        protected static string _dotNetFramework = "(.NET Framework)";
        #endregion
        #region Protected Struct for generic class and function
        /// <summary>
        /// One generic class listed on the [CLASSGENERIC_FUNCTION] line. NomeIstanzia is both the
        /// field name in the generated main class and the "&lt;name&gt;=" section key in the
        /// function file. TypeClasse is the name of the generated class.
        /// </summary>
        protected struct GnStr
        {
            public string NomeIstanzia;
            public string TypeClasse;
            public Fnz[] Function;
        };
        #endregion
        #region Protected Strur for var export and var system
        /// <summary>
        /// One exported variable. Class is "Generic" when its line in _exportvar.exp holds only a
        /// name.
        /// </summary>
        protected struct ExpV
        {
            public string Nome;
            public string Class;
        };
        /// <summary>
        /// A variable with its absolute address (offset plus memory-area base). A Dimension above 1
        /// makes the generator emit an indexer class instead of a plain property.
        /// </summary>
        protected struct Vsystem
        {
            public string Nome;
            public int Addr;
            public string Type;
            public int Dimension;
            public string ClassName;
        };
        /// <summary>
        /// A structured variable declared under "#TYPE DEF". Dimension is the element count and
        /// TotalByte the size of one element. AllocateStructVtb uses TotalByte as the stride
        /// between elements. StruVar receives the members as Vsystem values.
        /// </summary>
        protected struct StruVtb
        {
            public string Nome;
            public int Dimension;
            public int TotalByte;
            public ArrayList StruVar;
        };
        /// <summary>
        /// Base address of each memory area, parsed as hexadecimal from mem.cfg. An area missing
        /// from the file stays 0.
        /// </summary>
        protected struct cfg
        {
            public int Code;
            public int Data;
            public int Vcb;
            public int System;
            public int Static;
            public int Log;
            public int Fardata;
        };
        /// <summary>
        /// The #VERSIONE and #TIPOH values read from cfgdbg.ini.
        /// </summary>
        protected struct dbg
        {
            public string VersVtb;
            public string TipoHardware;
        };
        /// <summary>
        /// One variable per line: a name, optionally followed by a space and a class name.
        /// </summary>
        protected const string NomeExportVar = @"_exportvar.exp";
        protected ArrayList ExportVar;
        protected ExpV ExportV;
        protected Vsystem GenericVar;
        protected ArrayList ArrayGenericVar;
        protected string[] ArrayClass;
        /// <summary>
        /// Running number for the generated PropParam classes. InsertStru, InsertGenericVar and
        /// InsertSystemVar first predict the names from it and then restore it. The Crea* methods
        /// that follow consume the same numbers in the same order, so declarations and class
        /// definitions line up.
        /// </summary>
        protected int ClassProg;
        /// <summary>
        /// Filled with the _SYSTEM_ variables by LoadVarSystem. AddFunc later points it at each
        /// structure's member list in turn before calling InsertStru.
        /// </summary>
        protected ArrayList VarSystem;
        protected Vsystem StruSystemVar;
        protected ArrayList ListStruVtb;
        protected StruVtb StruVarVtb;
        protected string DirVtb;
        protected dbg CfgDbg;
        /// <summary>
        /// Stays null when the function file lists no generic classes, and every user checks for
        /// that.
        /// </summary>
        protected GnStr[] GenericClass;
        protected cfg MemCfg;
        protected string _nomeClasse = String.Empty;
        #endregion

        /// <summary>
        /// Compile directory from the configuration. LoadFunzFile prefixes FunctionFile with it.
        /// </summary>
        protected string PathBuild = String.Empty;

        protected string _templateCodeFile = "";

        /// <summary>
        /// Compila il sorgente generato
        /// </summary>
        /// <param name="SourceFile">File sorgente da compilare</param>
        protected abstract void CompilaDll(string SourceFile);

        /// <summary>
        /// Ctor..
        /// </summary>
        public PxDotNETFrameworkGenerator()
        {
            // Only a file name. Init joins it with the application base directory to get the
            // fallback template path.
            _templateCodeFile = "NgSerie.ngs";
        }
        /// <summary>
        /// Check for Pocket PC
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool CheckCE(string str)
        {
            _toCE = false;
            if (!string.IsNullOrEmpty(str) && str.IndexOf("WCE") == 0)
            {
                _toCE = true;
                _ceTarget = DefaultCEVersion;
                if (str.IndexOf(":") > 0)
                {
                    string [] x = str.Split(':');
                    if( x.Length > 1 )
                    {
                        // Only the text after the first colon is checked, and it must match
                        // exactly.
                        if( x[1] == "v20" || x[1] == "v35" )
                        {
                            _ceTarget = x[1];
                        }
                    }
                }
                _dotNetFramework = "(.NET Compact framework " + _ceTarget + ")";
                return true;
            }
            return false;
        }
        /// <summary>
        /// Check for PC
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool CheckPC(string str)
        {
            if( !string.IsNullOrEmpty(str) && str.IndexOf("PC") == 0 )
            {
                _toCE = false;
                _pcTarget = DefaultPCVersion;
                if (str.IndexOf(":") > 0)
                {
                    string []x = str.Split(':');
                    if( x.Length > 1)
                    {
                        if( x[1] == "v35" )
                        {
                            _pcTarget = x[1];
                        }
                    }
                }
                _dotNetFramework = "(.NET Framework " + _pcTarget + ")";
                return true;
            }
            return false;
        }
        /// <summary>
        /// The name of class generates
        /// </summary>
        public string NomeClasse
        {
            get
            {
                return _nomeClasse;
            }
        }
        /// <summary>
        /// Tipo di estensione .NET in uso...
        /// </summary>
        public static string DotNetFramework
        {
            get
            {
                return (_dotNetFramework);
            }
        }
        /// <summary>
        /// The template C # source file used for generation
        /// </summary>
        public string TemplateFile
        {
            get
            {
                return _templateCodeFile;
            }
        }
        /// <summary>
        /// Inizializza l'oggetto per la generazione
        /// </summary>
        /// <param name="cfg">Struttura di configurazione</param>
        /// <param name="verb">Interfaccia IPxVerbose per ricevere i messaggi d'errore</param>
        /// <returns>Vero o falso</returns>
        public override bool Init(PxBuildFileManager cfg, IPxVerbose verb)
        {
            // A null verb keeps whatever _verb already holds.
            if (verb != null)
            {
                _verb = verb;
            }

            // The reference is stored before the null test, so a null cfg still replaces any
            // earlier one.
            _cfg = cfg;

            if (_cfg == null)
            {
                RaiseBuildExportFailed(new BuildEventArgs("Provider esportazione non valido"));
                return false;
            }

            // The address lists are recreated, so a repeated Init does not append to results from
            // an earlier run.
            ClassProg = 0;

            VarSystem = new ArrayList();
            ListStruVtb = new ArrayList();
            ExportVar = new ArrayList();
            ExportFunction = new ArrayList();

            PathBuild = _cfg.FrameworkData.CompileDir;
            // frmw.cfg is the only file read from the compile directory. The other inputs come
            // from DirVtb, its third line.
            string PathCfg = PathBuild + System.IO.Path.DirectorySeparatorChar + "frmw.cfg";
            // The template shipped in the program's folder beside EvvaTo.dll, used when the
            // configuration names none.
            string PathCs = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TemplateFile);

            bool retCode = false;

            try
            {
                // The order matters. LoadCfgFile sets DirVtb for every later loader, and
                // LoadMemCfg must precede all address arithmetic. LoadExpFunction feeds
                // LoadAddrFunction and PrendiClassiFunc. LoadVarStruVtb removes structure names
                // from ExportVar, so PrendiClassi and LoadGenericVar see only plain variables. A
                // loader that raises the failure event and returns does not stop the sequence.
                if (File.Exists(PathCfg) == true)
                {
                    LoadCfgFile(PathCfg, PathCs);
                    LoadMemCfg();
                    LoadExpVar();
                    LoadExpFunction();
                    LoadAddrFunction();
                    PrendiClassiFunc();
                    LoadVarSystem();
                    LoadStruVtb();
                    LoadVarStruVtb();
                    PrendiClassi();
                    LoadGenericVar();
                    LoadFunzFile();
                    // Publishes the class name taken from the second line of frmw.cfg.
                    _cfg.FrameworkData.ClassName = _nomeClasse;
                    retCode = true;
                }
                else
                {
                    RaiseBuildExportFailed(new BuildEventArgs("File frmw.cfg NON TROVATO..."));
                }
            }
            catch (Exception ex)
            {
                // Any exception from a loader, such as a bad number or a missing file, becomes a
                // failure event, and Init returns false.
                RaiseBuildExportFailed(new BuildEventArgs(ex.Message));
            }
            
            return retCode;
        }

        /// <summary>
        /// frmw.cfg holds the output project directory, the solution name, the debug directory and
        /// the target string, one per line. The solution name also becomes the generated class
        /// name. PathCs becomes the template when the configuration names none.
        /// </summary>
        protected void LoadCfgFile(string Path, string PathCs)
        {
            string Str1, Str2;
            // ReadLine gives null past the end of the file. CheckCE and CheckPC both treat a null
            // target line as no match.
            TextReader Cfg = File.OpenText(Path);
            Str1 = Cfg.ReadLine();	// Dir Prj Compilazione
            Str2 = Cfg.ReadLine();  // Solution Name senza estensione
            DirVtb = Cfg.ReadLine();
            string temp = Cfg.ReadLine();
            CheckCE(temp);
            CheckPC(temp);
            Cfg.Close();

            // Only the first three lines are required; the target line may be absent.
            if (Str1 == null || Str2 == null || DirVtb == null)
            {
                throw new Exception("File frmw.cfg non corretto...");
            }

            // For example, first line "Out" and second line "Plant" give the solution path "Out" +
            // separator + "Plant.cs" and the class name "Plant".
            _cfg.FrameworkData.SolutionName = Str1 + System.IO.Path.DirectorySeparatorChar + Str2 + ".cs";
            _nomeClasse = Str2;
            if (string.IsNullOrEmpty(_cfg.FrameworkData.TemplateFile))
                _cfg.FrameworkData.TemplateFile = PathCs;
        }

        /// <summary>
        /// A missing mem.cfg raises the failure event and returns with every base unchanged, 0 on a
        /// first run, so all later addresses are bare offsets.
        /// </summary>
        protected void LoadMemCfg()
        {
            string Path = DirVtb + System.IO.Path.DirectorySeparatorChar + "mem.cfg";
            if (File.Exists(Path) == false)
            {
                RaiseBuildExportFailed(new BuildEventArgs("File Mem.cfg non trovato... Impossibile continuare."));
                return;
            }
            //apri il file
            string[] Cfg = File.ReadAllLines(Path);

            // Each area is found by its keyword, as the linkers find it. The link step leaves the
            // target memory file's areas in its order, and LOG or FARDATA may be missing (0).
            MemCfg.Code = Discr(Cfg, "CODE");
            MemCfg.Data = Discr(Cfg, "DATA");
            MemCfg.Vcb = Discr(Cfg, "VCB");
            MemCfg.System = Discr(Cfg, "SYSTEM");
            MemCfg.Static = Discr(Cfg, "STATIC");
            MemCfg.Log = Discr(Cfg, "LOG");
            MemCfg.Fardata = Discr(Cfg, "FARDATA");
        }

        /// <summary>
        /// A missing file leaves ExportVar empty, and then LoadStruVtb, PrendiClassi and
        /// LoadGenericVar return at once. The split is on single spaces, so an empty line adds an
        /// entry with an empty name and class "Generic".
        /// </summary>
        protected void LoadExpVar()
        {
            string Path = DirVtb + System.IO.Path.DirectorySeparatorChar + NomeExportVar;
            string Temp;
            string[] sVar;
            StreamReader StrRead;

            if (File.Exists(Path) == false)
            {
                return;
            }

            StrRead = new StreamReader(Path);
            while (StrRead.EndOfStream == false)
            {
                Temp = StrRead.ReadLine();
                // Extra words after the second one are ignored.
                sVar = Temp.Split(' ');
                if (sVar.Length > 1)
                {
                    ExportV.Nome = sVar[0];
                    ExportV.Class = sVar[1];
                }
                else
                {
                    ExportV.Nome = sVar[0];
                    ExportV.Class = "Generic";
                }
                // ExportV is a struct field, so Add stores a boxed copy and reusing the field for
                // the next line is harmless.
                ExportVar.Add(ExportV);
            }
            StrRead.Close();
        }

        /// <summary>
        /// Fills in ExpF.Addr from pagina1.BRK (named as the linkers write it) lines shaped like
        /// "x x BRK-4 &amp;name #addr". It must run after LoadExpFunction. Any parse error silently
        /// stops the scan, leaving the remaining addresses at 0.
        /// </summary>
        protected void LoadAddrFunction()
        {
            string Path, Temp;
            string[] FieldVar;
            StreamReader StrRead;

            if (ExportFunction.Count == 0)
            {
                return;
            }

            Path = DirVtb + System.IO.Path.DirectorySeparatorChar + "pagina1.BRK";
            if (File.Exists(Path) == false)
            {
                RaiseBuildExportFailed(new BuildEventArgs("File pagina1.brk non trovato... (compilare in modalita' full debug) Impossibile continuare."));
                return;
            }
            //apri il file
            StrRead = new StreamReader(Path);
            try
            {
                while (!StrRead.EndOfStream)
                {
                    // Removing empty entries lets runs of spaces act as one separator. Lines with
                    // fewer than five fields are skipped.
                    FieldVar = StrRead.ReadLine().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (FieldVar.Length < 5)
                    {
                        continue;
                    }
                    Temp = FieldVar[3];
                    // RemoveEmptyEntries guarantees the field is not empty, so indexing its first
                    // character is valid.
                    if (Temp[0] == '&')
                    {
                        Temp = Temp.Replace('&', ' ').Trim();
                        for (int i = 0; i < ExportFunction.Count; i++)
                        {
                            ExportF = (ExpF)ExportFunction[i];
                            // Every export with that name is updated, and a later matching line
                            // overwrites an earlier address.
                            if ((ExportF.Nome == Temp) && (FieldVar[2] == "BRK-4"))
                            {
                                Temp = FieldVar[4].Replace('#', ' ').Trim();
                                // The number after '#' is read as decimal, so "#1234" gives 1234.
                                ExportF.Addr = int.Parse(Temp);
                                // ArrayList holds boxed copies, so the changed struct must be
                                // stored back, or the address is lost.
                                ExportFunction[i] = ExportF;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            StrRead.Close();
        }

        /// <summary>
        /// For example, the line "Start,Motor,INT,2,speed,INT,dir,UCHAR" yields Nome "Start", Class
        /// "Motor", ParRit "Int16", NomiPar [speed, dir] and TipiPar [Int16, Byte]. A missing file
        /// leaves ExportFunction empty.
        /// </summary>
        protected void LoadExpFunction()
        {
            string Path, Temp;
            string[] FieldVar;
            StreamReader StrRead;
            int NumPar;
            int i;

            Path = DirVtb + System.IO.Path.DirectorySeparatorChar + NomeExportFunction;
            if (File.Exists(Path) == false)
            {
                return;
            }

            StrRead = new StreamReader(Path);
            while (StrRead.EndOfStream == false)
            {
                Temp = StrRead.ReadLine();
                // Only truly empty lines are skipped. A line with fewer fields than its count
                // implies throws IndexOutOfRange, which Init reports.
                if (Temp == "")
                {
                    continue;
                }
                FieldVar = Temp.Split(',');
                ExportF.Nome = FieldVar[0];
                ExportF.Class = FieldVar[1];
                ExportF.ParRit = FieldVar[2];
                ExportF.ParRit = Normalize(ExportF.ParRit);
                NumPar = int.Parse(FieldVar[3]);
                if (NumPar > 0)
                {
                    // Fresh arrays for each line keep entries from sharing parameter arrays
                    // through the reused ExportF field.
                    ExportF.NomiPar = new string[NumPar];
                    ExportF.TipiPar = new string[NumPar];
                    i = 0;
                    // j walks the fields two at a time: name at 4 + j, type at 5 + j.
                    for (int j = 0; j < NumPar * 2; j = j + 2)
                    {
                        ExportF.NomiPar[i] = FieldVar[4 + j];
                        ExportF.TipiPar[i] = FieldVar[5 + j];
                        ExportF.TipiPar[i] = Normalize(ExportF.TipiPar[i]);
                        i++;
                    }
                }
                else
                {
                    ExportF.NomiPar = null;
                    ExportF.TipiPar = null;
                }
                ExportFunction.Add(ExportF);
            }
            StrRead.Close();

        }

        /// <summary>
        /// Maps the export file's type keywords to .NET type names. FLOAT becomes Double, and an
        /// unrecognised keyword gives an empty string.
        /// </summary>
        protected string Normalize(string Temp)
        {
            if (Temp == "VOID")
                return ("void");
            if (Temp == "CHAR")
                return ("SByte");
            if (Temp == "UCHAR")
                return ("Byte");
            if (Temp == "INT")
                return ("Int16");
            if (Temp == "UINT")
                return ("UInt16");
            if (Temp == "LONG")
                return ("Int32");
            if (Temp == "FLOAT")
                return ("Double");
            return ("");
        }

        /// <summary>
        /// A linear search that returns the index of the first variable with that exact name, or
        /// -1. It overwrites the ExportV field as scratch.
        /// </summary>
        protected int CheckVarExp(string NomeVar)
        {
            for (int i = 0; i < ExportVar.Count; i++)
            {
                ExportV = (ExpV)ExportVar[i];
                if (ExportV.Nome == NomeVar)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Collects the distinct class names of the exported variables in first-seen order, growing
        /// the array by one slot per new name. For example, classes Generic, Motor, Generic give
        /// [Generic, Motor]. The array stays null when there are no variables.
        /// </summary>
        protected void PrendiClassi()
        {
            if (ExportVar.Count == 0)
                return;
            string[] Temp;
            bool Inserita;
            for (int i = 0; i < ExportVar.Count; i++)
            {
                ExportV = (ExpV)ExportVar[i];
                if (ArrayClass == null)
                {
                    ArrayClass = new string[1];
                    ArrayClass[0] = ExportV.Class;
                }
                else
                {
                    Inserita = false;
                    for (int j = 0; j < ArrayClass.Length; j++)
                    {
                        if (ArrayClass[j] == ExportV.Class)
                            Inserita = true;
                    }
                    if (Inserita == false)
                    {
                        // Arrays cannot grow in place, so the old contents are copied into a new
                        // array one slot larger.
                        Temp = (string[])ArrayClass.Clone();
                        ArrayClass = new string[Temp.Length + 1];
                        Temp.CopyTo(ArrayClass, 0);
                        ArrayClass[Temp.Length] = ExportV.Class;
                    }
                    
                }
            }
        }

        /// <summary>
        /// Same collection as PrendiClassi, but over the exported functions. Each name becomes a
        /// generated class _Name holding its functions.
        /// </summary>
        protected void PrendiClassiFunc()
        {
            if (ExportFunction.Count == 0)
                return;
            string[] Temp;
            bool Inserita;
            for (int i = 0; i < ExportFunction.Count; i++)
            {
                ExportF = (ExpF)ExportFunction[i];
                if (ArrayClassFunc == null)
                {
                    ArrayClassFunc = new string[1];
                    ArrayClassFunc[0] = ExportF.Class;
                }
                else
                {
                    Inserita = false;
                    for (int j = 0; j < ArrayClassFunc.Length; j++)
                    {
                        if (ArrayClassFunc[j] == ExportF.Class)
                            Inserita = true;
                    }
                    if (Inserita == false)
                    {
                        Temp = (string[])ArrayClassFunc.Clone();
                        ArrayClassFunc = new string[Temp.Length + 1];
                        Temp.CopyTo(ArrayClassFunc, 0);
                        ArrayClassFunc[Temp.Length] = ExportF.Class;
                    }

                }
            }
        }

        /// <summary>
        /// Every line of pagina1.dbg that starts with "_SYSTEM_" after trimming is parsed by
        /// SplitLine into VarSystem. A missing file raises the failure event, leaves VarSystem
        /// empty and does not stop Init.
        /// </summary>
        protected void LoadVarSystem()
        {
            string Path, Temp;
            StreamReader StrRead;
            Path = DirVtb + System.IO.Path.DirectorySeparatorChar + "pagina1.dbg";
            if (File.Exists(Path) == false)
            {
                RaiseBuildExportFailed(new BuildEventArgs("File pagina1.dbg non trovato... Impossibile continuare."));
                return;
            }
            //apri il file
            StrRead = new StreamReader(Path);

            while (StrRead.EndOfStream == false)
            {
                Temp = StrRead.ReadLine();
                Temp = Temp.Trim();
                if (Temp.IndexOf("_SYSTEM_") == 0)
                    SplitLine(Temp);
            }
            StrRead.Close();
        }

        /// <summary>
        /// Reads structure headers from pagina1.dbg. A "#TYPE DEF" line arms Test for exactly one
        /// following line, read as "name dimension totalbytes", and "#END STRUCT" ends the scan.
        /// For example, "Recipe 10 24" gives 10 elements of 24 bytes, kept only if Recipe is an
        /// exported variable. There is no existence check here, so a missing file throws into
        /// Init's handler.
        /// </summary>
        protected void LoadStruVtb()
        {
            string Path, Temp;
            string[] FieldVar;
            StreamReader StrRead;
            int Test = 0;
            if (ExportVar.Count == 0)
                return;
            Path = DirVtb + System.IO.Path.DirectorySeparatorChar + "pagina1.dbg";
            StrRead = new StreamReader(Path);
            while (StrRead.EndOfStream == false)
            {
                Temp = StrRead.ReadLine();
                if (Temp.Contains("#TYPE DEF"))
                {
                    Test = 10;
                    // The header line itself carries no data.
                    continue;
                }
                if (Temp.Contains("#END TYPE"))
                {
                    Test = 0;
                }
                if (Temp.Contains("#END STRUCT"))
                {
                    StrRead.Close();
                    return;
                }
                if (Test == 10)
                {
                    // Fields are split on single spaces, so the header values must be separated by
                    // exactly one space.
                    FieldVar = Temp.Split(' ');
                    StruVarVtb.Nome = FieldVar[0];
                    if (CheckVarExp(StruVarVtb.Nome) >= 0)
                    {
                        StruVarVtb.Dimension = int.Parse(FieldVar[1]);
                        StruVarVtb.TotalByte = int.Parse(FieldVar[2]);
                        ListStruVtb.Add(StruVarVtb);
                    }
                    // Disarming here means only the first line after each header is read as a
                    // structure.
                    Test = 0;
                }
            }
            StrRead.Close();
        }

        /// <summary>
        /// For each structure, rescans pagina1.dbg from the start. After "#BEGIN VAR", any line
        /// containing "Name." is a member with fields name, offset, type, area code and dimension.
        /// For example, "Recipe.speed,4,INT,1,1" with a Data base of 0x100 gives member speed at 4
        /// + 256 = 260.
        /// </summary>
        protected void LoadVarStruVtb()
        {
            string Path, Temp, CompareClass;
            string[] FieldVar;
            Boolean InVar;
            int Index;
            StreamReader StrRead;

            if (ListStruVtb.Count == 0)
                return;
            Path = DirVtb + System.IO.Path.DirectorySeparatorChar + "pagina1.dbg";
            for (int i = 0; i < ListStruVtb.Count; i++)
            {
                StruVarVtb = (StruVtb)ListStruVtb[i];
                CompareClass = StruVarVtb.Nome + ".";
                StrRead = new StreamReader(Path);
                InVar = false;
                // A new list per structure, because StruVarVtb is a reused struct field.
                StruVarVtb.StruVar = new ArrayList();
                while (StrRead.EndOfStream == false)
                {
                    Temp = StrRead.ReadLine();
                    if (Temp.Contains("#BEGIN VAR"))
                    {
                        InVar = true;
                        continue;
                    }
                    if ((InVar) && (Temp.Contains(CompareClass) == true))
                    {
                        // Removing the "Name." prefix leaves "speed,4,INT,1,1" for the comma
                        // split.
                        Temp = Temp.Replace(CompareClass, " ").Trim();
                        FieldVar = Temp.Split(',');
                        StruSystemVar.Nome = FieldVar[0];
                        // The area code selects the base: 1 adds Data, 8 adds Static and 3 adds
                        // Vcb.
                        if (FieldVar[3] == "1")
                        {
                            StruSystemVar.Addr = int.Parse(FieldVar[1]) + MemCfg.Data;
                        }
                        if (FieldVar[3] == "8")
                        {
                            StruSystemVar.Addr = int.Parse(FieldVar[1]) + MemCfg.Static;
                        }
                        if (FieldVar[3] == "3")
                        {
                            StruSystemVar.Addr = int.Parse(FieldVar[1]) + MemCfg.Vcb;
                        }
                        StruSystemVar.Type = FieldVar[2];
                        StruSystemVar.Dimension = int.Parse(FieldVar[4]);
                        StruVarVtb.StruVar.Add(StruSystemVar);
                        // Taking the structure out of ExportVar keeps it from also being generated
                        // as a plain variable. After the first member removes it, the lookup
                        // returns -1 for the rest.
                        Index = CheckVarExp(StruVarVtb.Nome);
                        if (Index >= 0)
                        {
                            ExportVar.RemoveAt(Index);
                        }
                    }
                }
                // The modified copy must go back into the ArrayList, or the member list would be
                // lost.
                ListStruVtb[i] = StruVarVtb;
                StrRead.Close();
            }
        }

        /// <summary>
        /// For each plain exported variable still in ExportVar, rescans pagina1.dbg after "#BEGIN
        /// VAR" for lines whose first comma field is exactly that name. It computes the absolute
        /// address with the same area-code rule as LoadVarStruVtb. Every matching line adds an
        /// entry, tagged with the variable's class.
        /// </summary>
        protected void LoadGenericVar()
        {
            if (ExportVar.Count == 0)
                return;
            string Path, Temp;
            string[] FieldVar;
            Boolean InVar;
            StreamReader StrRead;

            Path = DirVtb + System.IO.Path.DirectorySeparatorChar + "pagina1.dbg";
            // Created only when there are variables. InsertGenericVar is reached only when
            // ArrayClass is set, which implies the same.
            ArrayGenericVar = new ArrayList();
            for (int i = 0; i < ExportVar.Count; i++)
            {
                ExportV = (ExpV)ExportVar[i];
                StrRead = new StreamReader(Path);
                InVar = false;
                while (StrRead.EndOfStream == false)
                {
                    Temp = StrRead.ReadLine();
                    if (Temp.Contains("#BEGIN VAR"))
                    {
                        InVar = true;
                        continue;
                    }
                    if (InVar == true)
                    {
                        FieldVar = Temp.Split(',');
                        // Later fields are indexed only after the name matches, so shorter
                        // unrelated lines in the section are harmless.
                        if (FieldVar[0] == ExportV.Nome)
                        {
                            GenericVar.Nome = FieldVar[0];
                            if (FieldVar[3] == "1")
                            {
                                GenericVar.Addr = int.Parse(FieldVar[1]) + MemCfg.Data;
                            }
                            if (FieldVar[3] == "8")
                            {
                                GenericVar.Addr = int.Parse(FieldVar[1]) + MemCfg.Static;
                            }
                            if (FieldVar[3] == "3")
                            {
                                GenericVar.Addr = int.Parse(FieldVar[1]) + MemCfg.Vcb;
                            }
                            GenericVar.Type = FieldVar[2];
                            GenericVar.Dimension = int.Parse(FieldVar[4]);
                            GenericVar.ClassName = ExportV.Class;
                            ArrayGenericVar.Add(GenericVar);
                        }
                    }
                }
                StrRead.Close();
            }

        }

        /// <summary>
        /// Parses "name,offset,type,field,dimension" and adds the System base to the offset. The
        /// fourth field is ignored. For example, "_SYSTEM_A,16,LONG,0,1" with System at 0x2000
        /// gives address 16 + 8192 = 8208.
        /// </summary>
        protected void SplitLine(string Temp)
        {
            string[] FieldVar;
            FieldVar = Temp.Split(',');
            StruSystemVar.Nome = FieldVar[0];
            StruSystemVar.Addr = int.Parse(FieldVar[1]) + MemCfg.System;
            StruSystemVar.Type = FieldVar[2];
            StruSystemVar.Dimension = int.Parse(FieldVar[4]);
            VarSystem.Add(StruSystemVar);
        }

        /// <summary>
        /// Finds the line whose first field is the keyword and parses the next token as
        /// hexadecimal. Example: "CODE 1A00 ..." gives 0x1A00 = 6656. No such line gives 0.
        /// </summary>
        protected int Discr(string[] Cfg, string Code)
        {
            foreach (string Temp in Cfg)
            {
                string[] Campi = Temp.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                // A second token that is not valid hexadecimal makes Convert throw, and Init
                // reports the exception.
                if (Campi.Length > 1 && Campi[0] == Code)
                    return (Convert.ToInt32(Campi[1], 16));
            }
            return 0;
        }

        /// <summary>
        /// Reads cfgdbg.ini, where "#VERSIONE x" and "#TIPOH y" set CfgDbg. Any line with fewer
        /// than two space-separated fields, an empty one included, throws, and Init reports it.
        /// </summary>
        protected void LoadFunzFile()
        {
            string Line;
            string[] FieldLine;
            TextReader CfgIni;

            string Path2 = DirVtb + System.IO.Path.DirectorySeparatorChar + "cfgdbg.ini";
            if (File.Exists(Path2) == false)
            {
                throw new Exception("File cfgdbg.ini inesistente...");
            }
            CfgDbg.VersVtb = "";
            CfgDbg.TipoHardware = "";
            CfgIni = File.OpenText(Path2);
            // Unrecognised keywords are accepted and ignored. A repeated keyword keeps its last
            // value.
            while ((Line = CfgIni.ReadLine()) != null)
            {
                FieldLine = Line.Split(' ');
                if (FieldLine.Length < 2)
                {
                    throw new Exception("@_File cfgdbg.ini non corretto...");
                }
                if (FieldLine[0] == "#VERSIONE")
                {
                    CfgDbg.VersVtb = FieldLine[1];
                }
                if (FieldLine[0] == "#TIPOH")
                {
                    CfgDbg.TipoHardware = FieldLine[1];
                }
            }
            CfgIni.Close();
            if (CfgDbg.VersVtb == null || CfgDbg.TipoHardware == null)
            {
                throw new Exception("@_File cfgdbg.ini non corretto...");
            }
            // Turns the configured function file name into a path under the compile directory. For
            // example, "plant.fnz" becomes PathBuild + separator + "plant.fnz". The prefix is
            // added each time Init reaches this point.
            _cfg.FrameworkData.FunctionFile = PathBuild + System.IO.Path.DirectorySeparatorChar + _cfg.FrameworkData.FunctionFile;
        }
        /// <summary>
        /// Esegui la generazione della dll
        /// </summary>
        /// <param name="verb">Interfaccia IPxVerbose per ricevere i messaggi d'errore o di stato</param>
        /// <returns>Vero o falso</returns>
        public override bool Build(IPxVerbose verb)
        {
            if (verb != null)
            {
                _verb = verb;
            }

            BuildEventArgs be = new BuildEventArgs();
            be.Message = "--- Build export library for .NET ---\n";
            RaiseBuildExporting(be);

            if (_cfg.FrameworkData.FunctionFile == "")
            {
                RaiseBuildExportFailed(new BuildEventArgs("@_OCCORRE INSERIRE UN FILE FNZ"));
                return (false);
            }
            if (_cfg.FrameworkData.TemplateFile == "")
            {
                RaiseBuildExportFailed(new BuildEventArgs("@_OCCORRE INSERIRE UN FILE MODELLO DI CLASSE NG - CS -"));
                return (false);
            }
            if (_cfg.FrameworkData.SolutionName == "")
            {
                RaiseBuildExportFailed(new BuildEventArgs("@_OCCORRE INSERIRE UN NOME PER LA SOLUZIONE FINALE"));
                return (false);
            }
            // The generated file is created over SolutionName while the template is still being
            // read, so both must not be the same path.
            if (_cfg.FrameworkData.SolutionName == _cfg.FrameworkData.TemplateFile)
            {
                RaiseBuildExportFailed(new BuildEventArgs("@_NOME DUPLICATO TRA SOLUZIONE E MODELLO DI CLASSE"));
                return (false);
            }
            // LoadGeneric fails when the function file is missing, lacks the header line, or has
            // no [CLASSGENERIC_FUNCTION]= line.
            if (LoadGeneric() == false)
            {
                RaiseBuildExportFailed(new BuildEventArgs("@_FILE FNZ NON VALIDO SECTION [CLASSGENERIC_FUNCTION]"));
                return (false);
            }
            if (GenericClass != null)
            {
                // Each class must have its "<name>=" section, or Build stops with that section
                // named in the message.
                for (int i = 0; i < GenericClass.Length; i++)
                {
                    if (LoadGenericFunz(GenericClass[i].NomeIstanzia, i) == false)
                    {
                        RaiseBuildExportFailed(new BuildEventArgs("FILE FNZ NON VALIDO SECTION <" + GenericClass[i].NomeIstanzia + ">"));
                        return (false);
                    }
                }
            }
            AddFunc();
            CompilaDll(_cfg.FrameworkData.SolutionName);
            return (true);
        }

        /// <summary>
        /// Returns the 1-based Line-th line of the file, trimmed, or an empty string when the file
        /// is shorter.
        /// </summary>
        protected string GetLine(string Path, int Line)
        {
            String Temp;
            StreamReader StrFile;
            int Count = 0;

            StrFile = new StreamReader(Path);
            while (StrFile.EndOfStream == false)
            {
                Temp = StrFile.ReadLine();
                Count++;
                if (Count == Line)
                {
                    StrFile.Close();
                    return (Temp.Trim());
                }
            }
            StrFile.Close();
            return ("");
        }

        /// <summary>
        /// Drops the last three characters and appends ".dll", so "Plant.cs" gives "Plant.dll". A
        /// name shorter than three characters throws.
        /// </summary>
        protected string PrendiNomeDll(string Nome)
        {
            return(Nome.Substring(0,Nome.Length-3)+".dll");
        }

        /// <summary>
        /// A line-driven state machine over the function file. State 0 requires the header. State
        /// 10 finds "&lt;name&gt;=N" and allocates N functions. State 15 reads "#HELPSECTION=h",
        /// and state 18 copies h help lines. State 20 reads one function line, then returns to 15
        /// until N functions are read. Reaching the end of the file first returns false.
        /// </summary>
        protected bool LoadGenericFunz(string NomeFunz, int Index)
        {

            int NumFnz;
            int TrovaFnz; //Trova funzione
            int NumFunc;
            int HelpSection;
            int k;
            Fnz TFnz;

            NumFunc = 0;
            TrovaFnz = 0;
            NumFnz = 0;
            k = 0;
            HelpSection = 0;

            if (File.Exists(_cfg.FrameworkData.FunctionFile) == false)
            {
                return (false);
            }
            string RowLine;
            // For example, the instance name "Axis" gives the key "<Axis>=".
            string FieldNameFunz = "<" + NomeFunz + ">=";
            string[] FieldVar;
            TextReader sFnz;
            sFnz = File.OpenText(_cfg.FrameworkData.FunctionFile);

            TrovaFnz = 0;
            while (true)
            {
                RowLine = sFnz.ReadLine();
                if (RowLine == null)
                {
                    sFnz.Close();
                    return (false);
                }
                RowLine = RowLine.Trim();
                // Blank and ';' lines are skipped in every state, so help text lines cannot begin
                // with ';'.
                if (RowLine.Length == 0 || RowLine[0] == ';')
                    continue;
                switch (TrovaFnz)
                {
                    case 0:
                        {
                            //test per controllo validità file FNZ
                            if (RowLine.IndexOf("[VELRAZO IFS_FRAMEWORK]") == -1)
                            {
                                sFnz.Close();
                                return (false);
                            }
                            TrovaFnz = 10;
                            break;
                        }

                    case 10:
                        {
                            //Inizio della zona di funzione appartenente alla classe
                            if (RowLine.IndexOf(FieldNameFunz) != -1)
                            {
                                // For example, "<Axis>=3" gives NumFunc 3.
                                RowLine = RowLine.Replace(FieldNameFunz, " ").Trim();
                                NumFunc = int.Parse(RowLine);
                                GenericClass[Index].Function = new Fnz[NumFunc];
                                TrovaFnz = 15;
                                break;
                            }
                            break;
                        }
                    case 15:
                        {
                            //Cerco ''#HELPSECTION"
                            if (RowLine.IndexOf("#HELPSECTION=") == -1)
                            {
                                sFnz.Close();
                                return (false);
                            }
                            RowLine = RowLine.Replace("#HELPSECTION=", " ").Trim();
                            HelpSection = int.Parse(RowLine);
                            //Alloco la matrice
                            if (HelpSection == 0)
                            {
                                TrovaFnz = 20;
                                break;
                            }
                            GenericClass[Index].Function[NumFnz].Help = new string[HelpSection];
                            k = 0;
                            TrovaFnz = 18;
                            break;
                        }
                    case 18:
                        {
                            // Help lines are stored trimmed and emitted with two tabs into the
                            // generated source, so they must be valid C# there.
                            GenericClass[Index].Function[NumFnz].Help[k++] = RowLine;
                            if (k == HelpSection)
                            {
                                TrovaFnz = 20;
                            }
                            break;
                        }
                    case 20:
                        {
                            //Leggo le proprietà della funzione
                            FieldVar = RowLine.Split(',');
                            // A function line needs at least name, address, return type and
                            // parameter count.
                            if (FieldVar.Length < 4)
                            {
                                sFnz.Close();
                                return false;
                            }
                            GenericClass[Index].Function[NumFnz].Nome = FieldVar[0];
                            // A leading '#' sets IsReAddr and is stripped, so "#1200" gives Addr
                            // "1200".
                            if (FieldVar[1][0] != '#')
                            {
                                GenericClass[Index].Function[NumFnz].Addr = FieldVar[1];
                                GenericClass[Index].Function[NumFnz].IsReAddr = false;
                            }
                            else
                            {
                                FieldVar[1] = FieldVar[1].Replace("#", " ").Trim();
                                GenericClass[Index].Function[NumFnz].Addr = FieldVar[1];
                                GenericClass[Index].Function[NumFnz].IsReAddr = true;
                            }
                            // The return type is taken as written, not passed through Normalize.
                            // It must already be a .NET name such as Int32 or void.
                            GenericClass[Index].Function[NumFnz].ParRet = FieldVar[2];
                            int NumPar = int.Parse(FieldVar[3]);
                            if (NumPar == 0)
                            {
                                NumFnz++;
                                if (NumFnz == NumFunc)
                                {
                                    sFnz.Close();
                                    return (true);
                                }
                                TrovaFnz = 15;
                                break;
                            }
                            //Alloco l'array per i parametri
                            GenericClass[Index].Function[NumFnz].TipoPar = new byte[NumPar];
                            GenericClass[Index].Function[NumFnz].NomePar = new string[NumPar];
                            GenericClass[Index].Function[NumFnz].NomeTipoPar = new string[NumPar];
                            int t = 0;
                            // Unlike _exportfunction.exp, pairs here are type first, then name.
                            // For example, "Move,2000,void,2,Int32,pos,Double,speed" gives TipoPar
                            // [4, 6], NomeTipoPar [Int32, Double] and NomePar [pos, speed].
                            for (int j = 0; j < NumPar; j++)
                            {
                                //Decodifico Nome e tipo parametro
								if( FieldVar[4+t] != "Double" )
								{
									GenericClass[Index].Function[NumFnz].TipoPar[j] = 4;
								}
								else
								{
									GenericClass[Index].Function[NumFnz].TipoPar[j] = 6;
								}
                                GenericClass[Index].Function[NumFnz].NomeTipoPar[j] = FieldVar[4 + t];                                
                                GenericClass[Index].Function[NumFnz].NomePar[j] = FieldVar[5 + t];
                                t = t + 2;
                            }
                            NumFnz++;
                            if (NumFnz == NumFunc)
                            {
                                sFnz.Close();
                                return (true);
                            }
                            TrovaFnz = 15;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// After the header line, finds the line with "[CLASSGENERIC_FUNCTION]=" and reads its
        /// value as "instance,type" pairs. For example, "Axis,AxisClass,Io,IoClass" gives two
        /// entries. A value with fewer than two fields means no generic classes; GenericClass is
        /// left as it was, and the method still returns true.
        /// </summary>
        protected bool LoadGeneric()
        {

            int TrovaFnz; //Trova funzione
            string RowLine;
            string[] FieldVar;

            if (File.Exists(_cfg.FrameworkData.FunctionFile) == false)
            {
                return (false);
            }
            TextReader sFnz = File.OpenText(_cfg.FrameworkData.FunctionFile);
            TrovaFnz = 0;
            string FieldNameClass = "[CLASSGENERIC_FUNCTION]=";

            while (true)
            {
                RowLine = sFnz.ReadLine();
                if (RowLine == null)
                {
                    sFnz.Close();
                    return false;
                }
                RowLine = RowLine.Trim();
                if (RowLine.Length == 0 || RowLine[0] == ';')
                    continue;
                switch (TrovaFnz)
                {
                    case 0:
                        {
                            //Test per controllo validità file FNZ
                            if (RowLine.IndexOf("[VELRAZO IFS_FRAMEWORK]") == -1)
                            {
                                sFnz.Close();
                                return false;
                            }
                            TrovaFnz = 10;
                            break;
                        }
                    case 10:
                        {
                            if (RowLine.IndexOf(FieldNameClass) != -1)
                            {
                                TrovaFnz = 20;
                            }
                            break;
                        }
                }
                // On leaving the loop, RowLine still holds the section line that is parsed below.
                if (TrovaFnz == 20)
                {
                    break;
                }
            }

            RowLine = RowLine.Replace(FieldNameClass, " ").Trim();
            FieldVar = RowLine.Split(',');
            if (FieldVar.Length < 2)
            {
                //Nessuna classe generica
                sFnz.Close();
                return true;
            }
            GenericClass = new GnStr[FieldVar.Length / 2];
            int j = 0;
            for (int i = 0; i < FieldVar.Length; i = i + 2)
            {
                GenericClass[j].NomeIstanzia = FieldVar[i];
                GenericClass[j++].TypeClasse = FieldVar[i + 1];
            }
            sFnz.Close();
            return true;
        }

        /// <summary>
        /// Emits one public field per structure, as an array type when Dimension is not 1. For
        /// example, Recipe with 10 elements gives "public NgFramework._Recipe[] Recipe;". The type
        /// names match the _Name classes AddFunc writes later.
        /// </summary>
        protected void InsertPublicStruVtb(TextWriter Cfg)
        {
            string Riga;
            for (int i = 0; i < ListStruVtb.Count; i++)
            {
                StruVarVtb = (StruVtb)ListStruVtb[i];
                if (StruVarVtb.Dimension == 1)
                {
                    Riga = "\t\t\tpublic NgFramework._" + StruVarVtb.Nome + " " + StruVarVtb.Nome + ";";
                }
                else
                {
                    Riga = "\t\t\tpublic NgFramework._" + StruVarVtb.Nome + "[] " + StruVarVtb.Nome + ";";
                }
                Cfg.WriteLine(Riga);
            }
        }

        /// <summary>
        /// One field per variable class, typed as the _Class wrapper that InsertGenericVar
        /// generates.
        /// </summary>
        protected void InsertPublicGenericVarVtb(TextWriter Cfg)
        {
            if (ArrayClass == null)
                return;
            string Riga;
            for (int i = 0; i < ArrayClass.Length; i++)
            {
                Riga = "\t\t\tpublic NgFramework._" + ArrayClass[i] + " " + ArrayClass[i] + ";";
                Cfg.WriteLine(Riga);
            }
        }

        /// <summary>
        /// One field per function class, typed as the _Class wrapper AddFunc generates from
        /// ExportFunction.
        /// </summary>
        protected void InsertPublicFuncVtb(TextWriter Cfg)
        {
            if (ArrayClassFunc == null)
                return;
            string Riga;
            for (int i = 0; i < ArrayClassFunc.Length; i++)
            {
                Riga = "\t\t\tpublic NgFramework._" + ArrayClassFunc[i] + " " + ArrayClassFunc[i] + ";";
                Cfg.WriteLine(Riga);
            }
        }
        /// <summary>
        /// Emits the constructor code for structure fields. A single structure is built with base
        /// 0. For an array, "Int32 n;" is declared once before the first array, then a loop builds
        /// each element with base n * TotalByte. For example, 10 elements of 24 bytes put element 3
        /// at base 72.
        /// </summary>
        protected void AllocateStructVtb(TextWriter Cfg)
        {
            string Riga;
            bool UsedN = false;
            for (int i = 0; i < ListStruVtb.Count; i++)
            {
                StruVarVtb = (StruVtb)ListStruVtb[i];
                if (StruVarVtb.Dimension == 1)
                {
                    Riga = "\t\t\t" + StruVarVtb.Nome + "= new NgFramework._" + StruVarVtb.Nome + "(this,0);";
                }
                else
                {
                    if (UsedN == false)
                    {
                        UsedN = true;
                        Riga = "\t\t\tInt32 n;";
                        Cfg.WriteLine(Riga);
                    }
                    Riga = "\t\t\t" + StruVarVtb.Nome + "= new NgFramework._" + StruVarVtb.Nome + "[" + StruVarVtb.Dimension + "];\r\n";
                    Riga = Riga + "\t\t\tfor(n=0;n<" + StruVarVtb.Dimension + ";n++)\r\n";
                    Riga = Riga + "\t\t\t\t" + StruVarVtb.Nome + "[n] = new NgFramework._" + StruVarVtb.Nome + "(this,n*" + StruVarVtb.TotalByte + ");";
                }
                Cfg.WriteLine(Riga);
            }
        }

        /// <summary>
        /// Each variable class wrapper is built with the main instance, which it keeps for its
        /// reads and writes.
        /// </summary>
        protected void AllocateGenericVarVtb(TextWriter Cfg)
        {
            if (ArrayClass == null)
                return;
            string Riga;
            for (int i = 0; i < ArrayClass.Length; i++)
            {
                Riga = "\t\t\t" + ArrayClass[i] + "= new NgFramework._" + ArrayClass[i] + "(this);";
                Cfg.WriteLine(Riga);
            }
        }

        protected void AllocateFuncVtb(TextWriter Cfg)
        {
            if (ArrayClassFunc == null)
                return;
            string Riga;
            for (int i = 0; i < ArrayClassFunc.Length; i++)
            {
                Riga = "\t\t\t" + ArrayClassFunc[i] + "= new NgFramework._" + ArrayClassFunc[i] + "(this);";
                Cfg.WriteLine(Riga);
            }
        }

        /// <summary>
        /// Copies the template to SolutionName in five passes. Each pass writes lines, with
        /// [VELRAZO_NAME_CLASS] replaced by the class name, until its marker, then writes generated
        /// code in place of the marker. The markers must appear in this order. A missing marker
        /// ends in a null line and an exception.
        /// </summary>
        protected void AddFunc()
        {
            string Riga;
            TextWriter Cfg;
            Cfg = File.CreateText(_cfg.FrameworkData.SolutionName);
            TextReader Template;
            Template = File.OpenText(_cfg.FrameworkData.TemplateFile);


            while (true)
            {
                Riga = Template.ReadLine();
                Riga = Riga.Replace("[VELRAZO_NAME_CLASS]", NomeClasse);
                // First marker: public fields for structures, variable classes and function
                // classes.
                if (Riga.Trim() == "// **** PX FRAMEWORK INSERT AUTOMATIC CODE DECLARATION STRUCT VTB ****")
                {
                    //INSERISCO LA DICHIARAZIONE DELLE VARIABILI PUBLIC STRUCT VTB NELL'APPLICAZIONE
                    InsertPublicStruVtb(Cfg);
                    InsertPublicGenericVarVtb(Cfg);
                    InsertPublicFuncVtb(Cfg);
                    break;
                }
                Cfg.WriteLine(Riga);
            }

            while (true)
            {
                Riga = Template.ReadLine();
                Riga = Riga.Replace("[VELRAZO_NAME_CLASS]", NomeClasse);
                // Second marker: the construction code for those fields.
                if (Riga.Trim() == "// **** PX FRAMEWORK INSERT AUTOMATIC CODE ALLOCATION STRUCT VTB ****")
                {
                    //ALLOCO LE STRUTTURE PRIMA DI UTILIZZARLE
                    AllocateStructVtb(Cfg);
                    AllocateGenericVarVtb(Cfg);
                    AllocateFuncVtb(Cfg);
                    break;
                }
                Cfg.WriteLine(Riga);
            }

            while (true)
            {
                Riga = Template.ReadLine();
                Riga = Riga.Replace("[VELRAZO_NAME_CLASS]", NomeClasse);
                // Third marker: one public field per generic class, named after its instance.
                if (Riga.Trim() == "// **** PX FRAMEWORK INSERT AUTOMATIC DECLARATION CLASS ****")
                {
                    if( GenericClass != null)
                    {
                        for (int i = 0; i < GenericClass.Length; i++)
                        {
                            Riga = "\t\tpublic " + GenericClass[i].TypeClasse + " " + GenericClass[i].NomeIstanzia + ";\r\n";
                            Cfg.WriteLine(Riga);
                        }
                    }
                    break;
                }
                Cfg.WriteLine(Riga);
            }

            while (true)
            {
                Riga = Template.ReadLine();
                Riga = Riga.Replace("[VELRAZO_NAME_CLASS]", NomeClasse);
                // Fourth marker: each generic instance is created with "Cs", so the template must
                // have a variable of that name in scope at this point.
                if (Riga.Trim() == "// **** PX FRAMEWORK INSERT AUTOMATIC ADDR VAR INTERPOLA ****")
                {
                    if (GenericClass != null)
                    {
                        for (int i = 0; i < GenericClass.Length; i++)
                        {
                            Riga = "\t\t\t" + GenericClass[i].NomeIstanzia + "=new " + GenericClass[i].TypeClasse + "(Cs);\r\n";
                            Cfg.WriteLine(Riga);
                        }
                    }
                    break;
                }
                Cfg.WriteLine(Riga);
            }

            while (true)
            {
                Riga = Template.ReadLine();
                Riga = Riga.Replace("[VELRAZO_NAME_CLASS]", NomeClasse);
                // Last marker: nothing after it in the template is copied. The generated classes
                // follow, and the single closing brace written at the end takes the place of the
                // template's remainder.
                if (Riga.Trim() == "// **** PX FRAMEWORK INSERT AUTOMATIC CODE CLASS GENERIC ****")
                {
                    Template.Close();
                    if (GenericClass != null)
                    {
                        for (int j = 0; j < GenericClass.Length; j++)
                        {
                            Riga = "\tpublic class " + GenericClass[j].TypeClasse + "\r\n";
                            Riga = Riga + "\t{\r\n";
                            // Every generated wrapper keeps the main instance in MainCsNg, which
                            // the emitted CallIfs, Read* and Write* calls go through.
                            Riga = Riga + "\t\tprivate " + NomeClasse + " MainCsNg;\r\n";

                            //Ctor per la classe
                            Riga = Riga + "\t\t//Ctor\r\n";
                            Riga = Riga + "\t\tpublic " + GenericClass[j].TypeClasse + "(" + NomeClasse + " Cs)\r\n";
                            Riga = Riga + "\t\t{\r\n";
                            Riga = Riga + "\t\t\tMainCsNg = Cs;\r\n";
                            Riga = Riga + "\t\t}\r\n";
                            Cfg.WriteLine(Riga);
                            // Functions for the generic classes come from the function file as
                            // read by LoadGenericFunz.
                            for (int i = 0; i < GenericClass[j].Function.Length; i++)
                            {
                                Riga = DiscrTypeFunc(GenericClass[j].Function[i]);
                                Cfg.WriteLine(Riga);
                            }
                            Cfg.WriteLine("\t}");
                        }
                    }
                    if (ArrayClassFunc != null)
                    {
                        for (int j = 0; j < ArrayClassFunc.Length; j++)
                        {
                            Riga = "\tpublic class _" + ArrayClassFunc[j] + "\r\n";
                            Riga = Riga + "\t{\r\n";
                            Riga = Riga + "\t\tprivate " + NomeClasse + " MainCsNg;\r\n";

                            //Ctor per la classe
                            Riga = Riga + "\t\t//Ctor\r\n";
                            Riga = Riga + "\t\tpublic _" + ArrayClassFunc[j] + "(" + NomeClasse + " Cs)\r\n";
                            Riga = Riga + "\t\t{\r\n";
                            Riga = Riga + "\t\t\tMainCsNg = Cs;\r\n";
                            Riga = Riga + "\t\t}\r\n";
                            Cfg.WriteLine(Riga);
                            Fnz Function;
                            // Only functions whose class matches this wrapper are emitted, keeping
                            // the file's order.
                            for (int i = 0; i < ExportFunction.Count; i++)
                            {
                                ExportF = (ExpF)ExportFunction[i];
                                if (ExportF.Class == ArrayClassFunc[j])
                                {
                                    // The numeric address from pagina1.BRK becomes the call
                                    // address. It is 0 when LoadAddrFunction found no line for the
                                    // function.
                                    Function.Addr = ExportF.Addr.ToString();
                                    Function.Help = null;
                                    Function.IsReAddr = false;
                                    Function.Nome = ExportF.Nome;
                                    Function.NomePar = ExportF.NomiPar;
                                    Function.NomeTipoPar = ExportF.TipiPar;
                                    Function.ParRet = ExportF.ParRit;
                                    if (ExportF.NomiPar != null)
                                    {
                                        Function.TipoPar = new byte[ExportF.NomiPar.Length];
                                        for (int t = 0; t < ExportF.NomiPar.Length; t++)
                                        {
                                            // The same type-code rule as LoadGenericFunz: only
                                            // "Double" gets code 6.
                                            if (ExportF.TipiPar[t] != "Double")
                                            {
                                                Function.TipoPar[t] = 4;
                                            }
                                            else
                                            {
                                                Function.TipoPar[t] = 6;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Function.TipoPar = null;
                                    }
                                    Riga = DiscrTypeFunc(Function);
                                    Cfg.WriteLine(Riga);
                                }
                            }
                            Cfg.WriteLine("\t}");
                        }
                    }
                    //Inserisco la classe per le varaibili di sistema
                    InsertSystemVar(Cfg);


                    //Inserisco le classi per le variaibli strutturate
                    for (int j = 0; j < ListStruVtb.Count; j++)
                    {
                        // InsertStru reads the member list through VarSystem, so the field is
                        // pointed at each structure's members before the call.
                        StruVarVtb = (StruVtb)ListStruVtb[j];
                        VarSystem = StruVarVtb.StruVar;
                        InsertStru(Cfg, StruVarVtb.Nome, StruVarVtb.TotalByte * j);
                    }
                    if (ArrayClass != null)
                    {
                        // One wrapper class per variable class, each holding only the variables
                        // tagged with that class.
                        for (int i = 0; i < ArrayClass.Length; i++)
                        {
                            //Insrisco le classi dello stesso tipo
                            InsertGenericVar(Cfg, ArrayClass[i]);
                        }
                    }
                    Cfg.WriteLine("}");
                    break;
                }
                Cfg.WriteLine(Riga);
            }
            Cfg.Close();
        }

        /// <summary>
        /// Writes class _Name for one structure. Its constructor stores the main instance and a
        /// byte offset from the Index argument in BaseAddr. Each member gets GetAddrX returning
        /// Addr + BaseAddr, plus a property or an indexer class. For example, starting at ClassProg
        /// 5 with members a (dimension 1), b (4) and c (2), fields mb and mc get PropParam5 and
        /// PropParam6. CreaArrayBase then defines those same two classes and leaves ClassProg at 7.
        /// </summary>
        protected void InsertStru(TextWriter Cfg, string NomeStru, int BaseAddr)
        {
            string Riga;
            Riga = "\tpublic class _" + NomeStru + "\r\n";
            Riga = Riga + "\t{\r\n";
            // Declared static, so every instance of the generated class shares one main instance
            // reference.
            Riga = Riga + "\t\tprivate static " + NomeClasse + " MainCsNg;\r\n";
            Riga = Riga + "\t\tprivate Int32 BaseAddr;\r\n";
            int i;
            int TempProg;
            string RigaClasse;
            string RigaParam;
            TempProg = ClassProg;
            RigaParam = "";
            for (i = 0; i < VarSystem.Count; i++)
            {
                StruSystemVar = (Vsystem)VarSystem[i];
                if (StruSystemVar.Dimension > 1)
                {
                    RigaClasse = "PropParam" + ClassProg;
                    Riga = Riga + "\t\tprivate " + RigaClasse + " m" + StruSystemVar.Nome + ";\r\n";
                    RigaParam = RigaParam + "\t\t\tm" + StruSystemVar.Nome + " = new " + RigaClasse + "(MainCsNg,this);\r\n";
                    ClassProg++;
                }
            }
            // Restoring lets CreaArrayBase reuse the numbers the field declarations just used.
            ClassProg = TempProg;


            //Ctor per la classe
            Riga = Riga + "\t\t//Ctor\r\n";
            Riga = Riga + "\t\tpublic _" + NomeStru + "(" + NomeClasse + " Cs,Int32 Index)\r\n";
            Riga = Riga + "\t\t{\r\n";
            Riga = Riga + "\t\t\tMainCsNg = Cs;\r\n";
            Riga = Riga + "\t\t\tBaseAddr = Index;\r\n";
            if (RigaParam != "")
            {
                Riga = Riga + RigaParam;
            }
            Riga = Riga + "\t\t}\r\n";
            Cfg.WriteLine(Riga);

            for (i = 0; i < VarSystem.Count; i++)
            {
                StruSystemVar = (Vsystem)VarSystem[i];
                Riga = "\t\tpublic Int32 GetAddr" + StruSystemVar.Nome + "()\r\n";
                Riga = Riga + "\t\t{\r\n";
                Riga = Riga + "\t\t\treturn  " + StruSystemVar.Addr + "+BaseAddr;\r\n";
                Riga = Riga + "\t\t}\r\n";
                Cfg.WriteLine(Riga);
                // Array members get a nested indexer class that reads through this structure's
                // BaseAddr; single members get a plain property.
                if (StruSystemVar.Dimension > 1)
                {
                    Riga = CreaArrayBase(StruSystemVar.Type, StruSystemVar.Addr, StruSystemVar.Nome, NomeStru);
                }
                else
                {
                    Riga = CreaGetSetBase(StruSystemVar.Type, StruSystemVar.Addr, StruSystemVar.Nome);
                }
                Cfg.WriteLine(Riga);
            }
            Riga = "\t}\r\n";
            Cfg.WriteLine(Riga);
        }

        /// <summary>
        /// Writes wrapper _Class for the plain variables tagged with Class. Addresses are absolute,
        /// with no base offset. Array variables use the same ClassProg pairing as InsertStru: a
        /// pre-pass names the PropParam fields, and CreaArray then defines them in the same order.
        /// </summary>
        protected void InsertGenericVar(TextWriter Cfg, string Class)
        {
            string Riga;
            Riga = "\tpublic class _" + Class + "\r\n";
            Riga = Riga + "\t{\r\n";
            Riga = Riga + "\t\tprivate static " + NomeClasse + " MainCsNg;\r\n";
            int i;
            int TempProg;
            string RigaClasse;
            string RigaParam = "";

            if (ArrayClass != null)
            {
                TempProg = ClassProg;
                for (i = 0; i < ArrayGenericVar.Count; i++)
                {
                    GenericVar = (Vsystem)ArrayGenericVar[i];
                    // The pre-pass filters exactly as the second loop below does, by class and
                    // then by Dimension above 1, so the numbers stay paired.
                    if ((GenericVar.Dimension > 1) && (GenericVar.ClassName == Class))
                    {
                        RigaClasse = "PropParam" + ClassProg;
                        Riga = Riga + "\t\tprivate " + RigaClasse + " m" + GenericVar.Nome + ";\r\n";
                        RigaParam = RigaParam + "\t\t\tm" + GenericVar.Nome + " = new " + RigaClasse + "(MainCsNg);\r\n";
                        ClassProg++;
                    }
                }
                ClassProg = TempProg;
            }

            //Ctor per la classe
            Riga = Riga + "\t\t//Ctor\r\n";
            Riga = Riga + "\t\tpublic _" + Class + "(" + NomeClasse + " Cs)\r\n";
            Riga = Riga + "\t\t{\r\n";
            Riga = Riga + "\t\t\tMainCsNg = Cs;\r\n";
            if (RigaParam != "")
            {
                Riga = Riga + RigaParam;
            }
            Riga = Riga + "\t\t}\r\n";
            Cfg.WriteLine(Riga);

            for (i = 0; i < ArrayGenericVar.Count; i++)
            {
                GenericVar = (Vsystem)ArrayGenericVar[i];
                if (GenericVar.ClassName != Class)
                {
                    continue;
                }
                Riga = "\t\tpublic Int32 GetAddr" + GenericVar.Nome + "()\r\n";
                Riga = Riga + "\t\t{\r\n";
                Riga = Riga + "\t\t\treturn  " + GenericVar.Addr + ";\r\n";
                Riga = Riga + "\t\t}\r\n";
                Cfg.WriteLine(Riga);

                if (GenericVar.Dimension > 1)
                {
                    Riga = CreaArray(GenericVar.Type, GenericVar.Addr, GenericVar.Nome);
                }
                else
                {
                    Riga = CreaGetSet(GenericVar.Type, GenericVar.Addr, GenericVar.Nome);
                }
                Cfg.WriteLine(Riga);
            }
            Riga = "\t}\r\n";
            Cfg.WriteLine(Riga);
        }

        /// <summary>
        /// Writes _System_Var with the entries currently in VarSystem at absolute addresses. It
        /// pairs PropParam numbers with CreaArray in the same way as InsertGenericVar.
        /// </summary>
        protected void InsertSystemVar(TextWriter Cfg)
        {
            string Riga;
            Riga = "\tpublic class _System_Var\r\n";
            Riga = Riga + "\t{\r\n";
            Riga = Riga + "\t\tprivate static " + NomeClasse + " MainCsNg;\r\n";
            int i;
            int TempProg;
            string RigaClasse;
            string RigaParam;
            TempProg = ClassProg;
            RigaParam = "";
            for (i = 0; i < VarSystem.Count; i++)
            {
                StruSystemVar = (Vsystem)VarSystem[i];
                if (StruSystemVar.Dimension > 1)
                {
                    RigaClasse = "PropParam" + ClassProg;
                    Riga = Riga + "\t\tprivate " + RigaClasse + " m" + StruSystemVar.Nome + ";\r\n";
                    RigaParam = RigaParam + "\t\t\tm" + StruSystemVar.Nome + " = new " + RigaClasse + "(MainCsNg);\r\n";
                    ClassProg++;
                }
            }
            ClassProg = TempProg;

            //Ctor per la classe
            Riga = Riga + "\t\t//Ctor\r\n";
            Riga = Riga + "\t\tpublic _System_Var(" + NomeClasse + " Cs)\r\n";
            Riga = Riga + "\t\t{\r\n";
            Riga = Riga + "\t\t\tMainCsNg = Cs;\r\n";
            if (RigaParam != "")
            {
                Riga = Riga + RigaParam;
            }
            Riga = Riga + "\t\t}\r\n";
            Cfg.WriteLine(Riga);

            //Aggiungo le varibili di sistema
            for (i = 0; i < VarSystem.Count; i++)
            {
                StruSystemVar = (Vsystem)VarSystem[i];
                Riga = "\t\tpublic Int32 GetAddr" + StruSystemVar.Nome + "()\r\n";
                Riga = Riga + "\t\t{\r\n";
                Riga = Riga + "\t\t\treturn  " + StruSystemVar.Addr + ";\r\n";
                Riga = Riga + "\t\t}\r\n";
                Cfg.WriteLine(Riga);
                if (StruSystemVar.Dimension > 1)
                {
                    Riga = CreaArray(StruSystemVar.Type, StruSystemVar.Addr, StruSystemVar.Nome);
                }
                else
                {
                    Riga = CreaGetSet(StruSystemVar.Type, StruSystemVar.Addr, StruSystemVar.Nome);
                }
                Cfg.WriteLine(Riga);
            }
            Riga = "\t}\r\n";
            Cfg.WriteLine(Riga);
        }

        /// <summary>
        /// Builds a property whose getter and setter call MainCsNg Read/Write methods at AddrBase +
        /// BaseAddr. For example, "INT", 260 and speed give an Int16 property reading
        /// MainCsNg.ReadInt16(260+BaseAddr). The setter text is completed by appending ",value);".
        /// </summary>
        protected string CreaGetSetBase(string Tipo, int AddrBase, string Nome)
        {
            string Riga;
            string RetVal, LetVal;

            RetVal = LetVal = "";

            // Each branch renames Tipo to a .NET name that no later test matches, so at most one
            // branch runs. An unknown type keeps its raw name and gets empty accessor bodies.
            if (Tipo == "CHAR")
            {
                Tipo = "SByte";
                RetVal = "MainCsNg.ReadSbyte(" + AddrBase + "+BaseAddr);";
                LetVal = "MainCsNg.WriteSbyte(" + AddrBase + "+BaseAddr";
            }

            if (Tipo == "UCHAR")
            {
                Tipo = "Byte";
                RetVal = "MainCsNg.ReadByte(" + AddrBase + "+BaseAddr);";
                LetVal = "MainCsNg.WriteByte(" + AddrBase + "+BaseAddr";
            }

            if (Tipo == "INT")
            {
                Tipo = "Int16";
                RetVal = "MainCsNg.ReadInt16(" + AddrBase + "+BaseAddr);";
                LetVal = "MainCsNg.WriteInt16(" + AddrBase + "+BaseAddr";
            }

            if (Tipo == "UINT")
            {
                Tipo = "UInt16";
                RetVal = "MainCsNg.ReadUint16(" + AddrBase + "+BaseAddr);";
                LetVal = "MainCsNg.WriteUint16(" + AddrBase + "+BaseAddr";
            }

            if (Tipo == "LONG")
            {
                Tipo = "Int32";
                RetVal = "MainCsNg.ReadInt32(" + AddrBase + "+BaseAddr);";
                LetVal = "MainCsNg.WriteInt32(" + AddrBase + "+BaseAddr";
            }

            if (Tipo == "FLOAT")
            {
                Tipo = "Double";
                RetVal = "MainCsNg.ReadDouble(" + AddrBase + "+BaseAddr);";
                LetVal = "MainCsNg.WriteDouble(" + AddrBase + "+BaseAddr";
            }

            Riga = "\t\t//Standard property Let Set definition\r\n";
            Riga = Riga + "\t\tpublic " + Tipo + " " + Nome + "\r\n";
            Riga = Riga + "\t\t{\r\n";
            Riga = Riga + "\t\t\tget { return  " + RetVal + "}\r\n";
            Riga = Riga + "\t\t\tset { " + LetVal + ",value);}\r\n";
            Riga = Riga + "\t\t}\r\n";
            return (Riga);
        }

        /// <summary>
        /// Same as CreaGetSetBase but with absolute addresses. For example, "LONG" at 8208 reads
        /// through MainCsNg.ReadInt32(8208).
        /// </summary>
        protected string CreaGetSet(string Tipo, int AddrBase, string Nome)
        {
            string Riga;
            string RetVal, LetVal;

            RetVal = LetVal = "";

            if (Tipo == "CHAR")
            {
                Tipo = "SByte";
                RetVal = "MainCsNg.ReadSbyte(" + AddrBase + ");";
                LetVal = "MainCsNg.WriteSbyte(" + AddrBase;
            }

            if (Tipo == "UCHAR")
            {
                Tipo = "Byte";
                RetVal = "MainCsNg.ReadByte(" + AddrBase + ");";
                LetVal = "MainCsNg.WriteByte(" + AddrBase;
            }

            if (Tipo == "INT")
            {
                Tipo = "Int16";
                RetVal = "MainCsNg.ReadInt16(" + AddrBase + ");";
                LetVal = "MainCsNg.WriteInt16(" + AddrBase;
            }

            if (Tipo == "UINT")
            {
                Tipo = "UInt16";
                RetVal = "MainCsNg.ReadUint16(" + AddrBase + ");";
                LetVal = "MainCsNg.WriteUint16(" + AddrBase;
            }

            if (Tipo == "LONG")
            {
                Tipo = "Int32";
                RetVal = "MainCsNg.ReadInt32(" + AddrBase + ");";
                LetVal = "MainCsNg.WriteInt32(" + AddrBase;
            }

            if (Tipo == "FLOAT")
            {
                Tipo = "Double";
                RetVal = "MainCsNg.ReadDouble(" + AddrBase + ");";
                LetVal = "MainCsNg.WriteDouble(" + AddrBase;
            }

            Riga = "\t\t//Standard property Let Set definition\r\n";
            Riga = Riga + "\t\tpublic " + Tipo + " " + Nome + "\r\n";
            Riga = Riga + "\t\t{\r\n";
            Riga = Riga + "\t\t\tget { return  " + RetVal + "}\r\n";
            Riga = Riga + "\t\t\tset { " + LetVal + ",value);}\r\n";
            Riga = Riga + "\t\t}\r\n";
            return (Riga);
        }

        /// <summary>
        /// Builds nested class PropParamN with an indexer over a structure member array, plus the
        /// property exposing field mName. The element stride is 1 for CHAR/UCHAR, 2 for INT/UINT, 4
        /// for LONG and 8 for FLOAT. For example, LONG at 300 with index 3 reads 300 + 12 +
        /// MyStru.BaseAddr. It consumes one ClassProg number.
        /// </summary>
        protected string CreaArrayBase(string Tipo, int AddrBase, string Nome, string NomeStru)
        {
            string Riga;
            string RetVal, LetVal;
            string RigaClasse = "PropParam" + ClassProg;

            Riga = "\t\t//Array property Let Set definition\r\n";
            Riga = Riga + "\t\tpublic class " + RigaClasse + "\r\n";
            Riga = Riga + "\t\t{\r\n";
            Riga = Riga + "\t\t\tprivate static " + NomeClasse + " MainCsNg;\r\n";
            // The indexer needs the owning structure instance to add its BaseAddr at access time.
            Riga = Riga + "\t\t\tprivate _" + NomeStru + " MyStru;\r\n";

            Riga = Riga + "\t\t\t//Ctor\r\n";
            Riga = Riga + "\t\t\tpublic " + RigaClasse + "(" + NomeClasse + " Cs,_" + NomeStru + " Mstru)\r\n";
            Riga = Riga + "\t\t\t{\r\n";
            Riga = Riga + "\t\t\t\tMainCsNg = Cs;\r\n";
            Riga = Riga + "\t\t\t\tMyStru = Mstru;\r\n";
            Riga = Riga + "\t\t\t}\r\n";

            RetVal = LetVal = "";

            if (Tipo == "CHAR")
            {
                Tipo = "SByte";
                RetVal = "MainCsNg.ReadSbyte(" + AddrBase + "+index+MyStru.BaseAddr);";
                LetVal = "MainCsNg.WriteSbyte(" + AddrBase + "+index+MyStru.BaseAddr";
            }

            if (Tipo == "UCHAR")
            {
                Tipo = "Byte";
                RetVal = "MainCsNg.ReadByte(" + AddrBase + "+index+MyStru.BaseAddr);";
                LetVal = "MainCsNg.WriteByte(" + AddrBase + "+index+MyStru.BaseAddr";
            }

            if (Tipo == "INT")
            {
                Tipo = "Int16";
                RetVal = "MainCsNg.ReadInt16(" + AddrBase + "+(index*2)+MyStru.BaseAddr);";
                LetVal = "MainCsNg.WriteInt16(" + AddrBase + "+(index*2)+MyStru.BaseAddr";
            }

            if (Tipo == "UINT")
            {
                Tipo = "UInt16";
                RetVal = "MainCsNg.ReadUint16(" + AddrBase + "+(index*2)+MyStru.BaseAddr);";
                LetVal = "MainCsNg.WriteUint16(" + AddrBase + "+(index*2)+MyStru.BaseAddr";
            }

            if (Tipo == "LONG")
            {
                Tipo = "Int32";
                RetVal = "MainCsNg.ReadInt32(" + AddrBase + "+(index*4)+MyStru.BaseAddr);";
                LetVal = "MainCsNg.WriteInt32(" + AddrBase + "+(index*4)+MyStru.BaseAddr";
            }

            if (Tipo == "FLOAT")
            {
                Tipo = "Double";
                RetVal = "MainCsNg.ReadDouble(" + AddrBase + "+(index*8)+MyStru.BaseAddr);";
                LetVal = "MainCsNg.WriteDouble(" + AddrBase + "+(index*8)+MyStru.BaseAddr";
            }

            Riga = Riga + "\t\t\tpublic " + Tipo + " this[int index]\r\n";
            Riga = Riga + "\t\t\t{\r\n";
            Riga = Riga + "\t\t\t\tget { return  " + RetVal + "}\r\n";
            Riga = Riga + "\t\t\t\tset { " + LetVal + ",value);}\r\n";
            Riga = Riga + "\t\t\t}\r\n";
            Riga = Riga + "\t\t}\r\n";

            Riga = Riga + "\t\tpublic " + RigaClasse + " " + Nome + "\r\n";
            Riga = Riga + "\t\t{\r\n";
            Riga = Riga + "\t\t\tget { return  m" + Nome + ";}\r\n";
            Riga = Riga + "\t\t\tset { m" + Nome + "=value;}\r\n";
            Riga = Riga + "\t\t}\r\n";
            // Advancing here matches the numbering the Insert* pre-pass predicted for the next
            // array member.
            ClassProg++;
            return (Riga);
        }

        /// <summary>
        /// The same indexer class as CreaArrayBase, without a structure base. For example, UINT at
        /// 500 with index 4 reads MainCsNg.ReadUint16(500+(index*2)), which is address 508.
        /// </summary>
        protected string CreaArray(string Tipo, int AddrBase, string Nome)
        {
            string Riga;
            string RetVal, LetVal;
            string RigaClasse = "PropParam" + ClassProg;

            Riga = "\t\t//Array property Let Set definition\r\n";
            Riga = Riga + "\t\tpublic class " + RigaClasse + "\r\n";
            Riga = Riga + "\t\t{\r\n";
            Riga = Riga + "\t\t\tprivate static " + NomeClasse + " MainCsNg;\r\n";

            Riga = Riga + "\t\t\t//Ctor\r\n";
            Riga = Riga + "\t\t\tpublic " + RigaClasse + "(" + NomeClasse + " Cs)\r\n";
            Riga = Riga + "\t\t\t{\r\n";
            Riga = Riga + "\t\t\t\tMainCsNg = Cs;\r\n";
            Riga = Riga + "\t\t\t}\r\n";

            RetVal = LetVal = "";

            if (Tipo == "CHAR")
            {
                Tipo = "SByte";
                RetVal = "MainCsNg.ReadSbyte(" + AddrBase + "+index);";
                LetVal = "MainCsNg.WriteSbyte(" + AddrBase + "+index";
            }

            if (Tipo == "UCHAR")
            {
                Tipo = "Byte";
                RetVal = "MainCsNg.ReadByte(" + AddrBase + "+index);";
                LetVal = "MainCsNg.WriteByte(" + AddrBase + "+index";
            }

            if (Tipo == "INT")
            {
                Tipo = "Int16";
                RetVal = "MainCsNg.ReadInt16(" + AddrBase + "+(index*2));";
                LetVal = "MainCsNg.WriteInt16(" + AddrBase + "+(index*2)";
            }

            if (Tipo == "UINT")
            {
                Tipo = "UInt16";
                RetVal = "MainCsNg.ReadUint16(" + AddrBase + "+(index*2));";
                LetVal = "MainCsNg.WriteUint16(" + AddrBase + "+(index*2)";
            }

            if (Tipo == "LONG")
            {
                Tipo = "Int32";
                RetVal = "MainCsNg.ReadInt32(" + AddrBase + "+(index*4));";
                LetVal = "MainCsNg.WriteInt32(" + AddrBase + "+(index*4)";
            }

            if (Tipo == "FLOAT")
            {
                Tipo = "Double";
                RetVal = "MainCsNg.ReadDouble(" + AddrBase + "+(index*8));";
                LetVal = "MainCsNg.WriteDouble(" + AddrBase + "+(index*8)";
            }

            Riga = Riga + "\t\t\tpublic " + Tipo + " this[int index]\r\n";
            Riga = Riga + "\t\t\t{\r\n";
            Riga = Riga + "\t\t\t\tget { return  " + RetVal + "}\r\n";
            Riga = Riga + "\t\t\t\tset { " + LetVal + ",value);}\r\n";
            Riga = Riga + "\t\t\t}\r\n";
            Riga = Riga + "\t\t}\r\n";
            Riga = Riga + "\t\tpublic " + RigaClasse + " " + Nome + "\r\n";
            Riga = Riga + "\t\t{\r\n";
            Riga = Riga + "\t\t\tget { return  m" + Nome + ";}\r\n";
            Riga = Riga + "\t\t\tset { m" + Nome + "=value;}\r\n";
            Riga = Riga + "\t\t}\r\n";
            ClassProg++;
            return (Riga);
        }
        /// <summary>
        /// Generates one method that packs its arguments into a byte array, calls
        /// MainCsNg.CallIfs(address, return size, count, Param, TypeParam) and rebuilds the return
        /// value from the returned bytes, least significant first. Help lines come first, then the
        /// signature from NomeTipoPar and NomePar.
        /// </summary>
        protected string DiscrTypeFunc(Fnz Function)
        {
            string Riga;
            byte NumParam;
            byte ValRet;
            string Tipo;
            int TotByte;
            int RigDis;
            Riga = "";
            if (Function.Help != null)
            {
                for (int i = 0; i < Function.Help.Length; i++)
                {
                    Riga = Riga + "\t\t" + Function.Help[i] + "\r\n";
                }
            }

            Riga = Riga + "\t\tpublic " + Function.ParRet + " " + Function.Nome + "(";
            if (Function.NomePar == null)
            {
                Riga = Riga + ")\r\n";
            }
            else
            {
                for (int i = 0; i < Function.NomePar.Length; i++)
                {
                    if (i != (Function.NomePar.Length - 1))
                        Riga = Riga + Function.NomeTipoPar[i] + " " + Function.NomePar[i] + ",";
                    else
                        Riga = Riga + Function.NomeTipoPar[i] + " " + Function.NomePar[i];
                }
                Riga = Riga + ")\r\n";
            }
            Riga = Riga + "\t\t{\r\n";
            if (Function.ParRet != "void")
            {
                Riga = Riga + "\t\t\t" + Function.ParRet + " ValRet;\t\t//Return Value\r\n";
            }
            Riga = Riga + "\t\t\tByte[] RetVal;\t\t//Array Function Return Value\r\n";
            TotByte = 0;
            // Type codes go in reverse order: the first declared parameter takes the last slot.
            // For example, TipoPar [4, 6] gives TypeParam[1] = 4, TypeParam[0] = 6, and TotByte 4
            // + 8 = 12.
            if (Function.NomePar != null)
            {
                Riga = Riga + "\t\t\tByte[] _Temp1=new Byte[8];\t\t//Byte Array Type Param\r\n";
                Riga = Riga + "\t\t\tByte[] TypeParam;\t\t//Byte Array Type Param\r\n";
                Riga = Riga + "\t\t\tByte[] Param;\t\t//Byte Array Param\r\n";
                NumParam = (byte)Function.NomePar.Length;
                Riga = Riga + "\t\t\tTypeParam=new Byte[" + NumParam + "];\t\t//Array Dimension\r\n";
                int j = NumParam;
                for (int i = 0; i < NumParam; i++)
                {
                    if (Function.TipoPar[i] == 6)
                        TotByte = TotByte + 8;
                    else
                        TotByte = TotByte + Function.TipoPar[i];
                    Riga = Riga + "\t\t\tTypeParam[" + (j - 1) + "]=" + Function.TipoPar[i] + ";\t\t// Copy Format Value\r\n";
                    j--;
                }
                Riga = Riga + "\t\t\tParam=new Byte[" + TotByte + "];\t\t//Array Dimension\r\n";
                RigDis = 0;
                // k runs from the last parameter to the first, so Param is laid out last parameter
                // first, matching the reversed TypeParam. In the example, the Double occupies
                // bytes 0–7 and the Int32 bytes 8–11.
                int k = NumParam - 1;
                for (int i = 0; i < NumParam; i++)
                {
                    // BitConverter gives the eight bytes in the host's byte order, copied one by
                    // one.
                    if (Function.NomeTipoPar[k] == "Double")
                    {
                        Riga = Riga + "\t\t\t_Temp1=BitConverter.GetBytes(" + Function.NomePar[k] + ");\r\n";
                        Riga = Riga + "\t\t\tParam[" + RigDis + "]=_Temp1[0];\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 1) + "]=_Temp1[1];\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 2) + "]=_Temp1[2];\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 3) + "]=_Temp1[3];\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 4) + "]=_Temp1[4];\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 5) + "]=_Temp1[5];\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 6) + "]=_Temp1[6];\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 7) + "]=_Temp1[7];\r\n";
                        k--;
                        RigDis = RigDis + 8;

                        continue;
                    }
                    // Int32 is written least significant byte first, through shifts of 8, 16 and
                    // 24.
                    if (Function.NomeTipoPar[k] == "Int32")
                    {
                        Riga = Riga + "\t\t\tParam[" + RigDis + "]=(Byte)" + Function.NomePar[k] + ";\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 1) + "]=(Byte)(" + Function.NomePar[k] + ">>8);\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 2) + "]=(Byte)(" + Function.NomePar[k] + ">>16);\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 3) + "]=(Byte)(" + Function.NomePar[k] + ">>24);\r\n";
                        k--;
                        RigDis = RigDis + 4;
                        continue;
                    }
                    // A Byte fills one byte and is zero-padded to the four bytes its type code
                    // reserves.
                    if (Function.NomeTipoPar[k] == "Byte")
                    {
                        Riga = Riga + "\t\t\tParam[" + RigDis + "]=" + Function.NomePar[k] + ";\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 1) + "]=0;\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 2) + "]=0;\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 3) + "]=0;\r\n";
                        k--;
                        RigDis = RigDis + 4;
                        continue;
                    }
                    // An SByte is cast to its raw byte and padded the same way.
                    if (Function.NomeTipoPar[k] == "SByte")
                    {
                        Riga = Riga + "\t\t\tParam[" + RigDis + "]=(Byte)" + Function.NomePar[k] + ";\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 1) + "]=0;\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 2) + "]=0;\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 3) + "]=0;\r\n";
                        k--;
                        RigDis = RigDis + 4;
                        continue;
                    }
                    // 16-bit values take their two low bytes followed by two zero bytes, filling
                    // the 4-byte slot.
                    if ((Function.NomeTipoPar[k] == "Int16") || (Function.NomeTipoPar[k] == "UInt16"))
                    {
                        Riga = Riga + "\t\t\tParam[" + RigDis + "]=(Byte)" + Function.NomePar[k] + ";\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 1) + "]=(Byte)(" + Function.NomePar[k] + ">>8);\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 2) + "]=0;\r\n";
                        Riga = Riga + "\t\t\tParam[" + (RigDis + 3) + "]=0;\r\n";
                        k--;
                        RigDis = RigDis + 4;
                        continue;
                    }
                }
            }
            else
            {
                NumParam = 0;
            }

            // The return size passed to CallIfs: 0 for void, 1 for Byte and SByte, 2 for 16-bit, 4
            // for Int32 and 8 for Double. Any other name also gives 0.
            ValRet = 0;
            Tipo = Function.ParRet;
            switch (Tipo)
            {
                case "void":
                    {
                        ValRet = 0;
                        break;
                    }
                case "Byte":
                    {
                        ValRet = 1;
                        break;
                    }
                case "Int16":
                    {
                        ValRet = 2;
                        break;
                    }
                case "SByte":
                    {
                        ValRet = 1;
                        break;
                    }
                case "UInt16":
                    {
                        ValRet = 2;
                        break;
                    }
                case "Int32":
                    {
                        ValRet = 4;
                        break;
                    }
                case "Double":
                    {
                        ValRet = 8;
                        break;
                    }
            }
            //SE CI SONO PARAMETRI
            if (NumParam != 0)
            {
                // With no parameters, null is passed for both arrays and the count is 0.
                Riga = Riga + "\t\t\tRetVal=MainCsNg.CallIfs(" + Function.Addr + "," + ValRet + "," + NumParam + ",Param,TypeParam);\t\t //Call Function\r\n";
            }
            else
            {
                Riga = Riga + "\t\t\tRetVal=MainCsNg.CallIfs(" + Function.Addr + "," + ValRet + "," + NumParam + ",null,null);\t\t //Call Function\r\n";
            }
            // Bytes are rebuilt most significant first, shifting left 8 before each lower byte.
            // For example, an Int16 with RetVal [0x34, 0x12] yields 0x1234.
            if (ValRet > 0)
            {
                //decodifica del risukltato
                switch (Function.ParRet)
                {
                    case "Byte":
                        {
                            Riga = Riga + "\t\t\tValRet=RetVal[0];\r\n";
                            Riga = Riga + "\t\t\treturn(ValRet);\r\n";
                            break;
                        }
                    case "SByte":
                        {
                            Riga = Riga + "\t\t\tValRet=(SByte)RetVal[0];\r\n";
                            Riga = Riga + "\t\t\treturn(ValRet);\r\n";
                            break;
                        }
                    case "Int16":
                        {
                            Riga = Riga + "\t\t\tValRet=RetVal[1];\r\n";
                            Riga = Riga + "\t\t\tValRet=(Int16)(ValRet<<8);\r\n";
                            Riga = Riga + "\t\t\tValRet+=RetVal[0];\r\n";
                            Riga = Riga + "\t\t\treturn(ValRet);\r\n";
                            break;
                        }
                    case "UInt16":
                        {
                            Riga = Riga + "\t\t\tValRet=RetVal[1];\r\n";
                            Riga = Riga + "\t\t\tValRet=(UInt16)(ValRet<<8);\r\n";
                            Riga = Riga + "\t\t\tValRet+=RetVal[0];\r\n";
                            Riga = Riga + "\t\t\treturn(ValRet);\r\n";
                            break;
                        }
                    case "Int32":
                        {
                            // The same build-up over four bytes, from RetVal[3] down to RetVal[0].
                            Riga = Riga + "\t\t\tValRet=RetVal[3];\r\n";
                            Riga = Riga + "\t\t\tValRet=(Int32)(ValRet<<8);\r\n";
                            Riga = Riga + "\t\t\tValRet+=RetVal[2];\r\n";
                            Riga = Riga + "\t\t\tValRet=(Int32)(ValRet<<8);\r\n";
                            Riga = Riga + "\t\t\tValRet+=RetVal[1];\r\n";
                            Riga = Riga + "\t\t\tValRet=(Int32)(ValRet<<8);\r\n";
                            Riga = Riga + "\t\t\tValRet+=RetVal[0];\r\n";
                            Riga = Riga + "\t\t\treturn(ValRet);\r\n";
                            break;
                        }
                    case "Double":
                        {
                            // A Double return raises the failure event while generation continues,
                            // and no decoding lines are written for that method.
                            RaiseBuildExportFailed(new BuildEventArgs("Impossile ritornare un Float dalla funzione : " + Function.Nome + "\nI tipi ammessi sono VOID e LONG.."));
                            break;
                        }
                }
            }
            Riga = Riga + "\t\t}\r\n";
            return (Riga);
        }
    }
}
