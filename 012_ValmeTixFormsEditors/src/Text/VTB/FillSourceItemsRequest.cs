/*
 * Delegate type for handlers taking a sender and FillSourceItemsEventArgs.
 */
namespace ValmeTix.Forms.Editors.Text.VTB
{
    public delegate void FillSourceItemsRequest(object sender, FillSourceItemsEventArgs e);
}
