// Stand-in for Microsoft SQL Server for local runs and tests: speaks TDS on loopback, runs T-SQL translated to SQLite.
// This file: T-SQL lexer, statement splitter, T-SQL -> SQLite translator and SQL Server type inference.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

enum K { Word, QId, Str, Num, Var, Op }

class Tok
{
	public K K; public string V;
	public Tok(K k, string v) { K = k; V = v; }
	public bool Is(string w) => K == K.Word && string.Equals(V, w, StringComparison.OrdinalIgnoreCase);
	public bool Op(string o) => K == K.Op && V == o;
	public bool Name => K == K.Word || K == K.QId;
	public string U => V.ToUpperInvariant();
	public override string ToString() => K == K.QId ? "\"" + V.Replace("\"", "\"\"") + "\"" : K == K.Str ? "'" + V.Replace("'", "''") + "'" : K == K.Var ? V.ToLowerInvariant() : V;
}

class SqlError : Exception { public int Number; public SqlError(int n, string m) : base(m) { Number = n; } }

// A SQL Server type: B is int, bigint, smallint, tinyint, bit, float, real, decimal, money, nvarchar (L = -1 for max) or datetime.
class TT
{
	public string B; public int L, P, S;
	public TT(string b, int l = 0, int p = 0, int s = 0) { B = b; L = l; P = p; S = s; }
	static readonly string[] Order = { "nvarchar", "bit", "tinyint", "smallint", "int", "bigint", "money", "decimal", "real", "float", "datetime" };
	public bool IsStr => B == "nvarchar";
	public bool IsInt => Array.IndexOf(Order, B) is >= 1 and <= 5;
	public static TT Max(TT a, TT b) => a == null ? b : b == null ? a : Array.IndexOf(Order, b.B) > Array.IndexOf(Order, a.B) ? b : a;
	public static readonly TT Int = new("int"), Float = new("float"), Str = new("nvarchar", 4000), Date = new("datetime");

	public static TT Parse(string t)
	{
		if (string.IsNullOrWhiteSpace(t)) return null;
		t = t.Trim().ToLowerInvariant(); int a = t.IndexOf('('); string n = a < 0 ? t : t[..a].Trim();
		var args = a < 0 ? new int[0] : t[(a + 1)..].TrimEnd(')').Split(',').Select(x => int.TryParse(x.Trim(), out var v) ? v : -1).ToArray();
		int A(int i, int d) => args.Length > i ? args[i] : d;
		switch (n)
		{
			case "int": case "integer": return Int;
			case "bigint": case "smallint": case "tinyint": case "bit": case "float": case "real": case "datetime": case "money": return new TT(n);
			case "decimal": case "numeric": return new TT("decimal", 0, A(0, 18), A(1, 0));
			// date, smalldatetime and datetime2 all collapse to datetime here. SQL Server keeps
			// them as distinct types with their own ranges and precisions.
			case "date": case "smalldatetime": case "datetime2": return Date;
			case "text": case "ntext": return new TT("nvarchar", -1);
			// char, nchar, varchar and nvarchar all become nvarchar of the given length, and any
			// length over 4000 becomes nvarchar(max). SQL Server keeps fixed-length and
			// non-Unicode types apart from nvarchar.
			case "varchar": case "nvarchar": case "char": case "nchar": int l = A(0, n.EndsWith("varchar") ? 4000 : 1); return new TT("nvarchar", l > 4000 ? -1 : l);
		}
		// An unknown type name falls back on a substring guess or on null, whereas SQL Server
		// raises an error for a type it does not know.
		return n.Contains("char") || n.Contains("text") ? Str : n.Contains("int") ? Int : n.Contains("real") || n.Contains("floa") || n.Contains("doub") ? Float : null;
	}
}

class Col { public string Name; public TT T; public bool NotNull, Pk, Identity; }
class Table { public string Name; public List<Col> Cols = new(); public Col Get(string n) => Cols.FirstOrDefault(c => c.Name.Equals(n, StringComparison.OrdinalIgnoreCase)); }

