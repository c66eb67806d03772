// Stand-in for Microsoft SQL Server for local runs and tests: speaks TDS on loopback, runs T-SQL translated to SQLite.
// This file: command line, listener, and the T-SQL built-in functions registered on every SQLite connection.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Data.Sqlite;

static class Program
{
	static int Main(string[] args)
	{
		string Arg(string n, string d) { int i = Array.IndexOf(args, n); return i >= 0 && i + 1 < args.Length ? args[i + 1] : d; }
		int port = int.Parse(Arg("--port", "14330"));
		var srv = new Server { Dir = Path.GetFullPath(Arg("--data", "data")) };
		string script = Arg("--script", null);
		if (script != null) srv.Script = File.ReadAllText(script);
		Directory.CreateDirectory(srv.Dir);
		var l = new TcpListener(IPAddress.Loopback, port); l.Start();
		Console.WriteLine($"listening on 127.0.0.1:{port}"); Console.Out.Flush();
		while (true)
		{
			var s = l.AcceptSocket(); s.NoDelay = true;
			new Thread(new Conn(s, srv).Run) { IsBackground = true }.Start();
		}
	}
}

// T-SQL built-ins that SQLite lacks or names differently; datetime values are kept as 'yyyy-MM-dd HH:mm:ss.fff' text.
static class Funcs
{
	static bool N(object o) => o == null || o is DBNull;
	static string S(object o) => W.ToStr(o);

	// ROUND(x, n) rounds half away from zero, also to tens and hundreds (n < 0).
	static object Round(object x, object n)
	{
		if (N(x) || N(n)) return null;
		decimal f = (decimal)Math.Pow(10, W.ToLong(n)), r = Math.Round(W.ToDec(x) * f, MidpointRounding.AwayFromZero) / f;
		return x is long ? (long)r : (double)r;
	}

	public static void Register(SqliteConnection c)
	{
		c.CreateFunction("tsql_len", (object s) => N(s) ? null : (object)(long)S(s).TrimEnd(' ').Length);
		c.CreateFunction("tsql_left", (object s, object n) => N(s) || N(n) ? null : S(s)[..(int)Math.Clamp(W.ToLong(n), 0, S(s).Length)]);
		c.CreateFunction("tsql_right", (object s, object n) => N(s) || N(n) ? null : S(s)[^(int)Math.Clamp(W.ToLong(n), 0, S(s).Length)..]);
		c.CreateFunction("tsql_charindex", (object a, object b) => N(a) || N(b) ? null : (object)(long)(S(b).IndexOf(S(a), StringComparison.OrdinalIgnoreCase) + 1));
		c.CreateFunction("tsql_square", (object x) => N(x) ? null : (object)(W.ToDouble(x) * W.ToDouble(x)));
		c.CreateFunction("tsql_round", (object x, object n) => Round(x, n));
		c.CreateFunction("tsql_getdate", () => W.Iso(DateTime.Now), false);
		c.CreateFunction("tsql_datetime", (object x) => N(x) ? null : W.ToDate(x) is DateTime d ? W.Iso(d) : throw new SqliteException($"Conversion failed when converting '{x}' to datetime.", 1));
		c.CreateFunction("tsql_bit", (object x) => N(x) ? null : (object)(W.ToDouble(x) != 0 ? 1L : 0L));
		c.CreateFunction("tsql_dec", (object x, long p, long s) => N(x) ? null : (object)(double)Math.Round(W.ToDec(x), (int)s, MidpointRounding.AwayFromZero));
	}
}
