#!/usr/bin/env bash
# Installs Mono when it is missing, builds every part, the tests, the example and the stand-in of
# stubs/, then runs the tests under Mono. Ends non-zero when the build or a test fails.
set -euo pipefail
cd "$(dirname "$0")/.."
if ! command -v mono >/dev/null; then
  sudo=$([ "$(id -u)" = 0 ] || echo sudo)
  $sudo apt-get update -qq
  $sudo env DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel >/dev/null
fi
dotnet build Velnetro.sln -nologo -v q
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/Velnetro.Tests/bin/Debug/net48/Velnetro.Tests.dll -noshadow
