#!/usr/bin/env python3
"""A small replacement of the update server, for runs and tests of the updater; it is not the
real service.

It answers the service proxies' SOAP call Get_VersionLists from the version zips that it holds in
a folder: the versions newer than the one asked, oldest first, with an empty Message and its own
download address in URL1 and URL2; where none is newer, the asked version alone and a message
that the program is up to date. It serves the zips of that folder (V<version>.zip and
Last_V<version>.zip) with their length.

    python3 stubs/updateserver.py --port 8085 --files DIR
"""
import argparse
import os
import re
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

SOAP = "http://schemas.xmlsoap.org/soap/envelope/"
SERVICE = "http://tempuri.org/"
UP_TO_DATE = "نرم افزار شما بروز است."


def version_key(version):
    return tuple(int(part) for part in version.split("."))


def newer_versions(folder, asked):
    found = [m.group(1) for m in (re.fullmatch(r"V(\d+(?:\.\d+)*)\.zip", f) for f in os.listdir(folder)) if m]
    return sorted((v for v in found if version_key(v) > version_key(asked)), key=version_key)


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body, kind):
        self.send_response(status)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        path = os.path.join(self.server.files, os.path.basename(self.path.split("?")[0]))
        if not path.endswith(".zip") or not os.path.isfile(path):
            return self.answer(404, b"Not found", "text/plain")
        with open(path, "rb") as f:
            self.answer(200, f.read(), "application/zip")

    def do_POST(self):
        request = ET.fromstring(self.rfile.read(int(self.headers["Content-Length"])))
        call = request.find("{%s}Body/{%s}Get_VersionLists" % (SOAP, SERVICE))
        if call is None:
            fault = "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>Unknown call</faultstring></soap:Fault>"
            return self.answer(500, self.envelope(fault), "text/xml; charset=utf-8")
        asked = call.findtext("{%s}Version" % SERVICE) or ""
        versions = newer_versions(self.server.files, asked) if re.fullmatch(r"\d+(\.\d+)*", asked) else []
        message = "" if versions else UP_TO_DATE
        url = "http://%s:%d/" % self.server.server_address[:2]
        result = "<Versions>%s</Versions><Message>%s</Message><URL1>%s</URL1><URL2>%s</URL2>" % (
            "".join("<string>%s</string>" % escape(v) for v in versions or [asked]), escape(message), url, url)
        body = '<Get_VersionListsResponse xmlns="%s"><Get_VersionListsResult>%s</Get_VersionListsResult></Get_VersionListsResponse>'
        self.answer(200, self.envelope(body % (SERVICE, result)), "text/xml; charset=utf-8")

    @staticmethod
    def envelope(body):
        return ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s"><soap:Body>%s</soap:Body></soap:Envelope>'
                % (SOAP, body)).encode("utf-8")


def main():
    parser = argparse.ArgumentParser(description="The update server's stand-in on loopback.")
    parser.add_argument("--port", type=int, default=8085)
    parser.add_argument("--files", required=True)
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.files = args.files
    print("Update server stand-in on http://127.0.0.1:%d/ serving %s" % (args.port, args.files), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
