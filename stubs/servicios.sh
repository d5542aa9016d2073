#!/usr/bin/env bash
# Starts or stops what the stand-in database needs: a PostgreSQL server from Debian's packages
# (as its own user, on 127.0.0.1:55432) and the SQL Server stand-in (on 127.0.0.1:14330).
# Usage: stubs/servicios.sh start [extra T-SQL scripts to load] | stop
set -euo pipefail
raiz=$(cd "$(dirname "$0")/.." && pwd)
datos=${PRIVENEX_PGDATA:-/tmp/privenex-pg}
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
como() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

case "${1:-}" in
start)
  shift
  if [ ! -f "$datos/PG_VERSION" ]; then
    mkdir -p "$datos"; [ "$(id -u)" = 0 ] && chown postgres "$datos"
    como "$bin/initdb" -D "$datos" -A trust -U postgres >/dev/null
  fi
  como "$bin/pg_ctl" -D "$datos" status >/dev/null || como "$bin/pg_ctl" -D "$datos" -o "-p 55432 -k /tmp -c listen_addresses=127.0.0.1" -l "$datos/log" -w start >/dev/null
  como "$bin/psql" -h 127.0.0.1 -p 55432 -U postgres -tAc "SELECT 1 FROM pg_roles WHERE rolname='privenex'" | grep -q 1 ||
    como "$bin/psql" -h 127.0.0.1 -p 55432 -U postgres -q -c "CREATE ROLE privenex SUPERUSER LOGIN" -c "CREATE DATABASE privenex OWNER privenex"
  scripts=(); for s in "$@"; do scripts+=("$(cd "$(dirname "$s")" && pwd)/$(basename "$s")"); done
  nohup dotnet "$raiz/stubs/SqlServerStandIn/bin/Debug/SqlServerStandIn.dll" "$raiz/stubs/SqlServerStandIn/standin.json" "${scripts[@]}" > "$datos/standin.log" 2>&1 &
  echo $! > "$datos/standin.pid"
  for _ in $(seq 60); do grep -q listening "$datos/standin.log" && exit 0; kill -0 "$(cat "$datos/standin.pid")" 2>/dev/null || break; sleep 0.5; done
  cat "$datos/standin.log"; exit 1 ;;
stop)
  [ -f "$datos/standin.pid" ] && kill "$(cat "$datos/standin.pid")" 2>/dev/null || true
  como "$bin/pg_ctl" -D "$datos" -m fast stop >/dev/null 2>&1 || true ;;
*) echo "usage: $0 start [scripts...] | stop"; exit 2 ;;
esac
