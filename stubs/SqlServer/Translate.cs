// A stand-in for Microsoft SQL Server (stubs/SqlServer): translates T-SQL statements to PostgreSQL.
// ScriptDom parses the batch; structural rewrites (TOP, LIKE, CONVERT/CAST, UPDATE/DELETE ... FROM,
// names with database parts, system tables, table hints) are kept as edits on the token stream, and
// variables are written in as literals of their current value each time a statement is emitted.
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

sealed class Tx : TSqlFragmentVisitor
{
	public readonly IList<TSqlParserToken> T;
	readonly string[] rep;
	readonly Dictionary<int, List<(int last, string text)>> over = new();
	readonly List<TSqlFragment> nodes = new();
	/// <summary>Variables written straight into a column (INSERT VALUES, UPDATE SET): token → "table.column".</summary>
	readonly Dictionary<int, string> colFor = new();

	static readonly HashSet<string> Reserved = new(StringComparer.OrdinalIgnoreCase) {
		"all","analyse","analyze","and","any","array","as","asc","asymmetric","both","case","cast","check","collate","column","constraint",
		"create","current_catalog","current_date","current_role","current_time","current_timestamp","current_user","default","deferrable",
		"desc","distinct","do","else","end","except","false","fetch","for","foreign","from","grant","group","having","in","initially",
		"intersect","into","lateral","leading","limit","localtime","localtimestamp","not","null","offset","on","only","or","order","placing",
		"primary","references","returning","select","session_user","some","symmetric","table","then","to","trailing","true","union","unique",
		"user","using","variadic","when","where","window","with","authorization","binary","collation","concurrently","cross","current_schema",
		"freeze","full","ilike","inner","is","isnull","join","left","like","natural","notnull","outer","overlaps","right","similar",
		"tablesample","verbose","between","bigint","bit","boolean","char","character","dec","decimal","float","int","integer","interval",
		"national","nchar","none","numeric","out","position","precision","real","row","smallint","time","timestamp","trim","values","varchar" };
	static readonly HashSet<string> Hints = new(StringComparer.OrdinalIgnoreCase) {
		"nolock","readuncommitted","rowlock","updlock","holdlock","readpast","tablock","tablockx","paglock","xlock","nowait",
		"serializable","repeatableread","readcommitted","fastfirstrow" };
	static readonly HashSet<string> SysViews = new(StringComparer.OrdinalIgnoreCase) { "sysobjects", "syscolumns", "sysdatabases", "sysusers", "syscomments" };
	static readonly Dictionary<string, string> Funcs = new(StringComparer.OrdinalIgnoreCase) {
		["isnull"] = "coalesce", ["char"] = "chr", ["nchar"] = "chr", ["count_big"] = "count", ["scope_identity"] = "tsql.identity",
		["getutcdate"] = "tsql.getutcdate", ["sysdatetime"] = "tsql.getdate", ["len"] = "tsql.len", ["round"] = "tsql.round",
		["ceiling"] = "ceiling", ["datalength"] = "tsql.datalength", ["isnumeric"] = "tsql.isnumeric", ["isdate"] = "tsql.isdate", ["replace"] = "tsql.replace" };

	public Tx(TSqlFragment root)
	{
		T = root.ScriptTokenStream; rep = new string[T.Count];
		TokenEdits();
		root.Accept(this);
		foreach (var n in nodes.OrderBy(n => n.LastTokenIndex - n.FirstTokenIndex)) Edit(n);
	}

	// ---- names -----------------------------------------------------------------------------------------
	/// <summary>A T-SQL identifier as a PostgreSQL identifier (folded to lower case).</summary>
	public static string Q(string name)
	{
		string l = name.ToLowerInvariant();
		bool simple = l.Length > 0 && (char.IsAsciiLetterLower(l[0]) || l[0] == '_') && l.All(c => char.IsAsciiLetterLower(c) || char.IsAsciiDigit(c) || c == '_' || c == '$');
		return simple && !Reserved.Contains(l) ? l : "\"" + l.Replace("\"", "\"\"") + "\"";
	}
	/// <summary>A (possibly database-qualified) object name as schema.name; system tables become the stand-in's views.</summary>
	public static string PgName(SchemaObjectName so)
	{
		string db = so.DatabaseIdentifier?.Value, sch = so.SchemaIdentifier?.Value?.ToLowerInvariant(), b = so.BaseIdentifier.Value;
		if (sch == "sys") b = "sys$" + b; else if (sch == "information_schema") b = "sys$is_" + b; else if (SysViews.Contains(b)) b = "sys$" + b;
		return (db != null ? Q(db) + "." : "") + Q(b);
	}

