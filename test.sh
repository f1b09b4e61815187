#!/usr/bin/env bash
# Builds everything, starts the site (start.sh) and runs the tests. The tests lay the site's
# database "registration" anew from db/schema.sql, so its data is lost.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
bash start.sh
dotnet test tests/RegistrationSystem.Tests
