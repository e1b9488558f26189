#!/usr/bin/env python3
"""Stand-in for the external (manual) colony counter, a serial device. It speaks the lines DotComm
reads and writes, each ending in CR LF: it answers "VER" with "VER:DOT stand-in", "COUNT" with
"COUNT:<sequence>,<count>" (then starts the next plate), "NOW" with "NOW:<count>" and "RESET" with
"RESET OK". Each tap on the counter sends "NOW:<count>"; its button sends "READY". Type "+" (a tap)
or "r" (the button) and Enter, or give --taps N to tap N times and press the button --delay seconds
after the program's first command (the "VER" that finds the counter).

    socat -d -d pty,raw,echo=0 pty,raw,echo=0          # gives two linked pseudo-terminals
    python3 stubs/colony_counter.py /dev/pts/N --taps 7 --delay 2
"""
import argparse
import os
import sys
import threading
import time
import tty

parser = argparse.ArgumentParser()
parser.add_argument("port")
parser.add_argument("--taps", type=int)
parser.add_argument("--delay", type=float, default=1.0)
args = parser.parse_args()
fd = os.open(args.port, os.O_RDWR | os.O_NOCTTY)
tty.setraw(fd)
state = {"count": 0, "sequence": 1}
opened = threading.Event()


def send(line):
    os.write(fd, line.encode("ascii") + b"\r\n")
    print("sent", line, flush=True)


def press(key):
    if key == "+":
        state["count"] += 1
        send("NOW:%d" % state["count"])
    elif key == "r":
        send("READY")


def scripted():
    opened.wait()
    time.sleep(args.delay)
    for _ in range(args.taps):
        press("+")
        time.sleep(0.05)
    press("r")


if args.taps is not None:
    threading.Thread(target=scripted, daemon=True).start()
threading.Thread(target=lambda: [press(line.strip()) for line in sys.stdin], daemon=True).start()
print("listening", flush=True)
pending = ""
while True:
    data = os.read(fd, 256)
    if not data:
        break
    pending += data.decode("ascii", "replace")
    while "\r\n" in pending:
        command, pending = pending.split("\r\n", 1)
        print("received", command, flush=True)
        if command == "VER":
            send("VER:DOT stand-in")
        elif command == "COUNT":
            send("COUNT:%d,%d" % (state["sequence"], state["count"]))
            state["sequence"] += 1
            state["count"] = 0
        elif command == "NOW":
            send("NOW:%d" % state["count"])
        elif command.startswith("RESET"):
            state["count"] = 0
            send("RESET OK")
        opened.set()
