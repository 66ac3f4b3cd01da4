#!/usr/bin/env python3
"""Stand-in for the robot's board, an ATmega32U4 with an AVR109 bootloader, on a pseudo terminal.

Usage: python3 stubs/board.py LINK

Opens a pseudo terminal and links it at LINK until it ends. Its sketch echoes every byte it
receives. Setting the port to 1200 baud (the 1200-baud touch) restarts it into its bootloader,
which answers avrdude's AVR109 commands, keeps what is written to its 32 KiB flash, writes the
flash that was programmed to LINK.bin when avrdude leaves ('E'), and then runs the sketch again.
"""
import os
import select
import signal
import sys
import termios
import tty

FLASH_SIZE = 32 * 1024
BUFFER_SIZE = 128
# The ATmega32U4's signature 1E 95 87, which AVR109 sends last byte first.
SIGNATURE = bytes([0x87, 0x95, 0x1E])
DEVICE_CODE = 0x44
# Commands answered with a carriage return, with the number of parameter bytes each takes.
ACKNOWLEDGED = {b'P': 0, b'L': 0, b'T': 1, b'x': 1, b'y': 1, b'l': 1, b'A': 2, b'H': 3}
# Commands answered with fixed bytes: programmer id, software version, hardware version,
# programmer type, auto increment, device codes, fuse and lock bytes.
REPLIES = {
    b'S': b'AVRBOOT', b'V': b'10', b'v': b'?', b'p': b'S', b'a': b'Y',
    b't': bytes([DEVICE_CODE, 0]), b's': SIGNATURE,
    b'F': b'\xff', b'N': b'\xff', b'Q': b'\xff', b'r': b'\xff',
}


class Bootloader:
    """The AVR109 bootloader: answers the commands at the start of what it received."""

    def __init__(self, flash, bin_file):
        self.flash = flash
        self.bin_file = bin_file
        self.address = 0
        self.end = 0
        self.done = False

    def handle(self, data):
        """Answers each whole command at the start of data; returns the answer and the bytes used."""
        answer = bytearray()
        used = 0
        while used < len(data) and not self.done:
            reply, size = self.command(data[used:])
            if size == 0:
                break
            answer += reply
            used += size
        return bytes(answer), used

    def command(self, data):
        """Answers one command; size 0 means that the command is not whole yet."""
        cmd = data[:1]
        if cmd == b'\x1b':
            return b'', 1
        if cmd in REPLIES:
            return REPLIES[cmd], 1
        if cmd == b'b':
            return b'Y' + BUFFER_SIZE.to_bytes(2, 'big'), 1
        if cmd in ACKNOWLEDGED:
            size = 1 + ACKNOWLEDGED[cmd]
            if len(data) < size:
                return b'', 0
            if cmd in (b'A', b'H'):
                self.address = int.from_bytes(data[1:size], 'big')
            return b'\r', size
        if cmd == b'e':
            self.flash[:] = b'\xff' * FLASH_SIZE
            return b'\r', 1
        if cmd == b'E':
            with open(self.bin_file, 'wb') as out:
                out.write(self.flash[:self.end])
            self.done = True
            return b'\r', 1
        if cmd in (b'B', b'g'):
            return self.block(data)
        return b'?', 1

    def block(self, data):
        """Writes ('B') or reads ('g') a block of flash at the word address, which then moves on."""
        if len(data) < 4:
            return b'', 0
        length = int.from_bytes(data[1:3], 'big')
        size = 4 + length if data[:1] == b'B' else 4
        if len(data) < size:
            return b'', 0
        if data[3:4] != b'F':
            return b'?', size
        start = self.address * 2
        self.address += length // 2
        if data[:1] == b'g':
            return bytes(self.flash[start:start + length]), size
        self.flash[start:start + length] = data[4:size]
        self.end = max(self.end, start + length)
        return b'\r', size


def speed(fd):
    return termios.tcgetattr(fd)[5]


def run(master, slave, bin_file):
    flash = bytearray(b'\xff' * FLASH_SIZE)
    bootloader = None
    received = b''
    last_speed = speed(slave)
    while True:
        readable, _, _ = select.select([master], [], [], 0.02)
        current_speed = speed(slave)
        if current_speed == termios.B1200 and last_speed != termios.B1200:
            bootloader = Bootloader(flash, bin_file)
            received = b''
        last_speed = current_speed
        if not readable:
            continue
        data = os.read(master, 4096)
        if bootloader is None:
            os.write(master, data)
            continue
        answer, used = bootloader.handle(received + data)
        received = (received + data)[used:]
        os.write(master, answer)
        if bootloader.done:
            bootloader = None
            received = b''


def main():
    link = sys.argv[1]
    master, slave = os.openpty()
    tty.setraw(slave)
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    signal.signal(signal.SIGTERM, lambda signum, frame: sys.exit(0))
    try:
        run(master, slave, link + '.bin')
    except KeyboardInterrupt:
        pass
    finally:
        os.remove(link)


if __name__ == '__main__':
    main()
