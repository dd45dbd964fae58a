#!/usr/bin/env bash
# A stand-in for Microsoft SQL Server (stubs/SqlServer): starts PostgreSQL 15 and the stand-in (TDS on
# 127.0.0.1, login sa / ProPTO.sa1), and (re)sets the databases TWO and DYNAMICS to GP's sample company
# (gp_sample.sql) plus the project's 001_Syvetix/ProPTOScript.sql. The loaded state is kept as the
# PostgreSQL template database gp_tpl and rebuilt only when a script, the stand-in or the day changes,
# so a reset is a copy of it. Usage: bash stubs/SqlServer/start.sh [port]   (default 1433; another port
# gets a copy of its own)
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"; root="$(cd "$here/../.." && pwd)"
port="${1:-1433}"; password='ProPTO.sa1'
db=gp; [ "$port" = 1433 ] || db="gp_$port"    # each port its own copy of the databases
bin="$here/bin"; dll="$bin/Release/net10.0/SqlServerStandIn.dll"; log="$bin/standin-$port.log"; pidf="$bin/standin-$port.pid"
script="$root/001_Syvetix/ProPTOScript.sql"
mkdir -p "$bin"
exec 9>"$bin/start.lock"; flock 9    # one start/reset at a time; what this starts gets 9>&- so as not to keep the lock

# PostgreSQL 15 (Debian's), its cluster running, a login role for the stand-in.
if [ ! -x /usr/lib/postgresql/15/bin/postgres ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql-15 >/dev/null 9>&-
fi
pg_lsclusters -h | grep -q '^15 \+main ' || pg_createcluster 15 main >/dev/null 9>&-
pg_lsclusters -h | grep -q '^15 \+main .* online' || pg_ctlcluster 15 main start 9>&-
pgport=$(pg_lsclusters -h | awk '$1 == 15 && $2 == "main" { print $3 }')
psu() { $([ "$(id -u)" = 0 ] && echo runuser -u postgres -- || echo sudo -u postgres) env PGOPTIONS="-c client_min_messages=warning" \
  psql -p "$pgport" -XqAt -v ON_ERROR_STOP=1 "$@"; }
for i in $(seq 50); do psu -c 'SELECT 1' >/dev/null 2>&1 && break; sleep 0.2; done
psu -c "DO \$\$BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'propto') THEN CREATE ROLE propto LOGIN SUPERUSER PASSWORD 'propto'; END IF; END\$\$"
pgconn="Host=127.0.0.1;Port=$pgport;Username=propto;Password=propto;Database"

# The stand-in, built when its sources are newer than the build.
if [ ! -f "$dll" ] || [ -n "$(find "$here" -maxdepth 1 \( -name '*.cs' -o -name '*.csproj' \) -newer "$dll")" ]; then
  # no build servers left behind holding this script's output open
  MSBUILDDISABLENODEREUSE=1 DOTNET_CLI_USE_MSBUILD_SERVER=0 dotnet build "$here/SqlServer.csproj" -c Release -nologo -v q \
    -nodeReuse:false -p:UseSharedCompilation=false -o "$bin/Release/net10.0" >&2 9>&-
  touch "$dll"
fi

# The databases: a copy of the template, which is rebuilt (as gp_new, then renamed) when its inputs changed.
files=("$here/pg_init.sql" "$here/gp_sample.sql" "$dll"); [ -f "$script" ] && files+=("$script")
hash=$( { cat "${files[@]}"; date +%F; } | sha1sum | cut -c1-40)
if [ "$(psu -c "SELECT shobj_description(oid, 'pg_database') FROM pg_database WHERE datname = 'gp_tpl'")" != "$hash" ]; then
  psu -c "DROP DATABASE IF EXISTS gp_new WITH (FORCE)" -c "CREATE DATABASE gp_new OWNER propto"
  psu -d gp_new -f - -c "SELECT tsql.make_db('TWO'); SELECT tsql.make_db('DYNAMICS')" <"$here/pg_init.sql" >/dev/null
  dotnet "$dll" run --pg "$pgconn=gp_new" --db TWO "$here/gp_sample.sql"
  if [ -f "$script" ]; then dotnet "$dll" run --pg "$pgconn=gp_new" --db TWO "$script"; fi
  psu -c "DROP DATABASE IF EXISTS gp_tpl" -c "ALTER DATABASE gp_new RENAME TO gp_tpl" -c "COMMENT ON DATABASE gp_tpl IS '$hash'"
fi
psu -c "DROP DATABASE IF EXISTS $db WITH (FORCE)" -c "CREATE DATABASE $db TEMPLATE gp_tpl OWNER propto"

# The server: started (or restarted after a rebuild) in the background; wait until it answers.
answers() { (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; }
if [ -f "$pidf" ] && kill -0 "$(cat "$pidf")" 2>/dev/null && [ "$dll" -nt "$pidf" ]; then
  kill "$(cat "$pidf")"; while answers; do sleep 0.1; done
fi
if ! answers; then
  setsid nohup dotnet "$dll" serve --port "$port" --password "$password" --pg "$pgconn=$db" >"$log" 2>&1 </dev/null 9>&- &
  echo $! >"$pidf"
  for i in $(seq 300); do answers && break; sleep 0.1; done
  answers || { echo "SQL Server stand-in did not start; see $log" >&2; exit 1; }
fi
