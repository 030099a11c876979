#!/usr/bin/env bash
# Builds the solution and runs the tests under Mono; prints "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"

dotnet build Backend.sln -c Release -nologo -v quiet

packages="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')"
export MONO_EVENTLOG_TYPE="local:$PWD/tests/eventlog"
mkdir -p tests/eventlog

status=0
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/Backend.Tests/bin/Release/net48/Backend.Tests.dll -noshadow | tee tests/results.txt || status=$?

summary="$(grep -E 'Total: [0-9]+' tests/results.txt | tail -1)"
total="$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")"
errors="$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")"
failed="$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")"
skipped="$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")"
echo "$((total - failed - errors - skipped)) passed, $((failed + errors)) failed"
exit "$status"
