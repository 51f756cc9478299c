using System;
using System.IO;
using Velrazo.Parsing.Lexer;

namespace LexerExample
{
    /// <summary>
    /// Tokenizes sample.txt (or the file given as argument) with a lexer that has ';' as line
    /// comment, a few operator symbols and '_' as identifier character, and prints each token.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.txt");
            PxLexerSettings settings = new PxLexerSettings();
            settings.LineComment = ';';
            settings.AddSymbols(new char[] { '=', '+', '*' });
            settings.AddValidIdentifierChar('_');

            PxLexer lexer = new PxLexer(settings);
            using (StreamReader reader = new StreamReader(file))
            {
                lexer.Initialize(reader);
                PxToken token;
                do
                {
                    token = lexer.GetToken();
                    Console.WriteLine("{0,-12} type {1} line {2} column {3}", "'" + token.Value + "'", token.TkType, token.Line, token.Column);
                } while (token.TkType != TokenType.EOF);
            }
        }
    }
}
