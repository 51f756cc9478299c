/*
 * Splits text into tokens one call at a time: GetToken returns identifiers, numbers,
 * single-character symbols, braces and dots, plus EOL and EOF markers, each tagged with a line and
 * column. PxLexerSettings decides which characters count as symbols, extra identifier characters,
 * digits and the line-comment mark. Initialize picks the source, either a TextReader read line by
 * line through AdvanceReader or a single string. Both modes share the _line, column and flag state
 * that GetToken, NextChar and AdvanceReader advance, so tokens come out strictly in order.
 * PxTokensCollection only formats a list of PxToken values for printing.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace Velrazo.Parsing.Lexer
{
    public class PxLexer
    {
        public PxLexerSettings Settings { get; set; }
        public PxLexer() : this(new PxLexerSettings()) { }
        /// <summary>
        /// _currentLine counts lines read from a TextReader starting at 1, blank lines included,
        /// and stays 0 in string mode; _currentColumn is the zero-based index into _line of the
        /// next unread character.
        /// </summary>
        protected int _currentLine;
        protected int _currentColumn;
        public PxTokensCollection _tokens = new PxTokensCollection();
        /// <summary>
        /// A null _line means input is finished, after which GetToken only returns EOF.
        /// </summary>
        private string _line = string.Empty;
        private TextReader _reader;
        /// <summary>
        /// _bEof is set when the reader runs out and cleared by GetToken once it returns EOF; _bEol
        /// is raised on each ReadLine so the next GetToken reports EOL before that line's first
        /// token.
        /// </summary>
        private bool _bEof;
        private bool _bEol;
        public PxLexer(PxLexerSettings settings)
        {
            Settings = settings;
        }
        /// <summary>
        /// _line starts empty with column 0, so the first AdvanceReader call reads a line at once
        /// and the first token returned is an EOL.
        /// </summary>
        public bool Initialize(TextReader r)
        {
            _reader = r;
            _line = string.Empty;
            _currentLine = 0;
            _currentColumn = 0;
            _bEof = false;
            _bEol = false;
            return true;
        }
        /// <summary>
        /// The text is treated as one line ending in a single EOL, then EOF; a null or empty text
        /// gives EOF straight away.
        /// </summary>
        public bool Initialize(string text)
        {
            _reader = null;
            _line = text;
            _currentLine = 0;
            _currentColumn = 0;
            _bEof = false;
            _bEol = false;
            return true;
        }
        /// <summary>
        /// Checks run in order: end of input, pending EOL, end of line, then the character.
        /// Precedence matters: a character accepted as an identifier start wins over number,
        /// comment, symbol, brace and dot, and adding '{', '}' or '.' as a symbol makes it a Symbol
        /// token instead of BraketOpen, BraketClose or Dot.
        /// </summary>
        public PxToken GetToken()
        {
            if (_line == null)
            {
                PxToken tokenEOF = new PxToken(TokenType.EOF);
                return tokenEOF;
            }
            // When a reader runs out, _bEof is cleared here while _line stays null, so later calls
            // return EOF through the first check.
            if (_bEof || !AdvanceReader())
            {
                _bEof = false;
                PxToken tokenEOF = new PxToken(TokenType.EOF);
                return tokenEOF;
            }
            if (_bEol)
            {
                _bEol = false;
                PxToken tokenEOL = new PxToken(TokenType.EOL);
                return tokenEOL;
            }
            // In reader mode AdvanceReader has already moved to a non-empty line, so this fires in
            // string mode, ending the single line with EOL; nulling _line makes the next call
            // return EOF.
            if (_currentColumn >= _line.Length)
            {
                _line = null;
                PxToken tokenEOL = new PxToken(TokenType.EOL);
                return tokenEOL;
            }
            char _ch = _line[_currentColumn];
            // Example with default settings: "abc1+" gives the identifier "abc1", stopping at '+'.
            // At end of line NextChar yields '\0', which is neither letter nor digit and ends the
            // loop.
            if (Settings.IsValidIdentifierChar(_ch, true))
            {
                StringBuilder sb = new StringBuilder();
                // NextChar moves past the last character, so the start column is kept here.
                int startColumn = _currentColumn;
                do
                {
                    sb.Append(_ch);
                    _ch = NextChar();
                } while (Settings.IsValidIdentifierChar(_ch, false));
                PxToken token = new PxToken(sb.ToString(), TokenType.Identifier,
                    _currentLine, startColumn);
                return token;
            }
            // Only IsDigit or IsDigitSeparator continue a number, so "12.5" gives Numeric "12",
            // Dot, Numeric "5", and "1abc" gives "1" then the identifier "abc".
            if (Settings.IsNumberChar(_ch))
            {
                StringBuilder sb = new StringBuilder();
                int startColumn = _currentColumn;
                do
                {
                    sb.Append(_ch);
                    _ch = NextChar();
                } while (Settings.IsDigit(_ch) || Settings.IsDigitSeparator(_ch));
                PxToken tk = new PxToken(sb.ToString(), TokenType.Numeric,
                    _currentLine, startColumn);
                return tk;
            }
            // a comment - ignore
            if (_ch == Settings.LineComment)
            {
                // Jumping to the end drops the rest of the line; the recursive call then reads the
                // next line in reader mode or emits EOL in string mode.
                _currentColumn = _line.Length;
                return GetToken();
            }
            if (Settings.IsSymbol(_ch))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(_ch);
                // The column is taken before NextChar moves past the character.
                PxToken tk = new PxToken(sb.ToString(), TokenType.Symbol,
                    _currentLine, _currentColumn);
                NextChar();
                return tk;
            }
            if (_ch == '{')
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(_ch);
                PxToken tk = new PxToken(sb.ToString(), TokenType.BraketOpen,
                    _currentLine, _currentColumn);
                NextChar();
                return tk;
            }
            if (_ch == '}')
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(_ch);
                PxToken tk = new PxToken(sb.ToString(), TokenType.BraketClose,
                    _currentLine, _currentColumn);
                NextChar();
                return tk;
            }
            if (_ch == '.')
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(_ch);
                PxToken tk = new PxToken(sb.ToString(), TokenType.Dot,
                    _currentLine, _currentColumn);
                NextChar();
                return tk;
            }
            // Advance
            _currentColumn++;
            return new PxToken();
        }
        /// <summary>
        /// Returning '\0' past the end lets the scanning loops stop without their own bounds check.
        /// </summary>
        private char NextChar()
        {
            _currentColumn++;
            if (_currentColumn >= _line.Length)
                return '\0';
            return _line[_currentColumn];
        }
        private bool AdvanceReader()
        {
            // String mode reads and skips nothing; it only reports whether text remains, so spaces
            // reach GetToken's fallback.
            if (_reader == null)
            {
                return !string.IsNullOrEmpty(_line);
            }
            while (!_bEof)
            {
                if (_currentColumn == _line.Length)
                {
                    _line = _reader.ReadLine();
                    // _bEol is set even when ReadLine returns null, but GetToken checks _bEof
                    // first, so the end gives EOF, not EOL.
                    _bEol = true;
                    if (_line == null)
                    {
                        _bEof = true;
                        break;
                    }
                    // Trimming makes whitespace-only lines empty so the check below skips them.
                    _line = _line.TrimEnd();
                    _currentLine++;
                    _currentColumn = 0;
                    if (_line.Length == 0)
                        continue;
                }
                // This runs on every call, so whitespace between tokens on the same line is
                // skipped here too.
                while (_currentColumn < _line.Length && char.IsWhiteSpace(_line[_currentColumn]))
                    _currentColumn++;
                if (_currentColumn < _line.Length)
                    break;
            }
            return !_bEof;
        }
        protected bool IsNewLine(char ch)
        {
            if (ch == '\n')
                return true;
            return false;
        }
        protected bool IsWhiteSpace(char ch)
        {
            if (this.Settings == null)
                return char.IsWhiteSpace(ch);
            return Settings.IsWhiteSpace(ch);
        }
        protected bool IsSymbol(char ch)
        {
            if (this.Settings == null)
                return char.IsSymbol(ch);
            return Settings.IsSymbol(ch);
        }
    }
    public class PxLexerSettings
    {
        protected char _lineComment;
        /// <summary>
        /// Contains makes each lookup linear in list size; the Add methods skip duplicates so each
        /// character is stored once.
        /// </summary>
        protected List<char> _symbols = new List<char>();
        protected List<char> _validIdentifierChar = new List<char>();
        public PxLexerSettings() { }
        public char LineComment
        {
            get { return _lineComment; }
            set { _lineComment = value; }
        }
        public void AddSymbol(char ch)
        {
            if (_symbols.Contains(ch))
                return ;
            _symbols.Add(ch);
        }
        public void AddSymbols(char[] ch)
        {
            foreach (char c in ch)
            {
                if (!_symbols.Contains(c))
                    _symbols.Add(c);
            }
        }
        public void AddValidIdentifierChar(char ch)
        {
            if (_validIdentifierChar.Contains(ch))
                return ;
            _validIdentifierChar.Add(ch);
        }
        public void AddValidIdentifierChars(char[] ch)
        {
            foreach (char c in ch)
            {
                if (!_validIdentifierChar.Contains(c))
                    _validIdentifierChar.Add(c);
            }
        }
        /// <summary>
        /// Added characters are accepted in any position; otherwise the first must be a letter and
        /// later ones a letter or digit, so "x2" is one identifier while "2x" is not.
        /// </summary>
        public bool IsValidIdentifierChar(char ch, bool first)
        {
            if (first)
            {
                if (_validIdentifierChar.Contains(ch))
                    return true;
                return char.IsLetter(ch);
            }
            if (_validIdentifierChar.Contains(ch))
                return true;
            return char.IsLetterOrDigit(ch);
        }
        public virtual bool IsNumberChar(char ch)
        {
            return char.IsNumber(ch);
        }
        public virtual bool IsDigit(char ch)
        {
            return char.IsDigit(ch);
        }
        /// <summary>
        /// With false here, numbers are plain digit runs; an override can let a separator continue
        /// a number, though it still cannot start one.
        /// </summary>
        public virtual bool IsDigitSeparator(char ch)
        {
            return false;
        }
        public bool IsWhiteSpace(char ch)
        {
            return char.IsWhiteSpace(ch);
        }
        public bool IsSymbol(char ch)
        {
            return _symbols.Contains(ch);
        }
    }
    /// <summary>
    /// These are int constants, so TkType is an int and is not limited to these values.
    /// </summary>
    public class TokenType
    {
        public const int Null       = 0;
        public const int Identifier = 1;
        public const int Numeric    = 2;
        public const int Separator  = 3;
        public const int Symbol     = 4;
        public const int BraketOpen = 5;
        public const int BraketClose= 6;
        public const int Dot        = 7;
        public const int EOL        = 8;
        public const int EOF        = 9;
        public const int Custom     = 100; 
    }
    public class PxToken
    {
        /// <summary>
        /// This Null token with empty value is what GetToken returns for unclassified characters.
        /// </summary>
        public PxToken() : this("", 0, 0, 0) { }
        public PxToken(int tkType) : this("", tkType, 0, 0) { }
        public PxToken(int tkType, int l, int c) : this("", tkType, l, c) { }
        public PxToken(string val, int tkType, int l, int c)
        {
            Value = val;
            TkType = tkType;
            Line = l;
            Column = c;
        }
        public int TkType { get; set; }
        public int Line { get; set; }
        public int Column { get; set; }
        public string Value { get; set; }
        public override string ToString()
        {
            System.Text.StringBuilder m_sb = new System.Text.StringBuilder();
            // AppendLine ends the value with the environment newline, while the field lines below
            // end with a bare \n.
            m_sb.AppendLine(Value);
            m_sb.AppendFormat("\tType:{0}\n", TkType.ToString());
            m_sb.AppendFormat("\tLine:{0}\n", Line.ToString());
            m_sb.AppendFormat("\tColumn:{0}\n", Column.ToString());
            return m_sb.ToString();
        }
    }
    public class PxTokensCollection : List<PxToken>
    {
        public PxTokensCollection() { }
        /// <summary>
        /// Token texts are joined with no separator, each already ending in a newline.
        /// </summary>
        public override string ToString() 
        {
            System.Text.StringBuilder rtnBuffer = new System.Text.StringBuilder();
            foreach (PxToken tk in this)
            {
                rtnBuffer.Append(tk.ToString());
            }
            return rtnBuffer.ToString();
        }
    }
}
