/*
 * Exercises the text editor built for a program unit: syntax styles on one source sample, folding
 * of function and region blocks, auto-indent after single-line and block IF, find and its dialog,
 * the autocomplete list, the debug-mode lock and the save command. Most tests build a fresh
 * editor, set its Text and read back styles, line visibility, selection or the unit's source, so
 * each test stands alone. Only the autocomplete test hosts the control in a shown form and drives
 * it through protected Control handlers reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using FastColoredTextBoxNS;
using ValmeTix;
using ValmeTix.Data;
using ValmeTix.Editors;
using ValmeTix.Forms.Editors;
using ValmeTix.Forms.Editors.Text;
using ValmeTix.Forms.Editors.Text.VTB;
using Xunit;

namespace VTB2.Tests.ValmeTix
{
    public class ValmeTixTextEditorTests
    {
        /// <summary>
        /// Six lines shared by the style and folding tests: 0 the FUNCTION header; 1 a single-line
        /// IF with a number, a string and a trailing comment; 2 ENDFUNCTION; 3 and 5 the region
        /// start and end; 4 a doc comment opened by an apostrophe and three slashes.
        /// </summary>
        private const string Source = "FUNCTION RUN(T AS LONG) AS VOID\r\n    IF T = 12 THEN PRINT \"on\" ' start\r\nENDFUNCTION\r\n#Region Helpers\r\n'/// doc\r\n#End Region";

        /// <summary>
        /// The styles on the first character of text on the line.
        /// </summary>
        private static List<Style> StylesAt(FastColoredTextBox tb, int iLine, string text)
        {
            // Only the first occurrence on the line counts, so each fragment passed in is chosen
            // to appear once on its line.
            return tb.GetStylesOfChar(new Place(tb.Lines[iLine].IndexOf(text), iLine));
        }

        [Fact]
        public void HighlighterStylesKeywordsNumbersStringsAndComments()
        {
            PxVTBTextEditor ed = new PxVTBTextEditor();
            ed.Text = Source;
            SyntaxHighlighter h = ed.SyntaxHighlighter;

            Assert.Contains(h.BlueStyle, StylesAt(ed, 0, "FUNCTION"));
            Assert.Contains(h.BlueStyle, StylesAt(ed, 1, "THEN"));
            // PRINT is not styled as a keyword, so its first character carries no style at all.
            Assert.Empty(StylesAt(ed, 1, "PRINT"));
            Assert.Contains(h.MagentaStyle, StylesAt(ed, 1, "12"));
            Assert.Contains(h.BrownStyle, StylesAt(ed, 1, "\"on\""));
            Assert.Contains(h.GreenStyle, StylesAt(ed, 1, "start"));
            // The apostrophe-and-slashes marker takes the gray doc style, not the green of a plain
            // comment.
            Assert.Contains(h.GrayStyle, StylesAt(ed, 4, "doc"));

            // Taking the apostrophe away leaves no comment style on the line
            ed.Selection = new Range(ed, 0, 4, 1, 4);
            ed.InsertText("");
            Assert.Empty(StylesAt(ed, 4, "doc"));
        }

        [Fact]
        public void FunctionAndRegionBlocksFold()
        {
            PxVTBTextEditor ed = new PxVTBTextEditor();
            ed.Text = Source;

            ed.CollapseFoldingBlock(0);
            Assert.False(ed.IsLineVisible(1));
            Assert.False(ed.IsLineVisible(2));
            Assert.True(ed.IsLineVisible(3));
            ed.CollapseFoldingBlock(3);
            Assert.False(ed.IsLineVisible(5));
            // A line with no start marker does not fold
            ed.ExpandFoldedBlock(0);
            ed.CollapseFoldingBlock(1);
            Assert.True(ed.IsLineVisible(2));
        }

        [Fact]
        public void SingleLineIfOpensNoIndentBlock()
        {
            PxVTBSyntaxHighlighter h = new PxVTBSyntaxHighlighter();
            AutoIndentEventArgs single = new AutoIndentEventArgs(1, "    IF T = 12 THEN PRINT \"on\"", "FUNCTION RUN() AS VOID", 4);
            AutoIndentEventArgs block = new AutoIndentEventArgs(1, "    IF T = 12 THEN ' on", "FUNCTION RUN() AS VOID", 4);
            h.VTBAutoIndentNeeded(null, single);
            h.VTBAutoIndentNeeded(null, block);
            // A statement after THEN closes the IF on its own line, so nothing shifts; THEN
            // followed only by a comment opens a block and the next lines shift by one tab, 4.
            Assert.Equal(0, single.ShiftNextLines);
            Assert.Equal(4, block.ShiftNextLines);
        }

        [Fact]
        public void FindNextSelectsTheHitAndTheFindDialogTellsTheHost()
        {
            PxVTBTextCodeEditor code = new PxVTBTextCodeEditor();
            string asked = null;
            // The handler keeps the event text so the test can check what the find dialog reported
            // to the host.
            code.RequestFind += delegate(object sender, ValmeTixEditorEventArgs e) { asked = e.Text; };
            ValmeTixBaseTextEditor ed = (ValmeTixBaseTextEditor)code.EditorControl;
            ed.Text = "Motor = 1\r\nmotorOn = 0\r\nmotor = 2\r\nX = 42";
            ed.GotoLine(2);

            // Match case and whole word pass over "motorOn"
            Assert.True(ed.FindNext("motor", true, false, true));
            Assert.Equal(new Place(0, 2), ed.Selection.Start);
            Assert.Equal("motor", ed.Selection.Text);
            Assert.True(ed.FindNext(@"\d\d", false, true, false));
            Assert.Equal(new Place(4, 3), ed.Selection.Start);
            // Nothing after the hit: the search goes on from the top
            Assert.True(ed.FindNext("Motor", true, false, true));
            Assert.Equal(new Place(0, 0), ed.Selection.Start);

            // The dialog opens filled with the last searched text, Motor, and raises RequestFind
            // with it; the test disposes the form itself.
            ed.ShowFindDialog(null);
            Assert.Equal("Motor", ed.findForm.tbFind.Text);
            Assert.Equal("Motor", asked);
            ed.findForm.Dispose();
        }

        /// <summary>
        /// Fixed provider of three END words filtered by case-sensitive prefix: "EN" matches all
        /// three, "ENDF" only ENDFUNCTION, and "XQ" none, giving an empty collection.
        /// </summary>
        private class Words : IAutocompleteProvider
        {
            public bool MenuEnabled { get; set; } = true;
            public string GetAutocompleteFunction(string text) { return text; }
            public ImageList CodeCompletionImageList { get { return null; } }
            public AutocompleteItemsCollection GetAutocompleteItems(string text)
            {
                AutocompleteItemsCollection items = new AutocompleteItemsCollection();
                foreach (string w in new[] { "ENDFUNCTION", "ENDIF", "ENDSELECT" })
                    if (w.StartsWith(text))
                        items.Add(new AutocompleteItem(w));
                return items;
            }
        }

        [Fact]
        public void AutocompleteListShowsTheMatchesAgainAfterAFragmentWithNone()
        {
            PxVTBTextCodeEditor code = new PxVTBTextCodeEditor();
            code.AutocompleteProvider = new Words();
            FastColoredTextBox ed = (FastColoredTextBox)code.EditorControl;
            // The menu is a private field, read by reflection so the test can check its visibility
            // and items.
            AutocompleteMenu menu = (AutocompleteMenu)typeof(FastColoredTextBox).GetField("autocompleteMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ed);
            // Calls the protected Control handler named by handler on the editor with the given
            // event args, in place of real input.
            Action<string, EventArgs> raise = (handler, e) => typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ed, new object[] { e });
            // Each fragment is typed and the list's timer runs out.
            Action<string> type = text =>
            {
                foreach (char c in text)
                    raise("OnKeyPress", new KeyPressEventArgs(c));
                menu.Show(false);
                // DoEvents lets the shown form process its queued messages before the next check.
                Application.DoEvents();
            };
            using (Form form = new Form())
            {
                form.Controls.Add(ed);
                form.Show();
                type("EN");
                // Of the three matches for EN, Down moves the choice from ENDFUNCTION to ENDIF and
                // Enter puts ENDIF in place of the typed EN, leaving it as the whole text.
                raise("OnKeyDown", new KeyEventArgs(Keys.Down));
                raise("OnKeyDown", new KeyEventArgs(Keys.Enter));
                Assert.Equal("ENDIF", ed.Text);
                // Enter starts a new line, so each later fragment is typed on a line of its own.
                raise("OnKeyDown", new KeyEventArgs(Keys.Enter));
                type("XQ");
                // XQ matches no word, so the menu stays hidden.
                Assert.False(menu.Visible);
                raise("OnKeyDown", new KeyEventArgs(Keys.Enter));
                // After the empty result, ENDF brings the menu back with ENDFUNCTION as its only
                // item.
                type("ENDF");
                Assert.True(menu.Visible);
                Assert.Single(menu.Items.Items);
            }
        }

        [Fact]
        public void DebugModeKeepsTheTextFromEditsUntilItEnds()
        {
            PxVTBTextCodeEditor code = new PxVTBTextCodeEditor();
            FastColoredTextBox ed = (FastColoredTextBox)code.EditorControl;
            ed.Text = "A = 1";
            // With DebugMode on, the insert at the caret is dropped and the text stays as set.
            code.DebugMode = true;
            ed.InsertText("B");
            Assert.Equal("A = 1", ed.Text);
            code.DebugMode = false;
            ed.InsertText("B");
            Assert.Equal("BA = 1", ed.Text);
        }

        [Fact]
        public void SaveCommandWritesTheEditedTextToThePouAndItsXml()
        {
            ValmeTixPOUCollection pous = new ValmeTixPOUCollection();
            // The factory builds the editor for this unit, and the cast below takes its control to
            // be a FastColoredTextBox.
            ValmeTixPOU pou = ValmeTixPOUFactory.CreatePOU(ValmeTixPOUType.pouProgram, ValmeTixPOUSourceType.iecCustom);
            pou.Name = "Text";
            pou.SourceCode = "A = 1";
            pous.Add(pou);
            IValmeTixEditor ed = ValmeTixEditorFactory.CreateEditor(pou);
            ed.SetPOU(pou);
            FastColoredTextBox tb = (FastColoredTextBox)ed.EditorControl;
            tb.Selection = new Range(tb, 5, 0, 5, 0);
            tb.InsertText("\r\nB = 2");
            // Edits stay in the editor until saved; the unit keeps its old source.
            Assert.Equal("A = 1", pou.SourceCode);

            // The save command reports success and copies the editor text into the unit.
            Assert.True(ed.MenageCommand((int)ValmeTixEditorCommands.cmdSave, null));
            Assert.Equal("A = 1\r\nB = 2", pou.SourceCode);
            XmlDocument doc = new XmlDocument();
            // Writing the collection to XML and reading it into a new collection shows the saved
            // source survives under the unit's name.
            doc.LoadXml(ValmeTixModelTests.ToXml(pous));
            ValmeTixPOUCollection loaded = new ValmeTixPOUCollection();
            loaded.Deserialize(doc.DocumentElement);
            Assert.Equal(pou.SourceCode, loaded.Find("Text").SourceCode);
        }
    }
}