	// ---- emitting ---------------------------------------------------------------------------------------
	public static string R(int a, int b) => a > b ? "" : $"\u0001{a},{b}\u0002";
	public static string R(TSqlFragment f) => f == null ? "" : R(f.FirstTokenIndex, f.LastTokenIndex);
	void Over(TSqlFragment f, string text) => Over(f.FirstTokenIndex, f.LastTokenIndex, text);
	void Over(int a, int b, string text)
	{
		if (!over.TryGetValue(a, out var l)) over[a] = l = new();
		l.Add((b, text));
	}
	void Blank(int a, int b) { for (int i = a; i <= b; i++) rep[i] = ""; }

	/// <summary>The PostgreSQL text of a fragment; var gives the literal (or table name) for a variable.</summary>
	public string Sql(TSqlFragment f, Func<string, string> var) => Emit(f.FirstTokenIndex, f.LastTokenIndex, var).Trim().TrimEnd(';');
	public string Emit(int a, int b, Func<string, string> var, string self = null)
	{
		var sb = new StringBuilder();
		for (int i = a; i <= b;)
		{
			if (over.TryGetValue(i, out var l))
			{
				int best = -1; string text = null;
				foreach (var (last, t) in l) if (last <= b && last > best && !ReferenceEquals(t, self)) { best = last; text = t; }
				if (text != null) { Expand(text, sb, var); i = best + 1; continue; }
			}
			sb.Append(rep[i] ?? Tok(i, var)); i++;
		}
		return sb.ToString();
	}
	public string Expand(string text, Func<string, string> var) { var sb = new StringBuilder(); Expand(text, sb, var); return sb.ToString(); }
	void Expand(string text, StringBuilder sb, Func<string, string> var)
	{
		int p = 0;
		while (true)
		{
			int s = text.IndexOf('\u0001', p);
			if (s < 0) { sb.Append(text, p, text.Length - p); return; }
			sb.Append(text, p, s - p); int e = text.IndexOf('\u0002', s); string m = text[(s + 1)..e];
			if (m.StartsWith("v:")) sb.Append(var(m[2..]));
			else { var ab = m.Split(','); sb.Append(Emit(int.Parse(ab[0]), int.Parse(ab[1]), var, text)); }
			p = e + 1;
		}
	}
	string Tok(int i, Func<string, string> var)
	{
		var t = T[i];
		switch (t.TokenType)
		{
			case TSqlTokenType.Identifier: return t.Text.StartsWith('#') || Reserved.Contains(t.Text) ? Q(t.Text) : t.Text;
			case TSqlTokenType.QuotedIdentifier: return Q(t.Text[1..^1].Replace("]]", "]").Replace("\"\"", "\""));
			case TSqlTokenType.Variable: return var(colFor.TryGetValue(i, out var c) ? t.Text + "\0" + c : t.Text);
			case TSqlTokenType.UnicodeStringLiteral: return t.Text[1..];
			case TSqlTokenType.Semicolon: return " ";
			case TSqlTokenType.HexLiteral: return $"'\\x{t.Text[2..]}'::bytea";
			case TSqlTokenType.SingleLineComment: case TSqlTokenType.MultilineComment: return " ";
			default:
				if (t.Text.StartsWith("@@")) return var(t.Text);
				return t.Text.Equals("current_timestamp", StringComparison.OrdinalIgnoreCase) ? "tsql.getdate()" : t.Text;
		}
	}
	int Next(int i) { do i++; while (i < T.Count && (T[i].TokenType is TSqlTokenType.WhiteSpace or TSqlTokenType.SingleLineComment or TSqlTokenType.MultilineComment)); return i; }
	int Prev(int i) { do i--; while (i >= 0 && (T[i].TokenType is TSqlTokenType.WhiteSpace or TSqlTokenType.SingleLineComment or TSqlTokenType.MultilineComment)); return i; }

