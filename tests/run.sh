#!/bin/bash
# Builds the solution and runs every test. Starts MariaDB (with the test user) and Xvfb when they are not running.
set -e
cd "$(dirname "$0")/.."

bash db/start-mariadb.sh

if [ -z "$DISPLAY" ]; then
	Xvfb :97 -screen 0 1600x1000x24 >/dev/null 2>&1 &
	export DISPLAY=:97
fi

dotnet test ElectionsPlayer.sln "$@"
