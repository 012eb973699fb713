#!/bin/sh
# Runs a .NET Framework program (net48 IL) on Debian's 32-bit Mono, as the program's 4-byte pointer
# slots need: natively where the kernel runs 32-bit Arm code, else under qemu-arm.
# Usage: ./mono32.sh program.exe [args...]   (the first run fetches the runtime into .mono32/)
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
F="$HERE/.mono32"
if [ ! -x "$F/usr/bin/mono-sgen" ]; then
  command -v mono >/dev/null 2>&1 || apt-get install -y -q mono-complete >&2
  dpkg --print-foreign-architectures | grep -qx armhf || { dpkg --add-architecture armhf; apt-get update -q >&2; }
  mkdir -p "$F/debs"
  (cd "$F/debs" && apt-get download mono-runtime-sgen:armhf mono-runtime-common:armhf libc6:armhf \
    libgcc-s1:armhf zlib1g:armhf libgssapi-krb5-2:armhf libkrb5-3:armhf libk5crypto3:armhf \
    libcom-err2:armhf libkrb5support0:armhf libkeyutils1:armhf libssl3:armhf >&2)
  for d in "$F"/debs/*.deb; do dpkg -x "$d" "$F"; done
  rm -rf "$F/debs"
fi
sed "s|\$mono_libdir|$F/usr/lib|g" "$F/etc/mono/config" > "$F/config"
LP="$F/lib/arm-linux-gnueabihf:$F/usr/lib/arm-linux-gnueabihf:$F/usr/lib"
if "$F/lib/ld-linux-armhf.so.3" --help >/dev/null 2>&1; then
  exec "$F/lib/ld-linux-armhf.so.3" --library-path "$LP" "$F/usr/bin/mono-sgen" --config "$F/config" "$@"
fi
command -v qemu-arm >/dev/null 2>&1 || apt-get install -y -q qemu-user >&2
exec qemu-arm -L "$F" -E LD_LIBRARY_PATH="$LP" "$F/usr/bin/mono-sgen" --config "$F/config" "$@"
