#!/bin/bash
# Pulls the app's git checkout in $1 from its remote and shows the new head
cd "$1" || exit 1
git pull && git log -1 --oneline
