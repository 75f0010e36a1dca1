#!/usr/bin/env python3
"""Stand-in for the vacuum oven's controller (a device), for running EPMon for VOS without one.

It makes a pseudo-terminal, links it where SerialPort.GetPortNames() lists it (/dev/ttyACM0 by
default), and answers the controller's protocol from its own state: temperature and vacuum PV move
toward their SV while controlled, the vacuum SV slopes over the seconds given, and a leak lets the
air back in. Its front panel is standard input, one command a line (PANEL below).
Commands other than polls that the program sends are printed as they arrive ("<< ETMP:1:4000").
"""
import argparse
import os
import select
import sys
import time
import tty

PANEL = "temp on [SV_C] | temp off | vcum on [SV_hPa] | vcum off | leak on|off | err HEX | opt 0|1 | show | quit"
AMBIENT_C = 25.0
ATMOSPHERE_HPA = 1013.0


class Oven:
    def __init__(self, temp_rate, vcum_rate):
        self.temp_rate, self.vcum_rate = temp_rate, vcum_rate
        self.temp_pv, self.temp_sv, self.temp_ctrl = AMBIENT_C, AMBIENT_C, False
        self.vcum_pv, self.vcum_sv, self.vcum_ctrl = ATMOSPHERE_HPA, ATMOSPHERE_HPA, False
        self.slope_sv, self.slope_from, self.slope_start, self.slope_sec = ATMOSPHERE_HPA, ATMOSPHERE_HPA, 0.0, 0
        self.leak, self.err, self.opt = False, 0, 1

    def set_vcum_sv(self, sv, sec=0):
        self.slope_from, self.slope_start, self.slope_sec = self.slope_now(), time.time(), max(sec, 0)
        self.vcum_sv = sv

    def slope_now(self):
        if not self.vcum_ctrl:
            return self.vcum_pv
        if self.slope_sec <= 0:
            return self.vcum_sv
        part = min((time.time() - self.slope_start) / self.slope_sec, 1.0)
        return self.slope_from + (self.vcum_sv - self.slope_from) * part

    def step(self, dt):
        def toward(pv, target, rate):
            return pv + max(-rate * dt, min(rate * dt, target - pv))
        self.temp_pv = toward(self.temp_pv, self.temp_sv if self.temp_ctrl else AMBIENT_C, self.temp_rate)
        self.slope_sv = self.slope_now()
        target = self.slope_sv if self.vcum_ctrl and not self.leak else ATMOSPHERE_HPA
        self.vcum_pv = toward(self.vcum_pv, target, self.vcum_rate)

    def answer(self, line):
        parts = line.split(":")
        tag, args = parts[0], [int(p) for p in parts[1:] if p.strip().lstrip("-").isdigit()]
        if tag == "GSTA":
            return "GSTA:%X" % ((2 if self.temp_ctrl else 0) | (1 if self.vcum_ctrl else 0) | (8 if self.leak else 0))
        if tag == "GERR":
            return "GERR:%04X" % self.err
        if tag == "GOPT":
            return "GOPT:%d" % self.opt
        if tag == "GPV1":
            return "GPV1:%d" % round(self.temp_pv * 100)
        if tag == "GSV1":
            return "GSV1:%d" % round(self.temp_sv * 100)
        if tag == "GPV2":
            return "GPV2:%d" % round(self.vcum_pv * 10)
        if tag == "GSV2":
            return "GSV2:%d/%d" % (round(self.vcum_sv * 10), round(self.slope_now() * 10))
        if tag == "GVST":
            return "GVST:%d" % (1 if self.vcum_ctrl else 0)
        if tag == "ETMP" and args:
            self.temp_ctrl = args[0] == 1
            if self.temp_ctrl and len(args) > 1:
                self.temp_sv = args[1] / 100.0
        elif tag == "SSV1" and args:
            self.temp_sv = args[0] / 100.0
        elif tag == "EVCM" and args:
            if args[0] == 1 and not self.vcum_ctrl:
                self.vcum_sv, self.slope_sec = self.vcum_pv, 0
            self.vcum_ctrl = args[0] == 1
            if self.vcum_ctrl and len(args) > 1:
                self.set_vcum_sv(args[1] / 10.0, args[2] if len(args) > 2 else 0)
        elif tag == "SSV2" and args:
            self.set_vcum_sv(args[0] / 10.0, args[1] if len(args) > 1 else 0)
        else:
            return tag + ":NG"
        return tag + ":OK"

    def panel(self, line):
        words = line.split()
        if not words:
            return
        cmd, on = words[0], len(words) > 1 and words[1] == "on"
        value = float(words[2]) if len(words) > 2 else None
        if cmd == "temp":
            self.temp_ctrl = on
            if value is not None:
                self.temp_sv = value
        elif cmd == "vcum":
            self.answer("EVCM:%d" % on + (":%d" % round(value * 10) if value is not None else ""))
        elif cmd == "leak":
            self.leak = on
        elif cmd == "err":
            self.err = int(words[1], 16)
        elif cmd == "opt":
            self.opt = int(words[1])
        elif cmd != "show":
            print("? " + PANEL, flush=True)
            return
        print("temp %s PV %.1f SV %.1f | vcum %s PV %.0f SV %.0f slope %.0f | leak %s err %04X opt %d" % (
            "on" if self.temp_ctrl else "off", self.temp_pv, self.temp_sv, "on" if self.vcum_ctrl else "off",
            self.vcum_pv, self.vcum_sv, self.slope_now(), "on" if self.leak else "off", self.err, self.opt), flush=True)


def main():
    ap = argparse.ArgumentParser(description="Stand-in for the vacuum oven's controller.")
    ap.add_argument("--link", default="/dev/ttyACM0", help="where to link the pseudo-terminal")
    ap.add_argument("--temp-rate", type=float, default=2.0, help="degrees C a second")
    ap.add_argument("--vcum-rate", type=float, default=50.0, help="hPa a second")
    opts = ap.parse_args()

    oven = Oven(opts.temp_rate, opts.vcum_rate)
    master, slave = os.openpty()
    tty.setraw(slave)
    if os.path.lexists(opts.link):
        os.remove(opts.link)
    os.symlink(os.ttyname(slave), opts.link)
    print("oven stand-in on %s (%s)" % (opts.link, os.ttyname(slave)), flush=True)

    panel, inputs, buff, keys, last = sys.stdin.fileno(), [master, sys.stdin.fileno()], b"", b"", time.time()
    try:
        while True:
            ready = select.select(inputs, [], [], 0.1)[0]
            now = time.time()
            oven.step(now - last)
            last = now
            if panel in ready:
                data = os.read(panel, 1024)
                if not data:
                    inputs.remove(panel)
                keys += data
                while b"\n" in keys:
                    line, keys = keys.split(b"\n", 1)
                    if line.strip() == b"quit":
                        return
                    oven.panel(line.decode(errors="replace"))
            if master in ready:
                buff += os.read(master, 1024)
                while b"\n" in buff:
                    raw, buff = buff.split(b"\n", 1)
                    line = raw.decode(errors="replace").strip()
                    if not line:
                        continue
                    if not line.startswith("G"):
                        print("<< " + line, flush=True)
                    os.write(master, (oven.answer(line) + "\r\n").encode())
    finally:
        os.remove(opts.link)


if __name__ == "__main__":
    main()
