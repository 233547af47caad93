// Part of a stand-in for Microsoft SQL Server, for this project's runs and tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    enum TokKind { Word, Quoted, String, Number, Variable, Symbol }

    sealed class Tok
    {
        public TokKind Kind;
        public string Text;     // as SQLite is to see it
        public string Value;    // identifier or string content without quotes

        public bool Is(string s) => (Kind == TokKind.Word || Kind == TokKind.Symbol) && string.Equals(Text, s, StringComparison.OrdinalIgnoreCase);

        /// <summary>The name a word or [quoted] identifier stands for.</summary>
        public string Name => Kind == TokKind.Word ? Text : Value;
    }

    /// <summary>Splits T-SQL batches into statements and turns them into SQLite's dialect.</summary>
    static class Sql
    {
        private static readonly HashSet<string> Starts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "SET", "EXEC", "EXECUTE", "INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "ALTER", "DECLARE", "USE", "BEGIN", "COMMIT", "ROLLBACK"
        };

        private static readonly string[] CharTypes = { "CHAR", "VARCHAR", "NCHAR", "NVARCHAR" };

        public static List<Tok> Tokenize(string sql)
        {
            var toks = new List<Tok>();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '-' && At(sql, i + 1) == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                }
                else if (c == '/' && At(sql, i + 1) == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                }
                else if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    var value = new StringBuilder();
                    for (i++; i < sql.Length; i++)
                    {
                        if (sql[i] == close && At(sql, i + 1) == close) value.Append(sql[i++]);
                        else if (sql[i] == close) break;
                        else value.Append(sql[i]);
                    }
                    i++;
                    toks.Add(new Tok { Kind = TokKind.Quoted, Text = sql.Substring(start, Math.Min(i, sql.Length) - start), Value = value.ToString() });
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && At(sql, i + 1) == '\''))
                {
                    if (c != '\'') start = ++i;
                    var value = new StringBuilder();
                    for (i++; i < sql.Length; i++)
                    {
                        if (sql[i] == '\'' && At(sql, i + 1) == '\'') value.Append(sql[i++]);
                        else if (sql[i] == '\'') break;
                        else value.Append(sql[i]);
                    }
                    i++;
                    toks.Add(new Tok { Kind = TokKind.String, Text = sql.Substring(start, Math.Min(i, sql.Length) - start), Value = value.ToString() });
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(sql, i + 1))))
                {
                    while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    if (i < sql.Length && (sql[i] == 'e' || sql[i] == 'E'))
                    {
                        i++;
                        if (i < sql.Length && (sql[i] == '+' || sql[i] == '-')) i++;
                        while (i < sql.Length && char.IsDigit(sql[i])) i++;
                    }
                    toks.Add(new Tok { Kind = TokKind.Number, Text = sql.Substring(start, i - start) });
                }
                else if (c == '@' || char.IsLetter(c) || c == '_' || c == '#')
                {
                    for (i++; i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$'); i++) { }
                    toks.Add(new Tok { Kind = c == '@' ? TokKind.Variable : TokKind.Word, Text = sql.Substring(start, i - start) });
                }
                else
                {
                    string two = i + 1 < sql.Length ? sql.Substring(i, 2) : "";
                    i += two == "!=" || two == "<>" || two == "<=" || two == ">=" || two == "||" ? 2 : 1;
                    toks.Add(new Tok { Kind = TokKind.Symbol, Text = sql.Substring(start, i - start) });
                }
            }
            return toks;
        }

        private static char At(string s, int i) => i < s.Length ? s[i] : '\0';

        /// <summary>Splits a batch into statements at semicolons and where a new statement's keyword begins.</summary>
        public static List<List<Tok>> Split(List<Tok> toks)
        {
            var all = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0;
            foreach (var t in toks)
            {
                if (t.Is("(")) depth++;
                if (t.Is(")")) depth--;
                bool starts = depth == 0 && t.Kind == TokKind.Word && Starts.Contains(t.Text) && cur.Count > 0 && !Continues(cur, t);
                if (starts || (depth == 0 && t.Is(";")))
                {
                    if (cur.Count > 0) all.Add(cur);
                    cur = new List<Tok>();
                }
                if (!t.Is(";")) cur.Add(t);
            }
            if (cur.Count > 0) all.Add(cur);
            return all;
        }

        private static bool Continues(List<Tok> cur, Tok t)
        {
            Tok first = cur[0], prev = cur[cur.Count - 1];
            if (t.Is("SELECT")) return first.Is("INSERT") || first.Is("CREATE") || prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT");
            if (t.Is("SET")) return first.Is("UPDATE") || first.Is("ALTER");
            return false;
        }

        /// <summary>
        /// The statement in SQLite's dialect: TOP n becomes LIMIT n, N'' loses its N, @@TRANCOUNT is 0,
        /// INFORMATION_SCHEMA.X names the temp table INFORMATION_SCHEMA_X, decimal literals become text so no
        /// digit is lost, and CREATE TABLE keeps DECIMAL columns as text compared by value and compares
        /// strings without trailing spaces. Variables become lower-case, as they are bound.
        /// </summary>
        public static string Translate(List<Tok> st, out bool infoSchema)
        {
            bool create = st.Count > 1 && st[0].Is("CREATE") && st[1].Is("TABLE");
            var sb = new StringBuilder();
            string limit = null;
            infoSchema = false;
            for (int i = 0; i < st.Count; i++)
            {
                var t = st[i];
                string text = t.Text;
                if (t.Is("TOP") && i > 0 && (st[i - 1].Is("SELECT") || st[i - 1].Is("DISTINCT")) && i + 1 < st.Count)
                {
                    bool paren = st[i + 1].Is("(");
                    limit = st[i + (paren ? 2 : 1)].Text;
                    i += paren ? 3 : 1;
                    continue;
                }
                if (t.Kind == TokKind.Variable)
                {
                    string v = t.Text.ToUpperInvariant();
                    // @@TRANCOUNT always reads 0 here and every other @@ name becomes NULL,
                    // whereas SQL Server gives the number of open transactions and the live value
                    // of each such function.
                    text = v == "@@TRANCOUNT" ? "0" : v.StartsWith("@@") ? "NULL" : t.Text.ToLowerInvariant();
                }
                else if (t.Is("INFORMATION_SCHEMA") && i + 2 < st.Count && st[i + 1].Is("."))
                {
                    text = "INFORMATION_SCHEMA_" + st[i + 2].Name.ToUpperInvariant();
                    infoSchema = true;
                    i += 2;
                }
                else if (t.Is("-") && i + 1 < st.Count && IsDecimal(st[i + 1]) && (i == 0 || IsUnaryBefore(st[i - 1])))
                {
                    text = "'-" + st[++i].Text + "'";
                }
                else if (IsDecimal(t))
                {
                    text = "'" + t.Text + "'";
                }
                else if (create && (t.Is("DECIMAL") || t.Is("NUMERIC")))
                {
                    bool args = i + 1 < st.Count && st[i + 1].Is("(");
                    int close = args ? st.FindIndex(i, x => x.Is(")")) : i;
                    text = "DECIMAL_TEXT" + string.Concat(st.Skip(i + 1).Take(close - i).Select(x => x.Text)) + " COLLATE DECIMAL";
                    i = close;
                }
                else if (create && CharTypes.Any(t.Is) && i + 3 < st.Count && st[i + 1].Is("(") && st[i + 3].Is(")"))
                {
                    text = t.Text + "(" + st[i + 2].Text + ") COLLATE RTRIM";
                    i += 3;
                }
                else if (t.Kind == TokKind.Quoted)
                {
                    text = Quote(t.Value);
                }
                if (sb.Length > 0) sb.Append(' ');
                sb.Append(text);
            }
            if (limit != null) sb.Append(" LIMIT ").Append(limit);
            return sb.ToString();
        }

        private static bool IsDecimal(Tok t) => t.Kind == TokKind.Number && t.Text.Contains('.');

        private static bool IsUnaryBefore(Tok t) =>
            (t.Kind == TokKind.Symbol && t.Text != ")") || new[] { "SELECT", "THEN", "ELSE", "WHEN", "AND", "OR", "NOT" }.Any(t.Is);

        /// <summary>Orders the text of decimal columns by value.</summary>
        public static int CompareDecimal(string x, string y)
        {
            const NumberStyles style = NumberStyles.Float;
            if (decimal.TryParse(x, style, CultureInfo.InvariantCulture, out var a) && decimal.TryParse(y, style, CultureInfo.InvariantCulture, out var b))
            {
                return a.CompareTo(b);
            }
            return string.CompareOrdinal(x, y);
        }

        /// <summary>An identifier quoted for SQLite.</summary>
        public static string Quote(string name) => name.Contains(']') ? "\"" + name.Replace("\"", "\"\"") + "\"" : "[" + name + "]";

        /// <summary>SQLite's error as the server would report it.</summary>
        public static SqlError Error(string message, string database)
        {
            Match m;
            if ((m = Regex.Match(message, @"no such table: (?:\w+\.)?(.+)")).Success)
                return new SqlError(208, 16, 1, $"Invalid object name '{m.Groups[1].Value}'.");
            if ((m = Regex.Match(message, @"no such column: (.+)")).Success)
                return new SqlError(207, 16, 1, $"Invalid column name '{m.Groups[1].Value}'.");
            if ((m = Regex.Match(message, @"table (\S+) already exists")).Success)
                return new SqlError(2714, 16, 6, $"There is already an object named '{m.Groups[1].Value.Trim('"', '[', ']')}' in the database.");
            // Every UNIQUE failure is reported as a primary key violation named PK_ plus the
            // table, in schema dbo, whereas SQL Server names the constraint that actually failed
            // and the table's own schema.
            if ((m = Regex.Match(message, @"UNIQUE constraint failed: (\w+)\.")).Success)
                return new SqlError(2627, 14, 1, $"Violation of PRIMARY KEY constraint 'PK_{m.Groups[1].Value}'. Cannot insert duplicate key in object 'dbo.{m.Groups[1].Value}'.");
            if ((m = Regex.Match(message, @"NOT NULL constraint failed: (\w+)\.(\w+)")).Success)
                return new SqlError(515, 16, 2, $"Cannot insert the value NULL into column '{m.Groups[2].Value}', table '{database}.dbo.{m.Groups[1].Value}'; column does not allow nulls. INSERT fails.");
            // Any other SQLite message goes out as error 102 in SQLite's own wording, whereas SQL
            // Server uses 102 only for incorrect syntax and words that error its own way.
            return new SqlError(102, 15, 1, message);
        }
    }
}
