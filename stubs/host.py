#!/usr/bin/env python3
"""Stand-in for the launcher host http://launcher-host.example/launcher/ (not the real server).

Usage: host.py PORT TOKENS_FILE
Listens on 127.0.0.1:PORT. The launcher reaches it through http_proxy=http://127.0.0.1:PORT,
so requests arrive proxy-style with the absolute URL. Serves the files in stubs/host/,
files.txt (md5sum lines computed from stubs/host/client/) and POST checklogin, whose
issued session tokens are kept in TOKENS_FILE, one a line.
"""
import hashlib
import os
import secrets
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlsplit

ROOT = os.path.join(os.path.dirname(os.path.abspath(__file__)), "host")
CLIENT = os.path.join(ROOT, "client")
PREFIX = "/launcher/"


def files_list():
    lines = []
    for folder, _, names in sorted(os.walk(CLIENT)):
        for name in sorted(names):
            path = os.path.join(folder, name)
            with open(path, "rb") as f:
                md5 = hashlib.md5(f.read()).hexdigest()
            lines.append(md5 + "  " + os.path.relpath(path, CLIENT).replace(os.sep, "/"))
    return "\n".join(lines) + "\n"


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body):
        self.send_response(status)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        path = unquote(urlsplit(self.path).path)
        if not path.startswith(PREFIX):
            return self.answer(404, b"not found")
        name = path[len(PREFIX):]
        if name == "files.txt":
            return self.answer(200, files_list().encode())
        file = os.path.normpath(os.path.join(ROOT, name))
        if not file.startswith(ROOT + os.sep) or not os.path.isfile(file):
            return self.answer(404, b"not found")
        with open(file, "rb") as f:
            self.answer(200, f.read())

    def do_POST(self):
        if urlsplit(self.path).path != PREFIX + "checklogin":
            return self.answer(404, b"not found")
        form = parse_qs(self.rfile.read(int(self.headers.get("Content-Length", 0))).decode())
        token = form.get("token", [""])[0]
        with open(TOKENS, "a+") as f:
            f.seek(0)
            issued = f.read().split()
            if not token:
                token = secrets.token_hex(16)
                f.write(token + "\n")
            elif token not in issued:
                return self.answer(403, b"session refused")
        self.answer(200, token.encode())


if __name__ == "__main__":
    TOKENS = sys.argv[2]
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
