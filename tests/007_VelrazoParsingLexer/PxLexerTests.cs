/*
 * Checks that PxLexer splits text into tokens according to its settings: ';' starts a comment that
 * runs to the end of the line, and '_' is allowed in identifiers.
 */
using System.Collections.Generic;
using System.IO;
using Velrazo.Parsing.Lexer;
using Xunit;

namespace VTB2.Tests.VelrazoParsingLexer
{
    public class PxLexerTests
    {
        [Fact]
        public void TokenizesLinesWithSettingsSkippingComments()
        {
            PxLexerSettings settings = new PxLexerSettings();
            settings.LineComment = ';';
            settings.AddSymbols(new char[] { '=', '+' });
            settings.AddValidIdentifierChar('_');
            PxLexer lexer = new PxLexer(settings);
            lexer.Initialize(new StringReader("; comment\nspeed_1 = 100 + a.b ; tail\n\n{x}"));

            List<string> tokens = new List<string>();
            PxToken tk;
            while ((tk = lexer.GetToken()).TkType != TokenType.EOF)
            {
                if (tk.TkType != TokenType.EOL) { tokens.Add(tk.Value + "," + tk.TkType + "," + tk.Line + "," + tk.Column); }
            }
            // Each entry is text, type code, line and column. Lines count from 1 and columns from
            // 0. The comment line and the trailing comment give no tokens, and the empty third
            // line gives only an end-of-line token.
            Assert.Equal(new[] { "speed_1,1,2,0", "=,4,2,8", "100,2,2,10", "+,4,2,14", "a,1,2,16", ".,7,2,17", "b,1,2,18",
                "{,5,4,0", "x,1,4,1", "},6,4,2" }, tokens);
        }
    }
}
