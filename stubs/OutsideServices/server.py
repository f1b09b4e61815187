#!/usr/bin/env python3
"""Stand-in for the outside services the site calls; serves 127.0.0.1 only.

    python3 server.py PORT SMS_LOG PAY_KEY

- WeChat mini-program API, a sign-in service (plain stand-in):
  GET /sns/jscode2session derives openid, unionid and session_key from the code it is given and
  refuses an empty or unknown code (anything but 4-64 letters and digits) with an errcode;
  GET /cgi-bin/token issues an access token; POST /wxa/getwxacodeunlimit returns a blank PNG for a
  token it issued.
- WeChat Pay unified order, billing (plain stand-in that answers unpaid): POST /pay/unifiedorder
  checks the MD5 sign made with PAY_KEY and returns a prepay_id. Nothing ever marks an order paid.
- SMS gateway (small working replacement): POST /sms/send with phone and code appends the message
  to SMS_LOG and answers OK, or an error code for a malformed phone number.
"""
import hashlib, json, re, secrets, struct, sys, time, zlib
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

PORT, SMS_LOG, PAY_KEY = int(sys.argv[1]), sys.argv[2], sys.argv[3]
tokens = set()


def digest(*parts):
    return hashlib.sha1("|".join(parts).encode()).hexdigest()


def blank_png(size):
    row = b"\x00" + b"\xff\xff\xff" * size
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", size, size, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(row * size)) + chunk(b"IEND", b""))


def pay_sign(fields):
    text = "&".join(k + "=" + v for k, v in sorted(fields.items()) if v and k != "sign")
    return hashlib.md5((text + "&key=" + PAY_KEY).encode()).hexdigest().upper()


class Handler(BaseHTTPRequestHandler):
    def send(self, status, body, kind="application/json"):
        data = body if isinstance(body, bytes) else body.encode()
        self.send_response(status)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urlparse(self.path)
        q = {k: v[0] for k, v in parse_qs(url.query).items()}
        if not q.get("appid") or not q.get("secret"):
            return self.send(200, json.dumps({"errcode": 40013, "errmsg": "invalid appid"}))
        if url.path == "/sns/jscode2session":
            code = q.get("js_code", "")
            if not re.fullmatch(r"[A-Za-z0-9]{4,64}", code):
                return self.send(200, json.dumps({"errcode": 40029, "errmsg": "invalid code"}))
            return self.send(200, json.dumps({"openid": "o" + digest(q["appid"], code)[:27],
                                              "unionid": "u" + digest("union", code)[:27],
                                              "session_key": digest("session", code)[:24]}))
        if url.path == "/cgi-bin/token":
            token = secrets.token_hex(16)
            tokens.add(token)
            return self.send(200, json.dumps({"access_token": token, "expires_in": 7200}))
        self.send(404, json.dumps({"errcode": 404, "errmsg": "not found"}))

    def do_POST(self):
        url = urlparse(self.path)
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        if url.path == "/wxa/getwxacodeunlimit":
            if parse_qs(url.query).get("access_token", [""])[0] not in tokens:
                return self.send(400, json.dumps({"errcode": 40001, "errmsg": "invalid credential"}))
            width = int(json.loads(body or b"{}").get("width", 430))
            return self.send(200, blank_png(max(1, min(width, 1280))), "image/png")
        if url.path == "/pay/unifiedorder":
            fields = {e.tag: (e.text or "") for e in ET.fromstring(body)}
            if fields.get("sign") != pay_sign(fields):
                answer = {"return_code": "FAIL", "return_msg": "签名错误"}
            else:
                answer = {"return_code": "SUCCESS", "result_code": "SUCCESS", "trade_type": fields.get("trade_type", ""),
                          "prepay_id": "wx" + time.strftime("%Y%m%d%H%M%S") + secrets.token_hex(8)}
            xml = "".join("<%s><![CDATA[%s]]></%s>" % (k, v, k) for k, v in answer.items())
            return self.send(200, "<xml>" + xml + "</xml>", "text/xml")
        if url.path == "/sms/send":
            form = {k: v[0] for k, v in parse_qs(body.decode()).items()}
            phone = form.get("phone", "")
            if not re.fullmatch(r"1\d{10}", phone):
                return self.send(200, "ERR_PHONE", "text/plain")
            with open(SMS_LOG, "a", encoding="utf-8") as log:
                log.write("%s %s %s\n" % (time.strftime("%Y-%m-%d %H:%M:%S"), phone, form.get("code", "")))
            return self.send(200, "OK", "text/plain")
        self.send(404, json.dumps({"errcode": 404, "errmsg": "not found"}))

    def log_message(self, *args):
        pass


ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
