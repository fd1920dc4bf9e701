#!/usr/bin/env bash
# Starts the program as README.md describes: builds it when the sources changed, starts the
# stand-ins (stubs/start.sh), puts the sample site list into Files/T_Sites.txt beside Crawler.exe
# when there is none, then runs Crawler.exe with the arguments given (-A browses at once).
set -e
top=$(cd "$(dirname "$0")" && pwd)
out="$top/src/bin/Debug/net48"
dotnet build "$top/src/Crawler.csproj" -nologo -v quiet
"$top/stubs/start.sh"
mkdir -p "$out/Files"
[ -f "$out/Files/T_Sites.txt" ] || cp "$top/stubs/T_Sites.txt" "$out/Files/T_Sites.txt"
cd "$out"
MONO_IOMAP=all exec mono Crawler.exe "$@"
