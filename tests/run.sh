#!/usr/bin/env bash
# Builds the whole solution, then runs every test assembly (tests/*.Tests) under Mono with the xunit console runner,
# with Xvfb for the Windows Forms code and the cloud stand-in (stubs/CloudStandIn) for the cloud clients.
# Prints one closing line: "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
dotnet build Program.sln -nologo -v q -clp:ErrorsOnly || { echo "0 passed, 1 failed"; exit 1; }
export MONO_IOMAP=all
pids=()
cleanup() { for p in "${pids[@]}"; do kill "$p" 2>/dev/null; done; }
trap cleanup EXIT
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :97 -nolisten tcp >/dev/null 2>&1 & pids+=($!)
  export DISPLAY=:97
  sleep 1
fi
if [ -f stubs/CloudStandIn/start.sh ]; then
  . stubs/CloudStandIn/start.sh || { echo "0 passed, 1 failed"; exit 1; }
  [ -n "${CLOUD_STANDIN_PID:-}" ] && pids+=("$CLOUD_STANDIN_PID")
fi
# The local protocol servers the 002 tests talk to (FTP, SSH, mail): each script starts one on a free port,
# exports its settings and adds its pids.
for s in tests/servers/*.sh; do
  [ -f "$s" ] || continue
  . "$s" || { echo "$s: server did not start"; echo "0 passed, 1 failed"; exit 1; }
done
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
passed=0; failed=0
for dll in tests/*.Tests/bin/Debug/net48/*.Tests.dll; do
  [ -f "$dll" ] || continue
  # One test class at a time: the engines' socket tests block threads, and in parallel Mono's thread pool
  # has been seen to stall. A run that still stalls is ended after 5 minutes and tried once more.
  out=$(timeout 300 mono "$runner" "$dll" -noappdomain -parallel none 2>&1)
  if [ $? -eq 124 ]; then echo "$dll: stalled, run again"; out=$(timeout 300 mono "$runner" "$dll" -noappdomain -parallel none 2>&1); fi
  echo "$out"
  sum=$(echo "$out" | grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" | tail -1)
  if [ -z "$sum" ]; then failed=$((failed + 1)); echo "no summary from $dll"; continue; fi
  t=$(echo "$sum" | sed -E 's/.*Total: ([0-9]+).*/\1/'); e=$(echo "$sum" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
  f=$(echo "$sum" | sed -E 's/.*Failed: ([0-9]+).*/\1/'); s=$(echo "$sum" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
  passed=$((passed + t - f - s)); failed=$((failed + f + e))
done
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$passed" -gt 0 ]
