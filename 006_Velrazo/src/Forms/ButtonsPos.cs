namespace Velrazo.Forms
{
    #region  Using statements.


    #endregion

    #region  Enumerations statements.

    /// <summary>
    /// Enumeration that specifies the buttons position.
    /// </summary>    
    public enum ButtonsPos
    {
        /// <summary>
        /// Buttons are in the left and in the right.
        /// </summary>
        bpLeftRight, 

        /// <summary>
        /// Buttons are the top and in the bottom.
        /// </summary>
        bpTopBottom
    }

    #endregion
}
