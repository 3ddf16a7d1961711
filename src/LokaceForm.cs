/*
 * Shows a location-picking dialog whose grid lists rows from the SQL CE tables Lokace and Pobocky.
 * Callers use the single shared instance from Form and call Nastav with the current branch and
 * location codes, which reloads the rows and selects the matching one, and then show the dialog.
 * OK copies the selected row's Pobocka and Kod into vyb_Pobocka and vyb_Lokace and closes with
 * DialogResult.OK, while Storno closes with Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using System.Data;
using Microsoft.WindowsCE.Forms;
using System.Data.SqlServerCe;

namespace Belriren
{
	/// <summary>
	/// Dialog pro výběr lokace
	/// </summary>
	public class LokaceForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bStorno;
		private System.Windows.Forms.DataGrid grLokace;
		private DataSet LokaceDataSet;
		protected System.Windows.Forms.DataGridTableStyle SloupceGridu;
        /// <summary>
        /// These hold the pair passed to Nastav, and after OK the codes of the chosen row, for the
        /// caller to read once the dialog closes.
        /// </summary>
        public short vyb_Pobocka;
        public short vyb_Lokace;

        protected static LokaceForm fForm;

		public LokaceForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            LokaceDataSet = new DataSet();
		}
        /// <summary>
        /// The instance is created on first access and then reused, so the data set and the table
        /// style persist between showings.
        /// </summary>
        public static LokaceForm Form
        {
            get
            {
                if (fForm == null)
                {
                    fForm = new LokaceForm();
                }
                return fForm;
            }
        }
        protected void NactiLokace()
        
        {
            string sqlp1;
            // Pobocka and Kod are the keys read back by Nastav and bOK_Click. The aliases are what
            // the column styles map, and the left join keeps locations that have no branch row.
            sqlp1 = "SELECT a.Pobocka, a.Kod, b.Zkratka as Pobocka2,a.Lokace as Lokace2,a.Zkratka as Lokace3 FROM Lokace a LEFT OUTER JOIN Pobocky b on (b.Kod=a.Pobocka) ORDER BY b.Zkratka,a.Zkratka";
            SqlCeDataAdapter select = new SqlCeDataAdapter
                (sqlp1, MainForm.Hlavni.Db.Connection);
            // Clears earlier rows so that reloading on each call does not duplicate them. The grid
            // is unbound meanwhile, or it keeps the rows of the earlier fill.
            grLokace.DataSource = null;
            LokaceDataSet.Clear();
            select.Fill(LokaceDataSet,"Lokace");
            grLokace.DataSource = LokaceDataSet.Tables["Lokace"];
            select.SelectCommand.Dispose();
            select.Dispose();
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
            this.grLokace = new System.Windows.Forms.DataGrid();
            this.bOK = new System.Windows.Forms.Button();
            this.bStorno = new System.Windows.Forms.Button();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(4, 4);
            this.label1.Size = new System.Drawing.Size(220, 16);
            this.label1.Text = "Vyberte lokaci:";
            // 
            // grLokace
            // 
            this.grLokace.Location = new System.Drawing.Point(0, 32);
            this.grLokace.Size = new System.Drawing.Size(234, 184);
            this.grLokace.Text = "dataGrid1";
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
            // LokaceForm
            // 
            this.ClientSize = new System.Drawing.Size(234, 275);
            this.ControlBox = false;
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.grLokace);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.bStorno);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "Výběr lokace";
            this.Load += new System.EventHandler(this.LokaceForm_Load);

		}
		#endregion

		private void bStorno_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;		
		}

		private void LokaceForm_Load(object sender, System.EventArgs e)
		{
			// Terminal type 2 gets a maximized window.
			if (Config.Instance.TypTerminalu==2)
			{
				this.WindowState = FormWindowState.Maximized;			
			}
			// The form is reused, so without this check every showing would add the style again.
			if (SloupceGridu == null)
			{
				SloupceGridu = new DataGridTableStyle();
				// This must equal the table name given to Fill, or the style is not applied.
				SloupceGridu.MappingName="Lokace";
				SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Pobocka2","Středisko",40));
				SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Lokace3","Lokace",40));
				SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Lokace2","Lokace",200));
				grLokace.TableStyles.Add(SloupceGridu);
			}
			grLokace.Focus();
		}
        public void Nastav(short aPobocka, short aLokace)
        {
            NactiLokace();
            // Mono's DataGrid takes the CurrentCell set below, before the dialog is shown, only
            // once the grid's window exists.
            IntPtr okno = grLokace.Handle;
            vyb_Pobocka = aPobocka;
            vyb_Lokace = aLokace;
            DataRow r;
            for (int i = 0; i < LokaceDataSet.Tables[0].Rows.Count; i++)
            {
                r = LokaceDataSet.Tables[0].Rows[i];
                // For example, Nastav(3, 12) selects the first row with Pobocka 3 and Kod 12. If
                // no row matches, the fields keep the passed values and nothing is selected here.
                if ((vyb_Pobocka == (short)r["Pobocka"])&(vyb_Lokace == (short)r["Kod"]))
                {
                    grLokace.CurrentCell = new DataGridCell(i, 1);
                    grLokace.Select(i);
                    grLokace.Focus();
                    break;
                }
            }        
        }
        private void bOK_Click(object sender, System.EventArgs e)
		{
			try 
			{
                // CurrentRowIndex is used directly as an index into the table's rows. If any check
                // fails, the dialog stays open with no result set.
                if ((LokaceDataSet.Tables.Count > 0) && (grLokace.CurrentRowIndex >= 0) & (LokaceDataSet.Tables[0].Rows.Count > 0))
				{
                    DataRow r = LokaceDataSet.Tables[0].Rows[grLokace.CurrentRowIndex];
                    this.vyb_Pobocka = (short)r["Pobocka"];
                    this.vyb_Lokace = (short)r["Kod"];
					this.DialogResult = DialogResult.OK;
				}	
			}
			catch(Exception ex)
			{
				// Errors such as a failed cast are reported, and the dialog stays open.
				Uni.Nahlas(ex.ToString());
			}
		}
	}
}
