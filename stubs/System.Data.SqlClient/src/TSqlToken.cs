// SQL Server stand-in: the T-SQL tokenizer.
using System;
using System.Collections.Generic;
using System.Text;

namespace SqlServerStandIn
{
    internal enum TokenKind { Word, Quoted, Number, String, Variable, Symbol }

    /// <summary>
    /// One T-SQL token. Word is a plain identifier or keyword, Quoted a [bracketed] or "quoted"
    /// identifier (Text without the quotes), String a '...' or N'...' literal (Text unescaped).
    /// </summary>
    internal class TSqlToken
    {
        public TokenKind Kind;
        public string Text;
        public int Line;

        public bool Is(string word)
        {
            return Kind == TokenKind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsSymbol(string symbol)
        {
            return Kind == TokenKind.Symbol && Text == symbol;
        }

        public bool IsName { get { return Kind == TokenKind.Word || Kind == TokenKind.Quoted; } }

        public override string ToString()
        {
            return Text;
        }

        public static List<TSqlToken> Tokenize(string sql)
        {
            List<TSqlToken> tokens = new List<TSqlToken>();
            int i = 0, line = 1;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (c == '\n')
                    line++;
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && At(sql, i + 1) == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    continue;
                }
                if (c == '/' && At(sql, i + 1) == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    end = end < 0 ? sql.Length : end + 2;
                    line += Count(sql, i, end, '\n');
                    i = end;
                    continue;
                }
                TSqlToken token = new TSqlToken { Line = line };
                int start = i;
                if ((c == 'N' || c == 'n') && At(sql, i + 1) == '\'')
                {
                    i++;
                    c = '\'';
                }
                if (c == '\'')
                {
                    StringBuilder text = new StringBuilder();
                    i++;
                    // An unclosed quote takes the rest of the text as the literal here, where SQL
                    // Server reports an unclosed quotation mark.
                    while (i < sql.Length)
                    {
                        if (sql[i] == '\'')
                        {
                            if (At(sql, i + 1) == '\'') { text.Append('\''); i += 2; continue; }
                            i++;
                            break;
                        }
                        text.Append(sql[i++]);
                    }
                    token.Kind = TokenKind.String;
                    token.Text = text.ToString();
                }
                else if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    StringBuilder text = new StringBuilder();
                    i++;
                    while (i < sql.Length)
                    {
                        if (sql[i] == close)
                        {
                            if (At(sql, i + 1) == close) { text.Append(close); i += 2; continue; }
                            i++;
                            break;
                        }
                        text.Append(sql[i++]);
                    }
                    token.Kind = TokenKind.Quoted;
                    token.Text = text.ToString();
                }
                else if (c == '@' || char.IsLetter(c) || c == '_' || c == '#')
                {
                    i++;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$'))
                        i++;
                    token.Text = sql.Substring(start, i - start);
                    token.Kind = c == '@' ? TokenKind.Variable : TokenKind.Word;
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(sql, i + 1))))
                {
                    if (c == '0' && (At(sql, i + 1) == 'x' || At(sql, i + 1) == 'X'))
                        i += 2;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.'))
                        i++;
                    token.Kind = TokenKind.Number;
                    token.Text = sql.Substring(start, i - start);
                }
                else
                {
                    string two = i + 1 < sql.Length ? sql.Substring(i, 2) : null;
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "+=" || two == "-=")
                        i += 2;
                    else
                        i++;
                    token.Kind = TokenKind.Symbol;
                    token.Text = sql.Substring(start, i - start);
                }
                tokens.Add(token);
            }
            return tokens;
        }

        private static char At(string s, int i)
        {
            return i < s.Length ? s[i] : '\0';
        }

        private static int Count(string s, int from, int to, char c)
        {
            int n = 0;
            for (int i = from; i < to && i < s.Length; i++)
                if (s[i] == c) n++;
            return n;
        }
    }
}
