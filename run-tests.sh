#!/usr/bin/env bash
# Installs what is missing, builds everything and runs the tests (see README).
set -euo pipefail
cd "$(dirname "$0")"

SUDO=""
[ "$(id -u)" -eq 0 ] || SUDO="sudo"
missing=()
command -v mono >/dev/null || missing+=(mono-complete)
[ -x /usr/sbin/cupsd ] || missing+=(cups)
[ -e /usr/lib/cups/backend/cups-pdf ] || missing+=(printer-driver-cups-pdf)
command -v pdftotext >/dev/null || missing+=(poppler-utils)
command -v gcc >/dev/null || missing+=(gcc)
if [ ${#missing[@]} -gt 0 ]; then
    $SUDO apt-get update
    DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y "${missing[@]}"
fi

# The receipt printer's stand-in: CUPS with a printer "Receipt" that writes each job as a PDF
# into ~/PDF.
lpstat -r 2>/dev/null | grep -q "is running" || $SUDO /usr/sbin/cupsd
for _ in $(seq 50); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 0.2; done
lpstat -p Receipt >/dev/null 2>&1 ||
    $SUDO lpadmin -p Receipt -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_noopt.ppd

dotnet build MilaTor.sln
dotnet test tests/SyvoVel.Tests --no-build
