namespace VTB2.Debugger
{
    /// <summary>
    /// Link to the running controller that the editors read in debug mode; the host hands it in.
    /// </summary>
    public interface IVTBDebugger
    {
        /// <summary>
        /// Returns the current state of the bit variable with the given name
        /// </summary>
        bool ReadBit(string name);
    }
}
