#!/usr/bin/env bash
# Builds the program into a temporary folder, runs the built executable as a user would, with the
# stand-ins from stubs/ laid beside it, and reads CfgLog.txt and the stand-ins' ran.txt.
set -u
cd "$(dirname "$0")/.."
tmp=$(mktemp -d); trap 'rm -rf "$tmp"' EXIT
bin=$tmp/bin log=$tmp/pf/CfgLog.txt pass=0 fail=0
dotnet build MurocInstallation.csproj -c Release -o "$bin" -nologo -v q >"$tmp/build.txt" ||
  { cat "$tmp/build.txt"; echo "0 passed, 1 failed"; exit 1; }
check() { if eval "$2"; then pass=$((pass+1)); else fail=$((fail+1)); echo "FAIL: $1"; cat "$log" 2>/dev/null; fi; }
lay() {
  rm -rf "$bin/Drivers" "$bin/Apps" "$tmp/pf"; mkdir -p "$bin/Drivers" "$bin/Apps" "$tmp/pf"
  cp -p stubs/SetupWLD.exe "$bin/Drivers/"; cp -p stubs/iproinst.exe "$bin/Apps/"
}
start() { (cd / && ProgramFiles=$tmp/pf "$bin/MurocInstallation" "$@"); }
ran() { cut -d' ' -f2- "$bin/$1/ran.txt" 2>/dev/null; }

lay; start
check "no argument writes no log" '[ ! -e "$log" ]'

lay; start /i
check "another switch writes the rootpath line alone and runs nothing" \
  '[ "$(cut -d" " -f3- "$log")" = "rootpath=$bin Args=/i" ] && grep -Eq "^[0-9]{4}-[0-9]{2}-[0-9]{2} [0-9:]{8} " "$log" && [ -z "$(ran Drivers)$(ran Apps)" ]'

lay; start /I
check "/I runs the driver setup, then the SDK installer" \
  '[ "$(ran Drivers)" = "$bin/Drivers SetupWLD.exe /silent" ] && [ "$(ran Apps)" = "$bin/Apps iproinst.exe SDK=TRUE /qi" ] &&
   [[ $(cut -d" " -f1 "$bin/Drivers/ran.txt") < $(cut -d" " -f1 "$bin/Apps/ran.txt") ]] &&
   [ "$(grep -o "^.* File .* installed\.$" "$log" | cut -d" " -f3-)" = "Driver File $bin/Drivers/SetupWLD.exe Successfully installed.
SDK File $bin/Apps/iproinst.exe Successfully installed." ]'

lay; rm "$bin/Drivers/SetupWLD.exe"; start /I
check "/I with no driver setup logs it and still installs the SDK" \
  'grep -q "SetupWLD.exe File Not Found in install" "$log" && [ "$(ran Apps)" = "$bin/Apps iproinst.exe SDK=TRUE /qi" ]'

lay; start /U
check "/U runs the uninstall" \
  '[ "$(ran Apps)" = "$bin/Apps iproinst.exe /qx" ] && [ -z "$(ran Drivers)" ] && grep -q "SDK File $bin/Apps/iproinst.exe Successfully Un-installed.$" "$log"'

lay; chmod -x "$bin/Apps/iproinst.exe"; start /U
check "/U whose uninstaller cannot start logs the exception and no success" \
  'grep -q "Win32Exception" "$log" && grep -q "at ZafariMobile.MurocInstallation.RunProcess" "$log" &&
   grep -q "iproinst.exe Not Successfully Un-installed.$" "$log" && ! grep -q "exe Successfully Un-installed" "$log"'

echo "$pass passed, $fail failed"
[ "$fail" = 0 ]
