// Stand-in for SQL Server: TDS 7.4 packets, tokens and data types as the stand-in reads and writes them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServer;

public enum Ty { Int4, Int8, Float, DateTime, Guid, NVarChar }

/// <summary>A result column: name, TDS type, origin; turns SQLite values into the type's CLR values.</summary>
public class Col
{
    public string Name, Table, Origin;
    public Ty Type;
    public int Len = -1;
    public bool Nullable = true, Key, Identity;

    /// <summary>The type from the declared SQLite type, or for expressions from the values; converts the values.</summary>
    public void Resolve(string decl, List<object[]> rows, int i)
    {
        var vals = rows.Select(r => r[i]).Where(v => v != null).ToList();
        string d = (decl ?? "").ToLowerInvariant(), b = d.Split('(')[0].Trim();
        int len;
        switch (b)
        {
            case "int": case "integer": Type = Ty.Int4; break;
            case "bigint": Type = Ty.Int8; break;
            case "float": Type = Ty.Float; break;
            case "datetime": Type = Ty.DateTime; break;
            case "uniqueidentifier": Type = Ty.Guid; break;
            case "":
                if (vals.All(v => v is long)) Type = vals.All(v => (long)v == (int)(long)v) ? Ty.Int4 : Ty.Int8;
                else if (vals.All(v => v is long || v is double)) Type = Ty.Float;
                else if (vals.All(v => v is string x && Regex.IsMatch(x, @"^\d{4}-\d\d-\d\d( \d\d:\d\d:\d\d(\.\d+)?)?$"))) Type = Ty.DateTime;
                else Type = Ty.NVarChar;
                Len = 4000;
                break;
            // Every declared type other than the five above, such as bit, decimal or varchar, is
            // reported as nvarchar, whereas SQL Server reports the column's own type.
            default:
                Type = Ty.NVarChar;
                Len = d.Contains("(") && int.TryParse(d.Split('(', ')')[1], out len) && len <= 4000 ? len : -1;
                break;
        }
        foreach (var r in rows)
        {
            if (r[i] != null) r[i] = Convert(r[i]);
        }
        // SQLite keeps text longer than a declared nvarchar(n), so such a result is sent as
        // nvarchar(max), whereas SQL Server rejects longer values when they are stored.
        if (Type == Ty.NVarChar && rows.Any(r => r[i] != null && ((string)r[i]).Length > Len)) Len = -1;
    }

    object Convert(object v)
    {
        var inv = CultureInfo.InvariantCulture;
        DateTime dt;
        try
        {
            switch (Type)
            {
                case Ty.Int4: case Ty.Int8: return v is long ? v : v is double f ? (long)f : long.Parse((string)v, inv);
                case Ty.Float: return System.Convert.ToDouble(v, inv);
                case Ty.DateTime: return Sqlite.ParseDate((string)v, out dt) ? (object)dt : throw new FormatException();
                case Ty.Guid: return Guid.Parse((string)v);
                default: return v is double f2 ? f2.ToString("R", inv) : Tsql.Text(v);
            }
        }
        catch (Exception)
        {
            throw new SqlFault("Conversion failed when converting the value '" + Tsql.Text(v) + "' of column '" + Name + "' to " + Type.ToString().ToLowerInvariant() + ".", 245);
        }
    }
}

public class TdsIn
{
    readonly byte[] b;
    public int P;
    static readonly DateTime Day = new DateTime(1900, 1, 1);

    public TdsIn(byte[] data) => b = data;

