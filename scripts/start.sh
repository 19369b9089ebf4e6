#!/usr/bin/env bash
# Starts PostgreSQL, the stand-ins for the outside servers (scripts/standins.sh) and the program at
# http://127.0.0.1:${PORT:-5000} (its database is named by that port).
set -euo pipefail
cd "$(dirname "$0")/.."
PORT="${PORT:-5000}"
bash scripts/deps.sh
bash scripts/pg.sh "$PORT"
bash scripts/standins.sh
cd src/PrileRex
exec dotnet run --urls "http://127.0.0.1:$PORT"
