#!/bin/bash
# Builds both parts, the stand-ins and the tests, then runs every test under Mono.
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build -nologo -v q 001_Resin/Resin.csproj
dotnet build -nologo -v q stubs/SqlServer/SqlServer.csproj
dotnet build -nologo -v q tests/Resin.Tests/Resin.Tests.csproj
mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe \
  tests/Resin.Tests/bin/Debug/net48/Resin.Tests.dll -parallel none "$@"
