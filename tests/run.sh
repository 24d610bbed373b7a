#!/bin/bash
# Builds the solution and runs every test. Starts MariaDB (with the test user) and Xvfb when they are not running.
set -e
cd "$(dirname "$0")/.."

if ! mariadb-admin ping >/dev/null 2>&1; then
	service mariadb start >/dev/null 2>&1 || (mysqld_safe >/dev/null 2>&1 &)
	for i in $(seq 1 30); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi
for strHost in localhost 127.0.0.1; do
	mariadb -e "CREATE USER IF NOT EXISTS 'elections'@'$strHost' IDENTIFIED BY 'elections'; GRANT ALL ON *.* TO 'elections'@'$strHost';"
done

if [ -z "$DISPLAY" ]; then
	Xvfb :97 -screen 0 1600x1000x24 >/dev/null 2>&1 &
	export DISPLAY=:97
fi

dotnet test ElectionsPlayer.sln "$@"
