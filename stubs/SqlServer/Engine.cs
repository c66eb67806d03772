// Stand-in for Microsoft SQL Server for local runs and tests: speaks TDS on loopback, runs T-SQL translated to SQLite.
// This file: databases (SQLite files built from the T-SQL script), stored procedures and the statement executor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SQLitePCL;

class Server
{
	public string Dir, Script;
	readonly Dictionary<string, Db> dbs = new(StringComparer.OrdinalIgnoreCase);
	public Db Db(string name)
	{
		// Unlike SQL Server, a name holding anything but letters, digits and underscores is
		// refused with error 4060. A name that passes but has no database is not refused; a new
		// database is built for it from the script.
		if (name.Length == 0 || name.Any(c => !char.IsLetterOrDigit(c) && c != '_')) throw new SqlError(4060, $"Cannot open database \"{name}\" requested by the login.");
		lock (dbs)
		{
			if (!dbs.TryGetValue(name, out var d)) { d = dbs[name] = new Db(Path.Combine(Dir, name + ".db")); if (!File.Exists(d.File)) d.Build(Script); }
			return d;
		}
	}
}

class Proc
{
	public List<(string name, TT t, List<Tok> def)> Params = new(); public List<List<Tok>> Body;

	// CREATE PROC[EDURE] name [(] @p type [= default] [OUTPUT], ... [)] AS [BEGIN] body [END]
	public static Proc Parse(List<Tok> ts, out string name)
	{
		var p = new Proc(); int i = 2; name = ts[i++].V;
		if (ts[i].Op("(")) i++;
		while (ts[i].K == K.Var)
		{
			string n = ts[i++].V[1..]; var t = TT.Parse(Tsql.TypeAt(ts, ref i)); List<Tok> def = null;
			if (ts[i].Op("=")) { def = new(); i++; while (!(ts[i].Op(",") || ts[i].Op(")") || ts[i].Is("AS") || ts[i].Is("OUTPUT") || ts[i].Is("OUT"))) def.Add(ts[i++]); }
			if (ts[i].Is("OUTPUT") || ts[i].Is("OUT")) i++;
			p.Params.Add((n, t, def));
			if (ts[i].Op(",")) i++;
		}
		while (!ts[i].Is("AS")) i++;
		var body = ts.Skip(i + 1).ToList();
		if (body.Count > 1 && body[0].Is("BEGIN") && body[^1].Is("END")) body = body.GetRange(1, body.Count - 2);
		p.Body = Tsql.Split(body);
		return p;
	}
}

class Db
{
	public string File; string building;
	Dictionary<string, Table> schema; readonly Dictionary<string, Proc> procs = new(StringComparer.OrdinalIgnoreCase);
	public Db(string f) { File = f; }

