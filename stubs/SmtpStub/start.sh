#!/bin/sh
# Starts the SMTP stand-in (server.js) in the background, as root, for SqlConnLib.GenMail:
# a certificate for smtp.gmail.com made once in RUNDIR and trusted by Mono, that name
# pointed at 127.0.0.1 in /etc/hosts, the server on 127.0.0.1:PORT.
# Usage: sh start.sh RUNDIR [PORT]   (default port 25)
# Mails land in RUNDIR/mail/*.eml; log RUNDIR/smtp.log; process id RUNDIR/smtp.pid.
set -e
[ -n "$1" ] || { echo "usage: $0 RUNDIR [PORT]" >&2; exit 2; }
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$1/mail"
run=$(cd "$1" && pwd)
port=${2:-25}

[ -d "$here/node_modules" ] || (cd "$here" && npm ci --no-audit --no-fund)

# Self-signed, for the name GenMail uses; marked CA:TRUE (openssl's -x509 default, stated) so that
# chain building takes it as a root (Mono 6.8's BoringSSL took it without too).
if [ ! -f "$run/cert.pem" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=smtp.gmail.com \
    -addext subjectAltName=DNS:smtp.gmail.com -addext basicConstraints=critical,CA:TRUE \
    -keyout "$run/key.pem" -out "$run/cert.pem" 2>/dev/null
fi
# Mono's SslStream checks against Mono's own machine store (/usr/share/.mono/certs and
# new-certs), not /etc/ssl. cert-sync may drop from it whatever is not in the file it is
# given, so give it the system bundle plus this certificate. Twice: a new certificate with
# the same subject as an older one ends up missing from new-certs after the first pass.
cat /etc/ssl/certs/ca-certificates.crt "$run/cert.pem" > "$run/mono-bundle.pem"
cert-sync --quiet "$run/mono-bundle.pem" && cert-sync --quiet "$run/mono-bundle.pem"

grep -Eq '^127\.0\.0\.1[[:space:]].*\bsmtp\.gmail\.com\b' /etc/hosts || echo '127.0.0.1 smtp.gmail.com' >> /etc/hosts

# a stand-in already started from this RUNDIR is stopped first
[ -f "$run/smtp.pid" ] && kill "$(cat "$run/smtp.pid")" 2>/dev/null && sleep 0.5
node "$here/server.js" --port "$port" --dir "$run/mail" --cert "$run/cert.pem" --key "$run/key.pem" \
  < /dev/null > "$run/smtp.log" 2>&1 &
echo $! > "$run/smtp.pid"
for i in $(seq 50); do
  grep -q listening "$run/smtp.log" && { cat "$run/smtp.log"; exit 0; }
  kill -0 "$(cat "$run/smtp.pid")" 2>/dev/null || break
  sleep 0.2
done
cat "$run/smtp.log" >&2; echo "SMTP stand-in did not start" >&2; exit 1
