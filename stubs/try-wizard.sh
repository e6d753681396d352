#!/bin/sh
# Starts the stand-ins a try of the export wizard needs, runs the program, and stops them when it ends:
#   stubs/try-wizard.sh <folder> [language file]              the driver counts as present: the wizard opens at step 4,
#                                                              ready to export the stand-in phone's data into <folder>
#   stubs/try-wizard.sh --no-driver <folder> [language file]  no driver yet: the wizard opens at step 2; Next downloads
#                                                              the driver package (stubs/AndroidDriver) from a local server
#                                                              (python3) and installs it
# Run it from a built tree (dotnet build ExportAgent.sln) under a display (e.g. xvfb-run -a). The phone folder that the
# adb stand-in (stubs/AdbStub) serves, Mono's registry (stubs/windows-setup) and the temp files go under $TRY
# (default /tmp/export-try); the registry and temp files are made afresh each time.
set -e
root=$(cd "$(dirname "$0")/.." && pwd); bin=bin/Debug/net48
try=${TRY:-/tmp/export-try}
export MONO_IOMAP=all MONO_REGISTRY_PATH="$try/registry" TMPDIR="$try/tmp" PATH="$root/stubs/windows-setup:$PATH"
rm -rf "$MONO_REGISTRY_PATH" "$TMPDIR"; mkdir -p "$MONO_REGISTRY_PATH" "$TMPDIR"
pids=
trap 'kill $pids 2>/dev/null' EXIT; trap 'exit 1' INT TERM
phone='USB\Vid_0bb4&Pid_0c02&MI_01'
if [ "$1" = --no-driver ]; then
    shift
    prepare-registry.sh plug "$phone" TRY0001
    python3 -m http.server 8080 --bind 127.0.0.1 -d "$root/stubs/AndroidDriver/$bin/www" >"$try/http.log" 2>&1 & pids="$pids $!"
    export ANDROID_DRIVER_URL=http://127.0.0.1:8080/AndroidDriver.zip
else
    prepare-registry.sh service androidusb 4
    prepare-registry.sh plug "$phone" TRY0001 androidusb
fi
mono "$root/stubs/AdbStub/$bin/AdbStub.exe" "$try/phone" >"$try/adb.log" 2>&1 & pids="$pids $!"
sleep 2
mono "$root/ExportAgent/$bin/ExportAgent.exe" "$1|$2"
