/*
 * Tests that drive the running application through its download, import, export and upload
 * windows, with a local HTTP server process on the other end. Server makes a source folder Zdroj
 * and a receive folder Cil in the temp folder, starts the server script on a free loopback port
 * and returns only once that port accepts connections; tests put files to download into Zdroj and
 * read what was uploaded from Cil. ZapisTabulku writes table files in the import format, and
 * Doklady fills tables that export turns into upload files. Where both are used, the application
 * is disposed before the server, because its using block is the inner one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Belriren;
using Xunit;

namespace Plantis.Tests
{
	/// <summary>The data-transfer server stand-in (stubs/server.py) on a free port of 127.0.0.1.</summary>
	public sealed class Server : IDisposable
	{
		/// <summary>
		/// A new GUID in the name gives each Server instance its own folder, so successive servers
		/// never see each other's files.
		/// </summary>
		public readonly string Zdroj = Path.Combine(Path.GetTempPath(), "plantis-server-" + Guid.NewGuid().ToString("N"));
		public readonly string Cil;
		public readonly string Adresa;
		private readonly Process fProces;

		public Server()
		{
			// Cil is a sibling of Zdroj, not inside it, so a link from Zdroj to a file in Cil
			// points outside the served folder; J5 relies on this.
			Cil = Zdroj + "-prijato";
			Directory.CreateDirectory(Zdroj);
			Directory.CreateDirectory(Cil);
			// Port 0 makes the system pick a free port; the listener is stopped straight away so
			// the server process can bind that port.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			// Walks up from the executable's folder until one holds stubs/server.py; if no
			// ancestor has it, GetDirectoryName ends at null and Path.Combine throws.
			string skript = Aplikace.ExeAdresar;
			while (!File.Exists(Path.Combine(skript, "stubs", "server.py"))) skript = Path.GetDirectoryName(skript);
			// The script gets the port, then the source and receive folders, each path quoted so
			// spaces survive; UseShellExecute false runs python3 directly.
			fProces = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" {1} \"{2}\" \"{3}\"", Path.Combine(skript, "stubs", "server.py"), port, Zdroj, Cil)) { UseShellExecute = false });
			Adresa = "http://127.0.0.1:" + port + "/";
			// Polls the port every 100 ms; a SocketException after more than 100 retries, about
			// ten seconds, is rethrown and fails the constructor.
			for (int i = 0; ; i++)
			{
				try { using (new TcpClient("127.0.0.1", port)) break; }
				catch (SocketException) { if (i > 100) throw; Thread.Sleep(100); }
			}
		}

		public void Dispose()
		{
			// WaitForExit runs in both cases, so Dispose returns only after the process has ended.
			if (!fProces.HasExited) fProces.Kill();
			fProces.WaitForExit();
		}
	}

	/// <summary>Download, import, export and upload (J5, J6, J17–J19).</summary>
	public class PrenosTesty
	{
		/// <summary>
		/// Both server addresses point at the same local server, so the download and upload windows
		/// reach it whichever address they use.
		/// </summary>
		private static Aplikace SpustSeServerem(Server aServer)
		{
			return Aplikace.Spust(c => { c.WebServerIntranet = aServer.Adresa; c.WebServerInternet = aServer.Adresa; });
		}

		/// <summary>
		/// Returns the Text of the TextBox named aPole on form f, read through a.V.
		/// </summary>
		private static string Log(Aplikace a, Form f, string aPole)
		{
			return a.V(() => Aplikace.Pole<TextBox>(f, aPole).Text);
		}

		[Fact]
		public void J5_Stazeni_novejsich_souboru_s_vlajkou_a_casem_serveru()
		{
			using (Server s = new Server())
			using (Aplikace a = SpustSeServerem(s))
			{
				// The server files get this write time; the downloaded copies must carry the same
				// time, not the time of the download.
				DateTime cas = new DateTime(2026, 3, 4, 5, 6, 7);
				foreach (string jmeno in new[] { "Pobocky.dat", "Lokace.dat" })
				{
					File.WriteAllText(Path.Combine(s.Zdroj, jmeno), "data " + jmeno);
					File.SetLastWriteTime(Path.Combine(s.Zdroj, jmeno), cas);
				}
				// A file of the server whose name, with a backslash in it, leads out of the folder
				// (made outside Mono, which would map the backslash).
				Process.Start("touch", "\"" + s.Zdroj + "/..\\Zbozi.dat\"").WaitForExit();
				// Read before the window opens; every downloaded file and its flag are expected in
				// this folder.
				string stazeno = Config.Instance.DownloadDir;
				a.Klikni(a.Hlavni, "bStazeni");
				StahovaniDatForm f = a.Okno<StahovaniDatForm>();
				a.Klikni(f, "bStart");
				// The cancel button's caption changing to "Zavřít" is the sign that the transfer
				// has finished.
				a.Cekej(() => Aplikace.Pole<Button>(f, "bStorno").Text == "Zavřít");
				foreach (string jmeno in new[] { "Pobocky.dat", "Lokace.dat" })
				{
					Assert.Equal("data " + jmeno, File.ReadAllText(Path.Combine(stazeno, jmeno)));
					Assert.True(File.Exists(Path.Combine(stazeno, jmeno + ".flg")));
					Assert.Equal(cas, File.GetLastWriteTime(Path.Combine(stazeno, jmeno)));
				}
				// A name that leaves the folder is refused.
				Assert.Contains("Neplatný název souboru: ..\\Zbozi.dat", Log(a, f, "eLog"));
				// The refused name must not have created a file in the application folder.
				Assert.False(File.Exists(Path.Combine(a.Adresar, "Zbozi.dat")));
				// Four files: the two data files and their two .flg flags; the refused name added
				// nothing.
				Assert.Equal(4, Directory.GetFiles(stazeno).Length);

				// Unchanged files are not fetched again.
				foreach (string v in Directory.GetFiles(stazeno, "*.flg")) File.Delete(v);
				// The log is cleared so the wait below only matches text from the second run.
				a.V(() => Aplikace.Pole<TextBox>(f, "eLog").Text = "");
				a.Klikni(f, "bStart");
				a.Cekej(() => Log(a, f, "eLog").Contains("Staženo: 0 kB"));
				// No flag after the rerun shows that neither unchanged file was downloaded again.
				Assert.Empty(Directory.GetFiles(stazeno, "*.flg"));
				Assert.DoesNotContain("Pobocky.dat", Log(a, f, "eLog"));

				// A listed file that the server then does not send (it leads out of its folder) is
				// not kept, so a later run fetches it again.
				File.WriteAllText(Path.Combine(s.Cil, "Zasoba.dat"), "jinde");
				// A symbolic link in Zdroj points to a file in Cil, so the server lists Zasoba.dat
				// but the fetch fails.
				Process.Start("ln", "-s \"" + Path.Combine(s.Cil, "Zasoba.dat") + "\" \"" + Path.Combine(s.Zdroj, "Zasoba.dat") + "\"").WaitForExit();
				a.Klikni(f, "bStart");
				// The failure shows a message box whose text starts with the exception type; it
				// must be confirmed before the log completes.
				Assert.StartsWith("Chyba: System.Net.WebException", a.Zprava("OK"));
				a.Cekej(() => Log(a, f, "eLog").Contains("Konec přenosu"));
				Assert.False(File.Exists(Path.Combine(stazeno, "Zasoba.dat")));
				Assert.Empty(a.Chyby);
			}
		}

		/// <summary>A table file in the program's exchange format (ExportTabulky/ImportTabulky): each row's last value is its hash.</summary>
		private static void ZapisTabulku(string aSoubor, string[] aPole, int[] aTypy, params object[][] aRadky)
		{
			// Layout: format version, field count, then each field's name and type code; then each
			// row as a length-prefixed block; a zero length ends the table.
			using (MyBinaryWriter w = new MyBinaryWriter(File.Create(aSoubor)))
			{
				w.Write(ExportTabulky.Dataset2BinaryVersion);
				w.Write7BitEncodedInt(aPole.Length);
				for (int i = 0; i < aPole.Length; i++)
				{
					w.Write(aPole[i]);
					w.Write7BitEncodedInt(aTypy[i]);
				}
				foreach (object[] radek in aRadky)
				{
					MemoryStream pamet = new MemoryStream();
					BinaryWriter z = new BinaryWriter(pamet);
					// One null bit per field, rounded up to whole bytes: 3 fields give 1 byte and
					// 9 fields give 2. Row {4, "Přidaná", null, 444} has field 2 null, so its byte
					// is 0x04.
					byte[] nully = new byte[(aPole.Length + 7) / 8];
					for (int i = 0; i < aPole.Length; i++)
						if (radek[i] == null) nully[i / 8] |= (byte)(1 << (i % 8));
					z.Write(nully);
					// The row's hash sits at index aPole.Length, after the field values, and is
					// written right after the null bitmap, before those values.
					z.Write((int)radek[aPole.Length]);
					for (int i = 0; i < aPole.Length; i++)
					{
						// A null field writes no value; the bitmap alone records it.
						if (radek[i] == null) continue;
						// Smallint fields are written as Int16 and integer fields as Int32; any
						// other type is written as a BinaryWriter length-prefixed string.
						if (aTypy[i] == Uni.ftbSmallint) z.Write(Convert.ToInt16(radek[i]));
						else if (aTypy[i] == Uni.ftbInteger) z.Write(Convert.ToInt32(radek[i]));
						else z.Write((string)radek[i]);
					}
					// The row block is prefixed with its byte length so a reader can step over it.
					w.Write7BitEncodedInt((int)pamet.Length);
					w.Write(pamet.ToArray());
				}
				w.Write7BitEncodedInt(0);
			}
		}

		/// <summary>
		/// Presses 'i' on the import button, confirms the question with Yes and expects the
		/// completion message.
		/// </summary>
		private static void Importuj(Aplikace a)
		{
			Button tlacitko = a.V(() => Aplikace.Pole<Button>(a.Hlavni, "bImport"));
			a.Klavesa(tlacitko, 'i');
			Assert.Equal("Spustit import dat?", a.Zprava("Yes"));
			Assert.Equal("Import dokončen.", a.Zprava("OK"));
		}

		[Fact]
		public void J6_Import_prida_zmeni_a_odstrani_radky_podle_vlajek()
		{
			using (Aplikace a = Aplikace.Spust())
			{
				// Branch 1 matches the file, branch 2 is changed by it, branch 3 is missing from
				// it and branch 4 is only in it.
				a.Vloz("Pobocky", 1, "Centrála", "CEN", 111);
				a.Vloz("Pobocky", 2, "Stará", "STA", 222);
				a.Vloz("Pobocky", 3, "Zrušená", "ZRU", 333);
				a.Vloz("Lokace", 1, 5, "Regál", "RE", 1);
				a.Vloz("Lokace", 1, 6, "Pryč", "PR", 2);
				string stazeno = Config.Instance.DownloadDir;
				string pobocky = Path.Combine(stazeno, "Pobocky.dat");
				ZapisTabulku(pobocky, new[] { "Kod", "Pobocka", "Zkratka" }, new[] { Uni.ftbSmallint, Uni.ftbString, Uni.ftbString },
					new object[] { 1, "Centrála", "CEN", 111 },
					new object[] { 2, "Nová", "NOV", 999 },
					new object[] { 4, "Přidaná", null, 444 });
				// The empty flag file beside Pobocky.dat marks it for import.
				File.WriteAllText(pobocky + Config.ImportFlag, "");
				// Lokace has no flag: only a full import takes it.
				ZapisTabulku(Path.Combine(stazeno, "Lokace.dat"), new[] { "Pobocka", "Kod", "Lokace", "Zkratka" }, new[] { Uni.ftbSmallint, Uni.ftbSmallint, Uni.ftbString, Uni.ftbString },
					new object[] { 1, 5, "Regál 2", "R2", 555 });

				// The full-import item starts checked (see J22), so this click turns it off and
				// the first import is a partial one.
				MenuItem uplny = a.V(() => Aplikace.Pole<MenuItem>(a.Hlavni, "mUplnyImport"));
				a.Klikni(a.Hlavni, "mUplnyImport");
				a.Cekej(() => !uplny.Checked);
				Importuj(a);
				// Three rows remain: 1 unchanged, 2 changed, 4 added; 3 was removed because the
				// file lacks it.
				Assert.Equal(3, a.Pocet("Pobocky"));
				Assert.Equal(1, a.Pocet("Pobocky", "Kod=1 AND Pobocka='Centrála' AND Hash=111"));
				Assert.Equal(1, a.Pocet("Pobocky", "Kod=2 AND Pobocka='Nová' AND Zkratka='NOV' AND Hash=999"));
				Assert.Equal(1, a.Pocet("Pobocky", "Kod=4 AND Pobocka='Přidaná' AND Zkratka IS NULL AND Hash=444"));
				// The import consumes the flag file.
				Assert.False(File.Exists(pobocky + Config.ImportFlag));
				// Lokace still holds both original rows, since a partial import skips an unflagged
				// file.
				Assert.Equal(2, a.Pocet("Lokace"));

				// Full import switched on for the second run.
				a.Klikni(a.Hlavni, "mUplnyImport");
				a.Cekej(() => uplny.Checked);
				Importuj(a);
				// Found by its two-part key, changed; the other location, missing from the file, removed.
				Assert.Equal(1, a.Pocet("Lokace"));
				Assert.Equal(1, a.Pocet("Lokace", "Pobocka=1 AND Kod=5 AND Lokace='Regál 2' AND Hash=555"));
				Assert.Equal(3, a.Pocet("Pobocky"));
				// After a full import the menu item is unchecked again.
				Assert.False(a.V(() => uplny.Checked));
				Assert.Empty(a.Chyby);
			}
		}

		/// <summary>A document of every kind with one line, closed (Status 2), and an open sale.</summary>
		private static void Doklady(Aplikace a)
		{
			// Every row gets today's date. The first loop covers tables with a price part; the
			// second covers tables with fewer columns, and Invent's line table has one extra
			// column.
			DateTime dnes = DateTime.Today;
			foreach (string t in new[] { "Prodej", "Objed", "Nabid" })
			{
				a.Vloz(t + "1", 1, 1, null, null, 1, 501, dnes, "Uzavřený", 2, 0, "n", null);
				a.Vloz(t + "2", 1, 1, 1, 1, 1, 12345, 1, 2, 1, 7, 3, 10.5, 31.5, "n", "Růže");
			}
			foreach (string t in new[] { "Invent", "Likvid", "Vydejka" })
			{
				a.Vloz(t + "1", 1, 1, null, null, dnes, "Uzavřený", 2);
				if (t == "Invent") a.Vloz(t + "2", 1, 1, 1, 1, 12345, 1, 2, 1, 7, 3, 0);
				else a.Vloz(t + "2", 1, 1, 1, 1, 12345, 1, 2, 1, 7, 3);
			}
			// The open sale (Kod 2, Status 1) and its line must survive the export.
			a.Vloz("Prodej1", 1, 2, null, null, null, null, dnes, "Otevřený", 1, 0, "n", null);
			a.Vloz("Prodej2", 1, 2, 1, 1, 1, 12345, 1, 2, 1, 7, 1, 10.5, 10.5, "n", "Růže");
		}

		[Fact]
		public void J17_Export_zapise_uzavrene_doklady_s_radky_a_odstrani_je()
		{
			using (Aplikace a = Aplikace.Spust())
			{
				Doklady(a);
				a.Klikni(a.Hlavni, "bExport");
				// 12 files: six document kinds, each with a header table and a line table.
				Assert.Equal("Export dokončen (počet položek: 12).", a.Zprava("OK"));
				string[] soubory = Directory.GetFiles(Config.Instance.UploadDir).Select(Path.GetFileName).OrderBy(x => x).ToArray();
				Assert.Equal(12, soubory.Length);
				// Names are Term-001, an 8-digit and a 6-digit group, then the table name and
				// .dat.
				Assert.All(soubory, x => Assert.Matches(@"^Term-001-\d{8}-\d{6}_(Prodej|Objed|Nabid|Invent|Likvid|Vydejka)[12]\.dat$", x));
				using (MyBinaryReader r = new MyBinaryReader(File.OpenRead(Directory.GetFiles(Config.Instance.UploadDir, "*_Prodej2.dat").Single())))
				{
					// The file starts like the ZapisTabulku layout: version, 15 fields, and
					// "Terminal" as the first field name.
					Assert.Equal(ExportTabulky.Dataset2BinaryVersion, r.ReadInt32());
					Assert.Equal(15, r.Read7BitEncodedInt());
					Assert.Equal("Terminal", r.ReadString());
				}
				foreach (string t in new[] { "Objed", "Nabid", "Invent", "Likvid", "Vydejka" })
					Assert.Equal(0, a.Pocet(t + "1") + a.Pocet(t + "2"));
				// Only the open sale is left, with its header and its line.
				Assert.Equal(1, a.Pocet("Prodej1", "Kod=2 AND Status=1"));
				Assert.Equal(1, a.Pocet("Prodej2"));
				Assert.Equal(1, a.Pocet("Prodej2", "Kod=2"));

				// The same rows exported again give the same file: each record's hash comes from
				// its content.
				string prodej1 = Directory.GetFiles(Config.Instance.UploadDir, "*_Prodej1.dat").Single();
				byte[] prvni = File.ReadAllBytes(prodej1);
				// The upload folder is emptied so Single below finds only the new export.
				foreach (string v in Directory.GetFiles(Config.Instance.UploadDir)) File.Delete(v);
				a.Vloz("Prodej1", 1, 1, null, null, 1, 501, DateTime.Today, "Uzavřený", 2, 0, "n", null);
				a.Klikni(a.Hlavni, "bExport");
				a.Zprava("OK");
				// The file names differ by their digit groups, but the bytes must match.
				Assert.Equal(prvni, File.ReadAllBytes(Directory.GetFiles(Config.Instance.UploadDir, "*_Prodej1.dat").Single()));
			}
		}

		[Fact]
		public void J18_Odeslani_souboru_Term_na_server()
		{
			using (Aplikace a = Aplikace.Spust())
			{
				// Two Term files to send and one other file that must be left in place.
				string k = Config.Instance.UploadDir;
				File.WriteAllText(Path.Combine(k, "Term-001-A_Prodej1.dat"), "prvni");
				File.WriteAllText(Path.Combine(k, "Term-001-A_Prodej2.dat"), "druhy");
				File.WriteAllText(Path.Combine(k, "jiny.txt"), "zustava");
				OdesilaniDatForm f;
				using (Server s = new Server())
				{
					// The server starts after the application, so the addresses are changed on the
					// running instance.
					a.V(() => { Config.Instance.WebServerIntranet = s.Adresa; Config.Instance.WebServerInternet = s.Adresa; });
					a.Klikni(a.Hlavni, "bOdeslani");
					f = a.Okno<OdesilaniDatForm>();
					a.Klikni(f, "bStart");
					a.Cekej(() => Aplikace.Pole<Button>(f, "bStorno").Text == "Zavřít");
					Assert.Contains("Úspěšně přeneseno: 2", Log(a, f, "eLog"));
					Assert.Equal("prvni", File.ReadAllText(Path.Combine(s.Cil, "Term-001-A_Prodej1.dat")));
					Assert.Equal("druhy", File.ReadAllText(Path.Combine(s.Cil, "Term-001-A_Prodej2.dat")));
					// Sent files are removed from the upload folder; jiny.txt is not sent.
					Assert.Equal(new[] { "jiny.txt" }, Directory.GetFiles(k).Select(Path.GetFileName).ToArray());
				}
				// The server is gone: the failure is reported and logged, and the file stays.
				File.WriteAllText(Path.Combine(k, "Term-001-B_Prodej1.dat"), "treti");
				// The same send form is reused after the server has been disposed.
				a.Klikni(f, "bStart");
				Assert.StartsWith("Chyba: System.Net.WebException", a.Zprava("OK"));
				a.Cekej(() => Log(a, f, "eLog").Contains("Konec přenosu"));
				Assert.Contains("System.Net.WebException", Log(a, f, "eLog"));
				Assert.True(File.Exists(Path.Combine(k, "Term-001-B_Prodej1.dat")));
			}
		}

		[Fact]
		public void J19_Export_a_odeslani()
		{
			using (Server s = new Server())
			using (Aplikace a = SpustSeServerem(s))
			{
				Doklady(a);
				// Export and send writes the 12 files before the send window opens, so they are
				// already there.
				a.Klikni(a.Hlavni, "bExportAOdeslani");
				OdesilaniDatForm f = a.Okno<OdesilaniDatForm>();
				Assert.Equal(12, Directory.GetFiles(Config.Instance.UploadDir, "Term*").Length);
				a.Klikni(f, "bStart");
				a.Cekej(() => Aplikace.Pole<Button>(f, "bStorno").Text == "Zavřít");
				Assert.Contains("Úspěšně přeneseno: 12", Log(a, f, "eLog"));
				Assert.Equal(12, Directory.GetFiles(s.Cil, "Term-001-*.dat").Length);
				// Every exported file was sent and then removed.
				Assert.Empty(Directory.GetFiles(Config.Instance.UploadDir));
				// Only the open sale header stays in Prodej1.
				Assert.Equal(1, a.Pocet("Prodej1"));
				Assert.Empty(a.Chyby);
			}
		}
	}
}
