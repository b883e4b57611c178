#!/usr/bin/env python3
"""A stand-in for SQL Server, for runs and tests of the updater; it is not SQL Server.

It listens on loopback and speaks enough TDS for System.Data.SqlClient: prelogin without
encryption, login, SQL batches and RPC calls (sp_executesql and stored procedures). Each database
is an SQLite file in the data folder, so the data is real and stays between runs. The T-SQL that
the updater sends is turned into SQLite: IF NOT EXISTS on sys.objects with BEGIN ... END, CREATE
TABLE with IDENTITY, CREATE and ALTER PROCEDURE and calling the procedures, SELECT TOP(n), N''
literals and + joins of strings. A statement that fails comes back as a SQL error.

    python3 stubs/sqlserver.py --port 14330 --data DIR [--database BradetoDb --seed FILE.sql]

The seed file runs in that database only when its file is new.
"""
import argparse
import datetime
import os
import re
import socketserver
import sqlite3
import struct

TOKEN = re.compile(r"""(?P<ws>\s+)|(?P<com>--[^\n]*|/\*.*?\*/)|(?P<str>N?'(?:[^']|'')*')
    |(?P<id>\[[^\]]*\]|"[^"]*"|[A-Za-z_#][\w$#]*)|(?P<var>@@?\w+)|(?P<num>\d+(?:\.\d+)?)|(?P<op>.)""",
                   re.S | re.X)
PACKET_SIZE = 4096
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])


class SqlError(Exception):
    def __init__(self, message, number=50000):
        Exception.__init__(self, message)
        self.number = number


def tokenize(text):
    return [(m.lastgroup, m.group()) for m in TOKEN.finditer(text) if m.lastgroup not in ("ws", "com")]


def word(token):
    return token[1].upper() if token[0] == "id" else None


def name_of(token):
    return token[1][1:-1] if token[1][0] in '["' else token[1]


def block_end(tokens, i):
    """tokens[i] is BEGIN (or CASE): the index of its matching END."""
    depth = 0
    for j in range(i, len(tokens)):
        if word(tokens[j]) in ("BEGIN", "CASE"):
            depth += 1
        elif word(tokens[j]) == "END":
            depth -= 1
            if depth == 0:
                return j
    raise SqlError("Incorrect syntax: BEGIN without END.", 102)


def to_sqlite(tokens):
    """The SQLite text of one T-SQL statement."""
    out, limit, i = [], None, 0
    while i < len(tokens):
        kind, text = tokens[i]
        nxt = tokens[i + 1][1] if i + 1 < len(tokens) else ""
        if kind == "id" and name_of(tokens[i]).lower() == "dbo" and nxt == ".":
            i += 2
            continue
        if word(tokens[i]) == "SYS" and nxt == "." and i + 2 < len(tokens):
            out.append("sys_" + name_of(tokens[i + 2]))
            i += 3
            continue
        if word(tokens[i]) == "TOP":
            if nxt == "(":
                limit, i = tokens[i + 2][1], i + 4
            else:
                limit, i = nxt, i + 2
            continue
        if text == "(" and nxt.upper() == "MAX" and i + 2 < len(tokens) and tokens[i + 2][1] == ")":
            i += 3
            continue
        if text == "+" and "str" in (tokens[i - 1][0], nxt and tokens[i + 1][0]):
            text = "||"
        elif kind == "str":
            text = text.lstrip("N")
        elif kind == "id" and text[0] == "[":
            text = '"' + text[1:-1] + '"'
        out.append(text)
        i += 1
    sql = " ".join(out)
    identity = re.search(r'("[^"]+"|\w+)\s+\w+\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)', sql, re.I)
    if identity:
        column = identity.group(1)
        sql = sql.replace(identity.group(0), column + " INTEGER PRIMARY KEY AUTOINCREMENT")
        sql = re.sub(r",\s*PRIMARY\s+KEY\s*\(\s*" + re.escape(column) + r"\s*\)", "", sql, flags=re.I)
    return sql + (" LIMIT " + limit if limit else "")


