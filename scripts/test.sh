#!/usr/bin/env bash
# Builds everything and runs the tests against a local PostgreSQL and the stand-ins (both started here).
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/deps.sh
bash scripts/pg.sh "${TEST_PORT:-5080}"
bash scripts/standins.sh
dotnet test tests/PrileRex.Tests "$@"
