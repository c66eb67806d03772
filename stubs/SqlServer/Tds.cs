// Stand-in for Microsoft SQL Server for local runs and tests: speaks TDS on loopback, runs T-SQL translated to SQLite.
// This file: the TDS 7.4 wire format (packets, login, tokens, RPC parameter values) and the per-connection loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

// Result column description for COLMETADATA (and TABNAME/COLINFO in browse mode).
class CM { public string Name, Table, BaseCol; public TT T; public bool Nullable = true, Identity, Key, Updatable; }

// Builds a TDS token stream.
class W
{
	MemoryStream m = new MemoryStream();
	static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
	static readonly CultureInfo IC = CultureInfo.InvariantCulture;
	public void B(int v) => m.WriteByte((byte)v);
	public void U16(int v) { B(v); B(v >> 8); }
	public void I32(int v) { U16(v); U16(v >> 16); }
	public void I64(long v) { I32((int)v); I32((int)(v >> 32)); }
	public void Bytes(byte[] b) => m.Write(b, 0, b.Length);
	public void BStr(string s) { s ??= ""; B(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
	public void UsStr(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
	public byte[] Take() { var r = m.ToArray(); m = new MemoryStream(); return r; }

	// A token whose 2-byte length is filled in after its body is written.
	public void Sized(int token, Action body) { B(token); long at = m.Position; U16(0); body(); long end = m.Position; m.Position = at; U16((int)(end - at - 2)); m.Position = end; }

	public void Done(int tok, int status, int cmd, long count) { B(tok); U16(status); U16(cmd); I64(count); }
	public void Error(int num, string msg, int cls = 16) => Sized(0xAA, () => { I32(num); B(1); B(cls); UsStr(msg); BStr("SQLITESTANDIN"); BStr(""); I32(1); });
	public void Env(int type, string nv, string ov) => Sized(0xE3, () => { B(type); BStr(nv); BStr(ov); });
	public void EnvBytes(int type, byte[] nv, byte[] ov) => Sized(0xE3, () => { B(type); B(nv.Length); Bytes(nv); B(ov.Length); Bytes(ov); });
	public void LoginAck() => Sized(0xAD, () => { B(1); B(0x74); B(0); B(0); B(4); BStr("Microsoft SQL Server"); B(15); B(0); B(0x07); B(0xD0); });
	public void Collate() => EnvBytes(7, Collation, new byte[0]);

	// Fixed-size types: the fixed TDS type (for non-nullable columns, as the client expects), the nullable one, and the size.
	static readonly Dictionary<string, (int fix, int nul, int len)> Ty = new() {
		["int"] = (0x38, 0x26, 4), ["bigint"] = (0x7F, 0x26, 8), ["smallint"] = (0x34, 0x26, 2), ["tinyint"] = (0x30, 0x26, 1), ["bit"] = (0x32, 0x68, 1),
		["float"] = (0x3E, 0x6D, 8), ["real"] = (0x3B, 0x6D, 4), ["money"] = (0x3C, 0x6E, 8), ["datetime"] = (0x3D, 0x6F, 8) };

	public void TypeInfo(TT t, bool nullable = true)
	{
		// Decimal columns always declare a 17-byte length here, whereas SQL Server sizes them by
		// precision as 5, 9, 13 or 17 bytes. Every string column goes out as nvarchar with one
		// fixed collation.
		if (t.B == "decimal") { int p = Math.Clamp(t.P, 1, 38); B(0x6A); B(17); B(p); B(Math.Clamp(t.S, 0, p)); }
		else if (t.IsStr) { B(0xE7); U16(t.L < 0 ? 0xFFFF : Math.Max(1, t.L) * 2); Bytes(Collation); }
		else if (nullable) { B(Ty[t.B].nul); B(Ty[t.B].len); }
		else B(Ty[t.B].fix);
	}

	public void ColMeta(List<CM> cols, bool browse)
	{
		B(0x81); U16(cols.Count);
		foreach (var c in cols)
		{
			I32(0); U16((c.Nullable ? 1 : 0) | (c.Identity ? 0x10 : 0) | (c.Updatable ? 0x08 : 0)); TypeInfo(c.T, c.Nullable); BStr(c.Name);
		}
		if (!browse) return;
		var tables = cols.Where(c => c.Table != null).Select(c => c.Table).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
		Sized(0xA4, () => { foreach (var t in tables) { B(1); UsStr(t); } });
		Sized(0xA5, () =>
		{
			for (int i = 0; i < cols.Count; i++)
			{
				var c = cols[i]; int tn = c.Table == null ? 0 : tables.FindIndex(x => x.Equals(c.Table, StringComparison.OrdinalIgnoreCase)) + 1;
				bool diff = c.BaseCol != null && c.BaseCol != c.Name;
				B(i + 1); B(tn); B((tn == 0 ? 4 : 0) | (c.Key ? 8 : 0) | (diff ? 0x20 : 0)); if (diff) BStr(c.BaseCol);
			}
		});
	}

	public void Value(TT t, object v, bool nullable = true)
	{
		try
		{
			if (t.IsStr)
			{
				var b = v == null ? null : Encoding.Unicode.GetBytes(ToStr(v));
				if (t.L >= 0) { U16(b?.Length ?? 0xFFFF); if (b != null) Bytes(b); }
				else if (b == null) I64(-1);
				else { I64(b.Length); if (b.Length > 0) { I32(b.Length); Bytes(b); } I32(0); }
				return;
			}
			if (t.B == "decimal")
			{
				if (v == null) { B(0); return; }
				decimal d = Math.Round(ToDec(v), Math.Min(t.S, 28), MidpointRounding.AwayFromZero);
				var mag = BigInteger.Parse(Math.Abs(d).ToString("F" + t.S, IC).Replace(".", ""), IC).ToByteArray();
				B(17); B(d < 0 ? 0 : 1); Bytes(mag.Concat(new byte[16]).Take(16).ToArray()); return;
			}
			if (v == null) { B(0); return; }
			long money = t.B == "money" ? (long)Math.Round(ToDec(v) * 10000m) : 0; var dt = t.B == "datetime" ? ToDate(v) ?? throw new FormatException() : default;
			int ticks = (int)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3), days = (dt.Date - new DateTime(1900, 1, 1)).Days;
			byte[] raw = t.B switch
			{
				"bit" => new[] { (byte)(ToDouble(v) != 0 ? 1 : 0) },
				"float" => BitConverter.GetBytes(ToDouble(v)),
				"real" => BitConverter.GetBytes((float)ToDouble(v)),
				"money" => BitConverter.GetBytes((int)(money >> 32)).Concat(BitConverter.GetBytes((int)money)).ToArray(),
				"datetime" => BitConverter.GetBytes(ticks >= 25920000 ? days + 1 : days).Concat(BitConverter.GetBytes(ticks >= 25920000 ? 0 : ticks)).ToArray(),
				_ => BitConverter.GetBytes(ToLong(v))
			};
			if (nullable) B(Ty[t.B].len);
			Bytes(raw.Take(Ty[t.B].len).ToArray());
		}
		catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
		{
			throw new SqlError(245, $"Conversion failed when converting the value '{v}' to data type {t.B}.");
		}
	}

	// As in SQL Server, an empty or blank string converts to 0 as an integer or float (not as a decimal: ToDec refuses it).
	public static long ToLong(object v) => v switch { long l => l, double d => (long)d, bool b => b ? 1 : 0, string s => long.TryParse(s.Trim(), NumberStyles.Integer, IC, out var l) ? l : s.Trim() == "" ? 0 : (long)double.Parse(s, IC), _ => Convert.ToInt64(v, IC) };
	public static double ToDouble(object v) => v switch { double d => d, long l => l, string s => s.Equals("true", StringComparison.OrdinalIgnoreCase) ? 1 : s.Equals("false", StringComparison.OrdinalIgnoreCase) ? 0 : s.Trim() == "" ? 0 : double.Parse(s, IC), _ => Convert.ToDouble(v, IC) };
	public static decimal ToDec(object v) => v switch { string s => decimal.Parse(s, NumberStyles.Float, IC), double d => (decimal)d, _ => Convert.ToDecimal(v, IC) };
	public static string ToStr(object v) => v switch { string s => s, double d => d.ToString("R", IC), byte[] b => "0x" + Convert.ToHexString(b), _ => Convert.ToString(v, IC) };
	public static DateTime? ToDate(object v)
	{
		if (v is string s) return DateTime.TryParse(s, IC, DateTimeStyles.AllowWhiteSpaces, out var d) ? d : (DateTime?)null;
		if (v is DateTime dt) return dt;
		return new DateTime(1900, 1, 1).AddDays(ToDouble(v));
	}
	public static string Iso(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", IC);
}

// Reads request payloads.
class R
{
	public byte[] D; public int P;
	public R(byte[] d) { D = d; }
	public int B() => D[P++];
	public int U16() { int v = D[P] | D[P + 1] << 8; P += 2; return v; }
	public int I32() { int v = BitConverter.ToInt32(D, P); P += 4; return v; }
	public long I64() { long v = BitConverter.ToInt64(D, P); P += 8; return v; }
	public byte[] Take(int n) { P += n; return D[(P - n)..P]; }
	public string Uni(int chars) { var s = Encoding.Unicode.GetString(D, P, chars * 2); P += chars * 2; return s; }
	public string BStr() => Uni(B());
	public bool End => P >= D.Length;
	public void SkipHeaders() { int n = BitConverter.ToInt32(D, P); P += n; }

	byte[] Plp()
	{
		long total = I64(); if (total == -1) return null;
		var ms = new MemoryStream(); int n; while ((n = I32()) != 0) ms.Write(Take(n));
		return ms.ToArray();
	}

	// One parameter value with its TYPE_INFO (the nullable types the client sends): the SQLite-ready value and its SQL Server type.
	public (object, TT) Param()
	{
		int ty = B(), tl, len;
		switch (ty)
		{
			case 0x6A: case 0x6C:
				{
					B(); int p = B(), s = B(); var t = new TT("decimal", 0, p, s); if ((len = B()) == 0) return (null, t);
					int sign = B(); decimal d = (decimal)new BigInteger(Take(len - 1).Append((byte)0).ToArray()) / (decimal)BigInteger.Pow(10, s);
					return ((double)(sign == 0 ? -d : d), t);
				}
			case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD: case 0x63: case 0x23: case 0x22:
				{
					bool big = ty is 0x63 or 0x23 or 0x22, uni = ty is 0xE7 or 0xEF or 0x63, chr = ty is not (0xA5 or 0xAD or 0x22);
					int max = big ? I32() : U16(); if (chr) Take(5);
					byte[] b; if (big) { int n = I32(); b = n == -1 ? null : Take(n); } else if (max == 0xFFFF) b = Plp(); else { int n = U16(); b = n == 0xFFFF ? null : Take(n); }
					var t = new TT("nvarchar", big || max == 0xFFFF ? -1 : uni ? max / 2 : max);
					return (b == null ? null : uni ? Encoding.Unicode.GetString(b) : chr ? Encoding.Latin1.GetString(b) : b, t);
				}
			case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: tl = B(); len = B(); break;
			// Parameters of any other TDS type are rejected with error 8016, whereas SQL Server
			// accepts them. Examples are date, datetime2 and uniqueidentifier.
			default: throw new SqlError(8016, $"Parameter type 0x{ty:X2} is not supported by the SQLite stand-in.");
		}
		var tt = ty switch { 0x26 => new TT(tl == 8 ? "bigint" : tl == 4 ? "int" : tl == 2 ? "smallint" : "tinyint"), 0x68 => new TT("bit"), 0x6D => new TT(tl == 8 ? "float" : "real"), 0x6F => TT.Date, _ => new TT("money") };
		if (len == 0) return (null, tt);
		var v = Take(len);
		return (ty switch
		{
			0x26 => len == 1 ? v[0] : len == 2 ? BitConverter.ToInt16(v) : len == 4 ? BitConverter.ToInt32(v) : BitConverter.ToInt64(v),
			0x68 => v[0] != 0 ? 1L : 0L,
			0x6D => len == 8 ? BitConverter.ToDouble(v) : BitConverter.ToSingle(v),
			0x6F => W.Iso(len == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v)).AddMinutes(BitConverter.ToUInt16(v, 2))
				: new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v, 4) / 0.3))),
			_ => (double)((len == 4 ? BitConverter.ToInt32(v) : ((long)BitConverter.ToInt32(v) << 32) | BitConverter.ToUInt32(v, 4)) / 10000m)
		}, tt);
	}
}

