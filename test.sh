#!/usr/bin/env bash
# Builds the library, the program, the stand-ins in stubs/ and the tests, then runs the tests with
# Mono under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/Cuneiform.Tests -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
cd tests/Cuneiform.Tests/bin/Debug/net48
LANG=en_US.UTF-8 MONO_IOMAP=all xvfb-run -a mono "$runner" Cuneiform.Tests.dll -noshadow
