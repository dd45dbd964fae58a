// A stand-in for Microsoft SQL Server (stubs/SqlServer): one client session. It runs a T-SQL batch
// statement by statement: control flow (IF/ELSE, WHILE, BEGIN/END, TRY/CATCH, RETURN), variables,
// cursors, EXEC of stored procedures (kept as T-SQL in each database's _procs table), USE, DDL with
// T-SQL types; every other statement is translated (Translate.cs) and run on PostgreSQL via Npgsql.
using System.Collections.Concurrent;
using System.Data;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Npgsql;

namespace SqlServerStandIn;

/// <summary>A SQL Server error as the client sees it (number, message, severity).</summary>
sealed class TsqlError : Exception
{
	public readonly int Number, Class; public string Proc = ""; public int Line = 1;
	public TsqlError(int number, string message, int cls = 16) : base(message) { Number = number; Class = cls; }
}

/// <summary>Where a batch's output goes: result sets, row counts, messages, database changes.</summary>
interface ISink
{
	void Result(List<Col> cols, List<object[]> rows);
	void Count(long n);
	void Info(int number, string msg);
	void Env(string db, string old);
}

/// <summary>Collects result sets (INSERT ... EXEC) or drops them (script runner).</summary>
sealed class Capture : ISink
{
	public readonly List<(List<Col> cols, List<object[]> rows)> Sets = new();
	public void Result(List<Col> cols, List<object[]> rows) => Sets.Add((cols, rows));
	public void Count(long n) { }
	public void Info(int number, string msg) { }
	public void Env(string db, string old) { }
}

sealed class Var { public SqlType Type; public object Value; public bool Table; }
sealed class Frame
{
	public readonly Dictionary<string, Var> Vars = new(StringComparer.OrdinalIgnoreCase);
	public readonly List<string> Temps = new(); public string Proc = ""; public int? Return;
}
/// <summary>An argument of a procedure call.</summary>
sealed class Arg { public string Name; public object Value; public SqlType Type; public bool Output, Default; public string OutVar; }
sealed class Cursor { public SelectStatement Select; public Tx Tx; public List<object[]> Rows; public int Pos = -1; }

sealed class Session : IDisposable
{
	public static string PgConn = "";
	static readonly ConcurrentDictionary<string, (TSqlScript script, Tx tx)> parsed = new();
	static readonly ConcurrentDictionary<(uint, int), (string name, string type, string att)> meta = new();
	static readonly ConcurrentDictionary<string, string> dbs = new(StringComparer.OrdinalIgnoreCase);

	NpgsqlConnection pg;
	public string Db = "master", LoginDb = "master";
	ISink Out; Tx tx; Frame frame = new();
	bool noCount; long rowCount; int error, fetchStatus = -1, tranCount, depth;
	TsqlError lastError;
	readonly Dictionary<string, Cursor> cursors = new(StringComparer.OrdinalIgnoreCase);

	public static string Schema(string db) => Tx.Q(db);

	// ---- PostgreSQL --------------------------------------------------------------------------------
	NpgsqlConnection Pg { get { if (pg == null || pg.FullState != ConnectionState.Open) Open(); return pg; } }
	volatile bool canceled; NpgsqlCommand running;
	/// <summary>An ATTENTION: the running statement is canceled and the batch stops.</summary>
	public void Cancel() { canceled = true; try { running?.Cancel(); } catch (Exception) { } }
	public void Begin() => canceled = false;
	void Open()
	{
		pg?.Dispose(); meta.Clear(); tranCount = 0;
		// While start.sh resets the databases, the database is briefly missing: wait for it.
		for (int i = 0; ; i++)
			try { pg = new NpgsqlConnection(PgConn); pg.Open(); break; }
			catch (PostgresException e) when (e.SqlState == "3D000" && i < 50) { pg.Dispose(); Thread.Sleep(100); }
		using var c = new NpgsqlCommand($"SET search_path = {Schema(Db)}, tsql; SET DateStyle = 'ISO, MDY'", pg); c.ExecuteNonQuery();
	}
	T Retry<T>(Func<T> f)
	{
		try { return f(); }
		catch (Exception e) when (tranCount == 0 && (pg.FullState != ConnectionState.Open || e is PostgresException { SqlState: "57P01" or "57P02" or "57P03" or "3D000" })) { Open(); return f(); }
	}
	/// <summary>Runs PostgreSQL text: the rows (null when the statement returns none) and the affected count.</summary>
	(List<Col> cols, List<object[]> rows, long n) Run(string sql, QueryExpression q = null)
	{
		try
		{
			return Retry(() =>
			{
				if (canceled) throw new TsqlError(0, "Query canceled by the client.", 11);
				using var cmd = new NpgsqlCommand(sql, Pg) { CommandTimeout = 0 };
				running = cmd;
				using var r = cmd.ExecuteReader();
				if (r.FieldCount == 0) { while (r.NextResult()) { } return (null, null, Math.Max(r.RecordsAffected, 0)); }
				var sc = r.GetColumnSchema(); var rows = new List<object[]>();
				while (r.Read())
				{
					var row = new object[r.FieldCount];
					for (int i = 0; i < row.Length; i++)
						row[i] = r.IsDBNull(i) ? null : r.GetValue(i) switch { DateOnly d => d.ToDateTime(TimeOnly.MinValue), TimeOnly t => t.ToTimeSpan(), var v => v };
					rows.Add(row);
				}
				r.Close();
				return (Cols(sc, rows, q), rows, (long)rows.Count);
			});
		}
		catch (PostgresException e) { throw Map(e); }
		catch (NpgsqlException e) { throw new TsqlError(10054, "A transport-level error occurred: " + e.Message, 20); }
	}
	void Exec(string sql) => Run(sql);
	object Scalar(string sql) { var (_, rows, _) = Run(sql); return rows == null || rows.Count == 0 ? null : rows[0][0]; }

