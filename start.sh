#!/bin/bash
# Builds and starts the site with the stand-ins it needs, all on loopback ports, and prints the
# site's address: the SQL Server stand-in (stubs/SqlServer) with the database script, the map
# service stand-in (stubs/ArcWeb), the mail receiver (stubs/mail), fastcgi-mono-server4 and nginx.
# Settings: RUN_DIR (state, logs, pids; default ./run), WEB_PORT, FCGI_PORT, SQL_PORT, ARCWEB_PORT,
# SMTP_PORT, ESRI_PASSWORD, USE_ESRI (true/false). Ports other than Web.config's make a copy of the web root in RUN_DIR
# with its settings pointed at them. `start.sh stop` stops what RUN_DIR's pids name.
set -e
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN=${RUN_DIR:-$ROOT/run}
mkdir -p "$RUN"; RUN=$(cd "$RUN" && pwd)
stop() { [ -f "$RUN/pids" ] && for p in $(cat "$RUN/pids"); do kill $p 2>/dev/null || true; done; rm -f "$RUN/pids"; }
if [ "$1" = stop ]; then stop; exit 0; fi
stop
WEB_PORT=${WEB_PORT:-8080} FCGI_PORT=${FCGI_PORT:-9000} SQL_PORT=${SQL_PORT:-14330}
ARCWEB_PORT=${ARCWEB_PORT:-8081} SMTP_PORT=${SMTP_PORT:-2525}
export MONO_IOMAP=all
[ -n "$NO_BUILD" ] || for p in 001_Resin/Resin.csproj stubs/SqlServer/SqlServer.csproj; do
  dotnet build -v q -nologo "$ROOT/$p" >"$RUN/build.log" 2>&1 || { cat "$RUN/build.log"; exit 1; }
done
WEBROOT=$ROOT/001_Resin/src
if [ "$SQL_PORT$ARCWEB_PORT$SMTP_PORT" != "1433080812525" ] || [ -n "$ESRI_PASSWORD$USE_ESRI" ]; then
  rm -rf "$RUN/www"; cp -r "$WEBROOT" "$RUN/www"; WEBROOT=$RUN/www
  sed -i -e "s/127.0.0.1,14330/127.0.0.1,$SQL_PORT/g" -e "s/127.0.0.1:8081/127.0.0.1:$ARCWEB_PORT/g" \
    -e "s/port=\"2525\"/port=\"$SMTP_PORT\"/" "$WEBROOT/Web.config"
  [ -z "$ESRI_PASSWORD" ] || sed -i "s/key=\"password\" value=\"[^\"]*\"/key=\"password\" value=\"$ESRI_PASSWORD\"/" "$WEBROOT/Web.config"
  [ -z "$USE_ESRI" ] || sed -i "s/key=\"useEsri\" value=\"[^\"]*\"/key=\"useEsri\" value=\"$USE_ESRI\"/" "$WEBROOT/Web.config"
fi
mkdir -p "$RUN/db" "$RUN/mail" "$RUN/nginx"
wait_port() { for i in $(seq 1 150); do (echo >/dev/tcp/127.0.0.1/$1) 2>/dev/null && return 0; sleep 0.2; done; echo "port $1 did not open" >&2; return 1; }
dotnet "$ROOT/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" --port $SQL_PORT --data "$RUN/db" \
  --script "$ROOT/001_Resin/db/resin.sql" >"$RUN/sqlserver.log" 2>&1 &
echo $! >>"$RUN/pids"
/usr/bin/python3 "$ROOT/stubs/mail/receiver.py" $SMTP_PORT "$RUN/mail" >"$RUN/mail.log" 2>&1 &
echo $! >>"$RUN/pids"
if [ -f "$ROOT/stubs/ArcWeb/arcweb.py" ]; then
  /usr/bin/python3 "$ROOT/stubs/ArcWeb/arcweb.py" $ARCWEB_PORT >"$RUN/arcweb.log" 2>&1 &
  echo $! >>"$RUN/pids"; wait_port $ARCWEB_PORT
fi
wait_port $SQL_PORT; wait_port $SMTP_PORT
fastcgi-mono-server4 /applications=/:"$WEBROOT" /socket=tcp:127.0.0.1:$FCGI_PORT >"$RUN/fastcgi.log" 2>&1 &
echo $! >>"$RUN/pids"
cat >"$RUN/nginx/nginx.conf" <<CONF
daemon off;
user $(id -un);  # the worker keeps large bodies in RUN_DIR, wherever it lies
pid $RUN/nginx/nginx.pid;
error_log $RUN/nginx/error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $RUN/nginx; fastcgi_temp_path $RUN/nginx; proxy_temp_path $RUN/nginx;
  uwsgi_temp_path $RUN/nginx; scgi_temp_path $RUN/nginx;
  server {
    listen 127.0.0.1:$WEB_PORT;
    root $WEBROOT;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
    }
  }
}
CONF
nginx -c "$RUN/nginx/nginx.conf" >"$RUN/nginx.log" 2>&1 &
echo $! >>"$RUN/pids"
wait_port $WEB_PORT; wait_port $FCGI_PORT
echo "http://127.0.0.1:$WEB_PORT/"
