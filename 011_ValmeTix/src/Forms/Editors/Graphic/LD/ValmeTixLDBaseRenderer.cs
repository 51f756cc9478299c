/*
 * Paints LD objects onto a GDI+ surface: free-text comments, wires between cells, and contacts,
 * coils, labels, returns and function blocks picked by runtime type. Every painter works from one
 * cell rectangle rc. The wire runs a quarter of the cell height above its bottom and the symbol is
 * a fifth of the cell width, so wires of neighbouring cells meet at the same height. Pens,
 * brushes, font and colours are fetched from the shared editor settings on every call. DebugMode
 * switches the fill of contacts, coils and blocks from selection highlighting to their DebugValue.
 */
using System;
using System.Drawing;

using ValmeTix.Editors;
using ValmeTix.Data.Graphic.LD;

namespace ValmeTix.Forms.Editors.Graphic.LD
{
    public class ValmeTixLDBaseRenderer
    {
        /// <summary>
        /// Read on every use, so the renderer follows the settings page when it replaces them.
        /// </summary>
        private ValmeTixLDSettings _ldSettings
        {
            get { return ValmeTixEditorSettings.Instance.IECSettings.Ladder; }
        }

        public ValmeTixLDBaseRenderer()
        {
            // Starts in edit mode, so objects show selection fill rather than debug state.
            DebugMode = false;
        }

        /// <summary>
        /// When true, contacts, coils and function blocks fill from DebugValue and ignore Selected;
        /// labels and returns draw the same either way.
        /// </summary>
        public bool DebugMode { get; set; }

        #region Draw comment

        /// <summary>
        /// Null or empty text draws nothing; the text starts at rc's top-left corner and is neither
        /// clipped nor wrapped to rc.
        /// </summary>
        public virtual void DrawComment(Graphics gr, string str, Rectangle rc)
        {
            if (String.IsNullOrEmpty(str))
                return;

            // The brush is built per call from CommentColor, so a colour change in settings shows
            // on the next paint, and it is disposed right after drawing.
            SolidBrush br = new SolidBrush(_ldSettings.CommentColor);

            gr.DrawString(str, _ldSettings.Font, br, rc.Location);

            br.Dispose();
        }

        #endregion

        #region Draw logical connection

        /// <summary>
        /// Horizontal joins run from start's right edge to end's left edge at start's wire height;
        /// vertical joins run along the left edges from start's wire level to end's wire level.
        /// </summary>
        public virtual void DrawLogicalConnection(Graphics gr, Rectangle start, Rectangle end, bool isVert)
        {
            int dy, yPos;

            if (!isVert)
            {
                // Integer division: a 40 px cell gives dy 10 and, with Bottom 80, a wire at y 70;
                // a 30 px cell gives dy 7.
                dy = (int)(start.Height / 4);
                yPos = start.Bottom - dy;

                gr.DrawLine(_ldSettings.ObjectPen, start.Right, yPos, end.Left, yPos);
            }
            else
            {
                dy = (int)(start.Height / 4);

                int y1 = start.Bottom - dy;
                // Both ends are offset by the quarter of start's height, not end's.
                int y2 = end.Bottom - dy;

                gr.DrawLine(_ldSettings.ObjectPen, start.Left, y1, end.Left, y2);
            }
        }
        #endregion

        #region Draw object

        /// <summary>
        /// Null draws nothing, and so does a type that matches none of the checks; the checks run
        /// in order and the first match wins.
        /// </summary>
        public virtual void DrawObject(Graphics gr, ValmeTixLDObject obj, Rectangle rc, bool first)
        {
            if (obj == null)
                return;

            if (obj is ValmeTixLDContact)
                DrawContact(gr, obj as ValmeTixLDContact, rc, first);
            else if (obj is ValmeTixLDCoil)
                DrawCoil(gr, obj as ValmeTixLDCoil, rc, first);
            else if (obj is ValmeTixLDLabel)
                DrawLabel(gr, obj as ValmeTixLDLabel, rc, first);
            else if (obj is ValmeTixLDReturn)
                DrawReturn(gr, obj as ValmeTixLDReturn, rc, first);
            else if (obj is ValmeTixLDFbBlock)
                DrawFunctionBlock(gr, obj as ValmeTixLDFbBlock, rc, first);

        }

