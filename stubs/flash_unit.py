#!/usr/bin/env python3
"""Stand-in for the flash light unit, a device of the imaging cabinet.

It speaks the protocol of FlashDeviceControl_TCPIP and FlashDeviceControl_SerialComm: each command
("D;" top lights on, "G;" back lights on, "H;" init/all off, "F;", "I;", "J;", "K;") is answered
with ACK (0x06) and "C;"; a command it does not know, or one named with --refuse, is answered "E;".
Pressing its button sends "T;": type "t" and Enter, or give --button SECONDS to press it once that
long after the first connection. Each command received is printed on a line.

    python3 stubs/flash_unit.py --port 11000              # TCP on 127.0.0.1
    socat -d -d pty,raw,echo=0 pty,raw,echo=0              # gives two linked pseudo-terminals
    python3 stubs/flash_unit.py --serial /dev/pts/N        # serial, on one of them
"""
import argparse
import os
import socket
import sys
import termios
import threading
import time
import tty

KNOWN = {"D;", "F;", "G;", "I;", "H;", "J;", "K;"}


def serve(read, write, refused):
    pending = ""
    while True:
        data = read()
        if not data:
            return
        pending += data.decode("ascii", "replace")
        while ";" in pending:
            command, pending = pending.split(";", 1)
            command = command.strip() + ";"
            print(command, flush=True)
            write(b"\x06C;" if command in KNOWN and command not in refused else b"E;")


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int)
    parser.add_argument("--serial")
    parser.add_argument("--refuse", action="append", default=[])
    parser.add_argument("--button", type=float)
    args = parser.parse_args()
    writers = []

    def press():
        for write in list(writers):
            write(b"T;")

    def button_later():
        while not writers:
            time.sleep(0.05)
        time.sleep(args.button)
        press()

    if args.button is not None:
        threading.Thread(target=button_later, daemon=True).start()
    threading.Thread(target=lambda: [press() for line in sys.stdin if line.strip() == "t"], daemon=True).start()

    if args.serial:
        fd = os.open(args.serial, os.O_RDWR | os.O_NOCTTY)
        tty.setraw(fd)
        termios.tcflush(fd, termios.TCIOFLUSH)
        writers.append(lambda data: os.write(fd, data))
        print("listening", flush=True)
        serve(lambda: os.read(fd, 256), writers[0], args.refuse)
        return
    server = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    server.bind(("127.0.0.1", args.port))
    server.listen(5)
    print("listening", flush=True)
    while True:
        connection, _ = server.accept()
        writers[:] = [connection.sendall]
        threading.Thread(target=serve, args=(lambda c=connection: c.recv(256), connection.sendall, args.refuse), daemon=True).start()


if __name__ == "__main__":
    main()
