#!/usr/bin/env bash
# Starts the licence-server stand-in and the program together in a private network namespace (no packet
# leaves this machine), under Xvfb when there is no display. Build first (see README).
cd "$(dirname "$0")"
export QSLicenceServer=127.0.0.1 MONO_IOMAP=all PATH="$PWD/stubs/Regedit:$PATH"
exec unshare -n sh -c '
  ip link set lo up; ip route add 255.255.255.255/32 dev lo
  mono stubs/LicenceServerStandIn/bin/LicenceServerStandIn.exe > /tmp/LicenceServerStandIn.log 2>&1 &
  server=$!
  if [ -n "$DISPLAY" ]; then mono src/bin/Debug/net48/SyneRio.exe; else xvfb-run -a mono src/bin/Debug/net48/SyneRio.exe; fi
  kill $server'