        #endregion

        #region Draw contact

        protected virtual void DrawContact(Graphics gr, ValmeTixLDContact obj, Rectangle rc, bool first)
        {
            // Worked geometry for rc (0,0,100,40): dy 10, wire yPos 30, dxDy 20.
            int dy = (int)(rc.Height / 4);
            int yPos = rc.Bottom - dy;

            int dxDy = (int)(rc.Width / 5);

            ValmeTixLDNetwork net = obj.GetParentNetwork() as ValmeTixLDNetwork;

            // With the numbers above objRc is (40,20,20,21): the middle fifth of the cell,
            // spanning y 20 to 41, so the wire at 30 crosses its centre. The side bars stop at
            // Bottom-1.
            Rectangle objRc = new Rectangle(rc.Left + dxDy * 2, yPos - dxDy / 2, dxDy, dxDy + 1);

            //Draw selected
            if (!DebugMode)
            {
                // Filled only when the contact and its parent network are both selected; a contact
                // whose parent is not a ValmeTixLDNetwork never shows selection.
                if (obj.Selected)
                {
                    if (net != null)
                    {
                        if (net.Selected)
                            gr.FillRectangle(_ldSettings.ObjectSelectedBrush, objRc);
                    }
                }

            }
            else
            {
                // DebugValue must be a boxed bool for the cast. A Normal contact fills when the
                // value is true, a Negate contact when it is false, and Positive or Negative
                // contacts never fill.
                if (obj.DebugValue != null)
                {
                    if ((bool)obj.DebugValue == true)
                    {
                        if (obj.ContactType == ContactType.Normal)
                            gr.FillRectangle(_ldSettings.ObjectDebugOnBrush, objRc);
                    }
                    else if (obj.ContactType == ContactType.Negate)
                    {
                        gr.FillRectangle(_ldSettings.ObjectDebugOnBrush, objRc);
                    }
                }
            }

            //Input
            gr.DrawLine(_ldSettings.ObjectPen, rc.Left, yPos, objRc.Left, yPos);
            //Left line
            gr.DrawLine(_ldSettings.ObjectPen, objRc.Left, objRc.Top, objRc.Left, objRc.Bottom - 1);
            //Right line
            gr.DrawLine(_ldSettings.ObjectPen, objRc.Right, objRc.Top, objRc.Right, objRc.Bottom - 1);
            //Output
            gr.DrawLine(_ldSettings.ObjectPen, objRc.Right, yPos, rc.Right, yPos);

            //Draw Name
            if (!String.IsNullOrEmpty(obj.Name))
            {
                // The name is centred over the whole cell, with its bottom 3 px above the symbol's
                // top.
                SizeF sizeStr = gr.MeasureString(obj.Name, _ldSettings.Font);
                PointF ptStr = new PointF((float)((double)rc.Left + (double)rc.Width / 2.0 - (double)sizeStr.Width / 2.0),
                                            (float)((double)objRc.Top - (double)sizeStr.Height - 3.0));

                gr.DrawString(obj.Name, _ldSettings.Font, _ldSettings.ObjectBrush, ptStr);
            }

            //Negate string
            if (obj.ContactType == ContactType.Negate)
            {
                //Draw diag
                objRc.Inflate(-3, -3);

                // objRc was shrunk by 3 px per side, e.g. (40,20,20,21) becomes (43,23,14,15), so
                // the slash from bottom-left to top-right stays inside the bars.
                gr.DrawLine(_ldSettings.ObjectPen, objRc.Left, objRc.Bottom, objRc.Right, objRc.Top);
            }
            else
            {
                string negStr = String.Empty;

                // Only Positive and Negative get a letter; Normal leaves negStr empty and draws no
                // text.
                if (obj.ContactType == ContactType.Positive)
                    negStr = "P";
                else if (obj.ContactType == ContactType.Negative)
                    negStr = "N";

                if (!String.IsNullOrEmpty(negStr))
                {
                    SizeF sizeStr = gr.MeasureString(negStr, _ldSettings.Font);

                    // The letter is centred on the symbol box using its measured size.
                    float x = objRc.Left + objRc.Width / 2f - sizeStr.Width / 2;
                    float y = objRc.Top + objRc.Height / 2f - sizeStr.Height / 2;

                    gr.DrawString(negStr, _ldSettings.Font, _ldSettings.ObjectBrush, x, y);
                }
            }
        }
        #endregion

