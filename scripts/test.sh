#!/usr/bin/env bash
# Builds and runs the tests with what they need: the local FTP server, and Xvfb when no display
# is set. Run as root.
set -e
cd "$(dirname "$0")/.."
bash scripts/ftp-server.sh
export MONO_IOMAP=all
if [ -n "$DISPLAY" ]; then dotnet test tests/SolriVo.Tests.csproj; else xvfb-run -a dotnet test tests/SolriVo.Tests.csproj; fi
