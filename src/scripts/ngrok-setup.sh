#!/bin/bash
# Checks that ngrok is on the PATH and writes its config $1 with the agent's API at $2, keeping its authtoken
command -v ngrok > /dev/null || { echo "ngrok is not on the PATH" >&2; exit 1; }
ngrok version
token=$(grep '^authtoken:' "$1" 2> /dev/null)
printf 'version: "2"\nweb_addr: %s\n%s\n' "$2" "$token" > "$1" && echo "Wrote $1"
