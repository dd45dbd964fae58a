// A stand-in for Microsoft SQL Server (stubs/SqlServer): T-SQL data types — how each is stored in
// PostgreSQL, sent over TDS, converted on assignment and written as a PostgreSQL literal.
using System.Globalization;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

/// <summary>A T-SQL type: name (lower case), length or precision (-1 = max) and scale.</summary>
record SqlType(string Name, int Len = 0, int Scale = 0)
{
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture, Us = Inv;
	public static SqlType Of(string name) => name switch
	{
		"decimal" or "numeric" => new(name, 18, 0),
		"money" => new("money", 19, 4),
		"sysname" => new("nvarchar", 128),
		"varchar" or "nvarchar" or "char" or "nchar" or "varbinary" or "binary" => new(name, name.EndsWith("char") ? 4000 : 8000),
		_ => new(name)
	};

	/// <summary>The type a ScriptDom data type reference names.</summary>
	public static SqlType From(DataTypeReference r)
	{
		if (r is SqlDataTypeReference s)
		{
			string n = s.SqlDataTypeOption.ToString().ToLowerInvariant();
			var p = s.Parameters.Select(x => x.LiteralType == LiteralType.Max ? -1 : int.Parse(x.Value, Inv)).ToList();
			if (n is "char" or "nchar" or "varchar" or "nvarchar" or "binary" or "varbinary")
				return new(n, p.Count > 0 ? p[0] : (n is "varchar" or "nvarchar" ? 30 : 1));
			if (n is "decimal" or "numeric") return new("decimal", p.Count > 0 ? p[0] : 18, p.Count > 1 ? p[1] : 0);
			if (n == "float") return new(p.Count > 0 && p[0] <= 24 ? "real" : "float");
			return Of(n);
		}
		if (r is XmlDataTypeReference) return Of("nvarchar") with { Len = -1 };
		var u = r.Name.BaseIdentifier.Value.ToLowerInvariant();
		return u == "sysname" ? new("nvarchar", 128) : Of(u);
	}

	public bool IsString => Name is "char" or "nchar" or "varchar" or "nvarchar" or "text" or "ntext" or "sql_variant";
	public bool IsInt => Name is "int" or "smallint" or "tinyint" or "bigint";

	/// <summary>The PostgreSQL type the stand-in stores this type as.</summary>
	public string Pg => Name switch
	{
		"int" => "int", "smallint" or "tinyint" or "bit" => "smallint", "bigint" => "bigint",
		"decimal" or "numeric" => $"numeric({Math.Clamp(Len, 1, 38)},{Scale})", "money" => "numeric(19,4)", "smallmoney" => "numeric(10,4)",
		"float" => "float8", "real" => "float4",
		"datetime" or "smalldatetime" or "datetime2" or "datetimeoffset" => "timestamp", "date" => "date", "time" => "time",
		"char" or "nchar" => $"char({Math.Max(Len, 1)})",
		"varchar" or "nvarchar" => Len < 0 || Len > 10485760 ? "text" : $"varchar({Math.Max(Len, 1)})",
		"text" or "ntext" or "xml" or "sql_variant" => "text",
		"uniqueidentifier" => "uuid",
		"binary" or "varbinary" or "image" or "timestamp" or "rowversion" => "bytea",
		_ => throw new TsqlError(2715, $"Column, parameter, or variable: Cannot find data type {Name}.")
	};

	/// <summary>How a value of this type goes over TDS.</summary>
	public TdsType Tds => Name switch
	{
		"int" => TdsType.Int, "smallint" => TdsType.SmallInt, "tinyint" => TdsType.TinyInt, "bigint" => TdsType.BigInt, "bit" => TdsType.Bit,
		"decimal" or "numeric" => TdsType.Dec(Len, Scale), "money" => TdsType.Dec(19, 4), "smallmoney" => TdsType.Dec(10, 4),
		"float" => TdsType.Float, "real" => new TdsType(TdsKind.Float, 4),
		"datetime" or "smalldatetime" or "datetime2" or "datetimeoffset" or "date" => TdsType.DateTime,
		"uniqueidentifier" => TdsType.Guid,
		"binary" or "varbinary" or "image" => new TdsType(TdsKind.VarBinary, Len > 0 && Len <= 8000 ? Len : -1),
		_ => Len > 0 && Len <= 4000 ? new TdsType(TdsKind.NVarChar, Len) : TdsType.NVarCharMax
	};

