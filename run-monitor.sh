#!/usr/bin/env bash
# Publishes the Monitor (AldeVia.exe) for win-x64 and starts it under Wine, on Xvfb unless DISPLAY is set.
# The TaxCore stand-in is started on 127.0.0.1:7300 when nothing answers there, and the virtual card is the
# one of run-service.sh (.run/vcard), so the Monitor can host the service itself (RunWebServer) or connect
# to the one run-service.sh started. TIMEOUT (seconds, default 3600) bounds the run.
set -euo pipefail
cd "$(dirname "$0")"
command -v wine >/dev/null && command -v Xvfb >/dev/null || {
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends wine wine64 fonts-liberation xvfb; }
dotnet publish AldeVia.Monitor/AldeVia.Monitor.csproj -c Release -r win-x64 --self-contained true -o .run/monitor -v q -nologo
export WINEPREFIX="$PWD/.run/wineprefix" WINEDEBUG=-all ALDEVIA_VCARD_HOME="$PWD/.run/vcard"
mkdir -p "$ALDEVIA_VCARD_HOME"
if [ ! -d "$WINEPREFIX" ]; then
  # mscoree off only while the prefix is made; Wine has no Segoe UI or Microsoft Sans Serif; a crash must not wait in winedbg
  HOME="$PWD/.run" WINEDLLOVERRIDES="mscoree,mshtml=" wine wineboot --init
  for font in "Segoe UI" "Microsoft Sans Serif"; do
    wine reg add 'HKCU\Software\Wine\Fonts\Replacements' /v "$font" /t REG_SZ /d "Liberation Sans" /f
  done
  wine reg add 'HKLM\Software\Microsoft\Windows NT\CurrentVersion\AeDebug' /v Debugger /t REG_SZ /d "" /f
  wineserver -w
fi
pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true; wineserver -k 2>/dev/null || true' EXIT
if ! curl -s -o /dev/null http://127.0.0.1:7300/time; then
  dotnet build stubs/TaxCore/TaxCore.csproj -v q -nologo
  dotnet stubs/TaxCore/bin/Debug/net10.0/TaxCore.dll --urls http://127.0.0.1:7300 > .run/taxcore-monitor.log 2>&1 & pids+=($!)
fi
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :99 -screen 0 1280x800x24 -nolisten tcp & pids+=($!)
  export DISPLAY=:99
  until [ -e /tmp/.X11-unix/X99 ]; do sleep 0.1; done
fi
# W^X double mapping of jitted code crashes the runtime under Wine (Internal CLR error in a finalizer)
ALDEVIA_VCARD_HOME="Z:$ALDEVIA_VCARD_HOME" DOTNET_EnableWriteXorExecute=0 timeout "${TIMEOUT:-3600}" wine .run/monitor/AldeVia.exe