static class Tsql
{
	static readonly HashSet<string> Kw = new(StringComparer.OrdinalIgnoreCase) {
		"SELECT","FROM","WHERE","AND","OR","NOT","ON","AS","WHEN","THEN","ELSE","END","CASE","IN","LIKE","IS","NULL","BETWEEN","SET","VALUES","ORDER",
		"BY","GROUP","HAVING","JOIN","INNER","LEFT","RIGHT","OUTER","FULL","CROSS","UNION","ALL","DISTINCT","INTO","EXISTS","ASC","DESC","LIMIT","COLLATE" };

	public static List<Tok> Lex(string s)
	{
		var r = new List<Tok>(); int i = 0, n = s.Length;
		while (i < n)
		{
			char c = s[i]; int st = i;
			if (char.IsWhiteSpace(c)) { i++; continue; }
			if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
			if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? n : e + 2; continue; }
			if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') c = s[++i];
			if (c == '\'' || c == '[' || c == '"')
			{
				char close = c == '[' ? ']' : c; var sb = new StringBuilder(); i++;
				while (i < n) { if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; } sb.Append(s[i++]); }
				r.Add(new Tok(c == '\'' ? K.Str : K.QId, sb.ToString()));
			}
			else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
			{
				while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
				if (i + 1 < n && (s[i] == 'e' || s[i] == 'E') && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+')) { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
				r.Add(new Tok(K.Num, s[st..i]));
			}
			else if (char.IsLetter(c) || c == '_' || c == '#' || c == '@')
			{
				i++; while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$' || s[i] == '@')) i++;
				r.Add(new Tok(c == '@' ? K.Var : K.Word, s[st..i]));
			}
			else
			{
				string two = i + 1 < n ? s.Substring(i, 2) : "";
				if (two is "<=" or ">=" or "<>" or "!=" or "||") { r.Add(new Tok(K.Op, two)); i += 2; } else { r.Add(new Tok(K.Op, c.ToString())); i++; }
			}
		}
		return r;
	}

	public static int Close(List<Tok> t, int open)
	{
		for (int i = open, d = 0; i < t.Count; i++) { if (t[i].Op("(")) d++; else if (t[i].Op(")") && --d == 0) return i; }
		return t.Count - 1;
	}

	// Splits a batch into statements: T-SQL needs no semicolons between them.
	public static List<List<Tok>> Split(List<Tok> ts)
	{
		var res = new List<List<Tok>>(); var cur = new List<Tok>();
		int depth = 0, cases = 0; string kind = null; bool sawSet = false, sawBody = false, whole = false;
		void Flush() { if (cur.Count > 0) res.Add(cur); cur = new List<Tok>(); kind = null; sawSet = sawBody = whole = false; }
		for (int i = 0; i < ts.Count; i++)
		{
			var t = ts[i]; string w = t.K == K.Word ? t.U : "", prev = i > 0 ? ts[i - 1].V.ToUpperInvariant() : "";
			if (t.Op("(")) depth++; else if (t.Op(")")) depth--;
			if (w == "CASE") cases++;
			if (whole || depth > 0) { if (w == "END" && cases > 0) cases--; cur.Add(t); continue; }
			if (t.Op(";")) { Flush(); continue; }
			bool starts = false;
			switch (w)
			{
				case "SELECT": starts = prev is not ("UNION" or "ALL" or "EXCEPT" or "INTERSECT") && !(kind == "INSERT" && !sawBody); sawBody = true; break;
				case "VALUES": sawBody = true; break;
				case "SET": starts = !(kind == "UPDATE" && !sawSet); sawSet = true; break;
				case "END": if (cases > 0) cases--; else starts = true; break;
				case "INSERT": case "UPDATE": case "DELETE": case "DECLARE": case "BEGIN": case "COMMIT": case "ROLLBACK": case "CREATE": case "EXEC": case "EXECUTE": case "DROP": case "PRINT": starts = true; break;
			}
			if (starts) Flush();
			if (cur.Count == 0)
			{
				kind = w;
				whole = w == "CREATE" && i + 1 < ts.Count && (ts[i + 1].Is("VIEW") || ts[i + 1].Is("PROC") || ts[i + 1].Is("PROCEDURE"));
			}
			cur.Add(t);
			// A block's BEGIN or END stands alone; BEGIN TRAN[SACTION] [name] is one statement.
			if ((w == "BEGIN" && !(i + 1 < ts.Count && (ts[i + 1].Is("TRAN") || ts[i + 1].Is("TRANSACTION")))) || (w == "END" && starts)) Flush();
		}
		Flush();
		return res;
	}

	public static string Join(IEnumerable<Tok> ts) => string.Join(" ", ts);

	// Reads a type name at ts[i..] with its optional (n[,m]) or (max), as text; (max) becomes (-1).
	public static string TypeAt(List<Tok> ts, ref int i)
	{
		var sb = new StringBuilder(ts[i++].V);
		if (i < ts.Count && ts[i].Op("("))
		{
			int e = Close(ts, i); sb.Append("(" + string.Join(",", ts.Skip(i + 1).Take(e - i - 1).Where(x => !x.Op(",")).Select(x => x.Is("max") ? "-1" : x.V)) + ")"); i = e + 1;
		}
		return sb.ToString();
	}

	public static List<List<Tok>> Args(List<Tok> ts, int open, int close)
	{
		var r = new List<List<Tok>>(); var cur = new List<Tok>();
		for (int k = open + 1, d = 0; k < close; k++)
		{
			if (ts[k].Op("(")) d++; else if (ts[k].Op(")")) d--;
			if (d == 0 && ts[k].Op(",")) { r.Add(cur); cur = new List<Tok>(); } else cur.Add(ts[k]);
		}
		if (cur.Count > 0 || r.Count > 0) r.Add(cur);
		return r;
	}

	// What a statement can see: tables by name, variables, and the tables and derived tables it reads, by alias.
	public class Ctx
	{
		public Func<string, Table> Table = n => null;
		public Func<string, TT> Var = n => null;
		public Dictionary<string, Table> Alias = new(StringComparer.OrdinalIgnoreCase);
		public List<Table> Tables = new();

		public void Scan(List<Tok> ts)
		{
			for (int i = 0; i + 1 < ts.Count; i++)
			{
				if (!(ts[i].Is("FROM") || ts[i].Is("JOIN") || ts[i].Is("UPDATE") || ts[i].Is("INTO") || (ts[i].Op(",") && Tables.Count > 0))) continue;
				int j = i + 1; Table t;
				if (ts[j].Op("(") && j + 1 < ts.Count && ts[j + 1].Is("SELECT"))
				{
					j = Close(ts, j); var sub = ts.GetRange(i + 2, j - i - 2); var sc = new Ctx { Table = Table, Var = Var }; sc.Scan(sub);
					t = new Table();
					foreach (var (e, al) in SelectList(sub)) t.Cols.Add(new Col { Name = al ?? (e.Count > 0 && e[^1].Name ? e[^1].V : ""), T = Infer(e, 0, e.Count, sc) });
				}
				else
				{
					if (!ts[j].Name || (t = Table(ts[j].V)) == null) continue;
					Alias[t.Name] = t;
				}
				Tables.Add(t);
				int k = j + 1; if (k < ts.Count && ts[k].Is("AS")) k++;
				if (k < ts.Count && ts[k].Name && !Kw.Contains(ts[k].V)) Alias[ts[k].V] = t;
			}
		}

		public TT Column(string q, string c) =>
			q != null ? (Alias.TryGetValue(q, out var t) ? t.Get(c)?.T : null) : Tables.Select(x => x.Get(c)).FirstOrDefault(x => x != null)?.T;
	}

	static readonly Dictionary<string, string> Fn = new(StringComparer.OrdinalIgnoreCase) {
		{"ISNULL","ifnull"},{"LEN","tsql_len"},{"LEFT","tsql_left"},{"RIGHT","tsql_right"},{"CHARINDEX","tsql_charindex"},{"SUBSTRING","substr"},
		{"CEILING","ceil"},{"ATN2","atan2"},{"POWER","pow"},{"SQUARE","tsql_square"},{"GETDATE","tsql_getdate"},{"SCOPE_IDENTITY","last_insert_rowid"},{"ROUND","tsql_round"} };

	// Translates one statement to SQLite.
	public static string Translate(List<Tok> ts, Ctx cx)
	{
		ts = Prep(ts);
		var concat = new HashSet<int>(); MarkConcat(ts, 0, ts.Count, cx, concat);
		var sb = new StringBuilder(); var scopes = new List<(int depth, string limit)>(); int depth = 0;
		void CloseScopes(int d) { for (int k = scopes.Count - 1; k >= 0 && scopes[k].depth >= d; k--) { if (scopes[k].limit != null) sb.Append(" LIMIT " + scopes[k].limit); scopes.RemoveAt(k); } }
		for (int i = 0; i < ts.Count; i++)
		{
			var t = ts[i];
			if (t.Op("(")) depth++;
			if (t.Op(")")) CloseScopes(depth--);
			if (t.Is("UNION")) CloseScopes(depth);
			if (t.Is("SELECT"))
			{
				// TOP n becomes LIMIT n at the end of this SELECT.
				sb.Append(" SELECT"); string lim = null;
				if (i + 1 < ts.Count && ts[i + 1].Is("DISTINCT")) sb.Append(" " + ts[++i].V);
				if (i + 1 < ts.Count && ts[i + 1].Is("TOP"))
				{
					i += 2;
					if (ts[i].Op("(")) { int e = Close(ts, i); lim = Translate(ts.GetRange(i + 1, e - i - 1), cx); i = e; } else lim = ts[i].ToString();
				}
				scopes.Add((depth, lim)); continue;
			}
			if (t.K == K.Word && i + 1 < ts.Count && ts[i + 1].Op("("))
			{
				int e = Close(ts, i + 1);
				if (t.Is("CAST") || t.Is("CONVERT"))
				{
					List<Tok> expr, typ;
					if (t.Is("CAST")) { int a = ts.FindLastIndex(e, e - i, x => x.Is("AS")); expr = ts.GetRange(i + 2, a - i - 2); typ = ts.GetRange(a + 1, e - a - 1); }
					else { var args = Args(ts, i + 1, e); typ = args[0]; expr = args[1]; }
					int ti = 0; string tn = TypeAt(typ, ref ti); var tt = TT.Parse(tn); string x = Translate(expr, cx);
					sb.Append(tt?.B switch { "datetime" => $" tsql_datetime({x})", "bit" => $" tsql_bit({x})", "decimal" => $" tsql_dec({x},{tt.P},{tt.S})", _ => $" CAST({x} AS {tn})" });
					i = e; continue;
				}
				sb.Append(" " + (Fn.TryGetValue(t.V, out var f) ? f : t.V)); continue;
			}
			// @@IDENTITY and SCOPE_IDENTITY both map to last_insert_rowid(), which gives 0 when
			// nothing has been inserted and ignores scope. SQL Server gives NULL in that case and
			// tells the two apart. @@ROWCOUNT maps to changes(), which counts only rows touched by
			// INSERT, UPDATE or DELETE, whereas SQL Server also sets @@ROWCOUNT after a SELECT.
			sb.Append(t.K == K.Var && t.U == "@@IDENTITY" ? " last_insert_rowid()" : t.K == K.Var && t.U == "@@ROWCOUNT" ? " changes()" : t.Op("+") && concat.Contains(i) ? " ||" : " " + t);
		}
		CloseScopes(0);
		return sb.ToString().Trim();
	}

	// Drops dbo. prefixes; adds the FROM and INTO that T-SQL lets DELETE and INSERT leave out.
	public static List<Tok> Prep(List<Tok> ts)
	{
		var r = new List<Tok>();
		for (int i = 0; i < ts.Count; i++)
		{
			if (ts[i].Name && ts[i].V.Equals("dbo", StringComparison.OrdinalIgnoreCase) && i + 1 < ts.Count && ts[i + 1].Op(".")) { i++; continue; }
			r.Add(ts[i]);
			if (i == 0 && i + 1 < ts.Count && (ts[0].Is("DELETE") && !ts[1].Is("FROM") || ts[0].Is("INSERT") && !ts[1].Is("INTO"))) r.Add(new Tok(K.Word, ts[0].Is("DELETE") ? "FROM" : "INTO"));
		}
		return r;
	}

	static bool Boundary(Tok t) => t.K == K.Op && t.V is "," or "=" or "<" or ">" or "<=" or ">=" or "<>" or "!=" or ";" || t.K == K.Word && Kw.Contains(t.V);

	// Marks the '+' that join strings: in a chain of operands joined by '+', if one operand is a string, every '+' is.
	static bool MarkConcat(List<Tok> ts, int a, int b, Ctx cx, HashSet<int> concat)
	{
		bool anyStr = false; var pluses = new List<int>(); var ops = new List<(int, int)>(); int opStart = a;
		bool Seg(int end)
		{
			ops.Add((opStart, end)); bool s = ops.Any(o => IsStr(ts, o.Item1, o.Item2, cx, concat)) && (pluses.Count > 0 || ops.Count == 1);
			if (s) foreach (var p in pluses) concat.Add(p);
			pluses.Clear(); ops.Clear(); return s;
		}
		for (int i = a; i < b; i++)
		{
			if (ts[i].Op("(")) { int e = Close(ts, i); MarkConcat(ts, i + 1, e, cx, concat); i = e; }
			else if (Boundary(ts[i])) { anyStr |= Seg(i); opStart = i + 1; }
			else if (ts[i].Op("+")) { pluses.Add(i); ops.Add((opStart, i)); opStart = i + 1; }
		}
		return anyStr | Seg(b);
	}

	static readonly HashSet<string> StrFns = new(StringComparer.OrdinalIgnoreCase) { "LEFT", "RIGHT", "SUBSTRING", "UPPER", "LOWER", "LTRIM", "RTRIM", "REPLACE" };

	static bool IsStr(List<Tok> ts, int a, int b, Ctx cx, HashSet<int> concat)
	{
		if (b <= a) return false;
		for (int i = a; i < b; i++) { if (ts[i].Op("(")) i = Close(ts, i); else if (ts[i].K == K.Op && ts[i].V is "*" or "/" or "%" or "-") return false; }
		var t = ts[a];
		if (t.K == K.Str) return b == a + 1;
		if (t.K == K.Var) return b == a + 1 && (cx.Var(t.V)?.IsStr ?? false);
		if (t.Op("(")) return Close(ts, a) == b - 1 && MarkConcat(ts, a + 1, b - 1, cx, concat);
		if (t.K == K.Word && a + 1 < b && ts[a + 1].Op("("))
		{
			int e = Close(ts, a + 1), ti; if (e != b - 1) return false;
			if (StrFns.Contains(t.V)) return true;
			if (t.Is("CAST")) { ti = ts.FindLastIndex(e, e - a, x => x.Is("AS")) + 1; return TT.Parse(TypeAt(ts, ref ti))?.IsStr ?? false; }
			if (t.Is("CONVERT")) { ti = a + 2; return TT.Parse(TypeAt(ts, ref ti))?.IsStr ?? false; }
			if (t.Is("ISNULL") || t.Is("COALESCE")) { var args = Args(ts, a + 1, e); return IsStr(ts, a + 2, a + 2 + args[0].Count, cx, concat); }
			return false;
		}
		if (t.Name && b == a + 1) return cx.Column(null, t.V)?.IsStr ?? false;
		if (t.Name && b == a + 3 && ts[a + 1].Op(".")) return cx.Column(t.V, ts[a + 2].V)?.IsStr ?? false;
		return false;
	}

	// ---------------- type inference, on translated SQLite text ----------------

	// The select list of the first SELECT at top level: each item's tokens and alias.
	public static List<(List<Tok> expr, string alias)> SelectList(List<Tok> ts)
	{
		var r = new List<(List<Tok>, string)>(); int i = ts.FindIndex(x => x.Is("SELECT")) + 1; if (i == 0) return r;
		if (i < ts.Count && ts[i].Is("DISTINCT")) i++;
		var cur = new List<Tok>();
		void Add()
		{
			int n = cur.Count; string al = null; if (n == 0) return;
			var p = n >= 2 ? cur[n - 2] : null; bool asAl = p != null && p.Is("AS");
			if (p != null && cur[n - 1].Name && !Kw.Contains(cur[n - 1].V) && (asAl || (p.K == K.Op ? p.Op(")") : p.K != K.Word || !Kw.Contains(p.V) || p.Is("END"))))
			{ al = cur[n - 1].V; cur.RemoveRange(asAl ? n - 2 : n - 1, asAl ? 2 : 1); }
			r.Add((cur, al)); cur = new List<Tok>();
		}
		for (int d = 0; i < ts.Count; i++)
		{
			var t = ts[i];
			if (t.Op("(")) d++; else if (t.Op(")") && --d < 0) break;
			if (d == 0 && (t.Is("FROM") || t.Is("UNION") || t.Is("ORDER") || t.Is("WHERE") || t.Is("GROUP") || t.Is("LIMIT"))) break;
			if (d == 0 && t.Op(",")) Add(); else cur.Add(t);
		}
		Add();
		return r;
	}

	// The SQL Server type of an expression (null when unknown).
	public static TT Infer(List<Tok> ts, int a, int b, Ctx cx)
	{
		if (b <= a) return null;
		var ops = new List<int>();
		for (int i = a, dep = 0; i < b; i++)
		{
			var t = ts[i];
			if (t.Op("(")) dep++; else if (t.Op(")")) dep--;
			else if (dep > 0) continue;
			else if (t.Is("CASE"))
			{
				// The type of a CASE is that of its THEN and ELSE results.
				TT best = null; int c = 1, j = i + 1, from = -1;
				for (int d = 0; j < b && c > 0; j++)
				{
					var u = ts[j];
					if (u.Op("(")) d++; else if (u.Op(")")) d--;
					else if (d == 0 && u.Is("CASE")) c++;
					else if (d == 0 && u.Is("END") && --c == 0 || d == 0 && c == 1 && (u.Is("WHEN") || u.Is("ELSE") || u.Is("THEN")))
					{ if (from >= 0) best = TT.Max(best, Infer(ts, from, j, cx)); from = u.Is("THEN") || u.Is("ELSE") ? j + 1 : -1; }
				}
				if (i == a && j == b) return best;
				i = j - 1;
			}
			else if (t.Op("||")) return TT.Str;
			else if (t.Is("COLLATE")) return Infer(ts, a, i, cx);
			else if (Boundary(t) && !t.Is("NULL")) return TT.Int;
			else if (i > a && t.K == K.Op && t.V is "+" or "-" or "*" or "/" or "%" && !(ts[i - 1].K == K.Op && !ts[i - 1].Op(")"))) ops.Add(i);
		}
		if (ops.Count > 0)
		{
			TT r = null; int s = a;
			foreach (var o in ops.Append(b)) { r = TT.Max(r, Infer(ts, s, o, cx)); s = o + 1; }
			// Arithmetic involving a decimal here always yields decimal(38, s) with s at least 6.
			// SQL Server instead derives precision and scale from the operands and the operator.
			// For example, decimal(5,2) + decimal(5,2) is decimal(6,2) there but decimal(38,6)
			// here.
			return r?.B == "decimal" ? new TT("decimal", 0, 38, Math.Max(r.S, 6)) : r;
		}
		var f = ts[a];
		if (f.Op("-") || f.Op("+")) return Infer(ts, a + 1, b, cx);
		if (f.K == K.Num)
		{
			int dot = f.V.IndexOf('.');
			return f.V.Contains('e') || f.V.Contains('E') ? TT.Float : dot >= 0 ? new TT("decimal", 0, Math.Max(f.V.Length - 1, 1), f.V.Length - dot - 1)
				: long.TryParse(f.V, out var v) && v > int.MaxValue ? new TT("bigint") : TT.Int;
		}
		// Every string literal is typed as nvarchar of its length, whereas SQL Server types a
		// literal written without the N prefix as varchar. Lex drops that prefix, so the two
		// cannot be told apart.
		if (f.K == K.Str) return new TT("nvarchar", Math.Max(1, f.V.Length));
		if (f.K == K.Var) return cx.Var(f.V);
		if (f.Op("("))
		{
			int e = Close(ts, a);
			if (!ts[a + 1].Is("SELECT")) return Infer(ts, a + 1, e, cx);
			var sub = ts.GetRange(a + 1, e - a - 1); var sc = new Ctx { Table = cx.Table, Var = cx.Var }; sc.Scan(sub);
			var sl = SelectList(sub); return sl.Count > 0 ? Infer(sl[0].expr, 0, sl[0].expr.Count, sc) : null;
		}
		if (f.K == K.Word && a + 1 < b && ts[a + 1].Op("("))
		{
			var args = Args(ts, a + 1, Close(ts, a + 1));
			foreach (var ar in args) if (ar.Count > 1 && ar[0].Is("DISTINCT")) ar.RemoveAt(0);
			TT Arg(int k) => k < args.Count ? Infer(args[k], 0, args[k].Count, cx) : null;
			TT t0;
			switch (f.V.ToLowerInvariant())
			{
				case "count": case "tsql_len": case "length": case "instr": case "tsql_charindex": case "changes": return TT.Int;
				case "last_insert_rowid": return new TT("decimal", 0, 38, 0);
				case "sum": case "avg":
					t0 = Arg(0); return t0 == null ? null : t0.B == "decimal" ? new TT("decimal", 0, 38, f.Is("avg") ? Math.Max(6, t0.S) : t0.S) : t0.B == "real" ? TT.Float : t0.IsInt && t0.B != "bigint" ? TT.Int : t0;
				case "min": case "max": case "abs": case "floor": case "ceil": case "tsql_round": case "ifnull": return Arg(0) ?? Arg(1);
				case "coalesce": return Enumerable.Range(0, args.Count).Select(Arg).Aggregate((TT)null, TT.Max);
				case "tsql_datetime": case "tsql_getdate": return TT.Date;
				case "tsql_bit": return new TT("bit");
				case "tsql_dec": return new TT("decimal", 0, int.Parse(args[1][0].V), int.Parse(args[2][0].V));
				case "cast": { int k = args[0].FindLastIndex(x => x.Is("AS")); return TT.Parse(string.Concat(args[0].Skip(k + 1).Select(x => x.V))); }
				case "substr": case "upper": case "lower": case "ltrim": case "rtrim": case "replace": case "tsql_left": case "tsql_right": t0 = Arg(0); return t0 != null && t0.IsStr ? t0 : TT.Str;
				default: return TT.Float; // sqrt, sin, cos, acos, asin, atan, atan2, radians, degrees, pi, pow, tsql_square
			}
		}
		if (f.Name && b == a + 1) return cx.Column(null, f.V);
		if (f.Name && b == a + 3 && ts[a + 1].Op(".")) return cx.Column(f.V, ts[a + 2].V);
		return null;
	}
}
