namespace ValmeTix.Forms.Editors
{
    /// <summary>
    /// Raised with the document that has just become active, which may be of any type.
    /// </summary>
    public delegate void DocumentActivated(object sender, object document);
    public enum GraphicEditorCommands
    {
        /// <summary>
        /// Explicit values keep these numbers stable, and keep them separate from the ladder
        /// commands that start at 101.
        /// </summary>
        cmdAddNewNetwork = 50,          //!< insert a new network
        cmdNetworkProperties = 51,
        cmdAddFunctionBlock = 52,
        cmdProperties = 53,             //!< active object properties
        cmdAddVariable = 54,
        cmdAddConst = 55,
        cmdAddGotoLabel = 56,
        cmdAddReturn = 57,
        cmdAddComment = 58,
        cmdRemoveNetwork = 59,          //!< remove the current network
        cmdMoveUpNetwork = 60,          //!< move up the current network
        cmdMoveDownNetwork = 61,        //!< move down the current network
        cmdMoveTopNetwork = 62,         //!< move to Top of section the current network
        cmdMoveBottomNetwork = 63,      //!< move to bottom of section the curretn network
    }
    /// <summary>
    /// Toolbars can listen to DocumentActivated to update their state for the newly active
    /// document.
    /// </summary>
    public interface IValmeTixToolbarProvider
    {
        event DocumentActivated DocumentActivated;
    }
}
