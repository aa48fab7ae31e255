#!/usr/bin/env bash
# Builds everything and runs all the tests (they log in through login.example, so the hosts line
# that points it at this machine is added when missing).
set -euo pipefail
cd "$(dirname "$0")"
grep -q "login.example" /etc/hosts || echo "127.0.0.1 login.example" >> /etc/hosts
dotnet test Game.slnx -nologo
