#!/usr/bin/env bash
# Starts the L-PFR service on http://127.0.0.1:${PORT:-5000} with its stand-ins: the virtual card
# (folder .run/vcard), the TaxCore stand-in on 127.0.0.1:7300 and the cmd.exe stand-in on PATH.
set -euo pipefail
cd "$(dirname "$0")"
command -v sqlite3 >/dev/null && command -v 7za >/dev/null || { apt-get update -qq && apt-get install -y -qq sqlite3 p7zip-full; }
export ALDEVIA_VCARD_HOME="$PWD/.run/vcard" PATH="$PWD/stubs:$PATH"
mkdir -p "$ALDEVIA_VCARD_HOME"
dotnet build AldeVia.API/AldeVia.API.csproj -v q -nologo
dotnet build stubs/TaxCore/TaxCore.csproj -v q -nologo
dotnet stubs/TaxCore/bin/Debug/net10.0/TaxCore.dll --urls http://127.0.0.1:7300 > .run/taxcore.log 2>&1 &
trap 'kill $!' EXIT
cd AldeVia.API/bin/Debug/net10.0
dotnet AldeVia.API.dll --urls "http://127.0.0.1:${PORT:-5000}" "$@"
