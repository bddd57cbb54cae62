#!/bin/bash
# Suspends the computer
systemctl suspend
