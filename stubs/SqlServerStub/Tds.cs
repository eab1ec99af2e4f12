/*
 * Reads and writes the TDS fields that TdsSession exchanges with a client. TdsReader walks one
 * request message with all its packets already joined. TdsWriter builds the token stream of one
 * response, which the session then cuts into packets.
 */
using System;
using System.IO;
using System.Text;

namespace SqlServerStub
{
    /// <summary>Reads the little-endian fields of one TDS message (all its packets joined).</summary>
    sealed class TdsReader
    {
        readonly byte[] data;
        int pos;

        public TdsReader(byte[] data, int start = 0)
        {
            this.data = data;
            pos = start;
        }

        public bool End => pos >= data.Length;
        public byte Peek() => data[pos];

        public byte[] Bytes(int n)
        {
            if (n < 0 || pos + n > data.Length) throw new InvalidDataException("TDS message too short");
            var b = new byte[n];
            Buffer.BlockCopy(data, pos, b, 0, n);
            pos += n;
            return b;
        }

        public byte Byte() => Bytes(1)[0];
        public short Short() => BitConverter.ToInt16(Bytes(2), 0);
        public ushort UShort() => BitConverter.ToUInt16(Bytes(2), 0);
        public int Int() => BitConverter.ToInt32(Bytes(4), 0);
        public uint UInt() => BitConverter.ToUInt32(Bytes(4), 0);
        public long Long() => BitConverter.ToInt64(Bytes(8), 0);
        public ulong ULong() => BitConverter.ToUInt64(Bytes(8), 0);
        public float Float() => BitConverter.ToSingle(Bytes(4), 0);
        public double Double() => BitConverter.ToDouble(Bytes(8), 0);

        /// <summary>An unsigned little-endian integer of n bytes (n up to 8).</summary>
        public ulong Unsigned(int n)
        {
            byte[] b = Bytes(n);
            ulong v = 0;
            for (int i = n - 1; i >= 0; i--) v = (v << 8) | b[i];
            return v;
        }

        public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
        public string BVarChar() => Unicode(Byte());
        /// <summary>A name in a transaction manager request: SqlClient gives its length in bytes.</summary>
        public string ByteLengthName() => Unicode(Byte() / 2);
        public string Rest() => Encoding.Unicode.GetString(Bytes(data.Length - pos));

        /// <summary>ALL_HEADERS (TDS 7.2+): skipped, the stand-in needs none of them.</summary>
        public void SkipAllHeaders()
        {
            // Nothing in the headers is read, including the transaction descriptor a client sends
            // with each request. SQL Server checks that descriptor; here the session's own
            // transaction state decides instead.
            if (data.Length - pos < 4) return;
            int total = BitConverter.ToInt32(data, pos);
            if (total >= 4 && pos + total <= data.Length) pos += total;
        }

        /// <summary>A value with a USHORT length (0xFFFF is NULL).</summary>
        public byte[] UShortBytes()
        {
            ushort len = UShort();
            return len == 0xFFFF ? null : Bytes(len);
        }

        /// <summary>A PLP value (the max types): total length, then chunks until a zero one.</summary>
        public byte[] Plp()
        {
            if (ULong() == ulong.MaxValue) return null;
            var all = new MemoryStream();
            for (uint chunk = UInt(); chunk != 0; chunk = UInt())
            {
                byte[] b = Bytes((int)chunk);
                all.Write(b, 0, b.Length);
            }
            return all.ToArray();
        }
    }

    /// <summary>Builds a response message: the token stream that goes out in packets of type 4.</summary>
    sealed class TdsWriter
    {
        // SQL_Latin1_General_CP1_CI_AS: LCID 0x0409 with its flags, sort id 52.
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        public const byte TokenDone = 0xFD, TokenDoneProc = 0xFE, TokenDoneInProc = 0xFF;

        readonly MemoryStream buffer = new MemoryStream();
        int lastDone = -1;

        public bool HasDone => lastDone >= 0;
        public byte[] ToArray() => buffer.ToArray();

        public void Byte(int v) => buffer.WriteByte((byte)v);
        public void Bytes(byte[] b) => buffer.Write(b, 0, b.Length);
        public void UShort(int v) => Bytes(BitConverter.GetBytes((ushort)v));
        public void Int(int v) => Bytes(BitConverter.GetBytes(v));
        public void UInt(uint v) => Bytes(BitConverter.GetBytes(v));
        public void Long(long v) => Bytes(BitConverter.GetBytes(v));
        public void Unicode(string s) => Bytes(Encoding.Unicode.GetBytes(s));

        public void BVarChar(string s)
        {
            Byte(s.Length);
            Unicode(s);
        }

        public void UsVarChar(string s)
        {
            UShort(s.Length);
            Unicode(s);
        }

        public void Append(TdsWriter other)
        {
            byte[] b = other.ToArray();
            if (other.lastDone >= 0) lastDone = (int)buffer.Length + other.lastDone;
            Bytes(b);
        }

        /// <summary>DONE, DONEPROC or DONEINPROC. The caller ends a response with EndResponse.</summary>
        public void Done(byte token, int status, int curCmd, long rowCount)
        {
            Byte(token);
            lastDone = (int)buffer.Length;
            UShort(status);
            UShort(curCmd);
            Long(rowCount);
        }

        /// <summary>The last DONE of a response must not say that more follows.</summary>
        public void EndResponse()
        {
            if (lastDone < 0)
            {
                Done(TokenDone, 0, 0, 0);
                return;
            }
            byte[] b = buffer.GetBuffer();
            b[lastDone] = (byte)(b[lastDone] & ~DoneMore);
        }

        public void Error(int number, int state, int severity, string message)
        {
            const string server = "SqlServerStub";
            Byte(0xAA);
            UShort(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4);
            Int(number);
            Byte(state);
            Byte(severity);
            UsVarChar(message);
            BVarChar(server);
            BVarChar("");
            Int(1);
        }

        public void EnvChange(int type, string newValue, string oldValue)
        {
            Byte(0xE3);
            UShort(1 + 1 + newValue.Length * 2 + 1 + oldValue.Length * 2);
            Byte(type);
            BVarChar(newValue);
            BVarChar(oldValue);
        }

        public void EnvChange(int type, byte[] newValue, byte[] oldValue)
        {
            Byte(0xE3);
            UShort(1 + 1 + newValue.Length + 1 + oldValue.Length);
            Byte(type);
            Byte(newValue.Length);
            Bytes(newValue);
            Byte(oldValue.Length);
            Bytes(oldValue);
        }

        public void LoginAck()
        {
            const string program = "Microsoft SQL Server";
            Byte(0xAD);
            UShort(1 + 4 + 1 + program.Length * 2 + 4);
            Byte(1);                               // interface: T-SQL
            Bytes(new byte[] { 0x74, 0, 0, 0x04 }); // TDS 7.4
            BVarChar(program);
            Bytes(new byte[] { 15, 0, 0x07, 0xD0 }); // reports itself as version 15.0.2000
        }

        public void ReturnStatus(int value)
        {
            Byte(0x79);
            Int(value);
        }
    }
}
