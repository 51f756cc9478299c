/*
 * Runs the operator-panel UI pieces and checks a long operation driven by a provider, page
 * switching by the selector and by a navigation button, form text that follows the culture through
 * a language file, and drawing with an image index past the list. Small nested subclasses expose
 * protected members (the pager, image drawing) or count the provider's calls so the tests can
 * assert on them. The culture test restores the culture and deletes its temporary language
 * directory at the end.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Velrazo.Controls;
using Velrazo.Core.Globalization;
using Velrazo.Forms;
using Velrazo.NGManager.OperatorPanel;
using Xunit;

namespace VTB2.Tests.Velrazo
{
    public class PagingTests
    {
        /// <summary>
        /// Adds page A before page B, so A is the first page; PagerCtl exposes the protected Pager
        /// for the assertions.
        /// </summary>
        class TwoPagesForm : PxSettingsForm
        {
            public PxPageBase A = new PxPageBase { Name = "a", Text = "A" };
            public PxPageBase B = new PxPageBase { Name = "b", Text = "B" };
            protected override void AddPages() { AddPage(A); AddPage(B); }
            public PxPager PagerCtl { get { return Pager; } }
        }

        /// <summary>
        /// Its one member calls the protected DrawImage on a Graphics the test supplies.
        /// </summary>
        class Picture : PxControl
        {
            public void Draw(Graphics g) { DrawImage(g); }
        }

        /// <summary>
        /// Declares three states, counts each ExecuteNextState call (all return true), and sets
        /// Completed in WorkCompleted so the test knows when to stop waiting.
        /// </summary>
        class Steps : ILongOperationProvider
        {
            public int Done;
            public bool Completed;
            public int StatesNum { get { return 3; } }
            public string NextMessage { get { return "step " + Done; } }
            public bool ResetState(object obj) { Done = 0; return true; }
            public bool ExecuteNextState(object obj) { Done++; return true; }
            public void WorkCompleted(RunWorkerCompletedEventArgs e) { Completed = true; }
        }

        [Fact]
        public void LongOperationRunsEverySuccessfulState()
        {
            Steps steps = new Steps();
            using (PxLongOperationForm f = new PxLongOperationForm { Provider = steps })
            {
                f.Start();
                // Pumps the message loop up to 500 times, 10 ms apart (about 5 seconds), so the
                // completion can be delivered; Completed ends the wait early.
                for (int i = 0; i < 500 && !steps.Completed; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                // Every state succeeded, so all three of them ran.
                Assert.Equal(3, steps.Done);
            }
        }

        [Fact]
        public void SelectorAndNavigationButtonSwitchPages()
        {
            using (TwoPagesForm f = new TwoPagesForm())
            {
                // Sits on page B and targets page A, so clicking it must switch back.
                PxNavigationButton back = new PxNavigationButton { TargetPageName = "a" };
                f.B.Controls.Add(back);
                f.InitializePages();
                f.Show();
                // Once shown, the first page added is current.
                Assert.Same(f.A, f.PagerCtl.CurrentPage);

                PxPageSelector selector = f.Controls.OfType<PxPageSelector>().Single();
                Assert.Equal(2, selector.Items.Count);
                // Index 1 is page B; switching to it must also hide A.
                selector.SelectedIndex = 1;
                Assert.Same(f.B, f.PagerCtl.CurrentPage);
                Assert.False(f.A.Visible);

                back.PerformClick();
                Assert.Same(f.A, f.PagerCtl.CurrentPage);
            }
        }

        [Fact]
        public void FormTextFollowsTheCultureUntilTheFormIsDisposed()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // English is the default language; the one Italian string translates Settings.
            File.WriteAllText(Path.Combine(dir, "t.lang"), "<Languages><Language Id=\"eng\" IsDefault=\"True\" /><Language Id=\"ita\" />" +
                "<Strings><String Text=\"Settings\"><ita>Impostazioni</ita></String></Strings></Languages>");
            CultureInfo old = Locale.Instance.CurrentCulture;
            LanguageProvider.CreateProvider(dir, "eng");
            TwoPagesForm f = new TwoPagesForm { Text = "Settings" };
            f.Show();
            // While the form is alive, a culture change re-translates its Text.
            Locale.Instance.CurrentCulture = new CultureInfo("it-IT");
            Assert.Equal("Impostazioni", f.Text);
            // A control added in between must not stop the form from following the next change.
            f.Controls.Add(new Label());
            Locale.Instance.CurrentCulture = new CultureInfo("en-US");
            Assert.Equal("Settings", f.Text);

            // Once disposed, the form no longer follows the culture, so switching to Italian
            // leaves the English text.
            f.Dispose();
            Locale.Instance.CurrentCulture = new CultureInfo("it-IT");
            Assert.Equal("Settings", f.Text);
            // Puts back the culture and removes the language directory so later tests see the
            // earlier language state.
            Locale.Instance.CurrentCulture = old;
            Locale.Instance.RemoveDirectory(dir);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ImageIndexPastTheListDrawsNothing()
        {
            using (Bitmap bmp = new Bitmap(8, 8))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // Index 3 with a single image in the list; the test passes if Draw returns without
                // throwing.
                Picture p = new Picture { ImageList = new PxImageList { new Bitmap(4, 4) }, ImageIndex = 3 };
                p.Draw(g);
            }
        }
    }
}
