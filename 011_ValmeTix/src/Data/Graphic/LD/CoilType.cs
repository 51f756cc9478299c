namespace ValmeTix.Data.Graphic.LD
{
    /// <summary>
    /// Real Coil types managed
    /// </summary>
    public enum CoilType
    {
        /// <summary>
        /// Normal coil
        /// </summary>
        Normal,

        /// <summary>
        /// Negate coil
        /// </summary>
        Negate,

        /// <summary>
        /// Set coil
        /// </summary>
        Set,

        /// <summary>
        /// Reset coil
        /// </summary>
        Reset,

        /// <summary>
        /// Positive transition coil
        /// </summary>
        Positive,

        /// <summary>
        /// Negative transition coil
        /// </summary>
        Negative
    }
}
