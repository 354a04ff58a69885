#!/usr/bin/env bash
# Starts SelraVia at http://127.0.0.1:8080/ (fastcgi-mono-server4 + nginx, PostgreSQL).
# SELRAVIA_PORT (8080) and SELRAVIA_DB (selravia) let a second checkout run beside it (its Web.config names that database).
# ./run.sh           installs what is missing, prepares the database, builds and serves in the foreground (Ctrl-C stops).
# ./run.sh --detach  the same, but returns once the site answers; ./run.sh --stop stops it.
set -euo pipefail
cd "$(dirname "$0")"
top=$(pwd)
run="$top/.run"
port=${SELRAVIA_PORT:-8080}
db=${SELRAVIA_DB:-selravia}

stop() {
  for p in nginx fastcgi; do
    [ -f "$run/$p.pid" ] && kill "$(cat "$run/$p.pid")" 2>/dev/null || true
    rm -f "$run/$p.pid"
  done
}
if [ "${1:-}" = "--stop" ]; then stop; exit 0; fi

# Debian packages
need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v fastcgi-mono-server4 >/dev/null || need+=(mono-fastcgi-server4)
command -v nginx >/dev/null || need+=(nginx-light)
ls /usr/lib/postgresql/*/bin/pg_ctl >/dev/null 2>&1 || need+=(postgresql)
command -v curl >/dev/null || need+=(curl)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi

# PostgreSQL and the database (the program is stopped first: it holds connections)
stop
pg_ctlcluster "$(ls /etc/postgresql | head -n 1)" main start >/dev/null 2>&1 || true
until pg_isready -q -h 127.0.0.1; do sleep 1; done
# The database is made anew when it is missing or db/*.sql changed since it was loaded (its comment holds their checksum).
sum=$(cat db/*.sql | md5sum | cut -d' ' -f1)
if [ "$(su postgres -c "psql -tAc \"SELECT shobj_description(oid, 'pg_database') FROM pg_database WHERE datname = '$db'\"")" != "$sum" ]; then
  su postgres -c "psql -qc \"CREATE ROLE selravia LOGIN PASSWORD 'selravia'\"" 2>/dev/null || true
  su postgres -c "psql -qc 'DROP DATABASE IF EXISTS $db' -c 'CREATE DATABASE $db OWNER selravia' -c \"COMMENT ON DATABASE $db IS '$sum'\""
  for f in db/*.sql; do PGPASSWORD=selravia psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U selravia -d "$db" -f "$f" >/dev/null; done
fi

# Build and serve
dotnet build -nologo -v q src/SelraVia.csproj
mkdir -p "$run/tmp" src/App_Data/Mail src/App_Data/Uploads
fastcgi-mono-server4 /applications=/:"$top/src" /socket=tcp:127.0.0.1:$((port + 1000)) > "$run/fastcgi.log" 2>&1 < /dev/null &
echo $! > "$run/fastcgi.pid"
sed "s/8080/$port/; s/9001/$((port + 1000))/" nginx.conf > "$run/nginx.conf"
nginx -p "$run" -c "$run/nginx.conf" > "$run/nginx.out" 2>&1 < /dev/null &
echo $! > "$run/nginx.pid"
for i in $(seq 1 120); do
  curl -sf -o /dev/null -m 60 http://127.0.0.1:$port/Cuenta/IniciarSesion && break
  sleep 1
done
echo "SelraVia: http://127.0.0.1:$port/ (admin / Admin123*)"
if [ "${1:-}" = "--detach" ]; then exit 0; fi
trap stop EXIT INT TERM
wait
