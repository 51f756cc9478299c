namespace Velrazo.Forms
{
    /// <summary>
    /// Enumaration the declared different types of alignment
    /// that can be placed the controls with date inside
    /// </summary>
    public enum PxDataAlign
    {
        /// <summary>
        /// Values 0 to 8 run row by row across a 3x3 grid: top, middle, bottom and left, centre,
        /// right.
        /// </summary>
        daTopLeft = 0,
        daTopCenter = 1,
        daTopRight = 2,
        daMiddleLeft = 3,
        daMiddleCenter = 4,
        daMiddleRight = 5,
        daBottomLeft = 6,
        daBottomCenter = 7,
        daBottomRight = 8,
        daFill = 9
    }
}
