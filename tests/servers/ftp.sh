# Sourced by tests/run.sh: an FTP server (pyftpdlib, Debian's python3-pyftpdlib) on 127.0.0.1, on a free port, that
# also takes explicit TLS (AUTH TLS, PROT P) with a self-signed certificate openssl makes. One user with a known
# password, its root a fresh temporary folder. Exports FTP_PORT, FTP_USER, FTP_PASSWORD, FTP_ROOT.
FTP_DIR=$(mktemp -d /tmp/ftp-test.XXXXXX)
mkdir -p "$FTP_DIR/root"
openssl req -x509 -newkey rsa:2048 -nodes -keyout "$FTP_DIR/key.pem" -out "$FTP_DIR/cert.pem" -days 2 \
  -subj /CN=127.0.0.1 >/dev/null 2>&1 || return 1
export FTP_USER=tester FTP_PASSWORD=ftp-secret-1 FTP_ROOT="$FTP_DIR/root"
/usr/bin/python3 - "$FTP_DIR" >"$FTP_DIR/server.log" 2>&1 <<'PY' &
import os, sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import TLS_FTPHandler
from pyftpdlib.servers import FTPServer
folder = sys.argv[1]
users = DummyAuthorizer()
users.add_user(os.environ["FTP_USER"], os.environ["FTP_PASSWORD"], folder + "/root", perm="elradfmwMT")
TLS_FTPHandler.certfile = folder + "/cert.pem"
TLS_FTPHandler.keyfile = folder + "/key.pem"
TLS_FTPHandler.authorizer = users
server = FTPServer(("127.0.0.1", 0), TLS_FTPHandler)
with open(folder + "/port.tmp", "w") as f:
    f.write(str(server.socket.getsockname()[1]))
os.rename(folder + "/port.tmp", folder + "/port")
server.serve_forever()
PY
pids+=($!)
for _ in $(seq 50); do [ -f "$FTP_DIR/port" ] && break; sleep 0.2; done
[ -f "$FTP_DIR/port" ] || return 1
export FTP_PORT=$(cat "$FTP_DIR/port")
