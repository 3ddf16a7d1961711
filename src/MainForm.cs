/*
 * Main window and entry point. The constructor opens the local database through UniDb and creates
 * it when it is missing. The menus and buttons lead to document entry, file import, file export
 * and the send and download dialogs. A new document passes through DokladHlavickaForm, then
 * Db.VytvorDoklad, then DokladRadkyForm. A resumed document passes through DokladPrerusenyForm
 * straight to DokladRadkyForm. The three document forms and the two transfer dialogs are created
 * on first use and kept in fields, so each reuse depends on Nastav (and PovolMaloobchodni) to
 * reset them.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Data.SqlServerCe;

namespace Belriren
{
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem mKonec;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem mAbout;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem mZalozitDatabazi;
		private System.Windows.Forms.Button bTest;
		private System.Windows.Forms.Button bNacist;
		
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem mProdejNovy;
		private System.Windows.Forms.MenuItem mProdejPreruseny;
		private System.Windows.Forms.MenuItem mObjednavkaNova;
		private System.Windows.Forms.MenuItem mObjednavkaPrerusena;
		private System.Windows.Forms.MenuItem mOAplikaci;
		/// <summary>
		/// Created once in the constructor and readonly, so mZalozitDatabazi_Click closes and
		/// reopens its connection around ZalozDatabazi instead of replacing the object.
		/// </summary>
		public readonly UniDb Db;
		/// <summary>
		/// Assigned in Main only after the constructor returns, so it is still null while the
		/// constructor runs; the document handlers read the terminal number through it.
		/// </summary>
		public static MainForm Hlavni;

		/// <summary>
		/// ImportTabulky objects of the current import run, in processing order, so their removal
		/// step can run in reverse; bImport_Click rebuilds it on every run.
		/// </summary>
		private System.Collections.ArrayList SeznamImportovanych;
		private System.Windows.Forms.Button bImport;
		private System.Windows.Forms.Button bExport;
		private System.Windows.Forms.Button bOdeslani;
		private System.Windows.Forms.Button bStazeni;
		private System.Windows.Forms.MenuItem mNastaveniZakladni;
		private System.Windows.Forms.MenuItem mNastaveniDb;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem mUplnyImport;

		/// <summary>
		/// Cached by the Priprav methods on first need and never disposed here, so state left from
		/// one document can carry into the next unless Nastav resets it.
		/// </summary>
		private DokladHlavickaForm fDokladHlavicka=null;
		private DokladRadkyForm fDokladRadky=null; 
		private DokladPrerusenyForm fDokladPreruseny=null; 
		/// <summary>
		/// Created on the first click that needs them and reused by later clicks.
		/// </summary>
		protected OdesilaniDatForm fOdesilaniDat;
		protected StahovaniDatForm fStahovaniDat;
		private System.Windows.Forms.Label eMisto;
		/// <summary>
		/// Holds only the exporters that ExportujTabulku was told to queue; their exported rows are
		/// removed after every table of the run has been written.
		/// </summary>
		private System.Collections.ArrayList SeznamExportovanych;

		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem mInventuraNovy;
		/// <summary>
		/// When true, MainForm_Closing closes without asking; it is public so other code can set
		/// it.
		/// </summary>
		public bool SmiRovnouZavrit=false;
		private System.Windows.Forms.MenuItem mTestForm;
		private System.Windows.Forms.Button bExportAOdeslani;
		private System.Windows.Forms.MenuItem mInventuraPreruseny;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem mLikvidaceNovy;
		private System.Windows.Forms.MenuItem mLikvidacePreruseny;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem mNabidkaNova;
		private System.Windows.Forms.MenuItem mNabidkaPrerusena;
		private System.Windows.Forms.MenuItem mMaloProdejNovy;
		private System.Windows.Forms.Button bTlacitko1;
		private System.Windows.Forms.Button bTlacitko2;
		private System.Windows.Forms.MenuItem mVydejkaNovy;
		private System.Windows.Forms.MenuItem mVydejkaPreruseny;
		private System.Windows.Forms.MenuItem menuItem5;
		
		public short UserPobocka=0;
		public short UserKod=0;

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Uni.UpravPosunKomponent(this);
			NastavNazvyTlacitek();  // nutne pred vytvorenim objektu UniDb jinak nesedi popisky tlacitek
			//
			Db = new UniDb();

			if (!Db.DatabazeExistuje())
			{
				Db.ZalozDatabazi();
			}
			// Set on every start, so the first import after launch processes every table whether
			// or not its flag file exists.
			mUplnyImport.Checked=true;

			if (!Db.DatabazeExistuje()) { Close(); }  // Pokud user nechce zakladat databazi, tak program bude bezet bez ni a tak nejde nic ucinit - konci
			Db.NactiDbNastaveni();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mNastaveniZakladni = new System.Windows.Forms.MenuItem();
			this.mNastaveniDb = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.mZalozitDatabazi = new System.Windows.Forms.MenuItem();
			this.mUplnyImport = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.mKonec = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.mProdejNovy = new System.Windows.Forms.MenuItem();
			this.mMaloProdejNovy = new System.Windows.Forms.MenuItem();
			this.mProdejPreruseny = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.mObjednavkaNova = new System.Windows.Forms.MenuItem();
			this.mObjednavkaPrerusena = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.mNabidkaNova = new System.Windows.Forms.MenuItem();
			this.mNabidkaPrerusena = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.mInventuraNovy = new System.Windows.Forms.MenuItem();
			this.mInventuraPreruseny = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.mLikvidaceNovy = new System.Windows.Forms.MenuItem();
			this.mLikvidacePreruseny = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.mOAplikaci = new System.Windows.Forms.MenuItem();
			this.mTestForm = new System.Windows.Forms.MenuItem();
			this.mAbout = new System.Windows.Forms.MenuItem();
			this.bTest = new System.Windows.Forms.Button();
			this.bNacist = new System.Windows.Forms.Button();
			this.bTlacitko2 = new System.Windows.Forms.Button();
			this.bImport = new System.Windows.Forms.Button();
			this.bExport = new System.Windows.Forms.Button();
			this.bTlacitko1 = new System.Windows.Forms.Button();
			this.bStazeni = new System.Windows.Forms.Button();
			this.bOdeslani = new System.Windows.Forms.Button();
			this.eMisto = new System.Windows.Forms.Label();
			this.bExportAOdeslani = new System.Windows.Forms.Button();
			this.mVydejkaNovy = new System.Windows.Forms.MenuItem();
			this.mVydejkaPreruseny = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem4);
			this.mainMenu1.MenuItems.Add(this.menuItem8);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			// 
			// menuItem1
			// 
			this.menuItem1.MenuItems.Add(this.mNastaveniZakladni);
			this.menuItem1.MenuItems.Add(this.mNastaveniDb);
			this.menuItem1.MenuItems.Add(this.menuItem6);
			this.menuItem1.MenuItems.Add(this.mZalozitDatabazi);
			this.menuItem1.MenuItems.Add(this.mUplnyImport);
			this.menuItem1.MenuItems.Add(this.menuItem3);
			this.menuItem1.MenuItems.Add(this.mKonec);
			this.menuItem1.Text = "&Soubor";
			// 
			// mNastaveniZakladni
			// 
			this.mNastaveniZakladni.Text = "Nastavení - základní";
			this.mNastaveniZakladni.Click += new System.EventHandler(this.mNastaveniZakladni_Click);
			// 
			// mNastaveniDb
			// 
			this.mNastaveniDb.Text = "Nastavení - databáze";
			this.mNastaveniDb.Click += new System.EventHandler(this.mNastaveniDb_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Text = "-";
			// 
			// mZalozitDatabazi
			// 
			this.mZalozitDatabazi.Text = "Založit prázdnou databázi";
			this.mZalozitDatabazi.Click += new System.EventHandler(this.mZalozitDatabazi_Click);
			// 
			// mUplnyImport
			// 
			this.mUplnyImport.Text = "Příště provést úplný import";
			this.mUplnyImport.Click += new System.EventHandler(this.mUplnyImport_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "-";
			// 
			// mKonec
			// 
			this.mKonec.Text = "&Konec";
			this.mKonec.Click += new System.EventHandler(this.mKonec_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.MenuItems.Add(this.mProdejNovy);
			this.menuItem4.MenuItems.Add(this.mMaloProdejNovy);
			this.menuItem4.MenuItems.Add(this.mProdejPreruseny);
			this.menuItem4.MenuItems.Add(this.menuItem7);
			this.menuItem4.MenuItems.Add(this.mObjednavkaNova);
			this.menuItem4.MenuItems.Add(this.mObjednavkaPrerusena);
			this.menuItem4.MenuItems.Add(this.menuItem10);
			this.menuItem4.MenuItems.Add(this.mNabidkaNova);
			this.menuItem4.MenuItems.Add(this.mNabidkaPrerusena);
			this.menuItem4.Text = "&Prodej";
			// 
			// mProdejNovy
			// 
			this.mProdejNovy.Text = "Nový prodej";
			this.mProdejNovy.Click += new System.EventHandler(this.mProdejNovy_Click);
			// 
			// mMaloProdejNovy
			// 
			this.mMaloProdejNovy.Text = "Nový maloprodej";
			this.mMaloProdejNovy.Click += new System.EventHandler(this.mMaloProdejNovy_Click);
			// 
			// mProdejPreruseny
			// 
			this.mProdejPreruseny.Text = "Přerušený prodej";
			this.mProdejPreruseny.Click += new System.EventHandler(this.mProdejPreruseny_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Text = "-";
			// 
			// mObjednavkaNova
			// 
			this.mObjednavkaNova.Text = "Nová objednávka";
			this.mObjednavkaNova.Click += new System.EventHandler(this.mObjednavkaNova_Click);
			// 
			// mObjednavkaPrerusena
			// 
			this.mObjednavkaPrerusena.Text = "Přerušená objednávka";
			this.mObjednavkaPrerusena.Click += new System.EventHandler(this.mObjednavkaPrerusena_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Text = "-";
			// 
			// mNabidkaNova
			// 
			this.mNabidkaNova.Text = "Nová nabídka";
			this.mNabidkaNova.Click += new System.EventHandler(this.mNabidkaNova_Click);
			// 
			// mNabidkaPrerusena
			// 
			this.mNabidkaPrerusena.Text = "Přerušená nabídka";
			this.mNabidkaPrerusena.Click += new System.EventHandler(this.mNabidkaPrerusena_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.MenuItems.Add(this.mInventuraNovy);
			this.menuItem8.MenuItems.Add(this.mInventuraPreruseny);
			this.menuItem8.MenuItems.Add(this.menuItem9);
			this.menuItem8.MenuItems.Add(this.mLikvidaceNovy);
			this.menuItem8.MenuItems.Add(this.mLikvidacePreruseny);
			this.menuItem8.MenuItems.Add(this.menuItem5);
			this.menuItem8.MenuItems.Add(this.mVydejkaNovy);
			this.menuItem8.MenuItems.Add(this.mVydejkaPreruseny);
			this.menuItem8.Text = "Zásoba";
			this.menuItem8.Click += new System.EventHandler(this.menuItem8_Click);
			// 
			// mInventuraNovy
			// 
			this.mInventuraNovy.Text = "Nová inventura";
			this.mInventuraNovy.Click += new System.EventHandler(this.mInventuraNovy_Click);
			// 
			// mInventuraPreruseny
			// 
			this.mInventuraPreruseny.Text = "Přerušená inventura";
			this.mInventuraPreruseny.Click += new System.EventHandler(this.mInventuraPreruseny_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Text = "-";
			// 
			// mLikvidaceNovy
			// 
			this.mLikvidaceNovy.Text = "Nová likvidace";
			this.mLikvidaceNovy.Click += new System.EventHandler(this.mLikvidaceNovy_Click);
			// 
			// mLikvidacePreruseny
			// 
			this.mLikvidacePreruseny.Text = "Přerušená likvidace";
			this.mLikvidacePreruseny.Click += new System.EventHandler(this.mLikvidacePreruseny_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.MenuItems.Add(this.mOAplikaci);
			this.menuItem2.MenuItems.Add(this.mTestForm);
			this.menuItem2.Text = "&Nápověda";
			// 
			// mOAplikaci
			// 
			this.mOAplikaci.Text = "O aplikaci";
			this.mOAplikaci.Click += new System.EventHandler(this.mOAplikaci_Click);
			// 
			// mTestForm
			// 
			this.mTestForm.Text = "Test";
			this.mTestForm.Click += new System.EventHandler(this.mTestForm_Click);
			// 
			// mAbout
			// 
			this.mAbout.Text = "&O programu";
			// 
			// bTest
			// 
			this.bTest.Location = new System.Drawing.Point(128, 160);
			this.bTest.Size = new System.Drawing.Size(16, 20);
			this.bTest.Text = "Test";
			this.bTest.Visible = false;
			this.bTest.Click += new System.EventHandler(this.bTest_Click);
			// 
			// bNacist
			// 
			this.bNacist.Location = new System.Drawing.Point(120, 136);
			this.bNacist.Size = new System.Drawing.Size(24, 20);
			this.bNacist.Text = "Načíst";
			this.bNacist.Visible = false;
			this.bNacist.Click += new System.EventHandler(this.bNacist_Click);
			// 
			// bTlacitko2
			// 
			this.bTlacitko2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold);
			this.bTlacitko2.Location = new System.Drawing.Point(2, 102);
			this.bTlacitko2.Size = new System.Drawing.Size(128, 64);
			this.bTlacitko2.Text = "&Prodej";
			this.bTlacitko2.Click += new System.EventHandler(this.bTlacitko2_Click);
			// 
			// bImport
			// 
			this.bImport.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.bImport.Location = new System.Drawing.Point(144, 84);
			this.bImport.Size = new System.Drawing.Size(92, 48);
			this.bImport.Text = "&Import";
			this.bImport.Click += new System.EventHandler(this.bImport_Click);
			// 
			// bExport
			// 
			this.bExport.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.bExport.Location = new System.Drawing.Point(144, 140);
			this.bExport.Size = new System.Drawing.Size(92, 48);
			this.bExport.Text = "&Export";
			this.bExport.Click += new System.EventHandler(this.bExport_Click);
			// 
			// bTlacitko1
			// 
			this.bTlacitko1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold);
			this.bTlacitko1.Location = new System.Drawing.Point(2, 28);
			this.bTlacitko1.Size = new System.Drawing.Size(128, 64);
			this.bTlacitko1.Text = "&Objednávka";
			this.bTlacitko1.Click += new System.EventHandler(this.bTlacitko1_Click);
			// 
			// bStazeni
			// 
			this.bStazeni.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.bStazeni.Location = new System.Drawing.Point(144, 28);
			this.bStazeni.Size = new System.Drawing.Size(92, 48);
			this.bStazeni.Text = "Stažení dat";
			this.bStazeni.Click += new System.EventHandler(this.bStazeni_Click);
			// 
			// bOdeslani
			// 
			this.bOdeslani.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.bOdeslani.Location = new System.Drawing.Point(144, 196);
			this.bOdeslani.Size = new System.Drawing.Size(92, 48);
			this.bOdeslani.Text = "Odeslání dat";
			this.bOdeslani.Click += new System.EventHandler(this.bOdeslani_Click);
			// 
			// eMisto
			// 
			this.eMisto.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.eMisto.ForeColor = System.Drawing.Color.Red;
			this.eMisto.Location = new System.Drawing.Point(0, 252);
			this.eMisto.Size = new System.Drawing.Size(234, 16);
			this.eMisto.Text = "?";
			this.eMisto.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// bExportAOdeslani
			// 
			this.bExportAOdeslani.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.bExportAOdeslani.Location = new System.Drawing.Point(2, 180);
			this.bExportAOdeslani.Size = new System.Drawing.Size(128, 64);
			this.bExportAOdeslani.Text = "Export+odeslání";
			this.bExportAOdeslani.Click += new System.EventHandler(this.bExportAOdeslani_Click);
			// 
			// mVydejkaNovy
			// 
			this.mVydejkaNovy.Text = "Nová výdejka";
			this.mVydejkaNovy.Click += new System.EventHandler(this.mVydejkaNovy_Click);
			// 
			// mVydejkaPreruseny
			// 
			this.mVydejkaPreruseny.Text = "Přerušená výdejka";
			this.mVydejkaPreruseny.Click += new System.EventHandler(this.mVydejkaPreruseny_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Text = "-";
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(234, 390);
			this.Controls.Add(this.bExportAOdeslani);

			this.Controls.Add(this.eMisto);
			this.Controls.Add(this.bOdeslani);
			this.Controls.Add(this.bStazeni);
			this.Controls.Add(this.bTlacitko1);
			this.Controls.Add(this.bExport);
			this.Controls.Add(this.bImport);
			this.Controls.Add(this.bTlacitko2);
			this.Controls.Add(this.bNacist);
			this.Controls.Add(this.bTest);
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Text = "Plant-IS";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.MainForm_KeyPress);
			this.Load += new System.EventHandler(this.MainForm_Load);
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[MTAThread]
		static void Main() 
		{
			// The static reference must be set before the message loop starts, because the
			// handlers use Hlavni.Db.
			Hlavni = new MainForm();
			Application.Run(Hlavni);
		}

		private void mKonec_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Takes the function code configured for each large button and shows the caption Config
		/// returns for that code; it runs at startup and again after the basic settings dialog.
		/// </summary>
		private void NastavNazvyTlacitek()
		{
			bTlacitko1.Text=Config.Instance.NazevTlacitka(Config.Instance.Tlacitko1Funkce);
			bTlacitko2.Text=Config.Instance.NazevTlacitka(Config.Instance.Tlacitko2Funkce);
		}

		/// <summary>
		/// Runs only after a Yes answer, and No is the default button. The connection is closed
		/// before ZalozDatabazi and reopened afterwards, then ZapisDbNastaveni writes the settings
		/// into the new file. Any exception is shown to the user and not passed on.
		/// </summary>
		private void mZalozitDatabazi_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (MessageBox.Show("Chcete založit novou prázdnou databázi? Všechna stávající data budou NENÁVRATNĚ přepsána...","Založení databáze",MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2)==DialogResult.Yes)
				{
					// A newly created empty database needs every table filled, so the next import
					// is forced to be full.
					mUplnyImport.Checked=true;
					Db.Connection.Close();
					Db.ZalozDatabazi();
					Db.Connection.Open();
					Db.ZapisDbNastaveni();
				}
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
		}

		private void bTest_Click(object sender, System.EventArgs e)
		{
		}

		private void dbGrid_Click(object sender, System.EventArgs e)
		{
		}

		private void bNacist_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Imports one table from DownloadDir\&lt;table&gt;.dat, passing the key columns as a
		/// semicolon-separated list such as "Pobocka;Kod". A table is skipped unless full import is
		/// checked or its flag file exists. Each imported table is appended to SeznamImportovanych
		/// for the removal pass.
		/// </summary>
		private void ImportujTabulku(string aTabulka, string aKlice)
		{
			string tJmenoSouboru=Config.Instance.DownloadDir+"\\"+aTabulka+".dat";
			string fVlajkaSouboru=tJmenoSouboru+Config.ImportFlag;  // cesta k vlajce (soubor s priponou .flg) k souboru s daty - pritomnost vlajky znamena, ze soubor muze byt zpracovan a vlajka se pak necha za sebou smazat
			bool tZnovu=System.IO.File.Exists(fVlajkaSouboru); // Pokud existuje vlajka tak je treba se znovu zpracovat i kdyz je pozadavek na uplny import
			if (mUplnyImport.Checked || tZnovu)    // mUplnyImport rika druhu importu pro vsechny tabulky 
			{
				Uni.DebugInfo("{0}: start {1}",aTabulka, DateTime.Now);
				ImportTabulky fMojeImportTabulky = new ImportTabulky(Db,tJmenoSouboru,aTabulka,aKlice);
				fMojeImportTabulky.ProvedImport();
				SeznamImportovanych.Add(fMojeImportTabulky);
				Uni.DebugInfo("{0}: stop {1}",aTabulka, DateTime.Now);
				Uni.DebugInfo("");
				// This line is reached only after ProvedImport returns. If ProvedImport throws,
				// the flag stays in place and the table is processed again on the next import.
				System.IO.File.Delete(fVlajkaSouboru);  // odstraneni vlajky souboru
			}
		}

		/// <summary>
		/// Asks for confirmation, then calls Uni.CrHodiny, imports the tables in a fixed order and
		/// runs removal in reverse. An exception skips the remaining tables and the removal pass,
		/// shows the error, and leaves the full-import check as it was. Uni.CrNormal runs in every
		/// case.
		/// </summary>
		private void bImport_Click(object sender, System.EventArgs e)
		{
			if (Uni.Ptejse("Spustit import dat?",MessageBoxDefaultButton.Button2)!=DialogResult.Yes) return;
			Uni.CrHodiny();
			Update();  // donuceni okna aby se prekreslilo - meni se data ve tride UniDb a tak metoda Refresh() z normaloveho kodu nefunguje
			try
			{

				// Ted se musi zpracovat v rovnem poradi s exportem position
				SeznamImportovanych = new ArrayList();
				// Each call finishes its import before the next one starts, so earlier tables are
				// already in place for later ones, for example Pobocky before Lokace and Zbozi
				// before ZboziFoto and Zasoba.
				ImportujTabulku("Pobocky","Kod");
				ImportujTabulku("Lokace","Pobocka;Kod");
				ImportujTabulku("Jednotky","Kod");
				ImportujTabulku("Meny","Kod");
				ImportujTabulku("Jazyky","Kod");
				ImportujTabulku("Zeme","Kod");
				ImportujTabulku("OdbRabat","Kod");
				ImportujTabulku("TypZakazky","Kod");
				ImportujTabulku("Odberat","Pobocka;Kod");
				ImportujTabulku("SazbyDph","Kod");
				ImportujTabulku("SpecZbozi","Kod");
				ImportujTabulku("TypZbozi","Kod");
				ImportujTabulku("Users","Pobocka;Kod");

				ImportujTabulku("Zbozi","Pobocka;Kod");
				ImportujTabulku("ZboziFoto","ZboziPobocka;ZboziKod");
				ImportujTabulku("ZboziDet","Pobocka;Kod");
				ImportujTabulku("ZboziDetFoto","ZboziDetPobocka;ZboziDetKod");
				ImportujTabulku("Partie","Pobocka;Kod");
				ImportujTabulku("Zasoba","ZboziDetPobocka;ZboziDetKod;KdePobocka;KdeLokace;PartiePobocka;PartieKod");

				ImportujTabulku("ConfigGlobal","Kod");

				// Jeste se musi zpracovat v obrazeném poradi
				for (int i = SeznamImportovanych.Count-1; i>=0 ;i--) (SeznamImportovanych[i] as ImportTabulky).ProvedOdstraneni();

				// The full-import flag is cleared only after a finished import, so a full import
				// that failed is done in full again next time.
				mUplnyImport.Checked=false;
				Uni.Nahlas("Import dokončen.");

			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
			finally
			{
				Uni.CrNormal();
			}
		}

		/// <summary>
		/// Uni.CrNormal runs before ShowDialog so the modal dialog opens in the normal state, and
		/// again in finally in case construction throws. Unlike the cached document forms, this
		/// form is disposed after each use.
		/// </summary>
		private void mOAplikaci_Click(object sender, System.EventArgs e)
		{
			try
			{
				Uni.CrHodiny();
				try
				{
					using (OAplikaciForm fOAplikaci = new OAplikaciForm()) 
					{
						Uni.CrNormal(); 
						fOAplikaci.ShowDialog();
					}
				}
				finally 
				{
					Uni.CrNormal();
				}
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
		}

		private void MainForm_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if ((e.KeyChar == 'p') || (e.KeyChar == 'P'))
			{
				e.Handled = true;
				mProdejNovy_Click(this,null);
			}
			if ((e.KeyChar == 'o') || (e.KeyChar == 'O'))
			{
				e.Handled = true;
				mObjednavkaNova_Click(this,null);
			}
			if ((e.KeyChar == 'e') || (e.KeyChar == 'E'))
			{
				e.Handled = true;
				bExport_Click(this,null);
			}
			if ((e.KeyChar == 'i') || (e.KeyChar == 'I'))
			{
				e.Handled = true;
				bImport_Click(this,null);
			}
		}

		/// <summary>
		/// Writes one table to UploadDir\&lt;prefix&gt;&lt;table&gt;.dat, applying the join in
		/// aPropojeni and the condition in aPodminky, and returns the count from ProvedExport. The
		/// exporter is queued for removal only when aOdstranovatPoExportu is true.
		/// </summary>
		private int ExportujTabulku(string aPrefix, string aTabulka, string aPropojeni, string aPodminky, bool aOdstranovatPoExportu)
		{
			ExportTabulky fMojeExportTabulky = new ExportTabulky(Db, Config.Instance.UploadDir+"\\"+aPrefix+aTabulka+".dat", aTabulka, aPropojeni, aPodminky);
			int pocet=fMojeExportTabulky.ProvedExport();
			if (aOdstranovatPoExportu) SeznamExportovanych.Add(fMojeExportTabulky);
			Uni.DebugInfo("{0}: {1}",aTabulka, pocet);
			return pocet;
		}

		/// <summary>
		/// Exports every document kind and returns the summed count. After an exception it reports
		/// the error itself and returns 0 instead of rethrowing, so callers always continue. Its
		/// finally also calls Uni.CrNormal, which ends the CrHodiny state before the caller's own
		/// finally does.
		/// </summary>
		private int ExportujDoklady(bool Nahlasit)
		{
			try
			{
				int pocet=0;
				// Vsechny tabulky se budou exportovat se stejnym pririadenym prefixem
				DateTime nyni=DateTime.Now;
				// Every file of one run shares this prefix, with each field zero-padded. For
				// example, terminal 7 at 14:05:09 gives Term-007-<year><month><day>-140509_.
				string fPrefix=string.Format("Term-{0:d3}-{1:d4}{2:d2}{3:d2}-{4:d2}{5:d2}{6:d2}_",
					Db.Terminal,
					nyni.Year, nyni.Month,nyni.Day,
					nyni.Hour, nyni.Minute, nyni.Second);

				SeznamExportovanych = new ArrayList();
				// Each ...1 table is exported with Status>1 and queued for removal. Each ...2
				// table is joined to its ...1 table on Kod and filtered on that table's Status, so
				// it follows the selected ...1 rows and is not queued itself.
				pocet+=ExportujTabulku(fPrefix,"Prodej1","","(a.Status>1)",true);
				pocet+=ExportujTabulku(fPrefix,"Prodej2","LEFT OUTER JOIN Prodej1 b on (b.Kod=a.Kod)","(b.Status>1)",false);
				pocet+=ExportujTabulku(fPrefix,"Objed1","","(a.Status>1)",true);
				pocet+=ExportujTabulku(fPrefix,"Objed2","LEFT OUTER JOIN Objed1 b on (b.Kod=a.Kod)","(b.Status>1)",false);
				pocet+=ExportujTabulku(fPrefix,"Nabid1","","(a.Status>1)",true);
				pocet+=ExportujTabulku(fPrefix,"Nabid2","LEFT OUTER JOIN Nabid1 b on (b.Kod=a.Kod)","(b.Status>1)",false);
				pocet+=ExportujTabulku(fPrefix,"Invent1","","(a.Status>1)",true);
				pocet+=ExportujTabulku(fPrefix,"Invent2","LEFT OUTER JOIN Invent1 b on (b.Kod=a.Kod)","(b.Status>1)",false);
				pocet+=ExportujTabulku(fPrefix,"Likvid1","","(a.Status>1)",true);
				pocet+=ExportujTabulku(fPrefix,"Likvid2","LEFT OUTER JOIN Likvid1 b on (b.Kod=a.Kod)","(b.Status>1)",false);
				pocet+=ExportujTabulku(fPrefix,"Vydejka1","","(a.Status>1)",true);
				pocet+=ExportujTabulku(fPrefix,"Vydejka2","LEFT OUTER JOIN Vydejka1 b on (b.Kod=a.Kod)","(b.Status>1)",false);

				// Removal starts only after all twelve tables are written, last queued first, so
				// the joins above still found their ...1 rows. An exception earlier in the run
				// leaves every row in place.
				for (int i = SeznamExportovanych.Count-1; i>=0 ;i--) (SeznamExportovanych[i] as ExportTabulky).OdstranExportovane();
				if (Nahlasit) Uni.Nahlas(string.Format("Export dokončen (počet položek: {0}).", pocet));
				return pocet;
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
				return 0;
			}
			finally
			{
				Uni.CrNormal();
			}
		}

		/// <summary>
		/// Export with a completion message, with the whole export between CrHodiny and CrNormal.
		/// </summary>
		private void bExport_Click(object sender, System.EventArgs e)
		{
			Uni.CrHodiny();
			try
			{
				ExportujDoklady(true);
			}
			finally
			{
				Uni.CrNormal();
			}
		}

		/// <summary>
		/// Builds the header form only on first use, between CrHodiny and CrNormal, then points it
		/// at the given window title and document type.
		/// </summary>
		protected void PripravHlavickuDokladu(string aNadpisOkna, short aDruhDokladu)
		{
			if (fDokladHlavicka==null)
			{
				Uni.CrHodiny();
				try 
				{
					fDokladHlavicka=new DokladHlavickaForm();
				}
				finally 
				{
					Uni.CrNormal();
				}
			}

			fDokladHlavicka.Nastav(aNadpisOkna, aDruhDokladu);
			// The standard path always turns retail off, since the form is reused; only
			// mMaloProdejNovy_Click enables it again afterwards.
			fDokladHlavicka.PovolMaloobchodni(false);  // standardni pouziti metody PripravHlavickuDokladu, nesmi se tedy ve formulari povolit maloobchodni prodej 
		}

		/// <summary>
		/// Builds the lines form lazily in the same way, then points it at document number
		/// aCisloDokladu of the given type.
		/// </summary>
		protected void PripravRadkyDokladu(string aNadpisOkna, short aDruhDokladu, int aCisloDokladu)
		{
			if (fDokladRadky==null)
			{
				Uni.CrHodiny();
				try 
				{
					fDokladRadky=new DokladRadkyForm();
				}
				finally 
				{
					Uni.CrNormal();
				}
			}
			fDokladRadky.Nastav(aNadpisOkna, aDruhDokladu,aCisloDokladu);
		}

		/// <summary>
		/// Builds the form for resuming documents lazily in the same way, then sets its title and
		/// document type.
		/// </summary>
		protected void PripravPrerusenyDoklad(string aNadpisOkna, short aDruhDokladu)
		{
			if (fDokladPreruseny==null)
			{
				Uni.CrHodiny();
				try 
				{
					fDokladPreruseny=new DokladPrerusenyForm();
				}
				finally 
				{
					Uni.CrNormal();
				}
			}
			fDokladPreruseny.Nastav(aNadpisOkna, aDruhDokladu);
		}

		/// <summary>
		/// If the header dialog returns OK, the document is created for this terminal and the lines
		/// form opens on the number the header form holds. Cancel leaves the database untouched.
		/// </summary>
		private void mProdejNovy_Click(object sender, System.EventArgs e)
		{
			try
			{
				PripravHlavickuDokladu("Prodej",Config.tdProdej);
				if (fDokladHlavicka.ShowDialog()==DialogResult.OK)
				{
					// The header row is created only after the user confirms the header dialog
					// with OK.
					Db.VytvorDoklad(Config.tdProdej,Hlavni.Db.Terminal,fDokladHlavicka);
					PripravRadkyDokladu("Prodej",Config.tdProdej,fDokladHlavicka.CisloDokladu);
					fDokladRadky.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
		}

		/// <summary>
		/// Follows the same path as mProdejNovy_Click, using Config.tdObjednavka.
		/// </summary>
		private void mObjednavkaNova_Click(object sender, System.EventArgs e)
		{
			try
			{
				PripravHlavickuDokladu("Objednávka",Config.tdObjednavka);
				if (fDokladHlavicka.ShowDialog()==DialogResult.OK)
				{
					Db.VytvorDoklad(Config.tdObjednavka,Hlavni.Db.Terminal,fDokladHlavicka);
					PripravRadkyDokladu("Objednávka",Config.tdObjednavka,fDokladHlavicka.CisloDokladu);
					fDokladRadky.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
		}

		/// <summary>
		/// Maps a configured button code to a handler: 0 runs mProdejNovy_Click, 1 runs
		/// mObjednavkaNova_Click and 2 runs mMaloProdejNovy_Click. Any other code does nothing.
		/// </summary>
		private void ZpracujTlacitko(int TlacitkoFunkce, object sender, System.EventArgs e)
		{
			switch (TlacitkoFunkce)
			{
				case 0: mProdejNovy_Click(sender,e); break;
				case 1: mObjednavkaNova_Click(sender,e); break;
				case 2: mMaloProdejNovy_Click(sender, e); break;
			}
		}

		/// <summary>
		/// The dialog is created on the first click only. Uni.CrNormal runs before the modal
		/// ShowDialog and again in finally.
		/// </summary>
		private void bOdeslani_Click(object sender, System.EventArgs e)
		{
			Uni.CrHodiny();
			try
			{
				if (fOdesilaniDat==null) fOdesilaniDat=new OdesilaniDatForm();
				Uni.CrNormal();
				fOdesilaniDat.ShowDialog();
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
			finally
			{
				Uni.CrNormal();
			}
		}

		/// <summary>
		/// Follows the same lazy pattern and call order as bOdeslani_Click, for the download
		/// dialog.
		/// </summary>
		private void bStazeni_Click(object sender, System.EventArgs e)
		{
			Uni.CrHodiny();
			try
			{
				if (fStahovaniDat==null) fStahovaniDat=new StahovaniDatForm();
				Uni.CrNormal();
				fStahovaniDat.ShowDialog();
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
			finally
			{
				Uni.CrNormal();
			}
		}

		/// <summary>
		/// There is no catch here, so an exception propagates, but only after the finally has
		/// refreshed the button captions.
		/// </summary>
		private void mNastaveniZakladni_Click(object sender, System.EventArgs e)
		{
			Uni.CrHodiny();
			try
			{
				using (NastaveniForm fNastaveni = new NastaveniForm())
				{
					Uni.CrNormal();
					fNastaveni.ShowDialog();
				}
			}
			finally 
			{
				Uni.CrNormal();
				NastavNazvyTlacitek();  // Pokud se v nastaveni zmenily nazvy Tlacitek, je treba je zde znovu aktualizovat
			}
		}

		/// <summary>
		/// The terminal, default branch and default location shown on the form come from Db, so
		/// both displays are refreshed after this dialog closes, whether or not it threw.
		/// </summary>
		private void mNastaveniDb_Click(object sender, System.EventArgs e)
		{
			Uni.CrHodiny();
			try
			{
				using (NastaveniDbForm fNastaveniDb = new NastaveniDbForm())
				{
					Uni.CrNormal();
					fNastaveniDb.ShowDialog();
				}
			}
			finally 
			{
				Uni.CrNormal();
				UkazTerminal();
				UkazMisto();
			}
		}

		/// <summary>
		/// After the user picks a document and returns OK, the lines form opens on the picked
		/// vyb_Kod. No new document is created on this path.
		/// </summary>
		private void mProdejPreruseny_Click(object sender, System.EventArgs e)
		{
			try
			{
				PripravPrerusenyDoklad("Přerušené prodeje",Config.tdProdej);
				if (fDokladPreruseny.ShowDialog()==DialogResult.OK)
				{
					PripravRadkyDokladu("Prodej",Config.tdProdej,fDokladPreruseny.vyb_Kod);
					fDokladRadky.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
		}

		private void mObjednavkaPrerusena_Click(object sender, System.EventArgs e)
		{
			try
			{
				PripravPrerusenyDoklad("Přerušené objednávky",Config.tdObjednavka);
				if (fDokladPreruseny.ShowDialog()==DialogResult.OK)
				{
					PripravRadkyDokladu("Objednávka",Config.tdObjednavka,fDokladPreruseny.vyb_Kod);
					fDokladRadky.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
		}

		/// <summary>
		/// Asks before closing unless SmiRovnouZavrit is set; any answer other than Yes cancels the
		/// close.
		/// </summary>
		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!SmiRovnouZavrit)
			{
				if (Uni.Ptejse("Ukončit aplikaci Plant-IS?")!=DialogResult.Yes)
				{
					e.Cancel=true;
				}
			}
		}

		/// <summary>
		/// Manual toggle of the check that ImportujTabulku reads for every table.
		/// </summary>
		private void mUplnyImport_Click(object sender, System.EventArgs e)
		{
			mUplnyImport.Checked=!mUplnyImport.Checked;
		}

		/// <summary>
		/// Passes the current caption and the terminal number to Uni.PridejNadpis and shows the
		/// result; it runs at load and after the database settings dialog.
		/// </summary>
		private void UkazTerminal()
		{
			this.Text=Uni.PridejNadpis(this.Text, Db.Terminal.ToString());
		}

		/// <summary>
		/// Shows the DejJmenoPobocky and DejJmenoLokace results for Db.StdPobocka and Db.StdLokace,
		/// joined by a comma.
		/// </summary>
		private void UkazMisto()
		{
			eMisto.Text=Db.DejJmenoPobocky(Db.StdPobocka)+", "+Db.DejJmenoLokace(Db.StdPobocka,Db.StdLokace);
		}

		/// <summary>
		/// Disables mTestForm, then shows the terminal and location once the form loads.
		/// </summary>
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			this.mTestForm.Enabled=false;
			this.UkazTerminal();
			this.UkazMisto();
		}

		private void menuItem8_Click(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Follows the same path as mProdejNovy_Click, using Config.tdInventura.
		/// </summary>
		private void mInventuraNovy_Click(object sender, System.EventArgs e)  // PDA, Invent
		{
			try
			{
				PripravHlavickuDokladu("Inventura",Config.tdInventura);
				if (fDokladHlavicka.ShowDialog()==DialogResult.OK)
				{
					Db.VytvorDoklad(Config.tdInventura,Hlavni.Db.Terminal,fDokladHlavicka);
					PripravRadkyDokladu("Inventura",Config.tdInventura,fDokladHlavicka.CisloDokladu);
					fDokladRadky.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
		}

		private void mTestForm_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Exports without a message and then opens the send dialog. ExportujDoklady catches its
		/// own errors, so the dialog opens even after a failed export; the outer catch covers
		/// dialog creation and display.
		/// </summary>
		private void bExportAOdeslani_Click(object sender, System.EventArgs e)
		{
			try
			{
				Uni.CrHodiny();
				try
				{
					ExportujDoklady(false);
					if (fOdesilaniDat==null) fOdesilaniDat=new OdesilaniDatForm();
					Uni.CrNormal();
					fOdesilaniDat.ShowDialog();
				}
				finally
				{
					Uni.CrNormal();
				}
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
		}

		/// <summary>
		/// Follows the same resume path as mProdejPreruseny_Click, using Config.tdInventura.
		/// </summary>
		private void mInventuraPreruseny_Click(object sender, System.EventArgs e)
		{
			try
			{
				PripravPrerusenyDoklad("Přerušené inventury",Config.tdInventura);
				if (fDokladPreruseny.ShowDialog()==DialogResult.OK)
				{
					PripravRadkyDokladu("Inventura",Config.tdInventura,fDokladPreruseny.vyb_Kod);
					fDokladRadky.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
		}

		/// <summary>
		/// Follows the same path as mProdejNovy_Click, using Config.tdLikvidace.
		/// </summary>
		private void mLikvidaceNovy_Click(object sender, System.EventArgs e)
		{
			try
			{
				PripravHlavickuDokladu("Likvidace",Config.tdLikvidace);
				if (fDokladHlavicka.ShowDialog()==DialogResult.OK)
				{
					Db.VytvorDoklad(Config.tdLikvidace,Hlavni.Db.Terminal,fDokladHlavicka);
					PripravRadkyDokladu("Likvidace",Config.tdLikvidace,fDokladHlavicka.CisloDokladu);
					fDokladRadky.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
		}

		/// <summary>
		/// Follows the same resume path, using Config.tdLikvidace.
		/// </summary>
		private void mLikvidacePreruseny_Click(object sender, System.EventArgs e)
		{
			try
			{
				PripravPrerusenyDoklad("Přerušené likvidace",Config.tdLikvidace);
				if (fDokladPreruseny.ShowDialog()==DialogResult.OK)
				{
					PripravRadkyDokladu("Likvidace",Config.tdLikvidace,fDokladPreruseny.vyb_Kod);
					fDokladRadky.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
		}

		/// <summary>
		/// Follows the same path as mProdejNovy_Click, using Config.tdNabidka.
		/// </summary>
		private void mNabidkaNova_Click(object sender, System.EventArgs e)
		{
			try
			{
				PripravHlavickuDokladu("Nabídka",Config.tdNabidka);
				if (fDokladHlavicka.ShowDialog()==DialogResult.OK)
				{
					Db.VytvorDoklad(Config.tdNabidka,Hlavni.Db.Terminal,fDokladHlavicka);
					PripravRadkyDokladu("Nabídka",Config.tdNabidka,fDokladHlavicka.CisloDokladu);
					fDokladRadky.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
		}

		/// <summary>
		/// Follows the same resume path, using Config.tdNabidka.
		/// </summary>
		private void mNabidkaPrerusena_Click(object sender, System.EventArgs e)
		{
			try
			{
				PripravPrerusenyDoklad("Přerušené nabídky",Config.tdNabidka);
				if (fDokladPreruseny.ShowDialog()==DialogResult.OK)
				{
					PripravRadkyDokladu("Nabídka",Config.tdNabidka,fDokladPreruseny.vyb_Kod);
					fDokladRadky.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
		}

		/// <summary>
		/// Uses the tdProdej path, but PovolMaloobchodni(true) must come after
		/// PripravHlavickuDokladu, which always sets it to false on the shared form.
		/// </summary>
		private void mMaloProdejNovy_Click(object sender, System.EventArgs e)
		{
			try
			{
				PripravHlavickuDokladu("Prodej",Config.tdProdej);
				fDokladHlavicka.PovolMaloobchodni(true);
				if (fDokladHlavicka.ShowDialog()==DialogResult.OK)
				{
					Db.VytvorDoklad(Config.tdProdej,Hlavni.Db.Terminal,fDokladHlavicka);
					PripravRadkyDokladu("Prodej",Config.tdProdej,fDokladHlavicka.CisloDokladu);
					fDokladRadky.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
		}

		/// <summary>
		/// The function code is read at click time, so a change made in the settings takes effect
		/// on the next click.
		/// </summary>
		private void bTlacitko1_Click(object sender, System.EventArgs e)
		{
			ZpracujTlacitko(Config.Instance.Tlacitko1Funkce,sender, e);
		}

		/// <summary>
		/// Same as bTlacitko1_Click, using the code configured for the second button.
		/// </summary>
		private void bTlacitko2_Click(object sender, System.EventArgs e)
		{
			ZpracujTlacitko(Config.Instance.Tlacitko2Funkce,sender, e);
		}

		/// <summary>
		/// Follows the same path as mProdejNovy_Click, using Config.tdVydejka.
		/// </summary>
		private void mVydejkaNovy_Click(object sender, System.EventArgs e)
		{
			try
			{
				PripravHlavickuDokladu("Vydejka",Config.tdVydejka);
				if (fDokladHlavicka.ShowDialog()==DialogResult.OK)
				{
					Db.VytvorDoklad(Config.tdVydejka,Hlavni.Db.Terminal,fDokladHlavicka);
					PripravRadkyDokladu("Vydejka",Config.tdVydejka,fDokladHlavicka.CisloDokladu);
					fDokladRadky.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
		}

		/// <summary>
		/// Follows the same resume path, using Config.tdVydejka.
		/// </summary>
		private void mVydejkaPreruseny_Click(object sender, System.EventArgs e)
		{
			try
			{
				PripravPrerusenyDoklad("Přerušené výdejky",Config.tdVydejka);
				if (fDokladPreruseny.ShowDialog()==DialogResult.OK)
				{
					PripravRadkyDokladu("Vydejka",Config.tdVydejka,fDokladPreruseny.vyb_Kod);
					fDokladRadky.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				Uni.Nahlas(string.Format("Chyba: {0}", ex.ToString()));
			}
		}
	}
}
