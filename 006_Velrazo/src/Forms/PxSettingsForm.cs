using System.Windows.Forms;
using Velrazo.NGManager.OperatorPanel;


namespace Velrazo.Forms
{
    /// <summary>
    /// Classe base per una form di impostazioni 
    /// </summary>
    public partial class PxSettingsForm : Form
    {
        public PxSettingsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Imposta la imagelist della form di settaggi
        /// </summary>
        /// <value>una ImageList con le imagini dei selettori</value>
        public ImageList ImageList
        {
            get 
            {
                // Returns null while the selector is absent. MaxSelectorItemHeight has no such
                // guard.
                if (pxPageSelector == null) return null;
                return pxPageSelector.ImageList;
            }
            set
            {
                if (pxPageSelector != null) pxPageSelector.ImageList = value;
            }
        }

        /// <summary>
        /// Imposta l'ampiezza massima di un selettore di pagina
        /// </summary>
        /// <value>dimensione espressa in pixel</value>
        public int MaxSelectorItemHeight
        {
            get { return pxPageSelector.MaxItemHeight; }
            set { pxPageSelector.MaxItemHeight = value; }
        }

        /// <summary>
        /// Restituisce il controllo Pager
        /// </summary>
        protected PxPager Pager
        {
            get { return pxPager; }
        }

        /// <summary>
        /// Dovrebbe essere chiamata dopo aver aggiunto le pagine tramite AddPage()
        /// </summary>
        public void InitializePages()
        {
            // Pages must be added before Pager is assigned, so the selector sees them. The first
            // page is then selected.
            AddPages();
            
            pxPageSelector.Pager = pxPager;
            pxPageSelector.SelectedIndex = 0;
        
        }
        /// <summary>
        /// Implementare questo metodo per aggiungere le pagine
        /// </summary>
        protected virtual void AddPages() { }

        /// <summary>
        /// Aggiunge una pagina di impostazioni 
        /// </summary>
        /// <param name="page"></param>
        protected void AddPage(PxPageBase page)
        {
            pxPager.AddPage(page);
        }

        /// <summary>
        /// On OK, each page commits its data in list order. The first page that fails cancels the
        /// close and returns at once. Later pages are skipped, UpdateSettingsData is not called,
        /// and base.OnFormClosing is not called, so FormClosing is not raised. Pages before the
        /// failing one have already committed. Any DialogResult other than OK restores the
        /// settings.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                //applica le impostazioni
                foreach (PxPageBase page in pxPager.Pages)
                {
                    if (!page.UpdateDataFromPage())
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                UpdateSettingsData();
            }
            else
            {
                //restore setting
                RestoreSettingsData();
            }
            
            
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Implementare questo metodo per aggiornare impostazioni di eventuale classe dati
        /// </summary>
        protected virtual void UpdateSettingsData() 
        {
        }

        /// <summary>
        /// Implementare questo metodo pper ripristinare la situazione di partenza
        /// </summary>
        protected virtual void RestoreSettingsData() 
        { 
        }
    }
}
