#!/usr/bin/env bash
# Builds the web app and serves this folder with xsp4 on loopback (or, where this machine's xsp4 cannot
# start, with its stand-in stubs/Xsp4Host). The database connection comes
# from this machine's /etc/comanda/firebird.env, or the env file that database/setup.sh wrote to
# COMANDA_ENV_FILE (ConnectionStrings__FirebirdConnection), which
# ConfiguracaoConexao uses in place of fbconfig.json; no password is written to any file here.
# Usage: bash 019_CALVONOConsumerMobile/run.sh [port]   (default 8089)
set -euo pipefail
cd "$(dirname "$0")"
porta="${1:-8089}"

dotnet build CALVONO.Consumer.Mobile.csproj

set -a
. "${COMANDA_ENV_FILE:-/etc/comanda/firebird.env}"
set +a

if xsp4 --version >/dev/null 2>&1; then
  exec xsp4 --port "$porta" --address 127.0.0.1 --nonstop
fi
dotnet build ../stubs/Xsp4Host/Xsp4Host.csproj
exec mono ../stubs/Xsp4Host/bin/Debug/net48/Xsp4Host.exe --root . --port "$porta" --address 127.0.0.1
