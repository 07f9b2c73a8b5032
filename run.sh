#!/usr/bin/env bash
# NetFORUM Buddy on this machine.
#   bash run.sh test    installs what is missing, builds, starts the stand-ins, runs the tests
#   bash run.sh start   the program: the package in the SSMS stand-in, on the SQL Server stand-in
#                       (arguments after "start" go to the host: server database user password)
set -euo pipefail
cd "$(dirname "$0")"
mode=${1:-start}
shift || true
sql_port=${SQL_PORT:-14330}
page_port=${PAGE_PORT:-14380}
pids=()
trap 'for pid in "${pids[@]}"; do kill "$pid" 2>/dev/null || true; done' EXIT

missing=()
for package in mono-complete xvfb xauth xclip; do
  dpkg -s "$package" >/dev/null 2>&1 || missing+=("$package")
done
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}"
fi

dotnet build NetForumBuddy.slnx -nologo -v q

# start_standin NAME LOG COMMAND...: starts it in the background and waits for its "listening" line.
start_standin() {
  local name=$1 log=$2
  shift 2
  "$@" >"$log" 2>&1 &
  pids+=($!)
  for _ in $(seq 1 100); do
    grep -q listening "$log" && { echo "$name: $(grep listening "$log")"; return 0; }
    sleep 0.2
  done
  cat "$log"
  echo "$name did not start" >&2
  return 1
}

logs=$(mktemp -d)
releases=stubs/ReleasePage/releases
if [ "$mode" = test ]; then
  # The tests change the installers they are served, so they get a copy.
  releases=$logs/releases
  cp -r stubs/ReleasePage/releases "$releases"
  export NETFORUM_BUDDY_RELEASES_FOLDER=$releases
fi
start_standin "SQL Server stand-in" "$logs/sqlserver.log" dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll "$sql_port"
start_standin "Release page stand-in" "$logs/releasepage.log" dotnet stubs/ReleasePage/bin/Debug/net10.0/ReleasePage.dll "$page_port" "$releases"
export NETFORUM_BUDDY_RELEASES_URL=http://127.0.0.1:$page_port/releases/
export NETFORUM_BUDDY_SERVER=127.0.0.1,$sql_port

if [ "$mode" = test ]; then
  xvfb-run -a dotnet test tests/AutoHotKey.Tests --no-build -nologo
elif [ -n "${DISPLAY:-}" ]; then
  mono stubs/SsmsHost/bin/Debug/net48/SsmsHost.exe "${1:-$NETFORUM_BUDDY_SERVER}" "${@:2}"
else
  xvfb-run -a mono stubs/SsmsHost/bin/Debug/net48/SsmsHost.exe "${1:-$NETFORUM_BUDDY_SERVER}" "${@:2}"
fi
