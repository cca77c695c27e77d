#!/bin/bash
# Installs, as root on Debian, what the build, the tests and the start need beside the .NET SDK:
# Xvfb for a window without a desktop, Mesa's OpenGL, SDL2 and the assimp that imports the models.
set -e
apt-get update
apt-get install -y xvfb xauth libgl1-mesa-dri libsdl2-2.0-0 libassimp5