class Database:
    """One database: an SQLite file, with the stored procedures in a table of their own."""

    def __init__(self, path):
        self.db = sqlite3.connect(path, isolation_level=None, check_same_thread=False, timeout=10)
        self.db.create_function("GETDATE", 0, lambda: datetime.datetime.now().strftime("%Y-%m-%d %H:%M:%S.%f")[:-3])
        self.db.execute("CREATE TABLE IF NOT EXISTS __procedures(name TEXT PRIMARY KEY COLLATE NOCASE, params TEXT, body TEXT)")
        self.db.execute("CREATE TEMP VIEW sys_objects AS SELECT name, 'U' AS type FROM main.sqlite_master "
                        "WHERE type='table' AND name NOT LIKE 'sqlite%' AND name <> '__procedures' "
                        "UNION ALL SELECT name, 'P' FROM main.__procedures")

    def run(self, text, params=None):
        """Runs a batch; a list of ('rows', columns, rows) and ('count', n) results."""
        try:
            return self.run_tokens(tokenize(text), params or {})
        except sqlite3.Error as e:
            raise SqlError(str(e))

    def run_tokens(self, tokens, params):
        results, i = [], 0
        while i < len(tokens):
            w = word(tokens[i])
            if tokens[i][1] == ";":
                i += 1
            elif w == "IF":
                begin = next((j for j in range(i + 1, len(tokens)) if word(tokens[j]) == "BEGIN"), None)
                if begin is None:
                    raise SqlError("Incorrect syntax near 'IF'.", 102)
                end = block_end(tokens, begin)
                condition = self.db.execute("SELECT CASE WHEN " + to_sqlite(tokens[i + 1:begin]) + " THEN 1 ELSE 0 END", params)
                if condition.fetchone()[0]:
                    results += self.run_tokens(tokens[begin + 1:end], params)
                i = end + 1
            elif w == "BEGIN":
                end = block_end(tokens, i)
                results += self.run_tokens(tokens[i + 1:end], params)
                i = end + 1
            elif w in ("CREATE", "ALTER") and i + 1 < len(tokens) and word(tokens[i + 1]) in ("PROC", "PROCEDURE"):
                self.define_procedure(w, tokens[i + 2:])
                i = len(tokens)
            else:
                end = next((j for j in range(i, len(tokens)) if tokens[j][1] == ";"), len(tokens))
                results.append(self.statement(tokens[i:end], params))
                i = end
        return results

    def statement(self, tokens, params):
        cursor = self.db.execute(to_sqlite(tokens), params)
        if cursor.description:
            return ("rows", [d[0] for d in cursor.description], cursor.fetchall())
        return ("count", max(cursor.rowcount, 0))

    def define_procedure(self, verb, tokens):
        name, as_at = name_of(tokens[0]), next(j for j, t in enumerate(tokens) if word(t) == "AS")
        if tokens[1][1] == ".":
            name = name_of(tokens[2])
        exists = self.db.execute("SELECT 1 FROM __procedures WHERE name=?", (name,)).fetchone()
        if verb == "CREATE" and exists:
            raise SqlError("There is already an object named '%s' in the database." % name, 2714)
        if verb == "ALTER" and not exists:
            raise SqlError("Invalid object name '%s'." % name, 208)
        names = ",".join(t[1][1:] for t in tokens[:as_at] if t[0] == "var")
        body = " ".join(t[1] for t in tokens[as_at + 1:])
        self.db.execute("INSERT OR REPLACE INTO __procedures(name, params, body) VALUES(?, ?, ?)", (name, names, body))

    def call(self, name, args):
        """Runs a stored procedure; args holds (name or None, value) in the order given."""
        row = self.db.execute("SELECT params, body FROM __procedures WHERE name=?", (name.split(".")[-1].strip("[]"),)).fetchone()
        if not row:
            raise SqlError("Could not find stored procedure '%s'." % name, 2812)
        declared = [p for p in row[0].split(",") if p]
        params = dict.fromkeys(declared)
        for position, (arg, value) in enumerate(args):
            params[arg or declared[position]] = value
        return self.run(row[1], params)


# --------------------------------------------------------------------------------------- TDS --

def b_varchar(text):
    data = text.encode("utf-16-le")
    return bytes([len(text)]) + data


def us_varchar(text):
    return struct.pack("<H", len(text)) + text.encode("utf-16-le")


def done(token, status, rowcount, command=0):
    return bytes([token]) + struct.pack("<HHQ", status, command, rowcount)


def error_token(e, line=1):
    body = struct.pack("<iBB", e.number, 1, 16) + us_varchar(str(e)) + b_varchar("stub") + b_varchar("") + struct.pack("<i", line)
    return b"\xAA" + struct.pack("<H", len(body)) + body


def plp(data):
    return struct.pack("<QI", len(data), len(data)) + data + (struct.pack("<I", 0) if data else b"")


