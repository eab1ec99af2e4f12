using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStub
{
    /// <summary>
    /// The SQL Server type of a result column and how its values go on the wire. Values come from
    /// SQLite as long, double, string or byte[]; dates are kept in SQLite as 'yyyy-MM-dd HH:mm:ss.fff'.
    /// The schema's types (int, bigint, bit, datetime, nvarchar) read back as such; the other numeric
    /// and date types read back as int, float and datetime.
    /// </summary>
    sealed class ColumnType
    {
        static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

        string kind;                 // int, bigint, bit, float, datetime, nvarchar, varbinary
        int length;                  // nvarchar: characters, varbinary: bytes; -1 is max

        bool IsMax => length < 0;

        /// <summary>From a declared T-SQL type such as "int" or "nvarchar(100)"; null if unknown.</summary>
        public static ColumnType FromDeclared(string declared)
        {
            int open = declared.IndexOf('(');
            string name = open < 0 ? declared : declared.Substring(0, open);
            string size = open < 0 ? "1" : declared.Substring(open + 1).TrimEnd(')', ' ');
            int length = size.Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : int.TryParse(size, out int n) ? n : 1;
            switch (name.Trim().ToLowerInvariant())
            {
                case "int": case "integer": case "smallint": case "tinyint": return new ColumnType { kind = "int" };
                case "bigint": return new ColumnType { kind = "bigint" };
                case "bit": return new ColumnType { kind = "bit" };
                case "float": case "real": case "decimal": case "numeric": case "money": return new ColumnType { kind = "float" };
                case "datetime": case "smalldatetime": case "datetime2": case "date": return new ColumnType { kind = "datetime" };
                // Char, varchar and nchar columns are reported here as nvarchar, and any length
                // over 4000 becomes nvarchar(max). SQL Server reports each of these with its own
                // type and length, so a varchar(8000) column, for example, stays varchar(8000)
                // there.
                case "nvarchar": case "varchar": case "nchar": case "char": return new ColumnType { kind = "nvarchar", length = length > 4000 ? -1 : length };
                // Text and ntext columns are reported here as nvarchar(max), whereas SQL Server
                // reports them with their own text and ntext types.
                case "ntext": case "text": return new ColumnType { kind = "nvarchar", length = -1 };
                case "varbinary": case "binary": return new ColumnType { kind = "varbinary", length = length > 8000 ? -1 : length };
                default: return null;
            }
        }

        /// <summary>For an expression (no declared type): from the values, as SQL Server would type
        /// them; count(*) and other integers that fit come back as int.</summary>
        public static ColumnType FromValues(List<object[]> rows, int column)
        {
            bool anyLong = false, anyDouble = false, anyString = false, anyBlob = false, allInt = true;
            int longest = 0;
            foreach (object[] row in rows)
            {
                switch (row[column])
                {
                    case long l: anyLong = true; allInt &= l >= int.MinValue && l <= int.MaxValue; break;
                    case double _: anyDouble = true; break;
                    case string s: anyString = true; longest = Math.Max(longest, s.Length); break;
                    case byte[] _: anyBlob = true; break;
                }
            }
            var t = new ColumnType { kind = "int" };
            if (anyBlob) { t.kind = "varbinary"; t.length = -1; }
            else if (anyString) { t.kind = "nvarchar"; t.length = longest > 4000 ? -1 : 4000; }
            else if (anyDouble) t.kind = "float";
            else if (anyLong && !allInt) t.kind = "bigint";
            return t;
        }

        /// <summary>SQLite keeps no declared lengths: a longer value than a non-max column can carry
        /// makes it a max column.</summary>
        public void Widen(List<object[]> rows, int column)
        {
            foreach (object[] row in rows)
            {
                if ((row[column] is string s && s.Length > 4000) || (row[column] is byte[] b && b.Length > 8000))
                    length = -1;
            }
        }

        public void WriteTypeInfo(TdsWriter w)
        {
            switch (kind)
            {
                case "int": w.Byte(0x26); w.Byte(4); break;
                case "bigint": w.Byte(0x26); w.Byte(8); break;
                case "bit": w.Byte(0x68); w.Byte(1); break;
                case "float": w.Byte(0x6D); w.Byte(8); break;
                case "datetime": w.Byte(0x6F); w.Byte(8); break;
                case "nvarchar": w.Byte(0xE7); w.UShort(IsMax ? 0xFFFF : length * 2); w.Bytes(TdsWriter.Collation); break;
                case "varbinary": w.Byte(0xA5); w.UShort(IsMax ? 0xFFFF : length); break;
            }
        }

        public void WriteValue(TdsWriter w, object v)
        {
            if (v == null)
            {
                if (kind == "nvarchar" || kind == "varbinary")
                {
                    if (IsMax) w.Long(-1);
                    else w.UShort(0xFFFF);
                }
                else w.Byte(0);
                return;
            }
            switch (kind)
            {
                case "int": w.Byte(4); w.Int(checked((int)ToLong(v))); break;
                case "bigint": w.Byte(8); w.Long(ToLong(v)); break;
                case "bit": w.Byte(1); w.Byte(ToLong(v) != 0 ? 1 : 0); break;
                case "float": w.Byte(8); w.Bytes(BitConverter.GetBytes(Convert.ToDouble(v, CultureInfo.InvariantCulture))); break;
                case "datetime":
                    DateTime dt = ToDateTime(v);
                    long ticks300 = (long)Math.Round(dt.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0));
                    int days = (dt.Date - Base1900).Days;
                    if (ticks300 >= 300L * 86400) { days++; ticks300 = 0; }
                    w.Byte(8);
                    w.Int(days);
                    w.UInt((uint)ticks300);
                    break;
                case "nvarchar":
                    WriteBytes(w, Encoding.Unicode.GetBytes(ToText(v)));
                    break;
                case "varbinary":
                    WriteBytes(w, v as byte[] ?? Encoding.UTF8.GetBytes(ToText(v)));
                    break;
            }
        }

        void WriteBytes(TdsWriter w, byte[] b)
        {
            if (!IsMax)
            {
                w.UShort(b.Length);
                w.Bytes(b);
                return;
            }
            w.Long(b.Length);
            if (b.Length > 0)
            {
                w.UInt((uint)b.Length);
                w.Bytes(b);
            }
            w.UInt(0);
        }

        static long ToLong(object v) => v switch
        {
            long l => l,
            double d => (long)Math.Round(d),
            string s when bool.TryParse(s, out bool b) => b ? 1 : 0,
            _ => Convert.ToInt64(Convert.ToDecimal(v, CultureInfo.InvariantCulture)),
        };

        static string ToText(object v) => v switch
        {
            string s => s,
            double d => d.ToString("R", CultureInfo.InvariantCulture),
            byte[] b => Convert.ToHexString(b),
            _ => Convert.ToString(v, CultureInfo.InvariantCulture),
        };

        static DateTime ToDateTime(object v)
        {
            if (v is string s && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime dt)) return dt;
            throw new FormatException("Conversion failed when converting date and/or time from character string.");
        }

        /// <summary>How a DateTime is kept in SQLite, so that text comparison orders dates.</summary>
        public static string FormatDateTime(DateTime dt) => dt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

        /// <summary>
        /// Reads one RPC parameter (TYPE_INFO, then the value) as the value to bind in SQLite:
        /// long, double, string (also for dates) or byte[]; null for NULL. These are the types that
        /// SqlClient sends (always the nullable variants).
        /// </summary>
        public static object ReadParameter(TdsReader r)
        {
            byte type = r.Byte();
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: // int, bit, float, datetime, guid
                {
                    r.Byte();                                   // maximum length
                    int len = r.Byte();
                    if (len == 0) return null;
                    switch (type)
                    {
                        case 0x26: return len == 1 ? r.Byte() : len == 2 ? r.Short() : len == 4 ? r.Int() : r.Long();
                        case 0x68: return r.Byte() != 0 ? 1L : 0L;
                        case 0x6D: return len == 4 ? r.Float() : r.Double();
                        case 0x6F:
                            int days = r.Int();
                            long ticks = (long)Math.Round(r.UInt() * (TimeSpan.TicksPerSecond / 300.0));
                            return FormatDateTime(Base1900.AddDays(days).AddTicks(ticks));
                        default: return new Guid(r.Bytes(16)).ToString().ToUpperInvariant();
                    }
                }
                case 0x6A: case 0x6C:                          // decimal, numeric
                {
                    r.Byte();
                    r.Byte();
                    int decimalScale = r.Byte();
                    int len = r.Byte();
                    if (len == 0) return null;
                    bool positive = r.Byte() == 1;
                    var magnitude = new BigInteger(r.Bytes(len - 1), isUnsigned: true);
                    // A decimal or numeric parameter becomes a double here, so digits beyond
                    // double precision are lost. SQL Server keeps the exact decimal value.
                    double value = (double)magnitude / Math.Pow(10, decimalScale);
                    return positive ? value : -value;
                }
                case 0x28:                                     // date
                {
                    int len = r.Byte();
                    if (len == 0) return null;
                    return FormatDateTime(DateTime.MinValue.AddDays(r.Unsigned(3)));
                }
                case 0x2A:                                     // datetime2
                {
                    int timeScale = r.Byte();
                    int len = r.Byte();
                    if (len == 0) return null;
                    long time = (long)r.Unsigned(len - 3);
                    for (int i = timeScale; i < 7; i++) time *= 10;
                    return FormatDateTime(DateTime.MinValue.AddDays(r.Unsigned(3)).AddTicks(time));
                }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                {
                    int max = r.UShort();
                    bool text = type != 0xA5 && type != 0xAD;
                    if (text) r.Bytes(5);                       // collation
                    byte[] data = max == 0xFFFF ? r.Plp() : r.UShortBytes();
                    if (data == null) return null;
                    if (type == 0xE7 || type == 0xEF) return Encoding.Unicode.GetString(data);
                    // Varchar and char parameter bytes are always decoded as Latin-1 here, and the
                    // collation that was read is ignored. SQL Server decodes them by the code page
                    // of that collation.
                    return text ? Encoding.Latin1.GetString(data) : data;
                }
                default:
                    throw new NotSupportedException($"The SQL Server stand-in does not read parameters of TDS type 0x{type:X2}.");
            }
        }
    }
}
