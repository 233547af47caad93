// Part of a stand-in for Microsoft SQL Server, for this project's runs and tests.
using System;
using System.Globalization;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>A column or parameter type as TDS describes it (TYPE_INFO), with its values.</summary>
    sealed class SqlType
    {
        public const byte IntN = 0x26, BitN = 0x68, FltN = 0x6D, DecN = 0x6A, NumN = 0x6C;
        public const byte BigChar = 0xAF, BigVarChar = 0xA7, NChar = 0xEF, NVarChar = 0xE7, BigBinary = 0xAD, BigVarBinary = 0xA5;

        /// <summary>SQL_Latin1_General_CP1_CI_AS: LCID 0x409, case/kana/width insensitive, sort id 52.</summary>
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        public const string CollationName = "SQL_Latin1_General_CP1_CI_AS";
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public byte Tds;
        public int Len;          // bytes of the value (maximum for strings)
        public byte Prec, Scale;
        public bool Fixed, Plp;
        public bool WideDecimal;       // bulk load: the client sends 16 magnitude bytes whatever the length says
        public bool Nullable = true;
        public string Name = "";       // lower-case name as INFORMATION_SCHEMA gives it
        public int Chars;              // declared length of string types

        public static Encoding Ansi => Encoding.GetEncoding(1252);

        private static SqlType Int(int len, string name) => new SqlType { Tds = IntN, Len = len, Name = name };

        private static SqlType Str(byte tds, string name, int chars)
        {
            bool wide = tds == NChar || tds == NVarChar;
            return new SqlType { Tds = tds, Name = name, Chars = chars, Len = wide ? chars * 2 : chars };
        }

        public static SqlType Decimal(int prec, int scale) =>
            new SqlType { Tds = DecN, Len = DecLen(prec), Prec = (byte)prec, Scale = (byte)scale, Name = "decimal" };

        public static SqlType NVarCharOf(int chars) => Str(NVarChar, "nvarchar", chars);

        public static SqlType Binary(int len) => new SqlType { Tds = BigBinary, Len = len, Name = "binary" };

        /// <summary>The type of a column declared as decl (as the schema keeps it), or null when unknown.</summary>
        public static SqlType FromDecl(string decl)
        {
            if (decl == null) return null;
            var m = Regex.Match(decl, @"^\s*(\w+)\s*(?:\(\s*(\d+)\s*(?:,\s*(\d+)\s*)?\))?");
            int a = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : -1;
            int b = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : -1;
            switch (m.Groups[1].Value.ToUpperInvariant())
            {
                case "CHAR": return Str(BigChar, "char", Math.Max(a, 1));
                case "VARCHAR": return Str(BigVarChar, "varchar", Math.Max(a, 1));
                case "NCHAR": return Str(NChar, "nchar", Math.Max(a, 1));
                case "NVARCHAR": return Str(NVarChar, "nvarchar", Math.Max(a, 1));
                case "TINYINT": return Int(1, "tinyint");
                case "SMALLINT": return Int(2, "smallint");
                case "INT": case "INTEGER": return Int(4, "int");
                case "BIGINT": return Int(8, "bigint");
                case "DECIMAL": case "NUMERIC": case "DECIMAL_TEXT": return Decimal(a < 0 ? 18 : a, Math.Max(b, 0));
                // REAL and FLOAT of any size become an 8-byte float here, whereas SQL Server keeps
                // REAL, and FLOAT(n) with n up to 24, as a 4-byte real.
                case "FLOAT": case "REAL": return new SqlType { Tds = FltN, Len = 8, Name = "float" };
                default: return null;
            }
        }

        /// <summary>The type of a computed column, from its first value.</summary>
        public static SqlType Infer(object v)
        {
            // The type is taken from the first value's runtime type, and a null or any other value
            // gives int, whereas SQL Server derives a computed column's type from its expression.
            switch (v)
            {
                case long l: return l >= int.MinValue && l <= int.MaxValue ? Int(4, "int") : Int(8, "bigint");
                case double _: return new SqlType { Tds = FltN, Len = 8, Name = "float" };
                case string _: return NVarCharOf(4000);
                case byte[] _: return new SqlType { Tds = BigVarBinary, Len = 8000, Name = "varbinary" };
                default: return Int(4, "int");
            }
        }

        public bool IsString => Tds == BigChar || Tds == BigVarChar || Tds == NChar || Tds == NVarChar;

        /// <summary>Precision as INFORMATION_SCHEMA.COLUMNS gives it; null for strings.</summary>
        public int? NumericPrecision => Tds == IntN ? (Len == 1 ? 3 : Len == 2 ? 5 : Len == 4 ? 10 : 19) : Tds == DecN ? Prec : Tds == FltN ? 53 : (int?)null;

        public int? NumericScale => Tds == IntN ? 0 : Tds == DecN ? Scale : (int?)null;

        private static int DecLen(int prec) => prec <= 9 ? 5 : prec <= 19 ? 9 : prec <= 28 ? 13 : 17;

        /// <summary>NOT NULL numbers go as the fixed-length types, as the server sends them.</summary>
        private bool FixedOut => !Nullable && (Tds == IntN || Tds == FltN);

        public void WriteInfo(Tds w)
        {
            if (FixedOut)
            {
                w.Byte(Tds == FltN ? 0x3E : Len == 1 ? 0x30 : Len == 2 ? 0x34 : Len == 4 ? 0x38 : 0x7F);
                return;
            }
            w.Byte(Tds);
            switch (Tds)
            {
                case IntN: case FltN: case BitN:
                    w.Byte(Len);
                    break;
                case DecN: case NumN:
                    w.Byte(Len);
                    w.Byte(Prec);
                    w.Byte(Scale);
                    break;
                case BigBinary: case BigVarBinary:
                    w.U16(Len);
                    break;
                default:
                    w.U16(Len);
                    // Every string column is described with this one fixed collation, whatever it
                    // was declared with, whereas SQL Server sends each column's own collation.
                    w.Bytes(Collation);
                    break;
            }
        }

        public void WriteValue(Tds w, object v)
        {
            bool isNull = v == null || v is DBNull;
            switch (Tds)
            {
                case IntN:
                {
                    if (isNull)
                    {
                        w.Byte(0);
                        break;
                    }
                    long x = Convert.ToInt64(v, Inv);
                    if (!FixedOut) w.Byte(Len);
                    for (int i = 0; i < Len; i++) w.Byte((int)(x >> (8 * i)));
                    break;
                }
                case FltN:
                    if (isNull)
                    {
                        w.Byte(0);
                        break;
                    }
                    if (!FixedOut) w.Byte(8);
                    w.Bytes(BitConverter.GetBytes(Convert.ToDouble(v, Inv)));
                    break;
                case DecN:
                {
                    if (isNull)
                    {
                        w.Byte(0);
                        break;
                    }
                    string s = v is double d ? ((decimal)d).ToString(Inv) : Convert.ToString(v, Inv);
                    var mag = ParseScaled(s, Scale, out bool negative);
                    var bytes = new byte[Len - 1];
                    var m = mag.ToByteArray(true, false);
                    // A magnitude too large for Len - 1 bytes is cut to its low bytes here,
                    // whereas SQL Server never holds such a value because it rejects it with an
                    // arithmetic overflow error when it is stored.
                    Array.Copy(m, bytes, Math.Min(m.Length, bytes.Length));
                    w.Byte(Len);
                    w.Byte(negative ? 0 : 1);
                    w.Bytes(bytes);
                    break;
                }
                case BigBinary: case BigVarBinary:
                    if (isNull)
                    {
                        w.U16(0xFFFF);
                        break;
                    }
                    w.U16(((byte[])v).Length);
                    w.Bytes((byte[])v);
                    break;
                default:
                {
                    if (isNull)
                    {
                        w.U16(0xFFFF);
                        break;
                    }
                    string s = Convert.ToString(v, Inv);
                    if (Tds == BigChar || Tds == NChar) s = s.PadRight(Chars);
                    var bytes = Tds == NChar || Tds == NVarChar ? Encoding.Unicode.GetBytes(s) : Ansi.GetBytes(s);
                    w.U16(bytes.Length);
                    w.Bytes(bytes);
                    break;
                }
            }
        }

        /// <summary>Reads a TYPE_INFO as clients send it for parameters and bulk-load columns.</summary>
        public static SqlType Read(TdsReader r)
        {
            var t = new SqlType { Tds = r.Byte() };
            switch (t.Tds)
            {
                case 0x30: case 0x32: t.Len = 1; t.Fixed = true; break;   // TINYINT, BIT
                case 0x34: t.Len = 2; t.Fixed = true; break;              // SMALLINT
                case 0x38: case 0x3B: t.Len = 4; t.Fixed = true; break;   // INT, REAL
                case 0x7F: case 0x3E: t.Len = 8; t.Fixed = true; break;   // BIGINT, FLOAT
                case IntN: case BitN: case FltN:
                    t.Len = r.Byte();
                    break;
                case DecN: case NumN:
                    t.Len = r.Byte();
                    t.Prec = r.Byte();
                    t.Scale = r.Byte();
                    break;
                case BigBinary: case BigVarBinary:
                    t.Len = r.U16();
                    t.Plp = t.Len == 0xFFFF;
                    break;
                case BigChar: case BigVarChar: case NChar: case NVarChar:
                    t.Len = r.U16();
                    // The collation the client sends is skipped, so char data is always decoded as
                    // code page 1252, whereas SQL Server uses the code page of that collation.
                    r.Bytes(5);
                    t.Plp = t.Len == 0xFFFF;
                    break;
                default:
                    // Only the types listed above are accepted, so date, time, money,
                    // uniqueidentifier and other types that SQL Server takes are rejected here
                    // with error 8009.
                    throw new SqlError(8009, 16, 1, $"The incoming tabular data stream (TDS) uses the unsupported data type 0x{t.Tds:X2}.");
            }
            return t;
        }

        /// <summary>Reads a value of this type: long, double, string (decimals as exact text), byte[] or null.</summary>
        public object ReadValue(TdsReader r)
        {
            int n;
            switch (Tds)
            {
                case DecN: case NumN:
                {
                    n = r.Byte();
                    if (n == 0) return null;
                    bool negative = r.Byte() == 0;
                    return FormatScaled(new BigInteger(r.Bytes(WideDecimal ? 16 : n - 1), true, false), Scale, negative);
                }
                case BigBinary: case BigVarBinary: case BigChar: case BigVarChar: case NChar: case NVarChar:
                {
                    byte[] b;
                    if (Plp)
                    {
                        b = ReadPlp(r);
                    }
                    else
                    {
                        n = r.U16();
                        b = n == 0xFFFF ? null : r.Bytes(n);
                    }
                    if (b == null || Tds == BigBinary || Tds == BigVarBinary) return b;
                    return Tds == NChar || Tds == NVarChar ? Encoding.Unicode.GetString(b) : Ansi.GetString(b);
                }
            }
            n = Fixed ? Len : r.Byte();
            if (n == 0) return null;
            var v = r.Bytes(n);
            if (Tds == FltN || Tds == 0x3B || Tds == 0x3E) return n == 4 ? BitConverter.ToSingle(v, 0) : BitConverter.ToDouble(v, 0);
            return n == 1 ? v[0] : n == 2 ? BitConverter.ToInt16(v, 0) : n == 4 ? BitConverter.ToInt32(v, 0) : BitConverter.ToInt64(v, 0);
        }

        private static byte[] ReadPlp(TdsReader r)
        {
            if (r.U64() == ulong.MaxValue) return null;
            var all = new System.IO.MemoryStream();
            for (uint chunk = r.U32(); chunk != 0; chunk = r.U32())
            {
                var b = r.Bytes((int)chunk);
                all.Write(b, 0, b.Length);
            }
            return all.ToArray();
        }

        /// <summary>The unscaled magnitude of a decimal text at the given scale, rounded half away from zero.</summary>
        public static BigInteger ParseScaled(string s, int scale, out bool negative)
        {
            s = s.Trim();
            negative = s.StartsWith("-");
            s = s.TrimStart('-', '+');
            int dot = s.IndexOf('.');
            string whole = dot < 0 ? s : s.Substring(0, dot), frac = dot < 0 ? "" : s.Substring(dot + 1);
            bool roundUp = frac.Length > scale && frac[scale] >= '5';
            var mag = BigInteger.Parse("0" + whole + frac.PadRight(scale, '0').Substring(0, scale), Inv);
            if (roundUp) mag += 1;
            if (mag.IsZero) negative = false;
            return mag;
        }

        public static string FormatScaled(BigInteger mag, int scale, bool negative)
        {
            string digits = mag.ToString(Inv).PadLeft(scale + 1, '0');
            if (scale > 0) digits = digits.Insert(digits.Length - scale, ".");
            return (negative && !mag.IsZero ? "-" : "") + digits;
        }
    }
}
