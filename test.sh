#!/usr/bin/env bash
# Builds the solution and runs every test, installing first what the build needs.
set -euo pipefail
cd "$(dirname "$0")"
command -v sqlite3 >/dev/null || { apt-get update -qq && apt-get install -y -qq sqlite3; }
dotnet build AldeVia.slnx
dotnet test AldeVia.slnx --no-build
