/*
 * Translates a context menu's top-level items each time it opens, looking up their text through
 * Locale.Instance.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Velrazo.Core.Globalization;
using System.Linq.Expressions;

namespace Velrazo.Forms
{
    public class PxContextMenuStrip : ContextMenuStrip
    {
        protected PxToolStripItemsTranslationCollection _translationItems = new PxToolStripItemsTranslationCollection();

        public PxContextMenuStrip()
            : base()
        {
        }
        public PxContextMenuStrip(IContainer container)
            : base(container)
        {
        }

        protected override void OnOpening(CancelEventArgs e)
        {
            foreach (ToolStripItem i in this.Items)
            {
                this.TranslateItem(i);
            }
            base.OnOpening(e);
        }

        /// <summary>
        /// On first sight an item's current text is stored, and that stored text stays the lookup
        /// key afterwards. This way a second opening looks up the original text rather than the
        /// already translated one.
        /// </summary>
        protected virtual void TranslateItem(ToolStripItem it)
        {
            if (!_translationItems.ContainsKey(it))
            {
                _translationItems.Add(it, it.Text);
            }
            it.Text = Locale.Instance[_translationItems[it]];
        }
    }

    public class PxToolStripItemsTranslationCollection : Dictionary<ToolStripItem, string> { }
}
