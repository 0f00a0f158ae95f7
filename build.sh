#!/usr/bin/env bash
# Builds everything; "./build.sh test" then runs the tests under Mono (and Xvfb when there is
# no display).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build DCONUtility.sln -nologo -v q
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
gcc -shared -fPIC -O2 -o stubs/ptyshim/libptyshim.so stubs/ptyshim/ptyshim.c -ldl
[ "${1:-}" = "test" ] || exit 0
export MONO_IOMAP=all LD_PRELOAD=$PWD/stubs/ptyshim/libptyshim.so
# the library keeps paths in the (Mono) registry under $HOME: the tests get a home of their own
export HOME=$PWD/tests/LANNOTRA.Tests/bin/home
mkdir -p "$HOME"
cmd=(mono "$runner" tests/LANNOTRA.Tests/bin/Debug/LANNOTRA.Tests.dll -noshadow -parallel none)
if [ -z "${DISPLAY:-}" ]; then
    xvfb-run -a -s "-screen 0 1280x1024x24" "${cmd[@]}"
else
    "${cmd[@]}"
fi
