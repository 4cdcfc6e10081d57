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
    static readonly Encoding Ansi = Encoding.Latin1;
    static readonly DateTime Base1900 = new(1900, 1, 1);

    static bool Fixed(byte t) => t is 0x1F or 0x30 or 0x32 or 0x34 or 0x38 or 0x7F or 0x3D or 0x3A or 0x3E or 0x3B or 0x3C or 0x7A;
    static bool ByteLen(byte t) => t is 0x24 or 0x26 or 0x68 or 0x6D or 0x6F or 0x6E or 0x6A or 0x6C or 0x28 or 0x29 or 0x2A or 0x2B;
    static bool UShortLen(byte t) => t is 0xA5 or 0xAD or 0xA7 or 0xAF or 0xE7 or 0xEF;
    public int Length => Size < 0 || !UShortLen(Tds) ? -1 : Tds is 0xE7 or 0xEF ? Size / 2 : Size;

    /// <summary>The nullable wire form for a declared SQL type (len: chars for text, bytes for binary, -1 max).</summary>
    public static WireType For(SqlType t, int len, byte precision = 18, byte scale = 0)
    {
        var w = new WireType { Type = t, Precision = precision, Scale = scale };
        (w.Tds, w.Size) = t switch
        {
            SqlType.UniqueIdentifier => ((byte)0x24, 16),
            SqlType.Int => ((byte)0x26, 4), SqlType.BigInt => ((byte)0x26, 8),
            SqlType.SmallInt => ((byte)0x26, 2), SqlType.TinyInt => ((byte)0x26, 1),
            SqlType.Bit => ((byte)0x68, 1), SqlType.DateTime => ((byte)0x6F, 8), SqlType.Date => ((byte)0x28, 3),
            SqlType.Decimal => ((byte)0x6A, 17), SqlType.Money => ((byte)0x6E, 8),
            SqlType.Float => ((byte)0x6D, 8), SqlType.Real => ((byte)0x6D, 4),
            SqlType.NChar when len > 0 && len <= 4000 => ((byte)0xEF, len * 2),
            SqlType.NVarChar or SqlType.NChar or SqlType.NText => ((byte)0xE7, len > 0 && len <= 4000 ? len * 2 : -1),
            SqlType.Char when len > 0 && len <= 8000 => ((byte)0xAF, len),
            SqlType.VarChar or SqlType.Char or SqlType.Text => ((byte)0xA7, len > 0 && len <= 8000 ? len : -1),
            SqlType.Binary when len > 0 && len <= 8000 => ((byte)0xAD, len),
            SqlType.Timestamp => ((byte)0xAD, 8),
            _ => ((byte)0xA5, len > 0 && len <= 8000 ? len : -1),
        };
        if (w.Type == SqlType.Decimal && (w.Precision == 0 || w.Precision > 38)) w.Precision = 18;
        return w;
    }

    public void WriteInfo(TdsWriter w)
    {
        w.Byte(Tds);
        if (Tds == 0x6A) { w.Byte(17); w.Byte(Precision); w.Byte(Scale); }
        else if (ByteLen(Tds) && Tds != 0x28) w.Byte((byte)Size);
        else if (UShortLen(Tds))
        {
            w.UShort(Size < 0 ? 0xFFFF : Size);
            if (Tds is 0xA7 or 0xAF or 0xE7 or 0xEF) w.Bytes(Collation);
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
            case SqlType.UniqueIdentifier:
                return (v is Guid g ? g : v is byte[] gb ? new Guid(gb) : Guid.Parse(Convert.ToString(v, ic))).ToByteArray();
            case SqlType.Int: return BitConverter.GetBytes(Convert.ToInt32(v, ic));
            case SqlType.BigInt: return BitConverter.GetBytes(Convert.ToInt64(v, ic));
            case SqlType.SmallInt: return BitConverter.GetBytes(Convert.ToInt16(v, ic));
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
            case SqlType.Date:
            {
                int days = (Convert.ToDateTime(v, ic).Date - DateTime.MinValue).Days;
                return new[] { (byte)days, (byte)(days >> 8), (byte)(days >> 16) };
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
            case SqlType.Money:
            {
                long m = (long)decimal.Round(Convert.ToDecimal(v, ic) * 10000m);
                var b = new byte[8];
                BinaryPrimitives.WriteInt32LittleEndian(b, (int)(m >> 32));
                BinaryPrimitives.WriteUInt32LittleEndian(b.AsSpan(4), (uint)m);
                return b;
            }
            case SqlType.NVarChar or SqlType.NChar or SqlType.NText:
                return Encoding.Unicode.GetBytes(Text(v));
            case SqlType.VarChar or SqlType.Char or SqlType.Text:
                return Ansi.GetBytes(Text(v));
            default:
                if (v is long l) { var b = new byte[8]; BinaryPrimitives.WriteInt64BigEndian(b, l); return b; }
                return v is byte[] bytes ? bytes : v is Guid bg ? bg.ToByteArray() : Encoding.Unicode.GetBytes(Text(v));
        }
    }

    static string Text(object v) => v switch
    {
        string s => s,
        Guid g => g.ToString().ToUpperInvariant(),
        bool b => b ? "1" : "0",
        _ => Convert.ToString(v, CultureInfo.InvariantCulture),
    };

    static decimal Pow10(int n) { decimal p = 1; while (n-- > 0) p *= 10; return p; }

    /// <summary>Reads a TYPE_INFO as SqlClient sends it in RPC parameters and bulk load metadata.</summary>
    public static WireType Read(TdsReader r, bool bulk)
    {
        var w = new WireType { Tds = r.Byte() };
        switch (w.Tds)
        {
            case 0x30: w.Size = 1; w.Type = SqlType.TinyInt; break;
            case 0x32: w.Size = 1; w.Type = SqlType.Bit; break;
            case 0x34: w.Size = 2; w.Type = SqlType.SmallInt; break;
            case 0x38: w.Size = 4; w.Type = SqlType.Int; break;
            case 0x7F: w.Size = 8; w.Type = SqlType.BigInt; break;
            case 0x3D: w.Size = 8; w.Type = SqlType.DateTime; break;
            case 0x3A: w.Size = 4; w.Type = SqlType.DateTime; break;
            case 0x3E: w.Size = 8; w.Type = SqlType.Float; break;
            case 0x3B: w.Size = 4; w.Type = SqlType.Real; break;
            case 0x3C: w.Size = 8; w.Type = SqlType.Money; break;
            case 0x7A: w.Size = 4; w.Type = SqlType.Money; break;
            case 0x1F: w.Size = 0; w.Type = SqlType.NVarChar; break;
            case 0x26:
                w.Size = r.Byte();
                w.Type = w.Size switch { 1 => SqlType.TinyInt, 2 => SqlType.SmallInt, 4 => SqlType.Int, _ => SqlType.BigInt };
                break;
            case 0x68: w.Size = r.Byte(); w.Type = SqlType.Bit; break;
            case 0x6D: w.Size = r.Byte(); w.Type = w.Size == 4 ? SqlType.Real : SqlType.Float; break;
            case 0x6F: w.Size = r.Byte(); w.Type = SqlType.DateTime; break;
            case 0x6E: w.Size = r.Byte(); w.Type = SqlType.Money; break;
            case 0x24: w.Size = r.Byte(); w.Type = SqlType.UniqueIdentifier; break;
            case 0x6A or 0x6C: w.Size = r.Byte(); w.Precision = r.Byte(); w.Scale = r.Byte(); w.Type = SqlType.Decimal; break;
            case 0x28: w.Size = 3; w.Type = SqlType.Date; break;
            case 0x29 or 0x2A or 0x2B: w.Scale = r.Byte(); w.Type = SqlType.DateTime; break;
            case 0xA5 or 0xAD or 0xA7 or 0xAF or 0xE7 or 0xEF:
                w.Size = r.UShort();
                if (w.Size == 0xFFFF) w.Size = -1;
                if (w.Tds is 0xA7 or 0xAF or 0xE7 or 0xEF) r.Pos += 5;
                w.Type = w.Tds switch
                {
                    0xA5 => SqlType.VarBinary, 0xAD => w.Size == 8 ? SqlType.Timestamp : SqlType.Binary,
                    0xA7 => SqlType.VarChar, 0xAF => SqlType.Char, 0xE7 => SqlType.NVarChar, _ => SqlType.NChar,
                };
                break;
            case 0x23 or 0x63 or 0x22:
                w.Size = r.Int();
                if (w.Tds != 0x22) r.Pos += 5;
                if (bulk) r.Chars(r.UShort());
                w.Type = w.Tds switch { 0x23 => SqlType.Text, 0x63 => SqlType.NText, _ => SqlType.Image };
                break;
            default: throw new NotSupportedException($"TDS type 0x{w.Tds:X2}");
        }
        return w;
    }

    /// <summary>Reads a value of this type; null for NULL.</summary>
    public object ReadValue(TdsReader r, bool bulk)
    {
        byte[] b;
        if (Fixed(Tds)) b = r.Bytes(Size);
        else if (ByteLen(Tds)) { int n = r.Byte(); if (n == 0) return null; b = r.Bytes(n); }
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
            if (bulk) { int p = r.Byte(); if (p == 0) return null; r.Pos += p + 8; }
            int n = r.Int();
            if (n == -1) return null;
            b = r.Bytes(n);
        }
        return Tds == 0x1F ? null : Decode(b);
    }

    object Decode(byte[] b)
    {
        switch (Tds)
        {
            case 0x24: return new Guid(b);
            case 0x26 or 0x30 or 0x34 or 0x38 or 0x7F:
                return b.Length switch
                {
                    1 => b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => (object)BitConverter.ToInt64(b),
                };
            case 0x32 or 0x68: return b[0] != 0;
            case 0x6D or 0x3E or 0x3B: return b.Length == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
            case 0x6F or 0x3D or 0x3A:
                return b.Length == 4
                    ? Base1900.AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
                    : Base1900.AddDays(BitConverter.ToInt32(b)).AddTicks((long)Math.Round(BitConverter.ToUInt32(b, 4) * (TimeSpan.TicksPerSecond / 300.0)));
            case 0x6E or 0x3C or 0x7A:
                return (b.Length == 4 ? BitConverter.ToInt32(b) : ((long)BitConverter.ToInt32(b) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
            case 0x6A or 0x6C:
            {
                var m = new byte[16];
                Array.Copy(b, 1, m, 0, Math.Min(16, b.Length - 1));
                return new decimal(BitConverter.ToInt32(m), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), b[0] == 0, Scale);
            }
            case 0x28: return DateTime.MinValue.AddDays(b[0] | b[1] << 8 | b[2] << 16);
            case 0x29 or 0x2A or 0x2B:
            {
                int tl = Tds == 0x29 ? b.Length : b.Length - (Tds == 0x2B ? 5 : 3);
                long t = 0;
                for (int i = tl - 1; i >= 0; i--) t = t << 8 | b[i];
                for (int i = Scale; i < 7; i++) t *= 10;
                var date = Tds == 0x29 ? DateTime.MinValue : DateTime.MinValue.AddDays(b[tl] | b[tl + 1] << 8 | b[tl + 2] << 16);
                return date.AddTicks(t);
            }
            case 0xE7 or 0xEF or 0x63: return Encoding.Unicode.GetString(b);
            case 0xA7 or 0xAF or 0x23: return Ansi.GetString(b);
            default: return b;
        }
    }
}
