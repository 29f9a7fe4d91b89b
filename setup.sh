#!/bin/bash
# Installs and starts what AssinaXML and its tests need on this machine (idempotent):
# Mono and Xvfb, MariaDB with the schema and the ODBC DSN JALLENIA, the time-zone alias, the
# font alias, the local CA and the server certificate for every https host the program names
# (pointed at 127.0.0.1), the run folder the program works in, the stand-in server, the CUPS-PDF
# print queues and the SMTP server.
set -e
ROOT="$(cd "$(dirname "$0")" && pwd)"
RUN="${ASSINAXML_RUN:-$ROOT/run}"
SSL=/var/lib/assinaxml/ssl

PACKAGES="mono-complete xvfb xauth openssl curl fonts-liberation mariadb-server odbc-mariadb unixodbc cups printer-driver-cups-pdf python3-aiosmtpd poppler-utils"
missing=""
for p in $PACKAGES; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
if [ -n "$missing" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi

# Time zone the program asks for by its Windows name.
ln -sf /usr/share/zoneinfo/America/Cuiaba "/usr/share/zoneinfo/Central Brazilian Standard Time"

# The windows' font, Microsoft Sans Serif, is drawn with a font of near width (so the SAT
# window's menu bar holds its menus).
cat > /etc/fonts/conf.d/30-microsoft-sans-serif.conf <<XML
<?xml version="1.0"?>
<!DOCTYPE fontconfig SYSTEM "fonts.dtd">
<fontconfig>
  <match target="pattern"><test name="family"><string>Microsoft Sans Serif</string></test><edit name="family" mode="prepend" binding="strong"><string>Liberation Sans Narrow</string></edit></match>
</fontconfig>
XML

# Database: MariaDB with lower-case table names (the code writes NF and nf), reached by ODBC.
if ! mysqladmin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  [ -d /var/lib/mysql/mysql ] || mysql_install_db --user=mysql >/dev/null
  (mariadbd --user=mysql --lower-case-table-names=1 >/tmp/assinaxml-mariadb.log 2>&1 &)
  for i in $(seq 1 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -e "CREATE DATABASE IF NOT EXISTS jallenia; CREATE USER IF NOT EXISTS 'jallenia'@'localhost' IDENTIFIED BY 'jallenia'; GRANT ALL ON jallenia.* TO 'jallenia'@'localhost';"
mysql jallenia < "$ROOT/schemas/schema.sql"
DRIVER="$(find /usr/lib -name libmaodbc.so | head -1)"
cat > /etc/odbcinst.ini <<INI
[MariaDB]
Driver=$DRIVER
INI
cat > /etc/odbc.ini <<INI
[JALLENIA]
Driver=MariaDB
Server=localhost
Socket=/run/mysqld/mysqld.sock
Database=jallenia
User=jallenia
Password=jallenia
INI

# Certificates: a local CA trusted by Mono and a server certificate for every https host in
# the sources (fixed IP addresses left out); each host points at this machine.
mkdir -p "$SSL"
HOSTS="$(grep -rhoE 'https://[A-Za-z][A-Za-z0-9.-]*' "$ROOT/src" | sed 's#https://##' | sort -u)"
if [ ! -f "$SSL/ca.pem" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=AssinaXML CA local" -keyout "$SSL/ca.key" -out "$SSL/ca.pem" 2>/dev/null
fi
SAN="$(echo $HOSTS | sed 's/\([^ ]*\)/DNS:\1/g; s/ /,/g'),DNS:localhost,IP:127.0.0.1"
if [ ! -f "$SSL/san.txt" ] || [ "$(cat "$SSL/san.txt")" != "$SAN" ]; then
  openssl req -newkey rsa:2048 -nodes -subj "/CN=localhost" -keyout "$SSL/server.key" -out "$SSL/server.csr" 2>/dev/null
  printf "subjectAltName=%s\nextendedKeyUsage=serverAuth\n" "$SAN" > "$SSL/ext.cnf"
  openssl x509 -req -in "$SSL/server.csr" -CA "$SSL/ca.pem" -CAkey "$SSL/ca.key" -CAcreateserial -days 825 -extfile "$SSL/ext.cnf" -out "$SSL/server.pem" 2>/dev/null
  echo "$SAN" > "$SSL/san.txt"
fi
cert-sync --quiet --user "$SSL/ca.pem" >/dev/null
for h in $HOSTS; do grep -qE "^127\.0\.0\.1\s+$h\$" /etc/hosts || echo "127.0.0.1 $h" >> /etc/hosts; done

# The run folder: the program's Windows paths are plain file names there.
mkdir -p "$RUN/C:\\Dordavio Smartoffice\\DLL\\"
cp "$ROOT/schemas/PL_009g/nfe_v4.00.xsd" "$RUN/c:\\dordavio smartoffice\\PL_009g\\nfe_v4.00.xsd"
# The log is written as c:\Dordavio Smartoffice\0logs.txt and read back under another case.
ln -sfn "c:\\Dordavio Smartoffice\\0logs.txt" "$RUN/C:\\Dordavio smartoffice\\0logs.txt"

# The program, its device stand-ins and the stand-in server (started unless one answers;
# stop it with `kill $(cat run/server.pid)` to run a changed one).
cd "$ROOT"
dotnet build -nologo -v q AssinaXML.csproj >/dev/null
mkdir -p run/downloads
if ! curl -sk https://127.0.0.1/ -o /dev/null; then
  dotnet build -nologo -v q stubs/server/Server.csproj -o run/server >/dev/null
  nohup dotnet run/server/Server.dll --cert "$SSL/server.pem" --key "$SSL/server.key" --dir "$ROOT/run/downloads" >run/server.log 2>&1 &
  echo $! > run/server.pid
  for i in $(seq 1 30); do curl -sk https://127.0.0.1/ -o /dev/null && break; sleep 1; done
fi

# CUPS-PDF print queues and the local SMTP server.
# The Windows printers of AtualizarDB print through CUPS to printer-driver-cups-pdf: "PDF" is the
# default queue ("Impressora Local Padrão"), "COZINHA" and "BAR" are the production printers
# (PRINTERPRODUCAO / PRINTERPRODUCAO2) chosen by name. Each queue writes its PDFs, named
# <job title>-job_<id>.pdf, into its own folder /var/spool/cups-pdf/<queue>/. The receipt e-mail
# goes to aiosmtpd on 127.0.0.1:2525, which keeps each message as a file in the Maildir
# /var/mail/assinaxml/new/. cupsd is started by hand (policy-rc.d blocks services here).
PDFOUT=/var/spool/cups-pdf
MAILBOX=/var/mail/assinaxml
if ! lpstat -r 2>/dev/null | grep -q "is running"; then
  mkdir -p /run/cups
  /usr/sbin/cupsd
  for i in $(seq 1 30); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 1; done
fi
for q in PDF COZINHA BAR; do
  mkdir -p "$PDFOUT/$q" && chmod 1777 "$PDFOUT/$q"
  printf "Out %s\nAnonDirName %s\nLabel 2\nTitlePref 1\n" "$PDFOUT/$q" "$PDFOUT/$q" > "/etc/cups/cups-pdf-$q.conf"
  lpstat -p "$q" >/dev/null 2>&1 || lpadmin -p "$q" -E -v "cups-pdf:/$q" -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd -o TitlePref=1 2>/dev/null
done
[ "$(lpstat -d 2>/dev/null | sed 's/.*: //')" = "PDF" ] || lpadmin -d PDF
mkdir -p "$MAILBOX/tmp" "$MAILBOX/new" "$MAILBOX/cur"
if ! (exec 3<>/dev/tcp/127.0.0.1/2525) 2>/dev/null; then
  nohup setsid /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$MAILBOX" >/tmp/assinaxml-smtp.log 2>&1 &
  for i in $(seq 1 20); do (exec 3<>/dev/tcp/127.0.0.1/2525) 2>/dev/null && break; sleep 0.5; done
fi
