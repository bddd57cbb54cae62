#!/bin/bash
# With the app's folder as $1, adds a desktop autostart entry that starts the app; without it, removes the entry
entry="${XDG_CONFIG_HOME:-$HOME/.config}/autostart/airshare.desktop"
if [ -z "$1" ]; then
    rm -f "$entry" && echo "Removed $entry"
    exit
fi
mkdir -p "$(dirname "$entry")" || exit 1
printf '[Desktop Entry]\nType=Application\nName=AirShare\nPath=%s\nExec=dotnet run\n' "$1" > "$entry" && echo "Added $entry"
