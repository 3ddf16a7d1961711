#!/usr/bin/env python3
"""Stand-in for the office web server that the terminal exchanges files with.

Written from the terminal's calls (Uni.HttpDownloadFile, Uni.HttpDownloadFileToStream,
Uni.HttpUploadFile with MyHttpPost): serves the files of one folder and stores the files sent to it
in another. Bound to 127.0.0.1; it checks no user name or password.

    GET  <base>download-list.php?showtime=1    one line a file: "name yyyymmdd-hhmmss"
    GET  <base>download-get.php?filename=NAME  the file's bytes (only files of the folder)
    POST <base>upload-put.php                  multipart: text Nazev, file Soubor; answers OK

Usage: server.py PORT SERVED_FOLDER RECEIVING_FOLDER
"""
import email
import os
import re
import sys
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

PORT = int(sys.argv[1])
ZDROJ = os.path.realpath(sys.argv[2])
CIL = os.path.realpath(sys.argv[3])


class Obsluha(BaseHTTPRequestHandler):
	def odpovez(self, kod, data, typ="text/plain"):
		self.send_response(kod)
		self.send_header("Content-Type", typ)
		self.send_header("Content-Length", str(len(data)))
		self.end_headers()
		self.wfile.write(data)

	def do_GET(self):
		url = urlsplit(self.path)
		if url.path.endswith("/download-list.php"):
			radky = []
			for jmeno in sorted(os.listdir(ZDROJ)):
				cesta = os.path.join(ZDROJ, jmeno)
				if os.path.isfile(cesta):
					cas = time.strftime("%Y%m%d-%H%M%S", time.localtime(os.path.getmtime(cesta)))
					radky.append(jmeno + " " + cas + "\r\n")
			return self.odpovez(200, "".join(radky).encode("utf-8"))
		if url.path.endswith("/download-get.php"):
			jmeno = parse_qs(url.query).get("filename", [""])[0]
			cesta = os.path.realpath(os.path.join(ZDROJ, jmeno))
			if jmeno and os.path.dirname(cesta) == ZDROJ and os.path.isfile(cesta):
				with open(cesta, "rb") as f:
					return self.odpovez(200, f.read(), "application/octet-stream")
		self.odpovez(404, b"NOT FOUND")

	def do_POST(self):
		if not urlsplit(self.path).path.endswith("/upload-put.php"):
			return self.odpovez(404, b"NOT FOUND")
		delka = int(self.headers.get("Content-Length", "0"))
		telo = self.rfile.read(delka)
		zprava = email.message_from_bytes(
			b"Content-Type: " + self.headers.get("Content-Type", "").encode("latin-1") + b"\r\n\r\n" + telo)
		for cast in zprava.get_payload() if zprava.is_multipart() else []:
			hlavicka = re.match(r'form-data; name="Soubor"; filename="([^"]*)"', cast.get("Content-Disposition", ""))
			if hlavicka:
				# The terminal sends its full local path; the file is stored under its base name.
				jmeno = hlavicka.group(1).replace("\\", "/").split("/")[-1]
				if jmeno not in ("", ".", ".."):
					with open(os.path.join(CIL, jmeno), "wb") as f:
						f.write(cast.get_payload(decode=True) or b"")
					return self.odpovez(200, ("OK " + jmeno + "\r\n").encode("utf-8"))
		self.odpovez(200, b"CHYBA: soubor nebyl prijat\r\n")

	def log_message(self, format, *args):
		pass


if __name__ == "__main__":
	ThreadingHTTPServer(("127.0.0.1", PORT), Obsluha).serve_forever()