	static TsqlError Map(PostgresException e)
	{
		string q = Regex.Match(e.MessageText, "\"([^\"]*)\"").Groups[1].Value;
		return e.SqlState switch
		{
			"42P01" => new(208, $"Invalid object name '{q}'."),
			"42703" => new(207, $"Invalid column name '{q}'."),
			"42P07" or "42710" or "42723" => new(2714, $"There is already an object named '{q}' in the database."),
			"23505" => new(2627, $"Violation of PRIMARY KEY or UNIQUE constraint '{e.ConstraintName}'. Cannot insert duplicate key. {e.Detail}", 14),
			"23502" => new(515, $"Cannot insert the value NULL into column '{e.ColumnName}', table '{e.TableName}'; column does not allow nulls."),
			"22012" => new(8134, "Divide by zero error encountered."),
			"22P02" or "22007" or "22008" => new(245, "Conversion failed: " + e.MessageText),
			"22003" => new(8115, "Arithmetic overflow error: " + e.MessageText),
			"21000" => new(512, "Subquery returned more than 1 value. This is not permitted when the subquery follows =, !=, <, <= , >, >= or when the subquery is used as an expression."),
			"42702" => new(209, $"Ambiguous column name '{q}'."),
			"42883" => new(195, e.MessageText),
			"42601" => new(102, "Incorrect syntax: " + e.MessageText, 15),
			"2BP01" => new(3729, e.MessageText),
			_ => new(50000, e.MessageText + (e.Detail != null ? " " + e.Detail : ""))
		};
	}

	/// <summary>Column metadata in SQL Server's terms (declared names and bit/tinyint come from the column comments).</summary>
	List<Col> Cols(IReadOnlyList<Npgsql.Schema.NpgsqlDbColumn> sc, List<object[]> rows, QueryExpression q)
	{
		var names = AstNames(q, sc.Count);
		var cols = new List<Col>();
		for (int i = 0; i < sc.Count; i++)
		{
			var c = sc[i]; (string name, string type, string att) m = default;
			if (c.TableOID is uint oid && oid != 0 && c.ColumnAttributeNumber is short att)
			{
				if (!meta.TryGetValue((oid, att), out m))
				{
					using (var cmd = new NpgsqlCommand($"SELECT attnum, attname, col_description(attrelid, attnum) FROM pg_attribute WHERE attrelid = {oid} AND attnum > 0", pg))
					using (var r = cmd.ExecuteReader())
						while (r.Read())
						{
							var d = (r.IsDBNull(2) ? r.GetString(1) : r.GetString(2)).Split('|');
							meta[(oid, r.GetInt16(0))] = (d[0], d.Length > 1 ? d[1] : "", r.GetString(1));
						}
					meta.TryGetValue((oid, att), out m);
				}
			}
			string name = names?[i] ?? (m.att != null && m.att == c.ColumnName ? m.name : Spell(c.ColumnName));
			cols.Add(new Col(name == "?column?" ? "" : name, Wire(c, m.type, rows, i)));
		}
		return cols;
	}
	string Spell(string name)
	{
		if (tx != null) foreach (var t in tx.T)
				if (t.TokenType is TSqlTokenType.Identifier or TSqlTokenType.QuotedIdentifier && t.Text.Trim('[', ']', '"').Equals(name, StringComparison.OrdinalIgnoreCase))
					return t.Text.Trim('[', ']', '"');
		return name;
	}
	/// <summary>Result names as SQL Server gives them: alias, column name as written, or no name (null: unknown, take PostgreSQL's).</summary>
	static List<string> AstNames(QueryExpression q, int n)
	{
		while (q is BinaryQueryExpression b) q = b.FirstQueryExpression;
		while (q is QueryParenthesisExpression p) q = p.QueryExpression;
		if (q is not QuerySpecification qs || (n >= 0 && qs.SelectElements.Count != n) || qs.SelectElements.Any(e => e is not SelectScalarExpression)) return null;
		return qs.SelectElements.Cast<SelectScalarExpression>().Select(e =>
			e.ColumnName != null ? e.ColumnName.Value ?? (e.ColumnName.ValueExpression as StringLiteral)?.Value
			: e.Expression is ColumnReferenceExpression cr && cr.MultiPartIdentifier != null ? cr.MultiPartIdentifier.Identifiers[^1].Value : "").ToList();
	}
	static TdsType Wire(Npgsql.Schema.NpgsqlDbColumn c, string decl, List<object[]> rows, int i)
	{
		decl ??= "";
		if (decl == "bit") return TdsType.Bit;
		if (decl == "tinyint") return TdsType.TinyInt;
		int maxLen() { int m = 0; foreach (var r in rows) if (r[i] is string s && s.Length > m) m = s.Length; return m; }
		switch (c.DataTypeName)
		{
			case "integer": return TdsType.Int;
			case "smallint": return TdsType.SmallInt;
			case "bigint": return decl == "bigint" || rows.Any(r => r[i] is long l && (l > int.MaxValue || l < int.MinValue)) ? TdsType.BigInt : TdsType.Int;
			case "numeric":
				{
					int scale = c.NumericScale ?? rows.Select(r => r[i] is decimal d ? (decimal.GetBits(d)[3] >> 16) & 0xFF : 0).DefaultIfEmpty(0).Max();
					return TdsType.Dec(c.NumericPrecision ?? 38, scale);
				}
			case "double precision": return TdsType.Float;
			case "real": return new TdsType(TdsKind.Float, 4);
			case "boolean": return TdsType.Bit;
			case "timestamp without time zone": case "timestamp with time zone": case "date": return TdsType.DateTime;
			case "uuid": return TdsType.Guid;
			case "bytea": return new TdsType(TdsKind.VarBinary, -1);
			default:
				if (c.DataTypeName.StartsWith("character") && c.ColumnSize is int n && n > 0 && n <= 4000) return new TdsType(TdsKind.NVarChar, n);
				return decl.Contains("max") || decl == "text" || decl == "ntext" || maxLen() > 4000 ? TdsType.NVarCharMax : TdsType.NVarChar;
		}
	}

