# Sourced by tests/run.sh: an SSH server with SFTP (Debian's openssh-server) on 127.0.0.1, on a free port, with its
# own sshd_config and RSA host key in a temporary folder. Password logins need a system account: the script (run as
# root) makes the user sshtest if it is missing and gives it a fresh password and a fresh temporary home; a key
# pair it makes is the user's authorized key. Exports SSH_PORT, SSH_USER, SSH_PASSWORD, SSH_KEY (the private key,
# PEM), SSH_ROOT (the user's home, where the tests put their files).
SSH_DIR=$(mktemp -d /tmp/ssh-test.XXXXXX)
chmod 755 "$SSH_DIR"
export SSH_USER=sshtest SSH_PASSWORD=ssh-secret-1 SSH_ROOT="$SSH_DIR/home" SSH_KEY="$SSH_DIR/id_rsa"
id "$SSH_USER" >/dev/null 2>&1 || useradd -M -s /bin/sh "$SSH_USER" || return 1
mkdir -p "$SSH_ROOT" && usermod -d "$SSH_ROOT" "$SSH_USER" && chown "$SSH_USER" "$SSH_ROOT" || return 1
echo "$SSH_USER:$SSH_PASSWORD" | chpasswd || return 1
ssh-keygen -q -t rsa -b 2048 -N "" -f "$SSH_DIR/host_rsa" || return 1
ssh-keygen -q -t rsa -b 2048 -m PEM -N "" -f "$SSH_KEY" || return 1
cp "$SSH_KEY.pub" "$SSH_DIR/authorized_keys" && chmod 644 "$SSH_DIR/authorized_keys"
SSH_PORT=$(/usr/bin/python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
export SSH_PORT
cat > "$SSH_DIR/sshd_config" <<EOF
ListenAddress 127.0.0.1
Port $SSH_PORT
HostKey $SSH_DIR/host_rsa
PidFile $SSH_DIR/sshd.pid
AuthorizedKeysFile $SSH_DIR/authorized_keys
StrictModes no
UsePAM no
PasswordAuthentication yes
KbdInteractiveAuthentication no
PubkeyAuthentication yes
AllowUsers $SSH_USER
Subsystem sftp internal-sftp
EOF
mkdir -p /run/sshd
/usr/sbin/sshd -D -e -f "$SSH_DIR/sshd_config" >"$SSH_DIR/server.log" 2>&1 &
pids+=($!)
for _ in $(seq 50); do
  /usr/bin/python3 -c "import socket,sys; socket.create_connection(('127.0.0.1', $SSH_PORT), 1)" 2>/dev/null && break
  sleep 0.2
done
/usr/bin/python3 -c "import socket,sys; socket.create_connection(('127.0.0.1', $SSH_PORT), 1)" 2>/dev/null || return 1
