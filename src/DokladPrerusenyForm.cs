/*
 * Lists this terminal's documents of one kind with Status 1 and returns the chosen one's Kod in
 * vyb_Kod. Nastav builds the query: the table name comes from UniDoklad.DruhDokladu2Tabulka with
 * "1" appended. For kinds with a customer, it also joins Odberat to show the customer's name. Each
 * Nastav call replaces both the data and the grid style, because the columns differ by kind. The
 * OK button and Enter in the grid pick the current row, while Esc and Storno cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;

namespace Belriren
{
	/// <summary>
	/// Dialog pro výběr přerušeného (neuzavřeného) dokladu tohoto terminálu.
	/// </summary>
	public class DokladPrerusenyForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.DataGrid grDoklady;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bStorno;
		private DataSet DokladyDataSet;
		protected DataGridTableStyle SloupceGridu;
		/// <summary>
		/// Meaningful only after DialogResult.OK; otherwise it keeps whatever value it had before.
		/// </summary>
		public int vyb_Kod;

		public DokladPrerusenyForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Empty until Nastav fills it, so OK pressed earlier finds no table and does nothing.
			DokladyDataSet = new DataSet();
		}

		/// <summary>
		/// Načte otevřené doklady (Status 1) daného druhu, u prodeje, objednávky a nabídky i se
		/// jménem odběratele.
		/// </summary>
		public void Nastav(string aNadpisOkna, short aDruhDokladu)
		{
			this.Text = aNadpisOkna;
			bool SOdberatelem = Config.Instance.DokladRozlisovatMaloobchodni(aDruhDokladu);
			string sql;
			// The LEFT OUTER JOIN keeps documents without a customer; for those, Jmeno1 is null.
			if (SOdberatelem)
				sql = "SELECT a.Kod, a.Datum, a.Popis, b.Jmeno1 FROM {0}1 a LEFT OUTER JOIN Odberat b on (b.Pobocka=a.OdberatelPobocka)and(b.Kod=a.OdberatelKod) WHERE (a.Terminal=?)and(a.Status=?) ORDER BY a.Kod";
			else
				sql = "SELECT a.Kod, a.Datum, a.Popis FROM {0}1 a WHERE (a.Terminal=?)and(a.Status=?) ORDER BY a.Kod";
			SqlCeDataAdapter da = new SqlCeDataAdapter(String.Format(sql, UniDoklad.DruhDokladu2Tabulka(aDruhDokladu)), MainForm.Hlavni.Db.Connection);
			// Parameters are added in the same order as the "?" placeholders, Terminal first and
			// then Status.
			da.SelectCommand.Parameters.Add("@Terminal", SqlDbType.SmallInt).Value = MainForm.Hlavni.Db.Terminal;
			da.SelectCommand.Parameters.Add("@Status", SqlDbType.SmallInt).Value = (short)1;
			// Sloupce se liší podle druhu dokladu, proto se data i styl gridu připravují znovu.
			DokladyDataSet = new DataSet();
			da.Fill(DokladyDataSet, "Doklady");

			SloupceGridu = new DataGridTableStyle();
			// Must equal the table name given to Fill ("Doklady"), or the grid will not apply
			// these columns.
			SloupceGridu.MappingName = "Doklady";
			SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Kod", "Číslo", 40));
			SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Datum", "Datum", 70));
			SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Popis", "Popis", 100));
			if (SOdberatelem) SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Jmeno1", "Odběratel", 100));
			// Cleared first so that a style from an earlier Nastav call, with the same mapping
			// name, does not stay alongside the new one.
			grDoklady.TableStyles.Clear();
			grDoklady.TableStyles.Add(SloupceGridu);
			grDoklady.DataSource = DokladyDataSet.Tables["Doklady"];
			grDoklady.Focus();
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
			this.grDoklady = new System.Windows.Forms.DataGrid();
			this.bOK = new System.Windows.Forms.Button();
			this.bStorno = new System.Windows.Forms.Button();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(4, 4);
			this.label1.Size = new System.Drawing.Size(220, 16);
			this.label1.Text = "Vyberte doklad:";
			// 
			// grDoklady
			// 
			this.grDoklady.Location = new System.Drawing.Point(0, 24);
			this.grDoklady.Size = new System.Drawing.Size(234, 197);
			this.grDoklady.Text = "dataGrid1";
			this.grDoklady.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.grDoklady_KeyPress);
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
			// DokladPrerusenyForm
			// 
			this.ClientSize = new System.Drawing.Size(234, 275);
			this.ControlBox = false;
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.grDoklady);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.bStorno);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Přerušené doklady";
			this.Load += new System.EventHandler(this.DokladPrerusenyForm_Load);

		}
		#endregion

		private void DokladPrerusenyForm_Load(object sender, System.EventArgs e)
		{
			if (Config.Instance.TypTerminalu == 2)
			{
				this.WindowState = FormWindowState.Maximized;
			}
			grDoklady.Focus();
		}

		private void bOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Bez vybraného dokladu zůstává dialog otevřený.
				if ((DokladyDataSet.Tables.Count > 0) && (grDoklady.CurrentRowIndex >= 0) && (DokladyDataSet.Tables[0].Rows.Count > 0))
				{
					// The grid's current row index is used directly as the index into the filled
					// table.
					DataRow r = DokladyDataSet.Tables[0].Rows[grDoklady.CurrentRowIndex];
					// The cast requires Kod to come back as a boxed int.
					vyb_Kod = (int)r["Kod"];
					DialogResult = DialogResult.OK;
				}
			}
			catch (Exception ex)
			{
				// Any error is shown in full, and the dialog stays open.
				Uni.Nahlas(ex.ToString());
			}
		}

		private void bStorno_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void grDoklady_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				e.Handled = true;
				// Enter runs the same selection as the OK button; the null event arguments are not
				// used there.
				bOK_Click(sender, null);
			}
			// Character 27 is Escape; it closes the dialog without a selection.
			if (e.KeyChar == (char)27)
			{
				e.Handled = true;
				DialogResult = DialogResult.Cancel;
			}
		}
	}
}