	// ---- databases, login ----------------------------------------------------------------------------
	/// <summary>The database's declared name, or null when there is none.</summary>
	public string FindDb(string name)
	{
		if (dbs.TryGetValue(name, out var d)) return d;
		var (_, rows, _) = Run("SELECT name FROM tsql.databases");
		foreach (var r in rows) dbs[(string)r[0]] = (string)r[0];
		return dbs.TryGetValue(name, out d) ? d : null;
	}
	public void Use(string name)
	{
		string d = FindDb(name) ?? throw new TsqlError(911, $"Database '{name}' does not exist. Make sure that the name is entered correctly.");
		string old = Db; Db = d;
		if (pg != null && pg.FullState == ConnectionState.Open) Exec($"SET search_path = {Schema(Db)}, tsql");
		Out?.Env(d, old);
	}
	/// <summary>Puts the session back as after login (a pooled connection's reset).</summary>
	public void Reset()
	{
		cursors.Clear(); frame = new(); noCount = false; lastError = null;
		if (pg != null && pg.FullState == ConnectionState.Open)
			try { if (tranCount > 0) Exec("ROLLBACK"); tranCount = 0; Exec("DISCARD TEMP"); } catch (TsqlError) { }
		Db = LoginDb;
		if (pg != null && pg.FullState == ConnectionState.Open) try { Exec($"SET search_path = {Schema(Db)}, tsql"); } catch (TsqlError) { }
	}
	public void Dispose() => pg?.Dispose();

	// ---- batches -----------------------------------------------------------------------------------------
	static (TSqlScript script, Tx tx) Parse(string sql)
	{
		if (parsed.TryGetValue(sql, out var p)) return p;
		var script = (TSqlScript)new TSql160Parser(true).Parse(new StringReader(sql), out var errors);
		if (errors.Count > 0)
			throw new TsqlError(102, errors[0].Message, 15) { Line = errors[0].Line };
		if (parsed.Count > 2000) parsed.Clear();
		return parsed[sql] = (script, new Tx(script));
	}

	/// <summary>Runs a batch (or sp_executesql text) with the given variables; errors propagate as TsqlError.</summary>
	public void Batch(string sql, ISink sink, Frame vars = null)
	{
		var (script, t) = Parse(sql);
		var (oldTx, oldFrame, oldOut) = (tx, frame, Out);
		tx = t; frame = vars ?? new Frame(); Out = sink;
		try
		{
			foreach (var b in script.Batches)
			{
				var stmts = b.Statements;
				// A batch that is only a procedure name means EXEC of it.
				if (stmts.Count == 0 && b.FirstTokenIndex >= 0 && Regex.IsMatch(sql.Trim(), @"^[\w.\[\]]+$"))
				{ CallProc(sql.Trim(), new List<Arg>()); continue; }
				RunList(stmts);
			}
		}
		catch (TsqlError)
		{
			if (tranCount > 0) { try { Exec("ROLLBACK"); } catch (TsqlError) { } tranCount = 0; }
			throw;
		}
		finally { DropTemps(frame); (tx, frame, Out) = (oldTx, oldFrame, oldOut); }
	}
	void DropTemps(Frame f)
	{
		foreach (var t in f.Temps) try { Exec($"DROP TABLE IF EXISTS {t}"); } catch (TsqlError) { }
	}

	enum Flow { Next, Break, Continue, Return }
	Flow RunList(IList<TSqlStatement> list)
	{
		foreach (var s in list) { var f = Do(s); if (f != Flow.Next) return f; }
		return Flow.Next;
	}

	string V(string name)
	{
		// @@SPID, @@SERVERNAME and @@VERSION give fixed values in this stub, unlike SQL Server,
		// which reports the actual session and server.
		if (name.StartsWith("@@"))
			return name.ToLowerInvariant() switch
			{
				"@@identity" => "tsql.identity()", "@@rowcount" => rowCount.ToString(), "@@error" => error.ToString(),
				"@@fetch_status" => fetchStatus.ToString(), "@@trancount" => tranCount.ToString(), "@@spid" => "55",
				"@@version" => "'Microsoft SQL Server 2012 - 11.0.3128 (stand-in on PostgreSQL)'", "@@servername" => "'PROPTO'",
				"@@language" => "'us_english'", "@@datefirst" => "7", "@@procid" => "0", "@@nestlevel" => depth.ToString(),
				"@@error_message" => SqlType.Of("nvarchar").Literal(lastError?.Message), "@@error_number" => (lastError?.Number ?? 0).ToString(),
				"@@error_severity" => (lastError?.Class ?? 0).ToString(), "@@error_state" => "1", "@@error_line" => (lastError?.Line ?? 0).ToString(),
				"@@error_procedure" => SqlType.Of("nvarchar").Literal(lastError?.Proc),
				_ => throw new TsqlError(137, $"Must declare the scalar variable \"{name}\".", 15)
			};
		string column = null; int z = name.IndexOf('\0');
		if (z >= 0) (name, column) = (name[..z], name[(z + 1)..]);
		var v = Get(name);
		// A bit stored in a sql_variant column reads back as True/False, as SQL Server's variant keeps the bit.
		if (column != null && v.Type.Name == "bit" && v.Value is bool b && ColumnType(column) == "sql_variant") return b ? "'True'" : "'False'";
		return v.Table ? Tx.Q(name) : v.Type.Literal(v.Value);
	}
	string ColumnType(string tableColumn)
	{
		var p = tableColumn.Split('|');
		return Scalar($"SELECT split_part(col_description(a.attrelid, a.attnum), '|', 2) FROM pg_attribute a WHERE a.attrelid = to_regclass({Lit(p[0])}) AND a.attname = {Lit(p[1].ToLowerInvariant())}") as string;
	}
	Var Get(string name) => frame.Vars.TryGetValue(name, out var v) ? v : throw new TsqlError(137, $"Must declare the scalar variable \"{name}\".", 15);
	string Sql(TSqlFragment f) => tx.Sql(f, V);
	string Sql(string template) => tx.Expand(template, V).Trim();

