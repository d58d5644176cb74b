#!/usr/bin/env bash
# Builds the solution and runs every test, installing first what the build needs.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build AldeVia.slnx
dotnet test AldeVia.slnx --no-build
