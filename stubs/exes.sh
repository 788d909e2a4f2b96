#!/usr/bin/env bash
# Builds the stand-ins for the game client exe (the name src/Program.cs starts) and Updater.exe into DIR.
# Usage: exes.sh DIR
set -e
here=$(cd "$(dirname "$0")" && pwd)
client=$(grep -o '"[^"]*\.exe"' "$here/../src/Program.cs" | head -n 1 | tr -d '"')
mcs -nologo -out:"$1/$client" "$here/RecordArgs.cs"
mcs -nologo -out:"$1/Updater.exe" "$here/RecordArgs.cs"
