#!/bin/bash
# Runs the tunnel to the app's port $1 with the config $2
exec ngrok http "$1" --config "$2" --log stdout
