#!/usr/bin/env bash
# Stand-in for Azure Blob Storage: runs Azurite's blob service on loopback with one container, and prints its connection string.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
port="${AZURITE_PORT:-10000}"
data="${AZURITE_DATA:-/tmp/dalberex-azurite}"
container="${AZURITE_CONTAINER:-dalberex}"
account=devstoreaccount1
key="Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw=="
if [ ! -x "$here/azurite/node_modules/.bin/azurite-blob" ]; then
    (cd "$here/azurite" && npm ci --no-audit --no-fund >&2)
fi
mkdir -p "$data"
"$here/azurite/node_modules/.bin/azurite-blob" --blobHost 127.0.0.1 --blobPort "$port" --location "$data" \
    --skipApiVersionCheck --disableTelemetry --silent >&2 &
pid=$!
trap 'kill "$pid" 2>/dev/null || true' EXIT INT TERM
for _ in $(seq 100); do
    node "$here/azurite/create-container.js" "$port" "$container" "$account" "$key" 2>/dev/null && break
    kill -0 "$pid" && sleep 0.2
done
echo "DefaultEndpointsProtocol=http;AccountName=$account;AccountKey=$key;BlobEndpoint=http://127.0.0.1:$port/$account;"
wait "$pid"
