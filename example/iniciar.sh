#!/usr/bin/env bash
# Starts the race for a player: the score-server stand-in (stubs/ServidorPontos) on 127.0.0.1, left running so
# that a later run finds the laps of earlier ones, then the program, which reads its commands from standard input.
# Usage: bash example/iniciar.sh NOME [PORTA] < comandos
set -e
cd "$(dirname "$0")/.."
porta=${2:-8085}
dotnet build -v q --nologo stubs/ServidorPontos/ServidorPontos.csproj >&2
dotnet build -v q --nologo example/Exemplo.csproj >&2
if ! (exec 3<>/dev/tcp/127.0.0.1/"$porta") 2>/dev/null; then
  nohup dotnet stubs/ServidorPontos/bin/Debug/net10.0/ServidorPontos.dll "$porta" > /tmp/servidor-pontos-"$porta".log 2>&1 &
  echo "servidor de pontos iniciado (pid $!, pare com: kill $!)" >&2
  for _ in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/"$porta") 2>/dev/null && break; sleep 0.1; done
fi
exec dotnet example/bin/Debug/net10.0/Exemplo.dll "${1:-jogador}" "http://127.0.0.1:$porta/score"
