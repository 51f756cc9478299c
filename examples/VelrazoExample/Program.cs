using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Velrazo.Core.NGManagers;
using Velrazo.Exceptions;
using Velrazo.Forms;
using Velrazo.NGManager;
using Velrazo.NGManager.OperatorPanel;
using Velrazo.NGManager.Parameters;

namespace VelrazoExample
{
    /// <summary>
    /// The host's part: installs the exception manager, loads the parameters of Target.xml into a
    /// PxParametersManager and shows them in a PxParametersGrid and a PxParDoubleUpDown, the
    /// target editor on a copy of the file, and a two-page settings form.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // The exception manager is set up before the form is built and run, with its file in
            // the temp folder.
            PxExceptionManager.MenageException(Path.Combine(Path.GetTempPath(), "VelrazoExample.err.txt"), false);
            Application.Run(new MainForm(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Target.xml")));
        }
    }

    /// <summary>
    /// Stands for the board: keeps the raw values written and lists every write.
    /// </summary>
    class BoardProvider : IPxParProvider
    {
        /// <summary>
        /// "." as decimal separator keeps values like 12.5 the same whatever the current culture;
        /// the grid uses this same instance.
        /// </summary>
        private NumberFormatInfo _ni = new NumberFormatInfo { NumberDecimalSeparator = "." };
        /// <summary>
        /// Raw values by parameter Id; a later write to the same Id replaces the earlier one.
        /// </summary>
        private Dictionary<int, double> _raw = new Dictionary<int, double>();
        /// <summary>
        /// Must be set before the first WriteParameter call.
        /// </summary>
        public ListBox Log;

        public void WriteParameter(PxParameterData pd, double val)
        {
            _raw[pd.Id] = val;
            string line = "scritto par " + pd.Id + " (" + pd.Name + ") = " + val.ToString(_ni);
            Console.WriteLine(line);
            Log.Items.Add(line);
        }

        public double ReadParameter(PxParameterData pd)
        {
            double v;
            // A parameter never written falls back to Value times Resolution, e.g. Value 15 with
            // Resolution 0.1 reads as 1.5.
            return _raw.TryGetValue(pd.Id, out v) ? v : pd.Value * pd.Resolution;
        }

        public NumberFormatInfo NumberFormatInfo { get { return _ni; } }
    }

    class MainForm : Form
    {
        private PxParametersManager _manager = new PxParametersManager();
        private BoardProvider _board = new BoardProvider();
        private PxParametersGrid grid = new PxParametersGrid();
        private PxParDoubleUpDown spinner = new PxParDoubleUpDown();
        private PxTargetEditor target = new PxTargetEditor();

        public MainForm(string definitions)
        {
            Text = "VelrazoExample";
            ClientSize = new Size(800, 520);
            // The log exists before the provider is handed to the manager, so any write made by
            // the next calls can be listed.
            _board.Log = new ListBox();
            _manager.Provider = _board;
            _manager.LoadDefinitions(definitions);
            _manager.SetDefaultValues();

            // Parented first: a PxControl paints its parent's colour, and Mono paints on resize.
            TabControl tabs = new TabControl();
            tabs.Dock = DockStyle.Fill;
            tabs.TabPages.Add("tpPar", "Parametri");
            tabs.TabPages["tpPar"].Controls.AddRange(new Control[] { grid, spinner, _board.Log });
            tabs.TabPages.Add("tpTarget", "Target");
            tabs.TabPages["tpTarget"].Controls.Add(target);

            grid.SetBounds(8, 8, 420, 420);
            grid.NumberFormatInfo = _board.NumberFormatInfo;
            grid.ReadOnly = false;
            grid.ParManager = _manager;
            grid.ListCtrl.Columns[0].Width = 180;
            spinner.SetBounds(440, 8, 300, 100);
            spinner.Title = "Tempo di rampa (s)";
            spinner.DigitalPlaces = 2;
            spinner.Step = 0.1;
            spinner.ParManager = _manager;
            // ParIndex and the starting Value both refer to parameter index 2 and must change
            // together.
            spinner.ParIndex = 2;
            spinner.Value = _manager.Parameters.GetParameterData(2).Value;
            spinner.SendEvent = true;
            // After the spinner sends a value, the grid reloads so both controls show the same
            // value.
            spinner.ValueSended += delegate { grid.UpdateValues(); };
            _board.Log.SetBounds(440, 120, 340, 308);

            // The target editor works on a copy, so saving never touches the shipped file.
            string work = Path.Combine(Path.GetTempPath(), "VelrazoExample");
            Directory.CreateDirectory(work);
            work = Path.Combine(work, "Target.xml");
            // The copy is overwritten on every start, so each run begins from the shipped
            // definitions.
            File.Copy(definitions, work, true);
            target.Dock = DockStyle.Fill;
            target.DefinitionsFileName = work;

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 36;
            AddButton(buttons, "Salva target", delegate { target.Save(); _board.Log.Items.Add("target salvato in " + target.DefinitionsFileName); });
            // The using disposes the settings form once its dialog closes.
            AddButton(buttons, "Impostazioni...", delegate { using (ExampleSettingsForm f = new ExampleSettingsForm()) { f.InitializePages(); f.ShowDialog(this); } });
            AddButton(buttons, "Genera eccezione", delegate { throw new InvalidOperationException("Eccezione di prova"); });
            // Tabs (Fill) are added before the bottom button bar, so the bar is docked first.
            Controls.Add(tabs);
            Controls.Add(buttons);
        }

        private static void AddButton(Control parent, string text, EventHandler click)
        {
            Button b = new Button();
            b.Text = text;
            b.AutoSize = true;
            b.Click += click;
            parent.Controls.Add(b);
        }
    }

    /// <summary>
    /// Settings form with two pages, chosen from the selector on the left.
    /// </summary>
    class ExampleSettingsForm : PxSettingsForm
    {
        protected override void AddPages()
        {
            AddPage(MakePage("pgGenerale", "Generale", new TextBox { Text = "Macchina 1", Left = 8, Top = 8 }));
            AddPage(MakePage("pgDisplay", "Display", new CheckBox { Text = "Retroilluminazione", Left = 8, Top = 8, Width = 200 }));
        }

        private static PxPageBase MakePage(string name, string text, Control content)
        {
            PxPageBase page = new PxPageBase();
            page.Name = name;
            page.Text = text;
            // The label with the page title sits at Top 40, below the content control placed at
            // Top 8.
            page.Controls.Add(new Label { Text = text, Left = 8, Top = 40, Font = new Font(FontFamily.GenericSansSerif, 16f), AutoSize = true });
            page.Controls.Add(content);
            return page;
        }
    }
}