    public bool More => P < b.Length;
    public byte Peek => b[P];
    public byte U8() => b[P++];
    public int U16() => U8() | U8() << 8;
    public int I32() => U16() | U16() << 16;
    public byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(b, P, r, 0, n); P += n; return r; }
    public string Str(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    public string BStr() => Str(U8());
    public string Rest() => Str((b.Length - P) / 2);
    public string At(int field) => Encoding.Unicode.GetString(b, BitConverter.ToUInt16(b, field), BitConverter.ToUInt16(b, field + 2) * 2);

    public object Value()
    {
        byte t = U8();
        switch (t)
        {
            // Only these fixed-length nullable types and nvarchar (0xE7) are read as parameters,
            // and all others are rejected below, whereas SQL Server accepts many more parameter
            // types.
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24:
                {
                    U8();
                    int n = U8();
                    if (n == 0) return null;
                    byte[] v = Bytes(n);
                    if (t == 0x24) return new Guid(v);
                    if (t == 0x6D) return n == 4 ? BitConverter.ToSingle(v, 0) : BitConverter.ToDouble(v, 0);
                    if (t == 0x6F) return Day.AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v, 4) * 10 / 3.0));
                    return n == 1 ? v[0] : n == 2 ? BitConverter.ToInt16(v, 0) : n == 4 ? BitConverter.ToInt32(v, 0) : BitConverter.ToInt64(v, 0);
                }
            case 0xE7:
                {
                    int max = U16();
                    Bytes(5);
                    byte[] d;
                    if (max < 0xFFFF)
                    {
                        int n = U16();
                        d = n == 0xFFFF ? null : Bytes(n);
                    }
                    else if (BitConverter.ToInt64(Bytes(8), 0) == -1) d = null;
                    else
                    {
                        var ms = new MemoryStream();
                        for (int n = I32(); n > 0; n = I32()) ms.Write(Bytes(n), 0, n);
                        d = ms.ToArray();
                    }
                    return d == null ? null : Encoding.Unicode.GetString(d);
                }
            default: throw new SqlFault("Parameter type 0x" + t.ToString("X2") + " is not supported by this server.");
        }
    }
}

public class TdsOut
{
    public MemoryStream M = new MemoryStream();
    int lastDone = -1;
    /// <summary>
    /// Every nvarchar column is sent with this one fixed collation whatever its SQLite collation,
    /// whereas SQL Server sends each column's own collation.
    /// </summary>
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static readonly byte[] FixedType = { 0x38, 0x7F, 0x3E, 0x3D }, NullType = { 0x26, 0x26, 0x6D, 0x6F, 0x24 }, Size = { 4, 8, 8, 8, 16 };