	/// <summary>Table hints such as (NOLOCK) and COLLATE clauses are dropped.</summary>
	void TokenEdits()
	{
		for (int i = 0; i < T.Count; i++)
		{
			if (T[i].TokenType == TSqlTokenType.LeftParenthesis)
			{
				int j = Next(i); bool any = false;
				while (j < T.Count && (Hints.Contains(T[j].Text) || T[j].TokenType == TSqlTokenType.Comma)) { any |= T[j].TokenType != TSqlTokenType.Comma; j = Next(j); }
				if (any && j < T.Count && T[j].TokenType == TSqlTokenType.RightParenthesis)
				{
					// Locking hints are dropped, not mapped: UPDLOCK, HOLDLOCK, TABLOCKX and the
					// rest take no locks here, unlike in SQL Server. COLLATE is dropped the same
					// way, so comparisons keep the column's own collation.
					int w = Prev(i); Blank(w >= 0 && T[w].TokenType == TSqlTokenType.With ? w : i, j);
				}
			}
			else if (T[i].TokenType == TSqlTokenType.Collate) Blank(i, Next(i));
		}
	}

	// ---- structural edits --------------------------------------------------------------------------------
	public override void Visit(SchemaObjectName n) => nodes.Add(n);
	public override void Visit(ColumnReferenceExpression n) => nodes.Add(n);
	public override void Visit(QuerySpecification n) => nodes.Add(n);
	public override void Visit(BinaryQueryExpression n)
	{
		foreach (var q in new[] { n.FirstQueryExpression, n.SecondQueryExpression })
			if (q is QuerySpecification { TopRowFilter: not null } qs) Over(qs, "(" + R(qs) + ")");   // its LIMIT needs parentheses
	}
	public override void Visit(SelectStatement n) { if (n.Into != null && n.Into.BaseIdentifier.Value.StartsWith('#')) rep[Prev(n.Into.FirstTokenIndex)] = "INTO TEMP"; }
	public override void Visit(SelectScalarExpression n) => nodes.Add(n);
	public override void Visit(LikePredicate n) => nodes.Add(n);
	public override void Visit(ExistsPredicate n) { int e = Prev(n.FirstTokenIndex); if (e >= 0 && T[e].TokenType == TSqlTokenType.Exists) { rep[e] = ""; Over(n, "EXISTS " + R(n)); } }
	public override void Visit(FunctionCall n) => nodes.Add(n);
	public override void Visit(ConvertCall n) => nodes.Add(n);
	public override void Visit(CastCall n) => nodes.Add(n);
	public override void Visit(TryCastCall n) => nodes.Add(n);
	public override void Visit(TryConvertCall n) => nodes.Add(n);
	public override void Visit(IIfCall n) => nodes.Add(n);
	public override void Visit(InsertSpecification n) => nodes.Add(n);
	public override void Visit(UpdateSpecification n) => nodes.Add(n);
	public override void Visit(DeleteSpecification n) => nodes.Add(n);

