#!/usr/bin/env python3
# Stands in for the Data Cabinet Online storage server that 003 DataCabinetOnlineSDK (DcoAccess) talks to.
# Serves the REST endpoints under /sa/a/cabinet/rest/ and /service_info/service.xml on 127.0.0.1,
# over a folder on disk: each tenant's cabinet is the folder ROOT/<tenantID>.
# Usage: dco_server.py --root DIR --account TENANT:LOGIN:PASSWORD [--account ...] [--port N] [--capacity BYTES]
# A ROOT/service.xml is served as the service document; while it marks the office service
# "maintenance" or "emergency", the REST endpoints answer 503.
# Prints "PORT <n>" once it listens. Point the client at it with DCO_SERVER=http://127.0.0.1:<n>/.
# Replies are XML with <retCode> (0 = success, else the server codes of DcoResponse.ResCode);
# the session is the cookie DCOSESSION (or the sessionID parameter).
import argparse
import http.cookies
import http.server
import os
import shutil
import struct
import sys
import time
import urllib.parse
import uuid
import zlib
from xml.etree import ElementTree
from xml.sax.saxutils import escape

REST = "/sa/a/cabinet/rest/"
SERVICE_XML = "/service_info/service.xml"
SUCCESS, RE_HTTPMETHOD, RE_PARAM, RE_OBJECT, RE_OBJECT_OVERLAP = 0, 40002, 40001, 40003, 40005
RE_CAPACITY_MAX, RE_LOGINAUTH, RE_AUTH_PARAM, RE_SESSION = 40009, 40012, 40015, 49996
RE_ITEMNAME_SUPPRESSION = 42001
ILLEGAL = set('\\/:*?"<>|')
THUMB_WIDTH = {"S": 64, "M": 128, "L": 256}
INTERVAL, MAX_QUEUE = 2000, 1


class Cabinet:
    def __init__(self, root, accounts, capacity):
        self.root = os.path.abspath(root)
        self.accounts = accounts          # (tenant, login) -> password
        self.capacity = capacity
        self.sessions = {}                # token -> (tenant, login)
        for tenant, _ in accounts:
            os.makedirs(os.path.join(self.root, tenant), exist_ok=True)

    def local(self, tenant, path):
        """Cabinet path ("/a/b") -> local path, or None when it leaves the tenant folder."""
        parts = [p for p in (path or "").replace("\\", "/").split("/") if p not in ("", ".")]
        if ".." in parts:
            return None
        return os.path.join(self.root, tenant, *parts)

    def used(self, tenant):
        total = 0
        for d, _, files in os.walk(os.path.join(self.root, tenant)):
            total += sum(os.path.getsize(os.path.join(d, f)) for f in files)
        return total


def stamp(t):
    return time.strftime("%Y/%m/%d %H:%M:%S", time.localtime(t))


def info_xml(local, name):
    st = os.stat(local)
    folder = os.path.isdir(local)
    return ("<info><name>%s</name><isFolder>%s</isFolder><size>%d</size>"
            "<registDataTime>%s</registDataTime><updateDateTime>%s</updateDateTime>"
            "<readOnly>%s</readOnly><deleteUser>true</deleteUser></info>"
            % (escape(name), str(folder).lower(), 0 if folder else st.st_size, stamp(st.st_ctime),
               stamp(st.st_mtime), str(not os.access(local, os.W_OK)).lower()))


def png(width, height, data):
    """A grey PNG whose rows are drawn from the file's bytes (a plain picture of the content)."""
    data = data or b"\0"
    raw = b"".join(b"\0" + bytes(data[(y * width + x) % len(data)] for x in range(width)) for y in range(height))
    chunk = lambda kind, body: struct.pack(">I", len(body)) + kind + body + struct.pack(">I", zlib.crc32(kind + body))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 0, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(raw)) + chunk(b"IEND", b""))


