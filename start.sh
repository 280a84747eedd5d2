#!/usr/bin/env bash
# Starts DradeNo against the sample farm: builds if needed, makes a working copy of stubs/farm
# (./farm, first start only), starts the SQL Server stand-in when nothing answers on the farm's
# port, makes the admin-share links, then runs DradeNo.exe with the given arguments
# (none = the window; it needs a display: `xvfb-run ./start.sh` where there is none).
set -euo pipefail
root="$(cd "$(dirname "$0")" && pwd)"
exe="$root/src/DradeNo/bin/Debug/net48/DradeNo.exe"
sqlserver="$root/stubs/SqlServer/bin/Debug/net48/SqlServer.exe"
[ -f "$exe" ] && [ -f "$sqlserver" ] || dotnet build "$root/DradeNo.sln" -nologo -v quiet >&2
export SP_FARM_HOME="${SP_FARM_HOME:-$root/farm}"
if [ ! -d "$SP_FARM_HOME" ]; then
  cp -r "$root/stubs/farm" "$SP_FARM_HOME"
  # ULS files are picked by their times: each log's time is the one in its name (SERVER-yyyyMMdd-HHmm.log).
  for log in "$SP_FARM_HOME"/Logs/*.log; do
    stamp=$(basename "$log" .log | grep -o '[0-9]\{8\}-[0-9]\{4\}$') || continue
    touch -d "${stamp:0:8} ${stamp:9:2}:${stamp:11:2}" "$log"
  done
fi
port=$(grep -o 'localhost,[0-9]*' "$SP_FARM_HOME/farm.xml" | head -n 1 | cut -d, -f2)
if ! (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
  nohup mono "$sqlserver" --port "$port" --data "$SP_FARM_HOME/sql" --init "$SP_FARM_HOME/sql-init" \
    >"$SP_FARM_HOME/sqlserver.log" 2>&1 &
  for _ in $(seq 50); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.2; done
fi
# Admin shares: \\SERVER\path is /SERVER/path under MONO_IOMAP=all; /SERVER -> / stands in for it.
for server in $(grep -o 'SPServer[^>]* Name="[^"]*"' "$SP_FARM_HOME/farm.xml" | sed 's/.*Name="\([^"]*\)"/\1/' | grep -v ,); do
  [ -e "/$server" ] || ln -s / "/$server"
done
export MONO_IOMAP=all
exec mono "$exe" "$@"
