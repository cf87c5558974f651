#!/usr/bin/env bash
# Starts the servers' stand-in, then the example; stops the stand-in when the example ends.
cd "$(dirname "$0")/.."
dotnet build stubs/Server/Server.csproj -v q -nologo >/dev/null && dotnet build example/Example.csproj -v q -nologo >/dev/null || exit 1
dotnet run --no-build --project stubs/Server >/dev/null &
server=$!
trap 'kill $server' EXIT
sleep 3
http_proxy=http://127.0.0.1:8765 dotnet run --no-build --project example
