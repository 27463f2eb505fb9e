#!/usr/bin/env bash
# Installs what is missing, builds everything and runs the tests (see README).
set -euo pipefail
cd "$(dirname "$0")"

SUDO=""
[ "$(id -u)" -eq 0 ] || SUDO="sudo"
missing=()
command -v mono >/dev/null || missing+=(mono-complete)
if [ ${#missing[@]} -gt 0 ]; then
    $SUDO apt-get update
    DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y "${missing[@]}"
fi

dotnet build MilaTor.sln
dotnet test tests/SyvoVel.Tests --no-build