	void Edit(TSqlFragment n)
	{
		switch (n)
		{
			case SchemaObjectName so:
				Blank(so.FirstTokenIndex, so.LastTokenIndex); rep[so.FirstTokenIndex] = PgName(so); break;
			case ColumnReferenceExpression c when c.MultiPartIdentifier?.Count >= 3:
				Blank(c.FirstTokenIndex, c.MultiPartIdentifier.Identifiers[^2].FirstTokenIndex - 1); break;
			case QuerySpecification q:
				if (q.TopRowFilter is { } top)
				{
					// TOP ... PERCENT is removed outright, so every row comes back, where SQL
					// Server returns only that share of the rows.
					if (top.Percent) Blank(top.FirstTokenIndex, top.LastTokenIndex);
					else Over(q, R(q.FirstTokenIndex, top.FirstTokenIndex - 1) + " " + R(top.LastTokenIndex + 1, q.LastTokenIndex) + " LIMIT " + R(top.Expression));
				}
				break;
			case SelectScalarExpression s when s.ColumnName != null:
				if (s.ColumnName.FirstTokenIndex < s.Expression.FirstTokenIndex || s.ColumnName.ValueExpression != null)
					Over(s, R(s.Expression) + " AS " + Q(s.ColumnName.Value ?? ((StringLiteral)s.ColumnName.ValueExpression).Value));
				break;
			case LikePredicate l:
				Over(l, (l.NotDefined ? "NOT " : "") + "tsql.\"like\"(" + R(l.FirstExpression) + ", " + R(l.SecondExpression) + ")"); break;
			case FunctionCall f:
				{
					string name = f.FunctionName.Value.ToLowerInvariant();
					if (name.StartsWith("error_") && f.CallTarget == null) { Over(f, "\u0001v:@@" + name + "\u0002"); break; }
					if (f.CallTarget != null) Blank(f.CallTarget.FirstTokenIndex, f.FunctionName.FirstTokenIndex - 1);
					rep[f.FunctionName.FirstTokenIndex] = Funcs.TryGetValue(name, out var m) ? m : f.FunctionName.QuoteType == QuoteType.NotQuoted ? name : Q(name);
					if (name is "dateadd" or "datediff" or "datepart" or "datename" or "datediff_big" && f.Parameters.Count > 0 && f.Parameters[0] is IdentifierLiteral or ColumnReferenceExpression)
					{
						var dp = f.Parameters[0]; Blank(dp.FirstTokenIndex, dp.LastTokenIndex); rep[dp.FirstTokenIndex] = "'" + T[dp.LastTokenIndex].Text.Trim('[', ']').ToLowerInvariant() + "'";
					}
					if (name == "datediff_big") rep[f.FunctionName.FirstTokenIndex] = "datediff";
					// A whole number given as a date counts days from 1900-01-01, as SQL Server's datetime does.
					if (name is "dateadd" or "datediff") foreach (var p in f.Parameters.Skip(name == "dateadd" ? 2 : 1)) if (p is IntegerLiteral il) Over(p, $"timestamp '1900-01-01' + interval '{il.Value} day'");
					break;
				}
			case ConvertCall cc: Over(cc, Conv(R(cc.Parameter), SqlType.From(cc.DataType), cc.Style)); break;
			case TryConvertCall tc: Over(tc, Conv(R(tc.Parameter), SqlType.From(tc.DataType), tc.Style)); break;
			case CastCall ca: Over(ca, Conv(R(ca.Parameter), SqlType.From(ca.DataType), null)); break;
			case TryCastCall tca: Over(tca, Conv(R(tca.Parameter), SqlType.From(tca.DataType), null)); break;
			case IIfCall ii: Over(ii, $"CASE WHEN {R(ii.Predicate)} THEN {R(ii.ThenExpression)} ELSE {R(ii.ElseExpression)} END"); break;
			case InsertSpecification ins:
				if (ins.Target is NamedTableReference it && ins.InsertSource is ValuesInsertSource vs && ins.Columns.Count > 0)
					foreach (var row in vs.RowValues)
						for (int i = 0; i < row.ColumnValues.Count && i < ins.Columns.Count; i++)
							if (row.ColumnValues[i] is VariableReference vr) colFor[vr.FirstTokenIndex] = PgName(it.SchemaObject) + "|" + ins.Columns[i].MultiPartIdentifier.Identifiers[^1].Value;
				if (T[Next(ins.FirstTokenIndex)].TokenType != TSqlTokenType.Into) rep[ins.FirstTokenIndex] = "INSERT INTO"; break;
			case UpdateSpecification u:
				if (u.Target is NamedTableReference ut)
					foreach (var sc in u.SetClauses.OfType<AssignmentSetClause>())
						if (sc.NewValue is VariableReference vr && sc.Column != null) colFor[vr.FirstTokenIndex] = PgName(ut.SchemaObject) + "|" + sc.Column.MultiPartIdentifier.Identifiers[^1].Value;
				foreach (var sc in u.SetClauses.OfType<AssignmentSetClause>())
					if (sc.Column?.MultiPartIdentifier.Count > 1) Blank(sc.Column.FirstTokenIndex, sc.Column.MultiPartIdentifier.Identifiers[^1].FirstTokenIndex - 1);
				// TOP on UPDATE is dropped, so every matching row is changed, where SQL Server
				// changes at most that many.
				if (u.TopRowFilter != null) Blank(u.TopRowFilter.FirstTokenIndex, u.TopRowFilter.LastTokenIndex);
				if (u.FromClause != null && FromTarget(u.Target, u.FromClause) is var (real, exposed) && real != null)
				{
					var sets = u.SetClauses.OfType<AssignmentSetClause>().Where(s => s.Column != null).ToList();
					string from = R(u.FromClause.TableReferences[0].FirstTokenIndex, u.FromClause.LastTokenIndex), where = u.WhereClause == null ? null : R(u.WhereClause.SearchCondition);
					string cols = string.Join(", ", sets.Select(s => Q(s.Column.MultiPartIdentifier.Identifiers[^1].Value)));
					string vals = string.Join(", ", sets.Select(s => R(s.NewValue)));
					Over(u, $"UPDATE {real} AS \"_u\" SET ({cols}) = (SELECT {vals} FROM {from} WHERE \"_u\".ctid = {exposed}.ctid{(where == null ? "" : $" AND ({where})")} LIMIT 1) " +
						$"WHERE \"_u\".ctid IN (SELECT {exposed}.ctid FROM {from}{(where == null ? "" : $" WHERE {where}")})");
				}
				break;
			case DeleteSpecification d:
				// TOP on DELETE is dropped the same way, and every matching row is deleted.
				if (d.TopRowFilter != null) Blank(d.TopRowFilter.FirstTokenIndex, d.TopRowFilter.LastTokenIndex);
				if (d.FromClause != null)
				{
					string from = R(d.FromClause.TableReferences[0].FirstTokenIndex, d.FromClause.LastTokenIndex), where = d.WhereClause == null ? null : R(d.WhereClause.SearchCondition);
					if (FromTarget(d.Target, d.FromClause) is var (dreal, dexp) && dreal != null)
						Over(d, $"DELETE FROM {dreal} AS \"_u\" WHERE \"_u\".ctid IN (SELECT {dexp}.ctid FROM {from}{(where == null ? "" : $" WHERE {where}")})");
					else Over(d, $"DELETE FROM {R(d.Target)} USING {from}{(where == null ? "" : $" WHERE {where}")}");
				}
				else if (T[Next(d.FirstTokenIndex)].TokenType != TSqlTokenType.From) rep[d.FirstTokenIndex] = "DELETE FROM";
				break;
		}
	}

