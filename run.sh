#!/usr/bin/env bash
# ./run.sh       builds and starts the game in this terminal
# ./run.sh test  builds and runs every test
set -e
cd "$(dirname "$0")"
root=$(pwd)

# PSM mounts the game's content at /Application and its writable folder at /Documents
map() {
	if [ -e "$2" ] && [ ! -L "$2" ]; then echo "$2 exists and is not a link: move it away first" >&2; exit 1; fi
	ln -sfn "$1" "$2"
}
map "$root/Application" /Application

if [ "$1" = test ]; then
	# the tests keep their hi-scores away from the player's
	documents=$(mktemp -d)
	map "$documents" /Documents
	dotnet test tests/Runner.Tests.csproj
else
	mkdir -p "$root/Documents"
	map "$root/Documents" /Documents
	dotnet build -v q -nologo src/Runner.csproj >&2
	exec dotnet src/bin/Debug/net10.0/Runner.dll
fi
