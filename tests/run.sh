#!/usr/bin/env bash
# Builds and runs the tests: starts the stand-ins (stubs/start.sh), builds tests/Crawler.Tests with
# the program, and runs them with xunit's console runner from the build folder under Mono, on a
# virtual display (xvfb-run) since the tests open the program's windows.
set -e
top=$(cd "$(dirname "$0")/.." && pwd)
"$top/stubs/start.sh"
dotnet build "$top/tests/Crawler.Tests" -nologo -v quiet
out="$top/tests/Crawler.Tests/bin/Debug/net48"
cd "$out"
MONO_IOMAP=all exec xvfb-run -a mono xunit.console.exe Crawler.Tests.dll -noshadow "$@"
