/*
 * Customer picker. The user types a code prefix, a name fragment or both. Enter then runs a
 * positional-parameter SQL CE query over Odberat and binds the result to the grid. Enter in the
 * grid or OK copies Pobocka and Kod of the current row into the vyb_ fields and closes with OK.
 * One lazily created instance is reused through Form, so the DataSet, grid style and search text
 * persist between uses; Nastav prepares that instance before it is shown.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;

namespace Belriren
{
	public class Odberatele : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox eHlKod;
		private System.Windows.Forms.TextBox eHlJmeno;
		private System.Windows.Forms.DataGrid grOdberatele;
		private System.Windows.Forms.Label label2;
		private DataSet OdbDataSet;
		protected DataGridTableStyle SloupceGridu;
		/// <summary>
		/// Set only when a row is accepted, so callers should read them only after DialogResult.OK;
		/// otherwise they keep the previous selection.
		/// </summary>
		public short vyb_OdberatelPobocka;
		public int vyb_OdberatelKod;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bStorno;

		public Odberatele()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			OdbDataSet = new DataSet();
		}

		public void Nastav(string aHlKod)
		{
			eHlJmeno.Text = "";
			// "." means start with an empty code; any other value is trimmed, so " AB " becomes
			// "AB", which passes MaCoHledat and searches at once.
			if (aHlKod == ".")
			{
				eHlKod.Text = "";
			}
			else
			{
				eHlKod.Text = aHlKod.Trim();
			}
			eHlKod.Focus();
			// The caret goes to the end so further typing appends to the prefilled code.
			eHlKod.SelectionStart = eHlKod.Text.Length;
			if (MaCoHledat())
			{
				VyhledejOdberatele();
				PrepniFocusPodleVysledku();
			}
		}

		/// <summary>
		/// Shared instance created on first access and reused by every caller afterwards.
		/// </summary>
		protected static Odberatele fForm = null;
		public static Odberatele Form
		{
			get
			{
				if (fForm == null)
				{
					fForm = new Odberatele();
				}
				return fForm;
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
            this.eHlKod = new System.Windows.Forms.TextBox();
            this.eHlJmeno = new System.Windows.Forms.TextBox();
            this.grOdberatele = new System.Windows.Forms.DataGrid();
            this.bOK = new System.Windows.Forms.Button();
            this.bStorno = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            // 
            // eHlKod
            // 
            this.eHlKod.BackColor = System.Drawing.Color.Yellow;
            this.eHlKod.Location = new System.Drawing.Point(72, 4);
            this.eHlKod.Size = new System.Drawing.Size(80, 20);
            this.eHlKod.Text = "";
            this.eHlKod.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.eHlKod_KeyPress);
            // 
            // eHlJmeno
            // 
            this.eHlJmeno.BackColor = System.Drawing.Color.Yellow;
            this.eHlJmeno.Location = new System.Drawing.Point(72, 28);
            this.eHlJmeno.Size = new System.Drawing.Size(160, 20);
            this.eHlJmeno.Text = "";
            this.eHlJmeno.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.eHlKod_KeyPress);
            // 
            // grOdberatele
            // 
            this.grOdberatele.Location = new System.Drawing.Point(0, 64);
            this.grOdberatele.Size = new System.Drawing.Size(234, 152);
            this.grOdberatele.Text = "dataGrid1";
            this.grOdberatele.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.grOdberatele_KeyPress);
            // 
            // bOK
            // 
            this.bOK.Location = new System.Drawing.Point(24, 232);
            this.bOK.Size = new System.Drawing.Size(72, 32);
            this.bOK.Text = "OK";
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // bStorno
            // 
            this.bStorno.Location = new System.Drawing.Point(136, 232);
            this.bStorno.Size = new System.Drawing.Size(72, 32);
            this.bStorno.Text = "Storno";
            this.bStorno.Click += new System.EventHandler(this.bStorno_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(4, 5);
            this.label1.Size = new System.Drawing.Size(52, 16);
            this.label1.Text = "Kód:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(4, 29);
            this.label2.Size = new System.Drawing.Size(52, 16);
            this.label2.Text = "Jméno:";
            // 
            // Odberatele
            // 
            this.ClientSize = new System.Drawing.Size(234, 275);
            this.ControlBox = false;
            this.Controls.Add(this.eHlKod);
            this.Controls.Add(this.eHlJmeno);
            this.Controls.Add(this.grOdberatele);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.bStorno);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "Výběr odběratele";
            this.Load += new System.EventHandler(this.Odberatele_Load);

		}
		#endregion

		protected bool MaCoHledat()
		{
			// Both fields count together: code "A" with an empty name gives length 1 and no
			// search, while code "A" with name "B" gives 2 and searches.
			string Hledaj = (eHlKod.Text.Trim() + eHlJmeno.Text.Trim());
			return (Hledaj.Length >= 2);
		}

		/// <summary>
		/// Pokud jsou nejake vysledky, prepni do gridu, jinak zustan ve vyhedavani.
		/// </summary>
		protected void PrepniFocusPodleVysledku()
		{
			// Before the first Fill the DataSet has no tables, so Tables[0] must not be touched
			// until the count is checked.
			bool MaVysledky = (OdbDataSet.Tables.Count > 0);
			if (MaVysledky)
			{ 
				MaVysledky = (OdbDataSet.Tables[0].Rows.Count > 0);
			}
			if (MaVysledky)
			{ 
				grOdberatele.Focus();
			}
			else
			{
				eHlKod.Focus();
			}
		}

		/// <summary>
		/// Vyhledej odberatele podle kodu a jmena.
		/// </summary>
		protected void VyhledejOdberatele()
		{
			// IndKod and IndJmeno store the position of each parameter. SQL CE binds "?" by
			// position, so parameters must be added in the same order as their conditions. Callers
			// search only after MaCoHledat succeeds, so at least one condition is present.
			int IndKod = -1, IndJmeno = -1;
			int ParCount = 0;
			StringBuilder commandText = new StringBuilder("SELECT a.Pobocka, a.Kod, a.Jmeno1, a.Jmeno2, a.HlKod, a.Ulice, a.Psc, a.Mesto FROM Odberat a WHERE ");
			string Podminka = "";
			string CastSQLHledaj;
			CastSQLHledaj = eHlKod.Text.Trim();
			if (CastSQLHledaj != "")
			{ 
				Uni.PridejPodminku(ref Podminka, "a.HlKod LIKE ?");
				IndKod = ParCount++;
			}
			CastSQLHledaj = eHlJmeno.Text.Trim();
			if (CastSQLHledaj != "")
			{ 
				Uni.PridejPodminku(ref Podminka, "a.Jmeno1 LIKE ?");
				IndJmeno = ParCount++;
			}
			// uzavrit filtr
			commandText.Append(Podminka);

			commandText.Append(" ORDER BY a.Jmeno1, a.Pobocka, a.Kod");

            SqlCeDataAdapter SqlCeAdapter = new SqlCeDataAdapter(commandText.ToString(), MainForm.Hlavni.Db.Connection);

			if (IndKod >= 0)
			{ 
				SqlCeAdapter.SelectCommand.Parameters.Add("@HlKod", System.Data.SqlDbType.NVarChar, 10, "HlKod");
				// Code matches as an uppercased prefix ("ab" becomes "AB%"), while the name
				// matches anywhere ("nov" becomes "%NOV%"); the parameter names do not matter
				// because binding is by position.
				SqlCeAdapter.SelectCommand.Parameters[IndKod].Value = eHlKod.Text.Trim().ToUpper() + "%";
			}
			
			if (IndJmeno >= 0)
			{ 
				SqlCeAdapter.SelectCommand.Parameters.Add("@HlJmeno", System.Data.SqlDbType.NVarChar, 500, "HlJmeno");
				SqlCeAdapter.SelectCommand.Parameters[IndJmeno].Value = "%" + eHlJmeno.Text.Trim().ToUpper() + "%";
			}

			
			// The old rows are cleared so new results replace them instead of merging with them. The
			// grid is unbound meanwhile, or it keeps the rows of the earlier fill.
			grOdberatele.DataSource = null;
			OdbDataSet.Clear();
			// Fill names the table "Odberat", matching SloupceGridu.MappingName, so the column
			// style set up in Odberatele_Load applies to it.
			SqlCeAdapter.Fill(OdbDataSet, "Odberat");
			grOdberatele.DataSource = OdbDataSet.Tables["Odberat"];
			SqlCeAdapter.SelectCommand.Dispose();
			SqlCeAdapter.Dispose();
		}

		private void eHlKod_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// This handler serves both search fields; a space clears both and is swallowed, so a
			// space cannot be typed into either field.
			if (e.KeyChar == ' ')
			{
				eHlKod.Text = "";
				eHlJmeno.Text = "";
				e.Handled = true;
			}
			if (e.KeyChar == (char)Keys.Return)
			{
				e.Handled = true;
				if (MaCoHledat())
				{
					VyhledejOdberatele();
					PrepniFocusPodleVysledku();
				}
			}
			if (e.KeyChar == (char)Keys.Escape)
			{
				e.Handled = true;
				DialogResult = DialogResult.Cancel;
			}
		}

		private void bOK_Click(object sender, System.EventArgs e)
		{
			try
			{ 
				// Nothing happens when there are no rows or no current row, and the dialog stays
				// open.
				if ((OdbDataSet.Tables.Count > 0) && (grOdberatele.CurrentRowIndex >= 0) && (OdbDataSet.Tables[0].Rows.Count > 0))
				{
					DataRow dr = OdbDataSet.Tables[0].Rows[grOdberatele.CurrentRowIndex];
					// The unboxing casts require the columns to hold exactly short and int; any
					// other type throws, is reported by Uni.Nahlas and leaves the dialog open.
					vyb_OdberatelPobocka = (short)dr["Pobocka"];
					vyb_OdberatelKod = (int)dr["Kod"];
					DialogResult = DialogResult.OK;
				}
			}
			catch (Exception ex)
			{
				Uni.Nahlas(ex.ToString());
			}
		}

		private void Odberatele_Load(object sender, System.EventArgs e)
		{
			// The style is built only once per instance, so Load firing again does not add a
			// duplicate style.
			if (SloupceGridu == null)
			{
				SloupceGridu = new DataGridTableStyle();
				SloupceGridu.MappingName = "Odberat";
				SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Jmeno1","Jméno",100));
				SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Mesto","Město",60));
				SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Ulice","Ulice",50));
				SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("PSC","PSČ",24));
				SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Jmeno2","Jméno 2",100));
				grOdberatele.TableStyles.Add(SloupceGridu);
			}
		}

		private void grOdberatele_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == (char)Keys.Return)
			{
				e.Handled = true;
				// Passing null is harmless because bOK_Click never reads its event arguments.
				bOK_Click(sender,null);
			}
			if (e.KeyChar == (char)Keys.Escape)
			{
				e.Handled = true;
				DialogResult = DialogResult.Cancel;
			}
		}

		private void bStorno_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}
	}
}
