#!/bin/sh
# Stand-in helper for the Windows device and driver host of DriverDetchor: writes the registry keys it
# reads into Mono's file registry under $MONO_REGISTRY_PATH (a folder; the program runs with the same variable),
# for a manual try, for the tests and for the install scripts beside it. Keys are given as under HKLM.
#   plug <hardware id> <instance> [service]  a connected device Enum\<hardware id>\<instance> (with its Control
#                                             key), with the Service value of its installed driver if given
#   unplug-all                                no device connected (removes every Control key)
#   service <name> [state]                    a driver service Services\<name>; state 1 stopped, 4 running
#                                             (without state: created stopped if missing); its name as given
#                                             is kept in the file "name" there
#   value <key> <name> <text>                 a string value
set -e
: "${MONO_REGISTRY_PATH:?set MONO_REGISTRY_PATH to the registry folder}"
CCS='SYSTEM\CurrentControlSet'

# Mono keeps each key as a lower-cased folder, its values in values.xml there.
key() { printf '%s/LocalMachine/%s' "$MONO_REGISTRY_PATH" "$(printf '%s' "$1" | tr 'A-Z\\' 'a-z/')"; }

value() {
    dir=$(key "$1"); mkdir -p "$dir"; f="$dir/values.xml"
    if [ -f "$f" ]; then sed -i 's#</values>##' "$f"; else echo '<values>' > "$f"; fi
    printf '<value name="%s" type="string">%s</value>\n</values>\n' "$2" "$(printf '%s' "$3" | sed 's/&/\&amp;/g; s/</\&lt;/g')" >> "$f"
}

cmd=$1; shift
case $cmd in
    plug) mkdir -p "$(key "$CCS\\Enum\\$1\\$2\\Control")"; [ -z "$3" ] || value "$CCS\\Enum\\$1\\$2" Service "$3" ;;
    unplug-all) rm -rf "$(key "$CCS\\Enum")"/*/*/*/control ;;
    service) dir=$(key "$CCS\\Services\\$1"); mkdir -p "$dir"
        [ -z "$2" ] && [ -f "$dir/state" ] || echo "${2:-1}" > "$dir/state"
        [ -f "$dir/name" ] || printf '%s\n' "$1" > "$dir/name" ;;
    value) value "$@" ;;
    *) echo "usage: see the top of $0" >&2; exit 2 ;;
esac
