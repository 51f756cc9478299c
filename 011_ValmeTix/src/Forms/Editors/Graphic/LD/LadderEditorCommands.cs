namespace ValmeTix.Forms.Editors.Graphic.LD
{
    /// <summary>
    /// Commands available for Ladder IEC-1131 editor
    /// </summary>
    public enum LadderEditorCommands
    {
        /// <summary>
        /// Aggiunge un contatto prima di un altro
        /// </summary>
        ldAddContactBefore = 101,
        
        /// <summary>
        /// Aggiunge un contatto dopo un altro
        /// </summary>
        ldAddContactAfter = 102,
        
        /// <summary>
        /// Aggiunge un contatto in parallelo prima di un altro
        /// </summary>
        ldAddParallelContactBefore = 103,
        
        /// <summary>
        /// Aggiunge un contatto in parallelo dopo un altro
        /// </summary>
        ldAddParallelContactAfter = 104,
        
        /// <summary>
        /// Aggiunge una coil
        /// </summary>
        ldAddCoil = 105,

        /// <summary>
        /// Properties
        /// </summary>
        ldProperties = 106
    }
}
