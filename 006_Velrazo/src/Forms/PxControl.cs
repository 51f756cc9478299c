/*
 * Base owner-drawn control that paints itself into an off-screen bitmap in four layers: the
 * parent's colour, the body colour, an optional image, then the text. Layout is cached.
 * UpdatePositions recomputes the image rectangle and the text origin whenever the size, text,
 * font, image size or either alignment changes, and the Draw methods read only those cached
 * values. Subclasses change the look by overriding the Draw and Update methods. Mouse-down and
 * mouse-up are re-raised as PxMouseDown and PxMouseUp after the standard events.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Velrazo.Core;

namespace Velrazo.Forms
{
    #region PxControl CLASS
    public class PxControl : Control
    {
        /// <summary>
        /// Destination of the image, computed by UpdateImagePosition and read by DrawImage; it
        /// stays empty until the first UpdatePositions call.
        /// </summary>
        protected Rectangle _rcImage = new Rectangle();
        /// <summary>
        /// Top-left origin of the text, computed by UpdateTextPosition and read by DrawText.
        /// </summary>
        protected Point _ptText = new Point();

        protected Boolean _onCE = false;
        protected Boolean _menageRightButton = false;

        protected Image _image;
        protected PxImageList _imageList;
        protected Boolean _useVisualStyleBackColor = true;
        protected PxDataAlign _textAlignment = PxDataAlign.daMiddleCenter;
        protected Size _imageSize = new Size(32, 32);
        protected PxDataAlign _imageAlignment = PxDataAlign.daMiddleCenter;
        /// <summary>
        /// -1 means no list entry is selected; DrawImage consults ImageList only when Image is null
        /// and this index is valid.
        /// </summary>
        protected int _imageIndex = -1;
        protected Color _transparentColor = Color.Black;
        public PxControl()
        {
            _onCE = PxCheckOsVersion.IsSystemOk(OSPlatformId.WinCE);
        }
        public void EnableHooks(Boolean s)
        {
            
        }
        public Boolean MenageRightButton
        {
            get { return _menageRightButton; }
            set { _menageRightButton = value; }
        }
        /// <summary>
        /// Reports the right-button-down message as handled when MenageRightButton is false and as
        /// unhandled when it is true; the return value is 0 either way.
        /// </summary>
        int WM_RButtonDown_Handler(IntPtr hwnd, uint msg, uint wParam, int lParam, ref Boolean handled)
        {
            if (MenageRightButton == false)
            {
                handled = true;
            }
            else
            {
                handled = false;
            }
            return 0;
        }

        /// <summary>
        /// Same rule as the down handler, applied to the right-button-up message.
        /// </summary>
        int WM_RButtonUp_Handler(IntPtr hwnd, uint msg, uint wParam, int lParam, ref Boolean handled)
        {
            if (MenageRightButton == false)
            {
                handled = true;
            }
            else
            {
                handled = false;
            }
            return 0;
        }
        public Boolean UseVisualStyleBackColor
        {
            get { return _useVisualStyleBackColor; }
            set
            {
                // Stores the flag and repaints at once through Refresh.
                _useVisualStyleBackColor = value;
                Refresh();
            }
        }
        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                // Color.Transparent is ignored and the previous colour stays; any other colour,
                // including a partly transparent one, reaches the base setter.
                if (value != Color.Transparent)
                {
                    base.BackColor = value;
                }
            }
        }
        public PxDataAlign TextAlignment
        {
            get { return _textAlignment; }
            set
            {
                // Setters that affect layout recompute the cached positions before invalidating,
                // so the next paint uses the new geometry; Text, Font, ImageSize and
                // ImageAlignment follow the same pattern.
                _textAlignment = value;
                UpdatePositions();
                Invalidate();
            }
        }
        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                UpdatePositions();
                Invalidate();
            }
        }
        public override Font Font
        {
            get { return base.Font; }
            set
            {
                base.Font = value;
                UpdatePositions();
                Invalidate();
            }
        }
        #region Images Definition
        public Size ImageSize
        {
            get { return _imageSize; }
            set
            {
                _imageSize = value;
                UpdatePositions();
                Invalidate();
            }
        }
        public PxDataAlign ImageAlignment
        {
            get { return _imageAlignment; }
            set
            {
                _imageAlignment = value;
                UpdatePositions();
                Invalidate();
            }
        }
        public Image Image
        {
            get { return _image; }
            set
            {
                // No layout pass is needed, because _rcImage depends only on ImageSize,
                // ImageAlignment and the control size.
                _image = value;
                Invalidate();
            }
        }
        public PxImageList ImageList
        {
            get { return _imageList; }
            set
            {
                // Refresh repaints immediately, whereas Invalidate waits for the next paint cycle.
                _imageList = value;
                Refresh();
            }
        }
        public int ImageIndex
        {
            get { return _imageIndex; }
            set
            {
                _imageIndex = value;
                Refresh();
            }
        }
        public Color TransparentColor
        {
            get { return _transparentColor; }
            set
            {
                _transparentColor = value;
                Invalidate();
            }
        }
        #endregion
        /// <summary>
        /// Runs on resize and from the layout setters, and always passes pressed = false; the
        /// one-pixel pressed offset applies only when the two Update methods are called directly
        /// with true.
        /// </summary>
        protected virtual void UpdatePositions()
        {
            UpdateImagePosition(false);
            UpdateTextPosition(false);
        }
        /// <summary>
        /// Places the image 3 pixels in from the chosen edges, or centres it by integer halving.
        /// Example: a 100x50 control with a 32x32 image at daMiddleCenter gives (50-16, 25-16) =
        /// (34, 9), so _rcImage is (34, 9, 32, 32); with pressed it becomes (35, 10).
        /// </summary>
        protected virtual void UpdateImagePosition(Boolean pressed)
        {
            try
            {
                Point pt = new Point();
                switch (ImageAlignment)
                {
                    case PxDataAlign.daTopLeft:
                        pt = new Point(3, 3);
                        break;
                    case PxDataAlign.daTopCenter:
                        pt = new Point((Width / 2 - ImageSize.Width / 2), 3);
                        break;
                    case PxDataAlign.daTopRight:
                        pt = new Point(Width - 3 - ImageSize.Width, 3);
                        break;
                    case PxDataAlign.daMiddleLeft:
                        pt = new Point(3, Height / 2 - ImageSize.Height / 2);
                        break;
                    case PxDataAlign.daMiddleCenter:
                        pt = new Point((Width / 2 - ImageSize.Width / 2), Height / 2 - ImageSize.Height / 2);
                        break;
                    case PxDataAlign.daMiddleRight:
                        pt = new Point(Width - 3 - ImageSize.Width, Height / 2 - ImageSize.Height / 2);
                        break;
                    case PxDataAlign.daBottomLeft:
                        pt = new Point(3, Height - 3 - ImageSize.Height);
                        break;
                    case PxDataAlign.daBottomCenter:
                        pt = new Point(Width / 2 - ImageSize.Width / 2, Height - 3 - ImageSize.Height);
                        break;
                    case PxDataAlign.daBottomRight:
                        pt = new Point(Width - 3 - ImageSize.Width, Height - 3 - ImageSize.Height);
                        break;
                    // daFill starts at the origin, and the code below stretches it to the whole
                    // control instead of using ImageSize.
                    case PxDataAlign.daFill:
                        pt = new Point(0, 0);
                        break;
                    // An unrecognised alignment leaves the point at (0, 0) and keeps the normal
                    // ImageSize.
                    default:
                        break;
                }
                if (pressed == true)
                {
                    pt.X += 1;
                    pt.Y += 1;
                }
                if (_imageAlignment == PxDataAlign.daFill)
                {
                    _rcImage = new Rectangle(pt.X, pt.Y, Width, Height);
                }
                else
                {
                    _rcImage = new Rectangle(pt.X, pt.Y, _imageSize.Width, ImageSize.Height);
                }
            }
            catch
            {
                // Any exception here collapses the image to an empty rectangle at the origin.
                _rcImage = new Rectangle(0, 0, 0, 0);
            }

        }
        /// <summary>
        /// Measures the current Text in the current Font and uses the same 3-pixel margins as the
        /// image. Centred axes subtract half the measured size, truncated to int. Example: Width
        /// 100 and a measured width of 41.6 give 50 - (int)20.8 = 30.
        /// </summary>
        protected virtual void UpdateTextPosition(Boolean pressed)
        {
            Point pt = new Point();
            SizeF sz = new SizeF();
            try
            {
                // If creating the graphics or measuring throws, the origin falls back to (0, 0)
                // and no alignment is applied.
                Graphics gr = CreateGraphics();
                sz = gr.MeasureString(Text, Font);
                gr.Dispose();
            }
            catch
            {
                pt.X = 0;
                pt.Y = 0;
                _ptText = pt;
                return;
            }
            try
            {
                switch (TextAlignment)
                {
                    case PxDataAlign.daTopLeft:
                        pt = new Point(3, 3);
                        break;
                    case PxDataAlign.daTopCenter:
                        pt = new Point((Width / 2 - (int)((float)sz.Width / 2)), 3);
                        break;
                    case PxDataAlign.daTopRight:
                        pt = new Point(Width - 3 - (int)sz.Width, 3);
                        break;
                    case PxDataAlign.daMiddleLeft:
                        pt = new Point(3, Height / 2 - (int)((float)sz.Height / 2));
                        break;
                    case PxDataAlign.daMiddleCenter:
                        pt = new Point((Width / 2 - (int)((float)sz.Width / 2)), Height / 2 - (int)((float)sz.Height / 2));
                        break;
                    case PxDataAlign.daMiddleRight:
                        pt = new Point(Width - 3 - (int)sz.Width, Height / 2 - (int)((float)sz.Height / 2));
                        break;
                    case PxDataAlign.daBottomLeft:
                        pt = new Point(3, Height - 3 - (int)sz.Height);
                        break;
                    case PxDataAlign.daBottomCenter:
                        pt = new Point(Width / 2 - (int)((float)sz.Width / 2), Height - 3 - (int)sz.Height);
                        break;
                    case PxDataAlign.daBottomRight:
                        pt = new Point(Width - 3 - (int)sz.Width, Height - 3 - (int)sz.Height);
                        break;
                    // daFill has no text placement, so the origin stays at (0, 0), plus the
                    // pressed offset when it applies.
                    case PxDataAlign.daFill:
                        break;
                    default:
                        break;
                }
                if (pressed == true)
                {
                    pt.X += 1;
                    pt.Y += 1;
                }
                _ptText = pt;
            }
            catch
            {
                _ptText = new Point(0, 0);
            }

        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The base handler runs first, so standard MouseDown subscribers are called before
            // PxMouseDown subscribers.
            base.OnMouseDown(e);
            RaisePxMouseDown(e);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            RaisePxMouseUp(e);
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The cached positions depend on Width and Height, so every resize recomputes them.
            UpdatePositions();
        }
        #region Paint Logic
        /// <summary>
        /// Left empty because OnPaint fills the whole client area itself through DrawBackgroung and
        /// DrawBody, so no separate background pass is done.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            
        }
        /// <summary>
        /// Renders into a bitmap the size of the control and copies it to the screen in one
        /// DrawImage call; the anti-aliasing applies to shapes drawn on that bitmap.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            using (Bitmap bmp = new Bitmap(Width, Height))
            {
                using (Graphics gr = Graphics.FromImage(bmp))
                {
                    gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    DrawControl(gr);
                    e.Graphics.DrawImage(bmp, 0, 0);
                }
            }
        }
        /// <summary>
        /// Order matters: each step paints over the previous one, so the text ends up on top of the
        /// image, and both sit on top of the body.
        /// </summary>
        protected virtual void DrawControl(Graphics gr)
        {
            DrawBackgroung(gr);
            DrawBody(gr);
            DrawImage(gr);
            DrawText(gr);
        }

        protected virtual void DrawBackgroung(Graphics gr)
        {
            // Uses the parent's colour; without a Parent (Mono paints on Refresh even before the
            // control is parented) the control's own colour.
            SolidBrush br = new SolidBrush(Parent != null ? Parent.BackColor : BackColor);
            Rectangle rc = this.ClientRectangle;
            gr.FillRectangle(br, rc);
            br.Dispose();
        }
        /// <summary>
        /// This fills the same rectangle as the background, so an opaque BackColor covers it
        /// completely; the parent's colour shows only through a partly transparent BackColor.
        /// </summary>
        protected virtual void DrawBody(Graphics gr)
        {
            SolidBrush br = new SolidBrush(BackColor);
            Rectangle rc = this.ClientRectangle;
            gr.FillRectangle(br, rc);
            br.Dispose();
        }
        /// <summary>
        /// Draws at the cached _ptText with no layout rectangle; PxLabel replaces this with
        /// rectangle-based layout.
        /// </summary>
        protected virtual void DrawText(Graphics gr)
        {
            SolidBrush br = new SolidBrush(ForeColor);
            gr.DrawString(Text, Font, br, _ptText.X, _ptText.Y);
            br.Dispose();
        }
        /// <summary>
        /// An explicit Image takes precedence over ImageList; the list is used only when Image is
        /// null and ImageIndex lies in 0..Count-1.
        /// </summary>
        protected virtual void DrawImage(Graphics gr)
        {
            Image imgToDraw = null;
            if (Image != null)
            {
                imgToDraw = Image;
            }
            else if (ImageIndex >= 0 && ImageList != null && ImageIndex < ImageList.Count)
            {
                // An index past the end of the list leaves nothing to draw.
                imgToDraw = ImageList[ImageIndex];
            }
            if (imgToDraw != null)
            {
                if (imgToDraw != null)
                {
                    try
                    {
                        // A drawing failure is only written to the debug output, so DrawControl
                        // still goes on to draw the text.
                        gr.DrawImage(imgToDraw, _rcImage);
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine(ex.ToString());
                    }
                }
            }

        }
        #endregion
        #region EVENTS Handling

        /// <summary>
        /// Raised from OnMouseDown with this control as sender and the original event args; null
        /// means there are no subscribers.
        /// </summary>
        public event PxMouseDown PxMouseDown = null;
        protected void RaisePxMouseDown(MouseEventArgs e)
        {
            if (PxMouseDown != null)
            {
                PxMouseDown(this, e);
            }
        }

        public event PxMouseUp PxMouseUp = null;

        protected void RaisePxMouseUp(MouseEventArgs e)
        {
            if (PxMouseUp != null)
            {
                PxMouseUp(this, e);
            }
        }

        /// <summary>
        /// Raised only through RaisePxValueChanged, which this class never calls itself;
        /// PxDoubleUpDown hides both with its own versions.
        /// </summary>
        public event PxValueChanged PxValueChanged = null;
        protected void RaisePxValueChanged(EventArgs e)
        {
            if (PxValueChanged != null)
            {
                PxValueChanged(this, e);
            }
        }
        #endregion
    }
    #endregion
}
