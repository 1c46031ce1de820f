#!/usr/bin/env python3
# STAND-IN for a multifunction printer's SOAP service (urn:schemas-sharp-jp:service:mfp-1-1 at
# /mfpif-service), used by 023 JaltaVia's tests and example. A device is not rebuilt: this serves
# the operations the JaltaVia client calls with plain answers built from each request.
#   exportData  -> an XML file naming the requested categories, fetched with GET from data-uri
#   importData  -> a data-uri that takes the cloning file by POST (500 when it is not XML)
#   requestUpdate, simData, managePower -> ok (managePower keeps the power state)
#   getJobLog   -> entries of a small job log, from job-id on, at most max-results
#   vioComposite* -> account-limit groups, authorized groups and users kept in memory
# Usage: python3 mfp_device.py [--port N]   (binds 127.0.0.1; prints "PORT n" when ready)
import argparse
import sys
import threading
import uuid
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

NS = "urn:schemas-sharp-jp:service:mfp-1-1"
SOAP = "http://schemas.xmlsoap.org/soap/envelope/"

state_lock = threading.Lock()
exports = {}          # token -> bytes
imports = {}          # token -> bytes or None (waiting)
composites = {"VIO_AccountLimitGroup": {}, "VIO_AuthorizedGroup": {}, "VIO_AuthUserInfo": {}}
power = {"state": "wakeup"}
MODES = ["JOB_MODE_COPIER", "JOB_MODE_PRINT", "JOB_MODE_SCAN_TO_HDD", "JOB_MODE_FAX_SEND"]
JOBS = [{"id": i, "mode": MODES[i % 4], "result": "FINISHED" if i % 5 else "CANCELED",
         "color": "MONOCHROME" if i % 2 else "FULL-COLOR", "user": "user%d" % (i % 3 + 1), "pages": i}
        for i in range(1, 13)]


def child(elem, name):
    for c in elem:
        if c.tag.split("}")[-1] == name:
            return c
    return None


def text(elem, name, default=""):
    c = child(elem, name)
    return c.text if c is not None and c.text is not None else default


def envelope(body):
    return ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s"><soap:Body>%s'
            '</soap:Body></soap:Envelope>' % (SOAP, body)).encode("utf-8")


def response(op, parts):
    return envelope('<%sResponse xmlns="%s">%s</%sResponse>' % (op, NS, "".join(parts), op))


def el(name, value):
    return "<%s>%s</%s>" % (name, escape(str(value)), name)


