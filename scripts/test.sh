#!/usr/bin/env bash
# Builds everything and runs the tests against a local PostgreSQL (started here).
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/pg.sh "${TEST_PORT:-5080}"
dotnet test tests/PrileRex.Tests "$@"
