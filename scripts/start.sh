#!/usr/bin/env bash
# Builds the ad server and starts its own MariaDB, fastcgi-mono-server4 and nginx (Debian's packages).
# The site answers on http://127.0.0.1:8080/. scripts/stop.sh stops what this started.
set -euo pipefail
cd "$(dirname "$0")/.."
ROOT=$(pwd)
RUN=$ROOT/.run
WEB=$ROOT/src/AdMentorNET
DBPORT=3307
FCGIPORT=9123
PORT=8080

PKGS="mono-devel mono-fastcgi-server4 nginx-light mariadb-server odbc-mariadb unixodbc"
MISSING=""
for p in $PKGS; do dpkg -s "$p" >/dev/null 2>&1 || MISSING="$MISSING $p"; done
if [ -n "$MISSING" ]; then
	apt-get update -qq
	DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $MISSING >/dev/null
fi

dotnet build "$ROOT/AdMentorNET.csproj" -nologo -v quiet
mkdir -p "$RUN/nginx"

if [ ! -d "$RUN/db/mysql" ]; then
	mariadb-install-db --user=root --datadir="$RUN/db" --auth-root-authentication-method=normal >/dev/null 2>&1
	NEWDB=1
fi
mariadbd --user=root --datadir="$RUN/db" --socket="$RUN/db/sock" --port=$DBPORT --bind-address=127.0.0.1 \
	--pid-file="$RUN/mariadb.pid" >"$RUN/mariadb.log" 2>&1 &
for i in $(seq 60); do mariadb -S "$RUN/db/sock" -uroot -e "select 1" >/dev/null 2>&1 && break; sleep 1; done
if [ -n "${NEWDB:-}" ]; then
	mariadb -S "$RUN/db/sock" -uroot -e "CREATE DATABASE admentor; CREATE USER 'admentor'@'127.0.0.1' IDENTIFIED BY 'admentor'; GRANT ALL ON admentor.* TO 'admentor'@'127.0.0.1';"
	mariadb -S "$RUN/db/sock" -uroot admentor < "$WEB/db/schema.sql"
fi

fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:$FCGIPORT >"$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"

cat > "$RUN/nginx.conf" <<CONF
daemon off;
# Workers run as the user who runs this script, so the temp paths under .run/ are theirs wherever the checkout is.
user $(id -un) $(id -gn);
pid $RUN/nginx.pid;
error_log $RUN/nginx/error.log;
events {}
http {
	access_log off;
	client_body_temp_path $RUN/nginx/body;
	fastcgi_temp_path $RUN/nginx/fastcgi;
	server {
		listen 127.0.0.1:$PORT;
		# fastcgi-mono-server4 drops the port from SERVER_NAME, so the click links that
		# admentorserve.aspx builds point at port 80: the site answers there too.
		listen 127.0.0.1:80;
		root $WEB;
		index default.aspx;
		location / {
			fastcgi_pass 127.0.0.1:$FCGIPORT;
			include /etc/nginx/fastcgi_params;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_param PATH_INFO "";
		}
	}
}
CONF
nginx -c "$RUN/nginx.conf" >"$RUN/nginx/stdout.log" 2>&1 &

for i in $(seq 180); do
	if [ "$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:$PORT/default.aspx)" = "200" ]; then
		echo "The ad server is up on http://127.0.0.1:$PORT/"
		exit 0
	fi
	sleep 1
done
echo "The ad server did not answer on port $PORT" >&2
exit 1
