#!/usr/bin/env bash
# Builds SelraVia, starts it (./run.sh --detach), runs the HTTP tests against it, stops it.
set -uo pipefail
cd "$(dirname "$0")"
export SELRAVIA_URL=${SELRAVIA_URL:-http://127.0.0.1:${SELRAVIA_PORT:-8080}/}
./run.sh --detach || exit 1
dotnet test tests/SelraVia.Tests/SelraVia.Tests.csproj -nologo -v q --logger "console;verbosity=normal"
status=$?
./run.sh --stop
exit $status
