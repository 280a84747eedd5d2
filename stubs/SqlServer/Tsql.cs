// Stand-in for SQL Server: splits T-SQL batches into statements and rewrites the T-SQL the program uses for SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SqlServer;

public enum K { Word, Ident, Str, Num, Var, Op, Raw }

public class Tok
{
    public K K;
    public string T;

    public Tok(K k, string t)
    {
        K = k;
        T = t;
    }

    public bool Is(params string[] words) => K == K.Word && words.Any(w => w.Equals(T, StringComparison.OrdinalIgnoreCase));
    public bool IsOp(string op) => K == K.Op && T == op;
    public bool IsName => K == K.Word || K == K.Ident;
    public bool Named(string n) => IsName && T.Equals(n, StringComparison.OrdinalIgnoreCase);
    public string Sql => K == K.Ident ? "\"" + T.Replace("\"", "\"\"") + "\"" : K == K.Str ? Tsql.Lit(T) : T;
}

public class Ctx
{
    public string Db;
    public List<string> TableVars = new List<string>();
    public bool NeedRequests;
    public string[] Identity;
}

public static class Tsql
{
    /// <summary>
    /// Without a semicolon, a new statement starts only at one of these keywords; others, such as
    /// DROP, IF or BEGIN, stay joined to the statement before, whereas SQL Server needs no
    /// separator between any statements.
    /// </summary>
    static readonly string[] Starts = { "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DECLARE", "USE", "SET", "EXEC", "GRANT" };
    static readonly string[] Continues = { "(", ",", "AS", "ON", "GRANT" };
    /// <summary>
    /// Only these types get NOCASE below, so varchar, char and nchar columns compare with case
    /// here, whereas SQL Server gives them the database default collation, as it does nvarchar.
    /// </summary>
    static readonly string[] TextTypes = { "nvarchar", "uniqueidentifier", "xml" };

    public static string Lit(string s) => "'" + (s ?? "").Replace("'", "''") + "'";

    /// <summary>A parameter value as SQLite stores it: datetimes ISO, GUIDs in the D format.</summary>
    public static string Text(object v)
    {
        if (v is DateTime d) return d.ToString(d.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        return v is Guid g ? g.ToString("D") : Convert.ToString(v, CultureInfo.InvariantCulture);
    }

    public static List<Tok> Tokenize(string s)
    {
        var r = new List<Tok>();
        int i = 0, n = s.Length;
        Func<int, char> at = k => k < n ? s[k] : '\0';
        while (i < n)
        {
            char c = s[i];
            int st = i;
            if (char.IsWhiteSpace(c)) i++;
            else if (c == '-' && at(i + 1) == '-') while (i < n && s[i] != '\n') i++;
            else if (c == '/' && at(i + 1) == '*') i = s.IndexOf("*/", i + 2) is int e && e >= 0 ? e + 2 : n;
            else if (c == '\'' || c == '[' || c == '"' || ((c == 'N' || c == 'n') && at(i + 1) == '\''))
            {
                if (c == 'N' || c == 'n') c = s[++i];
                char close = c == '[' ? ']' : c;
                var sb = new StringBuilder();
                for (i++; i < n && (s[i] != close || at(i + 1) == close); i++) sb.Append(s[s[i] == close ? i++ : i]);
                if (i++ >= n) throw new SqlFault("Unclosed quotation mark after the character string '" + sb + "'.", 105);
                r.Add(new Tok(c == '\'' ? K.Str : K.Ident, sb.ToString()));
            }
            else if (char.IsLetter(c) || c == '_' || c == '#' || c == '@')
            {
                while (++i < n && (char.IsLetterOrDigit(s[i]) || "_$#@".IndexOf(s[i]) >= 0)) { }
                r.Add(new Tok(c == '@' ? K.Var : K.Word, s.Substring(st, i - st)));
            }
            else if (char.IsDigit(c) || (c == '.' && char.IsDigit(at(i + 1))))
            {
                while (++i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '.' || ((s[i] == '+' || s[i] == '-') && "eE".IndexOf(s[i - 1]) >= 0))) { }
                r.Add(new Tok(K.Num, s.Substring(st, i - st)));
            }
            else
            {
                string two = s.Substring(i, Math.Min(2, n - i));
                i += two == "<>" || two == "!=" || two == ">=" || two == "<=" || two == "||" ? 2 : 1;
                r.Add(new Tok(K.Op, s.Substring(st, i - st)));
            }
        }
        return r;
    }

    public static List<List<Tok>> Split(List<Tok> toks)
    {
        var res = new List<List<Tok>>();
        var cur = new List<Tok>();
        int depth = 0;
        bool seenSelect = false, seenSet = false;
        for (int i = 0; i < toks.Count; i++)
        {
            Tok t = toks[i];
            depth += t.IsOp("(") ? 1 : t.IsOp(")") ? -1 : 0;
            bool semi = depth == 0 && t.IsOp(";");
            if (semi || (depth == 0 && cur.Count > 0 && t.Is(Starts) && !Continued(cur, toks, i, seenSelect, seenSet)))
            {
                if (cur.Count > 0) res.Add(cur);
                cur = new List<Tok>();
                seenSelect = seenSet = false;
                if (semi) continue;
            }
            seenSelect |= depth == 0 && t.Is("SELECT", "VALUES");
            seenSet |= depth == 0 && t.Is("SET");
            cur.Add(t);
        }
        if (cur.Count > 0) res.Add(cur);
        return res;
    }

