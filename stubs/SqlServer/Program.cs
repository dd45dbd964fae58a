// A stand-in for Microsoft SQL Server (stubs/SqlServer): the program. `serve` listens on 127.0.0.1 and
// answers TDS clients (SqlClient): login check, SQL batches, RPC calls (sp_executesql, stored procedures
// with output parameters), ATTENTION. `run` is the script runner start.sh uses the way `sqlcmd -i`
// would: a T-SQL file split into batches on `go` lines, each run through the same engine.
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

static class Program
{
	static string password = "";

	static int Main(string[] a)
	{
		string Opt(string name, string def) { int i = Array.IndexOf(a, name); return i >= 0 && i + 1 < a.Length ? a[i + 1] : def; }
		Session.PgConn = Opt("--pg", "Host=127.0.0.1;Username=propto;Password=propto;Database=gp") + ";Pooling=false;Timeout=30;Command Timeout=0;Include Error Detail=true";
		password = Opt("--password", "");
		if (a.Length > 0 && a[0] == "translate")
		{
			var script = (Microsoft.SqlServer.TransactSql.ScriptDom.TSqlScript)new Microsoft.SqlServer.TransactSql.ScriptDom.TSql160Parser(true).Parse(Console.In, out _);
			var tx = new Tx(script);
			foreach (var b in script.Batches) foreach (var st in b.Statements) Console.WriteLine(st.GetType().Name + ": " + tx.Sql(st, v => "<" + v + ">"));
			return 0;
		}
		if (a.Length > 0 && a[0] == "run") return RunScripts(Opt("--db", "TWO"), a.Skip(1).Where(x => x.EndsWith(".sql", StringComparison.OrdinalIgnoreCase)).ToArray());
		var listener = new TcpListener(IPAddress.Loopback, int.Parse(Opt("--port", "1433")));
		listener.Start();
		Console.WriteLine($"SQL Server stand-in listening on {listener.LocalEndpoint}");
		while (true)
		{
			var client = listener.AcceptTcpClient();
			new Thread(() => Serve(client)) { IsBackground = true }.Start();
		}
	}

	/// <summary>sqlcmd -i: runs each file's batches (split on `go` lines); reports errors with their line; exit 1 on any.</summary>
	static int RunScripts(string db, string[] files)
	{
		using var s = new Session();
		s.Use(db); s.LoginDb = s.Db;
		int errors = 0;
		foreach (var file in files)
		{
			var lines = File.ReadAllLines(file); var batch = new List<string>(); int start = 1;
			for (int i = 0; i <= lines.Length; i++)
			{
				if (i < lines.Length && !Regex.IsMatch(lines[i], @"^\s*go\s*(--.*)?$", RegexOptions.IgnoreCase)) { batch.Add(lines[i]); continue; }
				string text = string.Join("\n", batch);
				if (text.Trim().Length > 0)
					try { s.Batch(text, new Capture()); }
					catch (TsqlError e) { Console.Error.WriteLine($"{file}:{start + e.Line - 1}: Msg {e.Number}: {e.Message}"); errors++; }
					catch (Exception e) { Console.Error.WriteLine($"{file}:{start}: {e}"); errors++; }
				batch.Clear(); start = i + 2;
			}
		}
		return errors > 0 ? 1 : 0;
	}

	static void Serve(TcpClient client)
	{
		Session s = null;
		var queue = new System.Collections.Concurrent.BlockingCollection<(byte type, byte status, byte[] data)>();
		bool busy = false, attention = false;
		try
		{
			using var stream = client.GetStream();
			var c = new TdsConn(stream);
			// Requests are read on their own thread, so an ATTENTION can cancel the running one.
			new Thread(() =>
			{
				try
				{
					while (c.Read() is var (type, status, data))
						if (type != 0x06) lock (c) { busy = true; queue.Add((type, status, data)); }
						else lock (c) { if (busy) { attention = true; s?.Cancel(); } else { c.Done(0xFD, 0x20, 0); c.End(); } }
				}
				catch (Exception) { }
				queue.CompleteAdding();
			}) { IsBackground = true }.Start();
			foreach (var (type, status, data) in queue.GetConsumingEnumerable())
			{
				switch (type)
				{
					case 0x12: c.PreloginReply(); break;
					case 0x10: s = Login(c, data); if (s == null) return; break;
					case 0x01: case 0x03: case 0x0E:
						if (s == null) return;
						if ((status & 0x08) != 0) { s.Reset(); c.EnvChange(18, "", ""); }
						Request(s, c, type, data);
						break;
				}
				lock (c) { if (attention) { c.Done(0xFD, 0x20, 0); c.End(); attention = false; } busy = false; }
			}
		}
		catch (IOException) { }
		catch (SocketException) { }
		catch (Exception e) { Console.Error.WriteLine(e); }
		finally { s?.Dispose(); client.Dispose(); }
	}

