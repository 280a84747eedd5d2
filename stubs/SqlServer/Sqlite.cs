// Stand-in for SQL Server: the few SQLite C calls the TDS stand-in runs its statements with.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace SqlServer;

public class SqlFault : Exception
{
    public int Number;
    public byte Class;

    public SqlFault(string message, int number = 50000, byte cls = 16) : base(message)
    {
        Number = number;
        Class = cls;
    }
}

/// <summary>One open SQLite database file (libsqlite3, the library Mono.Data.Sqlite wraps).</summary>
public sealed class Sqlite : IDisposable
{
    const string L = "sqlite3";
    const UnmanagedType W = UnmanagedType.LPWStr;
    delegate int Cmp(IntPtr arg, int n1, IntPtr s1, int n2, IntPtr s2);
    static readonly Cmp DateCmp = CompareDates;

    [DllImport(L)] static extern int sqlite3_open_v2(string file, out IntPtr db, int flags, IntPtr vfs);
    [DllImport(L)] static extern int sqlite3_close_v2(IntPtr db);
    [DllImport(L)] static extern int sqlite3_busy_timeout(IntPtr db, int ms);
    [DllImport(L)] static extern int sqlite3_create_collation16(IntPtr db, [MarshalAs(W)] string name, int rep, IntPtr arg, Cmp cmp);
    [DllImport(L)] static extern void sqlite3_interrupt(IntPtr db);
    [DllImport(L)] static extern int sqlite3_changes(IntPtr db);
    [DllImport(L)] static extern IntPtr sqlite3_errmsg16(IntPtr db);
    [DllImport(L)] static extern int sqlite3_prepare16_v2(IntPtr db, [MarshalAs(W)] string sql, int n, out IntPtr stmt, IntPtr tail);
    [DllImport(L)] static extern int sqlite3_step(IntPtr stmt);
    [DllImport(L)] public static extern int sqlite3_finalize(IntPtr stmt);
    [DllImport(L)] public static extern int sqlite3_column_count(IntPtr stmt);
    [DllImport(L)] static extern IntPtr sqlite3_column_name16(IntPtr stmt, int i);
    [DllImport(L)] static extern IntPtr sqlite3_column_decltype16(IntPtr stmt, int i);
    [DllImport(L)] static extern IntPtr sqlite3_column_table_name16(IntPtr stmt, int i);
    [DllImport(L)] static extern IntPtr sqlite3_column_origin_name16(IntPtr stmt, int i);
    [DllImport(L)] static extern int sqlite3_column_type(IntPtr stmt, int i);
    [DllImport(L)] static extern long sqlite3_column_int64(IntPtr stmt, int i);
    [DllImport(L)] static extern double sqlite3_column_double(IntPtr stmt, int i);
    [DllImport(L)] static extern IntPtr sqlite3_column_text16(IntPtr stmt, int i);
    [DllImport(L)] static extern int sqlite3_column_bytes16(IntPtr stmt, int i);
    [DllImport(L)] public static extern int sqlite3_bind_parameter_count(IntPtr stmt);
    [DllImport(L)] static extern IntPtr sqlite3_bind_parameter_name(IntPtr stmt, int i);
    [DllImport(L)] static extern int sqlite3_bind_int64(IntPtr stmt, int i, long v);
    [DllImport(L)] static extern int sqlite3_bind_double(IntPtr stmt, int i, double v);
    [DllImport(L)] static extern int sqlite3_bind_null(IntPtr stmt, int i);
    [DllImport(L)] static extern int sqlite3_bind_text16(IntPtr stmt, int i, [MarshalAs(W)] string v, int n, IntPtr free);
    [DllImport(L)] static extern int sqlite3_table_column_metadata(IntPtr db, string dbName, string table, string column,
        out IntPtr type, out IntPtr coll, out int notNull, out int pk, out int autoinc);

    IntPtr db;
    public readonly string Name;

    public Sqlite(string path, string name)
    {
        Name = name;
        // Flags 6 open the file read-write and create it when missing, so an absent path becomes a
        // new empty database, whereas SQL Server refuses to open a database that does not exist.
        if (sqlite3_open_v2(path, out db, 6, IntPtr.Zero) != 0) throw new SqlFault("Cannot open database file " + path);
        sqlite3_busy_timeout(db, 30000);
        sqlite3_create_collation16(db, "DT", 4, IntPtr.Zero, DateCmp);
        // With synchronous off, SQLite does not wait for writes to reach disk before a commit
        // returns, unlike SQL Server, which hardens its log on commit.
        Exec("PRAGMA synchronous=OFF");
        Exec("CREATE TABLE IF NOT EXISTS __extended_properties (class int, class_desc nvarchar(60), major_id int, minor_id int, name nvarchar(128) COLLATE NOCASE, value)");
        Exec("CREATE TABLE IF NOT EXISTS __identity (tbl nvarchar(128) COLLATE NOCASE, col nvarchar(128) COLLATE NOCASE, type nvarchar(30))");
    }

