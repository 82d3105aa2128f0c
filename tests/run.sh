#!/bin/bash
# Builds everything and runs every test under Mono on a virtual X display; closes with "N passed, N failed".
cd "$(dirname "$0")/.."
dotnet build LightMonitor.sln -v quiet -nologo || exit 1
if [ -z "$DISPLAY" ]; then
    Xvfb :97 -screen 0 1280x800x24 -nolisten tcp >/dev/null 2>&1 &
    xvfb=$!
    trap 'kill $xvfb' EXIT
    for i in $(seq 50); do [ -e /tmp/.X11-unix/X97 ] && break; sleep 0.1; done
    export DISPLAY=:97
fi
log=$(mktemp)
shim=$(mktemp --suffix=.so)
gcc -shared -fPIC -o "$shim" tests/ptyshim.c -ldl || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
LD_PRELOAD="$shim" mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/LightMonitor.Tests/bin/Debug/net48/LightMonitor.Tests.dll -noshadow -parallel none "$@" | tee "$log"
rc=${PIPESTATUS[0]}
read total errors failed skipped < <(sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$log" | tail -1)
[ -n "$total" ] || { echo "0 passed, 1 failed"; exit 1; }
echo "$((total - errors - failed - skipped)) passed, $((errors + failed)) failed, $skipped skipped"
exit $rc
