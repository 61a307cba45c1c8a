# Sourced by tests/run.sh: an SMTP server (aiosmtpd, Debian's python3-aiosmtpd) on a free 127.0.0.1 port that keeps
# every message it receives in the maildir $SMTP_ROOT/mail (its envelope in the X-MailFrom and X-RcptTo headers).
# Exports SMTP_PORT and SMTP_ROOT and adds its pid to pids.
SMTP_ROOT=$(mktemp -d /tmp/smtp-test.XXXXXX)
SMTP_PORT=$(/usr/bin/python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
# Each message is kept as its bytes came (lines ending in LF): aiosmtpd's own Mailbox handler parses it and writes it
# out again, which changes what a signature covers (a message/disposition-notification part gains a blank line).
/usr/bin/python3 -c '
import sys
from aiosmtpd.handlers import Mailbox
from aiosmtpd.main import main
class RawMailbox(Mailbox):
    async def handle_DATA(self, server, session, envelope):
        data = bytes(envelope.original_content).replace(b"\r\n", b"\n")
        end = data.find(b"\n\n")
        end = len(data) if end < 0 else end + 1
        envelope_headers = "X-Peer: %s\nX-MailFrom: %s\nX-RcptTo: %s\n" % (session.peer, envelope.mail_from, ", ".join(envelope.rcpt_tos))
        self.mailbox.add(data[:end] + envelope_headers.encode() + data[end:])
        return "250 OK"
sys.argv[0] = "aiosmtpd"
main()
' -n -l "127.0.0.1:$SMTP_PORT" -c __main__.RawMailbox "$SMTP_ROOT/mail" >"$SMTP_ROOT/server.log" 2>&1 &
pids+=($!)
export SMTP_PORT SMTP_ROOT
for _ in $(seq 50); do
  /usr/bin/python3 -c "import socket; socket.create_connection(('127.0.0.1', $SMTP_PORT), 1).close()" 2>/dev/null && return 0
  sleep 0.2
done
echo "smtp.sh: aiosmtpd did not start (see $SMTP_ROOT/server.log)" >&2
return 1
