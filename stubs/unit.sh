#!/usr/bin/env bash
# Attaches the stand-in for the unit's USB serial bridge and DSP (stubs/DspUnit.cs) and runs the
# command given: socat makes a pty pair, the stand-in serves one end, and the other end is
# bind-mounted over /dev/ttyS0 (this machine's console, which nothing may open) in a private mount
# namespace, with stubs/ptyioctl.c preloaded. With --none, /dev/null stands there: no unit attached.
# The stand-in's lines go to the screen and to the file UNIT_LOG (exported to the command).
# MIMEVO_FLASH (the micro's flash file, see stubs/DfuDevice.cs), UNIT_IGNORE and UNIT_FLIP pass through.
# Usage: stubs/unit.sh [--none] command [args...]
set -e
stubs=$(cd "$(dirname "$0")" && pwd)
work=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$work"' EXIT
gcc -shared -fPIC -o "$work/ptyioctl.so" "$stubs/ptyioctl.c" -ldl
port=/dev/null
if [ "$1" = --none ]; then
    shift
else
    mcs -nologo -out:"$work/DspUnit.exe" "$stubs/DspUnit.cs"
    socat pty,raw,echo=0,link="$work/unit" pty,raw,echo=0,link="$work/port" &
    timeout 10 sh -c "until [ -e '$work/unit' ] && [ -e '$work/port' ]; do sleep 0.1; done"
    exec 3<>"$work/port"  # held open, so that socat goes on when the program closes its port
    export UNIT_LOG=${UNIT_LOG:-$work/unit.log}
    mono "$work/DspUnit.exe" "$work/unit" "$work/ready" > >(tee -a "$UNIT_LOG") &
    timeout 10 sh -c "until [ -e '$work/ready' ]; do sleep 0.1; done"
    port=$work/port
fi
set +e  # from here the command's exit code is the script's
unshare -m sh -c 'mount --bind "$1" /dev/ttyS0 && export LD_PRELOAD="$2" && shift 2 && exec "$@"' unit "$port" "$work/ptyioctl.so" "$@"
