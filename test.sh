#!/usr/bin/env bash
# Builds the solution, then runs the xunit tests under Mono in a virtual X display.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build DradeNo.sln -c Debug -nologo -v quiet
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
export MONO_IOMAP=all
xvfb-run -a mono "$runner" tests/DradeNo.Tests/bin/Debug/net48/DradeNo.Tests.dll -noappdomain -parallel none "$@"