	/// <summary>Evaluates an expression: its value and T-SQL type.</summary>
	(object, SqlType) Eval(ScalarExpression e)
	{
		switch (e)
		{
			case null: return (null, SqlType.Of("int"));
			case IntegerLiteral i: return long.TryParse(i.Value, out var l) && l <= int.MaxValue ? ((int)l, SqlType.Of("int")) : (decimal.Parse(i.Value), new SqlType("decimal", 38, 0));
			case StringLiteral s: return (s.Value, new SqlType(s.IsNational ? "nvarchar" : "varchar", Math.Max(s.Value.Length, 1)));
			case NullLiteral: return (null, SqlType.Of("int"));
			case NumericLiteral n: { var d = decimal.Parse(n.Value, System.Globalization.CultureInfo.InvariantCulture); return (d, SqlType.OfValue(d)); }
			case VariableReference v: { var x = Get(v.Name); return (x.Value, x.Type); }
			case ParenthesisExpression p: return Eval(p.Expression);
		}
		var (_, rows, _) = Run("SELECT " + Sql(e));
		var o = rows[0][0];
		return (o, SqlType.OfValue(o));
	}
	bool Cond(BooleanExpression b) => Convert.ToInt32(Scalar($"SELECT CASE WHEN {Sql(b)} THEN 1 ELSE 0 END")) == 1;
	void Set(string name, object value, AssignmentKind k = AssignmentKind.Equals)
	{
		var v = Get(name);
		if (k != AssignmentKind.Equals)
		{
			string op = k switch { AssignmentKind.AddEquals => "+", AssignmentKind.SubtractEquals => "-", AssignmentKind.MultiplyEquals => "*", AssignmentKind.DivideEquals => "/", AssignmentKind.ModEquals => "%", _ => "+" };
			value = Scalar($"SELECT {v.Type.Literal(v.Value)} {op} {SqlType.OfValue(value).Literal(value)}");
		}
		v.Value = v.Type.Coerce(value);
	}

	// ---- statements ----------------------------------------------------------------------------------------
	Flow Do(TSqlStatement s)
	{
		try { var f = Stmt(s); error = 0; return f; }
		catch (TsqlError e) { error = e.Number; if (e.Line <= 1) e.Line = s.StartLine; if (frame.Proc != "" && e.Proc == "") e.Proc = frame.Proc; throw; }
	}

