using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Belriren;
using Xunit;

namespace Plantis.Tests
{
	/// <summary>New and interrupted documents, their header and their lines (J7–J16).</summary>
	public class DokladyTesty
	{
		/// <summary>Master data as an import leaves it: branches, locations, goods, stock, a customer.</summary>
		private static Aplikace SpustSeZbozim(Action<Config> aNastaveni = null)
		{
			Aplikace a = Aplikace.Spust(aNastaveni);
			a.Vloz("Pobocky", 1, "Centrála", "CEN", 0);
			a.Vloz("Lokace", 1, 1, "Sklad A", "SA", 0);
			a.Vloz("Lokace", 1, 2, "Sklad B", "SB", 0);
			a.Vloz("SazbyDph", 1, 21, 0);
			a.Vloz("SpecZbozi", 1, "červená", 2, 0);
			a.Vloz("SpecZbozi", 2, "bílá", null, 0);
			a.Vloz("Zbozi", 1, 12345, "Růže", "Rosa", "RUZE", 1, 0);
			a.Vloz("Zbozi", 1, 22222, "Tulipán", "Tulipa", "TULI", 1, 0);
			a.Vloz("ZboziDet", 1, 12345, 1, 12345, "40cm", 1, "s2", "s3", 10.5, 12.1, "8590000000011", null, null, null, null, 3, 0);
			a.Vloz("ZboziDet", 1, 12346, 1, 12345, "60cm", 1, "", "", 14, 17, null, null, null, null, null, 3, 0);
			a.Vloz("ZboziDet", 1, 22222, 1, 22222, "20cm", 2, "", "", 5, 6, null, null, "8590000000028", null, null, 4, 0);
			a.Vloz("Zasoba", 1, 12345, 1, 2, 1, 7, 100, 0, 0);
			a.Vloz("Zasoba", 1, 22222, 1, 1, 1, 8, 50, 0, 0);
			a.Vloz("Zasoba", 1, 22222, 1, 2, 1, 9, 40, 5, 0);
			a.Vloz("Odberat", 1, 501, "Novák", "s.r.o.", "NOVAK", "Hlavní 5", "60200", "Brno", 0);
			return a;
		}

		/// <summary>Menu item → header dialog → OK, then the lines form that opens on the document.</summary>
		private static DokladRadkyForm NovyDoklad(Aplikace a, string aPolozka, Action<DokladHlavickaForm> aHlavicka = null)
		{
			a.Klikni(a.Hlavni, aPolozka);
			DokladHlavickaForm h = a.Okno<DokladHlavickaForm>();
			if (aHlavicka != null) aHlavicka(h);
			a.Klikni(h, "bOK");
			return a.Okno<DokladRadkyForm>();
		}

		private static T Prvek<T>(Aplikace a, Form f, string aJmeno)
		{
			return a.V(() => Aplikace.Pole<T>(f, aJmeno));
		}

		/// <summary>Types a code into the code field and presses Enter.</summary>
		private static void Kod(Aplikace a, DokladRadkyForm r, string aKod)
		{
			TextBox e = Prvek<TextBox>(a, r, "eKodZbozi");
			a.V(() => e.Text = aKod);
			a.Klavesa(e, '\r');
		}

		/// <summary>Quantity (and price, where the kind has one) with Enter after each: the line is saved.</summary>
		private static void Zapis(Aplikace a, DokladRadkyForm r, string aMnozstvi, string aCena = null)
		{
			TextBox m = Prvek<TextBox>(a, r, "eMnozstvi");
			TextBox c = Prvek<TextBox>(a, r, "eCena");
			a.Cekej(() => m.Text != "");
			a.V(() => { m.Text = aMnozstvi; if (aCena != null) c.Text = aCena; });
			a.Klavesa(m, '\r');
			if (a.V(() => c.Enabled)) a.Klavesa(c, '\r');
			a.Cekej(() => m.Text == "");
		}

