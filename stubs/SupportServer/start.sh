#!/usr/bin/env bash
# Starts the support server stand-in (support_server.py) in the background unless it already answers.
# Usage: bash stubs/SupportServer/start.sh [port]   (default 8733; log in stubs/SupportServer/bin/)
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"; port="${1:-8733}"
answers() { (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; }
answers && exit 0
mkdir -p "$here/bin"
setsid nohup python3 "$here/support_server.py" "$port" >"$here/bin/support-$port.log" 2>&1 </dev/null &
for i in $(seq 100); do answers && exit 0; sleep 0.1; done
echo "support server stand-in did not start; see $here/bin/support-$port.log" >&2; exit 1