	public SqliteConnection Open()
	{
		var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = building ?? File, Pooling = false }.ToString());
		// Lock waits end with an error after 30 seconds, where SQL Server by default waits without
		// limit.
		c.Open(); Funcs.Register(c); raw.sqlite3_busy_timeout(c.Handle, 30000); raw.sqlite3_exec(c.Handle, "PRAGMA foreign_keys=ON");
		return c;
	}

	// Runs the script (batches separated by GO lines) into a new file, then moves it in place.
	public void Build(string script)
	{
		building = File + ".building"; foreach (var x in new[] { "", "-wal", "-shm" }) System.IO.File.Delete(building + x);
		int errors = 0;
		using (var c = Open())
		{
			raw.sqlite3_exec(c.Handle, "PRAGMA journal_mode=WAL; CREATE TABLE __tsql_procs(name TEXT PRIMARY KEY COLLATE NOCASE, src TEXT)");
			var ses = new Session(this, c);
			foreach (var b in Regex.Split(script ?? "", @"^\s*GO\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Where(b => b.Trim().Length > 0))
			{
				ses.W = new W(); ses.Batch(b);
				if (ses.LastError != null) { errors++; Console.Error.WriteLine($"script error: {ses.LastError.Message}\n  in batch: {b.Trim().Split('\n')[0]}"); }
			}
		}
		System.IO.File.Move(building, File, true); building = null; Changed();
		Console.Error.WriteLine($"built {File} from the script ({errors} errors)");
	}

	public void Changed() { lock (this) { schema = null; procs.Clear(); } }

	public Table Table(string name) { lock (this) return name != null && (schema ??= Load()).TryGetValue(name, out var t) ? t : null; }

	// Tables and views with their columns' SQL Server types (a view's computed columns get the type of their expression).
	Dictionary<string, Table> Load()
	{
		var s = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
		using var c = Open(); using var cmd = c.CreateCommand();
		cmd.CommandText = "SELECT name, type, sql FROM sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite%' AND name NOT LIKE '__tsql%' ORDER BY rowid";
		var list = new List<(string name, string type, string sql)>();
		using (var r = cmd.ExecuteReader()) while (r.Read()) list.Add((r.GetString(0), r.GetString(1), r.GetString(2)));
		foreach (var (name, type, sql) in list)
		{
			var t = s[name] = new Table { Name = name };
			cmd.CommandText = $"PRAGMA table_info(\"{name}\")";
			using (var r = cmd.ExecuteReader())
				while (r.Read())
					t.Cols.Add(new Col { Name = r.GetString(1), T = TT.Parse(r.GetString(2)), NotNull = r.GetInt64(3) != 0, Pk = r.GetInt64(5) != 0, Identity = r.GetInt64(5) != 0 && r.GetString(2) == "INTEGER" && sql.Contains("AUTOINCREMENT") });
			if (type == "view")
			{
				var ts = Tsql.Lex(sql); ts = ts.Skip(ts.FindIndex(x => x.Is("AS")) + 1).ToList();
				var cx = new Tsql.Ctx { Table = n => s.GetValueOrDefault(n) }; cx.Scan(ts); var items = Tsql.SelectList(ts);
				for (int i = 0; i < t.Cols.Count && i < items.Count; i++) t.Cols[i].T ??= Tsql.Infer(items[i].expr, 0, items[i].expr.Count, cx);
			}
		}
		return s;
	}

	public Proc Proc(string name)
	{
		lock (this)
		{
			if (procs.TryGetValue(name, out var p)) return p;
			using var c = Open(); using var cmd = c.CreateCommand();
			cmd.CommandText = "SELECT src FROM __tsql_procs WHERE name = $n"; cmd.Parameters.AddWithValue("$n", name);
			return cmd.ExecuteScalar() is string src ? procs[name] = global::Proc.Parse(Tsql.Lex(src), out _) : null;
		}
	}
}

class Var { public TT T; public object V; }

// One client connection's session: its SQLite connection, variables, options and transaction.
class Session : IDisposable
{
	public W W; public SqlError LastError;
	readonly Db db; readonly SqliteConnection cn; readonly sqlite3 h; readonly bool own;
	Dictionary<string, Var> vars = new(StringComparer.OrdinalIgnoreCase);
	bool fmtOnly, browse, noCount, inProc; int tranCount; long tranId; static long tranSeq;

	public Session(Db db, SqliteConnection c = null) { this.db = db; own = c == null; cn = c ?? db.Open(); h = cn.Handle; }
	public void Dispose() { if (own) cn.Dispose(); }
	bool InTran => raw.sqlite3_get_autocommit(h) == 0;

	public void Reset(bool tran)
	{
		vars.Clear(); fmtOnly = browse = noCount = false;
		if (tran && InTran) { Raw("ROLLBACK"); tranCount = 0; }
	}

	public void Batch(string sql)
	{
		LastError = null; vars.Clear();
		W.Done(0xFD, Run(Tsql.Split(Tsql.Lex(sql))) ? 0 : 2, 0, 0);
	}

	// An RPC: sp_executesql (statement, declarations, parameters) or a stored procedure by name; output parameters go back as RETURNVALUE.
	public void Rpc(string name, List<RpcParam> ps)
	{
		LastError = null; var saved = vars; bool nc = noCount, ok; vars = new(StringComparer.OrdinalIgnoreCase); inProc = true;
		try
		{
			if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
			{
				foreach (var p in ps.Skip(2)) vars[p.Name.TrimStart('@')] = new Var { T = p.T, V = p.Value };
				ok = Run(Tsql.Split(Tsql.Lex(ps.Count > 0 ? ps[0].Value as string ?? "" : "")));
			}
			else
			{
				var proc = db.Proc(Regex.Replace(name, @"^\[?dbo\]?\.|[\[\]]", "")) ?? throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
				foreach (var (pn, pt, def) in proc.Params)
				{
					var a = ps.FirstOrDefault(x => x.Name.TrimStart('@').Equals(pn, StringComparison.OrdinalIgnoreCase));
					// A parameter that the call leaves out and that has no default gets NULL here,
					// where SQL Server raises an error saying the procedure expects that
					// parameter.
					vars[pn] = new Var { T = pt, V = Coerce(a != null ? a.Value : def != null ? Eval(def) : null, pt) };
				}
				ok = Run(proc.Body);
			}
			W.B(0x79); W.I32(ok ? 0 : -6);
			for (int i = 0; i < ps.Count; i++)
				if (ps[i].Out && vars.TryGetValue(ps[i].Name.TrimStart('@'), out var v))
				{ W.B(0xAC); W.U16(i); W.BStr(ps[i].Name); W.B(1); W.I32(0); W.U16(1); W.TypeInfo(ps[i].T); W.Value(ps[i].T, v.V); }
		}
		finally { vars = saved; inProc = false; noCount = nc; }
		W.Done(0xFE, ok ? 0 : 2, 0, 0);
	}

	// Runs statements in order; the first error is reported and stops the rest.
	bool Run(List<List<Tok>> stmts)
	{
		foreach (var s in stmts)
		{
			// The first failing statement ends the whole batch or procedure. SQL Server ends only
			// the statement for many errors, such as a duplicate key, and runs the statements
			// after it.
			try { Exec(s); }
			catch (Exception x) when (x is SqlError || x is SqliteException || x is FormatException || x is InvalidCastException || x is OverflowException || x is ArgumentException)
			{
				var e = x as SqlError ?? new SqlError(x is ArgumentException ? 102 : 50000, x is ArgumentException ? "Incorrect syntax near: " + Tsql.Join(s) : x.Message);
				LastError = e; W.Error(e.Number, e.Message, e.Number == 2627 ? 14 : 16); return false;
			}
		}
		return true;
	}

	void Done(int cmd, long count) => W.Done(inProc ? 0xFF : 0xFD, 1 | (noCount ? 0 : 0x10), cmd, count);

	void Exec(List<Tok> s)
	{
		switch (s[0].U)
		{
			case "SELECT": Select(s); break;
			case "INSERT": case "UPDATE": case "DELETE":
				if (!fmtOnly) { Raw(Tsql.Translate(s, Cx(s))); Done(s[0].U == "INSERT" ? 0xC3 : s[0].U == "DELETE" ? 0xC4 : 0xC5, raw.sqlite3_changes(h)); }
				break;
			case "DECLARE":
				for (int i = 1; i < s.Count && s[i].K == K.Var;) { string n = s[i++].V[1..]; vars[n] = new Var { T = TT.Parse(Tsql.TypeAt(s, ref i)) }; if (i < s.Count && s[i].Op(",")) i++; }
				break;
			case "SET":
				if (s[1].K == K.Var) { var v = vars.TryGetValue(s[1].V[1..], out var x) ? x : vars[s[1].V[1..]] = new Var(); v.V = Coerce(Eval(s.Skip(3).ToList()), v.T); }
				else if (s[1].Is("NOCOUNT")) noCount = s[^1].Is("ON");
				else if (s[1].Is("FMTONLY")) fmtOnly = s[^1].Is("ON");
				else if (s[1].Is("NO_BROWSETABLE")) browse = s[^1].Is("ON");
				break; // other SET options (IDENTITY_INSERT, ANSI_NULLS, ...) need nothing here
			case "BEGIN": if (s.Count > 1) Begin(); break;
			case "COMMIT": Commit(false); break;
			case "ROLLBACK": Rollback(); break;
			case "CREATE": Create(Tsql.Prep(s)); break;
			// PRINT sends no message to the client, unlike SQL Server.
			case "END": case "PRINT": break;
			// Statements that SQL Server runs, such as IF, WHILE, EXEC, RETURN, ALTER and DROP,
			// fail here with error 156.
			default: throw new SqlError(156, $"Incorrect syntax near the keyword '{s[0].V}' (not supported by the SQLite stand-in).");
		}
	}

	Tsql.Ctx Cx(List<Tok> s)
	{
		var c = new Tsql.Ctx { Table = db.Table, Var = n => vars.TryGetValue(n.TrimStart('@'), out var v) ? v.T : null }; c.Scan(s); return c;
	}

	void Select(List<Tok> s)
	{
		var (cols, rows) = Query(Tsql.Translate(s, Cx(s)), fmtOnly);
		W.ColMeta(cols, browse);
		foreach (var row in rows) { W.B(0xD1); for (int i = 0; i < cols.Count; i++) W.Value(cols[i].T, row[i], cols[i].Nullable); }
		Done(0xC1, rows.Count);
	}

	// Runs a query and describes its columns with SQL Server types: a table or view column keeps its declared type,
	// an expression gets the type of its T-SQL expression, else the type of the values it holds.
	(List<CM> cols, List<object[]> rows) Query(string sql, bool noRows)
	{
		var st = Prepare(sql); var rows = new List<object[]>();
		try
		{
			int n = raw.sqlite3_column_count(st), rc;
			while (!noRows && (rc = raw.sqlite3_step(st)) != raw.SQLITE_DONE)
			{
				if (rc != raw.SQLITE_ROW) throw Err();
				rows.Add(Enumerable.Range(0, n).Select(i => raw.sqlite3_column_type(st, i) switch
				{
					raw.SQLITE_INTEGER => raw.sqlite3_column_int64(st, i),
					raw.SQLITE_FLOAT => raw.sqlite3_column_double(st, i),
					raw.SQLITE_TEXT => raw.sqlite3_column_text(st, i).utf8_to_string(),
					raw.SQLITE_BLOB => raw.sqlite3_column_blob(st, i).ToArray(),
					_ => (object)null
				}).ToArray());
			}
			var cols = new List<CM>(); List<(List<Tok> expr, string alias)> items = null; Tsql.Ctx cx = null;
			for (int i = 0; i < n; i++)
			{
				var c = new CM { Name = raw.sqlite3_column_name(st, i).utf8_to_string(), T = TT.Parse(raw.sqlite3_column_decltype(st, i).utf8_to_string()) };
				string orig = raw.sqlite3_column_origin_name(st, i).utf8_to_string(); var tbl = db.Table(raw.sqlite3_column_table_name(st, i).utf8_to_string()); var col = tbl?.Get(orig);
				if (col != null) { c.Table = tbl.Name; c.BaseCol = col.Name; c.Nullable = !col.NotNull && !col.Pk; c.Identity = col.Identity; c.Key = col.Pk; c.Updatable = !col.Identity; c.T = col.T ?? c.T; }
				if (c.T == null || col == null)
				{
					if (items == null) { var ts = Tsql.Lex(sql); items = Tsql.SelectList(ts); cx = Cx(ts); if (items.Any(x => x.expr.Count > 0 && x.expr[^1].Op("*"))) items.Clear(); }
					if (i < items.Count)
					{
						c.T ??= Tsql.Infer(items[i].expr, 0, items[i].expr.Count, cx);
						if (items[i].alias == null && !(items[i].expr.Count > 0 && items[i].expr[^1].Name)) c.Name = ""; // SQL Server leaves expressions unnamed
					}
				}
				var vals = rows.Select(r => r[i]).Where(v => v != null).ToList();
				// A column with no declared or inferred type takes its type from the values
				// returned, so its described type can change with the rows, which SQL Server's
				// metadata does not.
				c.T ??= vals.Count == 0 ? TT.Str : vals.All(v => v is long) ? (vals.All(v => (long)v is >= int.MinValue and <= int.MaxValue) ? TT.Int : new TT("bigint"))
					: vals.All(v => v is long || v is double) ? TT.Float : vals.All(v => v is string x && Regex.IsMatch(x, @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$")) ? TT.Date : TT.Str;
				if (vals.Count < rows.Count) c.Nullable = true;
				if (c.T.IsStr && c.T.L >= 0 && vals.Any(v => W.ToStr(v).Length > c.T.L)) c.T = new TT("nvarchar", vals.Max(v => W.ToStr(v).Length) > 4000 ? -1 : 4000);
				cols.Add(c);
			}
			return (cols, rows);
		}
		finally { raw.sqlite3_finalize(st); }
	}

	// Prepares one statement and binds its @variables from the session's variables (missing ones are NULL).
	sqlite3_stmt Prepare(string sql)
	{
		if (raw.sqlite3_prepare_v2(h, sql, out var st) != 0) throw Err(sql);
		for (int i = 1; i <= raw.sqlite3_bind_parameter_count(st); i++)
		{
			switch (vars.GetValueOrDefault(raw.sqlite3_bind_parameter_name(st, i).utf8_to_string()[1..])?.V)
			{
				case null: raw.sqlite3_bind_null(st, i); break;
				case long l: raw.sqlite3_bind_int64(st, i, l); break;
				case double d: raw.sqlite3_bind_double(st, i, d); break;
				case byte[] b: raw.sqlite3_bind_blob(st, i, b); break;
				case var v: raw.sqlite3_bind_text(st, i, W.ToStr(v)); break;
			}
		}
		return st;
	}

	void Raw(string sql)
	{
		var st = Prepare(sql);
		try { int rc; while ((rc = raw.sqlite3_step(st)) == raw.SQLITE_ROW) { } if (rc != raw.SQLITE_DONE) throw Err(); }
		finally { raw.sqlite3_finalize(st); }
	}

	// SQLite's error as a SQL Server error number.
	SqlError Err(string sql = null)
	{
		int ext = raw.sqlite3_extended_errcode(h); string m = raw.sqlite3_errmsg(h).utf8_to_string();
		// Errors with no mapping here are reported as number 50000 with SQLite's own message, not
		// with the number SQL Server would give.
		return new SqlError(ext is 1555 or 2067 ? 2627 : ext is 787 or 275 ? 547 : ext == 1299 ? 515 : m.StartsWith("no such table") ? 208 : m.StartsWith("no such column") ? 207 : m.Contains("syntax error") ? 102 : 50000,
			(ext is 1555 or 2067 ? "Violation of PRIMARY KEY or UNIQUE KEY constraint. Cannot insert duplicate key. " : ext is 787 or 275 ? "The statement conflicted with a FOREIGN KEY or CHECK constraint. " : "") + m + (sql != null ? " in: " + sql : ""));
	}

	object Eval(List<Tok> expr) { var (_, rows) = Query("SELECT " + Tsql.Translate(expr, Cx(expr)), false); return rows.Count > 0 ? rows[0][0] : null; }

	// Converts a value to what SQLite stores for a SQL Server type.
	static object Coerce(object v, TT t)
	{
		if (v == null || t == null || v is byte[]) return v;
		if (t.B == "bit") return W.ToDouble(v) != 0 ? 1L : 0L;
		if (t.IsInt) return W.ToLong(v);
		if (t.B == "datetime") return W.ToDate(v) is DateTime d ? W.Iso(d) : v;
		return t.IsStr ? W.ToStr(v) : t.B == "decimal" && v is string ? (double)W.ToDec(v) : W.ToDouble(v);
	}

	public void Begin()
	{
		if (tranCount++ > 0) return;
		// BEGIN IMMEDIATE takes SQLite's write lock on the whole database at once, so while one
		// session's transaction is open every other session's writes wait, unlike SQL Server's row
		// and page locks.
		if (!InTran) Raw("BEGIN IMMEDIATE");
		tranId = ++tranSeq; W.EnvBytes(8, BitConverter.GetBytes(tranId), new byte[0]);
	}

	public void Commit(bool all)
	{
		if (tranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
		if (--tranCount > 0 && !all) return;
		tranCount = 0; if (InTran) Raw("COMMIT");
		W.EnvBytes(9, new byte[0], BitConverter.GetBytes(tranId));
	}

	public void Rollback()
	{
		if (tranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
		tranCount = 0; if (InTran) Raw("ROLLBACK");
		W.EnvBytes(10, new byte[0], BitConverter.GetBytes(tranId));
	}

	void Create(List<Tok> s)
	{
		if (s[1].Is("PROC") || s[1].Is("PROCEDURE"))
		{
			Proc.Parse(s, out var name);
			using var cmd = cn.CreateCommand(); cmd.CommandText = "INSERT OR REPLACE INTO __tsql_procs(name, src) VALUES ($n, $s)";
			cmd.Parameters.AddWithValue("$n", name); cmd.Parameters.AddWithValue("$s", Tsql.Join(s)); cmd.ExecuteNonQuery();
		}
		else if (s[1].Is("TABLE")) CreateTable(s);
		else if (s[1].Is("VIEW")) { int a = s.FindIndex(x => x.Is("AS")) + 1; var body = s.Skip(a).ToList(); Raw(Tsql.Join(s.Take(a)) + " " + Tsql.Translate(body, Cx(body))); }
		else Raw(Tsql.Join(s.Where(x => !x.Is("CLUSTERED") && !x.Is("NONCLUSTERED"))));
		db.Changed();
	}

	// CREATE TABLE: keeps the T-SQL type names (SQLite takes their affinity; the types come back as declared types),
	// makes the IDENTITY column an AUTOINCREMENT rowid, makes text columns case-insensitive like SQL Server's default collation.
	void CreateTable(List<Tok> s)
	{
		int open = s.FindIndex(x => x.Op("(")); string name = s[open - 1].V, identity = null, pkCol = null; long seed = 1;
		var defs = Tsql.Args(s, open, Tsql.Close(s, open)).Select(d => d.Where(x => !x.Is("CLUSTERED") && !x.Is("NONCLUSTERED")).ToList()).ToList();
		List<string> PkCols(List<Tok> d) { int k = d.FindIndex(x => x.Is("PRIMARY")), o = k < 0 ? -1 : d.FindIndex(k, x => x.Op("(")); return k < 0 ? null : o < 0 ? new() { d[0].V } : Tsql.Args(d, o, Tsql.Close(d, o)).Select(x => x[0].V).ToList(); }
		foreach (var d in defs) if (PkCols(d) is { } pc) pkCol = pc.Count == 1 ? pc[0] : "";
		var outDefs = new List<string>();
		foreach (var d in defs)
		{
			if (d[0].Is("CONSTRAINT") || d[0].Is("PRIMARY") || d[0].Is("FOREIGN") || d[0].Is("UNIQUE") || d[0].Is("CHECK"))
			{
				if (!(PkCols(d) is { Count: 1 } pc && pc[0].Equals(identity, StringComparison.OrdinalIgnoreCase))) outDefs.Add(Tsql.Join(d));
				continue;
			}
			int i = 1; string type = Tsql.TypeAt(d, ref i); var rest = d.Skip(i).ToList(); var tt = TT.Parse(type);
			int id = rest.FindIndex(x => x.Is("IDENTITY")), pk = rest.FindIndex(x => x.Is("PRIMARY"));
			if (id >= 0 && (pkCol == null || pkCol.Equals(d[0].V, StringComparison.OrdinalIgnoreCase)))
			{
				identity = d[0].V; if (id + 1 < rest.Count && rest[id + 1].Op("(")) seed = long.Parse(rest[id + 2].V);
				outDefs.Add(new Tok(K.QId, identity) + " INTEGER PRIMARY KEY AUTOINCREMENT"); continue;
			}
			if (id >= 0) rest.RemoveRange(id, rest[id + 1].Op("(") ? Tsql.Close(rest, id + 1) - id + 1 : 1);
			// DEFAULT GETDATE() becomes SQLite's local time, in the text form datetime values are kept in.
			string def = Tsql.Join(rest).Replace("GETDATE ( )", "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))", StringComparison.OrdinalIgnoreCase);
			// SQLite's NOCASE folds only ASCII letters, so text with other letters still compares
			// case-sensitively, unlike SQL Server's default collation.
			outDefs.Add($"{new Tok(K.QId, d[0].V)} {(type.EndsWith("(-1)") ? "ntext" : type)}{(tt != null && tt.IsStr ? " COLLATE NOCASE" : "")} {def}");
		}
		Raw($"CREATE TABLE {new Tok(K.QId, name)} ({string.Join(", ", outDefs)})");
		// Only the seed is honoured: new values step by one whatever increment IDENTITY declares.
		if (identity != null && seed != 1) Raw($"INSERT INTO sqlite_sequence(name, seq) VALUES ('{name}', {seed - 1})");
	}
}
