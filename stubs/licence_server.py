#!/usr/bin/env python3
"""Stand-in for the licence server that NbiotSdkHelper renews the device registration with
(Define.Nbiot_Server_Url). The real one can't be had: this one always refuses. Every POST gets
status 200 and JSON whose Code is not Define.Success_Code, with a Message and no Key; it prints
each post's deviceid, model and time."""
import json
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs


class Refuse(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        form = {k: v[0] for k, v in parse_qs(body).items()}
        print("post deviceid=%s model=%s time=%s" % (form.get("deviceid"), form.get("model"), form.get("time")), flush=True)
        answer = json.dumps({"Code": "403", "Message": "device registration refused"}).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(answer)))
        self.end_headers()
        self.wfile.write(answer)

    do_post = do_POST  # the program sends its method as "post"


if __name__ == "__main__":
    HTTPServer(("127.0.0.1", 8765), Refuse).serve_forever()  # where Define.Nbiot_Server_Url points
