# Sourced by tests/run.sh: an SMTP server (aiosmtpd, Debian's python3-aiosmtpd) on a free 127.0.0.1 port that keeps
# every message it receives in the maildir $SMTP_ROOT/mail (its envelope in the X-MailFrom and X-RcptTo headers).
# Exports SMTP_PORT and SMTP_ROOT and adds its pid to pids.
SMTP_ROOT=$(mktemp -d /tmp/smtp-test.XXXXXX)
SMTP_PORT=$(/usr/bin/python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
/usr/bin/python3 -m aiosmtpd -n -l "127.0.0.1:$SMTP_PORT" -c aiosmtpd.handlers.Mailbox "$SMTP_ROOT/mail" \
  >"$SMTP_ROOT/server.log" 2>&1 &
pids+=($!)
export SMTP_PORT SMTP_ROOT
for _ in $(seq 50); do
  /usr/bin/python3 -c "import socket; socket.create_connection(('127.0.0.1', $SMTP_PORT), 1).close()" 2>/dev/null && return 0
  sleep 0.2
done
echo "smtp.sh: aiosmtpd did not start (see $SMTP_ROOT/server.log)" >&2
return 1
