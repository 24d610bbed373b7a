#!/bin/bash
# Starts MariaDB when it is not running and gives it the user the program and the tests use (elections/elections).
if ! mariadb-admin ping >/dev/null 2>&1; then
	service mariadb start >/dev/null 2>&1 || (mysqld_safe >/dev/null 2>&1 &)
	for i in $(seq 1 30); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi
for strHost in localhost 127.0.0.1; do
	mariadb -e "CREATE USER IF NOT EXISTS 'elections'@'$strHost' IDENTIFIED BY 'elections'; GRANT ALL ON *.* TO 'elections'@'$strHost';"
done
