#!/usr/bin/env bash
# Starts the project's PostgreSQL 15 on 127.0.0.1:${PGPORT:-5544} as user postgres.
# A new cluster is made in .data/pg (git-ignored) and gets db/schema.sql in database "registration".
set -euo pipefail
cd "$(dirname "$0")/.."
PGBIN=/usr/lib/postgresql/15/bin
PGPORT=${PGPORT:-5544}
DATA=$PWD/.data/pg
as_pg() { runuser -u postgres -- "$@"; }
new=
if [ ! -f "$DATA/PG_VERSION" ]; then
  mkdir -p "$DATA"
  chown postgres "$PWD/.data" "$DATA"
  as_pg "$PGBIN/initdb" -D "$DATA" -U postgres -A trust -E UTF8 --locale=C.UTF-8 >/dev/null
  new=1
fi
if ! as_pg "$PGBIN/pg_ctl" -D "$DATA" status >/dev/null 2>&1; then
  as_pg "$PGBIN/pg_ctl" -D "$DATA" -l "$DATA/server.log" -w -o "-h 127.0.0.1 -p $PGPORT -k /tmp" start >/dev/null
fi
if [ -n "$new" ]; then
  psql -q -h 127.0.0.1 -p "$PGPORT" -U postgres -c "CREATE DATABASE registration"
  psql -q -h 127.0.0.1 -p "$PGPORT" -U postgres -d registration -v ON_ERROR_STOP=1 -f db/schema.sql >/dev/null
fi
echo "PostgreSQL on 127.0.0.1:$PGPORT"