        #region Draw coil

        protected virtual void DrawCoil(Graphics gr, ValmeTixLDCoil obj, Rectangle rc, bool first)
        {
            // Same cell geometry as DrawContact, but objRc is square (dxDy+1 each way) so the
            // ellipse is a circle.
            int dy = (int)(rc.Height / 4);
            int yPos = rc.Bottom - dy;

            int dxDy = (int)(rc.Width / 5);

            ValmeTixLDNetwork net = obj.GetParentNetwork() as ValmeTixLDNetwork;

            Rectangle objRc = new Rectangle(rc.Left + dxDy * 2, yPos - dxDy / 2, dxDy + 1, dxDy + 1);

            // A coil that is not first gets a riser one cell height up from its wire, reaching the
            // wire level of the cell above. The first coil instead gets its wire extended one full
            // cell width to the left of rc.
            if (!first)
                gr.DrawLine(_ldSettings.ObjectPen, rc.Left, yPos, rc.Left, yPos - rc.Height);
            else
                gr.DrawLine(_ldSettings.ObjectPen, rc.Left, yPos, rc.Left - rc.Width, yPos);

            //Input
            gr.DrawLine(_ldSettings.ObjectPen, rc.Left, yPos, objRc.Left, yPos);
            //Output
            gr.DrawLine(_ldSettings.ObjectPen, rc.Right, yPos, objRc.Right, yPos);

            //Draw selected
            if (!DebugMode)
            {
                //Draw selection
                if (obj.Selected)
                {
                    if (net != null)
                    {
                        if (net.Selected)
                            gr.FillEllipse(_ldSettings.ObjectSelectedBrush, objRc);
                    }
                }
            }
            else
            {
                //Draw op debug
                if (obj.DebugValue != null )
                {
                    // Only a boxed true fills, with the output-on brush and whatever the coil
                    // type; false or null leaves the circle empty.
                    if ((bool)obj.DebugValue == true)
                    {
                        gr.FillEllipse(_ldSettings.ObjectDebugOutputOnBrush, objRc);
                    }
                }
            }

            // The outline is drawn after any fill so the fill does not cover it.
            gr.DrawEllipse(_ldSettings.ObjectPen, objRc);

            // A vertical mark at rc.Right from dy above to dy below the wire; for Bottom 40 and dy
            // 10 it spans y 20 to 40 around a wire at 30.
            gr.DrawLine(_ldSettings.ObjectPen, rc.Right, rc.Bottom - dy * 2, rc.Right, rc.Bottom);

            //Draw Name
            if (!String.IsNullOrEmpty(obj.Name))
            {
                SizeF sizeStr = gr.MeasureString(obj.Name, _ldSettings.Font);
                PointF ptStr = new PointF((float)((double)rc.Left + (double)rc.Width / 2.0 - (double)sizeStr.Width / 2.0),
                                            (float)((double)objRc.Top - (double)sizeStr.Height - 3.0));

                gr.DrawString(obj.Name, _ldSettings.Font, _ldSettings.ObjectBrush, ptStr);
            }

            // Negate gets the same inset slash as a negated contact.
            if (obj.CoilType == CoilType.Negate)
            {
                //Draw diag
                objRc.Inflate(-3, -3);

                gr.DrawLine(_ldSettings.ObjectPen, objRc.Left, objRc.Bottom, objRc.Right, objRc.Top);
            }
            else
            {
                string negStr = String.Empty;

                // Normal and any type not listed get no letter.
                switch (obj.CoilType)
                {
                    case CoilType.Positive:
                        negStr = "P";
                        break;
                    case CoilType.Negative:
                        negStr = "N";
                        break;
                    case CoilType.Set:
                        negStr = "S";
                        break;
                    case CoilType.Reset:
                        negStr = "R";
                        break;
                }

                if (!String.IsNullOrEmpty(negStr))
                {
                    SizeF sizeStr = gr.MeasureString(negStr, _ldSettings.Font);

                    float x = objRc.Left + objRc.Width / 2f - sizeStr.Width / 2;
                    float y = objRc.Top + objRc.Height / 2f - sizeStr.Height / 2;

                    gr.DrawString(negStr, _ldSettings.Font, _ldSettings.ObjectBrush, x, y);
                }
            }
        }
        #endregion

