/*
 * Tests of the main window, its settings dialogs and its menu items, each on a freshly started
 * application. Aplikace.Spust can take a lambda that adjusts the configuration before the start.
 * Tests click controls by name, are given the message box text by a.Zprava after naming the button
 * to press, and poll with a.Cekej until the UI reaches the expected state. Settings are checked
 * where they are stored: in Plantis.ini, the ConfigLocal table, the window title and button
 * captions.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Belriren;
using Xunit;

namespace Plantis.Tests
{
	/// <summary>The main window, its settings dialogs and its menu items (J1–J4, J20–J22).</summary>
	public class ZakladTesty
	{
		[Fact]
		public void J1_Start_zalozi_databazi_a_ukaze_terminal_a_misto()
		{
			using (Aplikace a = Aplikace.Spust())
			{
				// A new database is created in the executable's folder with one ConfigLocal row.
				Assert.True(File.Exists(Path.Combine(Aplikace.ExeAdresar, Config.DatabaseFileName)));
				Assert.Equal(1, a.Pocet("ConfigLocal"));
				a.Vloz("Pobocky", 1, "Centrála", "CEN", 0);
				a.Vloz("Lokace", 1, 1, "Sklad A", "SA", 0);
				a.V(() => { a.Db.Terminal = 3; a.Db.ZapisDbNastaveni(); });
			}
			// Started again with the database in place: no new one, and the stored settings show.
			using (Aplikace a = Aplikace.Spust(aNovaDatabaze: false))
			{
				// The title shows the stored terminal number in parentheses: terminal 3 gives
				// "Plant-IS (3)".
				Assert.Equal("Plant-IS (3)", a.V(() => a.Hlavni.Text));
				// eMisto joins the branch name and the location name with ", ".
				Assert.Equal("Centrála, Sklad A", a.V(() => Aplikace.Pole<Label>(a.Hlavni, "eMisto").Text));
			}
		}

		[Fact]
		public void J2_Prazdna_databaze_se_zalozi_znovu_s_nastavenim_terminalu()
		{
			using (Aplikace a = Aplikace.Spust())
			{
				a.Vloz("Pobocky", 1, "Centrála", "CEN", 0);
				// These values are only set in memory, not written, yet the new database must
				// carry them.
				a.V(() => { a.Db.Terminal = 7; a.Db.StdLokace = 4; });
				a.Klikni(a.Hlavni, "mZalozitDatabazi");
				Assert.StartsWith("Chcete založit novou prázdnou databázi?", a.Zprava("Yes"));
				Assert.StartsWith("Založena prázdná databáze", a.Zprava("OK"));
				// The connection must be open again before the queries below.
				a.Cekej(() => a.Db.Connection.State == System.Data.ConnectionState.Open);
				Assert.Equal(0, a.Pocet("Pobocky"));
				Assert.Equal(7, a.V(() => a.Db.QueryShort("SELECT Terminal FROM ConfigLocal")));
				Assert.Equal(4, a.V(() => a.Db.QueryShort("SELECT AktLokace FROM ConfigLocal")));
				Assert.Empty(a.Chyby);
			}
		}

		[Fact]
		public void J2_Odmitnuti_ponecha_databazi()
		{
			using (Aplikace a = Aplikace.Spust())
			{
				a.Vloz("Pobocky", 1, "Centrála", "CEN", 0);
				a.Klikni(a.Hlavni, "mZalozitDatabazi");
				a.Zprava("No");
				Assert.Equal(1, a.Pocet("Pobocky"));
			}
		}

		[Fact]
		public void J3_Zakladni_nastaveni_ulozi_Plantis_ini_a_prejmenuje_tlacitka()
		{
			// Plantis.ini as the program reads it at its start.
			using (Aplikace a = Aplikace.Spust(c => { File.AppendAllText(Config.CfgFile(), "PortTiskarnyRychlost=38400\r\nLokaciAutomaticky=False\r\n"); c.NactiNastaveni(); }))
			{
				// The settings dialog must show the values appended to Plantis.ini before the
				// start.
				a.Klikni(a.Hlavni, "mNastaveniZakladni");
				NastaveniForm f = a.Okno<NastaveniForm>();
				Assert.Equal("38400", a.V(() => Aplikace.Pole<TextBox>(f, "ePortTiskarnyRychlost").Text));
				Assert.False(a.V(() => Aplikace.Pole<CheckBox>(f, "eAutomatickyLokaci").Checked));
				a.V(() =>
				{
					// Function index 2 gives button 1 the caption "Maloprodej" and index 1 gives
					// button 2 "Objednávka".
					Aplikace.Pole<ComboBox>(f, "eTlacitko1Funkce").SelectedIndex = 2;
					Aplikace.Pole<ComboBox>(f, "eTlacitko2Funkce").SelectedIndex = 1;
					Aplikace.Pole<TextBox>(f, "ePortTiskarnyRychlost").Text = "9600";
				});
				a.Klikni(f, "bOK");
				a.Cekej(() => !f.Visible);
				string ini = File.ReadAllText(Config.CfgFile());
				Assert.Contains("Tlacitko1Funkce=2", ini);
				Assert.Contains("PortTiskarnyRychlost=9600", ini);
				// An option left unchanged in the dialog is still written back to the file.
				Assert.Contains("LokaciAutomaticky=False", ini);
				a.Cekej(() => Aplikace.Pole<Button>(a.Hlavni, "bTlacitko1").Text == "Maloprodej");
				Assert.Equal("Objednávka", a.V(() => Aplikace.Pole<Button>(a.Hlavni, "bTlacitko2").Text));
			}
		}

		[Fact]
		public void J3_Rychlost_tiskarny_ktera_neni_cislo_se_neulozi()
		{
			using (Aplikace a = Aplikace.Spust())
			{
				// Plantis.ini and the server address are captured first; a rejected save must
				// leave both as they were, including the valid address field.
				string ini = File.ReadAllText(Config.CfgFile());
				string server = Config.Instance.WebServerIntranet;
				a.Klikni(a.Hlavni, "mNastaveniZakladni");
				NastaveniForm f = a.Okno<NastaveniForm>();
				a.V(() =>
				{
					Aplikace.Pole<TextBox>(f, "eWebServerIntranet").Text = "http://jinam/";
					Aplikace.Pole<TextBox>(f, "ePortTiskarnyRychlost").Text = "rychle";
				});
				a.Klikni(f, "bOK");
				Assert.Equal("Rychlost komunikace musí být číslo!", a.Zprava("OK"));
				Assert.True(a.V(() => f.Visible));
				Assert.Equal(ini, File.ReadAllText(Config.CfgFile()));
				Assert.Equal(server, Config.Instance.WebServerIntranet);
				Assert.Empty(a.Chyby);
			}
		}

		[Fact]
		public void J4_Nastaveni_databaze_ulozi_misto_a_cislo_terminalu()
		{
			using (Aplikace a = Aplikace.Spust())
			{
				a.Vloz("Pobocky", 1, "Centrála", "CEN", 0);
				a.Vloz("Pobocky", 2, "Prodejna", "PRO", 0);
				a.Vloz("Lokace", 1, 1, "Sklad A", "SA", 0);
				a.Vloz("Lokace", 2, 3, "Regál", "RE", 0);
				a.Klikni(a.Hlavni, "mNastaveniDb");
				NastaveniDbForm f = a.Okno<NastaveniDbForm>();
				a.Klikni(f, "bLokace");
				LokaceForm l = a.Okno<LokaceForm>();
				// The grid lists the locations ordered by branch; the second row is Prodejna, Regál.
				a.Radek(a.V(() => Aplikace.Pole<DataGrid>(l, "grLokace")), 1);
				a.Klikni(l, "bOK");
				a.Cekej(() => Aplikace.Pole<Button>(f, "bLokace").Text == "Prodejna, Regál");
				a.V(() => Aplikace.Pole<TextBox>(f, "eTerminal").Text = "12");
				a.Klikni(f, "bOK");
				a.Cekej(() => a.Hlavni.Text == "Plant-IS (12)");
				Assert.Equal("Prodejna, Regál", a.V(() => Aplikace.Pole<Label>(a.Hlavni, "eMisto").Text));
				Assert.Equal(1, a.Pocet("ConfigLocal", "AktPobocka=2 AND AktLokace=3 AND Terminal=12"));
			}
		}

		[Fact]
		public void J4_Cislo_terminalu_ktere_neni_cislo_se_odmitne()
		{
			using (Aplikace a = Aplikace.Spust())
			{
				a.Klikni(a.Hlavni, "mNastaveniDb");
				NastaveniDbForm f = a.Okno<NastaveniDbForm>();
				a.V(() => Aplikace.Pole<TextBox>(f, "eTerminal").Text = "dvanáct");
				a.Klikni(f, "bOK");
				Assert.Equal("Číslo terminálu musí být celé číslo!", a.Zprava("OK"));
				Assert.Empty(a.Chyby);
				Assert.True(a.V(() => f.Visible));
				// The default terminal number 1 stays in both the table and memory.
				Assert.Equal(1, a.Pocet("ConfigLocal", "Terminal=1"));
				Assert.Equal(1, a.V(() => (int)a.Db.Terminal));
			}
		}

		[Fact]
		public void J20_O_aplikaci_ukaze_verzi_adresu_a_obrazek()
		{
			using (Aplikace a = Aplikace.Spust())
			{
				a.Klikni(a.Hlavni, "mOAplikaci");
				OAplikaciForm f = a.Okno<OAplikaciForm>();
				Assert.Equal(Config.Verze, a.V(() => Aplikace.Pole<Label>(f, "eVerze").Text));
				Assert.Equal(Config.VerzeDatum, a.V(() => Aplikace.Pole<Label>(f, "eDatum").Text));
				Assert.Equal(Uni.ZjistiIpAdresu(), a.V(() => Aplikace.Pole<Label>(f, "eAdresa").Text));
				Assert.NotNull(a.V(() => Aplikace.Pole<PictureBox>(f, "pictureBox1").Image));
				a.Klikni(f, "bZavrit");
				a.Cekej(() => !f.Visible);
			}
		}

		[Fact]
		public void J21_Klavesy_a_velka_tlacitka_spousti_sve_funkce()
		{
			// Button 1 gets function 2, which opens "Prodej [M]"; button 2 gets function 0, which
			// opens "Prodej [V]".
			using (Aplikace a = Aplikace.Spust(c => { c.Tlacitko1Funkce = 2; c.Tlacitko2Funkce = 0; }))
			{
				Button tlacitko = a.V(() => Aplikace.Pole<Button>(a.Hlavni, "bExportAOdeslani"));
				// The keys p, o, e and i are sent to a main-window button and work there as
				// shortcuts.
				a.Klavesa(tlacitko, 'p');
				DokladHlavickaForm h = a.Okno<DokladHlavickaForm>();
				Assert.Equal("Prodej [V]", a.V(() => h.Text));
				a.Klikni(h, "bStorno");
				a.Cekej(() => !h.Visible);

				a.Klavesa(tlacitko, 'o');
				// The same header form is shown again, now titled for an order.
				a.Cekej(() => h.Visible && h.Text == "Objednávka [V]");
				a.Klikni(h, "bStorno");
				a.Cekej(() => !h.Visible);

				a.Klavesa(tlacitko, 'e');
				// With no documents the export reports 0 items.
				Assert.Equal("Export dokončen (počet položek: 0).", a.Zprava("OK"));

				a.Klavesa(tlacitko, 'i');
				Assert.Equal("Spustit import dat?", a.Zprava("No"));

				a.Klikni(a.Hlavni, "bTlacitko1");
				a.Cekej(() => h.Visible && h.Text == "Prodej [M]");
				a.Klikni(h, "bStorno");
				a.Cekej(() => !h.Visible);
				a.Klikni(a.Hlavni, "bTlacitko2");
				a.Cekej(() => h.Visible && h.Text == "Prodej [V]");
				a.Klikni(h, "bStorno");
				Assert.Empty(a.Chyby);
			}
		}

		[Fact]
		public void J22_Prepinac_uplneho_importu_a_konec()
		{
			using (Aplikace a = Aplikace.Spust())
			{
				MenuItem uplny = a.V(() => Aplikace.Pole<MenuItem>(a.Hlavni, "mUplnyImport"));
				// Full import is checked when the program starts.
				Assert.True(a.V(() => uplny.Checked));
				a.Klikni(a.Hlavni, "mUplnyImport");
				a.Cekej(() => !uplny.Checked);
				a.Klikni(a.Hlavni, "mUplnyImport");
				a.Cekej(() => uplny.Checked);

				a.Klikni(a.Hlavni, "mKonec");
				Assert.Equal("Ukončit aplikaci Plant-IS?", a.Zprava("No"));
				// After No the application must still be running when Skoncil(500) returns false.
				Assert.False(a.Skoncil(500));
				Assert.True(a.V(() => a.Hlavni.Visible));
				a.Klikni(a.Hlavni, "mKonec");
				a.Zprava("Yes");
				Assert.True(a.Skoncil());
			}
		}
	}
}