	static Session Login(TdsConn c, byte[] data)
	{
		var (user, pw, db, ps) = TdsConn.ParseLogin(data);
		c.PacketSize = Math.Clamp(ps, 512, 32767);
		void Fail(int n, int cls, string msg) { c.Message(true, n, cls, msg); c.Done(0xFD, 2, 0); c.End(); }
		// Only the login sa is accepted, checked against the one --password value; SQL Server
		// accepts any login it has defined.
		if (!user.Equals("sa", StringComparison.OrdinalIgnoreCase) || pw != password) { Fail(18456, 14, $"Login failed for user '{user}'."); return null; }
		var s = new Session();
		try
		{
			if (s.FindDb(db.Length == 0 ? "master" : db) == null)
			{ Fail(4060, 11, $"Cannot open database \"{db}\" requested by the login. The login failed."); s.Dispose(); return null; }
			s.Use(db.Length == 0 ? "master" : db); s.LoginDb = s.Db;
		}
		catch (Exception e) { Fail(4060, 11, "Cannot open database: " + e.Message); s.Dispose(); return null; }
		c.EnvChange(1, s.Db, "master"); c.Message(false, 5701, 0, $"Changed database context to '{s.Db}'.");
		c.EnvChange(2, "us_english", "");
		c.LoginAck();
		c.EnvChange(4, c.PacketSize.ToString(), c.PacketSize.ToString());
		c.Done(0xFD, 0, 0); c.End();
		return s;
	}

	/// <summary>SqlTransaction's requests: begin (5), commit (7), rollback (8) as T-SQL, acknowledged with ENVCHANGE 8/9/10.</summary>
	static void Transaction(Session s, TdsConn c, int request)
	{
		var cap = new Capture();
		// Every transaction gets descriptor 1, and requests other than 5, 7 and 8 pass without
		// error or effect, unlike SQL Server, which also handles save points.
		if (request == 5) { s.Batch("BEGIN TRANSACTION", cap); c.B(0xE3); c.U16(11); c.B(8); c.B(8); c.I64(1); c.B(0); }
		else if (request is 7 or 8)
		{
			s.Batch(request == 7 ? "IF @@TRANCOUNT > 0 COMMIT TRANSACTION" : "IF @@TRANCOUNT > 0 ROLLBACK TRANSACTION", cap);
			c.B(0xE3); c.U16(11); c.B((byte)(request == 7 ? 9 : 10)); c.B(0); c.B(8); c.I64(1);
		}
	}

	/// <summary>A SQL batch (1), an RPC call (3) or a transaction manager request (14).</summary>
	static void Request(Session s, TdsConn c, byte type, byte[] data)
	{
		var r = new TdsReader(data); r.SkipAllHeaders(); s.Begin();
		bool rpc = type == 3; var sink = new TdsSink(c, rpc);
		var outs = new List<Arg>(); int ret = 0;
		try
		{
			if (type == 0x0E) Transaction(s, c, r.U16());
			else if (!rpc) s.Batch(r.Rest(), sink);
			else
			{
				int n = r.U16();
				// Only the well-known procedure id 10 is recognised; SQL Server also accepts the
				// other ids TDS defines, such as those of sp_prepare and sp_execute.
				string name = n == 0xFFFF ? r.U16() switch { 10 => "sp_executesql", var id => throw new TsqlError(2812, $"Could not find stored procedure (id {id}).") } : r.Uni(n);
				r.U16();
				var args = new List<Arg>();
				while (r.More)
				{
					int nl = r.B(); if (nl == 0xFF || nl == 0x80 || nl == 0xFE) break;
					string pn = r.Uni(nl); byte st = r.B(); var (v, t) = r.Param();
					args.Add(new Arg { Name = pn.Length > 0 ? pn : null, Value = v, Type = t, Output = (st & 1) != 0, Default = (st & 2) != 0 && v == null });
				}
				ret = s.CallProc(name, args, sink);
				outs = args.Where(x => x.Output).ToList();
			}
			if (rpc)
			{
				c.ReturnStatus(ret);
				int ord = 0;
				foreach (var o in outs) c.ReturnValue(ord++, o.Name ?? "", o.Type.Tds, o.Type.Coerce(o.Value));
				c.Done(0xFE, 0, 0);
			}
			else c.Done(0xFD, 0, 0);
		}
		catch (Exception e)
		{
			var t = e as TsqlError ?? new TsqlError(50000, "SQL Server stand-in: " + e.Message);
			if (e is not TsqlError) Console.Error.WriteLine(e);
			c.Message(true, t.Number, t.Class, t.Message, t.Proc, t.Line);
			c.Done(rpc ? (byte)0xFE : (byte)0xFD, 2, 0);
		}
		c.End();
	}
}

/// <summary>Writes a batch's output as TDS tokens.</summary>
sealed class TdsSink : ISink
{
	readonly TdsConn c; readonly byte done;
	public TdsSink(TdsConn conn, bool inProc) { c = conn; done = inProc ? (byte)0xFF : (byte)0xFD; }
	public void Result(List<Col> cols, List<object[]> rows)
	{
		var mark = c.Mark();
		try
		{
			c.ColMetadata(cols);
			foreach (var r in rows) c.Row(cols, r);
		}
		catch (Exception e) when (c.Rewind(mark)) { throw new TsqlError(8114, "Error converting a result value: " + e.Message); }
		c.Done(done, 0x11, rows.Count);
	}
	public void Count(long n) => c.Done(done, 0x11, n, 0xC5);
	public void Info(int number, string msg) => c.Message(false, number, 0, msg);
	public void Env(string db, string old) { c.EnvChange(1, db, old); c.Message(false, 5701, 0, $"Changed database context to '{db}'."); }
}
