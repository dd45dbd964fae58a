#!/usr/bin/env bash
# The README's test command: builds every part of ProPTO.sln and runs all tests under Mono and Xvfb.
# Prints a last line "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")/.."
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! dpkg -s fonts-urw-base35 >/dev/null 2>&1; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel xvfb fonts-urw-base35 || { echo "0 passed, 1 failed"; exit 1; }
fi
if ! dotnet build ProPTO.sln -nologo -v q; then
  echo "build failed"; echo "0 passed, 1 failed"; exit 1
fi
if ! bash stubs/SqlServer/start.sh "${PROPTO_SQL_PORT:-1433}"; then echo "SQL Server stand-in failed to start"; echo "0 passed, 1 failed"; exit 1; fi
# E-mail goes through Debian's python3-aiosmtpd on 127.0.0.1:25 (the ptosettings value smtp names it).
/usr/bin/python3 -c 'import aiosmtpd' 2>/dev/null || { apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq python3-aiosmtpd >/dev/null; } || { echo "0 passed, 1 failed"; exit 1; }
smtp_up() { (exec 3<>/dev/tcp/127.0.0.1/25) 2>/dev/null; }
smtp_up || { setsid nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox /tmp/propto-mail >/tmp/propto-smtp.log 2>&1 </dev/null & for i in $(seq 50); do smtp_up && break; sleep 0.1; done; }
if ! bash stubs/SupportServer/start.sh "${PROPTO_SUPPORT_PORT:-8733}"; then echo "support server stand-in failed to start"; echo "0 passed, 1 failed"; exit 1; fi
out=$(mktemp)
MONO_IOMAP=all timeout 3600 xvfb-run -a mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
  tests/bin/Debug/net48/ProPTO.Tests.dll -parallel none -noshadow 2>&1 | tee "$out"
summary=$(grep -oE 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' "$out" | tail -1)
rm -f "$out"
if [ -z "$summary" ]; then echo "0 passed, 1 failed"; exit 1; fi
read -r total errors failed skipped < <(echo "$summary" | grep -oE '[0-9]+' | tr '\n' ' ')
bad=$((errors + failed))
echo "$((total - bad - skipped)) passed, $bad failed"
[ "$bad" -eq 0 ]
