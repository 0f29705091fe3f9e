#!/bin/bash
# Builds and runs the site: ./run.sh start (serve until stopped) or ./run.sh test (start, run the tests, stop)
set -e
cd "$(dirname "$0")"
ROOT=$PWD
RUN=$ROOT/.run


start() {
    rm -rf "$RUN"; mkdir -p "$RUN/logs" "$RUN/temp"
    dotnet build Kbase.csproj -nologo -v q
    dotnet build stubs/sqlserver/SqlServerStandIn.csproj -nologo -v q -o "$RUN/sqlserver"
    # SQL Server stand-in on 127.0.0.1:14330, on a new data file with the schema installed
    dotnet "$RUN/sqlserver/SqlServerStandIn.dll" "$RUN/kbase.db" 14330 site/app_data/kbase.sql
    dotnet "$RUN/sqlserver/SqlServerStandIn.dll" "$RUN/kbase.db" 14330 > "$RUN/logs/sqlserver.log" 2>&1 &
    echo $! > "$RUN/sqlserver.pid"
    # mail: Debian's aiosmtpd on 127.0.0.1:2525 keeps every message received in .run/mail (Maildir)
    /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$RUN/mail" > "$RUN/logs/smtp.log" 2>&1 &
    echo $! > "$RUN/smtp.pid"
    # Exchange Web Services stand-in on 127.0.0.1:8091 for the account in app_data/email.xml; messages kept in .run/ews
    dotnet build stubs/ews/EwsStandIn.csproj -nologo -v q -o "$RUN/ews-bin"
    dotnet "$RUN/ews-bin/EwsStandIn.dll" 8091 "$RUN/ews" ewsuser ewspass CORP > "$RUN/logs/ews.log" 2>&1 &
    echo $! > "$RUN/ews.pid"
    # WeCom API stand-in on 127.0.0.1:8092 (app_data/qywx_config.xml's ApiUrl); app messages recorded in .run/wecom-messages.jsonl
    /usr/bin/python3 stubs/wecom/server.py 8092 stubs/wecom/data.json "$RUN/wecom-messages.jsonl" > "$RUN/logs/wecom.log" 2>&1 &
    echo $! > "$RUN/wecom.pid"
    # DingTalk API stand-in on 127.0.0.1:8093 (app_data/dd_config.xml's ApiUrl); work notices recorded in .run/dingtalk-notices.jsonl
    /usr/bin/python3 stubs/dingtalk/server.py 8093 stubs/dingtalk/data.json "$RUN/dingtalk-notices.jsonl" > "$RUN/logs/dingtalk.log" 2>&1 &
    echo $! > "$RUN/dingtalk.pid"
    # directory: Debian's slapd on 127.0.0.1:3389 for the domain corp.local, loaded with stubs/ldap/staff.ldif
    mkdir -p "$RUN/ldap"
    sed "s|@RUN@|$RUN|g; s|@STUBS@|$ROOT/stubs/ldap|g" stubs/ldap/slapd.conf > "$RUN/slapd.conf"
    slapadd -q -f "$RUN/slapd.conf" -l stubs/ldap/staff.ldif
    slapd -f "$RUN/slapd.conf" -h ldap://127.0.0.1:3389/
    mkdir -p site/temp
    # no file watching: a saved web.config would restart the site and lose the request that meets the restart;
    # the settings pages read web.config afresh on every request instead
    MONO_MANAGED_WATCHER=disabled fastcgi-mono-server4 /applications=/:"$ROOT/site" /socket=tcp:127.0.0.1:9000 /printlog=false > "$RUN/logs/fastcgi.log" 2>&1 &
    echo $! > "$RUN/fastcgi.pid"
    nginx -p "$RUN" -c "$ROOT/conf/nginx.conf" > "$RUN/logs/nginx.out" 2>&1 &
    echo $! > "$RUN/nginx.pid"
    for i in $(seq 1 60); do
        curl -s -o /dev/null http://127.0.0.1:8080/deny.aspx && return 0
        sleep 1
    done
    echo "site did not start" >&2; return 1
}

stop() {
    for f in "$RUN"/*.pid; do [ -f "$f" ] && kill "$(cat "$f")" 2>/dev/null || true; done
}

case "$1" in
    start)
        trap stop EXIT INT TERM
        start
        echo "serving http://127.0.0.1:8080/"
        wait ;;
    test)
        trap stop EXIT
        start
        dotnet test tests/Kbase.Tests.csproj -nologo ;;
    *) echo "usage: $0 start|test" >&2; exit 2 ;;
esac
