/*
 * Numeric codes for ladder-editor actions; the LD toolbar puts them in its buttons' Tag.
 */
namespace ValmeTix.Forms.Editors.Graphic.LD
{
    public enum LadderEditorCommands
    {
        ldAddContactBefore = 101,
        ldAddContactAfter = 102,
        ldAddParallelContactBefore = 103,
        ldAddParallelContactAfter = 104,
        ldAddCoil = 105,
        ldProperties = 106,
    }
}
