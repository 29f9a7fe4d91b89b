#!/bin/bash
# Starts AssinaXML: ./start.sh <FormClassName> [FIELD=value ...], in the run folder, pt-BR.
set -e
ROOT="$(cd "$(dirname "$0")" && pwd)"
"$ROOT/setup.sh"
cd "$ROOT/run"
if [ -z "$DISPLAY" ]; then XVFB="xvfb-run -a"; fi
LANG=pt_BR.UTF-8 $XVFB mono "$ROOT/bin/Debug/net48/AssinaXML.exe" "$@" < /dev/null
