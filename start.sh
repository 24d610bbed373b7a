#!/bin/bash
# Starts ElectionsPlayer on this machine with the sample election: MariaDB (database "elections"), the Flow stand-in
# (user operator/secret on 127.0.0.1:8090), Xvfb where there is no display, and the program under Mono with the
# sample settings (everything on 127.0.0.1) when it has no settings file yet.
set -e
cd "$(dirname "$0")"

bash db/start-mariadb.sh
if ! mariadb -e "USE elections" 2>/dev/null; then
	mariadb -e "CREATE DATABASE elections"
	cat db/schema.sql tests/data/election.sql | mariadb elections
fi

dotnet build ElectionsPlayer.sln -v q -nologo

if ! (exec 3<>/dev/tcp/127.0.0.1/8090) 2>/dev/null; then
	mono stubs/Flow/bin/Debug/net48/FlowServer.exe --port 8090 --user operator:secret \
		--db "Server=127.0.0.1;Database=elections;User ID=elections;Password=elections" > Flow.log 2>&1 &
	sleep 2
fi

if [ -z "$DISPLAY" ]; then
	Xvfb :98 -screen 0 1600x1000x24 >/dev/null 2>&1 &
	export DISPLAY=:98
fi

strSettingsDir=/usr/share/ElectionsPlayer/ElectionsPlayer
if [ ! -f $strSettingsDir/ElectionsPlayer.settings.xml ]; then
	mkdir -p $strSettingsDir
	cp tests/data/ElectionsPlayer.settings.xml $strSettingsDir/
fi

cd src/bin/Debug/net48
exec mono ElectionsPlayer.exe
