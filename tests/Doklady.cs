/*
 * Drives the document screens end to end through Aplikace. Each test starts the program on a fresh
 * database, seeds it with the same master data, opens a document from a main-menu item and its
 * header dialog, then types codes, answers dialogs and checks the tables the program writes. The
 * helpers run in a fixed order: NovyDoklad yields the lines form, Kod looks a code up, Zapis saves
 * the line it filled, and Prerus or the close and cancel items end the document. Keys and clicks
 * that may open a modal dialog are posted without waiting, so each step is followed by a wait on a
 * form, a field or a row count.
 */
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
			// A fresh database, then rows given in each table's column order; tests that need more
			// rows insert them after this returns.
			Aplikace a = Aplikace.Spust(aNastaveni);
			a.Vloz("Pobocky", 1, "Centrála", "CEN", 0);
			a.Vloz("Lokace", 1, 1, "Sklad A", "SA", 0);
			a.Vloz("Lokace", 1, 2, "Sklad B", "SB", 0);
			a.Vloz("SazbyDph", 1, 21, 0);
			a.Vloz("SpecZbozi", 1, "červená", 2, 0);
			a.Vloz("SpecZbozi", 2, "bílá", null, 0);
			a.Vloz("Zbozi", 1, 12345, "Růže", "Rosa", "RUZE", 1, 0);
			a.Vloz("Zbozi", 1, 22222, "Tulipán", "Tulipa", "TULI", 1, 0);
			// Two details of goods 12345 and one of 22222. A wholesale line with no typed price
			// takes the first price column (14 for 12346 in J11), and a retail line takes the
			// second (12.1 for 12345 in J8).
			a.Vloz("ZboziDet", 1, 12345, 1, 12345, "40cm", 1, "s2", "s3", 10.5, 12.1, "8590000000011", null, null, null, null, 3, 0);
			a.Vloz("ZboziDet", 1, 12346, 1, 12345, "60cm", 1, "", "", 14, 17, null, null, null, null, null, 3, 0);
			a.Vloz("ZboziDet", 1, 22222, 1, 22222, "20cm", 2, "", "", 5, 6, null, null, "8590000000028", null, null, 4, 0);
			// Stock rows: 12345 has one (location 2, batch 7) and 22222 has two (location 1 batch
			// 8, location 2 batch 9). That is why a 22222 code opens the stock dialog and a 12345
			// code does not.
			a.Vloz("Zasoba", 1, 12345, 1, 2, 1, 7, 100, 0, 0);
			a.Vloz("Zasoba", 1, 22222, 1, 1, 1, 8, 50, 0, 0);
			a.Vloz("Zasoba", 1, 22222, 1, 2, 1, 9, 40, 5, 0);
			// Customer 501 of branch 1; J7 finds it by typing part of its name and expects the
			// header to show name, city and street.
			a.Vloz("Odberat", 1, 501, "Novák", "s.r.o.", "NOVAK", "Hlavní 5", "60200", "Brno", 0);
			return a;
		}

		/// <summary>Menu item → header dialog → OK, then the lines form that opens on the document.</summary>
		private static DokladRadkyForm NovyDoklad(Aplikace a, string aPolozka, Action<DokladHlavickaForm> aHlavicka = null)
		{
			// Klikni only posts the click because the header dialog is modal; Okno then waits
			// until the dialog is shown.
			a.Klikni(a.Hlavni, aPolozka);
			DokladHlavickaForm h = a.Okno<DokladHlavickaForm>();
			// The callback runs on the test thread, so it must reach controls through a.V like the
			// rest of the test.
			if (aHlavicka != null) aHlavicka(h);
			// OK writes the header row, as the J7 checks show, and opens the lines form on that
			// document.
			a.Klikni(h, "bOK");
			return a.Okno<DokladRadkyForm>();
		}

		private static T Prvek<T>(Aplikace a, Form f, string aJmeno)
		{
			// Reads a control field by reflection on the UI thread; the control itself is then
			// touched only inside further a.V calls.
			return a.V(() => Aplikace.Pole<T>(f, aJmeno));
		}

		/// <summary>Types a code into the code field and presses Enter.</summary>
		private static void Kod(Aplikace a, DokladRadkyForm r, string aKod)
		{
			TextBox e = Prvek<TextBox>(a, r, "eKodZbozi");
			// The text is set synchronously, then Enter is posted as a WM_CHAR. Enter can open a
			// search or stock dialog, so Kod returns without waiting and callers wait on the
			// outcome.
			a.V(() => e.Text = aKod);
			a.Klavesa(e, '\r');
		}

		/// <summary>Quantity (and price, where the kind has one) with Enter after each: the line is saved.</summary>
		private static void Zapis(Aplikace a, DokladRadkyForm r, string aMnozstvi, string aCena = null)
		{
			TextBox m = Prvek<TextBox>(a, r, "eMnozstvi");
			TextBox c = Prvek<TextBox>(a, r, "eCena");
			// A non-empty quantity means the code lookup has filled the line: 1 for new goods, or
			// the raised count for goods already on the document (J11).
			a.Cekej(() => m.Text != "");
			a.V(() => { m.Text = aMnozstvi; if (aCena != null) c.Text = aCena; });
			// Kinds with a hidden price (J9) save on this Enter. Where the price box is enabled, a
			// second Enter in it is needed before the line is saved.
			a.Klavesa(m, '\r');
			// This read is posted after the key, so it sees the price box as the quantity's Enter
			// left it.
			if (a.V(() => c.Enabled)) a.Klavesa(c, '\r');
			// The quantity box is emptied once the line is written, which signals that the next
			// code may be typed.
			a.Cekej(() => m.Text == "");
		}

		private static void Prerus(Aplikace a, DokladRadkyForm r)
		{
			a.Klikni(r, "mPrerusit");
			// The confirmation text is checked before Yes is pressed, then the helper waits for
			// the lines form to hide before the next step.
			Assert.Equal("Opravdu chcete doklad přerušit?", a.Zprava("Yes"));
			a.Cekej(() => !r.Visible);
		}

		[Fact]
		public void J7_Novy_prodej_s_odberatelem_a_slevou_objednavka_a_nabidka()
		{
			using (Aplikace a = SpustSeZbozim())
			{
				// The callback walks the whole header: the number shown before saving, the
				// description, the customer search and the discount.
				DokladRadkyForm r = NovyDoklad(a, "mProdejNovy", h =>
				{
					Assert.Equal("1", Prvek<Label>(a, h, "eCislo").Text);
					a.V(() => Aplikace.Pole<TextBox>(h, "ePopis").Text = "Zakázka");
					TextBox odberatel = Prvek<TextBox>(a, h, "eOdberatel");
					// A dot plus Enter in the customer box opens the customer search dialog
					// instead of looking a code up.
					a.V(() => odberatel.Text = ".");
					a.Klavesa(odberatel, '\r');
					Odberatele o = a.Okno<Odberatele>();
					TextBox jmeno = Prvek<TextBox>(a, o, "eHlJmeno");
					a.V(() => jmeno.Text = "nov");
					a.Klavesa(jmeno, '\r');
					// The grid fills only after the filter runs, so OK is clicked once a row is
					// visible; with an empty grid there would be no customer to choose.
					a.Cekej(() => Aplikace.Pole<DataGrid>(o, "grOdberatele").VisibleRowCount > 0);
					a.Klikni(o, "bOK");
					// Name, city and street of customer 501, joined in that order.
					a.Cekej(() => Aplikace.Pole<Label>(h, "eOdberatelUdaje").Text == "Novák, Brno, Hlavní 5");
					a.V(() => Aplikace.Pole<TextBox>(h, "eSleva").Text = "10");
				});
				Assert.Equal("Prodej (1) [V]", a.V(() => r.Text));
				// Status 1 is the state a new document gets; J14 shows that a closed document
				// turns to 2 and an interrupted one keeps 1.
				Assert.Equal(1, a.Pocet("Prodej1", "Terminal=1 AND Kod=1 AND OdberatelPobocka=1 AND OdberatelKod=501 AND SlevaProcent=10 AND Maloobchodni='n' AND Popis='Zakázka' AND Status=1"));
				Prerus(a, r);

				// Orders and offers keep their own numbering, so each starts at 1 in its own
				// table; without a customer the order stores NULL and a zero discount.
				r = NovyDoklad(a, "mObjednavkaNova");
				Assert.Equal("Objednávka (1) [V]", a.V(() => r.Text));
				Assert.Equal(1, a.Pocet("Objed1", "Kod=1 AND OdberatelKod IS NULL AND SlevaProcent=0 AND Status=1"));
				Prerus(a, r);

				r = NovyDoklad(a, "mNabidkaNova");
				Assert.Equal(1, a.Pocet("Nabid1", "Kod=1 AND Status=1"));
				Prerus(a, r);

				// The next sale gets the next number.
				r = NovyDoklad(a, "mProdejNovy");
				// Sale 1 was interrupted, not removed, so numbering goes on from it.
				Assert.Equal(1, a.Pocet("Prodej1", "Kod=2"));
				Assert.Empty(a.Chyby);
			}
		}

		[Fact]
		public void J7_Sleva_ktera_neni_cislo_se_ohlasi_a_dialog_zustane()
		{
			using (Aplikace a = SpustSeZbozim())
			{
				// The dialog is opened by hand here, since NovyDoklad would wait for a lines form
				// that never comes.
				a.Klikni(a.Hlavni, "mProdejNovy");
				DokladHlavickaForm h = a.Okno<DokladHlavickaForm>();
				a.V(() => Aplikace.Pole<TextBox>(h, "eSleva").Text = "deset");
				a.Klikni(h, "bOK");
				// The discount is checked before anything is written: the dialog stays open and no
				// Prodej1 row exists. Disposing of Aplikace cancels the dialog left open.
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
				// The header dialog already carries the retail mark [M] before it has a number;
				// saving adds the number to the lines form's title.
				DokladRadkyForm r = NovyDoklad(a, "mMaloProdejNovy", h => Assert.Equal("Prodej [M]", a.V(() => h.Text)));
				Assert.Equal("Prodej (1) [M]", a.V(() => r.Text));
				Assert.Equal(1, a.Pocet("Prodej1", "Kod=1 AND Maloobchodni='y'"));
				Kod(a, r, "112345");
				// A retail line shows the second price of detail 12345, 12.1, not the wholesale
				// 10.5.
				a.Cekej(() => Aplikace.Pole<TextBox>(r, "eCena").Text == "12.1");
			}
		}

		[Fact]
		public void J9_Nova_inventura_likvidace_a_vydejka_bez_odberatele_a_slevy()
		{
			using (Aplikace a = SpustSeZbozim())
			{
				// Each pair is the menu item and the header table of one kind. All three start at
				// number 1 and hide the customer, discount and price fields.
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
				// Three documents: sale 1 interrupted with one line, sale 2 closed empty, and
				// inventory 1 interrupted with two lines.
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

				// The list of interrupted sales shows only sale 1; the closed sale 2 is left out.
				a.Klikni(a.Hlavni, "mProdejPreruseny");
				DokladPrerusenyForm p = a.Okno<DokladPrerusenyForm>();
				DataTable seznam = a.V(() => (DataTable)Aplikace.Pole<DataGrid>(p, "grDoklady").DataSource);
				Assert.Equal(new[] { 1 }, a.V(() => seznam.Rows.Cast<DataRow>().Select(x => (int)x["Kod"]).ToArray()));
				a.Klikni(p, "bOK");
				// OK reopens the chosen document in a lines form with its saved lines.
				r = a.Okno<DokladRadkyForm>();
				Assert.Equal("Prodej (1) [V]", a.V(() => r.Text));
				Assert.Equal(1, a.V(() => ((DataTable)Aplikace.Pole<DataGrid>(r, "grDoklad2").DataSource).Rows.Count));
				Prerus(a, r);

				// The test expects the same DokladPrerusenyForm and DokladRadkyForm objects to
				// come back, so these waits check their titles rather than look for new forms.
				a.Klikni(a.Hlavni, "mInventuraPreruseny");
				a.Cekej(() => p.Visible && p.Text == "Přerušené inventury");
				a.Klikni(p, "bOK");
				a.Cekej(() => r.Visible && r.Text == "Inventura (1) [V]");
				Assert.Equal(2, a.V(() => ((DataTable)Aplikace.Pole<DataGrid>(r, "grDoklad2").DataSource).Rows.Count));
				Prerus(a, r);

				a.Klikni(a.Hlavni, "mLikvidacePreruseny");
				a.Cekej(() => p.Visible && p.Text == "Přerušené likvidace");
				// No interrupted disposals exist: OK on the empty list keeps the dialog open, and
				// only Storno closes it.
				Assert.Equal(0, a.V(() => ((DataTable)Aplikace.Pole<DataGrid>(p, "grDoklady").DataSource).Rows.Count));
				a.Klikni(p, "bOK");
				Assert.True(a.V(() => p.Visible));
				a.Klikni(p, "bStorno");
				a.Cekej(() => !p.Visible);
				Assert.Empty(a.Chyby);
			}
		}

		/// <summary>
		/// The lines form's grid table, which holds the document's saved lines.
		/// </summary>
		private static DataTable Radky(Aplikace a, DokladRadkyForm r)
		{
			return a.V(() => (DataTable)Aplikace.Pole<DataGrid>(r, "grDoklad2").DataSource);
		}

		[Fact]
		public void J11_Kody_vyhledani_a_zapis_radku()
		{
			using (Aplikace a = SpustSeZbozim())
			{
				DokladRadkyForm r = NovyDoklad(a, "mProdejNovy");
				// Six digits: branch and goods detail; the one stock row gives location and batch.
				Kod(a, r, "112345");
				a.Cekej(() => Aplikace.Pole<Label>(r, "lZbozi").Text == "Růže");
				Assert.Equal("SB", Prvek<Label>(a, r, "lLokace").Text);
				Zapis(a, r, "3", "10.5");
				// 3 × 10.5 = 31.5; a wholesale line is stored with the flag that its price
				// excludes VAT.
				Assert.Equal(1, a.Pocet("Prodej2", "Kod=1 AND Radek=1 AND ZboziDetKod=12345 AND OdkudLokace=2 AND PartieKod=7 AND Mnozstvi=3 AND JednCena=10.5 AND CelkCena=31.5 AND CenaObsahujeDPH='n'"));
				// The same goods again raise that line by one.
				Kod(a, r, "112345");
				a.Cekej(() => Aplikace.Pole<TextBox>(r, "eMnozstvi").Text == "4");
				Zapis(a, r, "4");
				Assert.Equal(1, a.Pocet("Prodej2"));
				Assert.Equal(1, a.Pocet("Prodej2", "Mnozstvi=4 AND CelkCena=42"));
				// Twelve digits: also the branch and location; no stock row, so they stay.
				Kod(a, r, "112346001001");
				Zapis(a, r, "1");
				// With no price typed, the line takes 14, the first price of detail 12346.
				Assert.Equal(1, a.Pocet("Prodej2", "Radek=2 AND ZboziDetKod=12346 AND OdkudPobocka=1 AND OdkudLokace=1 AND JednCena=14"));
				// An EAN in the third EAN column; two stock rows open the stock dialog.
				Kod(a, r, "8590000000028");
				Zasoba z = a.Okno<Zasoba>();
				// Row 1 of the stock dialog is the location 2 row with batch 9.
				a.Radek(Prvek<DataGrid>(a, z, "grZasoba"), 1);
				a.Klikni(z, "bOK");
				Zapis(a, r, "2");
				Assert.Equal(1, a.Pocet("Prodej2", "Radek=3 AND ZboziDetKod=22222 AND OdkudLokace=2 AND PartieKod=9"));
				// Text: the goods search, then the goods details.
				a.Klikni(r, "mZDetailu");
				Kod(a, r, "tul");
				Zbozi zb = a.Okno<Zbozi>();
				a.Cekej(() => Aplikace.Pole<DataGrid>(zb, "grZbozi").VisibleRowCount > 0);
				a.Klikni(zb, "bOK");
				a.Klikni(a.Okno<ZboziDet>(), "bOK");
				Zapis(a, r, "6");
				Assert.Equal(1, a.Pocet("Prodej2", "Radek=4 AND ZboziDetKod=22222 AND PartieKod=1 AND Mnozstvi=6"));
				// Text again, now choosing from the stock.
				a.Klikni(r, "mZeZasoby");
				Kod(a, r, "tul");
				// The goods dialog is the same object as before, so the wait only checks that it
				// is visible again.
				a.Cekej(() => zb.Visible && Aplikace.Pole<DataGrid>(zb, "grZbozi").VisibleRowCount > 0);
				a.Klikni(zb, "bOK");
				a.Klikni(a.Okno<Zasoba>(), "bOK");
				Zapis(a, r, "1");
				Assert.Equal(1, a.Pocet("Prodej2", "Radek=5 AND ZboziDetKod=22222 AND OdkudLokace=1 AND PartieKod=8"));
				// A search that finds nothing: OK chooses nothing and the dialog stays open.
				Kod(a, r, "xyz");
				a.Cekej(() => zb.Visible);
				// Mono's dialog keeps the answer of its last use; it is cleared to see the click's own.
				a.V(() => zb.DialogResult = DialogResult.None);
				a.Klikni(zb, "bOK");
				Assert.Equal(DialogResult.None, a.V(() => zb.DialogResult));
				a.Klikni(zb, "bStorno");
				a.Cekej(() => !zb.Visible);
				// A code that is not found: the message and no line.
				Kod(a, r, "199999");
				Assert.Equal("Zadaný kód nebyl nalezen v databázi!", a.Zprava("OK"));
				Assert.Equal(5, a.Pocet("Prodej2"));

				// A grid row loaded for editing and saved back, with its location and batch.
				DataGrid g = Prvek<DataGrid>(a, r, "grDoklad2");
				a.Radek(g, 2);
				a.Pozadi(() => Aplikace.Volej(g, "OnClick", EventArgs.Empty));
				a.Cekej(() => Aplikace.Pole<TextBox>(r, "eMnozstvi").Text == "2");
				// 7 × 5 = 35 with the line's price kept; location and batch stay those of the
				// loaded line.
				Zapis(a, r, "7");
				Assert.Equal(1, a.Pocet("Prodej2", "Radek=3 AND Mnozstvi=7 AND CelkCena=35 AND OdkudLokace=2 AND PartieKod=9"));

				// A click on the quantity column's header sorts by quantity, again descending.
				Func<System.Drawing.Point> hlavicka = () =>
				{
					// HitTest is probed pixel by pixel over the top 80 rows of the grid until a
					// point falls in the header of column 1; if no such point exists, it throws.
					for (int y = 0; y < 80; y++)
						for (int x = 0; x < g.Width; x++)
						{
							DataGrid.HitTestInfo h = g.HitTest(x, y);
							if (h.Type == DataGrid.HitTestType.ColumnHeader && h.Column == 1) return new System.Drawing.Point(x, y);
						}
					throw new InvalidOperationException("No column header.");
				};
				System.Drawing.Point b = a.V(hlavicka);
				Action klik = () => a.V(() =>
				{
					// A down and an up at that point make one header click; the protected handlers
					// are called through Volej on the UI thread.
					Aplikace.Volej(g, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, b.X, b.Y, 0));
					Aplikace.Volej(g, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, b.X, b.Y, 0));
				});
				klik();
				// The first click sorts ascending by quantity.
				Assert.Equal("Mnozstvi", a.V(() => Radky(a, r).DefaultView.Sort));
				klik();
				// The five lines have quantities 4, 1, 7, 6 and 1; the second click gives them in
				// descending order.
				Assert.Equal(new[] { 7m, 6m, 4m, 1m, 1m }, a.V(() => Radky(a, r).DefaultView.Cast<DataRowView>().Select(x => (decimal)x["Mnozstvi"]).ToArray()));
				Assert.Empty(a.Chyby);
			}
		}

		[Fact]
		public void J12_Odstraneni_polozky_a_zmena_mista_a_detailu()
		{
			using (Aplikace a = SpustSeZbozim())
			{
				DokladRadkyForm r = NovyDoklad(a, "mProdejNovy");
				Kod(a, r, "112345");
				Zapis(a, r, "1");
				// Branch 1, detail 22222 and a location part; goods 22222 has two stock rows, so
				// the stock dialog opens and OK takes its default row.
				Kod(a, r, "122222001001");
				Zasoba z = a.Okno<Zasoba>();
				a.Klikni(z, "bOK");
				Zapis(a, r, "1");

				// The location of the line being entered, through LokaceForm; typing its quantity
				// enables the "!" buttons.
				Kod(a, r, "112346");
				TextBox m = Prvek<TextBox>(a, r, "eMnozstvi");
				a.Cekej(() => m.Text == "1");
				a.V(() => m.Text = "5");
				// Setting Text alone does not enable the "!" buttons; the posted key press is what
				// does.
				a.Klavesa(m, '5');
				a.Cekej(() => Aplikace.Pole<Button>(r, "btnZmenaMista").Enabled);
				a.Klikni(r, "btnZmenaMista");
				LokaceForm l = a.Okno<LokaceForm>();
				// Row 1 of the location picker is SB.
				a.Radek(Prvek<DataGrid>(a, l, "grLokace"), 1);
				a.Klikni(l, "bOK");
				a.Cekej(() => Aplikace.Pole<Label>(r, "lLokace").Text == "SB");
				// The goods detail of the line being entered, through ZboziDet.
				a.Klikni(r, "btnZmenaDetailu");
				ZboziDet d = a.Okno<ZboziDet>();
				// Row 0 of the details is 12345 at 40cm, so the pending line changes from 12346 to
				// it.
				a.Radek(Prvek<DataGrid>(a, d, "grZboziDet"), 0);
				a.Klikni(d, "bOK");
				a.Cekej(() => Aplikace.Pole<Label>(r, "lVelikost").Text == "40cm");
				Zapis(a, r, "5");
				Assert.Equal(1, a.Pocet("Prodej2", "Radek=3 AND ZboziDetKod=12345 AND OdkudLokace=2 AND Mnozstvi=5"));

				// The first line, loaded from the grid, is removed from the grid and the database.
				DataGrid g = Prvek<DataGrid>(a, r, "grDoklad2");
				a.Radek(g, 0);
				a.Pozadi(() => Aplikace.Volej(g, "OnClick", EventArgs.Empty));
				a.Cekej(() => Aplikace.Pole<MenuItem>(r, "mOdstranitPolozku").Enabled);
				a.Klikni(r, "mOdstranitPolozku");
				a.Cekej(() => Radky(a, r).Rows.Count == 2);
				// The remaining lines keep numbers 2 and 3; removing a line does not renumber the
				// others.
				Assert.Equal(0, a.Pocet("Prodej2", "Radek=1"));
				Assert.Equal(2, a.Pocet("Prodej2"));
				Assert.Empty(a.Chyby);
			}
		}

		[Fact]
		public void J12_Vyber_zasoby_a_mista_podruhe_vrati_zvoleny_radek()
		{
			using (Aplikace a = SpustSeZbozim())
			{
				// A third location, plus stock rows for 12346 at location 1 with batch 5 and at
				// location 3 with batch 6.
				a.Vloz("Lokace", 1, 3, "Sklad C", "SC", 0);
				a.Vloz("Zasoba", 1, 12346, 1, 1, 1, 5, 10, 0, 0);
				a.Vloz("Zasoba", 1, 12346, 1, 3, 1, 6, 20, 0, 0);
				DokladRadkyForm r = NovyDoklad(a, "mProdejNovy");
				TextBox m = Prvek<TextBox>(a, r, "eMnozstvi");
				// Rows are chosen with the arrow keys. Tulipán has two stock rows (SA, SB), Růže three
				// (SA 60cm, SB 40cm, SC 60cm); the location picker lists SA, SB, SC and starts on the
				// line's location.
				foreach (object[] krok in new[] { new object[] { "8590000000028", 1, "SB", 1, Keys.Down, "SC" }, new object[] { "112346", 2, "SC", 2, Keys.Up, "SB" } })
				{
					// Each step holds: the code, the Down presses in the stock dialog, the label
					// after them, the picker's starting row, the arrow key pressed there and the
					// label after it.
					Kod(a, r, (string)krok[0]);
					Zasoba z = a.Okno<Zasoba>();
					DataGrid g = Prvek<DataGrid>(a, z, "grZasoba");
					// ProcessDialogKey is called directly and waited for, since an arrow key opens
					// no dialog.
					for (int i = 0; i < (int)krok[1]; i++) a.V(() => Aplikace.Volej(g, "ProcessDialogKey", Keys.Down));
					a.Klikni(z, "bOK");
					a.Cekej(() => Aplikace.Pole<Label>(r, "lLokace").Text == (string)krok[2]);
					a.V(() => m.Text = "5");
					a.Klavesa(m, '5');
					a.Cekej(() => Aplikace.Pole<Button>(r, "btnZmenaMista").Enabled);
					a.Klikni(r, "btnZmenaMista");
					LokaceForm l = a.Okno<LokaceForm>();
					g = Prvek<DataGrid>(a, l, "grLokace");
					Assert.Equal((int)krok[3], a.V(() => g.CurrentRowIndex));
					a.V(() => Aplikace.Volej(g, "ProcessDialogKey", krok[4]));
					a.Klikni(l, "bOK");
					a.Cekej(() => Aplikace.Pole<Label>(r, "lLokace").Text == (string)krok[5]);
					Zapis(a, r, "5");
				}
				// The picked location replaces the stock row's location, but the batch and goods
				// detail stay those of the stock row: 22222 keeps batch 9 at SC, and 12346 keeps
				// batch 6 at SB.
				Assert.Equal(1, a.Pocet("Prodej2", "Radek=1 AND ZboziDetKod=22222 AND OdkudLokace=3 AND PartieKod=9"));
				Assert.Equal(1, a.Pocet("Prodej2", "Radek=2 AND ZboziDetKod=12346 AND OdkudLokace=2 AND PartieKod=6"));
				Assert.Empty(a.Chyby);
			}
		}

		[Fact]
		public void J13_Soucet_dokladu_z_databaze()
		{
			using (Aplikace a = SpustSeZbozim())
			{
				DokladRadkyForm r = NovyDoklad(a, "mProdejNovy");
				Kod(a, r, "112345");
				// Over the two lines: 5 × 10 + 2 × 6.25 = 62.5 in value and 5 + 2 = 7 in quantity.
				Zapis(a, r, "5", "10");
				Kod(a, r, "122222001001");
				a.Klikni(a.Okno<Zasoba>(), "bOK");
				Zapis(a, r, "2", "6.25");
				// Control character 19 typed into the code box opens the document summary.
				a.Klavesa(Prvek<TextBox>(a, r, "eKodZbozi"), (char)19);
				SouhrnDokladuForm s = a.Okno<SouhrnDokladuForm>();
				Assert.Equal(62.5m, decimal.Parse(a.V(() => Aplikace.Pole<Label>(s, "eHodnota").Text), System.Globalization.CultureInfo.CurrentCulture));
				Assert.Equal(7m, decimal.Parse(a.V(() => Aplikace.Pole<Label>(s, "eMnozstvi").Text), System.Globalization.CultureInfo.CurrentCulture));
				Assert.Equal("2", a.V(() => Aplikace.Pole<Label>(s, "ePocet").Text));
				// 5 × 3 / 2 = 7.5 trolley units, / 100; the white goods have no load per plate.
				Assert.Equal(0.075m.ToString("f2"), a.V(() => Aplikace.Pole<Label>(s, "ePocetVoziku").Text));
				Assert.Equal("1", a.V(() => Aplikace.Pole<Label>(s, "ePocetChybnych").Text));
				a.Klikni(s, "bZavrit");
				a.Cekej(() => !s.Visible);
			}
		}

		[Fact]
		public void J14_Uzavreni_preruseni_a_zruseni_dokladu()
		{
			using (Aplikace a = SpustSeZbozim())
			{
				DokladRadkyForm r = NovyDoklad(a, "mInventuraNovy");
				Kod(a, r, "112345");
				Zapis(a, r, "1");
				a.Klikni(r, "mUzavrit");
				a.Zprava("Yes");
				a.Cekej(() => !r.Visible);
				Assert.Equal(1, a.Pocet("Invent1", "Kod=1 AND Status=2"));

				r = NovyDoklad(a, "mInventuraNovy");
				Kod(a, r, "112345");
				Zapis(a, r, "1");
				Prerus(a, r);
				Assert.Equal(1, a.Pocet("Invent1", "Kod=2 AND Status=1"));

				r = NovyDoklad(a, "mInventuraNovy");
				Kod(a, r, "112345");
				Zapis(a, r, "1");
				a.Klikni(r, "mZrusit");
				Assert.Equal("Opravdu chcete doklad zrušit?", a.Zprava("Yes"));
				a.Cekej(() => !r.Visible);
				// Cancelling deletes the header and lines of document 3, while the lines of
				// documents 1 and 2 remain.
				Assert.Equal(0, a.Pocet("Invent1", "Kod=3"));
				Assert.Equal(0, a.Pocet("Invent2", "Kod=3"));
				Assert.Equal(2, a.Pocet("Invent2"));
			}
		}

		[Fact]
		public void J15_Tisk_velkoobchodniho_a_maloobchodniho_dokladu()
		{
			using (Aplikace a = SpustSeZbozim())
			{
				// Aplikace points the printer port at a file in the test folder, so each print can
				// be read back as text.
				string tiskarna = Config.Instance.PortTiskarny;
				// The sale's print header and footer templates; $NUMBER in the header is replaced
				// by the document number.
				File.WriteAllText(Path.Combine(Config.Instance.DownloadDir, "Prodej_A.txt"), "Doklad $NUMBER\r\n");
				File.WriteAllText(Path.Combine(Config.Instance.DownloadDir, "Prodej_B.txt"), "Dekujeme\r\n");
				DokladRadkyForm r = NovyDoklad(a, "mProdejNovy");
				Kod(a, r, "112345");
				Zapis(a, r, "2", "10.13");
				a.Klikni(r, "mTisk");
				Assert.Equal("Konec tisku", a.Zprava("OK"));
				string tisk = File.ReadAllText(tiskarna);
				Assert.Contains("Doklad [P-1-0001]", tisk);
				// 2 × 10.13 = 20.26 without VAT; the VAT row adds 4.25, for a total of 24.51.
				Assert.Contains("Cena celkem bez DPH:             20.26", tisk);
				// 21 % of 20.26 is 4.2546, which rounds to 4.25.
				Assert.Contains(" A   21 %     20.26      4.25     24.51", tisk);
				Assert.Contains("Dekujeme", tisk);
				Prerus(a, r);

				// Prints append to the port file (a second print below leaves two copies), so it
				// is deleted before each document.
				File.Delete(tiskarna);
				r = NovyDoklad(a, "mMaloProdejNovy", h => a.V(() => Aplikace.Pole<TextBox>(h, "eSleva").Text = "10"));
				Kod(a, r, "112345");
				Zapis(a, r, "3");
				a.Klikni(r, "mTisk");
				a.Zprava("OK");
				// A retail receipt carries a number in a different form from the wholesale one,
				// starting with today's two-digit year.
				string cislo = DateTime.Today.ToString("yy") + "01010001";
				tisk = File.ReadAllText(tiskarna);
				Assert.Contains("Doklad " + cislo, tisk);
				// 3 × 12.10 = 36.30 with the price; 10 % off is 3.63; 32.67 rounds to 33.
				Assert.Contains("Uplatnena sleva: 10 %            -3.63 A", tisk);
				Assert.Contains("Zaokrouhleni:                     0.33 A", tisk);
				Assert.Contains("Cena celkem vcetne DPH:          33.00", tisk);
				// VAT is taken out of the rounded 33.00: 33 / 1.21 = 27.27 base, leaving 5.73 VAT.
				Assert.Contains(" A   21 %     27.27      5.73     33.00", tisk);
				// The receipt number is taken once and kept.
				a.Klikni(r, "mTisk");
				a.Zprava("OK");
				Assert.Equal(2, File.ReadAllText(tiskarna).Split(new[] { "Doklad " + cislo }, StringSplitOptions.None).Length - 1);
				Assert.Equal(1, a.Pocet("Prodej1", "Kod=2 AND CisloDokladu='" + cislo + "'"));
				// The counter row for receipt numbers moves only once, to 1.
				Assert.Equal(1, a.Pocet("PouzitaCisla", "Kod=100 AND MinuleCislo=1"));
				Prerus(a, r);

				// Two rates: 36.30 at 21 % and 20.11 at 12 % make 56.41, rounded to 56. The 21 % rate
				// gets -0.41 × 36.30 / 56.41 = -0.26 of the difference, the last rate the other -0.15.
				// The VAT in 20.11 at 12 % is 2.15464, which rounds to 2.15.
				a.Vloz("SazbyDph", 2, 12, 0);
				// Lilie points at rate 2 (12 %), which prints as B, where roses point at rate 1
				// and print as A.
				a.Vloz("Zbozi", 1, 33333, "Lilie", "Lilium", "LILI", 2, 0);
				a.Vloz("ZboziDet", 1, 33333, 1, 33333, "50cm", 1, "", "", 18, 20.11, null, null, null, null, null, 3, 0);
				File.Delete(tiskarna);
				r = NovyDoklad(a, "mMaloProdejNovy");
				Kod(a, r, "112345");
				Zapis(a, r, "3");
				Kod(a, r, "133333");
				Zapis(a, r, "1");
				a.Klikni(r, "mTisk");
				a.Zprava("OK");
				tisk = File.ReadAllText(tiskarna);
				Assert.Contains("Zaokrouhleni:                    -0.26 A", tisk);
				Assert.Contains("Zaokrouhleni:                    -0.15 B", tisk);
				Assert.Contains("Cena celkem vcetne DPH:          56.00", tisk);
				// Each rate's share of the rounding comes off its total before VAT is split: 36.30
				// − 0.26 = 36.04 = 29.79 + 6.25, and 20.11 − 0.15 = 19.96 = 17.83 + 2.13.
				Assert.Contains(" A   21 %     29.79      6.25     36.04", tisk);
				Assert.Contains(" B   12 %     17.83      2.13     19.96", tisk);
			}
		}

		[Fact]
		public void J16_Sejmuti_kodu_zapise_radek_a_vyhleda_novy()
		{
			// TypTerminalu 0 for this run gives the lines form the Scanner field used below.
			using (Aplikace a = SpustSeZbozim(c => c.TypTerminalu = 0))
			{
				DokladRadkyForm r = NovyDoklad(a, "mLikvidaceNovy");
				PsionTeklogix.Barcode.Scanner skener = Prvek<PsionTeklogix.Barcode.Scanner>(a, r, "Scanner");
				Kod(a, r, "112345");
				// The lookup's quantity 1 is replaced by 8 without Enter, so the line is still
				// pending when the scan arrives.
				a.Cekej(() => Aplikace.Pole<TextBox>(r, "eMnozstvi").Text == "1");
				a.V(() => Aplikace.Pole<TextBox>(r, "eMnozstvi").Text = "8");
				// The scan is posted, not waited on, since it may raise a message box.
				a.Pozadi(() => skener.Sejmi("8590000000011"));
				// Pocet inside the predicate already runs on the UI thread, where V calls it
				// directly.
				a.Cekej(() => a.Pocet("Likvid2") == 1);
				Assert.Equal(1, a.Pocet("Likvid2", "ZboziDetKod=12345 AND Mnozstvi=8"));
				// The scan first saves the pending line at 8, then looks up its code, which is the
				// same detail, so the quantity offered is 8 + 1 = 9.
				a.Cekej(() => Aplikace.Pole<TextBox>(r, "eMnozstvi").Text == "9");
				Prerus(a, r);
				// With the lines form hidden, a scan only reports the code.
				a.Pozadi(() => skener.Sejmi("112345"));
				Assert.Equal("Sejmutý kód: 112345", a.Zprava("OK"));
			}
		}
	}
}
