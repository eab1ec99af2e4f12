#!/usr/bin/env bash
# Starts the API as a user reaches it: the SQL Server stand-in (stubs/SqlServerStub) with the
# schema, the SMTP stand-in (stubs/SmtpStub), fastcgi-mono-server4 serving the site folder and
# nginx on 127.0.0.1:${PORT:-8080}. scripts/stop.sh stops them. Build first (scripts/build.sh).
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
run="$root/.run"; site="$root/SocietyManagementApi/src/SocietyManagementApi"
port=${PORT:-8080}; sqlport=${SQL_PORT:-1433}; fcgiport=${FASTCGI_PORT:-9000}
mkdir -p "$run"
wait_for() { for _ in $(seq 1 150); do grep -q "$2" "$1" 2>/dev/null && return 0; sleep 0.2; done; echo "not started: $1" >&2; cat "$1" >&2; exit 1; }

dotnet "$root/stubs/SqlServerStub/bin/SqlServerStub.dll" "$sqlport" "$root/SocietyManagementEN/Schema/SocietyDb.sql" > "$run/sql.log" 2>&1 &
echo $! > "$run/sql.pid"
wait_for "$run/sql.log" listening

bash "$root/stubs/SmtpStub/start.sh" "$run/smtp"

fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fcgiport > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"

cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/nginx.error.log;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location / {
            fastcgi_pass 127.0.0.1:$fcgiport;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
nginx -c "$run/nginx.conf" -p "$run"
for _ in $(seq 1 150); do curl -s -o /dev/null "http://127.0.0.1:$port/Login" && break; sleep 0.2; done
echo "API on http://127.0.0.1:$port"
