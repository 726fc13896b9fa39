#!/usr/bin/env bash
# Sets up the Firebird 3 database of the POS apps (ComandaApp and Consumer) on Debian.
# Idempotent; run as root:
#     database/setup.sh [--recreate]
# It installs firebird3.0-server/-utils when missing, starts the server when it does not answer,
# creates the database from database/schema.sql when the file does not exist yet, and writes the
# connection string for the apps to an env file readable by root only.
#
# Environment:
#   COMANDA_DB           database file   (default /var/lib/firebird/3.0/data/comanda.fdb)
#   COMANDA_DB_RECREATE  1 = drop and create the database again (same as --recreate)
#   COMANDA_ENV_FILE     env file to write (default /etc/comanda/firebird.env); load it with
#                        set -a; . /etc/comanda/firebird.env; set +a
#                        It sets ConnectionStrings__FirebirdConnection (ASP.NET Core override of
#                        the "FirebirdConnection" connection string) and COMANDA_DB.
set -euo pipefail

HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
SCHEMA="$HERE/schema.sql"
DB="${COMANDA_DB:-/var/lib/firebird/3.0/data/comanda.fdb}"
RECREATE="${COMANDA_DB_RECREATE:-0}"
ENV_FILE="${COMANDA_ENV_FILE:-/etc/comanda/firebird.env}"
PASSWORD_FILE=/etc/firebird/3.0/SYSDBA.password
FB_LOG=/var/log/firebird/firebird3.0.log

for arg in "$@"; do
    case "$arg" in
        --recreate) RECREATE=1 ;;
        -h|--help) sed -n '2,14p' "$0"; exit 0 ;;
        *) echo "setup.sh: unknown option '$arg'" >&2; exit 2 ;;
    esac
done

say() { echo "setup.sh: $*"; }
die() { echo "setup.sh: $*" >&2; exit 1; }

[ "$(id -u)" -eq 0 ] || die "run as root"
case "$DB" in /*) ;; *) die "COMANDA_DB must be an absolute path" ;; esac

# 1. Packages.
missing=()
for pkg in firebird3.0-server firebird3.0-utils; do
    dpkg-query -W -f='${Status}' "$pkg" 2>/dev/null | grep -q 'install ok installed' || missing+=("$pkg")
done
if [ "${#missing[@]}" -gt 0 ]; then
    say "installing ${missing[*]}"
    export DEBIAN_FRONTEND=noninteractive
    apt-get update
    apt-get install -y "${missing[@]}"
fi

# 2. SYSDBA credentials Debian made. The file defines ISC_USER and ISC_PASSWORD; the Firebird
# tools read them from the environment, so the password never shows on a command line. They are
# exported to this script's own children only, and never to the server.
[ -r "$PASSWORD_FILE" ] || die "$PASSWORD_FILE not found"
# shellcheck disable=SC1090
. "$PASSWORD_FILE"
[ -n "${ISC_PASSWORD:-}" ] || die "$PASSWORD_FILE defines no ISC_PASSWORD"
ISC_USER="${ISC_USER:-SYSDBA}"
export ISC_USER ISC_PASSWORD

# 3. Server.
answers() { fbsvcmgr localhost:service_mgr -info_server_version >/dev/null 2>&1; }

if ! answers; then
    if ! pgrep -x fbguard >/dev/null && ! pgrep -x firebird >/dev/null; then
        say "starting the Firebird server"
        # As in Debian's unit (User=firebird, RuntimeDirectory=firebird3.0). Lock and log files
        # left by a server that once ran as root would keep the firebird user out.
        install -d -o firebird -g firebird -m 0770 /run/firebird3.0
        chown -R firebird:firebird /run/firebird3.0
        [ -d /tmp/firebird ] && chown -R firebird:firebird /tmp/firebird
        [ -d /var/log/firebird ] || install -d -o firebird -g firebird -m 0770 /var/log/firebird
        [ -e "$FB_LOG" ] && chown firebird:firebird "$FB_LOG"
        (cd / && env -u ISC_USER -u ISC_PASSWORD runuser -u firebird -- /usr/sbin/fbguard -daemon -forever)
    else
        say "Firebird server process found, waiting for it to answer"
    fi
    for _ in $(seq 1 60); do
        answers && break
        sleep 1
    done
    answers || die "the Firebird server does not answer on localhost (see $FB_LOG)"
fi
say "Firebird server answers on localhost"

# 4. Database.
isql() { isql-fb -q -b "$@"; }

if [ "$RECREATE" = 1 ] && [ -e "$DB" ]; then
    say "dropping $DB"
    echo "DROP DATABASE;" | isql "localhost:$DB" || die "could not drop $DB (still in use?)"
fi

if [ ! -e "$DB" ]; then
    [ -r "$SCHEMA" ] || die "$SCHEMA not found"
    dir="$(dirname "$DB")"
    [ -d "$dir" ] || install -d -o firebird -g firebird -m 0770 "$dir"
    say "creating $DB"
    echo "CREATE DATABASE 'localhost:${DB//\'/\'\'}' PAGE_SIZE 16384 DEFAULT CHARACTER SET UTF8;" | isql \
        || die "could not create $DB"
    # A server running as root leaves the file to root; the firebird user must own it.
    chown firebird:firebird "$DB"
    chmod 0660 "$DB"
    if ! isql -i "$SCHEMA" "localhost:$DB"; then
        echo "DROP DATABASE;" | isql "localhost:$DB" || true
        die "schema.sql failed; the database was removed"
    fi
    say "schema loaded"
else
    say "$DB exists, left as it is (use --recreate to build it again)"
    owner="$(stat -c %U "$DB")"
    [ "$owner" = firebird ] || { chown firebird:firebird "$DB"; say "owner of $DB set to firebird (was $owner)"; }
fi

echo "SELECT 1 FROM RDB\$DATABASE;" | isql "localhost:$DB" >/dev/null || die "cannot connect to localhost:$DB"

# 5. Connection string for the apps (contains the password: root-only file, never printed).
conn="DataSource=localhost;Port=3050;Database=$DB;User=$ISC_USER;Password=$ISC_PASSWORD;Charset=UTF8;Dialect=3"
quote() { printf "'%s'" "${1//\'/\'\\\'\'}"; }
[ -d "$(dirname "$ENV_FILE")" ] || install -d -m 0755 "$(dirname "$ENV_FILE")"
(
    umask 077
    {
        echo "# Written by database/setup.sh. Contains the database password: keep it 0600."
        echo "COMANDA_DB=$(quote "$DB")"
        echo "ConnectionStrings__FirebirdConnection=$(quote "$conn")"
    } > "$ENV_FILE.tmp"
)
mv -f "$ENV_FILE.tmp" "$ENV_FILE"
say "database ready: localhost:$DB"
say "connection string (DataSource=localhost;Port=3050;Database=$DB;User=$ISC_USER;Password=...;Charset=UTF8;Dialect=3) written to $ENV_FILE"
