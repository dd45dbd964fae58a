// A stand-in for Microsoft SQL Server (stubs/SqlServer): the TDS 7.4 wire protocol that Mono's
// System.Data.SqlClient speaks — packets, PRELOGIN, LOGIN7, RPC parameters and the token stream
// (column metadata, rows, DONE, errors, environment changes, return values).
using System.Buffers.Binary;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>The wire forms of the SQL Server types the stand-in sends and receives.</summary>
enum TdsKind { Int, Bit, Decimal, Float, DateTime, NVarChar, VarBinary, Guid }

/// <summary>A SQL Server type: Size is bytes for Int/Float, characters for NVarChar (-1 = max).</summary>
record TdsType(TdsKind Kind, int Size = 4, byte Prec = 38, byte Scale = 0)
{
	public static readonly TdsType Int = new(TdsKind.Int), SmallInt = new(TdsKind.Int, 2), TinyInt = new(TdsKind.Int, 1),
		BigInt = new(TdsKind.Int, 8), Bit = new(TdsKind.Bit, 1), Float = new(TdsKind.Float, 8), DateTime = new(TdsKind.DateTime, 8),
		NVarChar = new(TdsKind.NVarChar, 4000), NVarCharMax = new(TdsKind.NVarChar, -1), Guid = new(TdsKind.Guid, 16);
	public static TdsType Dec(int p, int s) => new(TdsKind.Decimal, 17, (byte)Math.Clamp(p, 1, 38), (byte)Math.Clamp(s, 0, 38));
}

/// <summary>A result column.</summary>
record Col(string Name, TdsType Type);

/// <summary>One TDS connection: reads request messages and writes the response token stream in packets.</summary>
sealed class TdsConn
{
	readonly Stream s;
	public int PacketSize = 4096;
	readonly MemoryStream o = new();
	public TdsConn(Stream stream) { s = stream; }

	// ---- reading --------------------------------------------------------------------------
	/// <summary>Reads one message (all packets up to end-of-message); null at end of stream.</summary>
	public (byte type, byte status, byte[] data)? Read()
	{
		var buf = new MemoryStream(); var h = new byte[8]; byte type = 0, status0 = 0; bool first = true;
		while (true)
		{
			if (!Fill(h)) return null;
			int len = BinaryPrimitives.ReadUInt16BigEndian(h.AsSpan(2));
			var body = new byte[len - 8];
			if (!Fill(body)) return null;
			if (first) { type = h[0]; status0 = h[1]; first = false; }
			buf.Write(body);
			// Only the end-of-message bit of the status is acted on. A reset-connection bit, on
			// which SQL Server resets the session state, is ignored here, and so are the packet id
			// and the SPID.
			if ((h[1] & 1) != 0) return (type, status0, buf.ToArray());
		}
	}
	bool Fill(byte[] b)
	{
		int n = 0;
		while (n < b.Length) { int r = s.Read(b, n, b.Length - n); if (r <= 0) return false; n += r; }
		return true;
	}

	// ---- writing --------------------------------------------------------------------------
	long sent;
	/// <summary>Where the output stands, so a result set that fails while being written can be taken back.</summary>
	public (long, long) Mark() => (sent, o.Length);
	public bool Rewind((long sent, long len) m) { if (m.sent != sent) return false; o.SetLength(m.len); return true; }
	void Flush(bool last)
	{
		var data = o.GetBuffer(); int len = (int)o.Length, max = PacketSize - 8, pos = 0; byte id = 1;
		while (len - pos > max || (last && pos < len) || (last && len == 0 && pos == 0))
		{
			int n = Math.Min(max, len - pos); bool eom = last && pos + n == len;
			// The SPID bytes in the header are always zero here, where SQL Server puts the
			// session's id.
			var h = new byte[8] { 4, (byte)(eom ? 1 : 0), 0, 0, 0, 0, id++, 0 };
			BinaryPrimitives.WriteUInt16BigEndian(h.AsSpan(2), (ushort)(n + 8));
			s.Write(h); s.Write(data, pos, n); pos += n; sent += n;
			if (eom) break;
		}
		var rest = data[pos..len]; o.SetLength(0); o.Write(rest);
		if (last) s.Flush();
	}
	/// <summary>Sends the buffered tokens as the last packet of the response.</summary>
	public void End() => Flush(true);
	void Check() { if (o.Length > 32768) Flush(false); }