def multipart(body, boundary):
    """Form fields and files of a multipart/form-data body; lines may end in CRLF or LF."""
    fields, files = {}, {}
    for part in body.split(b"--" + boundary)[1:]:
        if part.startswith(b"--"):
            break
        part = part[2:] if part.startswith(b"\r\n") else part[1:]
        crlf, lf = part.find(b"\r\n\r\n"), part.find(b"\n\n")
        sep = b"\r\n\r\n" if crlf != -1 and (lf == -1 or crlf < lf) else b"\n\n"
        head, _, content = part.partition(sep)
        nl = sep[: len(sep) // 2]
        if content.endswith(nl):
            content = content[: -len(nl)]
        disp = [h for h in head.decode("utf-8").splitlines() if h.lower().startswith("content-disposition")][0]
        attrs = dict((k.strip(), v.strip('"')) for k, _, v in (a.partition("=") for a in disp.split(";")[1:]))
        if "filename" in attrs:
            files[attrs["name"]] = (attrs["filename"], content)
        else:
            fields[attrs["name"]] = content.decode("utf-8")
    return fields, files


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    cabinet = None

    def log_message(self, fmt, *args):
        pass

    def reply(self, body, ctype="text/xml; charset=utf-8", cookie=None):
        self.send_response(200)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        if cookie:
            self.send_header("Set-Cookie", "DCOSESSION=%s; Path=/" % cookie)
        self.end_headers()
        self.wfile.write(body)

    def result(self, code, inner="", cookie=None):
        xml = '<?xml version="1.0" encoding="UTF-8"?><response><retCode>%d</retCode>%s</response>' % (code, inner)
        self.reply(xml.encode("utf-8"), cookie=cookie)

    def do_GET(self):
        self.handle_request("GET")

    def do_POST(self):
        self.handle_request("POST")

    def handle_request(self, method):
        url = urllib.parse.urlsplit(self.path)
        params = {k: v[-1] for k, v in urllib.parse.parse_qs(url.query, keep_blank_values=True).items()}
        files = {}
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        ctype = self.headers.get("Content-Type", "")
        if ctype.startswith("multipart/form-data"):
            fields, files = multipart(body, ctype.split("boundary=", 1)[1].strip('"').encode("ascii"))
            params.update(fields)
        elif body:
            params.update({k: v[-1] for k, v in urllib.parse.parse_qs(body.decode("utf-8"), keep_blank_values=True).items()})
        if url.path == SERVICE_XML:
            return self.service_info()
        if not url.path.startswith(REST):
            self.send_error(404)
            return
        if self.in_maintenance():
            self.send_error(503)
            return
        name = url.path[len(REST):]
        posts = {"login", "logout", "Makefolder", "rename", "delete", "move", "UploadFile"}
        gets = {"loginUser", "metadata", "DownloadFile", "Downloadthumbnail", "capacity"}
        if name not in posts | gets:
            self.send_error(404)
            return
        if (method == "POST") != (name in posts):
            return self.result(RE_HTTPMETHOD)
        if name == "login":
            return self.login(params)
        cookies = http.cookies.SimpleCookie(self.headers.get("Cookie", ""))
        token = cookies["DCOSESSION"].value if "DCOSESSION" in cookies else params.get("sessionID")
        session = self.cabinet.sessions.get(token)
        if session is None:
            return self.result(RE_SESSION)
        getattr(self, "op_" + name)(session, params, files, token)

    def service_info(self):
        path = os.path.join(self.cabinet.root, "service.xml")
        if os.path.exists(path):
            with open(path, "rb") as f:
                return self.reply(f.read())
        self.reply(b'<?xml version="1.0" encoding="UTF-8"?><services><service type="office" status="normal"/></services>')

    def in_maintenance(self):
        """True while ROOT/service.xml marks the office service "maintenance" or "emergency"."""
        path = os.path.join(self.cabinet.root, "service.xml")
        if not os.path.exists(path):
            return False
        services = ElementTree.parse(path).getroot().findall("service")
        return any(e.get("type") == "office" and e.get("status") in ("maintenance", "emergency") for e in services)

    def login(self, p):
        tenant, login, password = p.get("tenantID"), p.get("loginName"), p.get("password")
        if not tenant or not login or password is None:
            return self.result(RE_AUTH_PARAM)
        if self.cabinet.accounts.get((tenant, login)) != password:
            return self.result(RE_LOGINAUTH)
        token = uuid.uuid4().hex
        self.cabinet.sessions[token] = (tenant, login)
        self.result(SUCCESS, "<sessionID>%s</sessionID><isAdministrator>false</isAdministrator>"
                    "<interval>%d</interval><maxQueue>%d</maxQueue>" % (token, INTERVAL, MAX_QUEUE), cookie=token)

    def op_logout(self, session, p, files, token):
        del self.cabinet.sessions[token]
        self.result(SUCCESS)

    def op_loginUser(self, session, p, files, token):
        self.result(SUCCESS, "<userName>%s</userName><isAdministrator>false</isAdministrator>"
                    "<interval>%d</interval><maxQueue>%d</maxQueue>" % (escape(session[1]), INTERVAL, MAX_QUEUE))

    def op_capacity(self, session, p, files, token):
        self.result(SUCCESS, "<capacity>%d</capacity><used>%d</used>"
                    % (self.cabinet.capacity, self.cabinet.used(session[0])))

    def op_metadata(self, session, p, files, token):
        local = self.cabinet.local(session[0], p.get("path"))
        if local is None:
            return self.result(RE_PARAM)
        if not os.path.isdir(local):
            return self.result(RE_OBJECT)
        order = p.get("order") or "NU"
        key = {"N": lambda n: n.lower(), "U": lambda n: os.path.getsize(os.path.join(local, n)),
               "E": lambda n: os.stat(os.path.join(local, n)).st_ctime}.get(order[0], lambda n: n.lower())
        names = sorted(os.listdir(local), key=key, reverse=order.endswith("D"))
        own = os.path.basename(local.rstrip("/")) if local != os.path.join(self.cabinet.root, session[0]) else "/"
        children = "".join(info_xml(os.path.join(local, n), n) for n in names)
        self.result(SUCCESS, "<result>%s<childInfoList>%s</childInfoList></result>" % (info_xml(local, own), children))

    def checked_name(self, name):
        if not name or any(c in ILLEGAL for c in name):
            return RE_ITEMNAME_SUPPRESSION
        return SUCCESS

    def op_Makefolder(self, session, p, files, token):
        parent = self.cabinet.local(session[0], p.get("path"))
        if parent is None:
            return self.result(RE_PARAM)
        if self.checked_name(p.get("name")) != SUCCESS:
            return self.result(RE_ITEMNAME_SUPPRESSION)
        if not os.path.isdir(parent):
            return self.result(RE_OBJECT)
        target = os.path.join(parent, p["name"])
        if os.path.exists(target):
            return self.result(RE_OBJECT_OVERLAP)
        os.mkdir(target)
        self.result(SUCCESS)

    def op_rename(self, session, p, files, token):
        local = self.cabinet.local(session[0], p.get("path"))
        if local is None or local == os.path.join(self.cabinet.root, session[0]):
            return self.result(RE_PARAM)
        if self.checked_name(p.get("name")) != SUCCESS:
            return self.result(RE_ITEMNAME_SUPPRESSION)
        if not os.path.exists(local):
            return self.result(RE_OBJECT)
        target = os.path.join(os.path.dirname(local), p["name"])
        if os.path.exists(target):
            return self.result(RE_OBJECT_OVERLAP)
        os.rename(local, target)
        self.result(SUCCESS)

    def op_delete(self, session, p, files, token):
        local = self.cabinet.local(session[0], p.get("path"))
        if local is None or local == os.path.join(self.cabinet.root, session[0]):
            return self.result(RE_PARAM)
        if not os.path.exists(local):
            return self.result(RE_OBJECT)
        shutil.rmtree(local) if os.path.isdir(local) else os.remove(local)
        self.result(SUCCESS)

    def op_move(self, session, p, files, token):
        # "to" names a folder to move into, or else the new path of the item.
        src, dst = self.cabinet.local(session[0], p.get("from")), self.cabinet.local(session[0], p.get("to"))
        if src is None or dst is None or src == os.path.join(self.cabinet.root, session[0]):
            return self.result(RE_PARAM)
        if not os.path.exists(src):
            return self.result(RE_OBJECT)
        if os.path.isdir(dst):
            dst = os.path.join(dst, os.path.basename(src))
        if not os.path.isdir(os.path.dirname(dst)):
            return self.result(RE_OBJECT)
        if os.path.exists(dst):
            return self.result(RE_OBJECT_OVERLAP)
        shutil.move(src, dst)
        self.result(SUCCESS)

    def op_UploadFile(self, session, p, files, token):
        folder = self.cabinet.local(session[0], p.get("path"))
        if folder is None or "registFile" not in files:
            return self.result(RE_PARAM)
        filename, content = files["registFile"]
        if self.checked_name(filename) != SUCCESS:
            return self.result(RE_ITEMNAME_SUPPRESSION)
        if not os.path.isdir(folder):
            return self.result(RE_OBJECT)
        target = os.path.join(folder, filename)
        if os.path.exists(target) and (p.get("update") or "").lower() != "true":
            return self.result(RE_OBJECT_OVERLAP)
        old = os.path.getsize(target) if os.path.isfile(target) else 0
        if self.cabinet.used(session[0]) - old + len(content) > self.cabinet.capacity:
            return self.result(RE_CAPACITY_MAX)
        with open(target, "wb") as f:
            f.write(content)
        self.result(SUCCESS)

    def op_DownloadFile(self, session, p, files, token):
        local = self.cabinet.local(session[0], p.get("path"))
        if local is None:
            return self.result(RE_PARAM)
        if not os.path.isfile(local):
            return self.result(RE_OBJECT)
        with open(local, "rb") as f:
            self.reply(f.read(), "application/octet-stream")

    def op_Downloadthumbnail(self, session, p, files, token):
        local = self.cabinet.local(session[0], p.get("path"))
        width = THUMB_WIDTH.get(p.get("size"))
        if local is None or width is None:
            return self.result(RE_PARAM)
        if not os.path.isfile(local):
            return self.result(RE_OBJECT)
        with open(local, "rb") as f:
            self.reply(png(width, width * 3 // 4, f.read(width * width)), "image/png")


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument("--root", required=True)
    ap.add_argument("--account", action="append", default=[], help="TENANT:LOGIN:PASSWORD")
    ap.add_argument("--port", type=int, default=0)
    ap.add_argument("--capacity", type=int, default=1 << 30)
    a = ap.parse_args()
    accounts = {}
    for acc in a.account:
        tenant, login, password = acc.split(":", 2)
        accounts[(tenant, login)] = password
    Handler.cabinet = Cabinet(a.root, accounts, a.capacity)
    server = http.server.ThreadingHTTPServer(("127.0.0.1", a.port), Handler)
    print("PORT %d" % server.server_address[1], flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    sys.exit(main())
