#!/bin/sh
# Starts the station launcher (AoStarter) under Mono with the stand-ins:
# - the station runtime stand-in reads its projects from $ESFC_STATION_PROJECTS
#   (default: station/station-projects.txt beside AoStarter.exe);
# - Mono's registry lives in $AOSTARTER_STATE (default /tmp/aostarter): LocalMachine in registry/,
#   CurrentUser under home/ (HOME is set there). Each start writes the machine settings the launcher reads
#   (data folder, program folder, paths of the companion programs) under the launcher's hidden-string keys,
#   pointing at the stand-in scripts in stubs/bin, which record their calls in $STUBS_LOG;
# - without a display the window opens under xvfb-run.
# Arguments are handed to the launcher (the autostart switch is its hidden-string key f2b8a2d6-0000-0000-0000-000000000000).
set -e
here=$(cd "$(dirname "$0")" && pwd)
root=$(dirname "$here")
out="$here/bin/Debug/net48"
bin="$root/stubs/bin"
state="${AOSTARTER_STATE:-/tmp/aostarter}"
[ -f "$out/AoStarter.exe" ] || dotnet build "$here/AoStarter.csproj" >&2

# Key of a hidden string, in the format of the stand-in stubs/AoStarterStrings/StringDecoder.cs.
key() { printf '%08x-0000-0000-0000-000000000000' $(( $1 + 4294967296 )); }
# value KEYDIR NAME VALUE ... : writes a registry key of Mono's registry with string values.
values() {
  dir=$1; shift
  mkdir -p "$dir"
  { echo "<values>"
    while [ $# -gt 1 ]; do printf '<value name="%s"\ntype="string">%s</value>\n' "$1" "$2"; shift 2; done
    echo "</values>"; } > "$dir/values.xml"
}
lm="$state/registry/LocalMachine"
values "$lm/$(key -222788956)" \
  "$(key -222788336)" "$state/data" \
  "$(key -222788250)" "$bin" \
  "$(key -222788228)" "$state/help"
for program in -222787607 -222787628 -222788577 -222780856 -222788440; do
  values "$lm/$(key -222788367)$(key $program)$(key -222788239)" "$(key -222788284)" "$bin/$(key $program)"
done
mkdir -p "$state/home/.mono/registry/CurrentUser/$(key -222789084)" "$state/data" "$state/help"

export MONO_REGISTRY_PATH="$state/registry"
export HOME="$state/home"
export PATH="$bin:$PATH"
export STUBS_LOG="${STUBS_LOG:-$state/stubs-calls.log}"
export ESFC_STATION_PROJECTS="${ESFC_STATION_PROJECTS:-$out/station/station-projects.txt}"
# The station runtime's process, which the launcher looks for before it activates: a copy of sleep under its name.
runtime="$state/$(key -222779941)"
cp "$(command -v sleep)" "$runtime"
"$runtime" infinity &
trap "kill $!" EXIT
cd "$out"
if [ -n "$DISPLAY" ]; then
  mono AoStarter.exe "$@"
else
  xvfb-run -a mono AoStarter.exe "$@"
fi