	public void B(byte b) => o.WriteByte(b);
	public void U16(int v) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(b, (ushort)v); o.Write(b); }
	public void I32(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, v); o.Write(b); }
	public void I64(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, v); o.Write(b); }
	public void Raw(ReadOnlySpan<byte> b) => o.Write(b);
	void BVar(string t) { B((byte)t.Length); Raw(Encoding.Unicode.GetBytes(t)); }
	void UsVar(string t) { U16(t.Length); Raw(Encoding.Unicode.GetBytes(t)); }
	static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // SQL_Latin1_General_CP1_CI_AS

	public void Done(byte token, int status, long count, int curCmd = 0xC1)
	{
		B(token); U16(status); U16(curCmd); I64(count < 0 ? 0 : count); Check();
	}
	public void Message(bool error, int number, int cls, string msg, string proc = "", int line = 1)
	{
		B(error ? (byte)0xAA : (byte)0xAB); int lenAt = (int)o.Length; U16(0);
		I32(number); B(1); B((byte)cls); UsVar(msg); BVar("PROPTO"); BVar(proc); I32(line);
		var buf = o.GetBuffer(); BinaryPrimitives.WriteUInt16LittleEndian(buf.AsSpan(lenAt), (ushort)(o.Length - lenAt - 2));
	}
	public void EnvChange(byte type, string nv, string ov)
	{
		B(0xE3); U16(3 + 2 * (nv.Length + ov.Length)); B(type); BVar(nv); BVar(ov);
	}
	public void LoginAck()
	{
		const string prog = "Microsoft SQL Server";
		B(0xE3); U16(8); B(7); B(5); Raw(Collation); B(0);                       // SQL collation
		// TDS 7.4 is always acknowledged, whatever version the LOGIN7 asked for, where SQL Server
		// answers with the version it agrees on with the client.
		B(0xAD); U16(1 + 4 + 1 + prog.Length * 2 + 4); B(1); Raw(new byte[] { 0x74, 0, 0, 4 }); BVar(prog);
		Raw(new byte[] { 11, 0, 0x0C, 0x38 });                                     // version 11.0.3128
	}
	public void ReturnStatus(int v) { B(0x79); I32(v); }
	public void ReturnValue(int ordinal, string name, TdsType t, object v)
	{
		B(0xAC); U16(ordinal); BVar(name); B(1); I32(0); U16(0); TypeInfo(t); Value(t, v);
	}

	public void ColMetadata(IList<Col> cols)
	{
		B(0x81); U16(cols.Count);
		foreach (var c in cols) { I32(0); U16(0x09); TypeInfo(c.Type); BVar(c.Name); }   // nullable, updatable unknown
	}
	public void Row(IList<Col> cols, object[] row)
	{
		B(0xD1);
		for (int i = 0; i < cols.Count; i++) Value(cols[i].Type, row[i]);
		Check();
	}
	void TypeInfo(TdsType t)
	{
		switch (t.Kind)
		{
			case TdsKind.Int: B(0x26); B((byte)t.Size); break;
			case TdsKind.Bit: B(0x68); B(1); break;
			case TdsKind.Decimal: B(0x6A); B(17); B(t.Prec); B(t.Scale); break;
			case TdsKind.Float: B(0x6D); B((byte)t.Size); break;
			case TdsKind.DateTime: B(0x6F); B(8); break;
			case TdsKind.NVarChar: B(0xE7); U16(t.Size < 0 ? 0xFFFF : t.Size * 2); Raw(Collation); break;
			case TdsKind.VarBinary: B(0xA5); U16(t.Size < 0 ? 0xFFFF : t.Size); break;
			case TdsKind.Guid: B(0x24); B(16); break;
		}
	}
	void Value(TdsType t, object v)
	{
		bool nul = v == null || v is DBNull; bool max = t.Size < 0;
		switch (t.Kind)
		{
			case TdsKind.Int:
				if (nul) { B(0); break; }
				long l = Convert.ToInt64(v); B((byte)t.Size);
				if (t.Size == 1) B((byte)l); else if (t.Size == 2) U16((int)l); else if (t.Size == 4) I32((int)l); else I64(l);
				break;
			case TdsKind.Bit: if (nul) B(0); else { B(1); B(Convert.ToBoolean(v) ? (byte)1 : (byte)0); } break;
			case TdsKind.Float:
				if (nul) { B(0); break; }
				B((byte)t.Size);
				if (t.Size == 4) I32(BitConverter.SingleToInt32Bits(Convert.ToSingle(v))); else I64(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v)));
				break;
			case TdsKind.DateTime:
				if (nul) { B(0); break; }
				// Dates before 1753 are clamped to 1753-01-01 rather than refused. SQL Server's
				// datetime cannot hold them and raises a conversion error.
				var d = Convert.ToDateTime(v); if (d.Year < 1753) d = new DateTime(1753, 1, 1); B(8);
				I32((int)(d.Date - new DateTime(1900, 1, 1)).TotalDays);
				I32((int)Math.Round((d - d.Date).Ticks * 300.0 / TimeSpan.TicksPerSecond));
				break;
			case TdsKind.Decimal:
				if (nul) { B(0); break; }
				B(17); var m = Mantissa(Convert.ToDecimal(v), t.Scale); B(m.Sign < 0 ? (byte)0 : (byte)1);
				var mb = new byte[16]; BigInteger.Abs(m).TryWriteBytes(mb, out _, true); Raw(mb);
				break;
			case TdsKind.Guid: if (nul) B(0); else { B(16); Raw(((Guid)v).ToByteArray()); } break;
			case TdsKind.NVarChar:
			case TdsKind.VarBinary:
				byte[] bytes = nul ? null : v is byte[] ba ? ba : t.Kind == TdsKind.NVarChar ? Encoding.Unicode.GetBytes(Text(v)) : Encoding.UTF8.GetBytes(Text(v));
				if (!max) { if (bytes == null) U16(0xFFFF); else { U16(bytes.Length); Raw(bytes); } break; }
				if (bytes == null) { I64(-1); break; }
				I64(bytes.Length); if (bytes.Length > 0) { I32(bytes.Length); Raw(bytes); } I32(0);
				break;
		}
		Check();
	}
	static string Text(object v) => v switch
	{
		DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff"),
		bool b => b ? "1" : "0",
		IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
		_ => v.ToString()
	};
	public static BigInteger Mantissa(decimal d, int scale)
	{
		d = Math.Round(d, Math.Min(scale, 28), MidpointRounding.AwayFromZero);
		int[] bits = decimal.GetBits(d); int sc = (bits[3] >> 16) & 0xFF;
		var m = (new BigInteger((uint)bits[2]) << 64) | (new BigInteger((uint)bits[1]) << 32) | (uint)bits[0];
		m *= BigInteger.Pow(10, scale - sc);
		return bits[3] < 0 ? -m : m;
	}

	// ---- request parsing ----------------------------------------------------------------------
	/// <summary>The PRELOGIN answer: version, no encryption, no MARS.</summary>
	public void PreloginReply()
	{
		// Encryption is answered as not supported, so the login goes in clear. SQL Server normally
		// answers at least that it is off, which still encrypts the LOGIN7 exchange.
		byte[] opts = { 0, 0, 0x1A, 0, 6, 1, 0, 0x20, 0, 1, 2, 0, 0x21, 0, 1, 3, 0, 0x22, 0, 0, 4, 0, 0x22, 0, 1, 0xFF,
			11, 0, 0x0C, 0x38, 0, 0, 2, 0, 0 };
		// VERSION @26 len 6, ENCRYPTION @32 = NOT_SUP, INSTOPT @33 = 0, THREADID @34 len 0, MARS @34 = 0
		o.SetLength(0); Raw(opts); End();
	}
	/// <summary>Fields of a LOGIN7 message.</summary>
	public static (string user, string password, string database, int packetSize) ParseLogin(byte[] d)
	{
		string Str(int at) { int off = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(at)), n = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(at + 2)); return Encoding.Unicode.GetString(d, off, n * 2); }
		int ps = BinaryPrimitives.ReadInt32LittleEndian(d.AsSpan(8));
		int poff = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(44)), pn = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(46));
		var pw = new byte[pn * 2];
		for (int i = 0; i < pw.Length; i++) { byte b = (byte)(d[poff + i] ^ 0xA5); pw[i] = (byte)((b << 4) | (b >> 4)); }
		return (Str(40), Encoding.Unicode.GetString(pw), Str(68), ps);
	}
}

