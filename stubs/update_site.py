#!/usr/bin/env python3
"""Stand-in for the product's update site, which cannot be had here.

Serves over HTTPS on localhost what the updater asks for:
  GET /api/bootstrap.php?...  the offered release, built from the options (without --version: {"ok": false})
  GET /downloads/<any name>   the bytes of --file
Its certificate, for the name localhost, is made with openssl at first start, kept in one folder per
user, and trusted for Mono with `cert-sync --user` at every start: cert-sync replaces the user's store
with the list it is given. Mono's TLS accepts it for https://localhost:PORT, not for 127.0.0.1.
"""
import argparse
import http.server
import json
import os
import ssl
import subprocess

CERT_FOLDER = os.path.join(os.path.expanduser("~"), ".config", "brivinix-update-site")


def certificate():
    cert = os.path.join(CERT_FOLDER, "localhost.pem")
    key = os.path.join(CERT_FOLDER, "localhost.key")
    if not os.path.exists(cert):
        os.makedirs(CERT_FOLDER, exist_ok=True)
        subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "3650",
                        "-subj", "/CN=localhost", "-addext", "subjectAltName=DNS:localhost",
                        "-keyout", key, "-out", cert], check=True, capture_output=True)
    subprocess.run(["cert-sync", "--user", cert], check=True, capture_output=True)
    return cert, key


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8443)
    parser.add_argument("--version", help="the offered release; none: the site answers {\"ok\": false}")
    parser.add_argument("--notes", default="")
    parser.add_argument("--mandatory", action="store_true")
    parser.add_argument("--file", help="the file served under /downloads/")
    options = parser.parse_args()

    class Handler(http.server.BaseHTTPRequestHandler):
        def do_GET(self):
            path = self.path.split("?", 1)[0]
            if path == "/api/bootstrap.php":
                answer = {"ok": False}
                if options.version:
                    answer = {"ok": True, "update": {
                        "version": options.version,
                        "notes": options.notes,
                        "download_url": "https://localhost:%d/downloads/BrivinixLibrary-%s.exe" % (options.port, options.version),
                        "mandatory": options.mandatory}}
                self.answer("application/json; charset=utf-8", json.dumps(answer, ensure_ascii=False).encode("utf-8"))
            elif path.startswith("/downloads/") and options.file:
                with open(options.file, "rb") as served:
                    self.answer("application/octet-stream", served.read())
            else:
                self.send_error(404)

        def answer(self, content_type, body):
            self.send_response(200)
            self.send_header("Content-Type", content_type)
            self.send_header("Content-Length", str(len(body)))
            self.end_headers()
            self.wfile.write(body)

    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(*certificate())
    server = http.server.ThreadingHTTPServer(("localhost", options.port), Handler)
    server.socket = context.wrap_socket(server.socket, server_side=True)
    print("serving on https://localhost:%d" % options.port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
