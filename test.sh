#!/usr/bin/env bash
# Builds everything and runs the tests against the project's PostgreSQL (started here).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
bash db/start-db.sh
dotnet test tests/RegistrationSystem.Tests
