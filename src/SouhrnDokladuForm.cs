/*
 * Displays totals for one document. Nastav runs five SQL aggregates over the document's item
 * table, limited to the current terminal and the document number, and writes the results into the
 * value labels beside the static captions. The form is reached through the lazily created shared
 * Instance, so Nastav must be called before each showing to replace the previous document's
 * figures. The close button ends the dialog with an OK result.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Belriren
{
	/// <summary>
	/// Formulář zobrazující souhrn nad dokladem.
	/// </summary>
	public class SouhrnDokladuForm : Form
	{
		private Button bZavrit;
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private Label label5;
		private Label eHodnota;
		private Label eMnozstvi;
		private Label ePocet;
		private Label ePocetVoziku;
		private Label ePocetChybnych; //pocet nezapocitanych

		/// <summary>
		/// Holds the single form that Instance creates on first use; the shown code never clears
		/// it.
		/// </summary>
		private static SouhrnDokladuForm fForm=null;

		#region Konstrukce/destrukce

		public SouhrnDokladuForm()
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

		public static SouhrnDokladuForm Instance 
		{get
		 { 
		   if (fForm==null)
		   { 
			fForm=new SouhrnDokladuForm();
		   }
           return fForm; 
		 }
		}

		#endregion

		#region Metody

		/// <summary>
		/// Nastaví atributy souhrnu dokladu.
		/// </summary>
		/// <param name="aDruhDokladu">Druh dokladu.</param>
		/// <param name="aCisloDokladu">Číslo dokladu.</param>
		public void Nastav(short aDruhDokladu, int aCisloDokladu)
		{
			string sql;
			// This filter is appended to every query. aDruhDokladu only chooses the table name,
			// and the terminal value comes from the database object.
			string whereklausule=string.Format(" WHERE (a.Terminal={0})and(a.Kod={1})",MainForm.Hlavni.Db.Terminal,aCisloDokladu);
			// A row counts toward the cart total only when both load values are positive and not
			// null. An item with no matching ZboziDet or SpecZbozi row gets nulls from the outer
			// joins and so falls outside it.
			string zapocitat="(c.NalozeniCCPlata>0)and(c.NalozeniCCPlata IS NOT NULL)and(b.NalozeniCCVoziku>0)and(b.NalozeniCCVoziku IS NOT NULL)";
			string tabulka=UniDoklad.DruhDokladu2Tabulka(aDruhDokladu);

			//získej informace o vozících
			sql="SELECT CONVERT(numeric(14,4),SUM(a.Mnozstvi*b.NalozeniCCVoziku/c.NalozeniCCPlata)) FROM "+tabulka + "2 a " +
				 " LEFT OUTER JOIN ZboziDet b on (b.Pobocka=a.ZboziDetPobocka)and(b.Kod=a.ZboziDetKod)" +
				 " LEFT OUTER JOIN SpecZbozi c on (c.Kod=b.Spec1)" + whereklausule+ "and"+zapocitat;
			// Each counted row adds Mnozstvi*NalozeniCCVoziku/NalozeniCCPlata, for example 10*4/2
			// = 20, and the summed result is divided by 100 before display.
			decimal vozik = MainForm.Hlavni.Db.QueryDecimal(sql)/100;

			//získej informace o nezapocitane
			sql="SELECT CONVERT(integer,COUNT(a.Kod)) FROM "+tabulka + "2 a " +
				" LEFT OUTER JOIN ZboziDet b on (b.Pobocka=a.ZboziDetPobocka)and(b.Kod=a.ZboziDetKod)" +
				" LEFT OUTER JOIN SpecZbozi c on (c.Kod=b.Spec1)" + whereklausule + "and(not("+zapocitat+"))";
			// Any null makes the condition false rather than unknown, so its negation is true
			// there. Every item row therefore lands in exactly one of the two queries, and this
			// count is the rows left out of the cart total.
			int chybne = MainForm.Hlavni.Db.QueryInt(sql);
    
			//získej hodnotu dokladu
			sql="SELECT CONVERT(numeric(14,4),SUM(a.CelkCena)) FROM "+tabulka  + "2 a" + whereklausule;
			decimal hodnota=MainForm.Hlavni.Db.QueryDecimal(sql);

			//získej množství dokladu
			sql="SELECT CONVERT(numeric(14,4),SUM(a.Mnozstvi)) FROM "+tabulka  + "2 a" + whereklausule;
			decimal mnozstvi=MainForm.Hlavni.Db.QueryDecimal(sql);

			//získej počet položek dokladu
			sql="SELECT CONVERT(integer,COUNT(a.Kod)) FROM "+tabulka + "2 a" + whereklausule;
			int pocet =MainForm.Hlavni.Db.QueryInt(sql);

			//zobraz příslušné informace
			eHodnota.Text=string.Format("{0:f2}",hodnota);
			eMnozstvi.Text=string.Format("{0}",mnozstvi);
			ePocet.Text=string.Format("{0}",pocet);
			ePocetVoziku.Text=string.Format("{0:f2}",vozik);
			ePocetChybnych.Text=string.Format("{0}",chybne);

		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.bZavrit = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.eHodnota = new System.Windows.Forms.Label();
			this.eMnozstvi = new System.Windows.Forms.Label();
			this.ePocet = new System.Windows.Forms.Label();
			this.ePocetVoziku = new System.Windows.Forms.Label();
			this.ePocetChybnych = new System.Windows.Forms.Label();
			// 
			// bZavrit
			// 
			this.bZavrit.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.bZavrit.Location = new System.Drawing.Point(60, 211);
			this.bZavrit.Size = new System.Drawing.Size(120, 48);
			this.bZavrit.Text = "Zavřít";
			this.bZavrit.Click += new System.EventHandler(this.bZavrit_Click);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(4, 16);
			this.label1.Size = new System.Drawing.Size(120, 24);
			this.label1.Text = "Hodnota:";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular);
			this.label2.Location = new System.Drawing.Point(4, 48);
			this.label2.Size = new System.Drawing.Size(120, 24);
			this.label2.Text = "Množství:";
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular);
			this.label3.Location = new System.Drawing.Point(4, 80);
			this.label3.Size = new System.Drawing.Size(120, 24);
			this.label3.Text = "Počet položek:";
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.label4.Location = new System.Drawing.Point(4, 128);
			this.label4.Size = new System.Drawing.Size(120, 24);
			this.label4.Text = "Počet vozíků:";
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular);
			this.label5.Location = new System.Drawing.Point(4, 160);
			this.label5.Size = new System.Drawing.Size(120, 24);
			this.label5.Text = "Nezapočítané:";
			// 
			// eHodnota
			// 
			this.eHodnota.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.eHodnota.Location = new System.Drawing.Point(132, 16);
			this.eHodnota.Size = new System.Drawing.Size(96, 24);
			this.eHodnota.Text = "x";
			this.eHodnota.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// eMnozstvi
			// 
			this.eMnozstvi.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular);
			this.eMnozstvi.Location = new System.Drawing.Point(132, 48);
			this.eMnozstvi.Size = new System.Drawing.Size(96, 24);
			this.eMnozstvi.Text = "x";
			this.eMnozstvi.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ePocet
			// 
			this.ePocet.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular);
			this.ePocet.Location = new System.Drawing.Point(132, 80);
			this.ePocet.Size = new System.Drawing.Size(96, 24);
			this.ePocet.Text = "x";
			this.ePocet.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ePocetVoziku
			// 
			this.ePocetVoziku.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.ePocetVoziku.Location = new System.Drawing.Point(132, 128);
			this.ePocetVoziku.Size = new System.Drawing.Size(96, 24);
			this.ePocetVoziku.Text = "x";
			this.ePocetVoziku.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ePocetChybnych
			// 
			this.ePocetChybnych.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular);
			this.ePocetChybnych.Location = new System.Drawing.Point(132, 160);
			this.ePocetChybnych.Size = new System.Drawing.Size(96, 24);
			this.ePocetChybnych.Text = "x";
			this.ePocetChybnych.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// SouhrnDokladuForm
			// 
			this.ClientSize = new System.Drawing.Size(234, 275);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.bZavrit);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.eHodnota);
			this.Controls.Add(this.eMnozstvi);
			this.Controls.Add(this.ePocet);
			this.Controls.Add(this.ePocetVoziku);
			this.Controls.Add(this.ePocetChybnych);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Souhrnné informace o dokladu";
		}
		#endregion

		#region Události

		private void bZavrit_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult ends the modal display with an OK result.
			this.DialogResult=DialogResult.OK;
		}

		#endregion
	}
}
