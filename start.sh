#!/usr/bin/env bash
# Builds the site and starts it on 127.0.0.1: PostgreSQL, the outside-service stand-in,
# fastcgi-mono-server4 and nginx. Running it again restarts the site's processes.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
SITE_PORT=8088 FCGI_PORT=9123 STUB_PORT=8089
RUN=$PWD/.data/run
mkdir -p "$RUN" src/log src/Upload/Temp src/Upload/file/Material src/Upload/img/{Logo,Banner,EWM,MyCode,Product}
dotnet build src/RegistrationSystem.csproj -nologo -v q
bash db/start-db.sh
for p in fastcgi stub; do
  [ -f "$RUN/$p.pid" ] && kill "$(cat "$RUN/$p.pid")" 2>/dev/null || true
done
[ -f "$RUN/nginx.pid" ] && nginx -p "$RUN" -c "$RUN/nginx.conf" -s stop 2>/dev/null || true
sleep 1
python3 stubs/OutsideServices/server.py "$STUB_PORT" "$RUN/sms.log" pay-api-key > "$RUN/stub.out" 2>&1 &
echo $! > "$RUN/stub.pid"
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:$FCGI_PORT > "$RUN/fastcgi.out" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
cat > "$RUN/nginx.conf" <<CONF
daemon on;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
  access_log $RUN/nginx-access.log;
  client_body_temp_path $RUN/body; fastcgi_temp_path $RUN/fastcgi; proxy_temp_path $RUN/proxy;
  uwsgi_temp_path $RUN/uwsgi; scgi_temp_path $RUN/scgi;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:$SITE_PORT;
    root $PWD/src;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
nginx -p "$RUN" -c "$RUN/nginx.conf"
for i in $(seq 60); do
  curl -sf -o /dev/null "http://127.0.0.1:$SITE_PORT/Admin/Login.aspx" && break
  sleep 1
done
echo "Site: http://127.0.0.1:$SITE_PORT/Admin/Login.aspx"
