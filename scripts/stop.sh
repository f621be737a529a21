#!/usr/bin/env bash
# Stops what scripts/start.sh started, by its pid files.
cd "$(dirname "$0")/.."
for f in nginx fastcgi mariadb; do
	if [ -f ".run/$f.pid" ]; then
		kill "$(cat ".run/$f.pid")" 2>/dev/null
		rm -f ".run/$f.pid"
	fi
done
exit 0
