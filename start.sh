#!/usr/bin/env bash
# The start: builds the game, starts the game server stand-in on 127.0.0.1:5080 and, once it listens, the host
# program, with http_proxy pointing the scripts' URLs at the stand-in. The player's commands come on standard input.
# Its arguments go to the server stand-in, such as --newest 1.0.7.
# Device settings: DEVICE_WIFI=no is off Wi-Fi; DEVICE_SERIAL is the serial, and empty is off an Android device.
set -e
cd "$(dirname "$0")"
dotnet build example -v q >&2
dotnet build stubs/LeagueServer -v q >&2
dotnet stubs/LeagueServer/bin/Debug/net10.0/LeagueServer.dll --urls http://127.0.0.1:5080 "$@" &
trap 'kill $!' EXIT
until (: </dev/tcp/127.0.0.1/5080) 2>/dev/null; do sleep .2; done
export DEVICE_SERIAL=${DEVICE_SERIAL-R58M1234}
[ -n "$DEVICE_SERIAL" ] || unset DEVICE_SERIAL
http_proxy=http://127.0.0.1:5080 dotnet example/bin/Debug/net10.0/Host.dll
