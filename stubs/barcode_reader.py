#!/usr/bin/env python3
"""Stand-in for the barcode reader, a serial device: each plate code typed on a line (or given
with --code) is sent as the reader sends a scanned code, followed by a carriage return.

    socat -d -d pty,raw,echo=0 pty,raw,echo=0          # gives two linked pseudo-terminals
    python3 stubs/barcode_reader.py /dev/pts/N --code G2
"""
import argparse
import os
import sys
import tty

parser = argparse.ArgumentParser()
parser.add_argument("port")
parser.add_argument("--code", action="append", default=[])
args = parser.parse_args()
fd = os.open(args.port, os.O_RDWR | os.O_NOCTTY)
tty.setraw(fd)
for code in args.code or (line.strip() for line in sys.stdin):
    os.write(fd, code.encode("ascii") + b"\r")
    print("sent", code, flush=True)
