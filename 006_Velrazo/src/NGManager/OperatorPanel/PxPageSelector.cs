using System;
using System.Drawing;
using System.Windows.Forms;

namespace Velrazo.NGManager.OperatorPanel
{
    /// <summary>
    /// List of the pages of a PxPager, one row each with the image of the same index in ImageList
    /// and the page text. Selecting a row makes its page current.
    /// </summary>
    public class PxPageSelector : ListBox
    {
        private ImageList _imageList;
        private int _maxItemHeight = 40;
        private PxPager _pager;

        public PxPageSelector()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            ItemHeight = _maxItemHeight;
        }

        public ImageList ImageList
        {
            get { return _imageList; }
            set { _imageList = value; Invalidate(); }
        }

        /// <summary>
        /// Row height in pixels; a ListBox row is at most 255 high.
        /// </summary>
        public int MaxItemHeight
        {
            get { return _maxItemHeight; }
            set { _maxItemHeight = value; ItemHeight = Math.Min(value, 255); }
        }

        /// <summary>
        /// The rows are the pages the pager holds when it is assigned.
        /// </summary>
        public PxPager Pager
        {
            get { return _pager; }
            set
            {
                _pager = value;
                Items.Clear();
                if (_pager == null)
                    return;
                foreach (PxPageBase page in _pager.Pages)
                    Items.Add(page);
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            PxPageBase page = SelectedItem as PxPageBase;
            if (_pager != null && page != null && _pager.CurrentPage != page)
                _pager.GotoPage(page);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index < 0 || e.Index >= Items.Count)
                return;
            PxPageBase page = (PxPageBase)Items[e.Index];
            Rectangle rc = e.Bounds;
            if (_imageList != null && e.Index < _imageList.Images.Count)
            {
                Size sz = _imageList.ImageSize;
                e.Graphics.DrawImage(_imageList.Images[e.Index], rc.Left + 2, rc.Top + (rc.Height - sz.Height) / 2, sz.Width, sz.Height);
                rc.X += sz.Width + 4;
                rc.Width -= sz.Width + 4;
            }
            string text = string.IsNullOrEmpty(page.Text) ? page.Name : page.Text;
            TextRenderer.DrawText(e.Graphics, text, e.Font, rc, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            e.DrawFocusRectangle();
        }
    }
}
