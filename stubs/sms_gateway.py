#!/usr/bin/env python3
"""Stand-in for the SMS gateway (http://ws.sms-gateway.example/EmailSend_Service.aspx), an outside
server that can't be had here. It is no part of the program: it lets its two screens run.

    python3 stubs/sms_gateway.py PORT USER:PASS:BALANCE [USER:PASS:BALANCE ...]

Serves on 127.0.0.1:PORT the POSTs for .../EmailSend_Service.aspx, also in the proxy form that
Mono sends under http_proxy, with a form-urlencoded body. Balances live in memory.
  Cate=3  the account's balance; -1 for an unknown user or a wrong password.
  Cate=4  sends Content to each number of Mobile (comma-separated, taken as given) at a cost of
          numbers x ceil(characters / 65): prints MOBILE<TAB>CONTENT a message and answers 1,
          or answers 0 and takes nothing off.
"""
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, urlsplit

accounts = {}
for account in sys.argv[2:]:
    user, password, balance = account.split(":")
    accounts[user] = [password, int(balance)]
lock = threading.Lock()


def answer(form):
    account = accounts.get(form.get("User"))
    if account is None or account[0] != form.get("Pass"):
        return "-1" if form.get("Cate") == "3" else "0"
    if form.get("Cate") == "3":
        return str(account[1])
    if form.get("Cate") == "4":
        content = form.get("Content", "")
        mobiles = [m for m in form.get("Mobile", "").split(",") if m]
        cost = len(mobiles) * -(-len(content) // 65)
        if cost <= account[1]:
            account[1] -= cost
            for mobile in mobiles:
                print(mobile + "\t" + content, flush=True)
            return "1"
    return "0"


class Gateway(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        if not urlsplit(self.path).path.endswith("/EmailSend_Service.aspx"):
            self.send_error(404)
            return
        form = dict(parse_qsl(body, keep_blank_values=True))
        with lock:
            data = answer(form).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Gateway).serve_forever()
