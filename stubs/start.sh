#!/usr/bin/env bash
# Stand-in for the phone and its servers: starts Azurite and the backend stand-in on loopback, then the host.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
port="${BACKEND_PORT:-5080}"
data="${1:-$here/Backend/example-data.json}"
log="${BACKEND_LOG:-/tmp/dalberex-backend.log}"
azurite_out="$(mktemp)"
pids=()
trap 'for pid in "${pids[@]}"; do kill "$pid" 2>/dev/null || true; done; rm -f "$azurite_out"' EXIT INT TERM

"$here/run-azurite.sh" > "$azurite_out" &
pids+=($!)
until [ -s "$azurite_out" ]; do
    kill -0 "${pids[0]}"
    sleep 0.2
done
echo "Azurite: $(head -1 "$azurite_out")" >&2

dotnet build "$here/Backend/Dalberex.Backend.csproj" -nologo -v q >&2
backend="$(dotnet msbuild "$here/Backend/Dalberex.Backend.csproj" -nologo -getProperty:TargetPath)"
rm -f "$log"
dotnet "$backend" --urls "http://127.0.0.1:$port" --data "$data" > "$log" &
pids+=($!)
until grep -q "^Listening on" "$log" 2>/dev/null; do
    kill -0 "${pids[1]}"
    sleep 0.2
done
echo "Backend stand-in: http://127.0.0.1:$port, data $data, requests logged to $log" >&2

dotnet build "$here/Host/Dalberex.Host.csproj" -nologo -v q >&2
DALBEREX_SERVER="127.0.0.1:$port" dotnet run --no-build --project "$here/Host"
