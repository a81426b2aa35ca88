#!/usr/bin/env bash
# Test hosts for the sync tests (tests/SollaTro.Tests/Sync), on loopback only:
#  - Debian's openssh-server: a second sshd on 127.0.0.1:$SFTP_PORT with two chrooted internal-sftp
#    accounts, <user> (INPUT) and <user>_ (OUTPUT); password or key (keys dir) sign-in. A chroot root
#    belongs to root, so each account writes under its /data folder.
#  - npm's s3rver 3.7.1 on 127.0.0.1:$S3_PORT with bucket $S3_BUCKET (credentials S3RVER/S3RVER).
# Idempotent; run as root on Debian. Writes the settings to $SYNC_HOSTS_FILE (KEY=VALUE lines), which
# the tests read when the variables are not in their environment; `source` it to export them.
set -euo pipefail

USER_NAME="${SYNC_TEST_USER:-synctest}"
PASSWORD="${SYNC_TEST_PASSWORD:-synctest-pw}"
SFTP_PORT="${SFTP_PORT:-2222}"
S3_PORT="${S3_PORT:-4568}"
S3_BUCKET="${S3_BUCKET:-sync-bucket}"
HOSTS_FILE="${SYNC_HOSTS_FILE:-/tmp/sollatro-sync-hosts.env}"
ETC=/etc/sollatro-sftp
KEYS="$ETC/keys"
ROOT=/srv/sollatro-sftp
S3_HOME=/opt/sollatro-s3rver
S3_DATA=/var/lib/sollatro-s3rver

# Other installers may hold apt's locks for a while: wait for them.
apt() { for _ in $(seq 1 60); do apt-get -o DPkg::Lock::Timeout=300 "$@" && return 0; sleep 5; done; return 1; }
if ! command -v /usr/sbin/sshd >/dev/null; then
  apt update -qq
  DEBIAN_FRONTEND=noninteractive apt install -y -qq openssh-server >/dev/null
fi
if [ ! -x "$S3_HOME/node_modules/.bin/s3rver" ]; then
  command -v npm >/dev/null || { apt update -qq; DEBIAN_FRONTEND=noninteractive apt install -y -qq nodejs npm >/dev/null; }
  mkdir -p "$S3_HOME"
  npm install --silent --no-audit --no-fund --prefix "$S3_HOME" s3rver@3.7.1 >/dev/null
fi

# Accounts: no home, no shell login (ForceCommand internal-sftp), same password for both.
mkdir -p "$ETC" "$KEYS" /run/sshd "$ROOT"
for u in "$USER_NAME" "${USER_NAME}_"; do
  id "$u" >/dev/null 2>&1 || useradd -M -d / -s /usr/sbin/nologin "$u"
  echo "$u:$PASSWORD" | chpasswd
  mkdir -p "$ROOT/$u/data"
  chown root:root "$ROOT/$u"; chmod 755 "$ROOT/$u"
  chown "$u:$u" "$ROOT/$u/data"
  touch "$KEYS/$u"; chmod 644 "$KEYS/$u"
done

[ -f "$ETC/host_ed25519" ] || ssh-keygen -q -t ed25519 -N '' -f "$ETC/host_ed25519"
[ -f "$ETC/host_rsa" ] || ssh-keygen -q -t rsa -b 3072 -N '' -f "$ETC/host_rsa"
cat > "$ETC/sshd_config" <<CFG
ListenAddress 127.0.0.1
Port $SFTP_PORT
HostKey $ETC/host_ed25519
HostKey $ETC/host_rsa
PidFile /run/sollatro-sftp.pid
UsePAM no
PasswordAuthentication yes
PubkeyAuthentication yes
KbdInteractiveAuthentication no
StrictModes no
AuthorizedKeysFile $KEYS/%u
AllowUsers $USER_NAME ${USER_NAME}_
Subsystem sftp internal-sftp
Match User $USER_NAME,${USER_NAME}_
  ChrootDirectory $ROOT/%u
  ForceCommand internal-sftp
  AllowTcpForwarding no
  X11Forwarding no
CFG
/usr/sbin/sshd -t -f "$ETC/sshd_config"

# (Re)start only the processes this script started, found by their pid files.
# A pid file left by an ended run may name another process by now: check its command line.
stop_pid() {
  local pid; pid="$(cat "$1" 2>/dev/null || true)"
  if [ -n "$pid" ] && grep -qa "$2" "/proc/$pid/cmdline" 2>/dev/null; then kill "$pid"; sleep 0.5; fi
  rm -f "$1"
}
stop_pid /run/sollatro-sftp.pid "$ETC/sshd_config"
/usr/sbin/sshd -f "$ETC/sshd_config"

stop_pid /run/sollatro-s3rver.pid s3rver
mkdir -p "$S3_DATA"
nohup "$S3_HOME/node_modules/.bin/s3rver" -d "$S3_DATA" -a 127.0.0.1 -p "$S3_PORT" \
  --configure-bucket "$S3_BUCKET" --silent >/var/log/sollatro-s3rver.log 2>&1 &
echo $! > /run/sollatro-s3rver.pid

wait_port() { for _ in $(seq 1 50); do (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0; sleep 0.2; done; echo "port $1 did not open" >&2; return 1; }
wait_port "$SFTP_PORT"
wait_port "$S3_PORT"

cat > "$HOSTS_FILE" <<ENV
SFTP_HOST=127.0.0.1
SFTP_PORT=$SFTP_PORT
SYNC_TEST_USER=$USER_NAME
SYNC_TEST_PASSWORD=$PASSWORD
SYNC_TEST_SFTP_KEYS=$KEYS
S3_ENDPOINT=http://127.0.0.1:$S3_PORT
S3_BUCKET=$S3_BUCKET
S3_ACCESS_KEY=S3RVER
S3_SECRET_KEY=S3RVER
ENV
echo "sync test hosts up; settings in $HOSTS_FILE:"
cat "$HOSTS_FILE"
