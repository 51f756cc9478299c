namespace ValmeTix.Forms.Editors
{
    /// <summary>
    /// Commands available for Graphic editors
    /// </summary>
    public enum GraphicEditorCommands
    {
        /// <summary>
        /// Command : Aggiunta di un nuovo network
        /// </summary>
        cmdAddNewNetwork = (int)ValmeTixEditorCommands.cmdGraphicFirst,        

        /// <summary>
        /// The values that follow continue on from cmdGraphicFirst (50) in order, for example
        /// cmdRemoveNetwork is 59. Inserting a member renumbers every command after it.
        /// </summary>
        cmdNetworkProperties,

        cmdAddFunctionBlock,

        cmdProperties,

        cmdAddVariable,

        cmdAddConst,

        cmdAddGotoLabel,

        cmdAddReturn,

        cmdAddComment,

        cmdRemoveNetwork,

        cmdMoveUpNetwork,

        cmdMoveDownNetwork,

        cmdMoveTopNetwork,

        cmdMoveBottomNetwork
    }
}
