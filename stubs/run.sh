#!/usr/bin/env bash
# Starts the updater against the stand-ins of this folder: builds it, lays out run/Bradeto with a
# Config, a placeholder BradetoProject.exe and the updater in run/Bradeto/Updater, starts the SQL
# Server stand-in (seeded from seed.sql) and the update server stand-in (holding version zips made
# here), then runs the updater with the arguments given, such as AutoClientUpdate.
# IS_SERVER=0 makes the program folder a client; NEWEST sets the newest version the server holds.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
run=$root/run
sql_port=${SQL_PORT:-14330}
web_port=${WEB_PORT:-8085}

dotnet build "$root/src/UpdateBradeto.csproj" -nologo -v q
rm -rf "$run"
mkdir -p "$run/Bradeto/Updater" "$run/files"
cp -r "$root/src/bin/Debug/net48/." "$run/Bradeto/Updater/"
touch "$run/Bradeto/BradetoProject.exe"
cat > "$run/Bradeto/Config" <<CONFIG
[BradetoDb]
IsServer=${IS_SERVER:-1}
ServerIp=127.0.0.1,$sql_port
SqlInstanceName=
DataBaseName=BradetoDb
DataBaseUserName=sa
DataBasePassword=stand-in
CONFIG
cat > "$run/Bradeto/Updater/UpdateBradeto.exe.config" <<CONFIG
<?xml version="1.0" encoding="utf-8"?>
<configuration>
  <appSettings>
    <add key="NorriTec_ir_baransoftware_WebService2" value="http://127.0.0.1:$web_port/WebService2.asmx" />
    <add key="NorriTec_com_baransys_services_WebService2" value="http://127.0.0.1:$web_port/WebService2.asmx" />
    <add key="UpdateCenterUrl" value="http://127.0.0.1:$web_port/" />
  </appSettings>
</configuration>
CONFIG
python3 - "$run/files" "${NEWEST:-8.0.3.0}" <<'PY'
import sys, zipfile
folder, newest = sys.argv[1], sys.argv[2]
versions = [v for v in ("8.0.2.0", "8.0.3.0") if v <= newest]
for name in ["V%s.zip" % v for v in versions] + ["Last_V%s.zip" % v for v in ["8.0.1.0"] + versions]:
    with zipfile.ZipFile("%s/%s" % (folder, name), "w") as z:
        z.writestr("version.txt", name + "\n")
        z.writestr("Docs/%s.txt" % name, "Files of " + name + "\n" * 4000)
PY

python3 "$root/stubs/sqlserver.py" --port "$sql_port" --data "$run/sql" --seed "$root/stubs/seed.sql" &
sql_pid=$!
python3 "$root/stubs/updateserver.py" --port "$web_port" --files "$run/files" &
web_pid=$!
trap 'kill $sql_pid $web_pid 2>/dev/null' EXIT
sleep 1
cd "$run/Bradeto/Updater"
MONO_IOMAP=all mono UpdateBradeto.exe "$@"
