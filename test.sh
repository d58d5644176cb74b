#!/usr/bin/env bash
# Builds the solution and runs every test, installing first what the build needs.
set -euo pipefail
cd "$(dirname "$0")"
command -v sqlite3 >/dev/null || { apt-get update -qq && apt-get install -y -qq sqlite3; }
command -v 7za >/dev/null && /usr/bin/python3 -c "import aiosmtpd" 2>/dev/null || { apt-get update -qq && apt-get install -y -qq p7zip-full python3-aiosmtpd; }
# the cmd.exe stand-in, for the update job's unpacking
export PATH="$PWD/stubs:$PATH"
dotnet build AldeVia.slnx
dotnet test AldeVia.slnx --no-build
