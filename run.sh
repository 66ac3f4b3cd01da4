#!/usr/bin/env bash
# Builds the stand-ins in stubs/, then runs the tests (bash run.sh test), starts QFUtil with
# the board stand-in at COM7 in the program's folder (bash run.sh start), or runs the PortSearch
# example with the board stand-in at COM7 in its folder (bash run.sh example SECONDS), under Mono
# and, when there is no display, Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
mkdir -p stubs/bin
gcc -shared -fPIC -o stubs/bin/libuser32.so stubs/user32.c
gcc -shared -fPIC -o stubs/bin/libptyshim.so stubs/ptyshim.c -ldl
export LD_LIBRARY_PATH=$root/stubs/bin
display=()
if [ -z "${DISPLAY:-}" ]; then
    display=(xvfb-run -a -s "-screen 0 1024x768x24")
fi
case "${1:-}" in
    test)
        LD_PRELOAD=$root/stubs/bin/libptyshim.so "${display[@]}" dotnet test tests/QFUtil.Tests
        ;;
    start)
        dotnet build src/QFUtil/QFUtil.csproj
        app=$root/src/QFUtil/bin/Debug/net48
        for dir in hex/3.3v hex/5.0v hex/5.0v/i2c; do
            mkdir -p "$app/$dir"
            [ -f "$app/$dir/NorroroArduino.ino.hex" ] || cp stubs/NorroroArduino.ino.hex "$app/$dir/"
        done
        cd "$app"
        python3 "$root/stubs/board.py" COM7 &
        board=$!
        trap 'kill $board 2>/dev/null || true' EXIT
        FONTCONFIG_FILE=$root/stubs/fonts.conf LD_PRELOAD=$root/stubs/bin/libptyshim.so "${display[@]}" mono QFUtil.exe
        ;;
    example)
        dotnet build examples/PortSearch/PortSearch.csproj
        cd examples/PortSearch/bin/Debug/net48
        python3 "$root/stubs/board.py" COM7 &
        board=$!
        trap 'kill $board 2>/dev/null || true' EXIT
        LD_PRELOAD=$root/stubs/bin/libptyshim.so mono PortSearch.exe "${2:-10}"
        ;;
    *)
        echo "usage: bash run.sh test|start|example [SECONDS]" >&2
        exit 2
        ;;
esac
