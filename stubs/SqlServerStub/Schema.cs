using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStub
{
    /// <summary>
    /// Loads the T-SQL schema script into SQLite and remembers the declared T-SQL type of every table
    /// column, by which result columns are typed (SQLite itself keeps no such types).
    /// The script is a small subset of T-SQL: batches separated by lines holding only GO, each a
    /// CREATE TABLE, a CREATE VIEW or plain statements (INSERT ...); SET and USE batches are skipped.
    /// </summary>
    sealed class Schema
    {
        readonly Dictionary<string, Dictionary<string, string>> tables =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public const string DateTimeRange = "datetime range";

        static readonly string[] TextTypes = { "nvarchar", "varchar", "nchar", "char", "ntext", "text" };

        /// <summary>The declared type of table.column, e.g. "nvarchar(100)"; null if not a table column.</summary>
        public string TypeOf(string table, string column)
        {
            if (table == null || column == null) return null;
            return tables.TryGetValue(table, out var columns) && columns.TryGetValue(column, out string type) ? type : null;
        }

        public void Load(SqliteConnection db, string script)
        {
            foreach (string batch in Regex.Split(script, @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                List<Token> tokens = TSql.Tokenize(batch);
                List<Token> words = tokens.Where(t => t.IsSignificant).ToList();
                if (words.Count == 0 || words[0].Is("SET") || words[0].Is("USE")) continue;
                if (words.Count > 1 && words[0].Is("CREATE") && words[1].Is("DATABASE")) continue;
                if (words.Count > 1 && words[0].Is("CREATE") && words[1].Is("TABLE"))
                {
                    Execute(db, TSql.Rewrite(TSql.Tokenize(CreateTable(words)), 0));
                    continue;
                }
                foreach (List<Token> statement in TSql.Split(tokens))
                    Execute(db, TSql.Rewrite(statement, 0));
            }

            // SQLite checks a view's columns only when it is used: use each one now, so that a
            // mistake in the script stops the start instead of a later query.
            var views = new List<string>();
            using (var command = db.CreateCommand())
            {
                command.CommandText = "SELECT name FROM sqlite_master WHERE type = 'view'";
                using var reader = command.ExecuteReader();
                while (reader.Read()) views.Add(reader.GetString(0));
            }
            foreach (string view in views)
                Execute(db, $"SELECT * FROM [{view}] LIMIT 0");
        }

        static void Execute(SqliteConnection db, string sql)
        {
            using var command = db.CreateCommand();
            command.CommandText = sql;
            try
            {
                command.ExecuteNonQuery();
            }
            catch (SqliteException e)
            {
                throw new InvalidOperationException($"schema statement failed: {e.Message}\n{sql}", e);
            }
        }

        /// <summary>
        /// CREATE TABLE in SQLite's terms: an IDENTITY column becomes INTEGER PRIMARY KEY AUTOINCREMENT
        /// (the only form in which SQLite assigns keys), other columns keep their base type name,
        /// text columns compare case-insensitively (COLLATE NOCASE, as SQL Server's default
        /// collation does), and SQL Server's storage options (CLUSTERED, WITH (...), ON [PRIMARY])
        /// are dropped.
        /// </summary>
        string CreateTable(List<Token> words)
        {
            int open = words.FindIndex(t => t.IsPunct('('));
            if (open < 3) throw new InvalidOperationException("CREATE TABLE without a column list");
            string table = words[open - 1].Name;
            var columns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            tables[table] = columns;

            // The column list's items: split at commas outside parentheses.
            var items = new List<List<Token>> { new List<Token>() };
            int depth = 0;
            for (int i = open + 1; i < words.Count; i++)
            {
                Token t = words[i];
                if (t.IsPunct('(')) depth++;
                if (t.IsPunct(')') && depth-- == 0) break;
                if (t.IsPunct(',') && depth == 0) items.Add(new List<Token>());
                else items[items.Count - 1].Add(t);
            }

            string identity = null;
            var definitions = new List<string>();
            foreach (List<Token> item in items.Where(x => x.Count > 0))
            {
                if (item[0].Is("CONSTRAINT") || item[0].Is("PRIMARY") || item[0].Is("FOREIGN") || item[0].Is("UNIQUE") || item[0].Is("CHECK"))
                {
                    // A table-level primary key on the identity column is already on that column.
                    bool primary = item.Any(t => t.Is("PRIMARY"));
                    var named = item.Where(t => t.Kind == TokenKind.Bracketed || t.Kind == TokenKind.Word).Select(t => t.Name).ToList();
                    if (primary && identity != null && named.Contains(identity, StringComparer.OrdinalIgnoreCase)) continue;
                    definitions.Add(Join(item, 0));
                    continue;
                }

                string column = item[0].Name;
                string type = item.Count > 1 ? item[1].Text.ToLowerInvariant() : "nvarchar";
                int rest = 2;
                if (item.Count > 2 && item[2].IsPunct('('))
                {
                    int close = item.FindIndex(2, t => t.IsPunct(')'));
                    type += "(" + string.Concat(item.Skip(3).Take(close - 3).Select(t => t.Text)).ToLowerInvariant() + ")";
                    rest = close + 1;
                }
                columns[column] = type;
                if (item.Any(t => t.Is("IDENTITY")))
                {
                    identity = column;
                    definitions.Add($"[{column}] INTEGER PRIMARY KEY AUTOINCREMENT");
                    continue;
                }
                string baseType = item.Count > 1 ? item[1].Text : "";
                string collate = TextTypes.Contains(baseType.ToLowerInvariant()) ? " COLLATE NOCASE" : "";
                // SQL Server refuses a date before 1753 in a datetime column (error 242); dates are
                // kept as text, so a CHECK does the same.
                string range = baseType.Equals("datetime", StringComparison.OrdinalIgnoreCase)
                    ? $" CONSTRAINT [{DateTimeRange}] CHECK ([{column}] >= '1753-01-01')" : "";
                definitions.Add($"[{column}] {baseType}{collate} {Join(item, rest)}".TrimEnd() + range);
            }
            return $"CREATE TABLE [{table}] (\n    {string.Join(",\n    ", definitions)}\n)";
        }

        // The tokens from 'start', without SQL Server's CLUSTERED/NONCLUSTERED, WITH (...) and any
        // COLLATE (a text column gets NOCASE).
        static string Join(List<Token> item, int start)
        {
            var sql = new StringBuilder();
            for (int i = start; i < item.Count; i++)
            {
                Token t = item[i];
                if (t.Is("CLUSTERED") || t.Is("NONCLUSTERED")) continue;
                if (t.Is("COLLATE")) { i++; continue; }
                if (t.Is("WITH") && i + 1 < item.Count && item[i + 1].IsPunct('('))
                {
                    int depth = 0;
                    for (i++; i < item.Count; i++)
                    {
                        if (item[i].IsPunct('(')) depth++;
                        else if (item[i].IsPunct(')') && --depth == 0) break;
                    }
                    continue;
                }
                if (t.Is("ON") && i + 1 < item.Count && item[i + 1].Name.Equals("PRIMARY", StringComparison.OrdinalIgnoreCase)) { i++; continue; }
                if (sql.Length > 0 && t.Kind != TokenKind.Punct && !(sql[sql.Length - 1] == '(' || sql[sql.Length - 1] == '.')) sql.Append(' ');
                sql.Append(t.Text);
            }
            return sql.ToString();
        }
    }
}
