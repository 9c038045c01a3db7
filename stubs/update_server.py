#!/usr/bin/env python3
# Stand-in for the vendor's update server (www.elvirio.com), which cannot be reached here.
# It answers every GET with the version file that Help -> Check for Updates reads:
#   Version: <version> / Tag: <slogan> / ClearTerminalURL: <url>
# Usage: python3 stubs/update_server.py VERSION "SLOGAN" [URL] [PORT]
# with "127.0.0.1 www.elvirio.com" in /etc/hosts (the program asks port 80).
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

version = sys.argv[1] if len(sys.argv) > 1 else "1.01"
slogan = sys.argv[2] if len(sys.argv) > 2 else "Be Wireless Device Confident"
url = sys.argv[3] if len(sys.argv) > 3 else "http://www.elvirio.com/"
port = int(sys.argv[4]) if len(sys.argv) > 4 else 80


class VersionFile(BaseHTTPRequestHandler):
    def do_GET(self):
        body = ("Version: %s\r\nTag: %s\r\nClearTerminalURL: %s\r\n" % (version, slogan, url)).encode()
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", port), VersionFile).serve_forever()
