/*
 * Loads the detail rows (size, specifications, price) of one product into a grid and lets the user
 * pick one, returning its branch and code through vyb_Pobocka and vyb_Kod. One shared instance
 * comes from the static Form property and is set up with Nastav. Nastav sets the caption, rebuilds
 * the grid columns if the retail flag changed, reads the product name, refills the rows and moves
 * the focus. OK or Enter closes with OK after storing the pick; Storno or Escape closes with
 * Cancel.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Windows.Forms;

namespace Belriren
{
	public class ZboziDet : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Label eNazev1;
		private System.Windows.Forms.Button bStorno;
		/// <summary>
		/// One DataSet kept for the form's lifetime and refilled on each Nastav call; its
		/// "ZboziDet" table feeds the grid.
		/// </summary>
		private System.Data.DataSet ZboziDetDataSet; //sdílená data
		protected System.Windows.Forms.DataGridTableStyle SloupceGridu;
		protected short ZboziPobocka;
		protected int ZboziKod;
		private string NadpisOkna;
		protected bool Maloobchodni = false;
		private System.Windows.Forms.DataGrid grZboziDet;
		public short vyb_Pobocka;
		public int vyb_Kod;
		/// <summary>
		/// Created lazily on first access and then reused, so the dataset, caption and grid style
		/// persist between uses.
		/// </summary>
		protected static ZboziDet fForm;
		/// <summary>
		/// The retail flag the current SloupceGridu was built for; PripravSloupce compares it with
		/// Maloobchodni to decide whether to rebuild.
		/// </summary>
		private bool SloupcePripravenyMaloobchodni;

		public ZboziDet() : base() {
			InitializeComponent();
			ZboziDetDataSet = new DataSet();
			// The designer caption is captured once, so Uni.RozliseniProdeje always starts from
			// the base title rather than one changed by an earlier Nastav.
			NadpisOkna = Text;
		}

		public void Nastav(short aZboziPobocka, int aZboziKod, bool aMaloobchodni) {
			ZboziPobocka = aZboziPobocka;
			ZboziKod = aZboziKod;
			Maloobchodni = aMaloobchodni;
			this.Text = Uni.RozliseniProdeje(NadpisOkna, Maloobchodni);
			PripravSloupce();
			// Any failure of the name lookup shows "?" instead of stopping the load of the detail
			// rows.
			try {
				eNazev1.Text = MainForm.Hlavni.Db.QueryString(String.Format("SELECT a.Nazev1 FROM Zbozi a WHERE (a.Pobocka={0})and(a.Kod={1})",
					ZboziPobocka, ZboziKod));
			}
			catch {
				eNazev1.Text = "?";
			}
			VyhledejZboziDet();
			PrepniFocusPodleVysledku();
		}

		public static ZboziDet Form {
			get {
				if (fForm == null) fForm = new ZboziDet();
				return fForm;
			}
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.grZboziDet = new System.Windows.Forms.DataGrid();
			this.bOK = new System.Windows.Forms.Button();
			this.bStorno = new System.Windows.Forms.Button();
			this.eNazev1 = new System.Windows.Forms.Label();
			// 
			// grZboziDet
			// 
			this.grZboziDet.Location = new System.Drawing.Point(0, 24);
			this.grZboziDet.Size = new System.Drawing.Size(234, 197);
			this.grZboziDet.Text = "dataGrid1";
			this.grZboziDet.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.grZboziDet_KeyPress);
			// 
			// bOK
			// 
			this.bOK.Location = new System.Drawing.Point(24, 232);
			this.bOK.Size = new System.Drawing.Size(80, 32);
			this.bOK.Text = "OK";
			this.bOK.Click += new System.EventHandler(this.bOK_Click);
			// 
			// bStorno
			// 
			this.bStorno.Location = new System.Drawing.Point(136, 232);
			this.bStorno.Size = new System.Drawing.Size(80, 32);
			this.bStorno.Text = "Storno";
			this.bStorno.Click += new System.EventHandler(this.bStorno_Click);
			// 
			// eNazev1
			// 
			this.eNazev1.Location = new System.Drawing.Point(4, 4);
			this.eNazev1.Size = new System.Drawing.Size(224, 16);
			this.eNazev1.Text = "label1";
			// 
			// ZboziDet
			// 
			this.ClientSize = new System.Drawing.Size(234, 275);
			this.ControlBox = false;
			this.Controls.Add(this.eNazev1);
			this.Controls.Add(this.grZboziDet);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.bStorno);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Detaily o zboží";
			this.Load += new System.EventHandler(this.ZboziDet_Load);

		}
		#endregion

		protected void PrepniFocusPodleVysledku() {
			// The grid gets focus only when the query returned at least one row; otherwise focus
			// goes to Storno.
			if ((ZboziDetDataSet.Tables.Count > 0) && (ZboziDetDataSet.Tables[0].Rows.Count > 0)) {
				grZboziDet.Focus();
			} else {
				bStorno.Focus();
			}
		}

		protected void VyhledejZboziDet() {
			Uni.CrHodiny();
			try {
				string strSQLSelect = "SELECT a.Pobocka, a.Kod, a.Velikost, e.Specifikace as Spec1, a.Spec2, a.Spec3," +
					" a.CenaProd, a.CenaMaloProd FROM ZboziDet a LEFT OUTER JOIN SpecZbozi e on (e.Kod=a.Spec1)" +
					" WHERE (a.ZboziPobocka={0})and(a.ZboziKod={1}) ORDER BY a.Velikost, e.Specifikace, a.Spec2, a.Spec3";
				strSQLSelect = String.Format(strSQLSelect, ZboziPobocka, ZboziKod);
				SqlCeDataAdapter da = new SqlCeDataAdapter(strSQLSelect, MainForm.Hlavni.Db.Connection);
				// Clearing first drops the rows of the previously shown product, since the one
				// form instance is reused. The grid is unbound meanwhile, or it keeps the rows of the
				// earlier fill.
				grZboziDet.DataSource = null;
				ZboziDetDataSet.Clear();
				da.Fill(ZboziDetDataSet, "ZboziDet");
				grZboziDet.DataSource = ZboziDetDataSet.Tables["ZboziDet"];
				da.SelectCommand.Dispose();
				da.Dispose();
			} finally {
				Uni.CrNormal();
			}
		}

		private void bOK_Click(object sender, System.EventArgs e) {
			try {
				// If there is no table, no current row or no rows, the click does nothing and the
				// dialog stays open.
				if ((ZboziDetDataSet.Tables.Count>0)&&(grZboziDet.CurrentRowIndex>=0)&(ZboziDetDataSet.Tables[0].Rows.Count>0)) { //ošetřuje, když je tabulka prázdná
					DataRow drv = ZboziDetDataSet.Tables[0].Rows[grZboziDet.CurrentRowIndex];
					// The casts require Pobocka to come back as a short and Kod as an int; an
					// invalid cast is caught below and reported through Uni.Nahlas.
					vyb_Pobocka = (short)drv["Pobocka"];
					vyb_Kod = (int)drv["Kod"];
					DialogResult = DialogResult.OK;
				}
			} catch(Exception Err) {
				Uni.Nahlas(Err.ToString());
			}
		}

		public void PripravSloupce() {
			// The old style is removed before a new one is built, so only one style maps to
			// "ZboziDet".
			if ((SloupceGridu != null)&(SloupcePripravenyMaloobchodni!=Maloobchodni)) {
				grZboziDet.TableStyles.Remove(SloupceGridu);
				SloupceGridu = null;
			}
			if (SloupceGridu == null) {
				SloupcePripravenyMaloobchodni = Maloobchodni;
				SloupceGridu = new System.Windows.Forms.DataGridTableStyle();
				SloupceGridu.MappingName = "ZboziDet";

				SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Velikost", "Velik.", 55));
				SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Spec1", "Sp.1", 30));
				SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Spec2", "Sp.2", 30));
				SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Spec3", "S.3", 24));
				String NazevCeny;
				// The query selects both price columns, so switching between retail and other
				// prices only changes which column the style shows.
				if (Maloobchodni) NazevCeny = "CenaMaloProd" ; else NazevCeny = "CenaProd" ;
				SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn(NazevCeny, "Cena", 45));
				grZboziDet.TableStyles.Add(SloupceGridu);
			}
		}

		private void ZboziDet_Load(object sender, System.EventArgs e)
		{
			if (Config.Instance.TypTerminalu==2) WindowState = FormWindowState.Maximized;
			// Nastav normally builds the style already; this call creates it only if none exists
			// yet.
			PripravSloupce();
		}

		private void bStorno_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void grZboziDet_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r'){
				e.Handled = true;
				// Enter goes through the OK handler; it does not read its EventArgs, so passing
				// null is harmless.
				bOK_Click(sender, null);
			}
			// 27 is the Escape character code.
			if (e.KeyChar == (char)27){
				e.Handled = true;
				DialogResult = DialogResult.Cancel;
			}
		}
	}
}
