namespace VTBBuilder.VtbCompNet
{
    /// <summary>
    /// The values are fixed numbers.
    /// </summary>
    public enum CompilingType
    {
        ctFileCompile = 1,	/*/ Compilazione di un file ASCII */ 
        ctExprCompile = 2,	/*/ Compilazione di un espressione */ 
        ctCompilerVersion = 3,	/*/ Get Compiler version */ 
    }
}
