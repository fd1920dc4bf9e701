#!/usr/bin/env bash
# Starts the stand-ins the crawler talks to on this machine, and leaves either one running when it
# already is:
#   dnsmasq - the DNS server (UDP 127.0.0.1:53), answering A records for the names in stubs/hosts
#             and no others;
#   nginx   - the web servers (TCP 127.0.0.1:80), serving stubs/sites/<Host header>/ (nginx.conf).
# Both are Debian's packages (dnsmasq-base, nginx) and need root for the low ports.
set -e
here=$(cd "$(dirname "$0")" && pwd)
run=/tmp/crawler-stubs
mkdir -p "$run"

# running PIDFILE NAME: the process the pid file names is alive and is NAME
running() { [ -f "$1" ] && [ "$(cat "/proc/$(cat "$1")/comm" 2>/dev/null)" = "$2" ]; }

if ! running "$run/dnsmasq.pid" dnsmasq; then
    dnsmasq --no-resolv --no-hosts --addn-hosts="$here/hosts" --listen-address=127.0.0.1 \
        --bind-interfaces --user=root --pid-file="$run/dnsmasq.pid"
fi
if ! running "$run/nginx.pid" nginx; then
    nginx -p "$here/" -c nginx.conf
fi
