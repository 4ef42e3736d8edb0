#!/usr/bin/env bash
# Starts the stand-in for the kiosk's microcontroller board: socat makes a pseudo-terminal pair, the
# simulated board (Program.cs) answers on one end, the server opens the other. Runs until stopped.
#   BOARD_DEVICE  the server's end (default /tmp/kiosk-board); the board's end is BOARD_DEVICE-sim
#   PRINT_DIR     folder the CUPS-PDF queue prints into (default ~/PDF); new PDFs there are pages
# Control lines (print N, paper I N, presence I 0|1, depth MM, jam 0|1) are read from stdin and
# from the lines appended to BOARD_DEVICE-control.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dev="${BOARD_DEVICE:-/tmp/kiosk-board}"

mkdir -p "$here/bin"
[ -f "$here/bin/ptymodem.so" ] || gcc -shared -fPIC -O2 -o "$here/bin/ptymodem.so" "$here/ptymodem.c" -ldl
dotnet build -v q -nologo "$here/MicroControllerBoard.csproj" >/dev/null

trap 'kill $(jobs -p) 2>/dev/null' EXIT
trap 'exit 0' INT TERM
socat pty,raw,echo=0,link="$dev" pty,raw,echo=0,link="$dev-sim" &
rm -f "$dev-control"
while [ ! -e "$dev-sim" ] || [ ! -e "$dev" ]; do sleep 0.1; done
dotnet "$here/bin/Debug/net10.0/MicroControllerBoard.dll" "$dev-sim" --control "$dev-control" \
  --print-dir "${PRINT_DIR:-$HOME/PDF}" <&0 &
while [ ! -e "$dev-control" ]; do sleep 0.1; done

echo "MachineSettings__ComPortSettings__MicroControllerCom=$dev"
echo "LD_PRELOAD=$here/bin/ptymodem.so"
echo "control: echo 'presence 0 1' >> $dev-control"
wait
