#!/bin/bash
# Builds and serves the 估列審定 module on 127.0.0.1: PostgreSQL (port from web.config's connection string,
# database reloaded from db/), fastcgi-mono-server4 and nginx (port WEB_PORT, default 8086).
# usage: bash run.sh start | stop | test | install
set -e
cd "$(dirname "$0")"
WEB=$PWD/src/WebModule/UI/actEstimateAudit.Web
RUN=/tmp/actEstimateAudit
PG=/usr/lib/postgresql/15/bin
WEB_PORT=${WEB_PORT:-8086}
FCGI_PORT=${FCGI_PORT:-9086}
PG_PORT=$(grep -o 'Port=[0-9]*' $WEB/web.config | cut -d= -f2)
URL=http://127.0.0.1:$WEB_PORT/FrmactEstimateAudit_actPay/Default.aspx

install() {
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete mono-fastcgi-server4 nginx-light postgresql-15
}

start() {
  [ -x $PG/pg_ctl ] && command -v fastcgi-mono-server4 nginx >/dev/null || install
  stop
  dotnet build -nologo -v q $WEB
  mkdir -p $RUN && chown postgres $RUN
  [ -d $RUN/pg ] || runuser -u postgres -- $PG/initdb -A trust -U postgres -D $RUN/pg >/dev/null
  runuser -u postgres -- $PG/pg_ctl -D $RUN/pg -l $RUN/pg.log -w -o "-p $PG_PORT -c listen_addresses=127.0.0.1 -k $RUN" start
  psql="psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p $PG_PORT -U postgres"
  $psql -c 'drop database if exists actestimateaudit' -c 'create database actestimateaudit'
  $psql -d actestimateaudit -f db/schema.sql -f db/data.sql
  fastcgi-mono-server4 /applications=/:$WEB /socket=tcp:127.0.0.1:$FCGI_PORT >$RUN/fcgi.log 2>&1 &
  echo $! >$RUN/fcgi.pid
  cat >$RUN/nginx.conf <<CONF
user root;
pid $RUN/nginx.pid;
error_log $RUN/nginx.log;
events {}
http {
  server {
    listen 127.0.0.1:$WEB_PORT;
    root $WEB;
    location / {
      index Default.aspx;
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
  nginx -c $RUN/nginx.conf
  for i in $(seq 120); do curl -sf "$URL?MenuID=EA01" >/dev/null && break; sleep 1; done
  echo "open $URL?MenuID=EA01 (or MenuID=EA02 for 委辦)"
}

stop() {
  [ -f $RUN/nginx.pid ] && nginx -c $RUN/nginx.conf -s stop 2>/dev/null || true
  [ -f $RUN/fcgi.pid ] && kill $(cat $RUN/fcgi.pid) 2>/dev/null || true
  rm -f $RUN/fcgi.pid $RUN/nginx.pid
  [ -f $RUN/pg/postmaster.pid ] && runuser -u postgres -- $PG/pg_ctl -D $RUN/pg -m fast stop || true
}

case "$1" in
  stop) stop ;;
  install) install ;;
  test) start; trap stop EXIT; ACT_URL=$URL dotnet test tests ;;
  *) start ;;
esac
