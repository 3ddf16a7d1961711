#!/bin/bash
# Builds and starts the program as the README says: creates the folders that the shipped Plantis.ini
# names, starts the data-transfer server stand-in on 127.0.0.1:8081 (it serves /tmp/plantis/Server
# and receives into /tmp/plantis/Received), and runs Plantis.exe under Mono, on a virtual display
# when there is none.
set -e
cd "$(dirname "$0")"
dotnet build src -o out -v q -nologo
mkdir -p /tmp/plantis/Upload /tmp/plantis/Download /tmp/plantis/Server /tmp/plantis/Received
python3 stubs/server.py 8081 /tmp/plantis/Server /tmp/plantis/Received &
SERVER=$!
trap 'kill $SERVER' EXIT
cd out
export MONO_IOMAP=all
if [ -n "$DISPLAY" ]; then mono Plantis.exe; else xvfb-run -a mono Plantis.exe; fi
