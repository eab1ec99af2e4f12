#!/usr/bin/env bash
# Builds everything, starts the program with its stand-ins (scripts/start.sh), runs all the tests
# under Mono with xunit's console runner, then stops what it started.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/scripts/build.sh"
trap 'bash "$root/scripts/stop.sh"' EXIT
bash "$root/scripts/start.sh"
runner="$(dotnet nuget locals global-packages --list | sed 's/^[^/]*//')/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
export API_URL="http://127.0.0.1:${PORT:-8080}" SITE_DIR="$root/SocietyManagementApi/src/SocietyManagementApi" SMTP_MAIL_DIR="$root/.run/smtp/mail"
mono "$runner" "$root/SocietyManagementApi/src/SocietyManagementApiTests/bin/Debug/net48/SocietyManagementApiTests.dll" -parallel none
