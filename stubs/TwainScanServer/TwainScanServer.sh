#!/bin/sh
# Launcher of the TWAIN scan server stand-in, laid out off Windows as ScannerClient/TwainScanServer.exe.
# It runs the apphost under its own name, so the process is named TwainScanServer as ScannerHelper looks for it.
exec "$(dirname "$0")/TwainScanServer" "$@"