		private static void Prerus(Aplikace a, DokladRadkyForm r)
		{
			a.Klikni(r, "mPrerusit");
			Assert.Equal("Opravdu chcete doklad přerušit?", a.Zprava("Yes"));
			a.Cekej(() => !r.Visible);
		}

		[Fact]
		public void J7_Novy_prodej_s_odberatelem_a_slevou_objednavka_a_nabidka()
		{
			using (Aplikace a = SpustSeZbozim())
			{
				DokladRadkyForm r = NovyDoklad(a, "mProdejNovy", h =>
				{
					Assert.Equal("1", Prvek<Label>(a, h, "eCislo").Text);
					a.V(() => Aplikace.Pole<TextBox>(h, "ePopis").Text = "Zakázka");
					TextBox odberatel = Prvek<TextBox>(a, h, "eOdberatel");
					a.V(() => odberatel.Text = ".");
					a.Klavesa(odberatel, '\r');
					Odberatele o = a.Okno<Odberatele>();
					TextBox jmeno = Prvek<TextBox>(a, o, "eHlJmeno");
					a.V(() => jmeno.Text = "nov");
					a.Klavesa(jmeno, '\r');
					a.Cekej(() => Aplikace.Pole<DataGrid>(o, "grOdberatele").VisibleRowCount > 0);
					a.Klikni(o, "bOK");
					a.Cekej(() => Aplikace.Pole<Label>(h, "eOdberatelUdaje").Text == "Novák, Brno, Hlavní 5");
					a.V(() => Aplikace.Pole<TextBox>(h, "eSleva").Text = "10");
				});
				Assert.Equal("Prodej (1) [V]", a.V(() => r.Text));
				Assert.Equal(1, a.Pocet("Prodej1", "Terminal=1 AND Kod=1 AND OdberatelPobocka=1 AND OdberatelKod=501 AND SlevaProcent=10 AND Maloobchodni='n' AND Popis='Zakázka' AND Status=1"));
				Prerus(a, r);

				r = NovyDoklad(a, "mObjednavkaNova");
				Assert.Equal("Objednávka (1) [V]", a.V(() => r.Text));
				Assert.Equal(1, a.Pocet("Objed1", "Kod=1 AND OdberatelKod IS NULL AND SlevaProcent=0 AND Status=1"));
				Prerus(a, r);

				r = NovyDoklad(a, "mNabidkaNova");
				Assert.Equal(1, a.Pocet("Nabid1", "Kod=1 AND Status=1"));
				Prerus(a, r);

				// The next sale gets the next number.
				r = NovyDoklad(a, "mProdejNovy");
				Assert.Equal(1, a.Pocet("Prodej1", "Kod=2"));
				Assert.Empty(a.Chyby);
			}
		}

		[Fact]
		public void J7_Sleva_ktera_neni_cislo_se_ohlasi_a_dialog_zustane()
		{
			using (Aplikace a = SpustSeZbozim())
			{
				a.Klikni(a.Hlavni, "mProdejNovy");
				DokladHlavickaForm h = a.Okno<DokladHlavickaForm>();
				a.V(() => Aplikace.Pole<TextBox>(h, "eSleva").Text = "deset");
				a.Klikni(h, "bOK");
				Assert.Equal("Sleva musí být číslo!", a.Zprava("OK"));
				Assert.True(a.V(() => h.Visible));
				Assert.Equal(0, a.Pocet("Prodej1"));
			}
		}

		[Fact]
		public void J8_Novy_maloprodej_se_ulozi_jako_maloobchodni_a_ma_maloobchodni_ceny()
		{
			using (Aplikace a = SpustSeZbozim())
			{
				DokladRadkyForm r = NovyDoklad(a, "mMaloProdejNovy", h => Assert.Equal("Prodej [M]", a.V(() => h.Text)));
				Assert.Equal("Prodej (1) [M]", a.V(() => r.Text));
				Assert.Equal(1, a.Pocet("Prodej1", "Kod=1 AND Maloobchodni='y'"));
				Kod(a, r, "112345");
				a.Cekej(() => Aplikace.Pole<TextBox>(r, "eCena").Text == "12.1");
			}
		}

