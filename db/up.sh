#!/usr/bin/env bash
# Inicia (e cria, se preciso) um PostgreSQL local em 127.0.0.1:5433 e a base de dados packgest com db/schema.sql.
# O esquema só é carregado quando a base de dados é criada; para o recarregar apague a pasta de dados ($PACKGEST_PGDATA).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
bin=/usr/lib/postgresql/15/bin
data=${PACKGEST_PGDATA:-/tmp/packgest-pg}
if [ ! -s "$data/PG_VERSION" ]; then
  mkdir -p "$data" && chown postgres "$data"
  runuser -u postgres -- "$bin/initdb" -D "$data" -A trust -U postgres >/dev/null
fi
if ! runuser -u postgres -- "$bin/pg_ctl" -D "$data" status >/dev/null; then
  runuser -u postgres -- "$bin/pg_ctl" -D "$data" -l "$data/log" -w -o "-p 5433 -k $data -c listen_addresses=127.0.0.1" start >/dev/null
fi
psql="psql -h 127.0.0.1 -p 5433 -U postgres -v ON_ERROR_STOP=1 -q"
if [ -z "$($psql -tAc "SELECT 1 FROM pg_database WHERE datname = 'packgest'")" ]; then
  $psql -c "CREATE DATABASE packgest"
  $psql -d packgest -f "$here/schema.sql"
fi