        #region Draw label

        protected virtual void DrawLabel(Graphics gr, ValmeTixLDLabel obj, Rectangle rc, bool first)
        {
            int dy = (int)(rc.Height / 4);
            int yPos = rc.Bottom - dy;

            int dxDy = (int)(rc.Width / 5);

            // Same riser to the cell above as a coil that is not first.
            if (!first)
                gr.DrawLine(_ldSettings.ObjectPen, rc.Left, yPos, rc.Left, yPos - rc.Height);

            //Input
            gr.DrawLine(_ldSettings.ObjectPen, rc.Left, yPos, rc.Left + dxDy, yPos);

            // Six points trace a closed arrow outline 2·dy tall, centred on the wire, starting
            // dxDy in from rc.Left and pointing right.
            PointF[] pts = new PointF[6];
            string str = String.Empty;


            // With a network attached, its LabelText gives both the text and the arrow body width;
            // without one the body is a fixed 3·dxDy. For rc (0,0,100,40) that gives points
            // (20,20), (80,20), (100,30), (80,40), (20,40), (20,20), with the tip on rc.Right.
            if (obj.Network != null)
            {
                str = obj.Network.LabelText;
                
                SizeF sz = gr.MeasureString(str, _ldSettings.Font);
                
                pts[0] = new PointF(rc.Left + dxDy, yPos - dy);
                pts[1] = new PointF(pts[0].X + sz.Width, pts[0].Y);
                pts[2] = new PointF(pts[1].X + dxDy, yPos);
                pts[3] = new PointF(pts[1].X, yPos + dy);
                pts[4] = new PointF(pts[0].X, pts[3].Y);
                pts[5] = new PointF(pts[0].X, pts[0].Y);

                // Text sits 2 px inside the left edge, vertically centred on the wire.
                gr.DrawString(str, _ldSettings.Font, _ldSettings.ObjectBrush, pts[0].X + 2, yPos - sz.Height / 2);
            }
            else
            {
                pts[0] = new PointF(rc.Left + dxDy, yPos - dy);
                pts[1] = new PointF(pts[0].X + dxDy * 3, pts[0].Y);
                pts[2] = new PointF(pts[1].X + dxDy, yPos);
                pts[3] = new PointF(pts[1].X, yPos + dy);
                pts[4] = new PointF(pts[0].X, pts[3].Y);
                pts[5] = new PointF(pts[0].X, pts[0].Y);
            }

            // pts[5] repeats pts[0], so the polyline closes the outline.
            gr.DrawLines(_ldSettings.ObjectPen, pts);
        }

        #endregion

        #region Draw return

        /// <summary>
        /// Drawn like a label without a network, with RETURN in the arrow.
        /// </summary>
        protected virtual void DrawReturn(Graphics gr, ValmeTixLDReturn obj, Rectangle rc, bool first)
        {
            int dy = (int)(rc.Height / 4);
            int yPos = rc.Bottom - dy;
            int dxDy = (int)(rc.Width / 5);

            // Same riser and lead-in wire as DrawLabel.
            if (!first)
                gr.DrawLine(_ldSettings.ObjectPen, rc.Left, yPos, rc.Left, yPos - rc.Height);
            gr.DrawLine(_ldSettings.ObjectPen, rc.Left, yPos, rc.Left + dxDy, yPos);

            SizeF sz = gr.MeasureString("RETURN", _ldSettings.Font);
            PointF[] pts = new PointF[6];
            pts[0] = new PointF(rc.Left + dxDy, yPos - dy);
            // The body width follows the measured RETURN text, so a font change in settings
            // resizes the arrow.
            pts[1] = new PointF(pts[0].X + sz.Width, pts[0].Y);
            pts[2] = new PointF(pts[1].X + dxDy, yPos);
            pts[3] = new PointF(pts[1].X, yPos + dy);
            pts[4] = new PointF(pts[0].X, pts[3].Y);
            pts[5] = pts[0];
            gr.DrawString("RETURN", _ldSettings.Font, _ldSettings.ObjectBrush, pts[0].X + 2, yPos - sz.Height / 2);
            gr.DrawLines(_ldSettings.ObjectPen, pts);
        }