/// <summary>A reader over a request message body (SQL batch or RPC).</summary>
sealed class TdsReader
{
	readonly byte[] d; public int Pos;
	public TdsReader(byte[] data) { d = data; }
	public bool More => Pos < d.Length;
	public byte B() => d[Pos++];
	public int U16() { int v = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(Pos)); Pos += 2; return v; }
	public int I32() { int v = BinaryPrimitives.ReadInt32LittleEndian(d.AsSpan(Pos)); Pos += 4; return v; }
	public long I64() { long v = BinaryPrimitives.ReadInt64LittleEndian(d.AsSpan(Pos)); Pos += 8; return v; }
	public byte[] Bytes(int n) { var b = d[Pos..(Pos + n)]; Pos += n; return b; }
	public string Uni(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
	public void SkipAllHeaders() { if (d.Length >= 4) { int n = BinaryPrimitives.ReadInt32LittleEndian(d); if (n >= 4 && n <= d.Length) Pos = n; } }
	public string Rest() => Encoding.Unicode.GetString(d, Pos, d.Length - Pos);

	/// <summary>Reads one RPC parameter's TYPE_INFO and value: the value and its T-SQL type.</summary>
	public (object value, SqlType type) Param()
	{
		byte t = B();
		switch (t)
		{
			case 0x26: case 0x30: case 0x34: case 0x38: case 0x7F:   // INTN and fixed ints
				{
					int size = t == 0x26 ? B() : t == 0x30 ? 1 : t == 0x34 ? 2 : t == 0x38 ? 4 : 8;
					int n = t == 0x26 ? B() : size;
					object v = n == 0 ? null : n == 1 ? (object)(int)B() : n == 2 ? (short)U16() : n == 4 ? I32() : I64();
					return (v, SqlType.Of(size == 1 ? "tinyint" : size == 2 ? "smallint" : size == 4 ? "int" : "bigint"));
				}
			case 0x68: case 0x32: { if (t == 0x68) B(); int n = t == 0x68 ? B() : 1; return (n == 0 ? null : B() != 0, SqlType.Of("bit")); }
			case 0x6D: case 0x3B: case 0x3E:
				{
					if (t == 0x6D) B(); int n = t == 0x6D ? B() : t == 0x3B ? 4 : 8;
					object v = n == 0 ? null : n == 4 ? (object)(double)BitConverter.Int32BitsToSingle(I32()) : BitConverter.Int64BitsToDouble(I64());
					return (v, SqlType.Of(n == 4 ? "real" : "float"));
				}
			case 0x6E: case 0x3C: case 0x7A:
				{
					if (t == 0x6E) B(); int n = t == 0x6E ? B() : t == 0x3C ? 8 : 4;
					object v = n == 0 ? null : n == 4 ? I32() / 10000m : ((long)(uint)I32() << 32 | (uint)I32()) / 10000m;
					return (v, SqlType.Of("money"));
				}
			case 0x6F: case 0x3D: case 0x3A:
				{
					if (t == 0x6F) B(); int n = t == 0x6F ? B() : t == 0x3D ? 8 : 4;
					if (n == 0) return (null, SqlType.Of("datetime"));
					var epoch = new DateTime(1900, 1, 1);
					object v = n == 4 ? epoch.AddDays(U16()).AddMinutes(U16()) : epoch.AddDays(I32()).AddTicks((long)Math.Round((uint)I32() * (TimeSpan.TicksPerSecond / 300.0)));
					return (v, SqlType.Of("datetime"));
				}
			case 0x6A: case 0x6C:
				{
					B(); int p = B(), sc = B(), n = B();
					if (n == 0) return (null, new SqlType("decimal", p, sc));
					bool pos = B() == 1; var m = new BigInteger(Bytes(n - 1), true, false);
					decimal v = (decimal)m / (decimal)BigInteger.Pow(10, sc);
					return (pos ? v : -v, new SqlType("decimal", p, sc));
				}
			case 0x24: { B(); int n = B(); return (n == 0 ? null : new Guid(Bytes(16)), SqlType.Of("uniqueidentifier")); }
			case 0x28: { int n = B(); if (n == 0) return (null, SqlType.Of("date")); var b = Bytes(3); return (new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16), SqlType.Of("date")); }
			case 0x29: case 0x2A: case 0x2B:
				{
					int scale = B(), n = B(); if (n == 0) return (null, SqlType.Of("datetime"));
					int tl = scale <= 2 ? 3 : scale <= 4 ? 4 : 5; var tb = Bytes(tl); long ticks = 0;
					for (int i = tl - 1; i >= 0; i--) ticks = ticks << 8 | tb[i];
					for (int i = scale; i < 7; i++) ticks *= 10;
					if (t == 0x29) return (new DateTime(1900, 1, 1).AddTicks(ticks), SqlType.Of("datetime"));
					var b = Bytes(3); var v = new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16).AddTicks(ticks);
					if (t == 0x2B) { short off = (short)U16(); v = v.AddMinutes(off); }
					return (v, SqlType.Of("datetime"));
				}
			case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
				{
					int max = U16(); bool uni = t == 0xE7 || t == 0xEF, bin = t == 0xA5 || t == 0xAD;
					if (!bin) Bytes(5);
					byte[] raw;
					if (max == 0xFFFF)
					{
						long total = I64(); if (total == -1) raw = null;
						else { var ms = new MemoryStream(); int c; while ((c = I32()) != 0) ms.Write(Bytes(c)); raw = ms.ToArray(); }
					}
					else { int n = U16(); raw = n == 0xFFFF ? null : Bytes(n); }
					var ty = SqlType.Of(bin ? "varbinary" : uni ? "nvarchar" : "varchar");
					if (raw == null || bin) return (raw, ty);
					return (uni ? Encoding.Unicode.GetString(raw) : Encoding.Latin1.GetString(raw), ty);
				}
			case 0x23: case 0x63: case 0x22:
				{
					I32(); if (t != 0x22) Bytes(5);
					int n = I32(); var ty = SqlType.Of(t == 0x22 ? "varbinary" : "nvarchar");
					if (n == -1) return (null, ty);
					var raw = Bytes(n);
					return (t == 0x22 ? raw : t == 0x63 ? Encoding.Unicode.GetString(raw) : Encoding.Latin1.GetString(raw), ty);
				}
			default: throw new TsqlError(8016, $"The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Parameter type 0x{t:X2} is not supported by this stand-in.");
		}
	}
}
