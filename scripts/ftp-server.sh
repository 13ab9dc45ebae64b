#!/usr/bin/env bash
# Sets up and starts the local FTP server (Debian's vsftpd) that src/appsetting.config points at:
# its user, password and port, chrooted to /srv/ftpclient, which holds the remote upload, temp
# and download folders. Run as root; a server it started before is replaced.
set -e
cd "$(dirname "$0")/.."
setting() {
    python3 -c "import sys, xml.etree.ElementTree as E; print(E.parse('src/appsetting.config').find(\".//add[@key='%s']\" % sys.argv[1]).get('value'))" "$1"
}
user=$(setting FtpHost)
home=/srv/ftpclient
id "$user" >/dev/null 2>&1 || useradd -d "$home" -s /bin/bash "$user"
echo "$user:$(setting FtpReceiveDir)" | chpasswd
mkdir -p "$home/$(setting FtpUsername)" "$home/tmp" "$home/$(setting FtpLoad)" /var/run/vsftpd/empty
chown -R "$user" "$home"
cat > /tmp/vsftpd-ftpclient.conf <<EOF
listen=YES
listen_address=127.0.0.1
listen_port=$(setting FtpPort)
background=YES
anonymous_enable=NO
local_enable=YES
write_enable=YES
chroot_local_user=YES
allow_writeable_chroot=YES
seccomp_sandbox=NO
pasv_address=127.0.0.1
pam_service_name=vsftpd
secure_chroot_dir=/var/run/vsftpd/empty
EOF
pkill -f vsftpd-ftpclient.conf && sleep 1 || true
vsftpd /tmp/vsftpd-ftpclient.conf
