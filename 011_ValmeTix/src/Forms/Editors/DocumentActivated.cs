namespace ValmeTix.Forms.Editors
{
    /// <summary>
    /// Metodo delegato per l'attivazione di un documento
    /// </summary>
    public delegate void DocumentActivated(object sender, object document);
}
