/*
 * A Windows CE settings dialog that shows the shared Config.Instance values on tabbed pages and
 * writes them back when the user confirms. When the form loads, every control is filled from
 * Config. On OK, the code checks the printer speed first, then copies each control back into
 * Config, saves it with UlozNastaveni and sets DialogResult to OK. Storno only sets DialogResult
 * to Cancel, so any edits in the controls are dropped and Config stays as it was. The stored
 * terminal type also decides whether the form gets a menu bar or opens maximized.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace Belriren
{
	public class NastaveniForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage pgCesty;
		private System.Windows.Forms.TabPage pgPrihlasovani;
		private System.Windows.Forms.TextBox eWebServerIntranet;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox eWebServerInternet;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox eUploadDir;
		private System.Windows.Forms.TextBox eDownloadDir;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox eWebDownloadUserName;
		private System.Windows.Forms.TextBox eWebDownloadPassword;
		private System.Windows.Forms.TextBox eWebUploadUserName;
		private System.Windows.Forms.TextBox eWebUploadPassword;
		private System.Windows.Forms.TabPage pgTerminal;
		private System.Windows.Forms.CheckBox eAutomatickyLokaci;
		private System.Windows.Forms.RadioButton eTerminalUnitech;
		private System.Windows.Forms.RadioButton eTerminalPsion;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.RadioButton eTerminalUnitechNovy;
		private System.Windows.Forms.Button bStorno;
    private System.Windows.Forms.CheckBox eZasobaSpec1;
    private System.Windows.Forms.CheckBox eZasobaSpec2;
    private System.Windows.Forms.CheckBox eZasobaSpec3;
    private System.Windows.Forms.CheckBox eZasobaPobocka;
    private System.Windows.Forms.TabPage pgZasoba;
    private System.Windows.Forms.TabPage pgTisk;
    private System.Windows.Forms.TextBox ePortTiskarny;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.ComboBox ePortTiskarnyRizeni;
    private System.Windows.Forms.TextBox ePortTiskarnyRychlost;
    private System.Windows.Forms.Label label11;
    private System.Windows.Forms.TabPage pgTlacitka;
    private System.Windows.Forms.Label label12;
    private System.Windows.Forms.Label label13;
    private System.Windows.Forms.ComboBox eTlacitko1Funkce;
    private System.Windows.Forms.ComboBox eTlacitko2Funkce;
    private System.Windows.Forms.CheckBox eZasobaRaditPodleVelikosti;
    /// <summary>
    /// Created in NastaveniForm_Load, not in InitializeComponent, and left null if that creation
    /// fails, which is why Dispose checks it for null.
    /// </summary>
    private InputPanel inputPanel1;

		public NastaveniForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes the input panel only when the form is being disposed and the panel was
			// actually created.
			if (disposing && inputPanel1 != null)
			{
				inputPanel1.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.bStorno = new System.Windows.Forms.Button();
            this.bOK = new System.Windows.Forms.Button();
            this.eWebUploadPassword = new System.Windows.Forms.TextBox();
            this.eWebUploadUserName = new System.Windows.Forms.TextBox();
            this.eWebDownloadPassword = new System.Windows.Forms.TextBox();
            this.eWebDownloadUserName = new System.Windows.Forms.TextBox();
            this.eDownloadDir = new System.Windows.Forms.TextBox();
            this.eUploadDir = new System.Windows.Forms.TextBox();
            this.eWebServerInternet = new System.Windows.Forms.TextBox();
            this.eWebServerIntranet = new System.Windows.Forms.TextBox();
            this.pgCesty = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.pgPrihlasovani = new System.Windows.Forms.TabPage();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.pgTisk = new System.Windows.Forms.TabPage();
            this.ePortTiskarnyRychlost = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.ePortTiskarnyRizeni = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.ePortTiskarny = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.pgTerminal = new System.Windows.Forms.TabPage();
            this.eTerminalUnitechNovy = new System.Windows.Forms.RadioButton();
            this.eAutomatickyLokaci = new System.Windows.Forms.CheckBox();
            this.eTerminalUnitech = new System.Windows.Forms.RadioButton();
            this.eTerminalPsion = new System.Windows.Forms.RadioButton();
            this.pgTlacitka = new System.Windows.Forms.TabPage();
            this.eTlacitko2Funkce = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.eTlacitko1Funkce = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.pgZasoba = new System.Windows.Forms.TabPage();
            this.eZasobaPobocka = new System.Windows.Forms.CheckBox();
            this.eZasobaSpec3 = new System.Windows.Forms.CheckBox();
            this.eZasobaSpec2 = new System.Windows.Forms.CheckBox();
            this.eZasobaSpec1 = new System.Windows.Forms.CheckBox();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.eZasobaRaditPodleVelikosti = new System.Windows.Forms.CheckBox();
            // 
            // bStorno
            // 
            this.bStorno.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular);
            this.bStorno.Location = new System.Drawing.Point(128, 232);
            this.bStorno.Size = new System.Drawing.Size(80, 24);
            this.bStorno.Text = "Storno";
            this.bStorno.Click += new System.EventHandler(this.bStorno_Click);
            // 
            // bOK
            // 
            this.bOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular);
            this.bOK.Location = new System.Drawing.Point(24, 232);
            this.bOK.Size = new System.Drawing.Size(80, 24);
            this.bOK.Text = "OK";
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // eWebUploadPassword
            // 
            this.eWebUploadPassword.Location = new System.Drawing.Point(12, 144);
            this.eWebUploadPassword.Size = new System.Drawing.Size(204, 20);
            this.eWebUploadPassword.Text = "";
            // 
            // eWebUploadUserName
            // 
            this.eWebUploadUserName.Location = new System.Drawing.Point(12, 104);
            this.eWebUploadUserName.Size = new System.Drawing.Size(204, 20);
            this.eWebUploadUserName.Text = "";
            // 
            // eWebDownloadPassword
            // 
            this.eWebDownloadPassword.Location = new System.Drawing.Point(12, 64);
            this.eWebDownloadPassword.Size = new System.Drawing.Size(204, 20);
            this.eWebDownloadPassword.Text = "";
            // 
            // eWebDownloadUserName
            // 
            this.eWebDownloadUserName.Location = new System.Drawing.Point(12, 24);
            this.eWebDownloadUserName.Size = new System.Drawing.Size(204, 20);
            this.eWebDownloadUserName.Text = "";
            // 
            // eDownloadDir
            // 
            this.eDownloadDir.Location = new System.Drawing.Point(12, 144);
            this.eDownloadDir.Size = new System.Drawing.Size(204, 20);
            this.eDownloadDir.Text = "";
            // 
            // eUploadDir
            // 
            this.eUploadDir.Location = new System.Drawing.Point(12, 104);
            this.eUploadDir.Size = new System.Drawing.Size(204, 20);
            this.eUploadDir.Text = "";
            // 
            // eWebServerInternet
            // 
            this.eWebServerInternet.Location = new System.Drawing.Point(12, 64);
            this.eWebServerInternet.Size = new System.Drawing.Size(204, 20);
            this.eWebServerInternet.Text = "";
            // 
            // eWebServerIntranet
            // 
            this.eWebServerIntranet.Location = new System.Drawing.Point(12, 24);
            this.eWebServerIntranet.Size = new System.Drawing.Size(204, 20);
            this.eWebServerIntranet.Text = "";
            // 
            // pgCesty
            // 
            this.pgCesty.Controls.Add(this.eWebServerIntranet);
            this.pgCesty.Controls.Add(this.label1);
            this.pgCesty.Controls.Add(this.label2);
            this.pgCesty.Controls.Add(this.eWebServerInternet);
            this.pgCesty.Controls.Add(this.label3);
            this.pgCesty.Controls.Add(this.eUploadDir);
            this.pgCesty.Controls.Add(this.eDownloadDir);
            this.pgCesty.Controls.Add(this.label4);
            this.pgCesty.Location = new System.Drawing.Point(4, 22);
            this.pgCesty.Size = new System.Drawing.Size(226, 174);
            this.pgCesty.Text = "Cesty";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(4, 8);
            this.label1.Size = new System.Drawing.Size(201, 16);
            this.label1.Text = "Webový server - LAN (uvnitř firmy):";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(4, 48);
            this.label2.Size = new System.Drawing.Size(201, 16);
            this.label2.Text = "Webový server - internet (zvenčí):";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(4, 88);
            this.label3.Size = new System.Drawing.Size(201, 16);
            this.label3.Text = "Soubory pro odeslání - upload:";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(4, 128);
            this.label4.Size = new System.Drawing.Size(201, 16);
            this.label4.Text = "Stažené soubory - download:";
            // 
            // pgPrihlasovani
            // 
            this.pgPrihlasovani.Controls.Add(this.eWebDownloadUserName);
            this.pgPrihlasovani.Controls.Add(this.label5);
            this.pgPrihlasovani.Controls.Add(this.label6);
            this.pgPrihlasovani.Controls.Add(this.eWebDownloadPassword);
            this.pgPrihlasovani.Controls.Add(this.label7);
            this.pgPrihlasovani.Controls.Add(this.eWebUploadUserName);
            this.pgPrihlasovani.Controls.Add(this.eWebUploadPassword);
            this.pgPrihlasovani.Controls.Add(this.label8);
            this.pgPrihlasovani.Location = new System.Drawing.Point(4, 22);
            this.pgPrihlasovani.Size = new System.Drawing.Size(226, 174);
            this.pgPrihlasovani.Text = "Přihlašování";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(4, 8);
            this.label5.Size = new System.Drawing.Size(201, 16);
            this.label5.Text = "Stahování (download) - uživatel:";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(4, 48);
            this.label6.Size = new System.Drawing.Size(201, 16);
            this.label6.Text = "Stahování (download) - heslo:";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(4, 88);
            this.label7.Size = new System.Drawing.Size(201, 16);
            this.label7.Text = "Odesílání (upload) - uživatel:";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(4, 128);
            this.label8.Size = new System.Drawing.Size(201, 16);
            this.label8.Text = "Odesílání (upload) - heslo:";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.pgCesty);
            this.tabControl1.Controls.Add(this.pgTisk);
            this.tabControl1.Controls.Add(this.pgTerminal);
            this.tabControl1.Controls.Add(this.pgTlacitka);
            this.tabControl1.Controls.Add(this.pgPrihlasovani);
            this.tabControl1.Controls.Add(this.pgZasoba);
            this.tabControl1.Location = new System.Drawing.Point(0, 24);
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(234, 200);
            // 
            // pgTisk
            // 
            this.pgTisk.Controls.Add(this.ePortTiskarnyRychlost);
            this.pgTisk.Controls.Add(this.label11);
            this.pgTisk.Controls.Add(this.ePortTiskarnyRizeni);
            this.pgTisk.Controls.Add(this.label10);
            this.pgTisk.Controls.Add(this.ePortTiskarny);
            this.pgTisk.Controls.Add(this.label9);
            this.pgTisk.Location = new System.Drawing.Point(4, 22);
            this.pgTisk.Size = new System.Drawing.Size(226, 174);
            this.pgTisk.Text = "Tisk";
            // 
            // ePortTiskarnyRychlost
            // 
            this.ePortTiskarnyRychlost.Location = new System.Drawing.Point(16, 112);
            this.ePortTiskarnyRychlost.Size = new System.Drawing.Size(204, 20);
            this.ePortTiskarnyRychlost.Text = "";
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(8, 96);
            this.label11.Size = new System.Drawing.Size(201, 16);
            this.label11.Text = "Rychlost komunikace:";
            // 
            // ePortTiskarnyRizeni
            // 
            this.ePortTiskarnyRizeni.Items.Add("žádné");
            this.ePortTiskarnyRizeni.Items.Add("Xon/Xoff");
            this.ePortTiskarnyRizeni.Items.Add("CTS/RTS");
            this.ePortTiskarnyRizeni.Items.Add("DSR/DTR");
            this.ePortTiskarnyRizeni.Location = new System.Drawing.Point(16, 72);
            this.ePortTiskarnyRizeni.Size = new System.Drawing.Size(200, 21);
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(8, 56);
            this.label10.Size = new System.Drawing.Size(200, 20);
            this.label10.Text = "Řízení komunikace:";
            // 
            // ePortTiskarny
            // 
            this.ePortTiskarny.Location = new System.Drawing.Point(15, 32);
            this.ePortTiskarny.Size = new System.Drawing.Size(204, 20);
            this.ePortTiskarny.Text = "";
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(8, 16);
            this.label9.Size = new System.Drawing.Size(201, 16);
            this.label9.Text = "Port tiskárny (např. COM8:):";
            // 
            // pgTerminal
            // 
            this.pgTerminal.Controls.Add(this.eZasobaRaditPodleVelikosti);
            this.pgTerminal.Controls.Add(this.eTerminalUnitechNovy);
            this.pgTerminal.Controls.Add(this.eAutomatickyLokaci);
            this.pgTerminal.Controls.Add(this.eTerminalUnitech);
            this.pgTerminal.Controls.Add(this.eTerminalPsion);
            this.pgTerminal.Location = new System.Drawing.Point(4, 22);
            this.pgTerminal.Size = new System.Drawing.Size(226, 174);
            this.pgTerminal.Text = "Terminál";
            // 
            // eTerminalUnitechNovy
            // 
            this.eTerminalUnitechNovy.Location = new System.Drawing.Point(5, 45);
            this.eTerminalUnitechNovy.Size = new System.Drawing.Size(160, 16);
            this.eTerminalUnitechNovy.Text = "Unitech - nový";
            // 
            // eAutomatickyLokaci
            // 
            this.eAutomatickyLokaci.Location = new System.Drawing.Point(0, 104);
            this.eAutomatickyLokaci.Size = new System.Drawing.Size(216, 16);
            this.eAutomatickyLokaci.Text = "Doplňovat lokaci podle zásoby";
            // 
            // eTerminalUnitech
            // 
            this.eTerminalUnitech.Location = new System.Drawing.Point(5, 25);
            this.eTerminalUnitech.Size = new System.Drawing.Size(160, 16);
            this.eTerminalUnitech.Text = "Unitech - starší";
            // 
            // eTerminalPsion
            // 
            this.eTerminalPsion.Checked = true;
            this.eTerminalPsion.Location = new System.Drawing.Point(5, 8);
            this.eTerminalPsion.Size = new System.Drawing.Size(160, 16);
            this.eTerminalPsion.Text = "Psion";
            // 
            // pgTlacitka
            // 
            this.pgTlacitka.Controls.Add(this.eTlacitko2Funkce);
            this.pgTlacitka.Controls.Add(this.label13);
            this.pgTlacitka.Controls.Add(this.eTlacitko1Funkce);
            this.pgTlacitka.Controls.Add(this.label12);
            this.pgTlacitka.Location = new System.Drawing.Point(4, 22);
            this.pgTlacitka.Size = new System.Drawing.Size(226, 174);
            this.pgTlacitka.Text = "Tlačítka";
            // 
            // eTlacitko2Funkce
            // 
            this.eTlacitko2Funkce.Items.Add("prodej");
            this.eTlacitko2Funkce.Items.Add("objednávka");
            this.eTlacitko2Funkce.Items.Add("maloobchodní prodej");
            this.eTlacitko2Funkce.Location = new System.Drawing.Point(17, 85);
            this.eTlacitko2Funkce.Size = new System.Drawing.Size(200, 21);
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(9, 69);
            this.label13.Size = new System.Drawing.Size(200, 20);
            this.label13.Text = "2. tlačítko hlavní obrazovky:";
            // 
            // eTlacitko1Funkce
            // 
            this.eTlacitko1Funkce.Items.Add("prodej");
            this.eTlacitko1Funkce.Items.Add("objednávka");
            this.eTlacitko1Funkce.Items.Add("maloobchodní prodej");
            this.eTlacitko1Funkce.Location = new System.Drawing.Point(16, 32);
            this.eTlacitko1Funkce.Size = new System.Drawing.Size(200, 21);
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(8, 16);
            this.label12.Size = new System.Drawing.Size(200, 20);
            this.label12.Text = "1. tlačítko hlavní obrazovky:";
            // 
            // pgZasoba
            // 
            this.pgZasoba.Controls.Add(this.eZasobaPobocka);
            this.pgZasoba.Controls.Add(this.eZasobaSpec3);
            this.pgZasoba.Controls.Add(this.eZasobaSpec2);
            this.pgZasoba.Controls.Add(this.eZasobaSpec1);
            this.pgZasoba.Location = new System.Drawing.Point(4, 22);
            this.pgZasoba.Size = new System.Drawing.Size(226, 174);
            this.pgZasoba.Text = "Zásoba";
            // 
            // eZasobaPobocka
            // 
            this.eZasobaPobocka.Location = new System.Drawing.Point(8, 64);
            this.eZasobaPobocka.Size = new System.Drawing.Size(216, 16);
            this.eZasobaPobocka.Text = "Zobrazit sloupec Středisko";
            // 
            // eZasobaSpec3
            // 
            this.eZasobaSpec3.Location = new System.Drawing.Point(8, 48);
            this.eZasobaSpec3.Size = new System.Drawing.Size(216, 16);
            this.eZasobaSpec3.Text = "Zobrazit sloupec Spec. 3";
            // 
            // eZasobaSpec2
            // 
            this.eZasobaSpec2.Location = new System.Drawing.Point(8, 32);
            this.eZasobaSpec2.Size = new System.Drawing.Size(216, 16);
            this.eZasobaSpec2.Text = "Zobrazit sloupec Spec. 2";
            // 
            // eZasobaSpec1
            // 
            this.eZasobaSpec1.Location = new System.Drawing.Point(8, 16);
            this.eZasobaSpec1.Size = new System.Drawing.Size(216, 16);
            this.eZasobaSpec1.Text = "Zobrazit sloupec Spec. 1";
            // 
            // eZasobaRaditPodleVelikosti
            // 
            this.eZasobaRaditPodleVelikosti.Location = new System.Drawing.Point(0, 136);
            this.eZasobaRaditPodleVelikosti.Size = new System.Drawing.Size(216, 16);
            this.eZasobaRaditPodleVelikosti.Text = "V zásobě řadit podle velikosti";
            // 
            // NastaveniForm
            // 
            this.ClientSize = new System.Drawing.Size(234, 294);
            this.ControlBox = false;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.bStorno);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "Základní nastavení";
            this.Load += new System.EventHandler(this.NastaveniForm_Load);

		}
		#endregion

		private void NastaveniForm_Load(object sender, System.EventArgs e)
		{
			// Any failure to create the soft input panel is swallowed, so the dialog still opens
			// on a device without one; inputPanel1 then stays null.
			try
			{
				inputPanel1 = new InputPanel();
			}
			catch
			{
			}

			// Terminal type 1 attaches mainMenu1 as the form's menu; every other value maximizes
			// the window instead.
			if (Config.Instance.TypTerminalu == 1)
			{
				Menu = mainMenu1;
			}
			else
			{
				WindowState = FormWindowState.Maximized;
			}

			eWebServerIntranet.Text = Config.Instance.WebServerIntranet;
			eWebServerInternet.Text = Config.Instance.WebServerInternet;
			
			eUploadDir.Text = Config.Instance.UploadDir;
			eDownloadDir.Text = Config.Instance.DownloadDir;
			
			eWebUploadUserName.Text = Config.Instance.WebUploadUserName;
			eWebUploadPassword.Text = Config.Instance.WebUploadPassword;
			eWebDownloadUserName.Text = Config.Instance.WebDownloadUserName;
			eWebDownloadPassword.Text = Config.Instance.WebDownloadPassword;

			// Maps the stored number to a radio button: 2 is the newer Unitech, 1 the older
			// Unitech, and any other value, 0 included, falls back to Psion. The three buttons
			// share pgTerminal, so checking one clears the others.
			switch (Config.Instance.TypTerminalu)
			{
				case 2:
					eTerminalUnitechNovy.Checked = true;
					break;
				
				case 1:
					eTerminalUnitech.Checked = true;
					break;
				
				default:
					eTerminalPsion.Checked = true;
					break;
			}

			eAutomatickyLokaci.Checked = Config.Instance.AutomatickyDoplnovatLokaciPodleZasoby;
      eZasobaRaditPodleVelikosti.Checked = Config.Instance.ZasobaRaditPodleVelikosti;

			ePortTiskarny.Text = Config.Instance.PortTiskarny;
			// SelectedIndex accepts only -1 or an index of one of the four flow-control items, 0
			// to 3, so the stored value must stay in that range. The same rule holds for the two
			// button combos below, which have three items each (0 to 2).
			ePortTiskarnyRizeni.SelectedIndex = Config.Instance.PortTiskarnyRizeni;
			ePortTiskarnyRychlost.Text = Convert.ToString(Config.Instance.PortTiskarnyRychlost);

			eZasobaSpec1.Checked = Config.Instance.ZasobaSpec1;
			eZasobaSpec2.Checked = Config.Instance.ZasobaSpec2;
			eZasobaSpec3.Checked = Config.Instance.ZasobaSpec3;
			eZasobaPobocka.Checked = Config.Instance.ZasobaPobocka;

			eTlacitko1Funkce.SelectedIndex = Config.Instance.Tlacitko1Funkce;
			eTlacitko2Funkce.SelectedIndex = Config.Instance.Tlacitko2Funkce;
		}

		private void bOK_Click(object sender, System.EventArgs e)
		{
			// Convert.ToUInt32 throws on empty, non-numeric, negative or too-large text. The speed
			// is read first, so such a value is reported and nothing is changed or saved.
			uint Rychlost;
			try
			{
				Rychlost = Convert.ToUInt32(ePortTiskarnyRychlost.Text);
			}
			catch
			{
				Uni.Nahlas("Rychlost komunikace musí být číslo!");
				return;
			}

			// Text fields are trimmed before they are stored, passwords included, so leading and
			// trailing spaces never reach Config.
			Config.Instance.WebServerIntranet = eWebServerIntranet.Text.Trim();
			Config.Instance.WebServerInternet = eWebServerInternet.Text.Trim();
			
			Config.Instance.UploadDir = eUploadDir.Text.Trim();
			Config.Instance.DownloadDir = eDownloadDir.Text.Trim();
			
			Config.Instance.WebUploadUserName = eWebUploadUserName.Text.Trim();
			Config.Instance.WebUploadPassword = eWebUploadPassword.Text.Trim();
			Config.Instance.WebDownloadUserName = eWebDownloadUserName.Text.Trim();
			Config.Instance.WebDownloadPassword = eWebDownloadPassword.Text.Trim();

			// Starts from 0 (Psion), and a checked Unitech radio button overrides it. Because the
			// buttons are exclusive, at most one of the two ifs applies, which makes the mapping
			// match the switch in NastaveniForm_Load.
			Config.Instance.TypTerminalu = 0;

			if (eTerminalUnitechNovy.Checked)
				Config.Instance.TypTerminalu = 2;

			if (eTerminalUnitech.Checked)
				Config.Instance.TypTerminalu = 1;

			Config.Instance.AutomatickyDoplnovatLokaciPodleZasoby = eAutomatickyLokaci.Checked;
      Config.Instance.ZasobaRaditPodleVelikosti = eZasobaRaditPodleVelikosti.Checked;

			Config.Instance.PortTiskarny = ePortTiskarny.Text.Trim();
			// An empty selection stores -1, which NastaveniForm_Load can set back as
			// SelectedIndex.
			Config.Instance.PortTiskarnyRizeni = ePortTiskarnyRizeni.SelectedIndex;
			Config.Instance.PortTiskarnyRychlost = Rychlost;

      Config.Instance.ZasobaSpec1 = eZasobaSpec1.Checked;
      Config.Instance.ZasobaSpec2 = eZasobaSpec2.Checked;
      Config.Instance.ZasobaSpec3 = eZasobaSpec3.Checked;
      Config.Instance.ZasobaPobocka = eZasobaPobocka.Checked;

      Config.Instance.Tlacitko1Funkce = eTlacitko1Funkce.SelectedIndex;
      Config.Instance.Tlacitko2Funkce = eTlacitko2Funkce.SelectedIndex;

			// The save runs only after every field has been assigned. DialogResult is set after
			// it, so if UlozNastaveni throws, the dialog result is never set to OK.
			Config.Instance.UlozNastaveni();

			DialogResult = DialogResult.OK;
		}

		private void bStorno_Click(object sender, System.EventArgs e)
		{
			// Nothing is written to Config here; values changed in the controls are lost.
			DialogResult = DialogResult.Cancel;
		}
	}
}
