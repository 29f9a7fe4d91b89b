#!/bin/bash
# Builds everything and runs the tests under Xvfb and the pt-BR culture, in their own run folder.
set -e
cd "$(dirname "$0")"
export ASSINAXML_RUN="$PWD/run/testes"
./setup.sh
DOTNET_CLI_UI_LANGUAGE=en LANG=pt_BR.UTF-8 xvfb-run -a dotnet test tests/AssinaXML.Tests
