namespace EvvaTo.Compilers.VTB {

    /// <summary>
    /// Compile type
    /// </summary>
    public enum CompilingType {
        /// <summary>FileCompile(1)</summary>
        ctFileCompile = 1,
        /// <summary>ExprCompile(2)</summary>
        ctExprCompile = 2,
        /// <summary>CompilerVersion(3)</summary>
        ctCompilerVersion = 3
    }

}
