#!/usr/bin/env bash
# Starts the Visual Studio stand-in (bin/Debug/VsHost.exe; arguments as at the top of Program.cs) on a machine set up
# as TortoiseSVN's installer leaves one, pointing at the TortoiseSVN stand-ins built beside it: HKLM
# SOFTWARE\TortoiseSVN ProcPath/TMergePath and the installed product's version (the values tests/TortoiseTests.cs
# StandIns writes). The stand-ins append their command lines to $TORTOISE_STUB_LOG (here: tortoise.log in the current
# folder unless set). WinForms needs an X display: DISPLAY must name one (e.g. an Xvfb).
set -euo pipefail
bin="$(cd "$(dirname "$0")" && pwd)/bin/Debug"
export TORTOISE_STUB_LOG="${TORTOISE_STUB_LOG:-$PWD/tortoise.log}"
csharp -e "
var proc = \"$bin/TortoiseProc.exe\";
using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"SOFTWARE\TortoiseSVN\")) {
    key.SetValue(\"ProcPath\", proc);
    key.SetValue(\"TMergePath\", \"$bin/TortoiseMerge.exe\");
}
using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"SOFTWARE\Classes\Installer\UpgradeCodes\46DD311678DFA194D950D07194FDE781\"))
    key.SetValue(\"04A7D1E5B2C3E6F4A9D8B7C6D5E4F312\", \"\");
using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\04A7D1E5B2C3E6F4A9D8B7C6D5E4F312\InstallProperties\"))
    key.SetValue(\"DisplayVersion\", System.Diagnostics.FileVersionInfo.GetVersionInfo(proc).FileVersion);
"
exec mono "$bin/VsHost.exe" "$@"
