#!/bin/bash
# Stands in for the Oracle database: a throw-away MariaDB in Oracle mode on 127.0.0.1, holding
# src/Dorbedex/schema.sql and compat.sql in each database that App.config names (its port too).
set -e
cd "$(dirname "$0")/.."
config=src/Dorbedex/App.config
port=$(grep -o 'Port=[0-9]*' $config | head -1 | cut -d= -f2)
data=/tmp/dorbedex-oracle
sql="mariadb -h127.0.0.1 -P$port -uroot --default-character-set=utf8mb4"
mariadb-admin -h127.0.0.1 -P$port -uroot shutdown 2>/dev/null || true
rm -rf $data && mkdir -p $data
mariadb-install-db --no-defaults --datadir=$data --user=root >$data.log
mariadbd --no-defaults --datadir=$data --user=root --socket=$data/sock --bind-address=127.0.0.1 --port=$port \
  --character-set-server=utf8mb4 --sql-mode=ORACLE --skip-grant-tables >>$data.log 2>&1 &
until mariadb-admin -h127.0.0.1 -P$port -uroot ping >/dev/null 2>&1; do sleep 1; done
for db in $(grep -o 'Database=[A-Za-z0-9_]*' $config | cut -d= -f2); do
  $sql -e "create database $db"
  cat src/Dorbedex/schema.sql stubs/compat.sql | $sql --delimiter=/ $db
done
