#!/usr/bin/env bash
# The start: builds, starts the server stand-in on 127.0.0.1:$GAME_SERVER_PORT (default 5080), then the game,
# which reads typed commands from standard input. The server stops when the game ends.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build stubs/server/Server.csproj -nologo -v q >&2
dotnet build example/Example.csproj -nologo -v q >&2
port=${GAME_SERVER_PORT:-5080}
GAME_SERVER_PORT=$port dotnet stubs/server/bin/Debug/net10.0/Server.dll >/dev/null &
server=$!
trap 'kill $server' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.2; done
GAME_SERVER=${GAME_SERVER:-http://127.0.0.1:$port} dotnet example/bin/Debug/net10.0/Example.dll
