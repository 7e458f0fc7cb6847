#!/usr/bin/env bash
# Stand-in for the Windows HID layer (see README.md): builds libsimhid.so from simhid.c with gcc
# into the directory given as the first argument (default: this directory).
set -e
here="$(cd "$(dirname "$0")" && pwd)"
out="${1:-$here}"
mkdir -p "$out"
gcc -shared -fPIC -O2 -Wall -Wextra -fvisibility=hidden -Wl,-soname,libsimhid.so -o "$out/libsimhid.so" "$here/simhid.c" -lpthread -ldl
