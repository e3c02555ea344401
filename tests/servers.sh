#!/usr/bin/env bash
# Starts the Subversion servers the worker tests (WorkerTests.cs) reach, each on 127.0.0.1 with a repository
# holding /trunk:
#  - svnserve on port 3690 (svn://127.0.0.1:3690/repo), login required: user alice, password secret;
#  - Apache with mod_dav_svn over https on port 8443 (https://127.0.0.1:8443/svn/repo), with a
#    self-signed certificate issued for "localhost" (so svn asks whether to trust it).
set -euo pipefail
D=${TMPDIR:-/tmp}/privelix-test-servers
for pid in "$D/svnserve.pid" "$D/httpd.pid"; do
  [ -f "$pid" ] && kill "$(cat "$pid")" 2>/dev/null || true
done
sleep 0.5
rm -rf "$D" && mkdir -p "$D/svnserve" "$D/dav"

svnadmin create "$D/svnserve/repo"
svn mkdir -q -m init "file://$D/svnserve/repo/trunk"
printf '[general]\nanon-access = none\nauth-access = write\npassword-db = passwd\nrealm = PriveLix tests\n' > "$D/svnserve/repo/conf/svnserve.conf"
printf '[users]\nalice = secret\n' > "$D/svnserve/repo/conf/passwd"
svnserve -d -r "$D/svnserve" --listen-host 127.0.0.1 --listen-port 3690 --pid-file "$D/svnserve.pid"

svnadmin create "$D/dav/repo"
svn mkdir -q -m init "file://$D/dav/repo/trunk"
chown -R www-data:www-data "$D/dav"
openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=localhost -keyout "$D/key.pem" -out "$D/cert.pem" 2>/dev/null
M=/usr/lib/apache2/modules
cat > "$D/httpd.conf" <<EOF
ServerName 127.0.0.1
Listen 127.0.0.1:8443
PidFile $D/httpd.pid
DefaultRuntimeDir $D
ErrorLog $D/error.log
User www-data
Group www-data
LoadModule mpm_prefork_module $M/mod_mpm_prefork.so
LoadModule authz_core_module $M/mod_authz_core.so
LoadModule socache_shmcb_module $M/mod_socache_shmcb.so
LoadModule ssl_module $M/mod_ssl.so
LoadModule dav_module $M/mod_dav.so
LoadModule dav_svn_module $M/mod_dav_svn.so
SSLEngine on
SSLCertificateFile $D/cert.pem
SSLCertificateKeyFile $D/key.pem
<Location /svn>
  DAV svn
  SVNParentPath $D/dav
  Require all granted
</Location>
EOF
apache2 -f "$D/httpd.conf" -k start

for i in $(seq 50); do
  if svn info --non-interactive --username alice --password secret --no-auth-cache svn://127.0.0.1:3690/repo >/dev/null 2>&1 &&
     svn info --non-interactive --trust-server-cert-failures=unknown-ca,cn-mismatch https://127.0.0.1:8443/svn/repo >/dev/null 2>&1; then
    exit 0
  fi
  sleep 0.2
done
echo "servers did not answer; see $D/error.log" >&2
exit 1
