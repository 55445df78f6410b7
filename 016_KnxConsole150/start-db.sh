#!/bin/sh
# Starts the PostgreSQL database of KnxConsole150 if none runs yet: a throw-away cluster in
# /tmp/knxconsole150-pg listening on 127.0.0.1:55432 (socket in /tmp), then creates the role and the
# database named by the DbConnectionString setting (App.config). Safe to call again.
set -e
PGBIN=${PGBIN:-/usr/lib/postgresql/15/bin}
DATA=${KNX_PGDATA:-/tmp/knxconsole150-pg}
PORT=55432
DBUSER=knxconsole150
DBPASS=knxconsole150
DBNAME=knxconsole150

# initdb and the server refuse to run as root: use the postgres user then.
as_pg() {
    if [ "$(id -u)" = 0 ]; then su postgres -s /bin/sh -c "$1"; else sh -c "$1"; fi
}

if ! "$PGBIN/pg_isready" -q -h 127.0.0.1 -p $PORT; then
    if [ ! -f "$DATA/PG_VERSION" ]; then
        mkdir -p "$DATA"
        [ "$(id -u)" = 0 ] && chown postgres "$DATA"
        as_pg "'$PGBIN/initdb' -D '$DATA' -U postgres --auth-local=trust --auth-host=scram-sha-256 >'$DATA.initdb.log' 2>&1"
    fi
    as_pg "'$PGBIN/pg_ctl' -D '$DATA' -l '$DATA/server.log' -w -o \"-p $PORT -k /tmp -c listen_addresses=127.0.0.1\" start >/dev/null"
fi

[ "$(as_pg "'$PGBIN/psql' -h /tmp -p $PORT -U postgres -d postgres -tAc \"SELECT 1 FROM pg_roles WHERE rolname='$DBUSER'\"")" = 1 ] ||
    as_pg "'$PGBIN/psql' -h /tmp -p $PORT -U postgres -d postgres -qc \"CREATE ROLE $DBUSER LOGIN CREATEDB PASSWORD '$DBPASS'\""
[ "$(as_pg "'$PGBIN/psql' -h /tmp -p $PORT -U postgres -d postgres -tAc \"SELECT 1 FROM pg_database WHERE datname='$DBNAME'\"")" = 1 ] ||
    as_pg "'$PGBIN/createdb' -h /tmp -p $PORT -U postgres -O $DBUSER $DBNAME"
echo "PostgreSQL ready on 127.0.0.1:$PORT (database $DBNAME, role $DBUSER)"