	/// <summary>Converts a value to this type the way T-SQL assignment does.</summary>
	public object Coerce(object v)
	{
		if (v == null || v is DBNull) return null;
		try
		{
			switch (Name)
			{
				case "int": case "smallint": case "tinyint": case "bigint":
					{
						long l = v switch
						{
							string str => long.Parse(str.Trim(), NumberStyles.Integer, Inv),
							bool b => b ? 1 : 0,
							decimal or double or float => (long)Math.Truncate(Convert.ToDecimal(v)),
							_ => Convert.ToInt64(v)
						};
						return Name switch { "int" => checked((int)l), "smallint" => checked((short)l), "tinyint" => checked((byte)l), _ => l };
					}
				case "bit":
					// Any string other than 1 or true gives false in this stub, unlike SQL Server,
					// which turns other nonzero numeric strings such as '2' into 1 and fails on
					// other text.
					return v switch { bool b => b, string str => str.Trim() is var t && (t == "1" || t.Equals("true", StringComparison.OrdinalIgnoreCase)), _ => Convert.ToDecimal(v) != 0 };
				case "decimal": case "numeric": case "money": case "smallmoney":
					{
						decimal d = v is string str ? decimal.Parse(str.Trim(), NumberStyles.Float, Inv) : v is bool b ? (b ? 1 : 0) : Convert.ToDecimal(v);
						return Math.Round(d, Name == "decimal" || Name == "numeric" ? Scale : 4, MidpointRounding.AwayFromZero);
					}
				case "float": case "real":
					return v is string str2 ? double.Parse(str2.Trim(), Inv) : Convert.ToDouble(v);
				case "datetime": case "smalldatetime": case "datetime2": case "datetimeoffset": case "date":
					{
						// A datetimeoffset keeps only its date and time here and loses its offset,
						// unlike SQL Server, which keeps the offset.
						var d = v is string str ? ParseDate(str) : v is DateTimeOffset o ? o.DateTime : v is DateOnly od ? od.ToDateTime(TimeOnly.MinValue) : Convert.ToDateTime(v);
						return Name == "date" ? d.Date : d;
					}
				case "uniqueidentifier": return v is Guid ? v : Guid.Parse(v.ToString());
				case "binary": case "varbinary": case "image": return v is byte[] ? v : System.Text.Encoding.UTF8.GetBytes(v.ToString());
				default:
					{
						string s = v switch
						{
							DateTime d => $"{d.ToString("MMM", Us)} {d.Day,2} {d.Year} {(d.Hour % 12 == 0 ? 12 : d.Hour % 12),2}:{d.Minute:00}{(d.Hour < 12 ? "AM" : "PM")}",
							bool b => b ? "1" : "0",
							IFormattable f => f.ToString(null, Inv),
							_ => v.ToString()
						};
						if (Len > 0 && s.Length > Len) s = s[..Len];
						return s;
					}
			}
		}
		catch (Exception e) when (e is FormatException or OverflowException or InvalidCastException)
		{
			throw new TsqlError(e is OverflowException ? 8115 : 245, $"Conversion failed when converting the value '{v}' to data type {Name}.");
		}
	}

	public static DateTime ParseDate(string s)
	{
		s = s.Trim();
		if (DateTime.TryParse(s, Us, DateTimeStyles.AllowWhiteSpaces, out var d)) return d;
		if (DateTime.TryParseExact(s, new[] { "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFF" }, Inv, DateTimeStyles.None, out d)) return d;
		throw new FormatException();
	}

	/// <summary>The value as a PostgreSQL literal of this type (variables are inlined into the statement).</summary>
	public string Literal(object v)
	{
		v = Coerce(v);
		if (v == null) return IsString ? "NULL" : $"NULL::{Pg}";
		return v switch
		{
			string s => "'" + s.Replace("\0", "").Replace("'", "''") + "'",
			bool b => b ? "1" : "0",
			DateTime d => Name == "date" ? $"'{d:yyyy-MM-dd}'::date" : $"'{d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv)}'::timestamp",
			Guid g => $"'{g}'::uuid",
			byte[] b => $"'\\x{Convert.ToHexString(b)}'::bytea",
			double or float => $"'{Convert.ToDouble(v).ToString("R", Inv)}'::float8",
			decimal m => m < 0 ? $"({m.ToString(Inv)})" : m.ToString(Inv),
			IFormattable f => Convert.ToInt64(v) < 0 ? $"({f.ToString(null, Inv)})" : f.ToString(null, Inv),
			_ => "'" + v.ToString().Replace("'", "''") + "'"
		};
	}

	/// <summary>The T-SQL type of a .NET value read back from PostgreSQL.</summary>
	public static SqlType OfValue(object v) => v switch
	{
		int => Of("int"), short => Of("smallint"), byte => Of("tinyint"), long => Of("bigint"), bool => Of("bit"),
		decimal d => new("decimal", 38, Math.Min((decimal.GetBits(d)[3] >> 16) & 0xFF, 38)),
		double or float => Of("float"), DateTime => Of("datetime"), Guid => Of("uniqueidentifier"), byte[] => Of("varbinary"),
		_ => new("nvarchar", -1)
	};
}
