#!/usr/bin/env bash
# Builds the program and starts it from its output folder with what it needs: the local FTP
# server, the licence-server stand-in (which refuses: the program then moves no file) and, when
# no display is set, Xvfb. Run as root.
set -e
cd "$(dirname "$0")/.."
dotnet build src/SolriVo.csproj -nologo -v q
bash scripts/ftp-server.sh
python3 stubs/licence_server.py &
trap "kill $! 2>/dev/null" EXIT
cd src/bin/Debug/net48
mkdir -p data/send data/receive
export MONO_IOMAP=all
if [ -n "$DISPLAY" ]; then mono SolriVo.exe; else xvfb-run -a mono SolriVo.exe; fi