	Flow Stmt(TSqlStatement s)
	{
		switch (s)
		{
			case BeginEndBlockStatement b: return RunList(b.StatementList.Statements);
			case IfStatement i:
				if (Cond(i.Predicate)) return Do(i.ThenStatement);
				return i.ElseStatement != null ? Do(i.ElseStatement) : Flow.Next;
			case WhileStatement w:
				while (Cond(w.Predicate))
				{
					var f = Do(w.Statement);
					if (f == Flow.Break) break;
					if (f == Flow.Return) return f;
				}
				return Flow.Next;
			case BreakStatement: return Flow.Break;
			case ContinueStatement: return Flow.Continue;
			case ReturnStatement r:
				if (r.Expression != null) frame.Return = Convert.ToInt32(Eval(r.Expression).Item1);
				return Flow.Return;
			case TryCatchStatement tc:
				try { return RunList(tc.TryStatements.Statements); }
				catch (TsqlError e)
				{
					lastError = e;
					if (tranCount > 0 && pg.FullState == ConnectionState.Open) { try { Exec("ROLLBACK"); } catch (TsqlError) { } tranCount = 0; }
					return RunList(tc.CatchStatements.Statements);
				}
			case DeclareVariableStatement d:
				foreach (var e in d.Declarations)
				{
					var t = SqlType.From(e.DataType);
					frame.Vars[e.VariableName.Value] = new Var { Type = t, Value = e.Value == null ? null : t.Coerce(Eval(e.Value).Item1) };
				}
				return Flow.Next;
			case DeclareTableVariableStatement dt:
				{
					string name = dt.Body.VariableName.Value;
					frame.Vars[name] = new Var { Table = true };
					foreach (var q in CreateTable(Tx.Q(name), name, dt.Body.Definition, true)) Exec(q);
					frame.Temps.Add(Tx.Q(name));
					return Flow.Next;
				}
			case SetVariableStatement sv:
				Set(sv.Variable.Name, Eval(sv.Expression).Item1, sv.AssignmentKind); return Flow.Next;
			case SelectStatement sel: Select(sel); return Flow.Next;
			case InsertStatement ins when ins.InsertSpecification.InsertSource is ExecuteInsertSource ex: InsertExec(ins.InsertSpecification, ex); return Flow.Next;
			case ExecuteStatement ex: Execute(ex.ExecuteSpecification); return Flow.Next;
			case UseStatement u: Use(u.DatabaseName.Value); return Flow.Next;
			// PRINT sends nothing in this stub, unlike SQL Server, which returns the text to the
			// client as an informational message.
			case PrintStatement: return Flow.Next;
			case RaiseErrorStatement re:
				{
					var (m, _) = Eval(re.FirstParameter); int sev = Convert.ToInt32(Eval(re.SecondParameter).Item1);
					string msg = m is string str ? Format(str, re.OptionalParameters.Select(p => Eval(p).Item1).ToList()) : $"Error {m}";
					if (sev >= 11) throw new TsqlError(m is string ? 50000 : Convert.ToInt32(m), msg, sev);
					Out.Info(50000, msg); return Flow.Next;
				}
			case ThrowStatement th:
				// In this stub a bare THROW outside CATCH rethrows the last caught error if there
				// is one. SQL Server raises 10704 there.
				if (th.ErrorNumber == null) throw lastError ?? new TsqlError(10704, "To rethrow an error, a THROW statement must be used inside a CATCH block.", 15);
				// This stub does not check the error number range. SQL Server requires THROW
				// numbers from 50000 upward.
				throw new TsqlError(Convert.ToInt32(Eval(th.ErrorNumber).Item1), Convert.ToString(Eval(th.Message).Item1), 16);
			case PredicateSetStatement ps:
				if ((ps.Options & SetOptions.NoCount) != 0) noCount = ps.IsOn;
				return Flow.Next;
			// These statements are ignored in this stub. In SQL Server, SET ROWCOUNT limits the
			// rows affected, WAITFOR delays, and SAVE TRANSACTION sets a savepoint.
			case SetCommandStatement or SetTransactionIsolationLevelStatement or SetIdentityInsertStatement or SetRowCountStatement or SetStatisticsStatement
				or GrantStatement or DenyStatement or RevokeStatement or WaitForStatement or SaveTransactionStatement or DbccStatement or CheckpointStatement:
				return Flow.Next;
			case BeginTransactionStatement: if (tranCount == 0) Exec("BEGIN"); tranCount++; return Flow.Next;
			// COMMIT with no open transaction does nothing in this stub, unlike SQL Server, which
			// raises error 3902.
			case CommitTransactionStatement: if (tranCount > 0 && --tranCount == 0) Exec("COMMIT"); return Flow.Next;
			// ROLLBACK with no open transaction does nothing in this stub, unlike SQL Server,
			// which raises 3903. A savepoint name is ignored here, and everything is rolled back.
			case RollbackTransactionStatement: if (tranCount > 0) { Exec("ROLLBACK"); tranCount = 0; } return Flow.Next;
			case ProcedureStatementBody pb when pb is CreateProcedureStatement or AlterProcedureStatement or CreateOrAlterProcedureStatement:
				SaveProc(pb); return Flow.Next;
			case DropProcedureStatement dp:
				foreach (var o in dp.Objects)
				{
					var (_, rows, _) = Run($"DELETE FROM {ProcTable(o)} WHERE lname = {Lit(o.BaseIdentifier.Value.ToLowerInvariant())} RETURNING 1");
					if (rows.Count == 0 && !dp.IsIfExists) throw new TsqlError(3701, $"Cannot drop the procedure '{o.BaseIdentifier.Value}', because it does not exist or you do not have permission.", 11);
				}
				return Flow.Next;
			case CreateTableStatement ct:
				{
					string name = Tx.PgName(ct.SchemaObjectName); bool temp = ct.SchemaObjectName.BaseIdentifier.Value.StartsWith('#');
					foreach (var q in CreateTable(name, ct.SchemaObjectName.BaseIdentifier.Value, ct.Definition, temp)) Exec(q);
					if (temp && frame.Proc != "") frame.Temps.Add(name);
					meta.Clear(); return Flow.Next;
				}
			case ViewStatementBody v:
				{
					string name = Tx.PgName(v.SchemaObjectName);
					// ALTER VIEW on a missing view creates it in this stub. SQL Server raises an
					// error.
					if (v is not CreateViewStatement) Exec($"DROP VIEW IF EXISTS {name}");
					string cols = v.Columns.Count > 0 ? "(" + string.Join(", ", v.Columns.Select(c => Tx.Q(c.Value))) + ")" : "";
					Exec($"CREATE VIEW {name}{cols} AS {Sql(v.SelectStatement)}");
					Exec($"COMMENT ON VIEW {name} IS {Lit(v.SchemaObjectName.BaseIdentifier.Value)}");
					var names = v.Columns.Count > 0 ? v.Columns.Select(c => c.Value).ToList() : AstNames(v.SelectStatement.QueryExpression, -1);
					var atts = Run($"SELECT attname FROM pg_attribute WHERE attrelid = to_regclass({Lit(name)}) AND attnum > 0 ORDER BY attnum").rows;
					for (int i = 0; names != null && i < names.Count && i < atts.Count; i++)
						if (names[i] != "") Exec($"COMMENT ON COLUMN {name}.{Tx.Q((string)atts[i][0])} IS {Lit(names[i] + "|")}");
					meta.Clear();
					return Flow.Next;
				}
			case CreateIndexStatement ci:
				{
					string table = Tx.PgName(ci.OnName), idx = Tx.Q(ci.OnName.BaseIdentifier.Value + "$" + ci.Name.Value);
					Exec($"CREATE {(ci.Unique ? "UNIQUE " : "")}INDEX {idx} ON {table} ({string.Join(", ", ci.Columns.Select(c => Tx.Q(c.Column.MultiPartIdentifier.Identifiers[^1].Value) + (c.SortOrder == SortOrder.Descending ? " DESC" : "")))})");
					return Flow.Next;
				}
			// A missing index is skipped in this stub even without IF EXISTS. SQL Server raises an
			// error.
			case DropIndexStatement di:
				foreach (var c in di.DropIndexClauses.OfType<DropIndexClause>())
					Exec($"DROP INDEX IF EXISTS {(c.Object.DatabaseIdentifier != null ? Tx.Q(c.Object.DatabaseIdentifier.Value) + "." : "")}{Tx.Q(c.Object.BaseIdentifier.Value + "$" + c.Index.Value)}");
				return Flow.Next;
			case AlterTableAddTableElementStatement at:
				{
					string name = Tx.PgName(at.SchemaObjectName);
					var d = at.Definition;
					var parts = d.ColumnDefinitions.Select(c => "ADD COLUMN " + Column(c, name.StartsWith("\"#"), out _))
						.Concat(d.TableConstraints.Select(Constraint).Where(c => c != null).Select(c => "ADD " + c)).ToList();
					if (parts.Count > 0) Exec($"ALTER TABLE {name} {string.Join(", ", parts)}");
					foreach (var c in d.ColumnDefinitions) Exec(ColComment(name, c));
					meta.Clear(); return Flow.Next;
				}
			case AlterTableAlterColumnStatement ac:
				{
					string name = Tx.PgName(ac.SchemaObjectName), col = Tx.Q(ac.ColumnIdentifier.Value);
					if (ac.DataType != null)
					{
						var t = SqlType.From(ac.DataType);
						Exec($"ALTER TABLE {name} ALTER COLUMN {col} TYPE {t.Pg}{(t.IsString ? " COLLATE tsql.ci" : "")} USING {col}::{t.Pg}");
						Exec($"COMMENT ON COLUMN {name}.{col} IS {Lit(ac.ColumnIdentifier.Value + "|" + t.Name + (t.Len < 0 ? "(max)" : ""))}");
					}
					if (ac.AlterTableAlterColumnOption is AlterTableAlterColumnOption.Null or AlterTableAlterColumnOption.NotNull)
						Exec($"ALTER TABLE {name} ALTER COLUMN {col} {(ac.AlterTableAlterColumnOption == AlterTableAlterColumnOption.Null ? "DROP" : "SET")} NOT NULL");
					meta.Clear(); return Flow.Next;
				}
			case AlterTableDropTableElementStatement ad:
				{
					string name = Tx.PgName(ad.SchemaObjectName);
					Exec($"ALTER TABLE {name} " + string.Join(", ", ad.AlterTableDropTableElements.Select(e =>
						(e.TableElementType == TableElementType.Constraint ? "DROP CONSTRAINT " : "DROP COLUMN ") + (e.IsIfExists ? "IF EXISTS " : "") + Tx.Q(e.Name.Value))));
					meta.Clear(); return Flow.Next;
				}
			case DeclareCursorStatement dc:
				cursors[dc.Name.Value] = new Cursor { Select = dc.CursorDefinition.Select, Tx = tx }; return Flow.Next;
			case OpenCursorStatement oc:
				{
					var c = Cur(oc.Cursor.Name.Value);
					c.Rows = Run(c.Tx.Sql(c.Select, V)).rows ?? new(); c.Pos = -1; return Flow.Next;
				}
			case FetchCursorStatement fc:
				{
					var c = Cur(fc.Cursor.Name.Value);
					if (c.Rows == null) throw new TsqlError(16917, "Cursor is not open.");
					var o = fc.FetchType?.Orientation ?? FetchOrientation.Next;
					c.Pos = o switch
					{
						FetchOrientation.First => 0, FetchOrientation.Last => c.Rows.Count - 1, FetchOrientation.Prior => c.Pos - 1,
						FetchOrientation.Absolute => Convert.ToInt32(Eval(fc.FetchType.RowOffset).Item1) - 1,
						FetchOrientation.Relative => c.Pos + Convert.ToInt32(Eval(fc.FetchType.RowOffset).Item1), _ => c.Pos + 1
					};
					if (c.Pos < 0 || c.Pos >= c.Rows.Count) { fetchStatus = -1; c.Pos = Math.Clamp(c.Pos, -1, c.Rows.Count); return Flow.Next; }
					fetchStatus = 0;
					for (int i = 0; i < fc.IntoVariables.Count; i++) Set(fc.IntoVariables[i].Name, c.Rows[c.Pos][i]);
					return Flow.Next;
				}
			case CloseCursorStatement cc: Cur(cc.Cursor.Name.Value).Rows = null; return Flow.Next;
			case DeallocateCursorStatement dc2: cursors.Remove(dc2.Cursor.Name.Value); return Flow.Next;
			default:
				Generic(s); return Flow.Next;
		}
	}
	Cursor Cur(string name) => cursors.TryGetValue(name, out var c) ? c : throw new TsqlError(16916, $"A cursor with the name '{name}' does not exist.");
	static string Lit(string s) => SqlType.Of("nvarchar").Literal(s);
	static string Format(string msg, List<object> args)
	{
		int k = 0;
		return Regex.Replace(msg, @"%[-+ 0#]*\d*(\.\d+)?[dsiuxXo]", m => k < args.Count ? Convert.ToString(args[k++], System.Globalization.CultureInfo.InvariantCulture) : m.Value);
	}

