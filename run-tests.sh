#!/usr/bin/env bash
# Builds the whole solution and runs both test projects: the net10.0 tests with dotnet test, the
# net48 tests under Mono with xunit.runner.console. Ends on the line "N passed, N failed" (both runs
# added up) and exits non-zero when anything failed or did not build.
set -u
cd "$(dirname "$0")"
ROOT=$(pwd)
RESULTS="$ROOT/TestResults"
rm -rf "$RESULTS"; mkdir -p "$RESULTS"
export MONO_IOMAP=all
export PATH="$ROOT/stubs/bin:$PATH"

if ! dotnet build BuildingAutomation.sln -nologo -v q -clp:ErrorsOnly; then
    echo "0 passed, 1 failed"
    exit 1
fi

# Services the tests use, on 127.0.0.1.
for script in */start-db.sh; do
    [ -f "$script" ] && bash "$script"
done

dotnet test tests/Net10Tests/Net10Tests.csproj --no-build -nologo --logger "trx;LogFileName=net10.trx" --results-directory "$RESULTS"

NET48_DIR="$ROOT/tests/Net48Tests/bin/Debug/net48"
XUNIT_CONSOLE="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# The Mono registry (LocalMachine and CurrentUser) of the net48 tests lies in the results folder.
export MONO_REGISTRY_PATH="$RESULTS/registry"
mkdir -p "$RESULTS/home"
XVFB=""
if [ -z "${DISPLAY:-}" ] && command -v xvfb-run >/dev/null; then XVFB="xvfb-run -a"; fi
(cd "$NET48_DIR" && HOME="$RESULTS/home" $XVFB mono "$XUNIT_CONSOLE" Net48Tests.dll -noshadow -parallel none -xml "$RESULTS/net48.xml")

python3 - "$RESULTS" <<'PY'
import sys, os, glob, xml.etree.ElementTree as ET
results = sys.argv[1]
passed = failed = 0
trx = os.path.join(results, "net10.trx")
if os.path.exists(trx):
    c = ET.parse(trx).getroot().find(".//{*}Counters")
    passed += int(c.get("passed")); failed += int(c.get("failed")) + int(c.get("error", 0)) + int(c.get("timeout", 0)) + int(c.get("aborted", 0))
else:
    failed += 1
x = os.path.join(results, "net48.xml")
if os.path.exists(x):
    for a in ET.parse(x).getroot().iter("assembly"):
        passed += int(a.get("passed", 0)); failed += int(a.get("failed", 0)) + int(a.get("errors", 0))
else:
    failed += 1
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed else 0)
PY