    public bool HasDone => lastDone >= 0;
    public void U8(int v) => M.WriteByte((byte)v);
    public void U16(int v) { U8(v); U8(v >> 8); }
    public void I32(int v) => Raw(BitConverter.GetBytes(v));
    public void I64(long v) => Raw(BitConverter.GetBytes(v));
    public void Raw(byte[] b) => M.Write(b, 0, b.Length);
    public void BStr(string s) { U8(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
    public void UStr(string s) { U16(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }

    public void Token(byte token, Action body)
    {
        U8(token);
        long at = M.Position;
        U16(0);
        body();
        long end = M.Position;
        M.Position = at;
        U16((int)(end - at - 2));
        M.Position = end;
    }

    /// <summary>DONE, DONEPROC or DONEINPROC; all carry MORE until Send clears it on the last one.</summary>
    public void Done(byte token, int status, int cmd, long count)
    {
        U8(token);
        lastDone = (int)M.Position;
        U16(status | 1);
        U16(cmd);
        I64(count);
    }

    public void Error(SqlFault e) => Token(0xAA, () =>
    {
        I32(e.Number);
        U8(1);
        U8(e.Class);
        UStr(e.Message);
        // The server name is always localhost, the procedure name empty and the line number 1,
        // whereas SQL Server sends its own name, the procedure and the failing line of the batch.
        BStr("localhost");
        BStr("");
        I32(1);
    });

    public void Env(int type, string now, string old) => Token(0xE3, () =>
    {
        U8(type);
        BStr(now);
        BStr(old);
    });

    /// <summary>A NOT NULL column of a fixed-size type goes as that fixed type, without length bytes (so the client reads it).</summary>
    static bool Fixed(Col c) => !c.Nullable && (int)c.Type < FixedType.Length;

    public void ColMetadata(List<Col> cols)
    {
        U8(0x81);
        U16(cols.Count);
        foreach (Col c in cols)
        {
            I32(0);
            U16((c.Nullable ? 1 : 0) | 8 | (c.Identity ? 0x10 : 0));
            int t = (int)c.Type;
            if (Fixed(c)) U8(FixedType[t]);
            else if (c.Type == Ty.NVarChar)
            {
                U8(0xE7);
                U16(c.Len < 0 ? 0xFFFF : c.Len * 2);
                Raw(Collation);
            }
            else
            {
                U8(NullType[t]);
                U8(Size[t]);
            }
            BStr(c.Name);
        }
    }

    /// <summary>Browse mode: TABNAME and COLINFO with base tables, base names and key flags.</summary>
    public void Browse(List<Col> cols)
    {
        var tables = cols.Where(c => c.Table != null).Select(c => c.Table).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        Token(0xA4, () => tables.ForEach(t => { U8(1); UStr(t); }));
        Token(0xA5, () =>
        {
            for (int i = 0; i < cols.Count; i++)
            {
                Col c = cols[i];
                bool diff = c.Origin != null && c.Origin != c.Name;
                U8(i + 1);
                U8(tables.FindIndex(t => t.Equals(c.Table, StringComparison.OrdinalIgnoreCase)) + 1);
                U8((c.Table == null ? 4 : 0) | (c.Key ? 8 : 0) | (diff ? 0x20 : 0));
                if (diff) BStr(c.Origin);
            }
        });
    }

    public void Row(List<Col> cols, object[] row)
    {
        U8(0xD1);
        for (int i = 0; i < cols.Count; i++) Value(cols[i], row[i]);
    }

    void Value(Col c, object v)
    {
        int t = (int)c.Type;
        if (t < Size.Length)
        {
            if (v == null)
            {
                U8(0);
                return;
            }
            if (!Fixed(c)) U8(Size[t]);
            switch (c.Type)
            {
                case Ty.Float: I64(BitConverter.DoubleToInt64Bits((double)v)); break;
                case Ty.Guid: Raw(((Guid)v).ToByteArray()); break;
                case Ty.DateTime:
                    var d = (DateTime)v;
                    I32((int)(d.Date - new DateTime(1900, 1, 1)).TotalDays);
                    I32((int)Math.Round((d - d.Date).Ticks * 300.0 / TimeSpan.TicksPerSecond));
                    break;
                default: M.Write(BitConverter.GetBytes((long)v), 0, Size[t]); break;
            }
            return;
        }
        byte[] b = v == null ? null : Encoding.Unicode.GetBytes((string)v);
        if (c.Len >= 0)
        {
            U16(b == null ? 0xFFFF : b.Length);
        }
        else
        {
            // PLP: total length, one chunk, terminator.
            I64(b == null ? -1 : b.Length);
            if (b == null) return;
            if (b.Length > 0) I32(b.Length);
        }
        if (b != null) Raw(b);
        if (c.Len < 0) I32(0);
    }

    /// <summary>Sends the message in packets of the negotiated size; the last DONE loses its MORE bit.</summary>
    public void Send(Stream s, int packetSize, int spid)
    {
        byte[] data = M.ToArray();
        if (lastDone >= 0) data[lastDone] &= 0xFE;
        int max = packetSize - 8, id = 1;
        for (int off = 0; ; off += max)
        {
            int n = Math.Min(max, data.Length - off);
            bool last = off + n >= data.Length;
            s.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), (byte)(spid >> 8), (byte)spid, (byte)id++, 0 }, 0, 8);
            s.Write(data, off, n);
            if (last) break;
        }
        s.Flush();
        M = new MemoryStream();
        lastDone = -1;
    }
}
