#!/bin/bash
# 安装缺少的Debian包，构建，启动MariaDB和站点（http://127.0.0.1:8080/）
set -e
cd "$(dirname "$0")"
root=$PWD/src
pk="mono-fastcgi-server4 mono-devel libgdiplus nginx-light mariadb-server mariadb-client curl file"
dpkg -s $pk >/dev/null 2>&1 || { apt-get update; DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $pk; }
dotnet build -c Release -nologo -v q
mkdir -p src/ProjectPics src/App_Data
mysqladmin ping >/dev/null 2>&1 || service mariadb start >/tmp/wa-mariadb.log 2>&1 </dev/null
mysql -e "USE wa" 2>/dev/null || mysql < db/schema.sql
pkill -f fastcgi-mono-server4 || true
nginx -s stop -c /tmp/wa-nginx.conf 2>/dev/null || true
cat > /tmp/wa-nginx.conf <<CONF
user root;
pid /tmp/wa-nginx.pid;
events {}
http {
    client_max_body_size 20m;
    server {
        listen 127.0.0.1:8080;
        root $root;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
setsid fastcgi-mono-server4 /applications=/:$root /socket=tcp:127.0.0.1:9000 >/tmp/wa-fastcgi.log 2>&1 < /dev/null &
sleep 1; nginx -c /tmp/wa-nginx.conf >/dev/null 2>&1 </dev/null
for i in $(seq 60); do curl -sf -o /dev/null http://127.0.0.1:8080/Account/Login.aspx && exit 0; sleep 2; done
echo "site did not start"; exit 1
