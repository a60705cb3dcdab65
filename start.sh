#!/usr/bin/env bash
# Builds the updater and the main program stand-in, lays out the program folder run/app,
# serves the update site stand-in (run/site) on 127.0.0.1:8090, starts the stand-in and then the updater.
set -e
cd "$(dirname "$0")"
dotnet build src -o run/app
dotnet build stubs/quickto -o run/site
cp stubs/site/* run/site/
cp run/site/quickto.exe run/app/
python3 -m http.server 8090 --bind 127.0.0.1 --directory run/site >/dev/null 2>&1 &
site=$!
trap "kill $site" EXIT
cd run/app
mono quickto.exe &
if [ -n "$DISPLAY" ]; then mono update_mitavan.exe; else xvfb-run -a mono update_mitavan.exe; fi
