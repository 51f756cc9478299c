namespace ValmeTix.Forms.Editors.Text.VTB
{
    /// <summary>
    /// Request : Fill source items at visual editor
    /// It is raised from the VTBEditor
    /// </summary>
    public delegate void FillSourceItemsRequest(object sender, FillSourceItemsEventArgs e);
}