		[Fact]
		public void J9_Nova_inventura_likvidace_a_vydejka_bez_odberatele_a_slevy()
		{
			using (Aplikace a = SpustSeZbozim())
			{
				foreach (string[] druh in new[] { new[] { "mInventuraNovy", "Invent1" }, new[] { "mLikvidaceNovy", "Likvid1" }, new[] { "mVydejkaNovy", "Vydejka1" } })
				{
					DokladRadkyForm r = NovyDoklad(a, druh[0], h =>
					{
						Assert.False(a.V(() => Aplikace.Pole<TextBox>(h, "eOdberatel").Visible));
						Assert.False(a.V(() => Aplikace.Pole<TextBox>(h, "eSleva").Visible));
						a.V(() => Aplikace.Pole<TextBox>(h, "ePopis").Text = "Regál 3");
					});
					Assert.Equal(1, a.Pocet(druh[1], "Kod=1 AND Popis='Regál 3' AND Status=1"));
					Assert.False(a.V(() => Aplikace.Pole<TextBox>(r, "eCena").Visible));
					Prerus(a, r);
				}
				Assert.Empty(a.Chyby);
			}
		}

		[Fact]
		public void J10_Preruseny_doklad_se_najde_a_otevre_s_radky()
		{
			using (Aplikace a = SpustSeZbozim())
			{
				DokladRadkyForm r = NovyDoklad(a, "mProdejNovy");
				Kod(a, r, "112345");
				Zapis(a, r, "2");
				Prerus(a, r);
				r = NovyDoklad(a, "mProdejNovy");
				a.Klikni(r, "mUzavrit");
				Assert.Equal("Chcete doklad uzavřít?", a.Zprava("Yes"));
				a.Cekej(() => !r.Visible);
				r = NovyDoklad(a, "mInventuraNovy");
				Kod(a, r, "112345");
				Zapis(a, r, "4");
				Kod(a, r, "112346");
				Zapis(a, r, "1");
				Prerus(a, r);

				a.Klikni(a.Hlavni, "mProdejPreruseny");
				DokladPrerusenyForm p = a.Okno<DokladPrerusenyForm>();
				DataTable seznam = a.V(() => (DataTable)Aplikace.Pole<DataGrid>(p, "grDoklady").DataSource);
				Assert.Equal(new[] { 1 }, a.V(() => seznam.Rows.Cast<DataRow>().Select(x => (int)x["Kod"]).ToArray()));
				a.Klikni(p, "bOK");
				r = a.Okno<DokladRadkyForm>();
				Assert.Equal("Prodej (1) [V]", a.V(() => r.Text));
				Assert.Equal(1, a.V(() => ((DataTable)Aplikace.Pole<DataGrid>(r, "grDoklad2").DataSource).Rows.Count));
				Prerus(a, r);

				a.Klikni(a.Hlavni, "mInventuraPreruseny");
				a.Cekej(() => p.Visible && p.Text == "Přerušené inventury");
				a.Klikni(p, "bOK");
				a.Cekej(() => r.Visible && r.Text == "Inventura (1) [V]");
				Assert.Equal(2, a.V(() => ((DataTable)Aplikace.Pole<DataGrid>(r, "grDoklad2").DataSource).Rows.Count));
				Prerus(a, r);

				a.Klikni(a.Hlavni, "mLikvidacePreruseny");
				a.Cekej(() => p.Visible && p.Text == "Přerušené likvidace");
				Assert.Equal(0, a.V(() => ((DataTable)Aplikace.Pole<DataGrid>(p, "grDoklady").DataSource).Rows.Count));
				a.Klikni(p, "bOK");
				Assert.True(a.V(() => p.Visible));
				a.Klikni(p, "bStorno");
				a.Cekej(() => !p.Visible);
				Assert.Empty(a.Chyby);
			}
		}
	}
}