        #endregion

        #region DRaw function block

        /// <summary>
        /// rc is the block's first cell; the box covers Size cells, with the type and the instance
        /// inside and the pin names along the sides. The first input and output sit on
        /// the wire.
        /// </summary>
        protected virtual void DrawFunctionBlock(Graphics gr, ValmeTixLDFbBlock obj, Rectangle rc, bool first)
        {
            int dy = (int)(rc.Height / 4);
            int yPos = rc.Bottom - dy;
            int dx = (int)(rc.Width / 5);
            // The box starts dx in and dy down from the first cell and ends dx before the right
            // edge of the last column, at the bottom of the last row. For a 100x40 cell and Size 2
            // columns by 3 rows: dx 20, dy 10, box (20,10,160,110).
            Rectangle box = new Rectangle(rc.Left + dx, rc.Top + dy, rc.Width * obj.Size.Column - dx * 2, rc.Height * obj.Size.Row - dy);

            // Selection here ignores the parent network, unlike contacts and coils; debug fill
            // needs a boxed true.
            if (!DebugMode && obj.Selected)
                gr.FillRectangle(_ldSettings.ObjectSelectedBrush, box);
            else if (DebugMode && obj.DebugValue != null && (bool)obj.DebugValue)
                gr.FillRectangle(_ldSettings.ObjectDebugOnBrush, box);
            gr.DrawRectangle(_ldSettings.ObjectPen, box);
            // Lead-in wire from the cell's left edge to the box.
            gr.DrawLine(_ldSettings.ObjectPen, rc.Left, yPos, box.Left, yPos);
            // Lead-out wire from the box to the right edge of the last column, so the next cell's
            // wire connects.
            gr.DrawLine(_ldSettings.ObjectPen, box.Right, yPos, rc.Left + rc.Width * obj.Size.Column, yPos);

            // A null TypeName is measured as an empty string; the type is centred at the box's top
            // and the instance name goes one text line below it.
            SizeF sz = gr.MeasureString(obj.TypeName ?? "", _ldSettings.Font);
            gr.DrawString(obj.TypeName, _ldSettings.Font, _ldSettings.ObjectBrush, box.Left + box.Width / 2f - sz.Width / 2, box.Top);
            float top = box.Top + sz.Height;
            sz = gr.MeasureString(obj.InstanceName ?? "", _ldSettings.Font);
            gr.DrawString(obj.InstanceName, _ldSettings.Font, _ldSettings.ObjectBrush, box.Left + box.Width / 2f - sz.Width / 2, top);
            // Input pin i is drawn i cell heights below the first wire, 2 px inside the left edge.
            // Its vertical centring reuses the instance name's measured height.
            for (int i = 0; i < obj.Inputs.Count; i++)
                gr.DrawString(obj.Inputs[i].Name, _ldSettings.Font, _ldSettings.ObjectBrush, box.Left + 2, yPos - sz.Height / 2 + i * rc.Height);
            for (int i = 0; i < obj.Outputs.Count; i++)
            {
                // Each output name is measured on its own so it can be right-aligned 2 px inside
                // the box's right edge.
                SizeF szPin = gr.MeasureString(obj.Outputs[i].Name ?? "", _ldSettings.Font);
                gr.DrawString(obj.Outputs[i].Name, _ldSettings.Font, _ldSettings.ObjectBrush, box.Right - szPin.Width - 2, yPos - szPin.Height / 2 + i * rc.Height);
            }
        }

        #endregion

    }
}