    static bool Continued(List<Tok> cur, List<Tok> toks, int i, bool seenSelect, bool seenSet)
    {
        Tok t = toks[i], prev = cur[cur.Count - 1], first = cur[0];
        if (prev.K == K.Op ? Continues.Contains(prev.T) : prev.Is(Continues)) return true;
        if (t.Is("SELECT")) return first.Is("INSERT") && !seenSelect;
        return t.Is("SET") && first.Is("UPDATE") && !seenSet;
    }

    static int Close(List<Tok> t, int open)
    {
        for (int i = open, d = 0; i < t.Count; i++)
        {
            d += t[i].IsOp("(") ? 1 : t[i].IsOp(")") ? -1 : 0;
            if (d == 0) return i;
        }
        throw new SqlFault("Incorrect syntax: missing ')'.", 102);
    }

    public static string Join(IEnumerable<Tok> t) => string.Join(" ", t.Select(x => x.Sql));

    public static string Rewrite(List<Tok> src, Ctx c)
    {
        var t = Generic(src, c);
        Top(t);
        if (t[0].Is("DECLARE") || t[0].Is("CREATE") && t.Count > 2 && t[1].Is("TABLE")) return CreateTable(t, t[0].Is("DECLARE") ? 1 : 2, c);
        if (t[0].Is("ALTER") && t.Count > 3 && t[3].Is("ADD")) return Join(t.Take(4)) + " " + Join(Column(t.Skip(4).ToList(), out _, out _));
        return Join(t);
    }

    /// <summary>dbo. prefixes, system views, DB_NAME, DB_ID, table variables, (max), + with a string literal.</summary>
    static List<Tok> Generic(List<Tok> s, Ctx c)
    {
        var r = new List<Tok>();
        for (int i = 0; i < s.Count; i++)
        {
            Tok t = s[i], nx = i + 1 < s.Count ? s[i + 1] : new Tok(K.Op, ""), nx2 = i + 2 < s.Count ? s[i + 2] : nx;
            bool dotted = nx.IsOp(".") && nx2.IsName;
            if (t.Named("dbo") && dotted) i++;
            else if (t.Named("sys") && dotted && nx2.Named("extended_properties")) r.Add(Raw(ref i, 2, "__extended_properties"));
            else if (t.Named("sys") && dotted && nx2.Named("dm_exec_requests"))
            {
                r.Add(Raw(ref i, 2, "temp.__dm_exec_requests"));
                c.NeedRequests = true;
            }
            else if (t.Named("INFORMATION_SCHEMA") && dotted && nx2.Named("TABLES"))
            {
                // Only SQLite tables are listed, all in schema dbo, whereas SQL Server also lists
                // views with TABLE_TYPE VIEW and gives each table its own schema.
                r.Add(Raw(ref i, 2, "(SELECT " + Lit(c.Db) + " COLLATE NOCASE AS TABLE_CATALOG, 'dbo' COLLATE NOCASE AS TABLE_SCHEMA, name COLLATE NOCASE AS TABLE_NAME, "
                    + "'BASE TABLE' COLLATE NOCASE AS TABLE_TYPE FROM main.sqlite_master "
                    + "WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name NOT LIKE '!_!_%' ESCAPE '!')"));
            }
            else if (t.Is("DB_NAME", "DB_ID") && nx.IsOp("("))
            {
                // Database names and ids as this server numbers them (master 1, user databases from 5 on).
                int e = Close(s, i + 1);
                string arg = Join(Generic(s.GetRange(i + 2, e - i - 2), c));
                bool name = t.Is("DB_NAME");
                var ids = Server.DbIds();
                string sql = arg.Length == 0 ? (name ? Lit(c.Db) : ids[c.Db].ToString()) : "(CASE (" + arg + (name ? ")" : ") COLLATE NOCASE")
                    + string.Concat(ids.Select(p => " WHEN " + (name ? p.Value + " THEN " + Lit(p.Key) : Lit(p.Key) + " THEN " + p.Value))) + " END)";
                r.Add(Raw(ref i, e - i, name ? "(" + sql + " COLLATE NOCASE)" : sql));
            }
            else if (t.K == K.Var && c.TableVars.Contains(t.T, StringComparer.OrdinalIgnoreCase)) r.Add(new Tok(K.Ident, t.T));
            else if (t.Is("nvarchar") && nx.IsOp("(") && nx2.Is("max"))
            {
                r.Add(t);
                i += 3;
            }
            else if (t.IsOp("+") && ((r.Count > 0 && r[r.Count - 1].K == K.Str) || nx.K == K.Str)) r.Add(new Tok(K.Op, "||"));
            else r.Add(t);
        }
        return r;
    }

