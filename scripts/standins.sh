#!/usr/bin/env bash
# Builds and starts the stand-ins for the outside servers (stubs/StandIns) in the background on http://127.0.0.1:5190,
# unless something already answers there. Log and pid: stubs/StandIns/data/.
set -euo pipefail
cd "$(dirname "$0")/../stubs/StandIns"
PORT=5190
up() { (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; }
if up; then exit 0; fi
mkdir -p data
dotnet build -nologo -v q -o data/bin >/dev/null
nohup dotnet data/bin/StandIns.dll --urls "http://127.0.0.1:$PORT" --contentRoot "$PWD" >data/standins.log 2>&1 &
echo $! >data/standins.pid
for _ in $(seq 1 100); do up && exit 0; sleep 0.2; done
echo "stand-ins did not start; see stubs/StandIns/data/standins.log" >&2; exit 1
