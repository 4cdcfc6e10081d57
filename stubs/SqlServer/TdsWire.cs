// SQL Server stand-in: TDS byte reading and writing, type infos and values as SqlClient sends and reads them.
using System.Buffers.Binary;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>Reads a TDS message body.</summary>
sealed class TdsReader
{
    readonly byte[] data;
    public int Pos;
    public TdsReader(byte[] data, int pos = 0) { this.data = data; Pos = pos; }
    public bool End => Pos >= data.Length;
    public byte Peek => data[Pos];
    public byte Byte() => data[Pos++];
    public ushort UShort() { var v = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(Pos)); Pos += 2; return v; }
    public int Int() { var v = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(Pos)); Pos += 4; return v; }
    public ulong ULong() { var v = BinaryPrimitives.ReadUInt64LittleEndian(data.AsSpan(Pos)); Pos += 8; return v; }
    public byte[] Bytes(int n) { var v = data.AsSpan(Pos, n).ToArray(); Pos += n; return v; }
    public string Chars(int n) { var v = Encoding.Unicode.GetString(data, Pos, n * 2); Pos += n * 2; return v; }
    public string BVarChar() => Chars(Byte());
    public void SkipAllHeaders() => Pos += BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(Pos));
}

/// <summary>Builds a TDS response token stream.</summary>
sealed class TdsWriter
{
    readonly MemoryStream ms = new();
    public int Length => (int)ms.Length;
    public byte[] ToArray() => ms.ToArray();
    public void Byte(byte b) => ms.WriteByte(b);
    public void Bytes(ReadOnlySpan<byte> b) => ms.Write(b);
    public void UShort(int v) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(b, (ushort)v); ms.Write(b); }
    public void Int(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, v); ms.Write(b); }
    public void Long(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, v); ms.Write(b); }
    public void BVarChar(string s) { s ??= ""; Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { s ??= ""; UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void PatchUShort(int pos, int v) { var p = ms.Position; ms.Position = pos; UShort(v); ms.Position = p; }

    /// <summary>Writes a token whose body starts with its ushort length.</summary>
    public void Sized(byte token, Action body) { Byte(token); int at = Length; UShort(0); body(); PatchUShort(at, Length - at - 2); }
}

/// <summary>A type as it crosses the wire: the TDS type byte and its length (bytes; -1 for max/PLP).</summary>
sealed class WireType
{
    public byte Tds;
    public int Size;
    public byte Precision = 18, Scale;
    public SqlType Type;

    // SQL_Latin1_General_CP1_CI_AS
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    /// <summary>
    /// Varchar text is converted as Latin-1, while SQL Server uses code page 1252 for this
    /// collation, so bytes 0x80 to 0x9F map to different characters.
    /// </summary>
    static readonly Encoding Ansi = Encoding.Latin1;
    static readonly DateTime Base1900 = new(1900, 1, 1);

    static bool ByteLen(byte t) => t is 0x24 or 0x26 or 0x68 or 0x6D or 0x6F or 0x6A or 0x6C;
    static bool UShortLen(byte t) => t is 0xA5 or 0xAD or 0xA7 or 0xE7;
    public int Length => Size < 0 || !UShortLen(Tds) ? -1 : Tds == 0xE7 ? Size / 2 : Size;

    /// <summary>The nullable wire form for a declared SQL type (len: chars for text, bytes for binary, -1 max).</summary>
    public static WireType For(SqlType t, int len, byte precision = 18, byte scale = 0)
    {
        var w = new WireType { Type = t, Precision = precision, Scale = scale };
        (w.Tds, w.Size) = t switch
        {
            SqlType.UniqueIdentifier => ((byte)0x24, 16),
            SqlType.Int => ((byte)0x26, 4), SqlType.BigInt => ((byte)0x26, 8), SqlType.TinyInt => ((byte)0x26, 1),
            SqlType.Bit => ((byte)0x68, 1), SqlType.DateTime => ((byte)0x6F, 8),
            SqlType.Decimal => ((byte)0x6A, 17),
            SqlType.Float => ((byte)0x6D, 8), SqlType.Real => ((byte)0x6D, 4),
            SqlType.NVarChar => ((byte)0xE7, len > 0 && len <= 4000 ? len * 2 : -1),
            SqlType.VarChar => ((byte)0xA7, len > 0 && len <= 8000 ? len : -1),
            SqlType.Binary => ((byte)0xAD, len),
            SqlType.Timestamp => ((byte)0xAD, 8),
            _ => ((byte)0xA5, len > 0 && len <= 8000 ? len : -1),
        };
        if (w.Type == SqlType.Decimal && (w.Precision == 0 || w.Precision > 38)) w.Precision = 18;
        return w;
    }

    public void WriteInfo(TdsWriter w)
    {
        w.Byte(Tds);
        // Decimal type info always states length 17 whatever the precision, whereas SQL Server
        // sends 5, 9, 13 or 17 depending on precision.
        if (Tds == 0x6A) { w.Byte(17); w.Byte(Precision); w.Byte(Scale); }
        else if (ByteLen(Tds)) w.Byte((byte)Size);
        else
        {
            w.UShort(Size < 0 ? 0xFFFF : Size);
            // Every text column gets this same collation, unlike SQL Server, which sends each
            // column's own.
            if (Tds is 0xA7 or 0xE7) w.Bytes(Collation);
        }
    }

    public void WriteValue(TdsWriter w, object v)
    {
        if (v is null or DBNull)
        {
            if (Size < 0) w.Long(-1);
            else if (UShortLen(Tds)) w.UShort(0xFFFF);
            else w.Byte(0);
            return;
        }
        var b = Encode(v);
        if (Size < 0)
        {
            w.Long(b.Length);
            if (b.Length > 0) { w.Int(b.Length); w.Bytes(b); }
            w.Int(0);
        }
        else if (UShortLen(Tds)) { w.UShort(b.Length); w.Bytes(b); }
        else { w.Byte((byte)b.Length); w.Bytes(b); }
    }

    byte[] Encode(object v)
    {
        var ic = CultureInfo.InvariantCulture;
        switch (Type)
        {
            case SqlType.UniqueIdentifier: return ((Guid)v).ToByteArray();
            case SqlType.Int: return BitConverter.GetBytes(Convert.ToInt32(v, ic));
            case SqlType.BigInt: return BitConverter.GetBytes(Convert.ToInt64(v, ic));
            case SqlType.TinyInt: return new[] { Convert.ToByte(v, ic) };
            case SqlType.Bit: return new[] { (byte)(Convert.ToBoolean(v, ic) ? 1 : 0) };
            case SqlType.Float: return BitConverter.GetBytes(Convert.ToDouble(v, ic));
            case SqlType.Real: return BitConverter.GetBytes(Convert.ToSingle(v, ic));
            case SqlType.DateTime:
            {
                var d = Convert.ToDateTime(v, ic);
                int days = (d.Date - Base1900).Days;
                long t300 = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                if (t300 >= 300L * 86400) { days++; t300 = 0; }
                var b = new byte[8];
                BinaryPrimitives.WriteInt32LittleEndian(b, days);
                BinaryPrimitives.WriteUInt32LittleEndian(b.AsSpan(4), (uint)t300);
                return b;
            }
            case SqlType.Decimal:
            {
                var d = Convert.ToDecimal(v, ic);
                var m = (BigInteger)decimal.Round(Math.Abs(d) * Pow10(Scale));
                var b = new byte[17];
                b[0] = (byte)(d < 0 ? 0 : 1);
                m.TryWriteBytes(b.AsSpan(1), out _, isUnsigned: true);
                return b;
            }
            case SqlType.NVarChar: return Encoding.Unicode.GetBytes(Convert.ToString(v, ic));
            case SqlType.VarChar: return Ansi.GetBytes(Convert.ToString(v, ic));
            default: return (byte[])v;
        }
    }

    static decimal Pow10(int n) { decimal p = 1; while (n-- > 0) p *= 10; return p; }

    /// <summary>Reads a TYPE_INFO as SqlClient sends it in RPC parameters and bulk load metadata.</summary>
    public static WireType Read(TdsReader r)
    {
        var w = new WireType { Tds = r.Byte() };
        switch (w.Tds)
        {
            case 0x26:
                w.Size = r.Byte();
                w.Type = w.Size switch { 1 => SqlType.TinyInt, 4 => SqlType.Int, _ => SqlType.BigInt };
                break;
            case 0x68: w.Size = r.Byte(); w.Type = SqlType.Bit; break;
            case 0x6D: w.Size = r.Byte(); w.Type = w.Size == 4 ? SqlType.Real : SqlType.Float; break;
            case 0x6F: w.Size = r.Byte(); w.Type = SqlType.DateTime; break;
            case 0x24: w.Size = r.Byte(); w.Type = SqlType.UniqueIdentifier; break;
            case 0x6A or 0x6C: w.Size = r.Byte(); w.Precision = r.Byte(); w.Scale = r.Byte(); w.Type = SqlType.Decimal; break;
            case 0xA5 or 0xAD or 0xA7 or 0xE7:
                w.Size = r.UShort();
                if (w.Size == 0xFFFF) w.Size = -1;
                if (w.Tds is 0xA7 or 0xE7) r.Pos += 5;
                w.Type = w.Tds switch
                {
                    0xA5 => SqlType.VarBinary, 0xAD => w.Size == 8 ? SqlType.Timestamp : SqlType.Binary,
                    0xA7 => SqlType.VarChar, _ => SqlType.NVarChar,
                };
                break;
            case 0x22: w.Size = r.Int(); w.Type = SqlType.VarBinary; break;
            // Other types, such as date, datetime2, money or xml, are rejected here, though SQL
            // Server accepts them.
            default: throw new NotSupportedException($"TDS type 0x{w.Tds:X2}");
        }
        return w;
    }

    /// <summary>Reads a value of this type; null for NULL.</summary>
    public object ReadValue(TdsReader r)
    {
        byte[] b;
        if (ByteLen(Tds)) { int n = r.Byte(); if (n == 0) return null; b = r.Bytes(n); }
        else if (Size < 0 && UShortLen(Tds))
        {
            if (r.ULong() == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            for (int n; (n = r.Int()) != 0;) ms.Write(r.Bytes(n));
            b = ms.ToArray();
        }
        else if (UShortLen(Tds)) { int n = r.UShort(); if (n == 0xFFFF) return null; b = r.Bytes(n); }
        else
        {
            int n = r.Int();
            if (n == -1) return null;
            b = r.Bytes(n);
        }
        return Decode(b);
    }

    object Decode(byte[] b)
    {
        switch (Tds)
        {
            case 0x24: return new Guid(b);
            case 0x26: return b.Length switch { 1 => b[0], 4 => BitConverter.ToInt32(b), _ => (object)BitConverter.ToInt64(b) };
            case 0x68: return b[0] != 0;
            case 0x6D: return b.Length == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
            case 0x6F: return Base1900.AddDays(BitConverter.ToInt32(b)).AddTicks((long)Math.Round(BitConverter.ToUInt32(b, 4) * (TimeSpan.TicksPerSecond / 300.0)));
            case 0x6A or 0x6C:
            {
                var m = new byte[16];
                Array.Copy(b, 1, m, 0, Math.Min(16, b.Length - 1));
                return new decimal(BitConverter.ToInt32(m), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), b[0] == 0, Scale);
            }
            case 0xE7: return Encoding.Unicode.GetString(b);
            case 0xA7: return Ansi.GetString(b);
            default: return b;
        }
    }
}
