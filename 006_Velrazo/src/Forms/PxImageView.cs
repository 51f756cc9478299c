/*
 * PictureBox that shows one entry of its own Images list, chosen by setting ImageIndex.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Velrazo.NGManager;
using Velrazo.Drawing;

namespace Velrazo.Forms
{
    public class PxImageView : PictureBox
    {
        protected PxImageList _images = new PxImageList();
        protected int _imageIndex = -1;

        public PxImageView()
        {

        }
        public PxImageList Images
        {
            get { return _images; }
        }
        public int ImageIndex
        {
            get { return _imageIndex; }
            set
            {
                // Out-of-range values, including any index while the list is empty, are ignored,
                // so the previous index and image stay in place.
                if (value < 0 || value >= this.Images.Count)
                {
                    return;
                }
                _imageIndex = value;
                this.Image = this.Images[_imageIndex];
            }
        }

    }
}
