namespace ValmeTix.Data.Graphic.LD
{
    /// <summary>
    /// Identifica l'oggetto in ingresso, in uscita, in mezzo.
    /// </summary>
    public enum LDObjectType
    {
        /// <summary>
        /// Oggetto in ingresso
        /// </summary>
        Input = 0,

        /// <summary>
        /// Oggetto in uscita
        /// </summary>
        Output = 1,

        /// <summary>
        /// Blocco funzione
        /// </summary>
        FunctionBlock = 2
    }
}