	/// <summary>A statement translated as is: its rows become a result set, or its count a DONE.</summary>
	void Generic(TSqlStatement s)
	{
		string sql = Sql(s);
		if (sql.Length == 0) return;
		var (cols, rows, n) = Run(sql, (s as SelectStatement)?.QueryExpression);
		rowCount = n;
		if (cols != null) Out.Result(cols, rows);
		else if (!noCount && s is InsertStatement or UpdateStatement or DeleteStatement or MergeStatement or SelectStatement) Out.Count(n);
		if (s is DropTableStatement or TruncateTableStatement) meta.Clear();
	}

	void Select(SelectStatement sel)
	{
		if (sel.QueryExpression is QuerySpecification q && q.SelectElements.Count > 0 && q.SelectElements.All(e => e is SelectSetVariable))
		{
			var els = q.SelectElements.Cast<SelectSetVariable>().ToList();
			string sql = "SELECT " + string.Join(", ", els.Select(e => Tx.R(e.Expression))) + " " + Tx.R(els[^1].LastTokenIndex + 1, q.LastTokenIndex)
				+ (q.TopRowFilter != null ? " LIMIT " + Tx.R(q.TopRowFilter.Expression) : "");
			var (_, rows, n) = Run(Sql(sql));
			if (rows.Count > 0)
				for (int i = 0; i < els.Count; i++) Set(els[i].Variable.Name, rows[^1][i], els[i].AssignmentKind);
			rowCount = n;
			return;
		}
		Generic(sel);
	}

	void InsertExec(InsertSpecification ins, ExecuteInsertSource ex)
	{
		var cap = new Capture(); var old = Out; Out = cap;
		try { Execute(ex.Execute); } finally { Out = old; }
		string target = Sql(Tx.R(ins.Target)) + (ins.Columns.Count > 0 ? " (" + string.Join(", ", ins.Columns.Select(c => Sql(c))) + ")" : "");
		long n = 0;
		foreach (var (cols, rows) in cap.Sets)
			foreach (var r in rows)
			{
				Exec($"INSERT INTO {target} VALUES ({string.Join(", ", r.Select(v => v == null ? "NULL" : SqlType.OfValue(v).Literal(v)))})"); n++;
			}
		rowCount = n;
		if (!noCount) Out.Count(n);
	}

