// Part of a stand-in for Microsoft SQL Server, for this project's runs and tests.
using System;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>Reads TDS messages from a client and writes token streams back in packets.</summary>
    sealed class Tds
    {
        private readonly Stream _stream;
        private MemoryStream _out = new MemoryStream();
        private byte _packetId = 1;
        public int PacketSize = 4096;
        public readonly int Spid;

        public Tds(Stream stream, int spid)
        {
            _stream = stream;
            Spid = spid;
        }

        /// <summary>The payload of the next message (all its packets), or null when the client is gone.</summary>
        public byte[] Read(out byte type, out byte status)
        {
            var body = new MemoryStream();
            type = status = 0;
            for (bool first = true; ; first = false)
            {
                var header = ReadExact(8);
                if (header == null) return null;
                if (first)
                {
                    type = header[0];
                    status = header[1];
                }
                var data = ReadExact(((header[2] << 8) | header[3]) - 8);
                if (data == null) return null;
                body.Write(data, 0, data.Length);
                if ((header[1] & 1) != 0) return body.ToArray();
            }
        }

        private byte[] ReadExact(int n)
        {
            var buf = new byte[n];
            for (int got = 0; got < n; )
            {
                int k = _stream.Read(buf, got, n - got);
                if (k <= 0) return null;
                got += k;
            }
            return buf;
        }

        public void Byte(int v) => _out.WriteByte((byte)v);

        public void U16(int v)
        {
            Byte(v);
            Byte(v >> 8);
        }

        public void U32(long v)
        {
            U16((int)v);
            U16((int)(v >> 16));
        }

        public void U64(long v)
        {
            U32(v);
            U32(v >> 32);
        }

        public void Bytes(byte[] b) => _out.Write(b, 0, b.Length);

        public void BVarChar(string s)
        {
            Byte(s.Length);
            Bytes(Encoding.Unicode.GetBytes(s));
        }

        public void UsVarChar(string s)
        {
            U16(s.Length);
            Bytes(Encoding.Unicode.GetBytes(s));
        }

        /// <summary>Writes a USHORT length to be filled in by Patch once the token is complete.</summary>
        public int Mark()
        {
            int at = (int)_out.Length;
            U16(0);
            return at;
        }

        public void Patch(int mark)
        {
            var buf = _out.GetBuffer();
            int len = (int)_out.Length - mark - 2;
            buf[mark] = (byte)len;
            buf[mark + 1] = (byte)(len >> 8);
        }

        /// <summary>Sends every full packet; with final, sends the rest as the message's last packet.</summary>
        public void Flush(bool final)
        {
            var buf = _out.GetBuffer();
            int len = (int)_out.Length, pos = 0, max = PacketSize - 8;
            while (true)
            {
                int n = Math.Min(max, len - pos);
                bool last = final && pos + n == len;
                if (!last && len - pos <= max) break;
                var packet = new byte[n + 8];
                packet[0] = 4;
                packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                packet[4] = (byte)(Spid >> 8);
                packet[5] = (byte)Spid;
                packet[6] = _packetId++;
                Array.Copy(buf, pos, packet, 8, n);
                _stream.Write(packet, 0, packet.Length);
                pos += n;
                if (last) break;
            }
            var rest = new MemoryStream();
            rest.Write(buf, pos, len - pos);
            _out = rest;
        }
    }

    /// <summary>Reads the fields of a message received from the client.</summary>
    sealed class TdsReader
    {
        public readonly byte[] Data;
        public int Pos;

        public TdsReader(byte[] data, int pos = 0)
        {
            Data = data;
            Pos = pos;
        }

        public bool End => Pos >= Data.Length;

        public byte Byte() => Data[Pos++];

        public int U16()
        {
            Pos += 2;
            return Data[Pos - 2] | (Data[Pos - 1] << 8);
        }

        public uint U32()
        {
            Pos += 4;
            return BitConverter.ToUInt32(Data, Pos - 4);
        }

        public ulong U64()
        {
            Pos += 8;
            return BitConverter.ToUInt64(Data, Pos - 8);
        }

        public byte[] Bytes(int n)
        {
            var b = new byte[n];
            Array.Copy(Data, Pos, b, 0, n);
            Pos += n;
            return b;
        }

        public string Ucs(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    }

    /// <summary>An error as the server reports it; Next is a further error sent after this one.</summary>
    sealed class SqlError : Exception
    {
        public readonly int Number;
        public readonly byte Class, State;
        public SqlError Next;

        public SqlError(int number, byte @class, byte state, string message) : base(message)
        {
            Number = number;
            Class = @class;
            State = state;
        }
    }
}
