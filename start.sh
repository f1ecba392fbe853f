#!/usr/bin/env bash
# Builds the plug-in, installs it into a game folder as a user would, and starts the game stand-in on that folder.
# Usage: bash start.sh [gameDir] [--scepter]     (gameDir defaults to ./game)
set -euo pipefail
game=game scepter=0
for a in "$@"; do
    if [ "$a" = --scepter ]; then scepter=1; else game=$a; fi
done
mkdir -p "$game/BepInEx/config"
game=$(cd "$game" && pwd)
cd "$(dirname "$0")"

# Building the plug-in also builds the game and scepter stand-ins it references.
dotnet build src/JohnPorkMod.csproj -c Release
dotnet build stubs/Start/Start.csproj -c Release
out=src/bin/Release/netstandard2.1
plugins=$game/BepInEx/plugins
rm -rf "$plugins/JohnPork" "$plugins/AncientScepter"
mkdir -p "$plugins/JohnPork"
cp -r "$out/JohnPorkMod.dll" "$out/Assets" "$out/AssetBundles" "$out/SoundBanks" "$plugins/JohnPork/"
if [ $scepter = 1 ]; then
    mkdir -p "$plugins/AncientScepter"
    cp stubs/Scepter/bin/Release/netstandard2.1/AncientScepter.dll "$plugins/AncientScepter/"
fi
exec dotnet stubs/Start/bin/Release/net10.0/Start.dll "$game"
