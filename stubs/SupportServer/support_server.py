#!/usr/bin/env python3
# A stand-in for the maker's support server (the web service behind the client's Settings > Support >
# Upload, which GSUtils' Transmit reaches through the proxy Client_Setup_Part_2.proptoservice1.WebServices).
# It answers the proxy's SOAP 1.1 UploadTable(compname, tablename, compressedtable) calls and stores each
# upload as <folder>/<compname>/<tablename> (compname's "\" a folder separator); a gzip upload (".gz") is
# stored unpacked without the ".gz", and "name.partN" uploads are joined into "name" in order. Any other
# operation gets a SOAP fault. Usage: python3 support_server.py [port] [folder]
# (defaults 8733 and /tmp/propto-uploads). Python 3 standard library only.
import base64, gzip, os, re, sys, xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

SOAP = "http://schemas.xmlsoap.org/soap/envelope/"
PORT = int(sys.argv[1]) if len(sys.argv) > 1 else 8733
ROOT = os.path.abspath(sys.argv[2] if len(sys.argv) > 2 else "/tmp/propto-uploads")


def local(tag):
    return tag.rsplit("}", 1)[-1]


def store(compname, tablename, data):
    """Writes one upload below ROOT and returns the path of the stored table."""
    folder = os.path.normpath(os.path.join(ROOT, *[p for p in re.split(r"[\\/]", compname) if p not in ("", ".", "..")]))
    name = os.path.basename(tablename.replace("\\", "/"))
    if not folder.startswith(ROOT) or name in ("", ".", ".."):
        raise ValueError("bad compname or tablename")
    os.makedirs(folder, exist_ok=True)
    part = re.fullmatch(r"(.+)\.part(\d+)", name)
    if part:
        name = part.group(1)
    raw = os.path.join(folder, name)
    with open(raw, "ab" if part and part.group(2) != "1" else "wb") as f:
        f.write(data)
    if not name.endswith(".gz"):
        return raw
    try:
        with open(raw, "rb") as f:
            table = gzip.decompress(f.read())
    except EOFError:
        return raw  # more parts to come
    with open(raw[:-3], "wb") as f:
        f.write(table)
    os.remove(raw)
    return raw[:-3]


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        if self.headers.get("Transfer-Encoding", "").lower() == "chunked":
            body = b""
            while True:
                size = int(self.rfile.readline().split(b";")[0], 16)
                chunk = self.rfile.read(size + 2)[:size]
                if size == 0:
                    break
                body += chunk
        else:
            body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        try:
            call = ET.fromstring(body).find("{%s}Body" % SOAP)[0]
            op, ns = local(call.tag), call.tag[1:].split("}")[0] if call.tag.startswith("{") else ""
            args = {local(e.tag): e.text or "" for e in call}
            if op != "UploadTable":
                raise ValueError("the support stand-in does not offer " + op)
            path = store(args["compname"], args["tablename"], base64.b64decode(args.get("compressedtable", "")))
            self.log_message("UploadTable %s %s -> %s", args["compname"], args["tablename"], path)
            self.reply(200, '<UploadTableResponse xmlns="%s" />' % ns)
        except Exception as e:
            text = str(e).replace("&", "&amp;").replace("<", "&lt;")
            self.reply(500, "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>%s</faultstring></soap:Fault>" % text)

    def reply(self, status, inner):
        out = ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s"><soap:Body>%s</soap:Body></soap:Envelope>'
               % (SOAP, inner)).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(out)))
        self.end_headers()
        self.wfile.write(out)


if __name__ == "__main__":
    print("support server stand-in on 127.0.0.1:%d, uploads in %s" % (PORT, ROOT), flush=True)
    ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
