#!/bin/bash
# Saves one screenshot of the desktop into the folder $1
mkdir -p "$1" || exit 1
file="$1/$(date +%Y%m%d-%H%M%S).png"
import -window root "$file" && echo "$file"
