#!/usr/bin/env bash
# Arranca o serviço em http://127.0.0.1:8080: base de dados, compilação, fastcgi-mono-server4 e nginx (Ctrl+C pára).
set -euo pipefail
top=$(cd "$(dirname "$0")" && pwd)
bash "$top/db/up.sh"
dotnet build "$top/src" -c Release -v q -nologo
tmp=$(mktemp -d)
sed -e "s|@TMP@|$tmp|g" -e "s|@ROOT@|$top/src|g" "$top/nginx.conf" > "$tmp/nginx.conf"
fastcgi-mono-server4 --applications "/:$top/src" --socket=tcp:127.0.0.1:9000 &
trap 'kill $! 2>/dev/null' EXIT
nginx -c "$tmp/nginx.conf"
