#!/bin/sh
# Builds the library and its tests, then runs them on the 32-bit runtime (see mono32.sh).
set -e
cd "$(dirname "$0")"
dotnet build tests/Module1.Tests.csproj -c Release -nologo -v q
rc=0
rm -f tests/bin/results.xml
./mono32.sh "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/bin/Release/net48/Module1.Tests.dll -noshadow -parallel none -xml tests/bin/results.xml "$@" || rc=$?
passed=$(grep -o 'passed="[0-9]*"' tests/bin/results.xml | head -1 | tr -dc 0-9)
failed=$(grep -o 'failed="[0-9]*"' tests/bin/results.xml | head -1 | tr -dc 0-9)
echo "${passed:-0} passed, ${failed:-0} failed"
exit $rc
