#!/usr/bin/env bash
# Builds every part and runs the tests under Mono and Xvfb, with chrony (NTP) and stund (STUN)
# serving on loopback for the time of the run; both are stopped by their process ids.
set -eu
top=$(cd "$(dirname "$0")/.." && pwd)
cd "$top"
dotnet build OrbiterMultiplayer.slnx -nologo -v q -clp:ErrorsOnly

run=$(mktemp -d)
pids=()
trap 'for p in "${pids[@]}"; do kill "$p" 2>/dev/null || true; done; rm -rf "$run"' EXIT
cat > "$run/chrony.conf" <<CONF
local stratum 8
allow 127.0.0.1
bindaddress 127.0.0.1
cmdport 0
pidfile $run/chronyd.pid
driftfile $run/chrony.drift
CONF
chronyd -x -d -u root -f "$run/chrony.conf" > "$run/chronyd.log" 2>&1 & pids+=($!)
stund -h 127.0.0.1 -a 127.0.0.2 -p 3478 -o 3479 > "$run/stund.log" 2>&1 & pids+=($!)
sleep 1

export MONO_IOMAP=all
status=0
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  Tests/bin/Debug/net48/Tests.dll -noshadow -xml "$run/results.xml" "$@" || status=$?
if [ -f "$run/results.xml" ]; then
  total=$(grep -o 'total="[0-9]*"' "$run/results.xml" | head -1 | tr -dc 0-9)
  failed=$(grep -o 'failed="[0-9]*"' "$run/results.xml" | head -1 | tr -dc 0-9)
  echo "$((total - failed)) passed, $failed failed"
fi
exit $status
