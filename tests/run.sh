#!/usr/bin/env bash
# Builds PrisaTor and its tests, then runs the tests with Mono in a virtual X display, with the
# stand-in library loaded the way the README's start commands load it.
set -u
cd "$(dirname "$0")/.."
dotnet build tests/PrisaTor.Tests.csproj || exit 1
xvfb-run -a -s "-screen 0 1024x768x24" env MONO_IOMAP=all LD_PRELOAD="$PWD/bin/libprisatorboard.so" \
    timeout 900 mono tests/bin/xunit.console.exe tests/bin/PrisaTor.Tests.dll -noshadow -parallel none
