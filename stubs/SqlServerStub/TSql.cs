/*
 * Cuts T-SQL text into tokens, splits the tokens into statements and rewrites each statement into
 * SQLite's dialect. Schema and TdsSession call Tokenize, then Split, then Rewrite once per
 * statement. Unlike SQL Server, which parses its whole grammar, this code recognises only the
 * forms it rewrites and passes everything else through as written.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SqlServerStub
{
    enum TokenKind { Space, Comment, Word, Bracketed, Quoted, String, Number, Punct }

    sealed class Token
    {
        public readonly TokenKind Kind;
        public readonly string Text;

        public Token(TokenKind kind, string text)
        {
            Kind = kind;
            Text = text;
        }

        public bool IsSignificant => Kind != TokenKind.Space && Kind != TokenKind.Comment;

        public bool Is(string word) => Kind == TokenKind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);

        public bool IsPunct(char c) => Kind == TokenKind.Punct && Text[0] == c;

        /// <summary>An identifier without its [brackets] or "quotes".</summary>
        public string Name =>
            Kind == TokenKind.Bracketed ? Text.Substring(1, Text.Length - 2).Replace("]]", "]")
            : Kind == TokenKind.Quoted ? Text.Substring(1, Text.Length - 2).Replace("\"\"", "\"")
            : Text;
    }

    /// <summary>
    /// The T-SQL that EF6's SqlServer provider and SqlConnLib send, cut into statements and rewritten
    /// into SQLite's dialect. Only these forms change: TOP (n) / TOP n (to LIMIT), [dbo]. prefixes,
    /// INSERT without INTO, DELETE without FROM, N'...' literals, scope_identity(), @@IDENTITY and
    /// @@ROWCOUNT. Everything else goes to SQLite as it is (SQLite also reads [bracketed] names).
    /// </summary>
    static class TSql
    {
        public static List<Token> Tokenize(string sql)
        {
            var tokens = new List<Token>();
            int n = sql.Length, i = 0;
            while (i < n)
            {
                char c = sql[i];
                char next = i + 1 < n ? sql[i + 1] : '\0';
                int start = i;
                TokenKind kind;
                if (char.IsWhiteSpace(c))
                {
                    while (i < n && char.IsWhiteSpace(sql[i])) i++;
                    kind = TokenKind.Space;
                }
                else if (c == '-' && next == '-')
                {
                    while (i < n && sql[i] != '\n') i++;
                    kind = TokenKind.Comment;
                }
                else if (c == '/' && next == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? n : end + 2;
                    kind = TokenKind.Comment;
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && next == '\''))
                {
                    i = SkipQuoted(sql, c == '\'' ? i : i + 1, '\'');
                    kind = TokenKind.String;
                }
                else if (c == '[')
                {
                    i = SkipQuoted(sql, i, ']');
                    kind = TokenKind.Bracketed;
                }
                else if (c == '"')
                {
                    i = SkipQuoted(sql, i, '"');
                    kind = TokenKind.Quoted;
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(next)))
                {
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.')) i++;
                    kind = TokenKind.Number;
                }
                else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
                {
                    i++;
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++;
                    kind = TokenKind.Word;
                }
                else
                {
                    i++;
                    kind = TokenKind.Punct;
                }
                tokens.Add(new Token(kind, sql.Substring(start, i - start)));
            }
            return tokens;
        }

        // From an opening quote at 'at', returns the index after the closing one (a doubled closing
        // character is an escaped one).
        static int SkipQuoted(string sql, int at, char close)
        {
            int i = at + 1;
            while (i < sql.Length)
            {
                if (sql[i] == close)
                {
                    if (i + 1 < sql.Length && sql[i + 1] == close) i += 2;
                    else return i + 1;
                }
                else i++;
            }
            return i;
        }

        /// <summary>
        /// Cuts a batch into statements: at ';' and, as T-SQL allows, where a new statement starts
        /// without one (EF sends "INSERT ... VALUES (...)\nSELECT [ID] FROM ..." as one batch).
        /// </summary>
        public static List<List<Token>> Split(List<Token> tokens)
        {
            var statements = new List<List<Token>>();
            var current = new List<Token>();
            string first = null;
            Token previous = null;
            bool insertSource = false;
            int depth = 0;

            void Flush()
            {
                if (first != null) statements.Add(current);
                current = new List<Token>();
                first = null;
                previous = null;
                insertSource = false;
            }

            foreach (Token t in tokens)
            {
                if (depth == 0 && t.IsPunct(';'))
                {
                    Flush();
                    continue;
                }
                if (depth == 0 && first != null && t.Kind == TokenKind.Word && StartsStatement(t, first, previous, insertSource))
                {
                    Flush();
                }
                current.Add(t);
                if (!t.IsSignificant) continue;
                if (first == null) first = t.Text.ToUpperInvariant();
                if (t.IsPunct('(')) depth++;
                else if (t.IsPunct(')')) depth--;
                if (depth == 0 && first == "INSERT" && (t.Is("VALUES") || t.Is("SELECT"))) insertSource = true;
                previous = t;
            }
            Flush();
            return statements;
        }

        static bool StartsStatement(Token word, string first, Token previous, bool insertSource)
        {
            if (first == "CREATE" || first == "ALTER") return false;
            switch (word.Text.ToUpperInvariant())
            {
                case "SELECT":
                    if (previous != null && (previous.Is("UNION") || previous.Is("ALL") || previous.Is("EXCEPT") || previous.Is("INTERSECT"))) return false;
                    return first != "INSERT" || insertSource;
                case "SET":
                    return first != "UPDATE";
                case "INSERT": case "UPDATE": case "DELETE": case "DECLARE": case "EXEC": case "EXECUTE":
                case "BEGIN": case "COMMIT": case "ROLLBACK": case "IF": case "PRINT": case "CREATE":
                case "DROP": case "ALTER": case "TRUNCATE": case "USE":
                    return true;
                default:
                    return false;
            }
        }

        public static string FirstWord(List<Token> statement)
        {
            foreach (Token t in statement)
                if (t.IsSignificant) return t.Text.ToUpperInvariant();
            return "";
        }

        static int NextSignificant(List<Token> s, int i)
        {
            for (i++; i < s.Count; i++)
                if (s[i].IsSignificant) return i;
            return -1;
        }

        static int PreviousSignificant(List<Token> s, int i)
        {
            for (i--; i >= 0; i--)
                if (s[i].IsSignificant) return i;
            return -1;
        }

        /// <summary>One statement in SQLite's dialect. rowCount is what @@ROWCOUNT reads.</summary>
        public static string Rewrite(List<Token> s, long rowCount)
        {
            var sql = new StringBuilder();
            // The LIMIT that a TOP asked for, one entry per open parenthesis (the SELECT it belongs to
            // ends where that parenthesis closes, or at the end of the statement).
            var limits = new Stack<string>();
            limits.Push(null);
            for (int i = 0; i < s.Count; i++)
            {
                Token t = s[i];
                // Only the dbo prefix is removed. Any other schema prefix goes to SQLite
                // unchanged, and SQLite reads it as the name of an attached database rather than a
                // schema.
                if ((t.Kind == TokenKind.Word || t.Kind == TokenKind.Bracketed)
                    && t.Name.Equals("dbo", StringComparison.OrdinalIgnoreCase)
                    && i + 1 < s.Count && s[i + 1].IsPunct('.'))
                {
                    i++;
                    continue;
                }
                if (t.Kind == TokenKind.String && t.Text[0] != '\'')
                {
                    sql.Append(t.Text, 1, t.Text.Length - 1);
                    continue;
                }
                if (t.IsPunct('('))
                {
                    limits.Push(null);
                }
                else if (t.IsPunct(')') && limits.Count > 1)
                {
                    string limit = limits.Pop();
                    if (limit != null) sql.Append(" LIMIT ").Append(limit);
                }
                else if (t.Kind == TokenKind.Word)
                {
                    int next = NextSignificant(s, i);
                    switch (t.Text.ToUpperInvariant())
                    {
                        case "INSERT":
                            sql.Append(t.Text);
                            if (next < 0 || !s[next].Is("INTO")) sql.Append(" INTO");
                            continue;
                        case "DELETE":
                            sql.Append(t.Text);
                            if (next < 0 || !s[next].Is("FROM")) sql.Append(" FROM");
                            continue;
                        // TOP becomes LIMIT only right after SELECT, DISTINCT or ALL. Elsewhere,
                        // as in UPDATE TOP (n) or DELETE TOP (n), which SQL Server accepts, the
                        // word goes to SQLite unchanged.
                        case "TOP":
                            int before = PreviousSignificant(s, i);
                            if (next < 0 || before < 0 || !(s[before].Is("SELECT") || s[before].Is("DISTINCT") || s[before].Is("ALL"))) break;
                            int end = next;
                            if (s[next].IsPunct('('))
                            {
                                for (int depth = 0; end < s.Count; end++)
                                {
                                    if (s[end].IsPunct('(')) depth++;
                                    else if (s[end].IsPunct(')') && --depth == 0) break;
                                }
                            }
                            var expression = new StringBuilder();
                            for (int k = next; k <= end && k < s.Count; k++) expression.Append(s[k].Text);
                            limits.Pop();
                            limits.Push(expression.ToString());
                            i = end;
                            continue;
                        case "SCOPE_IDENTITY":
                            sql.Append("last_insert_rowid");
                            continue;
                        // SCOPE_IDENTITY and @@IDENTITY both map to SQLite's last_insert_rowid,
                        // which ignores rows that triggers inserted once those triggers end. So
                        // @@IDENTITY gives the same value as SCOPE_IDENTITY here, whereas in SQL
                        // Server it also reflects inserts made by triggers.
                        case "@@IDENTITY":
                            sql.Append("last_insert_rowid()");
                            continue;
                        case "@@ROWCOUNT":
                            sql.Append(rowCount);
                            continue;
                    }
                }
                sql.Append(t.Text);
            }
            string last = limits.ToArray()[limits.Count - 1]; // the bottom entry: the statement's own SELECT
            if (last != null) sql.Append("\nLIMIT ").Append(last);
            return sql.ToString();
        }
    }
}