	// ---- EXEC and procedures ---------------------------------------------------------------------------------
	void Execute(ExecuteSpecification spec)
	{
		if (spec.ExecutableEntity is ExecutableStringList sl)
		{
			string text = string.Concat(sl.Strings.Select(x => Convert.ToString(Eval(x).Item1)));
			Batch(text, Out);
			return;
		}
		var pr = (ExecutableProcedureReference)spec.ExecutableEntity;
		string name = pr.ProcedureReference.ProcedureReference?.Name is { } so
			? (so.DatabaseIdentifier != null ? so.DatabaseIdentifier.Value + ".." : "") + so.BaseIdentifier.Value
			: Convert.ToString(Get(pr.ProcedureReference.ProcedureVariable.Name).Value);
		var args = pr.Parameters.Select(p =>
		{
			var a = new Arg { Name = p.Variable?.Name, Output = p.IsOutput };
			if (p.ParameterValue is VariableReference vr) { var v = Get(vr.Name); a.Value = v.Value; a.Type = v.Type; if (p.IsOutput) a.OutVar = vr.Name; }
			else if (p.ParameterValue is DefaultLiteral) a.Default = true;
			else (a.Value, a.Type) = Eval(p.ParameterValue);
			return a;
		}).ToList();
		int ret = CallProc(name, args);
		foreach (var a in args) if (a.OutVar != null) Set(a.OutVar, a.Value);
		if (spec.Variable != null) Set(spec.Variable.Name, ret);
	}

	string ProcTable(SchemaObjectName o) => (o.DatabaseIdentifier != null ? Tx.Q(o.DatabaseIdentifier.Value) + "." : "") + "_procs";

	void SaveProc(ProcedureStatementBody pb)
	{
		var o = pb.ProcedureReference.Name; string table = ProcTable(o), lname = o.BaseIdentifier.Value.ToLowerInvariant();
		string text = string.Concat(Enumerable.Range(pb.FirstTokenIndex, pb.LastTokenIndex - pb.FirstTokenIndex + 1).Select(i => tx.T[i].Text));
		var (_, rows, _) = Run($"SELECT 1 FROM {table} WHERE lname = {Lit(lname)}");
		if (pb is CreateProcedureStatement && rows.Count > 0) throw new TsqlError(2714, $"There is already an object named '{o.BaseIdentifier.Value}' in the database.");
		if (pb is AlterProcedureStatement && rows.Count == 0) throw new TsqlError(208, $"Invalid object name '{o.BaseIdentifier.Value}'.");
		Exec($"DELETE FROM {table} WHERE lname = {Lit(lname)}");
		Exec($"INSERT INTO {table} (name, lname, body) VALUES ({Lit(o.BaseIdentifier.Value)}, {Lit(lname)}, {Lit(text)})");
	}

	/// <summary>Runs a stored procedure (or sp_executesql); arguments marked Output get their new values. Returns RETURN's value.</summary>
	public int CallProc(string name, List<Arg> args, ISink sink = null)
	{
		var oldOut = Out; if (sink != null) Out = sink;
		string db = null, baseName = name;
		var parts = name.Split('.'); baseName = parts[^1].Trim('[', ']');
		if (parts.Length >= 3 && parts[0].Length > 0) db = parts[0].Trim('[', ']');
		string lname = baseName.ToLowerInvariant();
		try
		{
			if (lname == "sp_executesql") return ExecuteSql(args);
			// These return 0 and change nothing in this stub, unlike SQL Server, where they change
			// users, roles or objects.
			if (lname is "sp_addextendedproc" or "sp_dropextendedproc" or "sp_adduser" or "sp_grantdbaccess" or "sp_addrolemember" or "sp_changeobjectowner" or "sp_refreshview" or "sp_recompile")
				return 0;
			if (lname == "sp_rename") return Rename(args);
			var body = Scalar($"SELECT body FROM {(db != null ? Tx.Q(db) + "." : "")}_procs WHERE lname = {Lit(lname)}") as string
				?? throw new TsqlError(2812, $"Could not find stored procedure '{baseName}'.");
			var (script, ptx) = Parse(body);
			var pb = (ProcedureStatementBody)script.Batches[0].Statements[0];
			var f = new Frame { Proc = baseName };
			var used = new HashSet<Arg>();
			for (int i = 0; i < pb.Parameters.Count; i++)
			{
				var p = pb.Parameters[i]; string pn = p.VariableName.Value; var t = SqlType.From(p.DataType);
				var a = args.FirstOrDefault(x => x.Name != null && x.Name.Equals(pn, StringComparison.OrdinalIgnoreCase)) ?? (i < args.Count && args[i].Name == null ? args[i] : null);
				object v;
				if (a != null && !a.Default) { v = a.Value; used.Add(a); }
				else if (p.Value != null) { if (a != null) used.Add(a); v = p.Value is Literal ? Eval(p.Value).Item1 : Scalar("SELECT " + ptx.Sql(p.Value, V)); }
				else throw new TsqlError(201, $"Procedure or function '{baseName}' expects parameter '{pn}', which was not supplied.");
				f.Vars[pn] = new Var { Type = t, Value = t.Coerce(v) };
			}
			foreach (var a in args) if (!used.Contains(a))
					throw new TsqlError(8145, $"{a.Name ?? "Too many arguments"} is not a parameter for procedure {baseName}.");
			if (++depth > 32) throw new TsqlError(217, "Maximum stored procedure, function, trigger, or view nesting level exceeded (limit 32).");
			var (oldTx, oldFrame, oldDb, oldNoCount) = (tx, frame, Db, noCount);
			tx = ptx; frame = f;
			if (db != null) Use(db);
			try { RunList(pb.StatementList?.Statements ?? new List<TSqlStatement>()); }
			finally
			{
				DropTemps(f); depth--;
				(tx, frame, noCount) = (oldTx, oldFrame, oldNoCount);
				if (db != null && Db != oldDb) Use(oldDb);
			}
			for (int i = 0; i < pb.Parameters.Count; i++)
			{
				var p = pb.Parameters[i]; if (p.Modifier != ParameterModifier.Output) continue;
				var a = args.FirstOrDefault(x => x.Name != null && x.Name.Equals(p.VariableName.Value, StringComparison.OrdinalIgnoreCase)) ?? (i < args.Count && args[i].Name == null ? args[i] : null);
				if (a != null && a.Output) a.Value = f.Vars[p.VariableName.Value].Value;
			}
			return f.Return ?? 0;
		}
		finally { Out = oldOut; }
	}

