-- A stand-in for Microsoft SQL Server (stubs/SqlServer): the PostgreSQL side of its T-SQL runtime.
-- start.sh runs this (psql) in the fresh PostgreSQL database that holds every SQL Server database as a
-- schema: the case-insensitive collation, T-SQL's built-in functions and operators, and tsql.make_db,
-- which creates a database's schema with its procedure table and system views (sysobjects, sys.*, ...).
SET client_min_messages = warning;
CREATE SCHEMA tsql;
-- SQL Server's default collation compares case-insensitively and ignores trailing blanks.
CREATE COLLATION tsql.ci (provider = icu, locale = 'und-u-ka-shifted-ks-level2-kv-space', deterministic = false);
CREATE TABLE tsql.databases (name varchar(128) PRIMARY KEY, dbid int, crdate timestamp DEFAULT localtimestamp(3));

CREATE FUNCTION tsql.getdate() RETURNS timestamp LANGUAGE sql STABLE AS 'SELECT localtimestamp(3)';
CREATE FUNCTION tsql.getutcdate() RETURNS timestamp LANGUAGE sql STABLE AS $$SELECT (now() AT TIME ZONE 'UTC')::timestamp(3)$$;
CREATE FUNCTION tsql.identity() RETURNS numeric LANGUAGE plpgsql VOLATILE AS $$BEGIN RETURN lastval(); EXCEPTION WHEN others THEN RETURN NULL; END$$;
CREATE FUNCTION tsql.newid() RETURNS uuid LANGUAGE sql VOLATILE AS 'SELECT gen_random_uuid()';
CREATE FUNCTION tsql.len(text) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT length(rtrim($1))';
CREATE FUNCTION tsql.datalength(text) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT octet_length($1)';
CREATE FUNCTION tsql.space(int) RETURNS text LANGUAGE sql IMMUTABLE AS $$SELECT repeat(' ', $1)$$;
CREATE FUNCTION tsql.replicate(text, int) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT repeat($1, $2)';
CREATE FUNCTION tsql.str(float8, int DEFAULT 10, int DEFAULT 0) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT lpad(round($1::numeric, $3)::text, $2)';
CREATE FUNCTION tsql.charindex(text, text, int DEFAULT 1) RETURNS int LANGUAGE sql IMMUTABLE AS
  $$SELECT CASE WHEN strpos(lower(substr($2, greatest($3, 1))) COLLATE "C", lower($1) COLLATE "C") = 0 THEN 0
    ELSE strpos(lower(substr($2, greatest($3, 1))) COLLATE "C", lower($1) COLLATE "C") + greatest($3, 1) - 1 END$$;
