#!/usr/bin/env bash
# Starts the app on the stand-in device (stubs/Device) with the stand-in activation and download
# server (stubs/ActivationServer) on a free local port. Usage: stubs/start.sh [LINK]
# HOME is the device's storage: a fresh folder unless DEVICE_HOME names one.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build stubs/Device/Device.csproj -nologo -v q >&2
dotnet build stubs/ActivationServer/ActivationServer.csproj -nologo -v q >&2
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
mono stubs/ActivationServer/bin/Debug/net48/ActivationServer.exe "$port" >/dev/null &
server=$!
trap 'kill $server' EXIT
export TALMERIA_ACTIVATION_URL="http://127.0.0.1:$port"
export TALMERIA_DOWNLOADS_URL="http://127.0.0.1:$port/"
export HOME="${DEVICE_HOME:-$(mktemp -d)}"
unset XDG_CONFIG_HOME XDG_DATA_HOME
sleep 1
mono stubs/Device/bin/Debug/net48/Device.exe "$@"
