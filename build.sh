#!/usr/bin/env bash
# Installs what is missing from Debian, builds every project and runs the tests (under Xvfb when there is no display).
set -euo pipefail
cd "$(dirname "$0")"
packages="mono-devel libmono-system-windows-forms4.0-cil libgdiplus xvfb xauth libmono-sqlite4.0-cil python3-pyftpdlib libshp2 cups-daemon"
missing=""
for p in $packages; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
if [ -n "$missing" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $missing
fi
export MONO_IOMAP=all
dotnet build LorviRex.sln -nologo
if [ -z "${DISPLAY:-}" ]; then
  xvfb-run -a dotnet test tests/Tests.csproj --no-build -nologo
else
  dotnet test tests/Tests.csproj --no-build -nologo
fi