    static Tok Raw(ref int i, int skip, string sql)
    {
        i += skip;
        return new Tok(K.Raw, sql);
    }

    /// <summary>SELECT TOP n ... becomes SELECT ... LIMIT n at the end of that SELECT.</summary>
    static void Top(List<Tok> t)
    {
        for (int i = 0; i < t.Count; i++)
        {
            int j = i + 1;
            if (!t[i].Is("SELECT") || j + 1 >= t.Count || !t[j].Is("TOP")) continue;
            string n = t[j + 1].T;
            t.RemoveRange(j, 2);
            int k = i;
            for (int d = 0; k < t.Count && (d += t[k].IsOp("(") ? 1 : t[k].IsOp(")") ? -1 : 0) >= 0; k++) { }
            t.Insert(k, new Tok(K.Raw, "LIMIT " + n));
        }
    }

    /// <summary>CREATE TABLE name (...) or DECLARE @t TABLE (...): column types, NOCASE text, DT dates, IDENTITY keys.</summary>
    static string CreateTable(List<Tok> t, int nameAt, Ctx c)
    {
        bool temp = t[0].Is("DECLARE");
        string name = t[nameAt].T;
        int open = t.FindIndex(nameAt, x => x.IsOp("(")), end = Close(t, open);
        var items = new List<List<Tok>> { new List<Tok>() };
        for (int i = open + 1, d = 0; i < end; i++)
        {
            d += t[i].IsOp("(") ? 1 : t[i].IsOp(")") ? -1 : 0;
            if (d == 0 && t[i].IsOp(",")) items.Add(new List<Tok>());
            else items[items.Count - 1].Add(t[i]);
        }
        string idCol = null, idType = null, pkCol = null;
        int pkItem = -1, idItem = -1;
        for (int k = 0; k < items.Count; k++)
        {
            var it = items[k];
            if (it[0].Is("PRIMARY"))
            {
                var cols = it.Skip(3).TakeWhile(x => !x.IsOp(")")).ToList();
                if (cols.Count == 1)
                {
                    pkCol = cols[0].T;
                    pkItem = k;
                }
                continue;
            }
            bool ident;
            items[k] = Column(it, out ident, out bool pk);
            if (ident)
            {
                idCol = it[0].T;
                idType = it[1].T.ToLowerInvariant();
                idItem = k;
            }
            if (pk) pkCol = it[0].T;
        }
        // IDENTITY yields generated values only when its column is also the single-column primary
        // key; on any other column it is dropped, whereas SQL Server numbers any IDENTITY column.
        if (idCol != null && idCol.Equals(pkCol, StringComparison.OrdinalIgnoreCase))
        {
            // An IDENTITY key becomes SQLite's INTEGER PRIMARY KEY AUTOINCREMENT; __identity keeps its T-SQL type.
            var col = items[idItem];
            int p = col.FindIndex(x => x.Is("PRIMARY"));
            if (p >= 0) col.RemoveRange(p, 2);
            col[1] = new Tok(K.Word, "INTEGER");
            col.Add(new Tok(K.Raw, "PRIMARY KEY AUTOINCREMENT"));
            if (pkItem >= 0) items.RemoveAt(pkItem);
            if (!temp) c.Identity = new[] { name, idCol, idType };
        }
        return (temp ? "CREATE TEMP TABLE " : "CREATE TABLE ") + new Tok(K.Ident, name).Sql + " (" + string.Join(", ", items.Select(Join)) + ")";
    }

    /// <summary>One column definition: drops IDENTITY, gives text and GUID columns NOCASE and date columns DT.</summary>
    static List<Tok> Column(List<Tok> it, out bool ident, out bool pk)
    {
        ident = pk = false;
        string type = it.Count > 1 ? it[1].T.ToLowerInvariant() : "";
        bool text = TextTypes.Contains(type), date = type == "datetime", collate = it.Any(x => x.Is("COLLATE"));
        var r = new List<Tok>();
        for (int i = 0; i < it.Count; i++)
        {
            if (it[i].Is("IDENTITY"))
            {
                ident = true;
                // The seed and increment of IDENTITY(seed, increment) are discarded, so numbering
                // follows SQLite AUTOINCREMENT, whereas SQL Server starts at the seed and steps by
                // the increment.
                if (i + 1 < it.Count && it[i + 1].IsOp("(")) i = Close(it, i + 1);
                continue;
            }
            pk |= it[i].Is("PRIMARY");
            r.Add(it[i]);
            if (i == 1 && !collate && (text || date))
            {
                if (i + 1 < it.Count && it[i + 1].IsOp("("))
                {
                    int e = Close(it, i + 1);
                    r.AddRange(it.GetRange(i + 1, e - i));
                    i = e;
                }
                // SQLite NOCASE folds only ASCII letters, so letters such as é and É differ here,
                // unlike a case-insensitive SQL Server collation.
                r.Add(new Tok(K.Raw, date ? "COLLATE DT" : "COLLATE NOCASE"));
            }
        }
        return r;
    }
}
