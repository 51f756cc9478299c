namespace EvvaTo {
    #region Utils
    /// <summary>
    /// Receives progress text from the build steps; SetMessage is the only channel they need.
    /// </summary>
    public interface IPxVerbose {
        void SetMessage(string msg);
    }
    #endregion

    #region Compiler
    /// <summary>
    /// Contract for one compile step; Compile takes the project files and a progress sink and
    /// returns true on success, with diagnostics kept in Errors, Warnings and Logs.
    /// </summary>
    interface IPxCompiler {
        PxBuildErrorList Errors { get; }
        PxBuildErrorList Warnings { get; }
        PxBuildErrorList Logs { get; }
        /// <summary>
        /// The verb argument receives progress messages while the compile runs.
        /// </summary>
        bool Compile(PxBuildFileManager cfg, IPxVerbose verb);
        event CompileStarting CompileStarting;
        event CompileMessage CompileMessage;
        event CompileTeminated CompileTeminated;
        event CompileFailed CompileFailed;
    }

    /// <summary>
    /// CompilerStarting
    /// </summary>
    public delegate void CompileStarting(object sender, CompilerEventArgs e);
    /// <summary>
    /// CompilerMessage
    /// </summary>
    public delegate void CompileMessage(object sender, CompilerEventArgs e);
    /// <summary>
    /// CompilerTeminated
    /// </summary>
    public delegate void CompileTeminated(object sender, CompilerEventArgs e);
    /// <summary>
    /// CompilerFailed
    /// </summary>
    public delegate void CompileFailed(object sender, CompilerEventArgs e);
    #endregion

    #region Linker
    /// <summary>
    /// Contract for the link step, shaped like IPxCompiler: Link returns the result and diagnostics
    /// land in the three lists.
    /// </summary>
    interface IPxLinker {
        PxBuildErrorList Logs { get; }
        PxBuildErrorList Errors { get; }
        PxBuildErrorList Warnings { get; }
        bool Link(PxBuildFileManager cfg, IPxVerbose verb);
        event LinkStarting LinkStarting;
        event LinkMessage LinkMessage;
        event LinkTeminated LinkTeminated;
        event LinkFailed LinkFailed;
    }

    /// <summary>
    /// LinkStarting
    /// </summary>
    public delegate void LinkStarting(object sender, LinkEventArgs e);
    /// <summary>
    /// LinkMessage
    /// </summary>
    public delegate void LinkMessage(object sender, LinkEventArgs e);
    /// <summary>
    /// LinkTeminated
    /// </summary>
    public delegate void LinkTeminated(object sender, LinkEventArgs e);
    /// <summary>
    /// LinkFailed
    /// </summary>
    public delegate void LinkFailed(object sender, LinkEventArgs e);
    #endregion

    #region Exporter
    /// <summary>
    /// Init must be called with the file manager before Build, since Build takes no configuration
    /// of its own.
    /// </summary>
    interface IPxExporter {
        bool Init(PxBuildFileManager cfg, IPxVerbose verb);
        bool Build(IPxVerbose verb);
        event BuildExporting BuildExporting;
        event BuildExported BuildExported;
        event BuildExportFailed BuildExportFailed;
    }

    /// <summary>
    /// BuildExporting
    /// </summary>
    public delegate void BuildExporting(object sender, BuildEventArgs e);
    /// <summary>
    /// BuildExported
    /// </summary>
    public delegate void BuildExported(object sender, BuildEventArgs e);
    /// <summary>
    /// BuildExportFailed
    /// </summary>
    public delegate void BuildExportFailed(object sender, BuildEventArgs e);
    #endregion

    #region Builder
    /// <summary>
    /// The build step that sends a BuildEventArgs (its SenderId); 0 is the build itself.
    /// </summary>
    public enum BuilderTypes {
        COMPILER = 1,
        LINKER = 2,
        EXPORTER = 3
    }

    /// <summary>
    /// BuildEventArgs.MessageType; 0 is a plain message.
    /// </summary>
    public enum BuildMessageType {
        ERROR = 1
    }

    /// <summary>
    /// BuildStarting
    /// </summary>
    public delegate void BuildStarting(object sender, BuildEventArgs e);
    /// <summary>
    /// BuildMessage
    /// </summary>
    public delegate void BuildMessage(object sender, BuildEventArgs e);
    /// <summary>
    /// BuildTeminated
    /// </summary>
    public delegate void BuildTeminated(object sender, BuildEventArgs e);
    /// <summary>
    /// BuildFailed
    /// </summary>
    public delegate void BuildFailed(object sender, BuildEventArgs e);
    #endregion
}
