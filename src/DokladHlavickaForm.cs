/*
 * Collects the header of a new document: number, date, description and, for kinds that keep them,
 * a customer and a discount. Nastav must run before the dialog is shown. It fetches the next free
 * number for the document kind and terminal, resets every field and shows or hides the customer
 * and discount controls. Enter in the customer box opens the shared Odberatele.Form picker. OK
 * parses the discount and closes the dialog, after which the caller reads the public fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Belriren
{
	/// <summary>
	/// Hlavička nového dokladu: číslo, datum, popis a u prodeje, objednávky a nabídky odběratel a
	/// sleva.
	/// </summary>
	public class DokladHlavickaForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lOdberatel;
		private System.Windows.Forms.Label lSleva;
		private System.Windows.Forms.Label eCislo;
		private System.Windows.Forms.Label eDatum;
		private System.Windows.Forms.Label eOdberatelUdaje;
		private System.Windows.Forms.TextBox ePopis;
		private System.Windows.Forms.TextBox eOdberatel;
		private System.Windows.Forms.TextBox eSleva;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bStorno;

		private string NadpisOkna;
		/// <summary>
		/// Kept so that PovolMaloobchodni, called after Nastav, can ask Config about the same kind
		/// again.
		/// </summary>
		private short DruhDokladu;
		private bool fMaloobchodni;
		/// <summary>
		/// Set by Nastav. bOK_Click parses the discount only when this is true; otherwise Sleva
		/// stays 0.
		/// </summary>
		private bool SOdberatelem;

		/// <summary>
		/// Results read by the caller after DialogResult.OK. CisloDokladu and Datum are fixed by
		/// Nastav. OdberatelPobocka and OdberatelKod change only through the picker, so they stay 0
		/// when no customer was chosen.
		/// </summary>
		public int CisloDokladu;
		public DateTime Datum;
		public string Popis;
		public short OdberatelPobocka;
		public int OdberatelKod;
		public decimal Sleva;

		public DokladHlavickaForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Připraví nový doklad daného druhu s dalším volným číslem.
		/// </summary>
		public void Nastav(string aNadpisOkna, short aDruhDokladu)
		{
			NadpisOkna = aNadpisOkna;
			DruhDokladu = aDruhDokladu;
			this.Text = NadpisOkna;
			// The number is looked up per document kind and terminal at the moment Nastav runs;
			// this form does not save it anywhere itself.
			CisloDokladu = MainForm.Hlavni.Db.ZjistiVolneCisloDokladu(DruhDokladu, MainForm.Hlavni.Db.Terminal);
			Datum = DateTime.Today;
			Popis = "";
			OdberatelPobocka = 0;
			OdberatelKod = 0;
			Sleva = 0;
			// eCislo and eDatum are labels, so the user cannot change the number or the date.
			eCislo.Text = CisloDokladu.ToString();
			eDatum.Text = Datum.ToShortDateString();
			ePopis.Text = "";
			eOdberatel.Text = "";
			eOdberatelUdaje.Text = "";
			eSleva.Text = "0";
			// Odběratele a slevu ukládají jen hlavičky prodeje, objednávky a nabídky.
			SOdberatelem = Config.Instance.DokladRozlisovatMaloobchodni(DruhDokladu);
			lOdberatel.Visible = SOdberatelem;
			eOdberatel.Visible = SOdberatelem;
			eOdberatelUdaje.Visible = SOdberatelem;
			lSleva.Visible = SOdberatelem;
			eSleva.Visible = SOdberatelem;
			ePopis.Focus();
		}

		/// <summary>
		/// Needs Nastav first, because it reuses NadpisOkna and DruhDokladu. The flag is stored for
		/// every kind, but the title changes only for kinds that keep a customer.
		/// </summary>
		public void PovolMaloobchodni(bool aMaloobchodni)
		{
			fMaloobchodni = aMaloobchodni;
			if (Config.Instance.DokladRozlisovatMaloobchodni(DruhDokladu))
			{
				this.Text = Uni.RozliseniProdeje(NadpisOkna, fMaloobchodni);
			}
		}

		/// <summary>
		/// The retail flag as the text that Uni.Boolean2Char produces.
		/// </summary>
		public string Maloobchodni
		{
			get
			{
				return Uni.Boolean2Char(fMaloobchodni);
			}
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
			this.eCislo = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.eDatum = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.ePopis = new System.Windows.Forms.TextBox();
			this.lOdberatel = new System.Windows.Forms.Label();
			this.eOdberatel = new System.Windows.Forms.TextBox();
			this.eOdberatelUdaje = new System.Windows.Forms.Label();
			this.lSleva = new System.Windows.Forms.Label();
			this.eSleva = new System.Windows.Forms.TextBox();
			this.bOK = new System.Windows.Forms.Button();
			this.bStorno = new System.Windows.Forms.Button();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(4, 6);
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.Text = "Číslo:";
			// 
			// eCislo
			// 
			this.eCislo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.eCislo.Location = new System.Drawing.Point(72, 6);
			this.eCislo.Size = new System.Drawing.Size(100, 16);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(4, 28);
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.Text = "Datum:";
			// 
			// eDatum
			// 
			this.eDatum.Location = new System.Drawing.Point(72, 28);
			this.eDatum.Size = new System.Drawing.Size(100, 16);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(4, 51);
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.Text = "Popis:";
			// 
			// ePopis
			// 
			this.ePopis.Location = new System.Drawing.Point(72, 50);
			this.ePopis.MaxLength = 50;
			this.ePopis.Size = new System.Drawing.Size(160, 20);
			this.ePopis.Text = "";
			this.ePopis.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ePole_KeyPress);
			// 
			// lOdberatel
			// 
			this.lOdberatel.Location = new System.Drawing.Point(4, 77);
			this.lOdberatel.Size = new System.Drawing.Size(64, 16);
			this.lOdberatel.Text = "Odběratel:";
			// 
			// eOdberatel
			// 
			this.eOdberatel.BackColor = System.Drawing.Color.Yellow;
			this.eOdberatel.Location = new System.Drawing.Point(72, 76);
			this.eOdberatel.Size = new System.Drawing.Size(160, 20);
			this.eOdberatel.Text = "";
			this.eOdberatel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.eOdberatel_KeyPress);
			// 
			// eOdberatelUdaje
			// 
			this.eOdberatelUdaje.Location = new System.Drawing.Point(4, 100);
			this.eOdberatelUdaje.Size = new System.Drawing.Size(228, 32);
			// 
			// lSleva
			// 
			this.lSleva.Location = new System.Drawing.Point(4, 139);
			this.lSleva.Size = new System.Drawing.Size(64, 16);
			this.lSleva.Text = "Sleva %:";
			// 
			// eSleva
			// 
			this.eSleva.Location = new System.Drawing.Point(72, 138);
			this.eSleva.Size = new System.Drawing.Size(56, 20);
			this.eSleva.Text = "0";
			this.eSleva.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ePole_KeyPress);
			// 
			// bOK
			// 
			this.bOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular);
			this.bOK.Location = new System.Drawing.Point(24, 232);
			this.bOK.Size = new System.Drawing.Size(80, 32);
			this.bOK.Text = "OK";
			this.bOK.Click += new System.EventHandler(this.bOK_Click);
			// 
			// bStorno
			// 
			this.bStorno.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular);
			this.bStorno.Location = new System.Drawing.Point(128, 232);
			this.bStorno.Size = new System.Drawing.Size(80, 32);
			this.bStorno.Text = "Storno";
			this.bStorno.Click += new System.EventHandler(this.bStorno_Click);
			// 
			// DokladHlavickaForm
			// 
			this.ClientSize = new System.Drawing.Size(234, 275);
			this.ControlBox = false;
			this.Controls.Add(this.ePopis);
			this.Controls.Add(this.eOdberatel);
			this.Controls.Add(this.eSleva);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.bStorno);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.eCislo);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.eDatum);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lOdberatel);
			this.Controls.Add(this.eOdberatelUdaje);
			this.Controls.Add(this.lSleva);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Hlavička dokladu";
			this.Load += new System.EventHandler(this.DokladHlavickaForm_Load);

		}
		#endregion

		/// <summary>
		/// Vybere odběratele podle zadaného textu a zobrazí jeho údaje.
		/// </summary>
		private void VyberOdberatele()
		{
			// The typed text goes to the shared picker as its starting value. If the picker is
			// cancelled, the earlier customer and its details stay.
			Odberatele.Form.Nastav(eOdberatel.Text);
			if (Odberatele.Form.ShowDialog() == DialogResult.OK)
			{
				OdberatelPobocka = Odberatele.Form.vyb_OdberatelPobocka;
				OdberatelKod = Odberatele.Form.vyb_OdberatelKod;
				eOdberatelUdaje.Text = MainForm.Hlavni.Db.ZjistiUdajeOOdberateli(OdberatelPobocka, OdberatelKod);
			}
		}

		private void ePole_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			Uni.FocusHandling(this, sender, e);
		}

		private void eOdberatel_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Enter with blank text does not open the picker. Every key, Enter included, is still
			// passed on to Uni.FocusHandling afterwards.
			if (e.KeyChar == '\r' && eOdberatel.Text.Trim() != "")
			{
				VyberOdberatele();
			}
			Uni.FocusHandling(this, sender, e);
		}

		private void bOK_Click(object sender, System.EventArgs e)
		{
			// Reset first, so a kind without a customer always returns 0.
			Sleva = 0;
			if (SOdberatelem)
			{
				try
				{
					// Convert.ToDecimal reads the text in the current culture. Any failure, such
					// as an empty box, is caught, and the dialog stays open with the field
					// selected.
					Sleva = Convert.ToDecimal(eSleva.Text);
				}
				catch
				{
					Uni.Nahlas("Sleva musí být číslo!");
					eSleva.Focus();
					eSleva.SelectAll();
					return;
				}
			}
			Popis = ePopis.Text;
			// Popis is copied only here, so a cancelled dialog leaves it as Nastav set it. Setting
			// DialogResult closes the modal dialog.
			DialogResult = DialogResult.OK;
		}

		private void bStorno_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void DokladHlavickaForm_Load(object sender, System.EventArgs e)
		{
			// Only terminal type 2 gets a maximized window.
			if (Config.Instance.TypTerminalu == 2)
			{
				WindowState = FormWindowState.Maximized;
			}
			ePopis.Focus();
		}
	}
}
