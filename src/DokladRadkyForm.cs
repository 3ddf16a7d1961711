/*
 * Edits the lines of one stored document on a handheld terminal and can print them as a receipt
 * over a serial port. Nastav must run before the form is shown: it reads the document header,
 * builds a data adapter and a grid style for the document type, and fills the grid. Goods come
 * from a typed or scanned code or from pick dialogs. Their identity, batch and location sit in the
 * Akt* fields until UkonciZadavaniAktualnihoRadku(true) writes them as a new line or over the line
 * in UpravovanyRadek. Enter, a scan, the OK button, the menus and closing all pass through that
 * commit point.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using System.Data.SqlServerCe;
using PsionTeklogix.Barcode;
using PsionTeklogix.Barcode.ScannerServices;
using PsionTeklogix.Indicators;
using Serial;

namespace Belriren
{
	public class DokladRadkyForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.TextBox eKodZbozi;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox eMnozstvi;
		private System.Windows.Forms.TextBox eCena;
		private System.Windows.Forms.Label ePartie;
		private System.Windows.Forms.Label lZbozi;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Selects the lines table through UniDoklad.DruhDokladu2Tabulka, the adapter commands, the
		/// grid columns and whether price fields are shown.
		/// </summary>
		short DruhDokladu;
		short DruhDokladuMinuly;
		string DruhDokladuTxt;
		/// <summary>
		/// Kept equal to mZeZasoby.Checked by NastavVyberZeZasoby; mZDetailu.Checked always holds
		/// the opposite value.
		/// </summary>
		bool ZeZasoby;
		public int CisloDokladu;
		/// <summary>
		/// True only when the configuration distinguishes retail for this type and the header says
		/// so. It selects the retail price column, fills CenaObsahujeDph on saved lines, and
		/// switches the receipt to rounded gross totals.
		/// </summary>
		bool Maloobchodni = false;

		protected short PosledniRadek;

		string NadpisOkna;
		private System.Windows.Forms.Label lVelikost;
		private System.Windows.Forms.Label lSpec1;
		private System.Windows.Forms.Label lSpec2;
		private System.Windows.Forms.Label lSpec3;
		/// <summary>
		/// A value below zero means no goods are selected: ZapisAktualniRadek then writes nothing
		/// and PovolAkce disables both change buttons.
		/// </summary>
		short AktZboziDetPobocka;
		int AktZboziDetKod;
		short AktPartiePobocka;
		int AktPartieKod;
		short AktPobocka;
		short AktLokace;
		/// <summary>
		/// Default unit price of the selected detail, from the retail or the normal price column.
		/// HledejKod puts it in the price field only for a new line.
		/// </summary>
		decimal AktStdCena;
		/// <summary>
		/// Above zero it is the number of the line being edited, and a commit overwrites that line.
		/// Zero or -1 means the next commit inserts a new line.
		/// </summary>
		short UpravovanyRadek;
		/// <summary>
		/// When true, DokladRadkyForm_Closing neither commits the pending line nor asks for
		/// confirmation; the cancel and close menus set it before calling Close.
		/// </summary>
		bool SmiRovnouZavrit;
		/// <summary>
		/// Set when the user cancels a pick dialog in VyhledejZbozi, so that HledejKod skips its
		/// not-found message.
		/// </summary>
		bool StornovanyVyberZbozi = false;
		/// <summary>
		/// Discount percentage from the document header, read only for priced types. mTisk uses it
		/// to compute a discount for each line.
		/// </summary>
		decimal SlevaProcent;

		/// <summary>
		/// Created only when TypTerminalu is 0; otherwise it stays null, and Dispose checks for
		/// that.
		/// </summary>
		Scanner Scanner;
		private ScannerServicesDriver scannerServicesDriver;

		/// <summary>
		/// Rebuilt by PripravDoklad2 for each document, since its commands depend on the document
		/// type.
		/// </summary>
		protected SqlCeDataAdapter dDoklad2;
		protected DataSet dsDoklad2;
		protected DataGridTableStyle SloupceGridu;
		private System.Windows.Forms.MenuItem mUzavrit;
		private System.Windows.Forms.MenuItem mPrerusit;
		private System.Windows.Forms.MenuItem mZrusit;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn1;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn2;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem mOdstranitPolozku;
		private System.Windows.Forms.DataGrid grDoklad2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem mZDetailu;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem mSoucet;
		private System.Windows.Forms.Button btnZmenaMista;
		private System.Windows.Forms.Button btnZmenaDetailu;
		private System.Windows.Forms.Label lLokace;
		private System.Windows.Forms.Label lPobocka;
		private System.Windows.Forms.Button bZapsatRadek;
		private System.Windows.Forms.Label lCena;
		private System.Windows.Forms.MenuItem mTisk;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem mZeZasoby;

		/// <summary>
		/// Created and prepared on the first call of DoplnUdajeOAktZbozi, then reused with new
		/// parameter values; Dispose releases it.
		/// </summary>
		protected SqlCeCommand qUdajeOZbozi = null;
		/// <summary>
		/// Prepared lazily the same way by DoplnUdajeOAktMiste and released in Dispose.
		/// </summary>
		protected SqlCeCommand qUdajeOMiste = null;

		/// <summary>
		/// Builds the adapter for the document lines of the current document type. Sales, orders and
		/// offers carry prices. Stocktakes have a second quantity. Write-offs and issue slips have
		/// only a quantity. Any other type leaves the adapter with no commands.
		/// </summary>
		protected void PripravDoklad2()
		{
			// Reset first, so types without a header discount, or a missing header row, leave it
			// at zero.
			SlevaProcent = 0;
			dDoklad2 = new SqlCeDataAdapter();
			dsDoklad2 = new DataSet();
			SqlCeCommand q;
			SqlCeParameter p;
			switch (DruhDokladu)
			{
				case Config.tdProdej:
				case Config.tdObjednavka:
				case Config.tdNabidka:
				
					// The extra joined columns (Velikost, Spec1 to Spec3, OdkudLokace2, SazbaDph)
					// only feed the grid and the receipt; the update and insert commands below
					// never write them. The @Kod value is set by Nastav and mTisk just before each
					// Fill.
					q = new SqlCeCommand(String.Format("SELECT\ta.Terminal,a.Kod, a.Radek, a.Typ, a.ZboziDetPobocka, a.ZboziDetKod, a.OdkudPobocka, a.OdkudLokace, a.PartiePobocka, a.PartieKod, a.Mnozstvi, a.JednCena, a.CelkCena, a.CenaObsahujeDPH, a.Popis, b.Velikost, c.Specifikace as Spec1, b.Spec2, b.Spec3, d.Zkratka as OdkudLokace2, f.Sazba as SazbaDph FROM {0}2 a LEFT OUTER JOIN ZboziDet b on (b.Pobocka=a.ZboziDetPobocka)and(b.Kod=a.ZboziDetKod) LEFT OUTER JOIN SpecZbozi c on (c.Kod=b.Spec1) LEFT OUTER JOIN Lokace d on (d.Pobocka=a.OdkudPobocka)and(d.Kod=a.OdkudLokace) LEFT OUTER JOIN Zbozi e on (e.Pobocka=b.ZboziPobocka)and(e.Kod=b.ZboziKod) LEFT OUTER JOIN SazbyDPH f on (f.Kod=e.KodDPH) WHERE (a.Kod=?) ORDER BY a.Kod, a.Radek", UniDoklad.DruhDokladu2Tabulka(DruhDokladu)),MainForm.Hlavni.Db.Connection);
					q.Parameters.Add("@Kod",System.Data.SqlDbType.Int,0,"Kod");
					q.UpdatedRowSource=UpdateRowSource.Both;
					dDoklad2.SelectCommand=q;

					// The WHERE clause uses the original Kod and Radek values, so the row is found
					// by the key it had when it was loaded.
					q = new SqlCeCommand(String.Format("UPDATE {0}2 SET Typ=?, ZboziDetPobocka=?, ZboziDetKod=?, OdkudPobocka=?, OdkudLokace=?, PartiePobocka=?, PartieKod=?, Mnozstvi=?, JednCena=?, CelkCena=?, CenaObsahujeDPH=?, Popis=? WHERE (Kod=?)and(Radek=?)", UniDoklad.DruhDokladu2Tabulka(DruhDokladu)), MainForm.Hlavni.Db.Connection);
					q.Parameters.Add("@Typ",System.Data.SqlDbType.SmallInt,2,"Typ");
					q.Parameters.Add("@ZboziDetPobocka",System.Data.SqlDbType.SmallInt,2,"ZboziDetPobocka");
					q.Parameters.Add("@ZboziDetKod",System.Data.SqlDbType.Int,4,"ZboziDetKod");
					q.Parameters.Add("@OdkudPobocka",System.Data.SqlDbType.SmallInt,2,"OdkudPobocka");
					q.Parameters.Add("@OdkudLokace",System.Data.SqlDbType.SmallInt,2,"OdkudLokace");
					q.Parameters.Add("@PartiePobocka",System.Data.SqlDbType.SmallInt,2,"PartiePobocka");
					q.Parameters.Add("@PartieKod",System.Data.SqlDbType.Int,4,"PartieKod");
					q.Parameters.Add("@Mnozstvi",System.Data.SqlDbType.Decimal,8,"Mnozstvi");
					q.Parameters.Add("@JednCena",System.Data.SqlDbType.Decimal,8,"JednCena");
					q.Parameters.Add("@CelkCena",System.Data.SqlDbType.Decimal,8,"CelkCena");
					q.Parameters.Add("@CenaObsahujeDph",System.Data.SqlDbType.NVarChar,1,"CenaObsahujeDph");
					q.Parameters.Add("@Popis",System.Data.SqlDbType.NVarChar,50,"Popis");
					p = q.Parameters.Add("@oldKod",System.Data.SqlDbType.Int, 4, "Kod");
					p.SourceVersion=DataRowVersion.Original;
					p = q.Parameters.Add("@oldRadek",System.Data.SqlDbType.SmallInt, 2, "Radek");
					p.SourceVersion=DataRowVersion.Original;
					dDoklad2.UpdateCommand=q;

					// The insert is the only command that writes Terminal, taken from the row that
					// ZapisAktualniRadek filled with the Db terminal.
					q = new SqlCeCommand(String.Format("INSERT INTO {0}2 (Terminal, Kod, Radek, Typ, ZboziDetPobocka, ZboziDetKod, OdkudPobocka, OdkudLokace, PartiePobocka, PartieKod, Mnozstvi, JednCena, CelkCena, CenaObsahujeDPH, Popis) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", UniDoklad.DruhDokladu2Tabulka(DruhDokladu)), MainForm.Hlavni.Db.Connection);
					q.Parameters.Add("@Terminal",System.Data.SqlDbType.SmallInt,2,"Terminal");
					q.Parameters.Add("@Kod",System.Data.SqlDbType.Int,4,"Kod");
					q.Parameters.Add("@Radek",System.Data.SqlDbType.SmallInt,2,"Radek");
					q.Parameters.Add("@Typ",System.Data.SqlDbType.SmallInt,2,"Typ");
					q.Parameters.Add("@ZboziDetPobocka",System.Data.SqlDbType.SmallInt,2,"ZboziDetPobocka");
					q.Parameters.Add("@ZboziDetKod",System.Data.SqlDbType.Int,4,"ZboziDetKod");
					q.Parameters.Add("@OdkudPobocka",System.Data.SqlDbType.SmallInt,2,"OdkudPobocka");
					q.Parameters.Add("@OdkudLokace",System.Data.SqlDbType.SmallInt,2,"OdkudLokace");
					q.Parameters.Add("@PartiePobocka",System.Data.SqlDbType.SmallInt,2,"PartiePobocka");
					q.Parameters.Add("@PartieKod",System.Data.SqlDbType.Int,4,"PartieKod");
					q.Parameters.Add("@Mnozstvi",System.Data.SqlDbType.Decimal,8,"Mnozstvi");
					q.Parameters.Add("@JednCena",System.Data.SqlDbType.Decimal,8,"JednCena");
					q.Parameters.Add("@CelkCena",System.Data.SqlDbType.Decimal,8,"CelkCena");
					q.Parameters.Add("@CenaObsahujeDph",System.Data.SqlDbType.NVarChar,1,"CenaObsahujeDph");
					q.Parameters.Add("@Popis",System.Data.SqlDbType.NVarChar,50,"Popis");
					dDoklad2.InsertCommand=q;

					// Deletes match the original Terminal, Kod and Radek values, because a deleted
					// row only has its original version.
					q = new SqlCeCommand(String.Format("DELETE FROM {0}2 WHERE (Terminal=?)and(Kod=?)and(Radek=?)", UniDoklad.DruhDokladu2Tabulka(DruhDokladu)), MainForm.Hlavni.Db.Connection);
					p = q.Parameters.Add("@Terminal",System.Data.SqlDbType.SmallInt, 2, "Terminal");
					p.SourceVersion=DataRowVersion.Original;
					p = q.Parameters.Add("@Kod",System.Data.SqlDbType.Int, 4, "Kod");
					p.SourceVersion=DataRowVersion.Original;
					p = q.Parameters.Add("@Radek",System.Data.SqlDbType.SmallInt, 2, "Radek");
					p.SourceVersion=DataRowVersion.Original;
					dDoklad2.DeleteCommand=q;

					// The header table name is the same prefix followed by 1. The terminal and the
					// document number are formatted straight into the SQL text, and the reader is
					// closed in finally even if GetDecimal throws.
					SqlCeCommand q2 = new SqlCeCommand(String.Format("SELECT SlevaProcent FROM {0}1 WHERE (Terminal={1})and(Kod={2})", UniDoklad.DruhDokladu2Tabulka(DruhDokladu), MainForm.Hlavni.Db.Terminal,CisloDokladu), MainForm.Hlavni.Db.Connection);
					SqlCeDataReader q2r=q2.ExecuteReader();
					try
					{
						if (q2r.Read())
							SlevaProcent = q2r.GetDecimal(0);
					}
					finally
					{
						q2r.Close();
					}
					break;
				
				case Config.tdInventura:

					// Stocktakes carry Mnozstvi2 and the goods name Nazev1 in place of the price
					// columns and the line description.
					q = new SqlCeCommand(String.Format("SELECT\ta.Terminal,a.Kod, a.Radek, a.ZboziDetPobocka, a.ZboziDetKod, a.OdkudPobocka, a.OdkudLokace, a.PartiePobocka, a.PartieKod, a.Mnozstvi, a.Mnozstvi2, e.Nazev1, b.Velikost, c.Specifikace as Spec1, b.Spec2, b.Spec3, d.Zkratka as OdkudLokace2 FROM {0}2 a LEFT OUTER JOIN ZboziDet b on (b.Pobocka=a.ZboziDetPobocka)and(b.Kod=a.ZboziDetKod) LEFT OUTER JOIN SpecZbozi c on (c.Kod=b.Spec1) LEFT OUTER JOIN Lokace d on (d.Pobocka=a.OdkudPobocka)and(d.Kod=a.OdkudLokace) LEFT OUTER JOIN Zbozi e on (e.Pobocka=b.ZboziPobocka)and(e.Kod=b.ZboziKod) WHERE (a.Kod=?) ORDER BY a.Kod, a.Radek", UniDoklad.DruhDokladu2Tabulka(DruhDokladu)),MainForm.Hlavni.Db.Connection);
					q.Parameters.Add("@Kod",System.Data.SqlDbType.Int,0,"Kod");
					q.UpdatedRowSource=UpdateRowSource.Both;
					dDoklad2.SelectCommand=q;

					q = new SqlCeCommand(String.Format("UPDATE {0}2 SET ZboziDetPobocka=?, ZboziDetKod=?, OdkudPobocka=?, OdkudLokace=?, PartiePobocka=?, PartieKod=?, Mnozstvi=?, Mnozstvi2=? WHERE (Kod=?)and(Radek=?)", UniDoklad.DruhDokladu2Tabulka(DruhDokladu)), MainForm.Hlavni.Db.Connection);
					q.Parameters.Add("@ZboziDetPobocka",System.Data.SqlDbType.SmallInt,2,"ZboziDetPobocka");
					q.Parameters.Add("@ZboziDetKod",System.Data.SqlDbType.Int,4,"ZboziDetKod");
					q.Parameters.Add("@OdkudPobocka",System.Data.SqlDbType.SmallInt,2,"OdkudPobocka");
					q.Parameters.Add("@OdkudLokace",System.Data.SqlDbType.SmallInt,2,"OdkudLokace");
					q.Parameters.Add("@PartiePobocka",System.Data.SqlDbType.SmallInt,2,"PartiePobocka");
					q.Parameters.Add("@PartieKod",System.Data.SqlDbType.Int,4,"PartieKod");
					q.Parameters.Add("@Mnozstvi",System.Data.SqlDbType.Decimal,8,"Mnozstvi");
					q.Parameters.Add("@Mnozstvi2",System.Data.SqlDbType.Decimal,8,"Mnozstvi2");
					p = q.Parameters.Add("@oldKod",System.Data.SqlDbType.Int, 4, "Kod");
					p.SourceVersion=DataRowVersion.Original;
					p = q.Parameters.Add("@oldRadek",System.Data.SqlDbType.SmallInt, 2, "Radek");
					p.SourceVersion=DataRowVersion.Original;
					dDoklad2.UpdateCommand=q;

					q = new SqlCeCommand(String.Format("INSERT INTO {0}2 (Terminal, Kod, Radek, ZboziDetPobocka, ZboziDetKod, OdkudPobocka, OdkudLokace, PartiePobocka, PartieKod, Mnozstvi, Mnozstvi2) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", UniDoklad.DruhDokladu2Tabulka(DruhDokladu)), MainForm.Hlavni.Db.Connection);
					q.Parameters.Add("@Terminal",System.Data.SqlDbType.SmallInt,2,"Terminal");
					q.Parameters.Add("@Kod",System.Data.SqlDbType.Int,4,"Kod");
					q.Parameters.Add("@Radek",System.Data.SqlDbType.SmallInt,2,"Radek");
					q.Parameters.Add("@ZboziDetPobocka",System.Data.SqlDbType.SmallInt,2,"ZboziDetPobocka");
					q.Parameters.Add("@ZboziDetKod",System.Data.SqlDbType.Int,4,"ZboziDetKod");
					q.Parameters.Add("@OdkudPobocka",System.Data.SqlDbType.SmallInt,2,"OdkudPobocka");
					q.Parameters.Add("@OdkudLokace",System.Data.SqlDbType.SmallInt,2,"OdkudLokace");
					q.Parameters.Add("@PartiePobocka",System.Data.SqlDbType.SmallInt,2,"PartiePobocka");
					q.Parameters.Add("@PartieKod",System.Data.SqlDbType.Int,4,"PartieKod");
					q.Parameters.Add("@Mnozstvi",System.Data.SqlDbType.Decimal,8,"Mnozstvi");
					q.Parameters.Add("@Mnozstvi2",System.Data.SqlDbType.Decimal,8,"Mnozstvi2");
					dDoklad2.InsertCommand=q;

					q = new SqlCeCommand(String.Format("DELETE FROM {0}2 WHERE (Terminal=?)and(Kod=?)and(Radek=?)", UniDoklad.DruhDokladu2Tabulka(DruhDokladu)), MainForm.Hlavni.Db.Connection);
					p = q.Parameters.Add("@Terminal",System.Data.SqlDbType.SmallInt, 2, "Terminal");
					p.SourceVersion=DataRowVersion.Original;
					p = q.Parameters.Add("@Kod",System.Data.SqlDbType.Int, 4, "Kod");
					p.SourceVersion=DataRowVersion.Original;
					p = q.Parameters.Add("@Radek",System.Data.SqlDbType.SmallInt, 2, "Radek");
					p.SourceVersion=DataRowVersion.Original;
					dDoklad2.DeleteCommand=q;
				break;

				case Config.tdLikvidace:
				case Config.tdVydejka:
				// The same shape as the stocktake commands, but with no second quantity.
				q = new SqlCeCommand(String.Format("SELECT\ta.Terminal,a.Kod, a.Radek, a.ZboziDetPobocka, a.ZboziDetKod, a.OdkudPobocka, a.OdkudLokace, a.PartiePobocka, a.PartieKod, a.Mnozstvi, e.Nazev1, b.Velikost, c.Specifikace as Spec1, b.Spec2, b.Spec3, d.Zkratka as OdkudLokace2 FROM {0}2 a LEFT OUTER JOIN ZboziDet b on (b.Pobocka=a.ZboziDetPobocka)and(b.Kod=a.ZboziDetKod) LEFT OUTER JOIN SpecZbozi c on (c.Kod=b.Spec1) LEFT OUTER JOIN Lokace d on (d.Pobocka=a.OdkudPobocka)and(d.Kod=a.OdkudLokace) LEFT OUTER JOIN Zbozi e on (e.Pobocka=b.ZboziPobocka)and(e.Kod=b.ZboziKod) WHERE (a.Kod=?) ORDER BY a.Kod, a.Radek", UniDoklad.DruhDokladu2Tabulka(DruhDokladu)),MainForm.Hlavni.Db.Connection);
				q.Parameters.Add("@Kod",System.Data.SqlDbType.Int,0,"Kod");
				q.UpdatedRowSource=UpdateRowSource.Both;
				dDoklad2.SelectCommand=q;

				q = new SqlCeCommand(String.Format("UPDATE {0}2 SET ZboziDetPobocka=?, ZboziDetKod=?, OdkudPobocka=?, OdkudLokace=?, PartiePobocka=?, PartieKod=?, Mnozstvi=? WHERE (Kod=?)and(Radek=?)", UniDoklad.DruhDokladu2Tabulka(DruhDokladu)), MainForm.Hlavni.Db.Connection);
				q.Parameters.Add("@ZboziDetPobocka",System.Data.SqlDbType.SmallInt,2,"ZboziDetPobocka");
				q.Parameters.Add("@ZboziDetKod",System.Data.SqlDbType.Int,4,"ZboziDetKod");
				q.Parameters.Add("@OdkudPobocka",System.Data.SqlDbType.SmallInt,2,"OdkudPobocka");
				q.Parameters.Add("@OdkudLokace",System.Data.SqlDbType.SmallInt,2,"OdkudLokace");
				q.Parameters.Add("@PartiePobocka",System.Data.SqlDbType.SmallInt,2,"PartiePobocka");
				q.Parameters.Add("@PartieKod",System.Data.SqlDbType.Int,4,"PartieKod");
				q.Parameters.Add("@Mnozstvi",System.Data.SqlDbType.Decimal,8,"Mnozstvi");
				p = q.Parameters.Add("@oldKod",System.Data.SqlDbType.Int, 4, "Kod");
				p.SourceVersion=DataRowVersion.Original;
				p = q.Parameters.Add("@oldRadek",System.Data.SqlDbType.SmallInt, 2, "Radek");
				p.SourceVersion=DataRowVersion.Original;
				dDoklad2.UpdateCommand=q;

				q = new SqlCeCommand(String.Format("INSERT INTO {0}2 (Terminal, Kod, Radek, ZboziDetPobocka, ZboziDetKod, OdkudPobocka, OdkudLokace, PartiePobocka, PartieKod, Mnozstvi) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", UniDoklad.DruhDokladu2Tabulka(DruhDokladu)), MainForm.Hlavni.Db.Connection);
				q.Parameters.Add("@Terminal",System.Data.SqlDbType.SmallInt,2,"Terminal");
				q.Parameters.Add("@Kod",System.Data.SqlDbType.Int,4,"Kod");
				q.Parameters.Add("@Radek",System.Data.SqlDbType.SmallInt,2,"Radek");
				q.Parameters.Add("@ZboziDetPobocka",System.Data.SqlDbType.SmallInt,2,"ZboziDetPobocka");
				q.Parameters.Add("@ZboziDetKod",System.Data.SqlDbType.Int,4,"ZboziDetKod");
				q.Parameters.Add("@OdkudPobocka",System.Data.SqlDbType.SmallInt,2,"OdkudPobocka");
				q.Parameters.Add("@OdkudLokace",System.Data.SqlDbType.SmallInt,2,"OdkudLokace");
				q.Parameters.Add("@PartiePobocka",System.Data.SqlDbType.SmallInt,2,"PartiePobocka");
				q.Parameters.Add("@PartieKod",System.Data.SqlDbType.Int,4,"PartieKod");
				q.Parameters.Add("@Mnozstvi",System.Data.SqlDbType.Decimal,8,"Mnozstvi");
				dDoklad2.InsertCommand=q;

				q = new SqlCeCommand(String.Format("DELETE FROM {0}2 WHERE (Terminal=?)and(Kod=?)and(Radek=?)", UniDoklad.DruhDokladu2Tabulka(DruhDokladu)), MainForm.Hlavni.Db.Connection);
				p = q.Parameters.Add("@Terminal",System.Data.SqlDbType.SmallInt, 2, "Terminal");
				p.SourceVersion=DataRowVersion.Original;
				p = q.Parameters.Add("@Kod",System.Data.SqlDbType.Int, 4, "Kod");
				p.SourceVersion=DataRowVersion.Original;
				p = q.Parameters.Add("@Radek",System.Data.SqlDbType.SmallInt, 2, "Radek");
				p.SourceVersion=DataRowVersion.Original;
				dDoklad2.DeleteCommand=q;
				break;

			}
			// The grid columns must match the columns this select returns, so the style is rebuilt
			// together with the adapter.
			PripravSloupceGridu();
		}

		/// <summary>
		/// Writes the entry fields into the data table and pushes the change through the adapter.
		/// An existing line is updated when UpravovanyRadek is above zero; otherwise a new line is
		/// appended.
		/// </summary>
		private void ZapisAktualniRadek()
		{
			try
			{
				// With no goods selected nothing is written, but the outer finally still refreshes
				// the enabled state of the actions.
				if (AktZboziDetPobocka<0) return;

				switch (DruhDokladu)
				{
					case Config.tdProdej:
					case Config.tdObjednavka:
					case Config.tdNabidka:
						try
						{
							if (UpravovanyRadek>0)
							{
								// If the line is no longer in the table, nothing is written; the
								// inner finally still resets UpravovanyRadek.
								DataRow r=this.NajdiRadek(UpravovanyRadek);
								if (r!=null)
								{
									try
									{
										r["Typ"]=1;
										r["ZboziDetPobocka"]=AktZboziDetPobocka;
										r["ZboziDetKod"]=AktZboziDetKod;
										r["OdkudPobocka"]=AktPobocka;
										r["OdkudLokace"]=AktLokace;
										r["PartiePobocka"]=AktPartiePobocka;
										r["PartieKod"]=AktPartieKod;
										// Convert.ToDecimal throws on empty or non-numeric text;
										// the catch below reports the exception and the adapter is
										// not called.
										r["Mnozstvi"]=Convert.ToDecimal(this.eMnozstvi.Text);
										r["JednCena"]=Convert.ToDecimal(this.eCena.Text);
										// Total price is quantity times unit price, so 3 at 12.50
										// gives 37.50.
										r["CelkCena"]= Convert.ToDecimal(this.eMnozstvi.Text) * Convert.ToDecimal(this.eCena.Text);
										r["CenaObsahujeDph"]=Uni.Boolean2Char(Maloobchodni);
										r["Popis"]=this.lZbozi.Text;
										// These display columns are filled so the grid shows them
										// at once; the adapter commands do not map them, so they
										// never reach the database.
										r["Velikost"]=this.lVelikost.Text;
										r["Spec1"]=this.lSpec1.Text;
										r["Spec2"]=this.lSpec2.Text;
										r["Spec3"]=this.lSpec3.Text;
										r["OdkudLokace2"]=this.lLokace.Text;

										// Update sends only the rows with pending changes, and
										// AcceptChanges then marks every row unchanged so they are
										// not sent again.
										dDoklad2.Update(dsDoklad2.Tables[0]);
										dsDoklad2.AcceptChanges();
										grDoklad2.Invalidate();
									}
									catch (Exception v)
									{
										Uni.Nahlas(v.ToString());
									}
								}
							}
							else
							{
								DataRow r=dsDoklad2.Tables[0].NewRow();
								try
								{
						
									r["Terminal"]=MainForm.Hlavni.Db.Terminal;
									r["Kod"]=this.CisloDokladu;
									r["Radek"]=this.ZjistiVolnyRadek();
									r["Typ"]=1;
									r["ZboziDetPobocka"]=AktZboziDetPobocka;
									r["ZboziDetKod"]=AktZboziDetKod;
									r["OdkudPobocka"]=AktPobocka;
									r["OdkudLokace"]=AktLokace;
									r["PartiePobocka"]=AktPartiePobocka;
									r["PartieKod"]=AktPartieKod;
									r["Mnozstvi"]=Convert.ToDecimal(this.eMnozstvi.Text);
									r["JednCena"]=Convert.ToDecimal(this.eCena.Text);
									r["CelkCena"]= Convert.ToDecimal(this.eMnozstvi.Text) * Convert.ToDecimal(this.eCena.Text);
									r["CenaObsahujeDph"]=Uni.Boolean2Char(Maloobchodni);
									r["Popis"]=this.lZbozi.Text;
									r["Velikost"]=this.lVelikost.Text;
									r["Spec1"]=this.lSpec1.Text;
									r["Spec2"]=this.lSpec2.Text;
									r["Spec3"]=this.lSpec3.Text;
									r["OdkudLokace2"]=this.lLokace.Text;
									dsDoklad2.Tables[0].Rows.Add(r);
									// Raised right after the row joins the table, so the next new
									// line in this session takes the following number.
									PosledniRadek++;

									dDoklad2.Update(dsDoklad2.Tables[0]);
									dsDoklad2.AcceptChanges();
								}
								catch(Exception v)
								{
									Uni.Nahlas(v.ToString());                     
								}
							}
						}
						finally
						{ 
							// Runs on success and on error alike, so the next commit inserts a new
							// line unless a line is selected again.
							UpravovanyRadek=-1;
						}
						break;

					case Config.tdInventura:
					case Config.tdLikvidace:
					case Config.tdVydejka:
						try
						{
							if (UpravovanyRadek>0)
							{
								DataRow r=this.NajdiRadek(UpravovanyRadek);
								if (r!=null)
								{
									try
									{
										r["ZboziDetPobocka"]=AktZboziDetPobocka;
										r["ZboziDetKod"]=AktZboziDetKod;
										r["OdkudPobocka"]=AktPobocka;
										r["OdkudLokace"]=AktLokace;
										r["PartiePobocka"]=AktPartiePobocka;
										r["PartieKod"]=AktPartieKod;
										r["Mnozstvi"]=Convert.ToDecimal(this.eMnozstvi.Text);
										// The second quantity is reset to zero whenever a line of
										// a stocktake is saved.
										if (DruhDokladu==Config.tdInventura) r["Mnozstvi2"]=0M;
										// These types store the goods name in Nazev1, because
										// their select has no Popis column.
										r["Nazev1"]=this.lZbozi.Text;
										r["Velikost"]=this.lVelikost.Text;
										r["Spec1"]=this.lSpec1.Text;
										r["Spec2"]=this.lSpec2.Text;
										r["Spec3"]=this.lSpec3.Text;
										r["OdkudLokace2"]=this.lLokace.Text;
										dDoklad2.Update(dsDoklad2.Tables[0]);
										dsDoklad2.AcceptChanges();
										grDoklad2.Invalidate();
									}
									catch (Exception v)
									{
										Uni.Nahlas(v.ToString());
									}
								}
							}
							else
							{
								DataRow r=dsDoklad2.Tables[0].NewRow();
								try
								{
						
									r["Terminal"]=MainForm.Hlavni.Db.Terminal;
									r["Kod"]=this.CisloDokladu;
									r["Radek"]=this.ZjistiVolnyRadek();
									r["ZboziDetPobocka"]=AktZboziDetPobocka;
									r["ZboziDetKod"]=AktZboziDetKod;
									r["OdkudPobocka"]=AktPobocka;
									r["OdkudLokace"]=AktLokace;
									r["PartiePobocka"]=AktPartiePobocka;
									r["PartieKod"]=AktPartieKod;
									r["Mnozstvi"]=Convert.ToDecimal(this.eMnozstvi.Text);
									if (DruhDokladu==Config.tdInventura) r["Mnozstvi2"]=0M;
									r["Nazev1"]=this.lZbozi.Text;
									r["Velikost"]=this.lVelikost.Text;
									r["Spec1"]=this.lSpec1.Text;
									r["Spec2"]=this.lSpec2.Text;
									r["Spec3"]=this.lSpec3.Text;
									r["OdkudLokace2"]=this.lLokace.Text;

									dsDoklad2.Tables[0].Rows.Add(r);
									PosledniRadek++;

									dDoklad2.Update(dsDoklad2.Tables[0]);
									dsDoklad2.AcceptChanges();
								}
								catch(Exception v)
								{
									Uni.Nahlas(v.ToString());                     
								}
							}
						}
						finally
						{
							UpravovanyRadek=-1;
						}
						break;
				}
			}
			finally
			{
				// Refreshes the action states on every path, including the early return for no
				// goods.
				PovolAkce();
			}

		}

		/// <summary>
		/// Loads a stored line into the entry fields and the Akt* fields, then reloads the goods
		/// and location labels. UpravaMnozstvi is added to the stored quantity: HledejKod passes 1,
		/// so a repeated scan of goods with quantity 2 shows 3, while a grid selection passes 0.
		/// </summary>
		protected void NastavUdajePodleRadku(DataRow aRadek, decimal UpravaMnozstvi)
		{
			// Stocktakes, write-offs and issue slips have no price column, so the price field is
			// filled only for the other types.
			if (DruhDokladu!=Config.tdInventura & DruhDokladu!=Config.tdLikvidace & DruhDokladu!=Config.tdVydejka) this.eCena.Text=Convert.ToString((Decimal)aRadek["JednCena"]);
			this.eMnozstvi.Text=Convert.ToString((Decimal)aRadek["Mnozstvi"]+UpravaMnozstvi);
			// These unboxing casts need non-null values of exactly these types; a DBNull field
			// throws InvalidCastException.
			AktZboziDetPobocka=(short)aRadek["ZboziDetPobocka"];
			AktZboziDetKod=(int)aRadek["ZboziDetKod"];
			AktPobocka=(short)aRadek["OdkudPobocka"];
			AktLokace=(short)aRadek["OdkudLokace"];
			AktPartiePobocka=(short)aRadek["PartiePobocka"];
			AktPartieKod=(int)aRadek["PartieKod"];
			// Also updates AktStdCena, but the price field keeps the line's own price set above.
			DoplnUdajeOAktZbozi();
			DoplnUdajeOAktMiste();
			PovolAkce();
		}

		private void PovolAkce()
		{
			// Removing is offered only while a stored line is being edited.
			this.mOdstranitPolozku.Enabled=UpravovanyRadek>0;

			this.btnZmenaMista.Enabled=AktZboziDetPobocka>=0;
			this.btnZmenaDetailu.Enabled=AktZboziDetPobocka>=0;
		}

		private void PovolOvladaciPrvky()
		{
			// Stocktakes, write-offs and issue slips have no price, so the price field and the
			// total are hidden or disabled.
			bool SCenou = DruhDokladu!=Config.tdInventura & DruhDokladu!=Config.tdLikvidace & DruhDokladu!=Config.tdVydejka;

			this.eCena.Visible=SCenou;
			this.eCena.Enabled=SCenou;
			this.lCena.Visible=SCenou;
			this.mSoucet.Enabled=SCenou;
		}

		/// <summary>
		/// Builds the controls and attaches the scanner. A failure while setting up the scanner is
		/// only reported, so the form still opens and works from the keyboard.
		/// </summary>
		public DokladRadkyForm()
		{
			InitializeComponent();
			Maloobchodni = false;
			Uni.UpravPosunKomponent(this);
			try
			{
				if (Config.Instance.TypTerminalu==0)
				{
					scannerServicesDriver = new ScannerServicesDriver();
					// Turns off the driver's own scan indicator and result feedback.
					scannerServicesDriver.ScanIndicator = false;
					scannerServicesDriver.ScanResult = false;
					Scanner = new Scanner();
					Scanner.Driver = scannerServicesDriver;
					Scanner.ScanCompleteEvent += new ScanCompleteEventHandler(ScannerPsion_ScanCompleteEvent);
				}
			}
			catch (Exception v)
			{
				Uni.Nahlas(String.Format("Chyba: {0}", v.ToString()));
			}
		}

		/// <summary>
		/// Points the form at one document and loads its lines; it must run before the form is
		/// shown, because the adapter and the data set do not exist until then.
		/// </summary>
		public void Nastav(string aNadpisOkna, short aDruhDokladu, int aCisloDokladu)
		{
			NadpisOkna=aNadpisOkna;
			DruhDokladu=aDruhDokladu;
			CisloDokladu=aCisloDokladu;
			DruhDokladuTxt=UniDoklad.DruhDokladu2Nazev(DruhDokladu);
			SmiRovnouZavrit=false;
			// MAX is converted to smallint so QueryShort can read it as a short line number.
			PosledniRadek=MainForm.Hlavni.Db.QueryShort(String.Format("SELECT CONVERT(smallint,MAX(Radek)) FROM {0}2 WHERE (Terminal={1})and(Kod={2})", UniDoklad.DruhDokladu2Tabulka(DruhDokladu), MainForm.Hlavni.Db.Terminal, CisloDokladu));
			UpravovanyRadek=0;
			// Only document types that the configuration marks as distinguishing retail have a
			// Maloobchodni flag in their header.
			if (Config.Instance.DokladRozlisovatMaloobchodni(DruhDokladu))
			{
				string s=MainForm.Hlavni.Db.QueryString(String.Format("SELECT Maloobchodni FROM {0}1 WHERE (Terminal={1})and(Kod={2})", UniDoklad.DruhDokladu2Tabulka(DruhDokladu), MainForm.Hlavni.Db.Terminal, CisloDokladu));
				Maloobchodni=Uni.Char2Boolean(s);
			}
			else
				Maloobchodni=false;
			this.Text=Uni.RozliseniProdeje(String.Format("{0} ({1})", NadpisOkna, CisloDokladu), Maloobchodni);
			// Called with false, so whatever was still in the entry fields is discarded rather
			// than written into this document.
			UkonciZadavaniAktualnihoRadku(false);
			this.eKodZbozi.Text="";
			this.eKodZbozi.Focus();
			this.eKodZbozi.SelectAll();
			// The adapter and grid style are rebuilt for every document: their commands and columns
			// depend on its type, and the discount is read from its header.
			PripravDoklad2();
			// DruhDokladuMinuly records the type the adapter was built for.
			DruhDokladuMinuly=DruhDokladu;
			dsDoklad2.Clear();
			dDoklad2.SelectCommand.Parameters["@Kod"].Value=CisloDokladu;
			// The table is named Doklad2 so that it matches the MappingName of SloupceGridu and
			// the grid applies that column style.
			dDoklad2.Fill(dsDoklad2,"Doklad2");
			grDoklad2.DataSource=dsDoklad2.Tables[0];
			PovolOvladaciPrvky();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The scanner, its driver and the prepared commands are released with the form.
				if (Scanner!=null)
				{
					Scanner.ScanCompleteEvent -= new ScanCompleteEventHandler(ScannerPsion_ScanCompleteEvent);
					Scanner.Dispose();
					// The driver is released only when the scanner exists, since the constructor
					// creates both together.
					scannerServicesDriver.Dispose();
				}
				if (qUdajeOZbozi!=null) qUdajeOZbozi.Dispose();
				if (qUdajeOMiste!=null) qUdajeOMiste.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer

		private void InitializeComponent()
		{
			this.eKodZbozi = new System.Windows.Forms.TextBox();
			this.eMnozstvi = new System.Windows.Forms.TextBox();
			this.eCena = new System.Windows.Forms.TextBox();
			this.grDoklad2 = new System.Windows.Forms.DataGrid();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mUzavrit = new System.Windows.Forms.MenuItem();
			this.mPrerusit = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.mZrusit = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.mOdstranitPolozku = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.mZDetailu = new System.Windows.Forms.MenuItem();
			this.mZeZasoby = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.mSoucet = new System.Windows.Forms.MenuItem();
			this.mTisk = new System.Windows.Forms.MenuItem();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.lCena = new System.Windows.Forms.Label();
			this.lLokace = new System.Windows.Forms.Label();
			this.ePartie = new System.Windows.Forms.Label();
			this.lZbozi = new System.Windows.Forms.Label();
			this.lVelikost = new System.Windows.Forms.Label();
			this.lSpec1 = new System.Windows.Forms.Label();
			this.lSpec2 = new System.Windows.Forms.Label();
			this.lSpec3 = new System.Windows.Forms.Label();
			this.dataGridTextBoxColumn1 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridTextBoxColumn2 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.btnZmenaMista = new System.Windows.Forms.Button();
			this.btnZmenaDetailu = new System.Windows.Forms.Button();
			this.lPobocka = new System.Windows.Forms.Label();
			this.bZapsatRadek = new System.Windows.Forms.Button();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			// 
			// eKodZbozi
			// 
			this.eKodZbozi.BackColor = System.Drawing.Color.Yellow;
			this.eKodZbozi.Location = new System.Drawing.Point(72, 25);
			this.eKodZbozi.Size = new System.Drawing.Size(160, 20);
			this.eKodZbozi.Text = "";
			this.eKodZbozi.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.eKodZbozi_KeyPress);
			// 
			// eMnozstvi
			// 
			this.eMnozstvi.Location = new System.Drawing.Point(72, 80);
			this.eMnozstvi.Size = new System.Drawing.Size(56, 20);
			this.eMnozstvi.Text = "99";
			this.eMnozstvi.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.eMnozstvi_KeyPress);
			// 
			// eCena
			// 
			this.eCena.Location = new System.Drawing.Point(72, 102);
			this.eCena.Size = new System.Drawing.Size(56, 20);
			this.eCena.Text = "99";
			this.eCena.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.eCena_KeyPress);
			// 
			// grDoklad2
			// 
			this.grDoklad2.AllowSorting = false;
			this.grDoklad2.Location = new System.Drawing.Point(0, 128);
			this.grDoklad2.Size = new System.Drawing.Size(234, 147);
			this.grDoklad2.Text = "dataGrid1";
			this.grDoklad2.Click += new System.EventHandler(this.grDoklad2_Click);
			this.grDoklad2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.grDoklad2_KeyPress);
			this.grDoklad2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.grDoklad2_MouseUp);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			this.mainMenu1.MenuItems.Add(this.menuItem3);
			this.mainMenu1.MenuItems.Add(this.menuItem4);
			// 
			// menuItem1
			// 
			this.menuItem1.MenuItems.Add(this.mUzavrit);
			this.menuItem1.MenuItems.Add(this.mPrerusit);
			this.menuItem1.MenuItems.Add(this.menuItem6);
			this.menuItem1.MenuItems.Add(this.mTisk);
			this.menuItem1.MenuItems.Add(this.menuItem5);
			this.menuItem1.MenuItems.Add(this.mZrusit);
			this.menuItem1.Text = "Doklad";
			// 
			// mUzavrit
			// 
			this.mUzavrit.Text = "Uzavřít doklad";
			this.mUzavrit.Click += new System.EventHandler(this.mUzavrit_Click);
			// 
			// mPrerusit
			// 
			this.mPrerusit.Text = "Přerušit doklad";
			this.mPrerusit.Click += new System.EventHandler(this.mPrerusit_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Text = "-";
			// 
			// mZrusit
			// 
			this.mZrusit.Text = "Zrušit doklad";
			this.mZrusit.Click += new System.EventHandler(this.mZrusit_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.MenuItems.Add(this.mOdstranitPolozku);
			this.menuItem2.Text = "Položka";
			// 
			// mOdstranitPolozku
			// 
			this.mOdstranitPolozku.Text = "Odstranit položku";
			this.mOdstranitPolozku.Click += new System.EventHandler(this.mOdstranitPolozku_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.MenuItems.Add(this.mZDetailu);
			this.menuItem3.MenuItems.Add(this.mZeZasoby);
			this.menuItem3.Text = "Výběr";
			// 
			// mZDetailu
			// 
			this.mZDetailu.Text = "Z detailů zboží";
			this.mZDetailu.Click += new System.EventHandler(this.mZDetailu_Click);
			// 
			// mZeZasoby
			// 
			this.mZeZasoby.Checked = true;
			this.mZeZasoby.Text = "Ze zásoby";
			this.mZeZasoby.Click += new System.EventHandler(this.mZeZasoby_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.MenuItems.Add(this.mSoucet);
			this.menuItem4.Text = "Info";
			// 
			// mSoucet
			// 
			this.mSoucet.Text = "Součet";
			this.mSoucet.Click += new System.EventHandler(this.mSoucet_Click);
			// 
			// mTisk
			// 
			this.mTisk.Text = "Tisk";
			this.mTisk.Click += new System.EventHandler(this.mTisk_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(4, 26);
			this.label1.Size = new System.Drawing.Size(32, 16);
			this.label1.Text = "Kód:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(4, 81);
			this.label2.Size = new System.Drawing.Size(56, 16);
			this.label2.Text = "Množství:";
			// 
			// lCena
			// 
			this.lCena.Location = new System.Drawing.Point(4, 103);
			this.lCena.Size = new System.Drawing.Size(56, 16);
			this.lCena.Text = "Cena:";
			// 
			// lLokace
			// 
			this.lLokace.Location = new System.Drawing.Point(136, 81);
			this.lLokace.Size = new System.Drawing.Size(44, 16);
			this.lLokace.Text = "-";
			// 
			// ePartie
			// 
			this.ePartie.Location = new System.Drawing.Point(136, 103);
			this.ePartie.Size = new System.Drawing.Size(64, 16);
			this.ePartie.Text = "-";
			// 
			// lZbozi
			// 
			this.lZbozi.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lZbozi.Location = new System.Drawing.Point(4, 46);
			this.lZbozi.Size = new System.Drawing.Size(204, 16);
			this.lZbozi.Text = "-";
			// 
			// lVelikost
			// 
			this.lVelikost.Location = new System.Drawing.Point(4, 62);
			this.lVelikost.Size = new System.Drawing.Size(56, 16);
			this.lVelikost.Text = "-";
			// 
			// lSpec1
			// 
			this.lSpec1.Location = new System.Drawing.Point(60, 62);
			this.lSpec1.Size = new System.Drawing.Size(56, 16);
			this.lSpec1.Text = "-";
			// 
			// lSpec2
			// 
			this.lSpec2.Location = new System.Drawing.Point(116, 62);
			this.lSpec2.Size = new System.Drawing.Size(56, 16);
			this.lSpec2.Text = "-";
			// 
			// lSpec3
			// 
			this.lSpec3.Location = new System.Drawing.Point(172, 62);
			this.lSpec3.Size = new System.Drawing.Size(56, 16);
			this.lSpec3.Text = "-";
			// 
			// dataGridTextBoxColumn1
			// 
			this.dataGridTextBoxColumn1.NullText = "(null)";
			// 
			// dataGridTextBoxColumn2
			// 
			this.dataGridTextBoxColumn2.NullText = "(null)";
			// 
			// btnZmenaMista
			// 
			this.btnZmenaMista.Location = new System.Drawing.Point(216, 81);
			this.btnZmenaMista.Size = new System.Drawing.Size(16, 16);
			this.btnZmenaMista.Text = "!";
			this.btnZmenaMista.Click += new System.EventHandler(this.btnZmenaMista_Click);
			// 
			// btnZmenaDetailu
			// 
			this.btnZmenaDetailu.Location = new System.Drawing.Point(216, 46);
			this.btnZmenaDetailu.Size = new System.Drawing.Size(16, 16);
			this.btnZmenaDetailu.Text = "!";
			this.btnZmenaDetailu.Click += new System.EventHandler(this.btnZmenaDetailu_Click);
			// 
			// lPobocka
			// 
			this.lPobocka.Location = new System.Drawing.Point(184, 81);
			this.lPobocka.Size = new System.Drawing.Size(22, 16);
			this.lPobocka.Text = "-";
			// 
			// bZapsatRadek
			// 
			this.bZapsatRadek.Location = new System.Drawing.Point(206, 104);
			this.bZapsatRadek.Size = new System.Drawing.Size(26, 16);
			this.bZapsatRadek.Text = "OK";
			this.bZapsatRadek.Click += new System.EventHandler(this.bZapsatRadek_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Text = "-";
			// 
			// DokladRadkyForm
			// 
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ClientSize = new System.Drawing.Size(234, 325);
			this.Controls.Add(this.bZapsatRadek);
			this.Controls.Add(this.lPobocka);
			this.Controls.Add(this.btnZmenaDetailu);
			this.Controls.Add(this.btnZmenaMista);
			this.Controls.Add(this.eKodZbozi);
			this.Controls.Add(this.eMnozstvi);
			this.Controls.Add(this.eCena);
			this.Controls.Add(this.grDoklad2);
			this.Controls.Add(this.lSpec3);
			this.Controls.Add(this.lSpec2);
			this.Controls.Add(this.lSpec1);
			this.Controls.Add(this.lVelikost);
			this.Controls.Add(this.lZbozi);
			this.Controls.Add(this.ePartie);
			this.Controls.Add(this.lLokace);
			this.Controls.Add(this.lCena);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Text = "Řádky dokladu";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.DokladRadkyForm_Closing);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.DokladRadkyForm_KeyPress);
			this.Load += new System.EventHandler(this.DokladRadkyForm_Load);
			this.Closed += new System.EventHandler(this.DokladRadkyForm_Closed);
		}

		#endregion

		protected short ZjistiVolnyRadek()
		{
			return (short)(PosledniRadek+1);
		}

		/// <summary>
		/// Ends entry of the current line: writes it when aZapsatRozepsany is true, then clears
		/// every field and resets the Akt* fields. Afterwards no goods are selected, the location
		/// is the default one and the next commit would insert a new line.
		/// </summary>
		private void UkonciZadavaniAktualnihoRadku(bool aZapsatRozepsany)
		{
			if (aZapsatRozepsany) ZapisAktualniRadek();
			this.eMnozstvi.Text="";
			this.eCena.Text="";
			this.lPobocka.Text="";
			this.lLokace.Text="";
			this.ePartie.Text="";
			this.lZbozi.Text="";
			this.lVelikost.Text="";
			this.lSpec1.Text="";
			this.lSpec2.Text="";
			this.lSpec3.Text="";
			AktZboziDetPobocka=-1;
			AktZboziDetKod=-1;
			// Batch values start at 1 and location values at the Db defaults until a lookup or a
			// dialog replaces them.
			AktPartiePobocka=1;
			AktPartieKod=1;
			AktPobocka=MainForm.Hlavni.Db.StdPobocka;
			AktLokace=MainForm.Hlavni.Db.StdLokace;
			this.eKodZbozi.Focus();
			this.eKodZbozi.SelectAll();
			UpravovanyRadek=-1;
			PovolAkce();
		}

		/// <summary>
		/// Fills the Akt* fields for the code in eKodZbozi and returns whether goods were chosen. A
		/// code made only of ASCII digits is looked up directly; any other code, including an empty
		/// one, opens the goods dialog with the text as its filter.
		/// </summary>
		private bool VyhledejZbozi()
		{
			StornovanyVyberZbozi=false;
			string Kod=this.eKodZbozi.Text.Trim();
			if (Kod!="")
			{
				bool JenCislice=true;
				// Example: 12345 counts as digits only, while 12A45 or 12-45 go to the dialog.
				for (int i=0; i<Kod.Length; i++)
				{
					if (!(Kod[i]>='0' & Kod[i]<='9'))
					{
						JenCislice=false;
						break;
					}
				}
				if (JenCislice)
				{
					// On success the lookup writes detail, batch and location through the ref
					// arguments.
					bool Nalezeno=MainForm.Hlavni.Db.NajdiZboziDetPodleKodu(Kod, ref AktZboziDetPobocka, ref AktZboziDetKod, ref AktPartiePobocka, ref AktPartieKod, ref AktPobocka, ref AktLokace);
					if (Nalezeno & Config.Instance.AutomatickyDoplnovatLokaciPodleZasoby)
					{
						short Lokace, PartiePobocka;
						int PartieKod;
						// When the configuration asks for it, the stock is searched for the
						// detail. With one occurrence its location and batch are taken; with two
						// the stock dialog lets the user choose; any other count keeps what the
						// lookup gave.
						int PocetVyskytu=MainForm.Hlavni.Db.PocetVyskytuDetailuVZasobe(AktZboziDetPobocka, AktZboziDetKod, AktPobocka, out Lokace, out PartiePobocka, out PartieKod);
						if (PocetVyskytu==1)
						{
							AktLokace=Lokace;
							AktPartiePobocka=PartiePobocka;
							AktPartieKod=PartieKod;
						}
						if (PocetVyskytu==2)
						{
							short ZboziPobocka;
							int ZboziKod;
							// The stock dialog is opened for the parent goods of the detail, so it
							// can list all its stock entries.
							if (MainForm.Hlavni.Db.NajdiZboziKDetailu(AktZboziDetPobocka, AktZboziDetKod, out ZboziPobocka, out ZboziKod))
							{
								Zasoba.Form.Nastav(ZboziPobocka, ZboziKod, Maloobchodni);
								if (Zasoba.Form.ShowDialog()==DialogResult.OK)
								{
									AktZboziDetPobocka=Zasoba.Form.vyb_ZboziDetPobocka;
									AktZboziDetKod=Zasoba.Form.vyb_ZboziDetKod;
									AktPartiePobocka=Zasoba.Form.vyb_PartiePobocka;
									AktPartieKod=Zasoba.Form.vyb_PartieKod;
									AktPobocka=Zasoba.Form.vyb_KdePobocka;
									AktLokace=Zasoba.Form.vyb_KdeLokace;
									Nalezeno=true;
								}
								else
									Nalezeno=false;
							}
							else
								Nalezeno=false;
						}
					}
					// A digit code always returns here and never falls through to the goods
					// dialog.
					return Nalezeno;
				}
			}

			Zbozi.Form.Nastav(Kod, Maloobchodni);
			if (Zbozi.Form.ShowDialog()==DialogResult.OK)
			{
				// The detail dialog returns only the detail, so batch and location keep their
				// current values, usually the defaults. The stock dialog returns all six values.
				if (this.mZDetailu.Checked)
				{
					ZboziDet.Form.Nastav(Zbozi.Form.vyb_ZboziPobocka, Zbozi.Form.vyb_ZboziKod, Maloobchodni);
					if (ZboziDet.Form.ShowDialog()==DialogResult.OK)
					{
						AktZboziDetPobocka=ZboziDet.Form.vyb_Pobocka;
						AktZboziDetKod=ZboziDet.Form.vyb_Kod;
						return true;
					}
					StornovanyVyberZbozi=true;
				}
				else
				{
					Zasoba.Form.Nastav(Zbozi.Form.vyb_ZboziPobocka, Zbozi.Form.vyb_ZboziKod, Maloobchodni);
					if (Zasoba.Form.ShowDialog()==DialogResult.OK)
					{
						AktZboziDetPobocka=Zasoba.Form.vyb_ZboziDetPobocka;
						AktZboziDetKod=Zasoba.Form.vyb_ZboziDetKod;
						AktPartiePobocka=Zasoba.Form.vyb_PartiePobocka;
						AktPartieKod=Zasoba.Form.vyb_PartieKod;
						AktPobocka=Zasoba.Form.vyb_KdePobocka;
						AktLokace=Zasoba.Form.vyb_KdeLokace;
						return true;
					}
					StornovanyVyberZbozi=true;
				}
			}
			else
				StornovanyVyberZbozi=true;

			// Every failed path ends here with no goods selected.
			AktZboziDetPobocka=-1;
			return false;
		}

		/// <summary>
		/// Reads the goods name, size, specifications and both prices for the current detail into
		/// the labels and AktStdCena. It returns false when the detail row does not exist.
		/// </summary>
		private bool DoplnUdajeOAktZbozi()
		{
			if (qUdajeOZbozi==null)
			{
				qUdajeOZbozi=new SqlCeCommand("SELECT b.Nazev1, a.Velikost, c.Specifikace, a.Spec2, a.Spec3, a.CenaProd, a.CenaMaloProd FROM ZboziDet a LEFT OUTER JOIN Zbozi b on (b.Pobocka=a.ZboziPobocka)and(b.Kod=a.ZboziKod) LEFT OUTER JOIN SpecZbozi c on (c.Kod=a.Spec1) WHERE (a.Pobocka=?)and(a.Kod=?)", MainForm.Hlavni.Db.Connection);
				qUdajeOZbozi.Parameters.Add("@Pobocka",System.Data.SqlDbType.SmallInt,2,"Pobocka");
				qUdajeOZbozi.Parameters.Add("@Kod",System.Data.SqlDbType.Int,4,"Kod");
				qUdajeOZbozi.Prepare();
			}
			qUdajeOZbozi.Parameters[0].Value=AktZboziDetPobocka;
			qUdajeOZbozi.Parameters[1].Value=AktZboziDetKod;
			SqlCeDataReader rd=qUdajeOZbozi.ExecuteReader();
			try
			{
				if (rd.Read())
				{
					this.lZbozi.Text=Uni.ReaderGetString(rd,0);
					this.lVelikost.Text=Uni.ReaderGetString(rd,1);
					this.lSpec1.Text=Uni.ReaderGetString(rd,2);
					this.lSpec2.Text=Uni.ReaderGetString(rd,3);
					this.lSpec3.Text=Uni.ReaderGetString(rd,4);
					// Column 6 is the retail price and column 5 the normal one.
					if (Maloobchodni)
						AktStdCena=Uni.ReaderGetDecimal(rd,6);
					else
						AktStdCena=Uni.ReaderGetDecimal(rd,5);
					return true;
				}
				return false;
			}
			finally
			{
				rd.Close();
			}
		}

		/// <summary>
		/// Shows the branch and location abbreviations for AktPobocka and AktLokace. When no row
		/// matches it returns false and leaves the labels as they were; no caller checks the
		/// result.
		/// </summary>
		private bool DoplnUdajeOAktMiste()
		{
			if (qUdajeOMiste==null)
			{
				qUdajeOMiste=new SqlCeCommand("SELECT a.Zkratka,b.Zkratka FROM Lokace a LEFT OUTER JOIN Pobocky b on (b.Kod=a.Pobocka) WHERE (a.Pobocka=?)and(a.Kod=?)", MainForm.Hlavni.Db.Connection);
				qUdajeOMiste.Parameters.Add("@Pobocka",System.Data.SqlDbType.SmallInt,2,"Pobocka");
				qUdajeOMiste.Parameters.Add("@Kod",System.Data.SqlDbType.SmallInt,2,"Kod");
				qUdajeOMiste.Prepare();
			}
			qUdajeOMiste.Parameters[0].Value=AktPobocka;
			qUdajeOMiste.Parameters[1].Value=AktLokace;
			SqlCeDataReader rd=qUdajeOMiste.ExecuteReader();
			try
			{
				if (rd.Read())
				{
					// Column 1 is the branch abbreviation and column 0 the location abbreviation,
					// in the order of the select.
					this.lPobocka.Text=Uni.ReaderGetString(rd,1);
					this.lLokace.Text=Uni.ReaderGetString(rd,0);
					return true;
				}
				return false;
			}
			finally
			{
				rd.Close();
			}
		}

		/// <summary>
		/// Space clears the code and, when TypTerminalu is 0, pulses the first LED red. A dot
		/// replaces the code with a fixed prefix. Enter looks up the code. Every key then goes
		/// through KbdHandler.
		/// </summary>
		private void eKodZbozi_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar==' ')
			{
				this.eKodZbozi.Text="";
				e.Handled=true;
				if (Config.Instance.TypTerminalu==0)
				{
					string[] Diody=LED.EnumerateLEDs();
					if (Diody.Length>0)
					{
						LED Dioda=LED.GetLEDInstance(Diody[0]);
						Dioda.Pulse("red", 500, false, false);
					}
				}
			}
			else if (e.KeyChar=='.')
			{
				this.eKodZbozi.Text="859";
				// A start far past the text puts the caret after the prefix, so typing continues
				// behind it.
				this.eKodZbozi.SelectionStart=255;
				e.Handled=true;
			}
			else if (e.KeyChar=='\r')
			{
				e.Handled=true;
				// Enter drops the line in progress without writing it, unlike a scan, which
				// commits it first.
				UkonciZadavaniAktualnihoRadku(false);
				if (this.eKodZbozi.Text.Trim()!="" && !HledejKod())
				{
					this.eKodZbozi.Text="";
					this.eKodZbozi.Focus();
				}
			}
			KbdHandler(e);
		}

		/// <summary>
		/// Returns the number of the first loaded line whose detail, batch and location all equal
		/// the Akt* values, or -1. Any exception, such as a DBNull cast, also gives -1, so the
		/// goods are then treated as a new line.
		/// </summary>
		private short NajdiZboziMeziZadanymi()
		{
			try
			{
				for (int i=0; i<dsDoklad2.Tables[0].Rows.Count; i++)
				{
					DataRow r=dsDoklad2.Tables[0].Rows[i];
					if ((short)r["ZboziDetPobocka"]==AktZboziDetPobocka & (int)r["ZboziDetKod"]==AktZboziDetKod & (short)r["PartiePobocka"]==AktPartiePobocka & (int)r["PartieKod"]==AktPartieKod & (short)r["OdkudPobocka"]==AktPobocka & (short)r["OdkudLokace"]==AktLokace)
						return (short)r["Radek"];
				}
				return -1;
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// Runs a lookup and prepares entry. Goods already in the document open that line for
		/// editing with one added to its quantity; other goods start a new line with quantity 1 and
		/// the default price.
		/// </summary>
		private bool HledejKod()
		{
			bool Nalezeno=VyhledejZbozi();
			// Goods whose detail row cannot be read count as not found, even when the lookup
			// succeeded.
			if (Nalezeno) Nalezeno=DoplnUdajeOAktZbozi();
			if (Nalezeno)
			{
				DoplnUdajeOAktMiste();
				short Radek=NajdiZboziMeziZadanymi();
				if (Radek<0)
				{
					this.eMnozstvi.Text="1";
					this.eCena.Text=Convert.ToString(AktStdCena);
					this.eMnozstvi.Focus();
					this.eMnozstvi.SelectAll();
				}
				else
				{
					// UpravovanyRadek is set after NastavUdajePodleRadku, so PovolAkce inside that
					// call still sees the previous value; the next PovolAkce call picks up the new
					// one.
					NastavUdajePodleRadku(NajdiRadek(Radek), 1);
					UpravovanyRadek=Radek;
					this.eMnozstvi.Focus();
					this.eMnozstvi.SelectAll();
				}
				return true;
			}
			// A cancelled dialog stays silent; only a real miss is reported.
			if (!StornovanyVyberZbozi) Uni.Nahlas("Zadaný kód nebyl nalezen v databázi!");
			AktZboziDetPobocka=-1;
			this.eKodZbozi.Focus();
			this.eKodZbozi.SelectAll();
			return false;
		}

		/// <summary>
		/// A scan commits the line being entered before the new code replaces it. While the form is
		/// hidden, the scanned code is only shown in a message.
		/// </summary>
		private void ScannerPsion_ScanCompleteEvent(object sender, ScanCompleteEventArgs e)
		{
			if (this.Visible)
			{
				UkonciZadavaniAktualnihoRadku(true);
				this.eKodZbozi.Text=e.Text;
				HledejKod();
				return;
			}
			Uni.Nahlas("Sejmutý kód: "+e.Text);
		}

		private void eMnozstvi_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar=='\r')
			{
				e.Handled=true;
				// For priceless types the price field is disabled, so Enter on the quantity
				// commits at once.
				if (this.eCena.Enabled)
				{
					this.eCena.Focus();
					this.eCena.SelectAll();
				}
				else
					UkonciZadavaniAktualnihoRadku(true);
			}
			KbdHandler(e);
			PovolAkce();
		}

		private void eCena_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar=='\r')
			{
				e.Handled=true;
				UkonciZadavaniAktualnihoRadku(true);
			}
			KbdHandler(e);
			PovolAkce();
		}

		/// <summary>
		/// After confirmation the entry is discarded, the whole document is deleted through Db, and
		/// SmiRovnouZavrit lets the form close without the interrupt question.
		/// </summary>
		private void mZrusit_Click(object sender, System.EventArgs e)
		{
			if (Uni.Ptejse("Opravdu chcete doklad zrušit?")!=DialogResult.Yes) return;
			UkonciZadavaniAktualnihoRadku(false);
			MainForm.Hlavni.Db.ZrusCelyDoklad(DruhDokladu, MainForm.Hlavni.Db.Terminal, CisloDokladu);
			SmiRovnouZavrit=true;
			this.Close();
		}

		/// <summary>
		/// A click on a column header sorts the default view by that column, and a second click on
		/// the same column sorts it descending. Example: Mnozstvi, then Mnozstvi DESC, then
		/// Mnozstvi again, because the descending string no longer equals the bare name.
		/// </summary>
		private void grDoklad2_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DataGrid.HitTestInfo hti=grDoklad2.HitTest(e.X, e.Y);
			if (hti.Type==DataGrid.HitTestType.ColumnHeader)
			{
				DataTable tab=(DataTable)grDoklad2.DataSource;
				DataView view=tab.DefaultView;
				// hti.Column indexes the column styles, which are in the same order as the grid
				// shows them.
				string Sloupec=SloupceGridu.GridColumnStyles[hti.Column].MappingName;
				if (view.Sort==Sloupec)
					view.Sort=Sloupec+" DESC";
				else
					view.Sort=Sloupec;
				grDoklad2.Invalidate();
			}
		}

		private void DokladRadkyForm_Load(object sender, System.EventArgs e)
		{
			// Maximised only on terminal types 0 and 2.
			if (Config.Instance.TypTerminalu==0 || Config.Instance.TypTerminalu==2)
				this.WindowState=FormWindowState.Maximized;
			SmiRovnouZavrit=false;
			// Builds a style only if Nastav has not already built one.
			if (SloupceGridu==null) PripravSloupceGridu();
		}

		/// <summary>
		/// Column widths are in pixels. Priced types show the unit price and Popis; the other types
		/// show Nazev1 instead, matching what their select returns.
		/// </summary>
		private void PripravSloupceGridu()
		{
			SloupceGridu=new DataGridTableStyle();
			SloupceGridu.MappingName="Doklad2";
			SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Radek", "Ř.", 16));
			SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Mnozstvi", "Množ.", 24));
			if (DruhDokladu!=Config.tdInventura & DruhDokladu!=Config.tdLikvidace & DruhDokladu!=Config.tdVydejka)
			{
				SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("JednCena", "Cena", 35));
				SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Popis", "Popis", 120));
			}
			else
				SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Nazev1", "Název zboží", 120));
			SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Velikost", "Velik.", 50));
			SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Spec1", "Sp.1", 24));
			SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Spec2", "Sp.2", 24));
			SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Spec3", "Sp.3", 24));
			SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("OdkudLokace2", "Lok.", 30));
			// Styles are cleared first, because a second style with the same MappingName cannot be
			// added.
			grDoklad2.TableStyles.Clear();
			grDoklad2.TableStyles.Add(SloupceGridu);
		}

		/// <summary>
		/// Returns the first row whose Radek equals aRadek, or null. The filter is built as text,
		/// e.g. Radek = 4.
		/// </summary>
		protected DataRow NajdiRadek(short aRadek)
		{
			DataTable tab=dsDoklad2.Tables[0];
			DataRow[] Radky=tab.Select(String.Format("Radek = {0}", aRadek));
			if (Radky.Length>0) return Radky[0];
			return null;
		}

		/// <summary>
		/// Commits the line being entered, then loads the row under the grid cursor for editing.
		/// The index is resolved through DefaultView, so it still points at the right row after the
		/// user sorts by a header.
		/// </summary>
		protected void NastavAktualniRadekPodleGridu()
		{
			if (grDoklad2.CurrentRowIndex>=0 & dsDoklad2.Tables[0].Rows.Count>0)
			{
				UkonciZadavaniAktualnihoRadku(true);
				this.eKodZbozi.Text="";
				DataRow r=dsDoklad2.Tables[0].DefaultView[grDoklad2.CurrentRowIndex].Row;
				UpravovanyRadek=(short)r["Radek"];
				NastavUdajePodleRadku(r, 0);
				this.eMnozstvi.Focus();
				this.eMnozstvi.SelectAll();
			}
		}

		/// <summary>
		/// KeyChar 19 opens the document summary. KeyChar 1 and '&lt;' commit the current line and
		/// return focus to the code field. Both checks run for every key passed in, including keys
		/// already handled.
		/// </summary>
		private void KbdHandler(System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar==19)
			{
				e.Handled=true;
				mSoucet_Click(null, null);
			}
			if (e.KeyChar==1 | e.KeyChar=='<')
			{
				e.Handled=true;
				UkonciZadavaniAktualnihoRadku(true);
				this.eKodZbozi.Focus();
				this.eKodZbozi.SelectAll();
			}
		}

		private void grDoklad2_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar=='\r')
			{
				e.Handled=true;
				NastavAktualniRadekPodleGridu();
			}
			KbdHandler(e);
			PovolAkce();
		}

		private void grDoklad2_Click(object sender, System.EventArgs e)
		{
			NastavAktualniRadekPodleGridu();
		}

		private void mOdstranitPolozku_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (UpravovanyRadek>0)
				{
					DataRow r=NajdiRadek(UpravovanyRadek);
					if (r!=null) dsDoklad2.Tables[0].Rows.Remove(r);
					dDoklad2.Update(dsDoklad2.Tables[0]);
					dsDoklad2.AcceptChanges();
					SqlCeCommand q=new SqlCeCommand(String.Format("DELETE FROM {0}2 WHERE (Terminal={1})and(Kod={2})and(Radek={3})", UniDoklad.DruhDokladu2Tabulka(DruhDokladu), MainForm.Hlavni.Db.Terminal, CisloDokladu, UpravovanyRadek), MainForm.Hlavni.Db.Connection);
					q.ExecuteNonQuery();
					PovolAkce();
				}
				// Runs whether or not a line was selected, and discards the entry without writing
				// it.
				UkonciZadavaniAktualnihoRadku(false);
			}
			catch (Exception v)
			{
				Uni.Nahlas(v.ToString());
			}
		}

		/// <summary>
		/// Closing runs the commit and the confirmation question.
		/// </summary>
		private void mPrerusit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// The pending line is written before the question, so it stays saved even if the user
		/// cancels the close.
		/// </summary>
		private void DokladRadkyForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!SmiRovnouZavrit)
			{
				UkonciZadavaniAktualnihoRadku(true);
				if (Uni.Ptejse("Opravdu chcete doklad přerušit?")!=DialogResult.Yes) e.Cancel=true;
			}
		}

		private void mUzavrit_Click(object sender, System.EventArgs e)
		{
			if (Uni.Ptejse("Chcete doklad uzavřít?")==DialogResult.Yes)
			{
				UkonciZadavaniAktualnihoRadku(true);
				// The document's state is set to 2 through Db after its last line is written.
				MainForm.Hlavni.Db.NastavStavDokladu(DruhDokladu, MainForm.Hlavni.Db.Terminal, CisloDokladu, 2);
				SmiRovnouZavrit=true;
				this.Close();
			}
		}

		private void mZDetailu_Click(object sender, System.EventArgs e)
		{
			NastavVyberZeZasoby(false);
		}

		private void mZeZasoby_Click(object sender, System.EventArgs e)
		{
			NastavVyberZeZasoby(true);
		}

		private void NastavVyberZeZasoby(bool aZeZasoby)
		{
			ZeZasoby=aZeZasoby;
			this.mZDetailu.Checked=!ZeZasoby;
			this.mZeZasoby.Checked=ZeZasoby;
		}

		/// <summary>
		/// Commits first so the summary also counts the line being entered.
		/// </summary>
		private void mSoucet_Click(object sender, System.EventArgs e)
		{
			UkonciZadavaniAktualnihoRadku(true);
			SouhrnDokladuForm.Instance.Nastav(DruhDokladu, CisloDokladu);
			SouhrnDokladuForm.Instance.ShowDialog();
		}

		private void DokladRadkyForm_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			KbdHandler(e);
		}

		/// <summary>
		/// Closing has normally committed and cleared already, so this call finds no goods selected
		/// and writes nothing.
		/// </summary>
		private void DokladRadkyForm_Closed(object sender, System.EventArgs e)
		{
			UkonciZadavaniAktualnihoRadku(true);
		}

		/// <summary>
		/// Replaces only the location and branch of the current line; focus moves to the price if
		/// it is shown, otherwise to the quantity.
		/// </summary>
		private void btnZmenaMista_Click(object sender, System.EventArgs e)
		{
			LokaceForm.Form.Nastav(AktPobocka, AktLokace);
			if (LokaceForm.Form.ShowDialog()==DialogResult.OK)
			{
				AktPobocka=LokaceForm.Form.vyb_Pobocka;
				AktLokace=LokaceForm.Form.vyb_Lokace;
				DoplnUdajeOAktMiste();
				if (this.eCena.Visible)
				{
					this.eCena.Focus();
					this.eCena.SelectAll();
				}
				else if (this.eMnozstvi.Visible)
				{
					this.eMnozstvi.Focus();
					this.eMnozstvi.SelectAll();
				}
			}
		}

		/// <summary>
		/// Finds the parent goods of the current detail and lets the user choose another detail of
		/// it. Batch and location are kept, and the name, specifications and default price are
		/// reloaded.
		/// </summary>
		private void btnZmenaDetailu_Click(object sender, System.EventArgs e)
		{
			short ZboziPobocka=0;
			int ZboziKod=0;
			MainForm.Hlavni.Db.NajdiZboziKDetailu(AktZboziDetPobocka, AktZboziDetKod, out ZboziPobocka, out ZboziKod);
			ZboziDet.Form.Nastav(ZboziPobocka, ZboziKod, Maloobchodni);
			if (ZboziDet.Form.ShowDialog()==DialogResult.OK)
			{
				AktZboziDetPobocka=ZboziDet.Form.vyb_Pobocka;
				AktZboziDetKod=ZboziDet.Form.vyb_Kod;
				DoplnUdajeOAktZbozi();
				this.eMnozstvi.Focus();
				this.eMnozstvi.SelectAll();
			}
		}

		private void bZapsatRadek_Click(object sender, System.EventArgs e)
		{
			UkonciZadavaniAktualnihoRadku(true);
		}

		/// <summary>
		/// Commits the current line, reloads the lines and builds receipt text with per-rate VAT
		/// totals, discounts and, for retail, rounding. The text goes out to a serial printer; any
		/// exception is reported in a single message.
		/// </summary>
		private void mTisk_Click(object sender, System.EventArgs e)
		{
			try
			{
				UkonciZadavaniAktualnihoRadku(true);

				string CisloUctenky;
				if (Maloobchodni)
				{
					string sql=String.Format("SELECT CisloDokladu FROM {0}1 WHERE (Terminal={1})and(Kod={2})", UniDoklad.DruhDokladu2Tabulka(DruhDokladu), MainForm.Hlavni.Db.Terminal, CisloDokladu);
					CisloUctenky=MainForm.Hlavni.Db.QueryString(sql);
					// A retail document gets its receipt number once and keeps it in the header,
					// so later reprints reuse it. The number is the last two digits of the year,
					// the branch in two digits, the terminal in two digits and a four-digit
					// counter: branch 3, terminal 7 and counter 42 give 03070042 after the year.
					if (CisloUctenky=="")
					{
						int Poradi=MainForm.Hlavni.Db.ZjistiVolneCisloDokladu(Config.tdDProdej, MainForm.Hlavni.Db.Terminal);
						// The counter is reserved before it is used, so another document does not
						// receive the same receipt number.
						MainForm.Hlavni.Db.ZapisPouziteCisloDokladu(Config.tdDProdej, MainForm.Hlavni.Db.Terminal, Poradi);
						CisloUctenky=DateTime.Today.Year.ToString().Substring(2,2)
							+MainForm.Hlavni.Db.StdPobocka.ToString("00")
							+MainForm.Hlavni.Db.Terminal.ToString("00")
							+Poradi.ToString("0000");
						sql=String.Format("UPDATE {0}1 SET CisloDokladu='{1}' WHERE (Terminal={2})and(Kod={3})", UniDoklad.DruhDokladu2Tabulka(DruhDokladu), CisloUctenky, MainForm.Hlavni.Db.Terminal, CisloDokladu);
						MainForm.Hlavni.Db.QueryExecute(sql);
					}
				}
				else
					CisloUctenky=String.Format("[P-{0}-{1}]", MainForm.Hlavni.Db.Terminal, CisloDokladu.ToString("0000"));

				// The lines are reloaded from the database so the receipt shows exactly what was
				// just saved, including the VAT rate column. The grid is unbound meanwhile, or it
				// keeps the rows of the earlier fill.
				grDoklad2.DataSource=null;
				dsDoklad2.Clear();
				dDoklad2.SelectCommand.Parameters["@Kod"].Value=CisloDokladu;
				dDoklad2.Fill(dsDoklad2,"Doklad2");
				grDoklad2.DataSource=dsDoklad2.Tables[0];

				string Tisk="";
				Tisk+=Uni.DejSouborKTisku(Config.Instance.DownloadDir+"\\Prodej_A.txt", CisloUctenky);
				Uni.PridejRadek(ref Tisk, "Název zboží");
				Uni.PridejRadek(ref Tisk, "Velikost Spec. 1 Spec. 2 Počet Cena/ks D");
				Uni.PridejRadek(ref Tisk, "-------- ------- ------- ----- ------- -");

				// Three per-rate accumulators: Celkem for line amounts, later reduced by
				// discounts; Slevy for discounts; Zaokrouhleni for the shares of the retail
				// rounding difference.
				VypoctyDph Slevy=new VypoctyDph();
				VypoctyDph Celkem=new VypoctyDph();
				VypoctyDph Zaokrouhleni=new VypoctyDph();

				int PocetRadku=dsDoklad2.Tables[0].Rows.Count;
				for (int i=0; i<PocetRadku; i++)
				{
					DataRow r=dsDoklad2.Tables[0].Rows[i];
					// A line without a VAT rate gives an empty string here, Convert throws, and
					// the outer catch reports it before the port is opened.
					decimal Sazba=Convert.ToDecimal(r["SazbaDph"].ToString());
					// Lines flagged y hold prices including VAT and are added as gross amounts;
					// all other lines are added as net amounts.
					bool SDph=r["CenaObsahujeDph"].ToString()=="y";
					decimal CelkCena=Convert.ToDecimal(r["CelkCena"].ToString());
					// Discount to two decimals, e.g. 37.50 at 10 percent gives 3.75.
					decimal Sleva=Decimal.Round(CelkCena*SlevaProcent/100, 2);
					VypocetDph Vypocet;
					if (SDph)
					{
						Vypocet=Celkem.PridejCastkuSDph(Sazba, CelkCena);
						if (Sleva!=0) Slevy.PridejCastkuSDph(Sazba, Sleva);
					}
					else
					{
						Vypocet=Celkem.PridejCastkuBezDph(Sazba, CelkCena);
						if (Sleva!=0) Slevy.PridejCastkuBezDph(Sazba, Sleva);
					}
					// Fixed widths of 8, 8, 7, 6 and 8 characters plus the one-character VAT
					// letter line up under the dashed header above.
					string Radek=String.Format("{0,-8} {1,-8}{2,-7}{3,6}{4,8} {5,1}",
						Uni.Orizni(r["Velikost"].ToString(), 8),
						Uni.Orizni(Convert.ToString(r["Spec1"]), 8),
						Uni.Orizni(r["Spec2"].ToString(), 7),
						Uni.Orizni(Convert.ToDecimal(r["Mnozstvi"].ToString()).ToString("####0.###"), 6),
						Convert.ToDecimal(r["JednCena"].ToString()).ToString("####0.00"),
						Vypocet.Pismeno);
					Uni.PridejRadek(ref Tisk, r["Popis"].ToString());
					Uni.PridejRadek(ref Tisk, Radek);
				}

				// Each rate's discount is printed as a negative gross amount and also added into
				// Celkem, so all later totals are after discount. Example: a discount of 3.75
				// enters Celkem as -3.75.
				foreach (VypocetDph Sleva in Slevy)
				{
					decimal Castka=-Sleva.VystupSDph;
					Celkem.PridejCastkuSDph(Sleva.SazbaDphProcent, Castka);
					Uni.PridejRadek(ref Tisk, String.Format("Uplatněná sleva: {0,-10}   {1,8} {2,1}", SlevaProcent.ToString("##0.##")+" %", Castka.ToString("######0.00"), Sleva.Pismeno));
				}

				decimal CelkemSDph=0;
				decimal CelkemBezDph=0;
				foreach (VypocetDph v in Celkem)
				{
					CelkemSDph+=v.VystupSDph;
					CelkemBezDph+=v.VystupBezDph;
				}
				// Decimal.Round with no mode rounds half to even, so 98.50 gives 98 and 99.50
				// gives 100.
				decimal CelkemZaokrouhleno=Decimal.Round(CelkemSDph, 0);

				if (Maloobchodni)
				{
					// A zero gross total books no rounding, which also avoids dividing by zero in
					// the share formula.
					if (CelkemSDph!=0)
					{
						decimal Zbytek=CelkemZaokrouhleno-CelkemSDph;
						decimal Rozdil=Zbytek;
						int Zbyva=Celkem.Count;
						foreach (VypocetDph v in Celkem)
						{
							// Each rate gets a share of the whole rounding difference in proportion
							// to its gross amount, to two decimals, and the last rate takes what
							// remains, so the shares add up to the difference. Example: the total
							// is 99.60, so the difference is 0.40. A rate with a gross of 74.70
							// gets 0.40*74.70/99.60 = 0.30 and the last rate the remaining 0.10.
							// Zbytek is reduced by each share that is booked.
							decimal Podil=Decimal.Round(Rozdil*v.VystupSDph/CelkemSDph, 2);
							if (--Zbyva==0) Podil=Zbytek;
							if (Podil!=0)
							{
								Zaokrouhleni.PridejCastkuSDph(v.SazbaDphProcent, Podil);
								Zbytek-=Podil;
							}
						}
					}
					foreach (VypocetDph v in Zaokrouhleni)
						Uni.PridejRadek(ref Tisk, String.Format("Zaokrouhlení:                 {0,8} {1,1}", v.VystupSDph.ToString("######0.00"), v.Pismeno));
				}

				Uni.PridejRadek(ref Tisk, "----------------------------------------");
				// Retail receipts show the rounded gross total; others show the net total without
				// rounding.
				if (Maloobchodni)
					Uni.PridejRadek(ref Tisk, String.Format("Cena celkem včetně DPH:   {0,12}", CelkemZaokrouhleno.ToString("########0.00")));
				else
					Uni.PridejRadek(ref Tisk, String.Format("Cena celkem bez DPH:      {0,12}", CelkemBezDph.ToString("########0.00")));
				Uni.PridejRadek(ref Tisk, "----------------------------------------");
				Uni.PridejRadek(ref Tisk, "Rozpis DPH:");
				Uni.PridejRadek(ref Tisk, " D  Sazba    Základ       Daň    Celkem");

				// Each rate's row adds the rounding share booked for that rate, so the breakdown
				// adds up to the printed retail total.
				foreach (VypocetDph v in Celkem)
				{
					decimal Zaklad=v.VystupBezDph;
					decimal Dan=v.VystupDph;
					decimal SDan=v.VystupSDph;
					VypocetDph Zaokr=Zaokrouhleni.NajdiPodleSazby(v.SazbaDphProcent);
					if (Zaokr!=null)
					{
						Zaklad+=Zaokr.VystupBezDph;
						Dan+=Zaokr.VystupDph;
						SDan+=Zaokr.VystupSDph;
					}
					Uni.PridejRadek(ref Tisk, String.Format(" {0,1} {1,6} {2,9} {3,9} {4,9}",
						v.Pismeno,
						Uni.Orizni(v.SazbaDphProcent.ToString("#0.#")+" %", 6),
						Uni.Orizni(Zaklad.ToString("#####0.00"), 9),
						Uni.Orizni(Dan.ToString("#####0.00"), 9),
						Uni.Orizni(SDan.ToString("#####0.00"), 9)));
				}

				Tisk+=Uni.DejSouborKTisku(Config.Instance.DownloadDir+"\\Prodej_B.txt", "");
				// Six empty lines follow the footer text.
				for (int i=1; i<=6; i++) Uni.PridejRadek(ref Tisk, "");

				DetailedPortSettings Nastaveni;
				// The handshake follows the configured value 0, 1 or 2; any other value selects
				// DSR/DTR.
				switch (Config.Instance.PortTiskarnyRizeni)
				{
					case 0:
						Nastaveni=new HandshakeNone();
						break;
					case 1:
						Nastaveni=new HandshakeXonXoff();
						break;
					case 2:
						Nastaveni=new HandshakeCtsRts();
						break;
					default:
						Nastaveni=new HandshakeDsrDtr();
						break;
				}

				Port Tiskarna=new Port(Config.Instance.PortTiskarny, Nastaveni);
				Tiskarna.RThreshold=256;
				Tiskarna.InputLen=256;
				Tiskarna.SThreshold=256;
				Tiskarna.Open();
				try
				{
					Tisk=Uni.OdstranDiakritiku(Tisk);
					byte[] Data=new byte[Tisk.Length];
					// Convert.ToByte throws on characters above 255 that remain after
					// OdstranDiakritiku; the finally still closes the port and the outer catch
					// reports the error.
					for (int i=0; i<Tisk.Length; i++) Data[i]=Convert.ToByte(Tisk[i]);
					Tiskarna.Output=Data;
					Tiskarna.Flush();
				}
				finally
				{
					// The port is closed on an error too, or the next print could not open it.
					Tiskarna.Close();
				}
				// Reported only after the data has been flushed and the port closed.
				Uni.Nahlas("Konec tisku");
			}
			catch (Exception v)
			{
				Uni.Nahlas(String.Format("{0} Chyba!", v));
			}
		}
	}
}
