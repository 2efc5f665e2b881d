#!/usr/bin/env bash
# Builds the site, creates its database when it is missing and serves it on 127.0.0.1 through
# fastcgi-mono-server4 behind nginx until Ctrl-C.
# Settings: SITE (the site's folder, src/ by default), PORT (8080), FASTCGI_PORT (9000).
set -e
cd "$(dirname "$0")"
SITE=$(realpath "${SITE:-src}")
PORT=${PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}

dotnet build src/MyNewsList.csproj -nologo -v quiet
[ -f "$SITE/App_Data/news.db" ] || sqlite3 "$SITE/App_Data/news.db" < src/App_Data/news.sql

run=$(mktemp -d)
sed -e "s|SITE_ROOT|$SITE|; s|FASTCGI_PORT|$FASTCGI_PORT|; s|PORT|$PORT|" nginx.conf > "$run/nginx.conf"
fastcgi-mono-server4 --applications=/:"$SITE" --socket=tcp:127.0.0.1:"$FASTCGI_PORT" &
fastcgi=$!
nginx -p "$run" -c "$run/nginx.conf" &
web=$!
trap 'kill $web $fastcgi 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
echo "Serving http://127.0.0.1:$PORT/NewsList.aspx (Ctrl-C stops)"
wait -n
