#!/usr/bin/env python3
"""Stand-in for the game's mbed board (no board can be had here).

Opens a pseudo-terminal and links it as COM3 in the folder it runs in, where the game opens its
serial port, and answers the game's requests as the board does:
  1          -> the button word in hex (SW1..SW6 = bits 6..11), then a newline
  4          -> "4 P1 P2 S1 S2" in hex (potentiometers and sliders, 0..4095)
  a          -> "a X Y Z", the accelerometer as hex bytes (two's complement)
  l I S\\r\\n -> sets LED I to S (printed when it changes), answered with a line
Standard input sets the state, one "NAME VALUE" a line: SW1..SW6 (0/1), P1 P2 S1 S2, X Y Z.
"""
import os
import pty
import signal
import sys
import threading
import tty

state = {name: 0 for name in ("SW1", "SW2", "SW3", "SW4", "SW5", "SW6", "P1", "P2", "S1", "S2", "X", "Y", "Z")}
leds = [0, 0, 0, 0]


def answer(request):
    if request == "1":
        word = sum(1 << (5 + i) for i in range(1, 7) if state["SW%d" % i])
        return "%x\n" % word
    if request == "4":
        return "4 %x %x %x %x\n" % tuple(state[n] for n in ("P1", "P2", "S1", "S2"))
    if request == "a":
        return "a %x %x %x\n" % tuple(state[n] & 0xFF for n in ("X", "Y", "Z"))
    words = request.split()
    if len(words) == 3 and words[0] == "l":
        index, value = int(words[1]), int(words[2])
        if leds[index] != value:
            leds[index] = value
            print("LED %d %s" % (index, "on" if value else "off"), flush=True)
        return "l %d %d\n" % (index, value)
    return None


def read_state():
    for line in sys.stdin:
        words = line.split()
        if len(words) == 2 and words[0] in state:
            state[words[0]] = int(words[1])


def main():
    master, slave = pty.openpty()
    tty.setraw(slave)
    link = os.path.join(os.getcwd(), "COM3")
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    threading.Thread(target=read_state, daemon=True).start()
    print("board on %s" % link, flush=True)
    pending = ""
    try:
        while True:
            for char in os.read(master, 1024).decode("ascii", "replace"):
                if pending or char == "l":
                    pending += char
                    if char != "\n":
                        continue
                    request, pending = pending.strip(), ""
                else:
                    request = char
                reply = answer(request)
                if reply:
                    os.write(master, reply.encode("ascii"))
    except KeyboardInterrupt:
        pass
    finally:
        os.remove(link)


main()
