/*
 * Dialog for editing the database settings: the default branch and location pair, and the terminal
 * number. On Load it copies the current values from MainForm.Hlavni.Db into the form. The location
 * button opens the shared LokaceForm, and a pick accepted there replaces the pair held in the
 * form. OK writes all three values back and calls ZapisDbNastaveni. Storno closes the dialog
 * without touching Db.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Belriren
{
	public class NastaveniDbForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button bLokace;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox eTerminal;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bStorno;
        private System.Windows.Forms.Label label1;

		/// <summary>
		/// Pending branch and location; Db receives them only in ZapisNastaveni, so a picked pair
		/// is lost if the dialog is cancelled.
		/// </summary>
		private short AktPobocka;
		private short AktLokace;

		public NastaveniDbForm()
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
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.label1 = new System.Windows.Forms.Label();
            this.bLokace = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.eTerminal = new System.Windows.Forms.TextBox();
            this.bOK = new System.Windows.Forms.Button();
            this.bStorno = new System.Windows.Forms.Button();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Size = new System.Drawing.Size(208, 16);
            this.label1.Text = "Pracovní středisko a lokace:";
            // 
            // bLokace
            // 
            this.bLokace.Location = new System.Drawing.Point(8, 24);
            this.bLokace.Size = new System.Drawing.Size(216, 24);
            this.bLokace.Text = "button1";
            this.bLokace.Click += new System.EventHandler(this.bLokace_Click);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 64);
            this.label2.Size = new System.Drawing.Size(157, 16);
            this.label2.Text = "Jedinečné číslo terminálu:";
            // 
            // eTerminal
            // 
            this.eTerminal.Location = new System.Drawing.Point(168, 60);
            this.eTerminal.Size = new System.Drawing.Size(56, 20);
            this.eTerminal.Text = "textBox1";
            // 
            // bOK
            // 
            this.bOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular);
            this.bOK.Location = new System.Drawing.Point(24, 216);
            this.bOK.Size = new System.Drawing.Size(80, 40);
            this.bOK.Text = "OK";
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // bStorno
            // 
            this.bStorno.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular);
            this.bStorno.Location = new System.Drawing.Point(128, 216);
            this.bStorno.Size = new System.Drawing.Size(80, 40);
            this.bStorno.Text = "Storno";
            this.bStorno.Click += new System.EventHandler(this.bStorno_Click);
            // 
            // NastaveniDbForm
            // 
            this.ClientSize = new System.Drawing.Size(234, 275);
            this.ControlBox = false;
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.eTerminal);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.bLokace);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.bStorno);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "Nastavení - databáze";
            this.Load += new System.EventHandler(this.NastaveniDbForm_Load);

		}
		#endregion

		//--- Operace nad daty ---

		/// <summary>
		/// Zobraz nazev aktualne vybrane pobocky a lokace.
		/// </summary>
		private void UkazLokaci()
		{
			// Both names are looked up again on every call, which happens after loading and after
			// each accepted pick in the location dialog.
			bLokace.Text = MainForm.Hlavni.Db.DejJmenoPobocky(AktPobocka) + ", " + MainForm.Hlavni.Db.DejJmenoLokace(AktPobocka,AktLokace);
		}

		/// <summary>
		/// Nacti informace do Editacniho formulare.
		/// </summary>
		private void NactiNastaveni()
		{
			AktPobocka = MainForm.Hlavni.Db.StdPobocka;
			AktLokace = MainForm.Hlavni.Db.StdLokace;
			UkazLokaci();
			eTerminal.Text = MainForm.Hlavni.Db.Terminal.ToString();
		}

		/// <summary>
		/// Uloz informace z Editacniho Formulare.
		/// </summary>
		private void ZapisNastaveni()
		{
			// The terminal number is converted before any Db field is assigned, so a bad entry
			// changes nothing; for example "40000" exceeds the short maximum of 32767 and throws
			// OverflowException here.
			MainForm.Hlavni.Db.Terminal = Convert.ToInt16(eTerminal.Text);
			MainForm.Hlavni.Db.StdPobocka = AktPobocka;
            MainForm.Hlavni.Db.StdLokace = AktLokace;
            MainForm.Hlavni.Db.ZapisDbNastaveni();
		}

		//--- Obsluha udalosti ---

		private void bStorno_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void bOK_Click(object sender, System.EventArgs e)
		{
			// Settings are saved before DialogResult is set, so an exception while saving leaves
			// the dialog open. A terminal number that is not a short whole number is reported.
			try
			{
				ZapisNastaveni();
			}
			catch (Exception v) when (v is FormatException || v is OverflowException)
			{
				Uni.Nahlas("Číslo terminálu musí být celé číslo!");
				eTerminal.Focus();
				eTerminal.SelectAll();
				return;
			}
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Zobraz dialog pro vyber LOKACE.
		/// </summary>
		private void bLokace_Click(object sender, System.EventArgs e)
		{
			// LokaceForm.Form is one shared instance; Nastav preselects the current pair, and if
			// that dialog is not closed with OK the pending values stay as they were.
			LokaceForm.Form.Nastav(AktPobocka,AktLokace);
			if (LokaceForm.Form.ShowDialog() == DialogResult.OK)
			{
				AktPobocka = LokaceForm.Form.vyb_Pobocka;
				AktLokace = LokaceForm.Form.vyb_Lokace;
				UkazLokaci();
			}
		}

		private void NastaveniDbForm_Load(object sender, System.EventArgs e)
		{
			if (Config.Instance.TypTerminalu == 2) 
			{
				WindowState = FormWindowState.Maximized;				
			}
			// Values are read from Db each time Load fires, so the form always starts from the
			// saved settings.
			NactiNastaveni();
			bLokace.Focus();
		}
	}
}
