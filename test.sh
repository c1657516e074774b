#!/usr/bin/env bash
# Builds every project and runs all tests under Mono, with Azurite serving Blob storage on
# 127.0.0.1:10000; closes with "N passed, N failed".
cd "$(dirname "$0")" || exit 1
[ "$(azurite-blob --version 2>/dev/null)" = 3.35.0 ] || npm install -g azurite@3.35.0 || exit 1
dotnet build BackEnd.slnx || exit 1

blobs=$(mktemp -d)
azurite-blob --blobHost 127.0.0.1 --blobPort 10000 --location "$blobs" --skipApiVersionCheck --silent --disableTelemetry &
azurite=$!
for _ in $(seq 100); do (echo > /dev/tcp/127.0.0.1/10000) 2>/dev/null && break; sleep 0.2; done

log=$(mktemp)
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  FluentAssertions.AssertMultiple/tests/bin/Debug/net48/AssertMultiple.Tests.dll \
  Sitecore.PackageManagementService/IntegrationTests/bin/Debug/net48/IntegrationTests.dll | tee "$log"
status=${PIPESTATUS[0]}
kill "$azurite"
wait "$azurite"
rm -rf "$blobs"

# Sums the runner's "Total: N, Errors: N, Failed: N, Skipped: N" lines, one per test assembly.
grep -E '^ +[^ ]+ +Total: ' "$log" | sed -E 's/.*Total: +([0-9]+), Errors: +([0-9]+), Failed: +([0-9]+), Skipped: +([0-9]+).*/\1 \2 \3 \4/' |
  awk '{ t += $1; f += $2 + $3; s += $4 } END { printf "%d passed, %d failed\n", t - f - s, f }'
rm -f "$log"
exit "$status"
