/*
 * Checks that parameter edits made with the spinner, the list's inline text box, its numeric
 * keypad and the grid's scroll buttons reach the provider through PxParametersManager, and that
 * the target editor saves its edited alarm and I/O texts to the definitions file. Board logs each
 * write as "id=value" with a dot separator, so the assertions show the scaled value that went out.
 * Each test gets a new Board and a manager holding Rampa, a double with resolution 1000 limited to
 * 0..10, and VelMax, an int.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Velrazo.Core.NGManagers;
using Velrazo.NGManager;
using Velrazo.NGManager.OperatorPanel;
using Velrazo.NGManager.Parameters;
using Xunit;

namespace VTB2.Tests.Velrazo
{
    public class ParameterWriteTests
    {
        class Board : IPxParProvider
        {
            public List<string> Writes = new List<string>();
            /// <summary>
            /// A dot separator makes logged values read as 800 or 0.8 in any culture; the list is
            /// given this same format.
            /// </summary>
            private NumberFormatInfo _ni = new NumberFormatInfo { NumberDecimalSeparator = "." };
            public void WriteParameter(PxParameterData pd, double val) { Writes.Add(pd.Id + "=" + val.ToString(_ni)); }
            /// <summary>
            /// Returns the stored value times Resolution, the scaled figure a board would hold.
            /// </summary>
            public double ReadParameter(PxParameterData pd) { return pd.Value * pd.Resolution; }
            public NumberFormatInfo NumberFormatInfo { get { return _ni; } }
        }

        class ClickableList : PxParametersList
        {
            /// <summary>
            /// Column 1 is the value column: clicking it opens the inline text box for row 0 and
            /// the keypad for rows 1 and 2 in these tests.
            /// </summary>
            public void ClickValue(int row) { OnSubItemClicked(new SubItemEventArgs(Items[row], 1)); }
            /// <summary>Types text into the first row's value box and ends the edit.</summary>
            public void EditValue(string text, bool accept)
            {
                ClickValue(0);
                // The last TextBox among the list's controls is taken to be the editor that the
                // click just opened.
                Controls.OfType<TextBox>().Last().Text = text;
                EndEditing(accept);
            }
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts with an empty write log
        /// and fresh parameters.
        /// </summary>
        private Board board = new Board();
        private PxParametersManager manager = new PxParametersManager();

        public ParameterWriteTests()
        {
            manager.Provider = board;
            // Rampa shows 0.5 and would go out as 500 (0.5 × 1000).
            manager.Parameters.Add(new PxParameterData { Id = 1, Name = "Rampa", DisplayName = "Rampa", ParType = typeof(double), Resolution = 1000, MinValue = 0, MaxValue = 10, Value = 0.5, DecimalDigits = 2 });
            manager.Parameters.Add(new PxParameterData { Id = 2, Name = "VelMax", DisplayName = "VelMax", ParType = typeof(int), Value = 1500 });
        }

        private ClickableList ShowList(Form form)
        {
            ClickableList list = new ClickableList();
            form.Controls.Add(list);
            // The list parses and shows numbers in the board's dot format.
            list.NumberFormatInfo = board.NumberFormatInfo;
            list.ParManager = manager;
            list.ReadOnly = false;
            form.Show();
            return list;
        }

        [Fact]
        public void SpinnerWritesScaledValueAndReadsItBack()
        {
            PxParDoubleUpDown spinner = new PxParDoubleUpDown { ParManager = manager, ParIndex = 1, SendEvent = true };
            // 12 is above MaxValue 10, so the write that goes out is 10 × 1000 = 10000, and the
            // value read back is 10.
            spinner.Value = 12;
            Assert.Equal(new[] { "1=10000" }, board.Writes);
            Assert.Equal(10, manager.Parameters[1].Value);
        }

        [Fact]
        public void ListInlineEditWritesThroughManagerAndCancelDoesNot()
        {
            using (Form form = new Form())
            {
                ClickableList list = ShowList(form);
                // 0.8 × 1000 = 800 is sent to the board.
                list.EditValue("0.8", true);
                Assert.Equal(new[] { "1=800" }, board.Writes);

                // A cancelled edit sends no second write and leaves the value at 0.8.
                list.EditValue("5", false);
                Assert.Single(board.Writes);
                Assert.Equal(0.8, manager.Parameters[1].Value);
            }
        }

        [Fact]
        public void ListInlineEditKeptAsShownInACommaCultureKeepsTheValue()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // In it-IT the decimal separator is a comma, but the list shows numbers with the dot
            // format; accepting the shown text unchanged must still send 0.5 × 1000 = 500.
            CultureInfo.CurrentCulture = new CultureInfo("it-IT");
            try
            {
                using (Form form = new Form())
                {
                    ClickableList list = ShowList(form);
                    list.EditValue(list.Items[0].SubItems[1].Text, true);
                    Assert.Equal(new[] { "1=500" }, board.Writes);
                }
            }
            finally
            {
                // Restored in finally so the culture does not leak into other tests when an
                // assertion fails.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ListInlineEditOfTextThatIsNoNumberKeepsTheValue()
        {
            using (Form form = new Form())
            {
                ClickableList list = ShowList(form);
                string text = list.Items[0].SubItems[1].Text;
                // Text that does not parse writes nothing and leaves both the value and the shown
                // text as they were.
                list.EditValue("abc", true);
                Assert.Empty(board.Writes);
                Assert.Equal(0.5, manager.Parameters[1].Value);
                Assert.Equal(text, list.Items[0].SubItems[1].Text);
            }
        }

        [Fact]
        public void ListHitTestFollowsTheColumnsDisplayOrder()
        {
            using (Form form = new Form())
            {
                ClickableList list = ShowList(form);
                // Moving the value column to first display position means a point 10 px into the
                // row's left edge must hit subitem 1, not 0.
                list.Columns[1].DisplayIndex = 0;
                Rectangle row = list.Items[0].GetBounds(ItemBoundsPortion.Entire);
                ListViewItem item;
                Assert.Equal(1, list.GetSubItemAt(row.Left + 10, row.Top + 2, out item));
            }
        }

        [Fact]
        public void ListInlineEditAboveTheLimitShowsTheLimitedValue()
        {
            using (Form form = new Form())
            {
                ClickableList list = ShowList(form);
                // 50 is above MaxValue 10, so 10 × 1000 = 10000 is sent and the row shows 10, not
                // 50.
                list.EditValue("50", true);
                Assert.Equal(new[] { "1=10000" }, board.Writes);
                Assert.Equal("10", list.Items[0].SubItems[1].Text);
            }
        }

        /// <summary>Clicks the row's value, types text on the keypad it opens and accepts it;
        /// returns what the keypad showed first.</summary>
        private static string EnterOnKeypad(ClickableList list, int row, string text)
        {
            // The test depends on ClickValue blocking until the keypad closes; the timer ticks on
            // the message loop the keypad runs, records its first value, types the text and closes
            // it with OK.
            string shown = null;
            Timer t = new Timer { Interval = 50 };
            t.Tick += delegate
            {
                PxNumericPadForm pad = Application.OpenForms.OfType<PxNumericPadForm>().FirstOrDefault();
                if (pad == null) return;
                // Stopped before the keypad is touched, so a later tick cannot act on a keypad
                // opened afterwards.
                t.Stop();
                shown = pad.Value;
                pad.Value = text;
                pad.DialogResult = DialogResult.OK;
            };
            t.Start();
            list.ClickValue(row);
            return shown;
        }

        [Fact]
        public void ListKeypadWritesThroughManager()
        {
            // 3000000000 is beyond the int range, so Quota is a long; the keypad must show it
            // whole and send 5000000000.
            manager.Parameters.Add(new PxParameterData { Id = 3, Name = "Quota", DisplayName = "Quota", ParType = typeof(long), Value = 3000000000 });
            using (Form form = new Form())
            {
                ClickableList list = ShowList(form);
                EnterOnKeypad(list, 1, "2000");
                Assert.Equal(new[] { "2=2000" }, board.Writes);
                Assert.Equal("2000", list.Items[1].SubItems[1].Text);

                Assert.Equal("3000000000", EnterOnKeypad(list, 2, "5000000000"));
                Assert.Equal("3=5000000000", board.Writes.Last());
            }
        }

        [Fact]
        public void GridScrollButtonsStepTheSelectionOnPress()
        {
            using (Form form = new Form())
            {
                PxParametersGrid grid = new PxParametersGrid();
                form.Controls.Add(grid);
                grid.ParManager = manager;
                form.Show();
                // The down button is a private field, read by reflection; OnMouseDown is protected
                // on Control, so it is invoked the same way to simulate a press.
                Button down = (Button)typeof(PxParametersGrid).GetField("pxScrollListDown", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid);
                MethodInfo press = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
                MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0);
                press.Invoke(down, new object[] { e });
                // The first press selects row 0, and the second steps to row 1.
                Assert.Equal(0, grid.SelectedItem);
                press.Invoke(down, new object[] { e });
                Assert.Equal(1, grid.SelectedItem);
            }
        }

        [Fact]
        public void TargetEditorSavesTheEditedAlarmAndIOTexts()
        {
            string file = Path.GetTempFileName();
            // One input bit and one alarm, each with its text, nested under Target/Settings.
            File.WriteAllText(file, "<Target><Settings><Parameters /><IODatas><IOData><VarName>Ingressi</VarName><Bits><Bit Id=\"0\" Text=\"Start\" /></Bits></IOData></IODatas>" +
                "<AlarmsData><AlarmData><VarName>Allarmi</VarName><Alarms><Alarm Id=\"10\" Bit=\"0\" Text=\"Caldo\" /></Alarms></AlarmData></AlarmsData></Settings></Target>");
            PxTargetEditor target = new PxTargetEditor();
            target.ParManager.Provider = board;
            target.DefinitionsFileName = file;
            // Edits the loaded texts in place before saving them.
            target.AlarmsManager.AlarmsDefinitions["Allarmi"][0].Text = "Sovratemperatura";
            target.IOManager.IoData[0].States[0].Text = "Marcia";
            target.Save();

            // Fresh managers reload the file, so the texts they find are the ones Save wrote.
            PxAlarmsManager alarms = new PxAlarmsManager();
            alarms.LoadDefinitions(file);
            PxIOStatusManager io = new PxIOStatusManager();
            io.LoadDefinitions(file);
            Assert.Equal("Sovratemperatura", Assert.Single(Assert.Single(alarms.AlarmsDefinitions).Value).Value.Text);
            Assert.Equal("Marcia", Assert.Single(Assert.Single(io.IoData).States).Value.Text);
        }

        [Fact]
        public void TargetEditorStartsANewFileWithItsSectionsUnderSettings()
        {
            // A path where no file exists yet, so Save has to create the document.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            PxTargetEditor target = new PxTargetEditor();
            target.ParManager.Provider = board;
            target.DefinitionsFileName = file;
            target.Save();
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            File.Delete(file);
            // The union query must match three nodes, all directly under /Target/Settings.
            Assert.Equal(3, doc.SelectNodes("/Target/Settings/Parameters | /Target/Settings/IODatas | /Target/Settings/AlarmsData").Count);
        }
    }
}
