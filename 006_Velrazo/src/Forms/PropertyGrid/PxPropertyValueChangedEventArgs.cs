namespace Velrazo.Forms.PropertyGrid
{
    #region  Using statements.


    #endregion

    /// <summary>
    /// Represents the method that will handle the PropertySpecChanged event of a PxPropertySpecEventArgs.
    /// </summary>
    public delegate void PxPropertySpecEventHandler(object sender, PxPropertySpecEventArgs e);
}