class Device(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, fmt, *args):
        pass

    def send(self, code, body, ctype="text/xml; charset=utf-8", extra=None):
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        for k, v in (extra or {}).items():
            self.send_header(k, v)
        self.end_headers()
        self.wfile.write(body)

    def base(self):
        return "http://%s:%d" % self.server.server_address[:2]

    def do_GET(self):
        token = self.path.rsplit("/", 1)[-1]
        with state_lock:
            data = exports.get(token) if self.path.startswith("/export/") else None
        if data is None:
            self.send(404, b"not found", "text/plain")
        else:
            self.send(200, data, 'text/xml; name="export.xml"')

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", "0")))
        if self.path.startswith("/import/"):
            return self.take_import(self.path.rsplit("/", 1)[-1], body)
        if self.path != "/mfpif-service":
            return self.send(404, b"not found", "text/plain")
        try:
            op_elem = list(child(ET.fromstring(body), "Body"))[0]
        except (ET.ParseError, IndexError, TypeError):
            return self.fault("Client", "bad request")
        op = op_elem.tag.split("}")[-1]
        handler = getattr(self, "op_" + op, None)
        if handler is None:
            return self.fault("Client", "unsupported operation " + op)
        self.send(200, response(op, handler(op_elem)))

    def fault(self, code, message):
        self.send(500, envelope('<soap:Fault><faultcode>soap:%s</faultcode><faultstring>%s</faultstring>'
                                '</soap:Fault>' % (code, escape(message))))

    def take_import(self, token, body):
        with state_lock:
            known = token in imports
        if not known:
            return self.send(404, b"unknown upload", "text/plain")
        try:
            ET.fromstring(body)
        except ET.ParseError:
            return self.send(500, b"not cloning data", "text/plain")
        with state_lock:
            imports[token] = body
        self.send(200, b"ok", "text/plain")

    # --- mfpif ---
    def op_exportData(self, req):
        cats = [c.text for c in req if c.tag.split("}")[-1] == "category"]
        if not cats:
            return [el("result-code", "unsupported-attribute-value")]
        token = uuid.uuid4().hex
        data = ['<?xml version="1.0" encoding="utf-8"?>',
                '<device-cloning encrypted="%s">' % ("true" if text(req, "password") else "false")]
        data += ["<category>%s</category>" % escape(c) for c in cats]
        data.append("</device-cloning>")
        with state_lock:
            exports[token] = "\n".join(data).encode("utf-8")
        return [el("result-code", "ok"), el("data-uri", "%s/export/%s" % (self.base(), token))]

    def op_importData(self, req):
        token = uuid.uuid4().hex
        with state_lock:
            imports[token] = None
        return [el("result-code", "ok"), el("data-uri", "%s/import/%s" % (self.base(), token))]

    def op_requestUpdate(self, req):
        ok = text(req, "firmware-uri") != ""
        return [el("result-code", "ok" if ok else "unsupported-attribute-value")]

    def op_simData(self, req):
        return [el("result-code", "ok" if text(req, "code") else "unsupported-attribute-value")]

    def op_managePower(self, req):
        request = text(req, "request")
        if request not in ("powersave", "reboot", "wakeup"):
            return [el("result-code", "unsupported-attribute-value")]
        with state_lock:
            power["state"] = request
        return [el("result-code", "ok")]

    def op_getJobLog(self, req):
        start = int(text(req, "job-id", "1") or 1)
        maxres = int(text(req, "max-results", "0") or 0)
        found = [j for j in JOBS if j["id"] >= start]
        shown = found[:maxres] if maxres else found
        parts = [el("result-code", "ok"),
                 "<device-info>%s%s</device-info>" % (el("model-name", "MFP stand-in"), el("serial-number", "0000000"))]
        for j in shown:
            parts.append("<job>%s%s%s%s%s%s</job>" % (
                el("job-id", j["id"]), el("job-mode", j["mode"]), el("job-result", j["result"]),
                el("color-mode", j["color"]), el("user-name", j["user"]), el("pages", j["pages"])))
        parts.append(el("more-results", "true" if len(found) > len(shown) else "false"))
        return parts

    # --- mfpport (vioComposite*) ---
    def store(self, req):
        return composites.get(text(req, "name"))

    def op_vioCompositeAll(self, req):
        with state_lock:
            s = self.store(req)
            if s is None:
                return [el("result-code", "unsupported-attribute-value")]
            ids = sorted(s)
        return [el("result-code", "ok"), el("num", len(ids))] + [el("id", i) for i in ids]

    def op_vioCompositeNum(self, req):
        with state_lock:
            s = self.store(req)
            if s is None:
                return [el("result-code", "unsupported-attribute-value")]
            return [el("result-code", "ok"), el("num", len(s))]

    def op_vioCompositeNewId(self, req):
        with state_lock:
            s = self.store(req)
            if s is None:
                return [el("result-code", "unsupported-attribute-value")]
            new_id = 1
            while new_id in s:
                new_id += 1
        return [el("result-code", "ok"), el("id", new_id)]

    def op_vioCompositeSet(self, req):
        data = child(req, "data")
        with state_lock:
            s = self.store(req)
            if s is None or data is None:
                return [el("result-code", "unsupported-attribute-value")]
            s[int(text(req, "id", "0"))] = ET.tostring(data, encoding="unicode")
        return [el("result-code", "ok")]

    def op_vioCompositeGet(self, req):
        with state_lock:
            s = self.store(req)
            data = None if s is None else s.get(int(text(req, "id", "0")))
        if data is None:
            return [el("result-code", "unknown-id")]
        return [el("result-code", "ok"), data]

    def op_vioCompositeDelete(self, req):
        with state_lock:
            s = self.store(req)
            if s is None or s.pop(int(text(req, "id", "0")), None) is None:
                return [el("result-code", "unknown-id")]
        return [el("result-code", "ok")]


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument("--port", type=int, default=0)
    args = ap.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Device)
    server.daemon_threads = True
    print("PORT %d" % server.server_address[1], flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    sys.exit(main())
