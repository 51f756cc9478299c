namespace ValmeTix.Data.Graphic.LD
{
    /// <summary>
    /// Real Contact types managed
    /// </summary>
    public enum ContactType
    {
        /// <summary>
        /// Normal contact
        /// </summary>
        Normal = 0,
        
        /// <summary>
        /// Negate contact
        /// </summary>
        Negate,
        
        /// <summary>
        /// Positive transition contact
        /// </summary>
        Positive,
        
        /// <summary>
        /// Negative transition contact
        /// </summary>
        Negative   
    }
}
