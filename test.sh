#!/usr/bin/env bash
# Builds the program, its stand-ins and the tests, then runs the tests under Mono in a private network
# namespace (loopback only) under Xvfb. Prints "N passed, N failed" last; exits non-zero on any failure.
set -uo pipefail
cd "$(dirname "$0")"
for project in stubs/Regedit/Regedit.csproj stubs/LicenceServerStandIn/LicenceServerStandIn.csproj tests/SyneRio.Tests/SyneRio.Tests.csproj; do
  dotnet build "$project" -nologo -v q || { echo "0 passed, 1 failed"; exit 1; }
done
out=src/bin/Debug/net48
runner=$(dirname "$(find ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48 -name xunit.console.exe | head -1)")
cp "$runner"/* "$out"/
rm -f "$out/results.xml"
export QSLicenceServer=127.0.0.1 MONO_IOMAP=all PATH="$PWD/stubs/Regedit:$PATH"
unshare -n sh -c 'ip link set lo up; ip route add 255.255.255.255/32 dev lo
  cd '"$out"' && xvfb-run -a mono xunit.console.exe SyneRio.Tests.dll -noshadow -appdomains denied -xml results.xml'
status=$?
passed=$(grep -o '<assembly [^>]*' "$out/results.xml" 2>/dev/null | grep -o ' passed="[0-9]*"' | grep -o '[0-9]*' || echo 0)
failed=$(grep -o '<assembly [^>]*' "$out/results.xml" 2>/dev/null | grep -o ' failed="[0-9]*"' | grep -o '[0-9]*' || echo 1)
echo "${passed:-0} passed, ${failed:-1} failed"
[ "$status" -eq 0 ] && [ "${failed:-1}" -eq 0 ]
