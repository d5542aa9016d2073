#!/usr/bin/env bash
# Starts the example on this machine: builds, starts PostgreSQL and the SQL Server stand-in with
# the example's reference rows, runs the example under Mono and Xvfb, and stops the services.
# Usage: ejemplo/correr.sh "A100;8471.30.12.100;07;5;1500" ["article;NCM;unit;quantity;total" ...]
set -eu
cd "$(dirname "$0")/.."
dotnet build Privenex.slnx -v q -nologo >/dev/null
bash stubs/servicios.sh start ejemplo/datos.sql
trap 'bash stubs/servicios.sh stop' EXIT
MONO_IOMAP=all xvfb-run -a mono ejemplo/bin/Debug/Privenex.Ejemplo.exe "$@"