// One client connection: reads requests, answers with token streams.
class Conn
{
	Socket s; Server srv; Session ses; int pkt = 4096; byte pid;
	public Conn(Socket s, Server srv) { this.s = s; this.srv = srv; }

	(int type, int status, byte[] data) Read()
	{
		var ms = new MemoryStream(); int type = -1, status = 0, first = -1;
		while (true)
		{
			var h = Exact(8); if (h == null) return (-1, 0, null);
			type = h[0]; if (first < 0) first = h[1]; status = h[1];
			int len = h[2] << 8 | h[3]; var body = Exact(len - 8); if (body == null) return (-1, 0, null);
			ms.Write(body);
			if ((status & 1) != 0) return (type, first, ms.ToArray());
		}
	}

	byte[] Exact(int n)
	{
		var b = new byte[n]; int got = 0;
		while (got < n) { int r = s.Receive(b, got, n - got, SocketFlags.None); if (r <= 0) return null; got += r; }
		return b;
	}

	void Send(byte[] data, int type = 4)
	{
		int max = pkt - 8, off = 0;
		do
		{
			int n = Math.Min(max, data.Length - off); var p = new byte[n + 8];
			p[0] = (byte)type; p[1] = (byte)(off + n >= data.Length ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[6] = pid++;
			Array.Copy(data, off, p, 8, n); s.Send(p); off += n;
		} while (off < data.Length);
	}

	public void Run()
	{
		try
		{
			using (s)
			{
				while (true)
				{
					var (type, status, d) = Read();
					if (d == null) break;
					var w = new W();
					if (type == 0x12) { Send(PreLogin()); continue; }
					if (type == 0x10) { Login(d, w); Send(w.Take()); continue; }
					if (type == 0x06) { w.Done(0xFD, 0x20, 0, 0); Send(w.Take()); continue; }
					if (ses == null) break;
					ses.W = w;
					if ((status & 0x18) != 0) { ses.Reset((status & 0x10) == 0); w.EnvBytes(18, new byte[0], new byte[0]); }
					var r = new R(d);
					try
					{
						r.SkipHeaders();
						if (type == 0x01) ses.Batch(r.Uni((d.Length - r.P) / 2));
						else if (type == 0x03) Rpc(r);
						else if (type == 0x0E) Tm(r);
						else throw new SqlError(50000, "Unsupported request type " + type);
					}
					catch (Exception e) when (e is not IOException && e is not SocketException)
					{ var q = e as SqlError ?? new SqlError(50000, e.Message); w.Error(q.Number, q.Message); w.Done(0xFD, 2, 0, 0); }
					Send(w.Take());
				}
			}
		}
		catch (Exception e) when (e is SocketException || e is IOException || e is ObjectDisposedException) { }
		catch (Exception e) { Console.Error.WriteLine("connection failed: " + e); }
		finally { ses?.Dispose(); }
	}

	byte[] PreLogin()
	{
		var w = new W(); int off = 5 * 5 + 1;
		int[] tok = { 0, 1, 2, 3, 4 }, len = { 6, 1, 1, 4, 1 };
		for (int i = 0; i < 5; i++) { w.B(tok[i]); w.B(off >> 8); w.B(off); w.B(0); w.B(len[i]); off += len[i]; }
		// The encryption option is 2, which TDS defines as not supported, so this stub never
		// offers TLS, unlike SQL Server.
		w.B(0xFF); w.B(15); w.B(0); w.B(0x07); w.B(0xD0); w.B(0); w.B(0); w.B(2); w.B(0); w.I32(0); w.B(0);
		return w.Take();
	}

	void Login(byte[] d, W w)
	{
		// Only the packet size and the database name are read from LOGIN7. User name and password
		// are never checked, whereas SQL Server authenticates them. When no database is named, the
		// session opens master rather than the login's default database.
		var r = new R(d); int size = BitConverter.ToInt32(d, 8); if (size >= 512 && size <= 32767) pkt = size;
		int off = BitConverter.ToUInt16(d, 68), n = BitConverter.ToUInt16(d, 70); r.P = off;
		string db = n > 0 ? r.Uni(n) : "master";
		try { ses = new Session(srv.Db(db)); }
		catch (SqlError e) { w.Error(e.Number, e.Message, 14); w.Done(0xFD, 2, 0, 0); return; }
		w.LoginAck(); w.Env(1, db, "master"); w.Collate(); w.Env(2, "us_english", ""); w.Env(4, pkt.ToString(), pkt.ToString());
		w.Done(0xFD, 0, 0, 0);
	}

	void Rpc(R r)
	{
		int nl = r.U16(); string name = nl == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.Uni(nl);
		r.U16();
		var ps = new List<RpcParam>();
		while (!r.End && r.D[r.P] != 0xFF && r.D[r.P] != 0x80)
		{
			var p = new RpcParam { Name = r.BStr() }; p.Out = (r.B() & 1) != 0; (p.Value, p.T) = r.Param(); ps.Add(p);
		}
		ses.Rpc(name, ps);
	}

	void Tm(R r)
	{
		int t = r.U16();
		switch (t)
		{
			// The isolation-level byte is read and ignored here and on commit-and-begin, whereas
			// SQL Server applies it to the new transaction. Only begin, commit and rollback
			// requests are handled; savepoint or distributed-transaction requests raise error
			// 50000.
			case 5: r.B(); ses.Begin(); break;
			case 7: case 8:
				{ r.Uni(r.B() / 2); int flags = r.B(); if (t == 7) ses.Commit(true); else ses.Rollback(); if ((flags & 1) != 0) { r.B(); ses.Begin(); } break; } // the name's length is in bytes
			default: throw new SqlError(50000, "Unsupported transaction request " + t);
		}
		ses.W.Done(0xFD, 0, 0, 0);
	}
}

class RpcParam { public string Name; public bool Out; public object Value; public TT T; }
