#!/bin/bash
# Sample program: $1 is the app's folder
echo "Hello from AirShare"
echo "User: $(whoami)"
echo "Folder: $1"
