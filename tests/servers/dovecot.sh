# Sourced by tests/run.sh: an IMAP and POP3 server (Dovecot, Debian's dovecot-imapd and dovecot-pop3d) with its own
# config on two free 127.0.0.1 ports, plain logins over the local connection. Any user name logs in with the
# password "secret"; each user's mail is the maildir $MAIL_ROOT/home/<user>/Maildir, which tests fill with
# `doveadm -c $MAIL_ROOT/dovecot.conf save -u <user> -m <mailbox>` (the message on standard input).
# A refused login makes the server hold the next login from 127.0.0.1 for a few seconds (Dovecot's auth penalty).
# Exports IMAP_PORT, POP_PORT and MAIL_ROOT and adds its pid to pids.
MAIL_ROOT=$(mktemp -d /tmp/dovecot-test.XXXXXX)
chmod 755 "$MAIL_ROOT"
mkdir -m 777 "$MAIL_ROOT/home"
read -r IMAP_PORT POP_PORT < <(/usr/bin/python3 -c '
import socket
s = [socket.socket() for _ in range(2)]
for x in s: x.bind(("127.0.0.1", 0))
print(*[x.getsockname()[1] for x in s])')
if [ "$(id -u)" = 0 ]; then mail_user=dovecot; run_users=""; else
  mail_user=$(id -un); run_users="default_login_user = $mail_user
default_internal_user = $mail_user"; fi
cat >"$MAIL_ROOT/dovecot.conf" <<CONF
base_dir = $MAIL_ROOT/run
state_dir = $MAIL_ROOT/state
log_path = $MAIL_ROOT/dovecot.log
$run_users
protocols = imap pop3
listen = 127.0.0.1
ssl = no
disable_plaintext_auth = no
auth_mechanisms = plain login
auth_failure_delay = 0
first_valid_uid = 1
passdb {
  driver = static
  args = password=secret
}
userdb {
  driver = static
  args = uid=$mail_user gid=$(id -gn "$mail_user") home=$MAIL_ROOT/home/%u
}
mail_location = maildir:~/Maildir
namespace inbox {
  inbox = yes
  separator = /
}
pop3_uidl_format = %08Xu%08Xv
service imap-login {
  inet_listener imap {
    port = $IMAP_PORT
  }
  inet_listener imaps {
    port = 0
  }
}
service pop3-login {
  inet_listener pop3 {
    port = $POP_PORT
  }
  inet_listener pop3s {
    port = 0
  }
}
CONF
/usr/sbin/dovecot -F -c "$MAIL_ROOT/dovecot.conf" >>"$MAIL_ROOT/dovecot.log" 2>&1 &
pids+=($!)
export IMAP_PORT POP_PORT MAIL_ROOT
for _ in $(seq 50); do
  /usr/bin/python3 -c "import socket; [socket.create_connection(('127.0.0.1', p), 1).close() for p in ($IMAP_PORT, $POP_PORT)]" 2>/dev/null && return 0
  sleep 0.2
done
echo "dovecot.sh: dovecot did not start (see $MAIL_ROOT/dovecot.log)" >&2
return 1