def result_tokens(columns, rows):
    kinds = []
    for c in range(len(columns)):
        values = [r[c] for r in rows if r[c] is not None]
        kinds.append(type(values[0]) if values and all(type(v) is type(values[0]) for v in values) else str)
    meta = struct.pack("<H", len(columns))
    for name, kind in zip(columns, kinds):
        meta += struct.pack("<IH", 0, 1)
        if kind is int:
            meta += b"\x26\x08"
        elif kind is float:
            meta += b"\x6D\x08"
        elif kind is bytes:
            meta += b"\xA5\xFF\xFF"
        else:
            meta += b"\xE7\xFF\xFF" + COLLATION
        meta += b_varchar(name)
    out = b"\x81" + meta
    for row in rows:
        out += b"\xD1"
        for value, kind in zip(row, kinds):
            if kind in (int, float):
                out += b"\x00" if value is None else b"\x08" + struct.pack("<q" if kind is int else "<d", value)
            elif value is None:
                out += b"\xFF" * 8
            else:
                out += plp(value if kind is bytes else str(value).encode("utf-16-le"))
    return out


class Reader:
    def __init__(self, data, pos=0):
        self.data, self.pos = data, pos

    def take(self, n):
        self.pos += n
        return self.data[self.pos - n:self.pos]

    def unpack(self, fmt):
        return struct.unpack(fmt, self.take(struct.calcsize(fmt)))[0]

    def text(self, chars):
        return self.take(chars * 2).decode("utf-16-le")

    def plp(self):
        if self.unpack("<Q") == 0xFFFFFFFFFFFFFFFF:
            return None
        data = b""
        while True:
            size = self.unpack("<I")
            if size == 0:
                return data
            data += self.take(size)

    def value(self):
        """One TYPE_INFO and the value after it, as a parameter of an RPC call carries them."""
        kind = self.unpack("B")
        fixed = {0x30: "B", 0x32: "?", 0x34: "<h", 0x38: "<i", 0x7F: "<q", 0x3E: "<d", 0x3B: "<f"}
        if kind in fixed:
            return self.unpack(fixed[kind])
        if kind == 0x1F:
            return None
        if kind in (0x26, 0x68, 0x6D, 0x6F, 0x24, 0x6A, 0x6C, 0x2A, 0x29, 0x28):
            scale = 0
            if kind != 0x28:
                scale = self.unpack("B")
            if kind in (0x6A, 0x6C):
                self.take(1)
                scale = self.unpack("B")
            size = self.unpack("B")
            raw = self.take(size)
            if size == 0:
                return None
            if kind == 0x26:
                return int.from_bytes(raw, "little", signed=size > 1)
            if kind == 0x68:
                return raw[0] != 0
            if kind == 0x6D:
                return struct.unpack("<d" if size == 8 else "<f", raw)[0]
            if kind in (0x6A, 0x6C):
                number = int.from_bytes(raw[1:], "little") / 10 ** scale
                return number if raw[0] else -number
            if kind == 0x6F:
                days, ticks = struct.unpack("<iI" if size == 8 else "<HH", raw)
                moment = datetime.datetime(1900, 1, 1) + datetime.timedelta(days=days)
                moment += datetime.timedelta(milliseconds=ticks * 10 / 3 if size == 8 else ticks * 60000)
                return moment.strftime("%Y-%m-%d %H:%M:%S.%f")[:-3]
            if kind in (0x2A, 0x28):
                days = int.from_bytes(raw[-3:], "little")
                moment = datetime.datetime(1, 1, 1) + datetime.timedelta(days=days)
                if kind == 0x2A:
                    moment += datetime.timedelta(microseconds=int.from_bytes(raw[:-3], "little") * 10 ** 6 // 10 ** scale)
                return moment.strftime("%Y-%m-%d %H:%M:%S.%f")[:-3]
            return raw.hex()
        if kind in (0xA5, 0xAD, 0xA7, 0xAF, 0xE7, 0xEF):
            size = self.unpack("<H")
            if kind in (0xA7, 0xAF, 0xE7, 0xEF):
                self.take(5)
            if size == 0xFFFF:
                raw = self.plp()
            else:
                length = self.unpack("<H")
                raw = None if length == 0xFFFF else self.take(length)
            if raw is None or kind in (0xA5, 0xAD):
                return raw
            return raw.decode("utf-16-le") if kind in (0xE7, 0xEF) else raw.decode("latin-1")
        if kind in (0x63, 0x23, 0x22):
            self.take(4)
            if kind != 0x22:
                self.take(5)
            size = self.unpack("<i")
            raw = None if size < 0 else self.take(size)
            if raw is None or kind == 0x22:
                return raw
            return raw.decode("utf-16-le" if kind == 0x63 else "latin-1")
        raise SqlError("Parameter type 0x%02X is not supported." % kind)


class Session(socketserver.BaseRequestHandler):
    """One client connection."""

    def read_message(self):
        data = b""
        while True:
            header = self.exact(8)
            body = header and self.exact(struct.unpack(">H", header[2:4])[0] - 8)
            if body is None:
                return None, None
            data += body
            if header[1] & 1:
                return header[0], data

    def exact(self, n):
        data = b""
        while len(data) < n:
            part = self.request.recv(n - len(data))
            if not part:
                return None
            data += part
        return data

    def send(self, payload, kind=4):
        step, number = PACKET_SIZE - 8, 1
        for start in range(0, max(len(payload), 1), step):
            part = payload[start:start + step]
            last = start + step >= len(payload)
            self.request.sendall(struct.pack(">BBHHBB", kind, 1 if last else 0, len(part) + 8, 0, number % 256, 0) + part)
            number += 1

    def handle(self):
        self.database = None
        while True:
            kind, data = self.read_message()
            if kind is None:
                return
            if kind == 0x12:
                self.send(self.prelogin())
            elif kind == 0x10:
                self.send(self.login(data))
            elif kind == 0x01:
                reader = self.skip_headers(data)
                self.send(self.respond(lambda: self.database.run(reader.text((len(data) - reader.pos) // 2)), False))
            elif kind == 0x03:
                self.send(self.respond(lambda: self.rpc(self.skip_headers(data)), True))
            else:
                self.send(done(0xFD, 0x20 if kind == 0x06 else 0, 0))

    def prelogin(self):
        options = [(0, bytes([15, 0, 0x07, 0xD0, 0, 0])), (1, b"\x02"), (2, b"\x00"), (3, b""), (4, b"\x00")]
        offset, head, body = 5 * len(options) + 1, b"", b""
        for token, value in options:
            head += struct.pack(">BHH", token, offset + len(body), len(value))
            body += value
        return head + b"\xFF" + body

    def login(self, data):
        tds_version = data[4:8][::-1]
        offset, chars = struct.unpack("<HH", data[68:72])
        name = data[offset:offset + chars * 2].decode("utf-16-le") or "master"
        path = os.path.join(self.server.data, re.sub(r"[^\w.-]", "_", name) + ".sqlite")
        self.database = Database(path)
        ack = b"\x01" + tds_version + b_varchar("Microsoft SQL Server") + bytes([15, 0, 0x07, 0xD0])
        out = b"\xAD" + struct.pack("<H", len(ack)) + ack
        for kind, new in ((1, b_varchar(name)), (4, b_varchar(str(PACKET_SIZE))), (7, bytes([5]) + COLLATION)):
            body = bytes([kind]) + new + b"\x00"
            out += b"\xE3" + struct.pack("<H", len(body)) + body
        return out + done(0xFD, 0, 0)

    @staticmethod
    def skip_headers(data):
        return Reader(data, struct.unpack("<I", data[:4])[0])

    def rpc(self, reader):
        size = reader.unpack("<H")
        name = {10: "sp_executesql"}.get(reader.unpack("<H"), "") if size == 0xFFFF else reader.text(size)
        reader.take(2)
        args = []
        while reader.pos < len(reader.data) and reader.data[reader.pos] not in (0x80, 0xFF):
            arg = reader.text(reader.unpack("B"))
            reader.take(1)
            args.append((arg[1:] or None, reader.value()))
        if name.lower() == "sp_executesql":
            return self.database.run(args[0][1], {arg: value for arg, value in args[2:]})
        return self.database.call(name, args)

    def respond(self, work, in_procedure):
        """Runs the work and turns its results, or its error, into tokens."""
        try:
            results = work()
        except SqlError as e:
            return error_token(e) + done(0xFE if in_procedure else 0xFD, 0x02, 0)
        parts = []
        for result in results:
            if result[0] == "rows":
                parts.append((result_tokens(result[1], result[2]), len(result[2]), 0xC1))
            else:
                parts.append((b"", result[1], 0))
        if in_procedure:
            out = b"".join(tokens + done(0xFF, 0x11, count, command) for tokens, count, command in parts)
            return out + b"\x79" + struct.pack("<i", 0) + done(0xFE, 0, 0)
        out = b"".join(tokens + done(0xFD, 0x11 if n < len(parts) - 1 else 0x10, count, command)
                       for n, (tokens, count, command) in enumerate(parts))
        return out or done(0xFD, 0, 0)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    parser = argparse.ArgumentParser(description="A SQL Server stand-in on loopback.")
    parser.add_argument("--port", type=int, default=14330)
    parser.add_argument("--data", required=True)
    parser.add_argument("--database", default="BradetoDb")
    parser.add_argument("--seed")
    args = parser.parse_args()
    os.makedirs(args.data, exist_ok=True)
    path = os.path.join(args.data, args.database + ".sqlite")
    if args.seed and not os.path.exists(path):
        with open(args.seed, encoding="utf-8") as seed:
            Database(path).run(seed.read())
    server = Server(("127.0.0.1", args.port), Session)
    server.data = args.data
    print("SQL Server stand-in on 127.0.0.1,%d with data in %s" % (args.port, args.data), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
