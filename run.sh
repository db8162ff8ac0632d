#!/usr/bin/env bash
# Starts the stand-in serial line (a socat pty pair, the program's end linked as /dev/ttyUSB9)
# with the board stand-in on its other end, then the program, or with "test" the tests, under
# xvfb-run where there is no screen. Stops the helpers when that ends. Run as root (the link).
set -eu
root=$(cd "$(dirname "$0")" && pwd)
work=/tmp/xsoc-stubs
mkdir -p "$work"
gcc -shared -fPIC -o "$work/ptyfix.so" "$root/stubs/ptyfix.c" -ldl
mcs -nologo -out:"$work/board.exe" "$root/stubs/Board.cs"
rm -f "$work/board.tty" /dev/ttyUSB9
socat pty,raw,echo=0,link="$work/board.tty" pty,raw,echo=0,link=/dev/ttyUSB9 &
pids=$!
trap 'kill $pids 2>/dev/null' EXIT
while [ ! -e "$work/board.tty" ] || [ ! -e /dev/ttyUSB9 ]; do sleep 0.1; done
mono "$work/board.exe" "$work/board.tty" &
pids="$pids $!"
screen=()
[ -n "${DISPLAY:-}" ] || screen=(xvfb-run -a -s "-screen 0 1280x1024x24")
export MONO_IOMAP=all LCCDIR="$root/stubs/lcc/"
if [ "${1:-}" = test ]; then
    dotnet build "$root/tests" -v q
    LD_PRELOAD="$work/ptyfix.so" "${screen[@]}" dotnet test "$root/tests" --no-build "${@:2}"
else
    dotnet build "$root/src" -v q -o "$work/bin"
    LD_PRELOAD="$work/ptyfix.so" "${screen[@]}" mono "$work/bin/XSOC_Gui.exe"
fi
