#!/bin/bash
# Tests of the updater's jobs: each starts stubs/start.sh with an update.ini as the main application
# writes it, drives the window with xdotool and checks what the user and the machine see. Mono's
# --trace shows which message boxes the updater shows. Needs an X display; prints the counts last.
here=$(cd "$(dirname "$0")/.." && pwd)
passed=0 failed=0
export MONO_ENV_OPTIONS=--trace=M:System.Windows.Forms.MessageBox:Show,M:System.Windows.Forms.Application:Run,M:System.Windows.Forms.ProgressBar:set_Value

check() {  # check NAME COMMAND...: counts one check
    if "${@:2}"; then passed=$((passed + 1)); echo "ok: $1"; else failed=$((failed + 1)); echo "FAIL: $1"; fi
}

start() {  # start [SED]: runs the start command with stubs/update.ini, edited by SED, in new folders
    work=$(mktemp -d); app=$work/app; download=$work/tmp/Update
    mkdir -p "$work/tmp"
    sed "${1:-}" "$here/stubs/update.ini" > "$work/update.ini"
    APP_DIR=$app TMPDIR=$work/tmp bash "$here/stubs/start.sh" "$work/update.ini" > "$work/out" 2>&1 &
    updater=$!
}

window() {  # window NAME: waits for the X window named NAME and sets id
    for _ in $(seq 300); do
        id=$(xdotool search --name "$1" 2>/dev/null | head -1)
        [ -n "$id" ] && return 0
        sleep 0.2
    done
    return 1
}

press() { window "$1" && xdotool mousemove --window "$id" 5 5 click 1; }
exited() { for _ in $(seq 150); do kill -0 "$updater" 2>/dev/null || return 0; sleep 0.2; done; return 1; }
shown() { grep -q "MessageBox:Show .*$1" "$work/out"; }
running() { kill -0 "$(sed -n "$1s/started //p" "$app/app.log")" 2>/dev/null; }
closed() { ! running "$1"; }
stop() { pkill -P "$updater"; pkill -x MainApp.exe; sleep 0.5; }

# Start gate (job 1): UpdateNow=True opens the form titled with the ini's title.
start 's/^title=.*/title=Gate Test Updater/; s/^DownloadPath=.*/DownloadPath=/'
check "UpdateNow=True opens the form titled with the ini's title" window '^Gate Test Updater$'
# Error path: an empty DownloadPath shows its message and leaves the form open.
check "an empty DownloadPath shows the input error" window '^OK$'
check "the input error names the incorrect parameters" shown "Input parameters are incorrect"
press '^OK$'
sleep 1
check "the form stays open after the input error" window '^Gate Test Updater$'
# Show Download Folder (job 4): the button makes the download folder.
rm -rf "$download"
press '^Show Download Folder$'
sleep 1
check "Show Download Folder makes the download folder" test -d "$download"
stop

# A title longer than its buffer (1000 bytes) is cut to 999 characters, as Windows cuts it.
start "s/^title=.*/title=Long$(printf '%01995d' 0)/; s/^DownloadPath=.*/DownloadPath=/"
check "a title longer than its buffer is cut to fit it" window "^Long0{995}$"
stop

start 's/^UpdateNow=.*/UpdateNow=False/'
check "UpdateNow=False quits" exited
check "UpdateNow=False opens no window" test -z "$(grep 'ENTER: System.Windows.Forms.Application:Run' "$work/out")"
stop

# Download (job 2) and install (job 3), from the stand-ins as they are.
start
check "the success message shows" window '^OK$'
check "the form shows the download's progress" grep -q "ProgressBar:set_Value .*, 100)" "$work/out"
check "the setup's bytes arrive in the download folder" cmp -s "$download/setup.exe" "$here/stubs/bin/www/setup.exe"
check "the running application is closed" closed 1
check "uninstall.bat runs" grep -q "uninstall ran" "$app/uninstall.log"
check "the setup runs with its three switches" grep -qx "setup ran: /VERYSILENT /SUPPRESSMSGBOXES /NORESTART" "$app/setup.log"
check "the success message says the software is updated" shown "Software is updated sucessfully."
press '^OK$'
check "after OK the updater exits" exited
check "after OK the application is started again" running 2
stop

# Error path: a setup that fails (it cannot write its setup.log) is not reported as an update.
start
mkdir -p "$app/setup.log"
check "after a failed setup the updater exits" exited
check "a failed setup shows no success message" test -z "$(grep 'MessageBox:Show' "$work/out")"
stop

# Error path: a DownloadPath that the server does not have.
start '/^DownloadPath=/s/setup.exe/missing.exe/'
check "a missing update file shows the download error" window '^OK$'
check "the download error tells to download by hand" shown "Updater is not able to download the update file"
press '^OK$'
check "after the download error the updater exits" exited
check "after the download error nothing runs" test ! -e "$app/uninstall.log" -a ! -e "$app/setup.log"
check "after the download error the application keeps running" running 1
stop

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