CREATE FUNCTION tsql.replace(text, text, text) RETURNS text LANGUAGE sql IMMUTABLE AS
  $$SELECT regexp_replace($1 COLLATE "C", regexp_replace($2 COLLATE "C", '([\\.^$|?*+()\[\]{}])', '\\\1', 'g'), replace($3 COLLATE "C", '\', '\\'), 'gi')$$;
CREATE FUNCTION tsql.round(numeric, int) RETURNS numeric LANGUAGE sql IMMUTABLE AS 'SELECT round($1, $2)';
CREATE FUNCTION tsql.round(numeric, int, int) RETURNS numeric LANGUAGE sql IMMUTABLE AS 'SELECT CASE WHEN $3 <> 0 THEN trunc($1, $2) ELSE round($1, $2) END';
CREATE FUNCTION tsql.round(float8, int) RETURNS float8 LANGUAGE sql IMMUTABLE AS 'SELECT round($1::numeric, $2)::float8';
CREATE FUNCTION tsql.isnumeric(text) RETURNS int LANGUAGE sql IMMUTABLE AS
  $$SELECT CASE WHEN $1 ~ '^\s*[-+]?[$]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?\s*$' THEN 1 ELSE 0 END$$;
CREATE FUNCTION tsql.isdate(text) RETURNS int LANGUAGE plpgsql IMMUTABLE AS $$BEGIN PERFORM $1::timestamp; RETURN 1; EXCEPTION WHEN others THEN RETURN 0; END$$;
CREATE FUNCTION tsql.trunc_(numeric) RETURNS numeric LANGUAGE sql IMMUTABLE AS 'SELECT trunc($1)';
CREATE FUNCTION tsql.trunc_(float8) RETURNS numeric LANGUAGE sql IMMUTABLE AS 'SELECT trunc($1::numeric)';
CREATE FUNCTION tsql.trunc_(text) RETURNS numeric LANGUAGE sql IMMUTABLE AS 'SELECT trunc(trim($1)::numeric)';
CREATE FUNCTION tsql.trunc_(boolean) RETURNS numeric LANGUAGE sql IMMUTABLE AS 'SELECT CASE WHEN $1 THEN 1 ELSE 0 END';
CREATE FUNCTION tsql.tobit(numeric) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 <> 0';
CREATE FUNCTION tsql.tobit(text) RETURNS boolean LANGUAGE sql IMMUTABLE AS
  $$SELECT CASE WHEN lower(trim($1)) IN ('true', 'false') THEN lower(trim($1)) = 'true' ELSE trim($1)::numeric <> 0 END$$;
CREATE FUNCTION tsql.tobit(boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1';
-- A bit stored in a smallint column takes a boolean (CAST(... AS bit)) on assignment.
CREATE FUNCTION tsql.bool_int2(boolean) RETURNS smallint LANGUAGE sql IMMUTABLE AS 'SELECT CASE WHEN $1 THEN 1::smallint ELSE 0::smallint END';
CREATE CAST (boolean AS smallint) WITH FUNCTION tsql.bool_int2(boolean) AS ASSIGNMENT;

-- LIKE as SQL Server does it here: case-insensitive, trailing blanks ignored, [set] patterns, no escape.
CREATE FUNCTION tsql.like_re(p text) RETURNS text LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE r text := '^'; i int := 1; c text; j int;
BEGIN
  WHILE i <= length(p) LOOP
    c := substr(p, i, 1);
    IF c = '%' THEN r := r || '.*';
    ELSIF c = '_' THEN r := r || '.';
    ELSIF c = '[' AND strpos(substr(p, i + 1), ']') > 0 THEN
      j := strpos(substr(p, i + 1), ']');
      r := r || '[' || replace(replace(substr(p, i + 1, j - 1), '\', '\\'), '^]', '\]');
      r := r || ']'; i := i + j;
    ELSIF c ~ '[\\.^$|?*+(){}\[\]]' THEN r := r || '\' || c;
    ELSE r := r || c;
    END IF;
    i := i + 1;
  END LOOP;
  RETURN r || '$';
END$$;
CREATE FUNCTION tsql."like"(a text, p text) RETURNS boolean LANGUAGE sql IMMUTABLE AS
  $$SELECT CASE WHEN strpos(p COLLATE "C", '[') > 0 THEN rtrim(a) COLLATE "C" ~* tsql.like_re(rtrim(p) COLLATE "C")
    ELSE rtrim(a) COLLATE "C" ILIKE rtrim(p) COLLATE "C" ESCAPE '' END$$;

-- + on strings, datetime +/- days.
CREATE OPERATOR tsql.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
CREATE FUNCTION tsql.dadd(timestamp, numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$SELECT $1 + $2 * interval '1 day'$$;
CREATE FUNCTION tsql.dsub(timestamp, numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$SELECT $1 - $2 * interval '1 day'$$;
CREATE OPERATOR tsql.+ (LEFTARG = timestamp, RIGHTARG = numeric, FUNCTION = tsql.dadd);
CREATE OPERATOR tsql.- (LEFTARG = timestamp, RIGHTARG = numeric, FUNCTION = tsql.dsub);

-- Date parts.
CREATE FUNCTION tsql.dp(p text) RETURNS text LANGUAGE sql IMMUTABLE AS $$SELECT CASE lower(p)
  WHEN 'yy' THEN 'year' WHEN 'yyyy' THEN 'year' WHEN 'qq' THEN 'quarter' WHEN 'q' THEN 'quarter' WHEN 'mm' THEN 'month' WHEN 'm' THEN 'month'
  WHEN 'dy' THEN 'dayofyear' WHEN 'y' THEN 'dayofyear' WHEN 'dd' THEN 'day' WHEN 'd' THEN 'day' WHEN 'wk' THEN 'week' WHEN 'ww' THEN 'week'
  WHEN 'dw' THEN 'weekday' WHEN 'w' THEN 'weekday' WHEN 'hh' THEN 'hour' WHEN 'mi' THEN 'minute' WHEN 'n' THEN 'minute'
  WHEN 'ss' THEN 'second' WHEN 's' THEN 'second' WHEN 'ms' THEN 'millisecond' ELSE lower(p) END$$;
CREATE FUNCTION tsql.dateadd(p text, n numeric, d timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$SELECT CASE tsql.dp(p)
  WHEN 'year' THEN d + make_interval(years => trunc(n)::int) WHEN 'quarter' THEN d + make_interval(months => 3 * trunc(n)::int)
  WHEN 'month' THEN d + make_interval(months => trunc(n)::int) WHEN 'week' THEN d + make_interval(days => 7 * trunc(n)::int)
  WHEN 'hour' THEN d + trunc(n) * interval '1 hour' WHEN 'minute' THEN d + trunc(n) * interval '1 minute'
  WHEN 'second' THEN d + trunc(n) * interval '1 second' WHEN 'millisecond' THEN d + trunc(n) * interval '1 millisecond'
  ELSE d + make_interval(days => trunc(n)::int) END$$;
CREATE FUNCTION tsql.datediff(p text, a timestamp, b timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$SELECT CASE tsql.dp(p)
  WHEN 'year' THEN extract(year FROM b)::int - extract(year FROM a)::int
  WHEN 'quarter' THEN (extract(year FROM b)::int * 4 + extract(quarter FROM b)::int) - (extract(year FROM a)::int * 4 + extract(quarter FROM a)::int)
  WHEN 'month' THEN (extract(year FROM b)::int * 12 + extract(month FROM b)::int) - (extract(year FROM a)::int * 12 + extract(month FROM a)::int)
  WHEN 'week' THEN ((b::date - extract(dow FROM b)::int) - (a::date - extract(dow FROM a)::int)) / 7
  WHEN 'hour' THEN (extract(epoch FROM date_trunc('hour', b) - date_trunc('hour', a)) / 3600)::int
  WHEN 'minute' THEN (extract(epoch FROM date_trunc('minute', b) - date_trunc('minute', a)) / 60)::int
  WHEN 'second' THEN extract(epoch FROM date_trunc('second', b) - date_trunc('second', a))::int
  WHEN 'millisecond' THEN (extract(epoch FROM b - a) * 1000)::int
  ELSE b::date - a::date END$$;
CREATE FUNCTION tsql.datepart(p text, d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$SELECT CASE tsql.dp(p)
  WHEN 'year' THEN extract(year FROM d) WHEN 'quarter' THEN extract(quarter FROM d) WHEN 'month' THEN extract(month FROM d)
  WHEN 'dayofyear' THEN extract(doy FROM d) WHEN 'weekday' THEN extract(dow FROM d) + 1
  WHEN 'week' THEN (extract(doy FROM d)::int + extract(dow FROM date_trunc('year', d))::int - 1) / 7 + 1
  WHEN 'hour' THEN extract(hour FROM d) WHEN 'minute' THEN extract(minute FROM d) WHEN 'second' THEN trunc(extract(second FROM d))
  WHEN 'millisecond' THEN trunc(extract(milliseconds FROM d))::int % 1000 ELSE extract(day FROM d) END::int$$;
CREATE FUNCTION tsql.datename(p text, d timestamp) RETURNS text LANGUAGE sql IMMUTABLE AS $$SELECT CASE tsql.dp(p)
  WHEN 'month' THEN to_char(d, 'FMMonth') WHEN 'weekday' THEN to_char(d, 'FMDay') ELSE tsql.datepart(p, d)::text END$$;
CREATE FUNCTION tsql.year(timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(year FROM $1)::int';
CREATE FUNCTION tsql.month(timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(month FROM $1)::int';
CREATE FUNCTION tsql.day(timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(day FROM $1)::int';
CREATE FUNCTION tsql.eomonth(timestamp) RETURNS date LANGUAGE sql IMMUTABLE AS $$SELECT (date_trunc('month', $1) + interval '1 month - 1 day')::date$$;
-- CONVERT(varchar, date, style).
CREATE FUNCTION tsql.fmt(d timestamp, style int) RETURNS text LANGUAGE sql IMMUTABLE AS $$SELECT CASE style
  WHEN 1 THEN to_char(d, 'MM/DD/YY') WHEN 101 THEN to_char(d, 'MM/DD/YYYY') WHEN 2 THEN to_char(d, 'YY.MM.DD') WHEN 102 THEN to_char(d, 'YYYY.MM.DD')
  WHEN 3 THEN to_char(d, 'DD/MM/YY') WHEN 103 THEN to_char(d, 'DD/MM/YYYY') WHEN 4 THEN to_char(d, 'DD.MM.YY') WHEN 104 THEN to_char(d, 'DD.MM.YYYY')
  WHEN 5 THEN to_char(d, 'DD-MM-YY') WHEN 105 THEN to_char(d, 'DD-MM-YYYY') WHEN 10 THEN to_char(d, 'MM-DD-YY') WHEN 110 THEN to_char(d, 'MM-DD-YYYY')
  WHEN 11 THEN to_char(d, 'YY/MM/DD') WHEN 111 THEN to_char(d, 'YYYY/MM/DD') WHEN 12 THEN to_char(d, 'YYMMDD') WHEN 112 THEN to_char(d, 'YYYYMMDD')
  WHEN 8 THEN to_char(d, 'HH24:MI:SS') WHEN 108 THEN to_char(d, 'HH24:MI:SS') WHEN 20 THEN to_char(d, 'YYYY-MM-DD HH24:MI:SS')
  WHEN 120 THEN to_char(d, 'YYYY-MM-DD HH24:MI:SS') WHEN 21 THEN to_char(d, 'YYYY-MM-DD HH24:MI:SS.MS') WHEN 121 THEN to_char(d, 'YYYY-MM-DD HH24:MI:SS.MS')
  WHEN 23 THEN to_char(d, 'YYYY-MM-DD') WHEN 126 THEN to_char(d, 'YYYY-MM-DD"T"HH24:MI:SS.MS')
  ELSE to_char(d, 'Mon ') || lpad(extract(day FROM d)::text, 2) || to_char(d, ' YYYY ') || lpad(to_char(d, 'FMHH12'), 2) || to_char(d, ':MIAM') END$$;
CREATE FUNCTION tsql.fmt(n numeric, style int) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT $1::text';
CREATE FUNCTION tsql.fmt(n text, style int) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT $1';

-- Catalog functions.
CREATE FUNCTION tsql.db_name(id int DEFAULT NULL) RETURNS varchar LANGUAGE sql STABLE AS
  $$SELECT name FROM tsql.databases WHERE CASE WHEN id IS NULL THEN lower(name) = current_schema() ELSE dbid = id END$$;
CREATE FUNCTION tsql.db_id(n text DEFAULT NULL) RETURNS int LANGUAGE sql STABLE AS
  $$SELECT dbid FROM tsql.databases WHERE lower(name) = lower(coalesce(n, current_schema()))$$;
CREATE FUNCTION tsql.user_name(id int DEFAULT NULL) RETURNS varchar LANGUAGE sql STABLE AS $$SELECT 'dbo'::varchar$$;
CREATE FUNCTION tsql.suser_sname() RETURNS varchar LANGUAGE sql STABLE AS $$SELECT 'sa'::varchar$$;
CREATE FUNCTION tsql.object_id(n text, t text DEFAULT NULL) RETURNS int LANGUAGE plpgsql STABLE AS $$
DECLARE parts text[] := string_to_array(replace(replace(n, '[', ''), ']', ''), '.'); s text; b text; r int;
BEGIN
  b := lower(parts[array_length(parts, 1)]);
  s := CASE WHEN array_length(parts, 1) >= 3 AND parts[1] <> '' THEN lower(parts[1]) ELSE current_schema() END;
  IF b LIKE '#%' THEN RETURN (SELECT c.oid::int FROM pg_class c WHERE c.relname = b AND c.relnamespace = pg_my_temp_schema()); END IF;
  SELECT c.oid::int INTO r FROM pg_class c JOIN pg_namespace ns ON ns.oid = c.relnamespace WHERE ns.nspname = s AND c.relname = b AND c.relkind IN ('r', 'v', 'p');
  IF r IS NULL THEN EXECUTE format('SELECT id FROM %I._procs WHERE lname = $1', s) INTO r USING b; END IF;
  RETURN r;
EXCEPTION WHEN undefined_table OR invalid_schema_name THEN RETURN NULL;
END$$;
CREATE FUNCTION tsql.objectproperty(id int, p text) RETURNS int LANGUAGE sql STABLE AS $$SELECT CASE lower(p)
  WHEN 'isusertable' THEN (SELECT CASE WHEN relkind IN ('r', 'p') THEN 1 ELSE 0 END FROM pg_class WHERE oid = id::oid)
  WHEN 'istable' THEN (SELECT CASE WHEN relkind IN ('r', 'p') THEN 1 ELSE 0 END FROM pg_class WHERE oid = id::oid)
  WHEN 'isview' THEN (SELECT CASE WHEN relkind = 'v' THEN 1 ELSE 0 END FROM pg_class WHERE oid = id::oid)
  WHEN 'isprocedure' THEN CASE WHEN id >= 1000000000 THEN 1 ELSE 0 END ELSE 0 END$$;
CREATE FUNCTION tsql.col_length(t text, c text) RETURNS int LANGUAGE sql STABLE AS
  $$SELECT CASE WHEN a.atttypmod > 4 THEN a.atttypmod - 4 ELSE 4 END FROM pg_attribute a WHERE a.attrelid = tsql.object_id(t)::oid AND a.attname = lower(c) AND NOT a.attisdropped$$;

-- A SQL Server database: a schema, its stored procedures (T-SQL text) and system views.
CREATE FUNCTION tsql.make_db(dbname text) RETURNS void LANGUAGE plpgsql AS $f$
DECLARE s text := lower(dbname); ns oid;
BEGIN
  EXECUTE format('CREATE SCHEMA %I', s);
  ns := s::regnamespace;
  INSERT INTO tsql.databases (name, dbid) VALUES (dbname, (SELECT count(*) + 1 FROM tsql.databases));
  EXECUTE format($$CREATE TABLE %I._procs (id int GENERATED BY DEFAULT AS IDENTITY (START WITH 1000000000) PRIMARY KEY,
    name varchar(128), lname varchar(128) UNIQUE, body text, crdate timestamp DEFAULT localtimestamp(3))$$, s);
  EXECUTE format($$CREATE VIEW %I."sys$objects" AS
    SELECT coalesce(obj_description(c.oid, 'pg_class'), c.relname)::varchar(128) COLLATE tsql.ci AS name, c.oid::int AS object_id,
      (CASE c.relkind WHEN 'v' THEN 'V ' ELSE 'U ' END)::char(2) COLLATE tsql.ci AS type,
      (CASE c.relkind WHEN 'v' THEN 'VIEW' ELSE 'USER_TABLE' END)::varchar(60) AS type_desc, 1 AS schema_id, 0 AS parent_object_id,
      localtimestamp(3) AS create_date, localtimestamp(3) AS modify_date
    FROM pg_class c WHERE c.relnamespace = %s AND c.relkind IN ('r', 'v', 'p') AND c.relname NOT LIKE '\_%%' AND c.relname NOT LIKE 'sys$%%'
    UNION ALL SELECT name, id, 'P ', 'SQL_STORED_PROCEDURE', 1, 0, crdate, crdate FROM %I._procs$$, s, ns, s);
  EXECUTE format($$CREATE VIEW %I."sys$sysobjects" AS SELECT name, object_id AS id, type AS xtype, type, 1::smallint AS uid,
    parent_object_id AS parent_obj, create_date AS crdate FROM %I."sys$objects"$$, s, s);
  EXECUTE format($$CREATE VIEW %I."sys$tables" AS SELECT * FROM %I."sys$objects" WHERE type = 'U'$$, s, s);
  EXECUTE format($$CREATE VIEW %I."sys$views" AS SELECT * FROM %I."sys$objects" WHERE type = 'V'$$, s, s);
  EXECUTE format($$CREATE VIEW %I."sys$procedures" AS SELECT * FROM %I."sys$objects" WHERE type = 'P'$$, s, s);
  EXECUTE format($$CREATE VIEW %I."sys$columns" AS
    SELECT a.attrelid::int AS object_id, coalesce(split_part(col_description(a.attrelid, a.attnum), '|', 1), a.attname)::varchar(128) COLLATE tsql.ci AS name,
      a.attnum::int AS column_id, (CASE WHEN a.atttypmod > 4 THEN a.atttypmod - 4 ELSE a.attlen END)::smallint AS max_length,
      (NOT a.attnotnull) AS is_nullable, (a.attidentity <> '') AS is_identity
    FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid WHERE c.relnamespace = %s AND a.attnum > 0 AND NOT a.attisdropped$$, s, ns);
  EXECUTE format($$CREATE VIEW %I."sys$syscolumns" AS SELECT object_id AS id, name, column_id::smallint AS colid, max_length AS length,
    CASE WHEN is_nullable THEN 1 ELSE 0 END AS isnullable FROM %I."sys$columns"$$, s, s);
  EXECUTE format($$CREATE VIEW %I."sys$is_tables" AS SELECT %L::varchar(128) AS table_catalog, 'dbo'::varchar(128) AS table_schema,
    name AS table_name, (CASE type WHEN 'V ' THEN 'VIEW' ELSE 'BASE TABLE' END)::varchar(10) AS table_type FROM %I."sys$objects" WHERE type IN ('U', 'V')$$, s, dbname, s);
  EXECUTE format($$CREATE VIEW %I."sys$is_columns" AS SELECT %L::varchar(128) AS table_catalog, 'dbo'::varchar(128) AS table_schema,
    o.name AS table_name, c.name AS column_name, c.column_id AS ordinal_position,
    split_part(col_description(c.object_id, c.column_id::int), '|', 2)::varchar(128) AS data_type,
    (CASE WHEN c.is_nullable THEN 'YES' ELSE 'NO' END)::varchar(3) AS is_nullable
    FROM %I."sys$columns" c JOIN %I."sys$objects" o ON o.object_id = c.object_id$$, s, dbname, s, s);
  EXECUTE format($$CREATE VIEW %I."sys$is_routines" AS SELECT %L::varchar(128) AS routine_catalog, 'dbo'::varchar(128) AS routine_schema,
    name AS routine_name, 'PROCEDURE'::varchar(20) AS routine_type FROM %I._procs$$, s, dbname, s);
  EXECUTE format($$CREATE VIEW %I."sys$sysdatabases" AS SELECT name::varchar(128) COLLATE tsql.ci AS name, dbid::smallint AS dbid, crdate FROM tsql.databases$$, s);
  EXECUTE format($$CREATE VIEW %I."sys$databases" AS SELECT name::varchar(128) COLLATE tsql.ci AS name, dbid AS database_id, crdate AS create_date FROM tsql.databases$$, s);
END$f$;
SELECT tsql.make_db('master');
