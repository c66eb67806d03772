# Mail receiver stand-in for local runs and tests: an SMTP server on loopback (Debian's
# python3-aiosmtpd) that writes each message it gets to DIR/<n>.eml, with its envelope
# sender and recipients in the first lines.
import sys, time, itertools
from aiosmtpd.controller import Controller

port, folder = int(sys.argv[1]), sys.argv[2]
counter = itertools.count(1)

class Handler:
    async def handle_DATA(self, server, session, envelope):
        with open("%s/%d.eml" % (folder, next(counter)), "wb") as f:
            f.write(("X-Envelope-From: %s\r\nX-Envelope-To: %s\r\n" % (envelope.mail_from, ", ".join(envelope.rcpt_tos))).encode())
            f.write(envelope.original_content)
        return "250 OK"

controller = Controller(Handler(), hostname="127.0.0.1", port=port)
controller.start()
print("mail receiver on 127.0.0.1:%d" % port, flush=True)
while True:
    time.sleep(3600)