    public void Dispose()
    {
        if (db != IntPtr.Zero) sqlite3_close_v2(db);
        db = IntPtr.Zero;
    }

    public void Interrupt()
    {
        if (db != IntPtr.Zero) sqlite3_interrupt(db);
    }

    /// <summary>Collation DT of datetime columns: compares as dates whatever text form a date was written in, as SQL Server converts text to datetime.</summary>
    static int CompareDates(IntPtr arg, int n1, IntPtr s1, int n2, IntPtr s2)
    {
        string a = Marshal.PtrToStringUni(s1, n1 / 2), b = Marshal.PtrToStringUni(s2, n2 / 2);
        DateTime x, y;
        // A value that does not parse as a date falls back to a case-insensitive text comparison
        // here, whereas SQL Server fails with a conversion error.
        return ParseDate(a, out x) && ParseDate(b, out y) ? x.CompareTo(y) : string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
    }

    public static bool ParseDate(string s, out DateTime d) =>
        DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) || DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d);

    public int Changes => sqlite3_changes(db);

    public IntPtr Prepare(string sql)
    {
        IntPtr stmt;
        // Every SQLite error becomes number 50000 with class 16 in this stub, whereas SQL Server
        // raises a distinct number for each kind of error.
        if (sqlite3_prepare16_v2(db, sql, -1, out stmt, IntPtr.Zero) != 0) throw new SqlFault(Marshal.PtrToStringUni(sqlite3_errmsg16(db)));
        return stmt;
    }

    public bool Step(IntPtr stmt)
    {
        int rc = sqlite3_step(stmt);
        if (rc == 100 || rc == 101) return rc == 100;
        throw new SqlFault(Marshal.PtrToStringUni(sqlite3_errmsg16(db)));
    }

    public List<object[]> Query(string sql, params object[] args)
    {
        var rows = new List<object[]>();
        IntPtr stmt = Prepare(sql);
        try
        {
            for (int i = 0; i < args.Length; i++) Bind(stmt, i + 1, args[i]);
            while (Step(stmt))
            {
                var row = new object[sqlite3_column_count(stmt)];
                for (int i = 0; i < row.Length; i++) row[i] = Value(stmt, i);
                rows.Add(row);
            }
        }
        finally
        {
            sqlite3_finalize(stmt);
        }
        return rows;
    }

    public void Exec(string sql, params object[] args) => Query(sql, args);

    static string Str(IntPtr p) => Marshal.PtrToStringUni(p);
    public static string ParamName(IntPtr stmt, int i) => Marshal.PtrToStringAnsi(sqlite3_bind_parameter_name(stmt, i));
    public static string ColName(IntPtr stmt, int i) => Str(sqlite3_column_name16(stmt, i));
    public static string ColDecl(IntPtr stmt, int i) => Str(sqlite3_column_decltype16(stmt, i));
    public static string ColTable(IntPtr stmt, int i) => Str(sqlite3_column_table_name16(stmt, i));
    public static string ColOrigin(IntPtr stmt, int i) => Str(sqlite3_column_origin_name16(stmt, i));

    public bool ColumnInfo(string table, string column, out bool notNull, out bool pk, out bool autoinc)
    {
        IntPtr t, c;
        int nn, p, a;
        bool ok = sqlite3_table_column_metadata(db, null, table, column, out t, out c, out nn, out p, out a) == 0;
        notNull = ok && nn != 0;
        pk = ok && p != 0;
        autoinc = ok && a != 0;
        return ok;
    }

    public static object Value(IntPtr stmt, int i)
    {
        switch (sqlite3_column_type(stmt, i))
        {
            case 1: return sqlite3_column_int64(stmt, i);
            case 2: return sqlite3_column_double(stmt, i);
            case 3: return Marshal.PtrToStringUni(sqlite3_column_text16(stmt, i), sqlite3_column_bytes16(stmt, i) / 2);
            // A BLOB value comes back as null in this stub, whereas SQL Server returns its bytes.
            default: return null;
        }
    }

    public static void Bind(IntPtr stmt, int i, object v)
    {
        if (v == null || v is DBNull) sqlite3_bind_null(stmt, i);
        else if (v is long || v is int || v is short || v is byte || v is bool) sqlite3_bind_int64(stmt, i, Convert.ToInt64(v));
        else if (v is double || v is float || v is decimal) sqlite3_bind_double(stmt, i, Convert.ToDouble(v));
        else
        {
            string s = Tsql.Text(v);
            sqlite3_bind_text16(stmt, i, s, s.Length * 2, new IntPtr(-1));
        }
    }
}
