#!/usr/bin/env bash
# Starts the game on this machine: the game server stand-in on 127.0.0.1:80, then the example host
# reading commands from standard input. Usage: bash start.sh [PLAYER_DATA_FOLDER]
set -euo pipefail
cd "$(dirname "$0")"
grep -q "login.example" /etc/hosts || echo "127.0.0.1 login.example" >> /etc/hosts
dotnet build Game.slnx -nologo -v q > /dev/null
mkdir -p .data
rm -f .data/server.log
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --data .data/server > .data/server.log 2>&1 &
SERVER=$!
trap 'kill $SERVER 2> /dev/null || true' EXIT
for _ in $(seq 50); do grep -qs "game server on" .data/server.log && break; sleep 0.1; done
dotnet example/bin/Debug/net10.0/Example.dll "${1:-.data/player}"
