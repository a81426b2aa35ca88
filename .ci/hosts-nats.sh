#!/usr/bin/env bash
# Installs Debian's nats-server if it is missing and starts it on 127.0.0.1:<port> (default 4222).
# Idempotent: a server already answering on that port is left running. Usage: .ci/hosts-nats.sh [port]
set -euo pipefail
port="${1:-${NATS_PORT:-4222}}"

if ! command -v nats-server >/dev/null 2>&1; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq
  apt-get install -y -qq nats-server >/dev/null
fi

listening() { (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; }

if listening; then
  echo "nats-server already listening on 127.0.0.1:$port"
  exit 0
fi

nohup nats-server -a 127.0.0.1 -p "$port" >"/tmp/nats-server-$port.log" 2>&1 &
for _ in $(seq 1 50); do
  if listening; then
    echo "nats-server started on 127.0.0.1:$port (pid $!)"
    exit 0
  fi
  sleep 0.2
done
echo "nats-server did not start; see /tmp/nats-server-$port.log" >&2
exit 1
