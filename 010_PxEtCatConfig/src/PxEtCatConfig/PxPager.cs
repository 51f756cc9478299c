/*
 * Shows one PxPage at a time. AddPage docks each page to fill the control and hides it. Changing
 * CurrentPage hides the old page, first applying its changes if ApplyDataOnChange is set, which
 * the constructor makes true.
 */
using System.Windows.Forms;

namespace PxEtCatConfig
{
  public partial class PxPager : UserControl
  {
    protected PxPage _currentPage = null;

    public PxPager()
    {
      InitializeComponent();

      ApplyDataOnChange = true;
    }

    public bool ApplyDataOnChange
    {
      get;
      set;
    }

    public PxPage CurrentPage
    {
      get { return _currentPage; }
      set
      {
        if (_currentPage != null)
        {
          if (ApplyDataOnChange)
          {
            _currentPage.ApplyChanges();
          }

          _currentPage.Visible = false;
        }

        _currentPage = value;

        if (_currentPage != null)
        {
          _currentPage.Visible = true;
        }
      }
    }

    public void AddPage(PxPage ctrl)
    {
      if (ctrl == null)
      {
        return;
      }

      Controls.Add(ctrl);

      ctrl.Dock = DockStyle.Fill;
      ctrl.Visible = false;
    }

    public void ShowPage(string name)
    {
      // Casts every child control to PxPage, so only pages may be added. Names are matched
      // ignoring case, and if nothing matches the current page stays.
      foreach (PxPage page in this.Controls)
      {
        if (string.Compare(page.Name, name, true) == 0)
        {
          CurrentPage = page;
          break;
        }
      }
    }
  }
}
