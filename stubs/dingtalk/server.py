# Stand-in for the DingTalk open API on 127.0.0.1: serves the departments and staff of data.json, issues access tokens
# only for the app key and secret, turns a sign-in code into the staff member's unionid when the request is signed with
# HMAC-SHA256 of the timestamp under the sign-in app's secret, and records every work notice sent (one JSON line each).
# /connect/oauth2/sns_authorize and /connect/qrconnect ?userid=..&redirect_uri=.. stand for the staff member's sign-in in
# DingTalk: they issue a one-time code and send the browser back to redirect_uri.
# Usage: server.py <port> <data.json> <notices file>
import base64, hashlib, hmac, json, secrets, sys, threading, time
from http.server import ThreadingHTTPServer, BaseHTTPRequestHandler
from urllib.parse import urlparse, parse_qs, urlencode

port, data_file, notices_file = int(sys.argv[1]), sys.argv[2], sys.argv[3]
data = json.load(open(data_file, encoding='utf-8'))
tokens, codes, lock = set(), {}, threading.Lock()


def user_by(key, value):
    return next((u for u in data['users'] if u[key] == value), None)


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
        self.handle_call({})

    def do_POST(self):
        self.handle_call(json.loads(self.rfile.read(int(self.headers.get('Content-Length', 0))) or b'{}'))

    def handle_call(self, body):
        url = urlparse(self.path)
        q = {k: v[0] for k, v in parse_qs(url.query).items()}
        path = url.path
        if path in ('/connect/oauth2/sns_authorize', '/connect/qrconnect'):
            user = user_by('userid', q.get('userid'))
            if q.get('appid') != data['login_appid'] or user is None:
                return self.reply({'errcode': 40001, 'errmsg': 'unknown app or user'})
            code = secrets.token_hex(16)
            with lock:
                codes[code] = user['unionid']
            target = q['redirect_uri'] + ('&' if '?' in q['redirect_uri'] else '?') + urlencode({'code': code, 'state': q.get('state', '')})
            return self.reply({}, 302, [('Location', target)])
        if path == '/sns/getuserinfo_bycode':
            expected = base64.b64encode(hmac.new(data['login_secret'].encode(), q.get('timestamp', '').encode(), hashlib.sha256).digest()).decode()
            if q.get('accessKey') != data['login_appid'] or q.get('signature') != expected or abs(time.time() * 1000 - int(q.get('timestamp') or 0)) > 60000:
                return self.reply({'errcode': 853002, 'errmsg': 'signature check failed'})
            with lock:
                unionid = codes.pop(body.get('tmp_auth_code'), None)
            if unionid is None:
                return self.reply({'errcode': 40078, 'errmsg': 'no such tmp_auth_code'})
            user = user_by('unionid', unionid)
            return self.reply({'errcode': 0, 'errmsg': 'ok', 'user_info': {'nick': user['name'], 'unionid': unionid, 'openid': 'o-' + user['userid']}})
        if path == '/gettoken':
            if q.get('appkey') != data['appkey'] or q.get('appsecret') != data['appsecret']:
                return self.reply({'errcode': 40089, 'errmsg': 'invalid appkey or appsecret'})
            token = secrets.token_hex(20)
            with lock:
                tokens.add(token)
            return self.reply({'errcode': 0, 'errmsg': 'ok', 'access_token': token, 'expires_in': 7200})
        if q.get('access_token') not in tokens:
            return self.reply({'errcode': 88, 'errmsg': 'invalid access_token'})
        if path == '/topapi/v2/department/listsub':
            return self.reply({'errcode': 0, 'errmsg': 'ok', 'result': [d for d in data['departments'] if d['parent_id'] == body.get('dept_id')]})
        if path == '/topapi/v2/user/list':
            users = [u for u in data['users'] if body.get('dept_id') in u['dept_id_list']]
            cursor, size = int(body.get('cursor', 0)), int(body.get('size', 100))
            page = users[cursor:cursor + size]
            more = cursor + size < len(users)
            return self.reply({'errcode': 0, 'errmsg': 'ok', 'result': {'has_more': more, 'next_cursor': cursor + size if more else None, 'list': page}})
        if path == '/topapi/user/getbyunionid':
            user = user_by('unionid', body.get('unionid'))
            if user is None:
                return self.reply({'errcode': 60121, 'errmsg': 'user not found'})
            return self.reply({'errcode': 0, 'errmsg': 'ok', 'result': {'contact_type': 0, 'userid': user['userid']}})
        if path == '/topapi/v2/user/get':
            user = user_by('userid', body.get('userid'))
            if user is None:
                return self.reply({'errcode': 60121, 'errmsg': 'user not found'})
            return self.reply({'errcode': 0, 'errmsg': 'ok', 'result': user})
        if path == '/topapi/message/corpconversation/asyncsend_v2':
            with lock, open(notices_file, 'a', encoding='utf-8') as f:
                f.write(json.dumps(body, ensure_ascii=False) + '\n')
            return self.reply({'errcode': 0, 'errmsg': 'ok', 'task_id': secrets.randbelow(10 ** 9)})
        self.reply({'errcode': 404, 'errmsg': 'unknown api ' + path}, 404)

    def log_message(self, *args):
        pass


ThreadingHTTPServer(('127.0.0.1', port), Handler).serve_forever()
