#!/usr/bin/env bash
# Starts PostgreSQL 15 on 127.0.0.1:5432 with a cluster under .pg/ (trust authentication) and creates
# each database named on the command line (the app names its database by its port: see ControlBase.get_db_name).
set -euo pipefail
cd "$(dirname "$0")/.."
BIN=/usr/lib/postgresql/15/bin
if [ ! -x "$BIN/pg_ctl" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql-15 >/dev/null
fi
PGDATA="$PWD/.pg/data"
RUNAS=()
if [ "$(id -u)" = 0 ]; then id postgres >/dev/null 2>&1 || useradd -r postgres; RUNAS=(runuser -u postgres --); fi
mkdir -p .pg && [ "$(id -u)" = 0 ] && chown postgres .pg
if [ ! -f "$PGDATA/PG_VERSION" ]; then
  "${RUNAS[@]}" "$BIN/initdb" -D "$PGDATA" -U postgres --auth=trust -E UTF8 --locale=C.UTF-8 >/dev/null
fi
if ! "$BIN/pg_isready" -q -h 127.0.0.1 -p 5432 && ! "${RUNAS[@]}" "$BIN/pg_ctl" -D "$PGDATA" status >/dev/null 2>&1; then
  "${RUNAS[@]}" "$BIN/pg_ctl" -D "$PGDATA" -l "$PGDATA/server.log" -w \
    -o "-h 127.0.0.1 -p 5432 -k /tmp" start >/dev/null
fi
for db in "$@"; do
  if [ -z "$(psql -h 127.0.0.1 -U postgres -Atc "select 1 from pg_database where datname='$db'")" ]; then
    psql -h 127.0.0.1 -U postgres -qc "create database \"$db\"" >/dev/null
  fi
done
