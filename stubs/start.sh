#!/bin/bash
# Start command: builds the updater and the stand-ins, lays out an application folder
# ($APP_DIR, else a new temporary folder) with the updater in its Update/ subfolder,
# starts the application stand-in and the update server, and runs the updater there.
# Usage: stubs/start.sh [update.ini]   (stubs/update.ini when none is given)
set -e
stubs=$(cd "$(dirname "$0")" && pwd)
ini=$(realpath "${1:-$stubs/update.ini}")
app=${APP_DIR:-$(mktemp -d)}
out=$stubs/bin
mkdir -p "$out/www" "$app/Update"
dotnet build "$stubs/../src/Update.csproj" -c Release -o "$out/Update" -nologo -v q >&2
gcc -shared -fPIC -o "$out/libkernel32.so" "$stubs/kernel32.c"
gcc -o "$out/MainApp.exe" "$stubs/MainApp.c"
mcs -out:"$out/www/setup.exe" "$stubs/Setup.cs"
cp "$out"/Update/* "$app/Update/"
cp "$ini" "$app/Update/update.ini"
cp "$stubs/uninstall.bat" "$out/MainApp.exe" "$app/"
cd "$app"
echo "application folder: $app"
./MainApp.exe &
python3 -m http.server 8765 --bind 127.0.0.1 --directory "$out/www" >/dev/null 2>&1 &
trap "kill $!" EXIT
until (exec 3<>/dev/tcp/127.0.0.1/8765) 2>/dev/null; do sleep 0.2; done
run="env LD_PRELOAD=$out/libkernel32.so MONO_IOMAP=all mono Update/Update.exe"
if [ -n "$DISPLAY" ]; then $run; else xvfb-run -a $run; fi
