namespace ValmeTix.Data.Graphic
{
    /// <summary>
    /// Tipi di spostamento di un network
    /// </summary>
    public enum MoveNetworkFlags
    {
        /// <summary>
        /// The first two move a network one step, and the last two move it to an end of the list.
        /// </summary>
        Up,
        Down,
        Top,
        Bottom
    }  
}
