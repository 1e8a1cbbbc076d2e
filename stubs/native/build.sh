#!/usr/bin/env bash
# Builds the Linux stand-ins for the maker's image libraries into stubs/native/bin/, under the names
# Mono looks up for the DllImports ("nsOrientation.dll" -> libnsOrientation.so); the test project
# copies them beside ScannerImage.dll. On Windows the maker's DLLs are used and this is not run.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
for lib in nsOrientation nsIPfeature; do
    gcc -shared -fPIC -O2 -Wall -Werror -o "bin/lib$lib.so" "$lib.c"
done
# nsIPfeature_W.dll exports a subset of nsIPfeature.dll's names, so the one stand-in serves both.
cp bin/libnsIPfeature.so bin/libnsIPfeature_W.so
