#!/usr/bin/env bash
# Starts the site, runs the tests against it, stops it. Exits with the tests' code.
cd "$(dirname "$0")/.."
scripts/start.sh || { scripts/stop.sh; exit 1; }
dotnet test tests/AdMentorNET.Tests.csproj
RC=$?
scripts/stop.sh
exit $RC
