namespace ValmeTix.Data.Graphic
{
    /// <summary>
    /// L'"anello" di collegamento tra il pin e il data (variabile)
    /// </summary>
    public class ValmeTixBlockPin
    {
        /// <summary>
        /// Links a graphic pin to its data through Name and Tag.
        /// </summary>
        public ValmeTixBlockPin()
        {
        }

        public string Name
        {
            get;
            set;
        }
        
        public object Tag
        {
            get;
            set;
        }
    }
}