	/// <summary>sp_executesql @stmt, @params, @p1 = ...: the text runs as a batch of its own with the declared parameters.</summary>
	int ExecuteSql(List<Arg> args)
	{
		if (args.Count == 0 || args[0].Value is not string stmt) throw new TsqlError(201, "Procedure or function 'sp_executesql' expects parameter '@statement', which was not supplied.");
		var f = new Frame(); var decl = new List<ProcedureParameter>();
		if (args.Count > 1 && args[1].Value is string ps && ps.Trim().Length > 0)
			decl = ((ProcedureStatementBody)Parse("CREATE PROCEDURE sp_executesql_params " + ps + " AS RETURN").script.Batches[0].Statements[0]).Parameters.ToList();
		var rest = args.Skip(2).ToList();
		for (int i = 0; i < decl.Count; i++)
		{
			var p = decl[i]; var t = SqlType.From(p.DataType);
			var a = rest.FirstOrDefault(x => x.Name != null && x.Name.Equals(p.VariableName.Value, StringComparison.OrdinalIgnoreCase)) ?? (i < rest.Count && rest[i].Name == null ? rest[i] : null);
			f.Vars[p.VariableName.Value] = new Var { Type = t, Value = a == null ? null : t.Coerce(a.Value) };
		}
		foreach (var a in rest.Where(a => a.Name != null && !f.Vars.ContainsKey(a.Name)))
			f.Vars[a.Name] = new Var { Type = a.Type ?? SqlType.OfValue(a.Value), Value = a.Value };
		Batch(stmt, Out, f);
		foreach (var a in rest) if (a.Output && a.Name != null && f.Vars.TryGetValue(a.Name, out var v)) a.Value = v.Value;
		return 0;
	}

	int Rename(List<Arg> args)
	{
		string from = Convert.ToString(args[0].Value), to = Convert.ToString(args[1].Value);
		var p = from.Replace("[", "").Replace("]", "").Split('.').Where(x => !x.Equals("dbo", StringComparison.OrdinalIgnoreCase)).ToArray();
		if (args.Count > 2 && Convert.ToString(args[2].Value).Equals("column", StringComparison.OrdinalIgnoreCase))
		{
			Exec($"ALTER TABLE {Tx.Q(p[^2])} RENAME COLUMN {Tx.Q(p[^1])} TO {Tx.Q(to)}");
			string type = Scalar($"SELECT split_part(col_description({Lit(p[^2].ToLowerInvariant())}::regclass, attnum), '|', 2) FROM pg_attribute WHERE attrelid = {Lit(p[^2].ToLowerInvariant())}::regclass AND attname = {Lit(to.ToLowerInvariant())}") as string;
			Exec($"COMMENT ON COLUMN {Tx.Q(p[^2])}.{Tx.Q(to)} IS {Lit(to + "|" + type)}");
		}
		else { Exec($"ALTER TABLE {Tx.Q(p[^1])} RENAME TO {Tx.Q(to)}"); Exec($"COMMENT ON TABLE {Tx.Q(to)} IS {Lit(to)}"); }
		meta.Clear();
		return 0;
	}

	// ---- CREATE TABLE --------------------------------------------------------------------------------------
	List<string> CreateTable(string name, string declared, TableDefinition d, bool temp)
	{
		var items = d.ColumnDefinitions.Select(c => Column(c, temp, out _)).Concat(d.TableConstraints.Select(Constraint).Where(c => c != null));
		var list = new List<string> { $"CREATE {(temp ? "TEMP " : "")}TABLE {name} ({string.Join(", ", items)})" };
		list.Add($"COMMENT ON TABLE {name} IS {Lit(declared)}");
		list.AddRange(d.ColumnDefinitions.Select(c => ColComment(name, c)));
		return list;
	}
	static string ColComment(string table, ColumnDefinition c)
	{
		var t = c.DataType == null ? SqlType.Of("int") : SqlType.From(c.DataType);
		return $"COMMENT ON COLUMN {table}.{Tx.Q(c.ColumnIdentifier.Value)} IS {Lit(c.ColumnIdentifier.Value + "|" + t.Name + (t.Len < 0 ? "(max)" : ""))}";
	}
	string Column(ColumnDefinition c, bool temp, out SqlType t)
	{
		string col = Tx.Q(c.ColumnIdentifier.Value);
		// A computed column is always stored and typed text in this stub. In SQL Server it keeps
		// the expression's type and is stored only when PERSISTED.
		if (c.ComputedColumnExpression != null) { t = null; return $"{col} text GENERATED ALWAYS AS (({Sql(c.ComputedColumnExpression)})::text) STORED"; }
		t = SqlType.From(c.DataType);
		var sb = new System.Text.StringBuilder($"{col} {t.Pg}");
		if (t.IsString) sb.Append(" COLLATE tsql.ci");
		if (c.IdentityOptions is { } id)
			sb.Append($" GENERATED BY DEFAULT AS IDENTITY (START WITH {(id.IdentitySeed != null ? Sql(id.IdentitySeed) : "1")} INCREMENT BY {(id.IdentityIncrement != null ? Sql(id.IdentityIncrement) : "1")})");
		if (c.DefaultConstraint != null) sb.Append($" DEFAULT ({Sql(c.DefaultConstraint.Expression)})");
		foreach (var k in c.Constraints)
			switch (k)
			{
				case NullableConstraintDefinition n: if (!n.Nullable) sb.Append(" NOT NULL"); break;
				case UniqueConstraintDefinition u: sb.Append(u.IsPrimaryKey ? " PRIMARY KEY" : " UNIQUE"); break;
				case CheckConstraintDefinition ch: sb.Append($" CHECK ({Sql(ch.CheckCondition)})"); break;
			}
		return sb.ToString();
	}
	string Constraint(ConstraintDefinition k) => k switch
	{
		UniqueConstraintDefinition u => (u.ConstraintIdentifier != null ? $"CONSTRAINT {Tx.Q(u.ConstraintIdentifier.Value)} " : "") + (u.IsPrimaryKey ? "PRIMARY KEY" : "UNIQUE")
			+ $" ({string.Join(", ", u.Columns.Select(c => Tx.Q(c.Column.MultiPartIdentifier.Identifiers[^1].Value)))})",
		CheckConstraintDefinition ch => $"CHECK ({Sql(ch.CheckCondition)})",
		_ => null
	};
}
