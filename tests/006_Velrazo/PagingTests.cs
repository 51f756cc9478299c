using System.Linq;
using System.Windows.Forms;
using Velrazo.Forms;
using Velrazo.NGManager.OperatorPanel;
using Xunit;

namespace VTB2.Tests.Velrazo
{
    public class PagingTests
    {
        class TwoPagesForm : PxSettingsForm
        {
            public PxPageBase A = new PxPageBase { Name = "a", Text = "A" };
            public PxPageBase B = new PxPageBase { Name = "b", Text = "B" };
            protected override void AddPages() { AddPage(A); AddPage(B); }
            public PxPager PagerCtl { get { return Pager; } }
        }

        [Fact]
        public void SelectorAndNavigationButtonSwitchPages()
        {
            using (TwoPagesForm f = new TwoPagesForm())
            {
                PxNavigationButton back = new PxNavigationButton { TargetPageName = "a" };
                f.B.Controls.Add(back);
                f.InitializePages();
                f.Show();
                Assert.Same(f.A, f.PagerCtl.CurrentPage);

                PxPageSelector selector = f.Controls.OfType<PxPageSelector>().Single();
                Assert.Equal(2, selector.Items.Count);
                selector.SelectedIndex = 1;
                Assert.Same(f.B, f.PagerCtl.CurrentPage);
                Assert.False(f.A.Visible);

                back.PerformClick();
                Assert.Same(f.A, f.PagerCtl.CurrentPage);
            }
        }
    }
}
