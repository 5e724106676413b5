#!/usr/bin/env bash
# Installs PostgreSQL from Debian's packages where it is missing, starts it, and creates the role
# and a fresh database from db/schema.sql (the connection that src/appsettings.json names).
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v pg_ctlcluster >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi

service postgresql start
until pg_isready -h 127.0.0.1 -q; do sleep 1; done

as_postgres() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -q "$@"; }
as_postgres -c "DROP DATABASE IF EXISTS frigg WITH (FORCE);"
as_postgres -c "DROP ROLE IF EXISTS frigg;"
as_postgres -c "CREATE ROLE frigg LOGIN PASSWORD 'frigg';"
as_postgres -c "CREATE DATABASE frigg OWNER frigg;"
PGPASSWORD=frigg psql -v ON_ERROR_STOP=1 -q -h 127.0.0.1 -U frigg -d frigg -f schema.sql
