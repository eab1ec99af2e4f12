#!/usr/bin/env bash
# Builds the API (with EN and SqlConnLib), its tests and the stand-ins.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/SocietyManagementApi/src/SocietyManagementApiTests/SocietyManagementApiTests.csproj" -nologo -v q
dotnet build "$root/stubs/SqlServerStub/SqlServerStub.csproj" -nologo -v q -o "$root/stubs/SqlServerStub/bin"
