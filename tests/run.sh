#!/usr/bin/env bash
# The README's test command: MariaDB and moto_server stand in here for the club's MySQL database
# and S3 bucket. Starts what is not running, builds the program, runs the tests, stops what it started.
set -euo pipefail
cd "$(dirname "$0")/.."

moto_port=5055
started_db=
moto_pid=
stop() {
    [ -n "$moto_pid" ] && kill "$moto_pid" 2>/dev/null || true
    [ -n "$started_db" ] && service mariadb stop >/dev/null || true
}
trap stop EXIT

if ! mariadb-admin ping >/dev/null 2>&1; then
    service mariadb start >/dev/null
    started_db=1
fi
password=$(sed -n 's/.*const string password = "\(.*\)";/\1/p' src/MySQL.cs)
mariadb <<SQL
CREATE DATABASE IF NOT EXISTS \`club-website\`;
CREATE USER IF NOT EXISTS 'dbuser'@'localhost' IDENTIFIED BY '$password';
GRANT ALL PRIVILEGES ON \`club-website\`.* TO 'dbuser'@'localhost';
SQL
mariadb club-website < src/schema.sql

moto_server -H 127.0.0.1 -p "$moto_port" >/dev/null 2>&1 &
moto_pid=$!
for _ in $(seq 50); do
    curl -s -o /dev/null "http://127.0.0.1:$moto_port/" && break
    sleep 0.2
done
curl -sf -X PUT "http://127.0.0.1:$moto_port/club-online-images" >/dev/null

export MYSQL_SERVER=127.0.0.1
export AWS_ENDPOINT_URL_S3="http://127.0.0.1:$moto_port"

dotnet build src/WebAdmin.csproj
dotnet test tests/WebAdmin.Tests.csproj
