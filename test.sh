#!/usr/bin/env bash
# Builds the solution and runs the tests: the hub's under Mono, MiviLor's on .NET; prints "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"

dotnet build Backend.sln -c Release -nologo -v quiet

packages="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')"
export MONO_EVENTLOG_TYPE="local:$PWD/tests/eventlog"
mkdir -p tests/eventlog

status=0
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/Backend.Tests/bin/Release/net48/Backend.Tests.dll -noshadow | tee tests/results.txt || status=$?
dotnet test tests/MiviLor.Tests -c Release --no-build -nologo | tee -a tests/results.txt || status=$?

number() { grep -oE "$1:? +[0-9]+" tests/results.txt | awk '{ sum += $NF } END { print sum + 0 }'; }
total="$(number Total)"
failed="$(( $(number Failed) + $(number Errors) ))"
skipped="$(number Skipped)"
echo "$((total - failed - skipped)) passed, $failed failed"
exit "$status"
