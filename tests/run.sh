#!/usr/bin/env bash
# The one test command: builds everything, starts PostgreSQL and the SQL Server stand-in, runs the
# xunit tests under Mono (windows under Xvfb) and stops the services again.
set -eu
cd "$(dirname "$0")/.."
dotnet build Privenex.slnx -v q -nologo
bash stubs/servicios.sh start
trap 'bash stubs/servicios.sh stop' EXIT
export MONO_IOMAP=all
paquetes=$(dotnet nuget locals global-packages -l | sed "s/^global-packages: //")
xvfb-run -a mono "$paquetes/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/Privenex.Tests.dll "$@"
