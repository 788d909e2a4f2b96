#!/usr/bin/env bash
# Builds the launcher, starts the host and game-server stand-ins, puts the exe stand-ins beside
# Launcher176.exe and runs the launcher against them (under xvfb-run where there is no display).
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
port=18176
out="$root/src/bin/Debug/net48"
dotnet build "$root/src" -v q -nologo
bash "$root/stubs/exes.sh" "$out"
# The installed launcher's version: put 0 in $out/version.txt to be offered the self-update.
[ -f "$out/version.txt" ] || head -n 1 "$root/stubs/host/version_launcher.txt" > "$out/version.txt"
python3 "$root/stubs/host.py" "$port" "$out/tokens.txt" & host=$!
python3 "$root/stubs/gameserver.py" & game=$!
trap 'kill $host $game 2>/dev/null' EXIT
cd "$out"
[ -n "${DISPLAY:-}" ] || xvfb=(xvfb-run -a)
http_proxy="http://127.0.0.1:$port" "${xvfb[@]}" mono Launcher176.exe
