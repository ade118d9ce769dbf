#!/usr/bin/env python3
"""Stand-in for the web server of a networked lamp, a device these machines lack.

It answers the requests that GalteNo's lamp code sends, on 127.0.0.1, over HTTP and over HTTPS
with a self-signed certificate that the openssl command makes when it starts. The first account
is the lamp's master account. Secure-login firmware admits /protect/ pages for the master
account's logon cookie; older firmware asks for Basic auth on its root page too, and admits a
client address that has passed Basic auth on status.cgi. A port of 0 takes a free one; the ports
in use and the certificate are printed.

    python3 stubs/lamp.py --http-port 8080 --https-port 8443 --firmware secure admin:secret guest:guest
"""
import argparse
import base64
import http.server
import os
import secrets
import ssl
import subprocess
import sys
import tempfile
import threading
import time
import urllib.parse

STATUS_FIELDS = ["Status", "Photocell", "PCAdjust", "Telemetry", "MACAddress", "Model", "Name",
                 "InputVoltage", "LED", "AuxOutput", "DeterPat", "DeterFreq", "OnTime", "PowerTime",
                 "Group", "Volts", "LEDRefV"] + ["LEDStrV%d" % i for i in range(1, 9)]


class Lamp:
    def __init__(self, accounts, secure):
        self.accounts = accounts          # user -> password, in the order given
        self.master = next(iter(accounts))
        self.secure = secure
        self.tokens = {}                  # authtoken -> user
        self.sessions = set()             # client addresses that passed Basic auth (older firmware)
        self.started = time.time()
        self.lock = threading.Lock()

    def status(self):
        values = {name: "0" for name in STATUS_FIELDS}
        values.update(Status="OK", Model="stand-in", Name="lamp", MACAddress="00:00:00:00:00:00",
                      PowerTime=str(int(time.time() - self.started)))
        return values


class Handler(http.server.BaseHTTPRequestHandler):
    lamp = None

    def log_message(self, fmt, *args):
        print("%s %s" % (self.client_address[0], fmt % args), flush=True)

    def answer(self, code, body="", headers=()):
        data = body.encode("utf-8")
        self.send_response(code)
        for name, value in headers:
            self.send_header(name, value)
        self.send_header("Content-Type", "text/html" if body.startswith("<") else "text/plain")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def body(self):
        return self.rfile.read(int(self.headers.get("Content-Length") or 0))

    def basic_user(self):
        auth = self.headers.get("Authorization", "")
        if not auth.startswith("Basic "):
            return None
        user, _, password = base64.b64decode(auth[6:]).decode("utf-8").partition(":")
        return user if self.lamp.accounts.get(user) == password else None

    def admitted(self):
        if self.lamp.secure:
            cookies = dict(part.strip().partition("=")[::2] for part in self.headers.get("Cookie", "").split(";"))
            return self.lamp.tokens.get(cookies.get("authtoken")) == self.lamp.master
        return self.client_address[0] in self.lamp.sessions

    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        guarded = url.path == "/status.cgi" or (url.path == "/" and not self.lamp.secure)
        if guarded and self.basic_user() is None:
            self.answer(401, "Authentication required", [("WWW-Authenticate", 'Basic realm="lamp"')])
        elif url.path == "/":
            self.answer(200, "<html><body>Lamp</body></html>")
        elif url.path == "/restricted.htm":
            self.answer(200, "<html><body>Access restricted</body></html>")
        elif url.path == "/status.cgi":
            with self.lamp.lock:
                self.lamp.sessions.add(self.client_address[0])
            wanted = urllib.parse.parse_qs(url.query).get("Parameter", ["all"])[0]
            fields = self.lamp.status()
            names = STATUS_FIELDS if wanted == "all" else [n for n in STATUS_FIELDS if n == wanted]
            self.answer(200, "".join("%s=%s\n" % (n, fields[n]) for n in names))
        elif url.path.startswith("/protect/") and not self.admitted():
            self.answer(302, "", [("Location", "/restricted.htm")])
        elif url.path == "/protect/access.htm":
            self.answer(200, '<html><body><form>\n<input type="text" name="masterusername" value="%s">\n'
                             '</form></body></html>' % self.lamp.master)
        else:
            self.answer(404, "Not found")

    def do_POST(self):
        url = urllib.parse.urlsplit(self.path)
        data = self.body()
        if url.path == "/logon.htm":
            form = urllib.parse.parse_qs(data.decode("utf-8"))
            user, password = form.get("user", [""])[0], form.get("pass", [""])[0]
            token = "invalid"
            if user in self.lamp.accounts and self.lamp.accounts[user] == password:
                token = secrets.token_hex(16)
                with self.lamp.lock:
                    self.lamp.tokens[token] = user
            self.answer(200, "<html><body>Logon</body></html>", [("Set-Cookie", "authtoken=%s; Path=/" % token)])
        elif url.path.startswith("/protect/") and not self.admitted():
            self.answer(302, "", [("Location", "/restricted.htm")])
        elif url.path == "/protect/reboot.cgi":
            print("lamp restarted", flush=True)
            self.lamp.started = time.time()
            self.answer(200, "Restarting")
        elif url.path == "/protect/upload.cgi":
            print("upload received %d bytes" % len(data), flush=True)
            self.answer(200, "Upload received")
        else:
            self.answer(404, "Not found")


class TlsServer(http.server.ThreadingHTTPServer):
    context = None

    def finish_request(self, request, client_address):
        # The handshake runs on the request's own thread, so a client that refuses the
        # certificate fails only its own connection.
        super().finish_request(self.context.wrap_socket(request, server_side=True), client_address)

    def handle_error(self, request, client_address):
        print("%s TLS connection failed: %s" % (client_address[0], sys.exc_info()[1]), flush=True)


def make_certificate(folder):
    cert, key = os.path.join(folder, "lamp.pem"), os.path.join(folder, "lamp.key")
    subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "365",
                    "-subj", "/CN=127.0.0.1", "-addext", "subjectAltName=IP:127.0.0.1",
                    "-keyout", key, "-out", cert], check=True, capture_output=True)
    return cert, key


def main():
    parser = argparse.ArgumentParser(description="Stand-in for a networked lamp's web server.")
    parser.add_argument("--http-port", type=int, default=8080)
    parser.add_argument("--https-port", type=int, default=8443)
    parser.add_argument("--firmware", choices=["secure", "older"], default="secure")
    parser.add_argument("accounts", nargs="+", metavar="USER:PASS", help="the first is the master account")
    args = parser.parse_args()

    accounts = dict(account.split(":", 1) for account in args.accounts)
    Handler.lamp = Lamp(accounts, args.firmware == "secure")

    folder = tempfile.mkdtemp(prefix="lamp-")
    cert, key = make_certificate(folder)
    TlsServer.context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    TlsServer.context.load_cert_chain(cert, key)

    plain = http.server.ThreadingHTTPServer(("127.0.0.1", args.http_port), Handler)
    secure = TlsServer(("127.0.0.1", args.https_port), Handler)
    threading.Thread(target=secure.serve_forever, daemon=True).start()
    print("certificate %s" % cert)
    print("http port %d" % plain.server_address[1])
    print("https port %d" % secure.server_address[1])
    print("lamp ready (%s firmware, master account %s)" % (args.firmware, Handler.lamp.master), flush=True)
    try:
        plain.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
