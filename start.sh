#!/usr/bin/env bash
# Starts the licence-server stand-in and the program together in a private network namespace (no packet
# leaves this machine), under Xvfb when there is no display. Builds what it starts first.
cd "$(dirname "$0")"
for project in stubs/Regedit/Regedit.csproj stubs/LicenceServerStandIn/LicenceServerStandIn.csproj src/SyneRio.csproj; do
  dotnet build "$project" -nologo -v q > /dev/null || exit 1
done
export QSLicenceServer=127.0.0.1 MONO_IOMAP=all PATH="$PWD/stubs/Regedit:$PATH"
exec unshare -n sh -c '
  ip link set lo up; ip route add 255.255.255.255/32 dev lo
  mono stubs/LicenceServerStandIn/bin/LicenceServerStandIn.exe > /tmp/LicenceServerStandIn.log 2>&1 &
  server=$!
  if [ -n "$DISPLAY" ]; then mono src/bin/Debug/net48/SyneRio.exe; else xvfb-run -a mono src/bin/Debug/net48/SyneRio.exe; fi
  kill $server'