	/// <summary>For UPDATE/DELETE ... FROM: the table reference in FROM that the target names (real table, exposed name).</summary>
	static (string real, string exposed) FromTarget(TableReference target, FromClause from)
	{
		if (target is not NamedTableReference t) return (null, null);
		string name = t.SchemaObject.BaseIdentifier.Value;
		var finder = new RefFinder(); from.Accept(finder);
		foreach (var r in finder.Refs)
			if (r.Alias != null ? r.Alias.Value.Equals(name, StringComparison.OrdinalIgnoreCase) : r.SchemaObject.BaseIdentifier.Value.Equals(name, StringComparison.OrdinalIgnoreCase))
				return (PgName(r.SchemaObject), Q(r.Alias?.Value ?? r.SchemaObject.BaseIdentifier.Value));
		return (null, null);
	}
	sealed class RefFinder : TSqlFragmentVisitor { public List<NamedTableReference> Refs = new(); public override void Visit(NamedTableReference n) => Refs.Add(n); }

	/// <summary>CAST/CONVERT to a T-SQL type (integer targets truncate as T-SQL does; date styles format text).</summary>
	static string Conv(string expr, SqlType t, ScalarExpression style)
	{
		if (t.IsInt) return $"CAST(tsql.trunc_({expr}) AS {t.Pg})";
		if (t.Name == "bit") return $"tsql.tobit({expr})";
		if (t.IsString && style != null) return $"CAST(tsql.fmt({expr}, {R(style)}) AS {t.Pg})";
		return $"CAST({expr} AS {t.Pg})";
	}
}
