# Stand-in for the WeCom server API on 127.0.0.1: serves the departments and staff of data.json, issues access tokens
# only for the corp id and its secrets, answers the OAuth code of a staff member with the UserId, and records every
# app message sent (one JSON line each) in the messages file.
# /connect/oauth2/authorize?userid=..&redirect_uri=.. stands for the staff member's sign-in in the WeCom client: it
# issues a one-time code and sends the browser back to redirect_uri.
# Usage: server.py <port> <data.json> <messages file>
import json, secrets, sys, threading
from http.server import ThreadingHTTPServer, BaseHTTPRequestHandler
from urllib.parse import urlparse, parse_qs, urlencode

port, data_file, messages_file = int(sys.argv[1]), sys.argv[2], sys.argv[3]
data = json.load(open(data_file, encoding='utf-8'))
tokens, codes, lock = {}, {}, threading.Lock()


def subtree(dept_id):
    ids = {dept_id}
    changed = True
    while changed:
        more = {d['id'] for d in data['departments'] if d['parentid'] in ids}
        changed = not more <= ids
        ids |= more
    return ids


class Handler(BaseHTTPRequestHandler):
    def reply(self, obj, status=200, headers=()):
        body = json.dumps(obj, ensure_ascii=False).encode('utf-8')
        self.send_response(status)
        for k, v in headers:
            self.send_header(k, v)
        self.send_header('Content-Type', 'application/json; charset=utf-8')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        self.handle_call(None)

    def do_POST(self):
        self.handle_call(self.rfile.read(int(self.headers.get('Content-Length', 0))))

    def handle_call(self, body):
        url = urlparse(self.path)
        q = {k: v[0] for k, v in parse_qs(url.query).items()}
        path = url.path.replace('/cgi-bin/', '/')
        if path == '/connect/oauth2/authorize':
            user = next((u for u in data['users'] if u['userid'] == q.get('userid')), None)
            if user is None:
                return self.reply({'errcode': 60111, 'errmsg': 'userid not found'})
            code = secrets.token_hex(16)
            with lock:
                codes[code] = user['userid']
            target = q['redirect_uri'] + ('&' if '?' in q['redirect_uri'] else '?') + urlencode({'code': code, 'state': q.get('state', '')})
            return self.reply({}, 302, [('Location', target)])
        if path == '/gettoken':
            kind = data['secrets'].get(q.get('corpsecret'))
            if q.get('corpid') != data['corpid'] or kind is None:
                return self.reply({'errcode': 40001, 'errmsg': 'invalid credential'})
            token = secrets.token_hex(20)
            with lock:
                tokens[token] = kind
            return self.reply({'errcode': 0, 'errmsg': 'ok', 'access_token': token, 'expires_in': 7200})
        if q.get('access_token') not in tokens:
            return self.reply({'errcode': 40014, 'errmsg': 'invalid access_token'})
        if path == '/department/list':
            return self.reply({'errcode': 0, 'errmsg': 'ok', 'department': data['departments']})
        if path == '/user/list':
            depts = subtree(int(q.get('department_id', 1)))
            users = [u for u in data['users'] if set(u['department']) & depts]
            return self.reply({'errcode': 0, 'errmsg': 'ok', 'userlist': users})
        if path == '/user/get':
            user = next((u for u in data['users'] if u['userid'] == q.get('userid')), None)
            if user is None:
                return self.reply({'errcode': 60111, 'errmsg': 'userid not found'})
            return self.reply(dict(user, errcode=0, errmsg='ok'))
        if path == '/user/getuserinfo':
            with lock:
                userid = codes.pop(q.get('code'), None)
            if userid is None:
                return self.reply({'errcode': 40029, 'errmsg': 'invalid code'})
            return self.reply({'errcode': 0, 'errmsg': 'ok', 'UserId': userid, 'DeviceId': ''})
        if path == '/message/send' and body is not None:
            if tokens[q['access_token']] != 'app':
                return self.reply({'errcode': 48002, 'errmsg': 'api forbidden'})
            message = json.loads(body)
            with lock, open(messages_file, 'a', encoding='utf-8') as f:
                f.write(json.dumps(message, ensure_ascii=False) + '\n')
            return self.reply({'errcode': 0, 'errmsg': 'ok', 'invaliduser': ''})
        self.reply({'errcode': 404, 'errmsg': 'unknown api ' + path}, 404)

    def log_message(self, *args):
        pass


ThreadingHTTPServer(('127.0.0.1', port), Handler).serve_forever()
