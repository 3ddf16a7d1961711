/*
 * Two modal pickers for goods: Zbozi searches products by a code prefix and/or a name fragment,
 * and Zasoba lists stock rows for one chosen product, one row per product detail, branch and
 * location. Each form is created once through its static Form property and reused, so its data
 * set, grid style, check box and selection fields carry over between showings. The form's Nastav
 * sets the input and runs the first search, and each search clears and refills the form's DataSet
 * and rebinds the grid. Enter or OK copies the key columns of the current grid row into the public
 * vyb_ fields and sets DialogResult to OK; Esc or Storno sets Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;
using System.Text;

namespace Belriren
{
    /// <summary>
    /// Okno s výběrem zásoby - dvojice produkt + sklad/lokace
    /// </summary>
    public class Zasoba : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button bOK;
        private System.Windows.Forms.Label eNazev1;
        private System.Windows.Forms.Button bStorno;

        /// <summary>
        /// Holds one table named "Zasoba", refilled by every VyhledejZasobu; the focus and OK logic
        /// read Tables[0] of it.
        /// </summary>
        private DataSet ZasobaDataSet;
        protected DataGridTableStyle SloupceGridu = null;

        /// <summary>
        /// Kod zbozi
        /// </summary>
        protected short ZboziPobocka;
        /// <summary>
        /// Together with ZboziPobocka this identifies the product whose stock is listed; both are
        /// set only in Nastav and go into the WHERE clause of VyhledejZasobu.
        /// </summary>
        protected int ZboziKod;
        string NadpisOkna;

        /// <summary>
        /// Vybrane zbozi
        /// </summary>
        public short vyb_ZboziDetPobocka;
        /// <summary>
        /// Filled from the current grid row by bOK_Click just before DialogResult becomes OK; they
        /// keep their old values after a Cancel.
        /// </summary>
        public int vyb_ZboziDetKod;
        public short vyb_PartiePobocka;
        public int vyb_PartieKod;
        public short vyb_KdePobocka;
        public short vyb_KdeLokace;

        /// <summary>
        /// Zobrazit pouze zboží z aktuální pobočky
        /// </summary>
        private System.Windows.Forms.CheckBox eJenAkt;
        private System.Windows.Forms.DataGrid grZasoba;

        /// <summary>
        /// Generuje se detail s PPD
        /// </summary>
        protected bool Maloobchodni = false; // jen pro zobrazeni cen

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public Zasoba()
        {
            InitializeComponent();

            ZasobaDataSet = new DataSet();
            // The designer title is kept here once, so every Nastav builds the caption from it
            // rather than from a caption already changed by an earlier call.
            NadpisOkna = this.Text;
        }

        /// <summary>
        /// Bylo jiz doresen, zda-li je cena maloobchodni
        /// </summary>
        private bool SloupcePripravenyMaloobchodni;

        /// <summary>
        /// Připraví sloupce na obrazovce.
        /// </summary>
        public void PripravSloupce()
        {
            // A style built for the other price mode is removed, so the grid never shows the wrong
            // price column after Maloobchodni changes.
            if (SloupceGridu != null && SloupcePripravenyMaloobchodni != Maloobchodni)
            {
                grZasoba.TableStyles.Remove(SloupceGridu);
                SloupceGridu = null;
            }

            // On a repeat call with an unchanged mode the existing style is kept and nothing is
            // rebuilt.
            if (SloupceGridu == null)
            {
                SloupcePripravenyMaloobchodni = Maloobchodni;

                // nastavovani sloupcu
                SloupceGridu = new DataGridTableStyle();
                // Must match the table name passed to Fill in VyhledejZasobu, otherwise the grid
                // ignores this style.
                SloupceGridu.MappingName = "Zasoba";
                SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Velikost", "Velik.", 50));
                if (Config.Instance.ZasobaSpec1) SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Spec1", "Sp.1", 30));
                if (Config.Instance.ZasobaSpec2) SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Spec2", "Sp.2", 30));
                if (Config.Instance.ZasobaSpec3) SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Spec3", "S.3", 24));
                if (Config.Instance.ZasobaPobocka) SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Pobocka2", "Pob.", 30));
                SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Lokace2", "Lok.", 30));
                string Pole;
                if (Maloobchodni)
                    Pole = "CenaMaloProd";
                else
                    Pole = "CenaProd";
                // Retail mode shows CenaMaloProd, otherwise CenaProd; both columns are always
                // selected by the query, so only the style decides which one is visible.
                SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn(Pole, "Cena", 45));
                SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Volna", "Volná", 45));

                grZasoba.TableStyles.Add(SloupceGridu);
            }
        }

        /// <summary>
        /// Nastaví kód a název zboží, zadá hledání.
        /// </summary>
        public void Nastav(short aZboziPobocka, int aZboziKod, bool aMaloobchodni)
        {
            // Sets the product and price mode first, because PripravSloupce and VyhledejZasobu
            // both read these fields.
            ZboziPobocka = aZboziPobocka;
            ZboziKod = aZboziKod;
            Maloobchodni = aMaloobchodni;
            this.Text = Uni.RozliseniProdeje(NadpisOkna, Maloobchodni);
            PripravSloupce();
            try
            {
                // If the name lookup throws, the label shows "?" and the stock search still runs.
                eNazev1.Text = MainForm.Hlavni.Db.QueryString(string.Format("SELECT a.Nazev1 FROM Zbozi a WHERE (a.Pobocka={0})and(a.Kod={1})", ZboziPobocka, ZboziKod));
            }
            catch
            {
                eNazev1.Text = "?";
            }
            // The search runs before the focus switch, which depends on the row count of the fresh
            // result.
            VyhledejZasobu();
            PrepniFocusPodleVysledku();
        }

        /// <summary>
        /// jedna forma pro vsechny vyskyty
        /// </summary>
        protected static Zasoba fForm;

        /// <summary>
        /// Lazily creates one shared instance; later callers get the same form with its last state,
        /// including the Jen akt. check box.
        /// </summary>
        public static Zasoba Form
        {
            get
            {
                if (fForm == null)
                    fForm = new Zasoba();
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
            this.grZasoba = new System.Windows.Forms.DataGrid();
            this.bOK = new System.Windows.Forms.Button();
            this.bStorno = new System.Windows.Forms.Button();
            this.eNazev1 = new System.Windows.Forms.Label();
            this.eJenAkt = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // grZasoba
            // 
            this.grZasoba.Location = new System.Drawing.Point(0, 24);
            this.grZasoba.Size = new System.Drawing.Size(234, 197);
            this.grZasoba.Text = "dataGrid1";
            this.grZasoba.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.grZasoba_KeyPress_1);
            // 
            // bOK
            // 
            this.bOK.Location = new System.Drawing.Point(88, 232);
            this.bOK.Size = new System.Drawing.Size(64, 32);
            this.bOK.Text = "OK";
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // bStorno
            // 
            this.bStorno.Location = new System.Drawing.Point(160, 232);
            this.bStorno.Size = new System.Drawing.Size(64, 32);
            this.bStorno.Text = "Storno";
            this.bStorno.Click += new System.EventHandler(this.bStorno_Click);
            // 
            // eNazev1
            // 
            this.eNazev1.Location = new System.Drawing.Point(4, 4);
            this.eNazev1.Size = new System.Drawing.Size(224, 16);
            this.eNazev1.Text = "label1";
            // 
            // eJenAkt
            // 
            this.eJenAkt.Checked = true;
            this.eJenAkt.CheckState = System.Windows.Forms.CheckState.Checked;
            this.eJenAkt.Location = new System.Drawing.Point(4, 236);
            this.eJenAkt.Size = new System.Drawing.Size(72, 24);
            this.eJenAkt.Text = "Jen akt.";
            this.eJenAkt.Click += new System.EventHandler(this.eJenAkt_Click);
            // 
            // Zasoba
            // 
            this.ClientSize = new System.Drawing.Size(234, 275);
            this.ControlBox = false;
            this.Controls.Add(this.eJenAkt);
            this.Controls.Add(this.eNazev1);
            this.Controls.Add(this.grZasoba);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.bStorno);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "Zásoba";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.grZasoba_KeyPress_1);
            this.Load += new System.EventHandler(this.Zasoba_Load);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Nastavení kurzoru podle obsahu datagridu.
        /// </summary>
        protected void PrepniFocusPodleVysledku()
        {
            // With at least one row the grid gets focus so Enter selects; with none the focus goes
            // to Storno.
            if ((ZasobaDataSet.Tables.Count > 0) && (ZasobaDataSet.Tables[0].Rows.Count > 0))
                grZasoba.Focus();
            else
                bStorno.Focus();
        }

        /// <summary>
        /// provede hledání zásob
        /// </summary>
        protected void VyhledejZasobu()
        {
            // CrNormal is in the finally block, so it runs even when the query or the fill throws.
            Uni.CrHodiny();
            try
            {

            // vyhledani podle kodu a hlavkrit
            string JenAktPobocka;
            // When checked, the fragment ends in "and" so it can sit directly before the other
            // conditions; for example with StdPobocka 3 the WHERE starts
            // "(b.KdePobocka=3)and(a.ZboziPobocka=...". Unchecked, it is empty and all branches
            // are listed.
            if (eJenAkt.Checked)
                JenAktPobocka = string.Format("(b.KdePobocka={0})and", MainForm.Hlavni.Db.StdPobocka);
            else
                JenAktPobocka = "";

            // pri volbe konfigurace RaditPodleVelikosti se jde podle velikosti, ale barva je na konci
            string Razeni;
            // Both orders use the same keys; only the position of size against the branch and
            // location abbreviations changes.
            if (Config.Instance.ZasobaRaditPodleVelikosti)
                Razeni = "a.Velikost, c.Zkratka, d.Zkratka, e.Specifikace, a.Spec2, a.Spec3";
            else
                Razeni = "c.Zkratka, d.Zkratka, a.Velikost, e.Specifikace, a.Spec2, a.Spec3";
            string SQL = 
"SELECT b.ZboziDetPobocka, b.ZboziDetKod, b.KdePobocka, b.KdeLokace, b.PartiePobocka, b.PartieKod, a.Velikost, e.Specifikace as Spec1, a.Spec2, a.Spec3, b.Fyzicka-b.Objednavky as Volna, c.Zkratka as Pobocka2, d.Zkratka as Lokace2, a.CenaProd, a.CenaMaloProd FROM ZboziDet a LEFT OUTER JOIN Zasoba b on (b.ZboziDetPobocka=a.Pobocka)and(b.ZboziDetKod=a.Kod) LEFT OUTER JOIN Pobocky c on (c.Kod=b.KdePobocka) LEFT OUTER JOIN Lokace d on (d.Pobocka=b.KdePobocka)and(d.Kod=b.KdeLokace) LEFT OUTER JOIN SpecZbozi e on (e.Kod=a.Spec1) WHERE {0} (a.ZboziPobocka={1})and(a.ZboziKod={2})and(b.ZboziDetKod IS NOT NULL) ORDER BY " + Razeni;
            // The placeholders are filled in order: {0} the branch fragment, {1} and {2} the
            // product branch and code. Volna in the result is Fyzicka minus Objednavky, e.g. 10 on
            // hand with 3 ordered gives 7.
            SQL = string.Format(SQL, JenAktPobocka, ZboziPobocka, ZboziKod);

            // The adapter and its command are disposed after the fill; the connection itself
            // belongs to MainForm.Hlavni.Db and stays open.
            SqlCeDataAdapter mDataAdapter = new SqlCeDataAdapter(SQL, MainForm.Hlavni.Db.Connection);
            // Clear first, otherwise Fill would append the new rows to the previous result. The grid
            // is unbound meanwhile, or it keeps the rows of the earlier fill.
            grZasoba.DataSource = null;
            ZasobaDataSet.Clear();
            mDataAdapter.Fill(ZasobaDataSet, "Zasoba");
            grZasoba.DataSource = ZasobaDataSet.Tables["Zasoba"];
            mDataAdapter.SelectCommand.Dispose();
            mDataAdapter.Dispose();

            }
            finally
            {
            Uni.CrNormal();
            }
        }

        /// <summary>
        /// Kliknutí na OK.
        /// </summary>
        private void bOK_Click(object sender, System.EventArgs e)
        {
            // Any exception, such as a failed unboxing cast, is reported through Uni.Nahlas and
            // the dialog stays open with its previous result.
            try
            {

            // vybrana polozka
            if ((ZasobaDataSet.Tables.Count > 0) && (grZasoba.CurrentRowIndex >= 0)
                  && (ZasobaDataSet.Tables[0].Rows.Count > 0))
            {
                // The grid row index is used directly as the table row index.
                DataRow row = ZasobaDataSet.Tables[0].Rows[grZasoba.CurrentRowIndex];
                // Each cast unboxes and needs the exact column type; a DBNull or a different
                // numeric type throws into the catch below.
                vyb_ZboziDetPobocka = (short)row["ZboziDetPobocka"];
                vyb_ZboziDetKod = (int)row["ZboziDetKod"];
                vyb_PartiePobocka = (short)row["PartiePobocka"];
                vyb_PartieKod = (int)row["PartieKod"];
                vyb_KdePobocka = (short)row["KdePobocka"];
                vyb_KdeLokace =(short) row["KdeLokace"];
                // Setting DialogResult closes the modal dialog; without a valid current row
                // nothing is set and the form stays open.
                DialogResult = DialogResult.OK;
            }

            }
            catch(Exception exc)
            {
            Uni.Nahlas(exc.ToString());
            }
        }

        /// <summary>
        /// Column setup is repeated here in case Nastav was not called before the form loads;
        /// PripravSloupce does nothing if the style already matches.
        /// </summary>
        private void Zasoba_Load(object sender, EventArgs e)
        {
            // maximalizace pro velmi jemne skupiny
            if (Config.Instance.TypTerminalu == 2)
                WindowState = FormWindowState.Maximized;

            // priprava sloupcu na obrazovce
            PripravSloupce();
        }

        private void bStorno_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void grZasoba_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                bOK_Click(sender, null);
            }
            if (e.KeyChar == (char)27)
            {
                e.Handled = true;
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Toggling the branch filter searches again at once with the new state of the check box.
        /// </summary>
        private void eJenAkt_Click(object sender, EventArgs e)
        {
            VyhledejZasobu();
            PrepniFocusPodleVysledku();
        }

        /// <summary>
        /// Wired to both the grid and the form, so Enter takes the OK path and Esc (character 27)
        /// cancels wherever the key arrives.
        /// </summary>
        private void grZasoba_KeyPress_1(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                bOK_Click(sender, null);
            }
            if (e.KeyChar == (char)27)
            {
                e.Handled = true;
                DialogResult = DialogResult.Cancel;
            }
        }
    }

    /// <summary>
    /// Okno s výběrem zboží
    /// </summary>
    public class Zbozi : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox eHlKod;
        private System.Windows.Forms.TextBox eHlJmeno;
        private System.Windows.Forms.Button bOK;
        private System.Windows.Forms.Button bStorno;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// Holds one table named "Zbozi", cleared and refilled by each VyhledejZbozi.
        /// </summary>
        private DataSet ZboziDataSet;
        protected DataGridTableStyle SloupceGridu = null;

        /// <summary>
        /// Vybrane zbozi
        /// </summary>
        public short vyb_ZboziPobocka;
        /// <summary>
        /// Set only in Zbozi_Closing from the current row; after a Cancel they keep the previous
        /// selection.
        /// </summary>
        public int vyb_ZboziKod;

        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.DataGrid grZbozi;
        /// <summary>
        /// Generuje se detail s PPD
        /// </summary>
        protected bool Maloobchodni = false; // jen pro zobrazeni cen

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public Zbozi()
        {
            InitializeComponent();

            ZboziDataSet = new DataSet();
        }

        /// <summary>
        /// Vymaže, nastaví a rozběhne hledání.
        /// </summary>
        public void Nastav(string aHlKod, bool aMaloobchodni)
        {
            // Only stored here; the Zbozi grid style shows names and is not changed by this flag.
            Maloobchodni = aMaloobchodni;
            eHlJmeno.Text = "";
            // A lone "." means an empty code field; any other value is trimmed and put in as the
            // code prefix.
            if (aHlKod == ".")
                eHlKod.Text = "";
            else
                eHlKod.Text = aHlKod.Trim();
            eHlKod.Focus();
            // Places the caret after the prefilled code so the user can continue typing.
            eHlKod.SelectionStart = eHlKod.Text.Length;
            // Too short an input leaves the grid with its previous result and the focus in the
            // code field.
            if (MaCoHledat())
            {
                VyhledejZbozi();
                PrepniFocusPodleVysledku();
            }
        }

        /// <summary>
        /// jedna forma pro vsechny vyskyty
        /// </summary>
        protected static Zbozi fForm;

        /// <summary>
        /// One shared instance; the search texts and the last result stay between showings unless
        /// Nastav resets them.
        /// </summary>
        public static Zbozi Form
        {
            get
            {
                if (fForm == null)
                    fForm = new Zbozi();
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
            this.grZbozi = new System.Windows.Forms.DataGrid();
            this.bOK = new System.Windows.Forms.Button();
            this.bStorno = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // eHlKod
            // 
            this.eHlKod.BackColor = System.Drawing.Color.Yellow;
            this.eHlKod.Location = new System.Drawing.Point(64, 4);
            this.eHlKod.Size = new System.Drawing.Size(72, 20);
            this.eHlKod.Text = "";
            this.eHlKod.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.eHlKod_KeyPress);
            // 
            // eHlJmeno
            // 
            this.eHlJmeno.BackColor = System.Drawing.Color.Yellow;
            this.eHlJmeno.Location = new System.Drawing.Point(64, 28);
            this.eHlJmeno.Size = new System.Drawing.Size(160, 20);
            this.eHlJmeno.Text = "";
            this.eHlJmeno.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.eHlKod_KeyPress);
            // 
            // grZbozi
            // 
            this.grZbozi.Location = new System.Drawing.Point(0, 64);
            this.grZbozi.Size = new System.Drawing.Size(234, 152);
            this.grZbozi.Text = "dataGrid1";
            this.grZbozi.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.grZbozi_KeyPress);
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
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(4, 29);
            this.label2.Size = new System.Drawing.Size(52, 16);
            this.label2.Text = "Název:";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(4, 5);
            this.label1.Size = new System.Drawing.Size(52, 16);
            this.label1.Text = "Kód:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(144, 5);
            this.label3.Size = new System.Drawing.Size(88, 16);
            this.label3.Text = "min. 2 znaky";
            // 
            // Zbozi
            // 
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ClientSize = new System.Drawing.Size(234, 275);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.eHlKod);
            this.Controls.Add(this.eHlJmeno);
            this.Controls.Add(this.grZbozi);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.bStorno);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "Zboží";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Zbozi_Closing);
            this.Load += new System.EventHandler(this.Zbozi_Load);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Test, zda se má hledat. Minimálně 2 znaky.
        /// </summary>
        protected bool MaCoHledat()
        {
            // The two trimmed texts count together: code "A" and name "B" give "AB", length 2, so
            // the search runs; a single character in total does not.
            string Txt = eHlKod.Text.Trim() + eHlJmeno.Text.Trim();
            return (Txt.Length >= 2);
        }

        /// <summary>
        /// Nastavení kurzoru podle obsahu datagridu.
        /// </summary>
        protected void PrepniFocusPodleVysledku()
        {
            // Found rows move the focus to the grid so Enter selects; otherwise the user goes back
            // to the code field.
            if ((ZboziDataSet.Tables.Count > 0) && (ZboziDataSet.Tables[0].Rows.Count > 0))
                grZbozi.Focus();
            else
                eHlKod.Focus();
        }

        /// <summary>
        /// provede hledání
        /// </summary>
        protected void VyhledejZbozi()
        {
            // MaCoHledat guarantees at least one field is filled, so at least one condition
            // follows this WHERE.
            StringBuilder SQL = new StringBuilder("SELECT a.Pobocka, a.Kod, a.Nazev1, a.Nazev2, a.KodJmena FROM Zbozi a WHERE ");
            string Podminka = "";
            string t;
            // Record the position of each "?" placeholder, since the parameters are positional and
            // must be added in the same order as the conditions.
            int IndKod = -1;
            int IndNazev = -1;
            int idx = 0;

            // vyhledani podle kodu a hlavkrit
            t = eHlKod.Text.Trim();
            if (t != "")
            {
                // The code condition is always added before the name condition, so if both are
                // used the code is parameter 0 and the name parameter 1.
                Uni.PridejPodminku(ref Podminka, "a.KodJmena LIKE ?");
                IndKod = idx++;
            }

            // vyhledani podle nazvu
            t = eHlJmeno.Text.Trim();
            if (t != "")
            {
                Uni.PridejPodminku(ref Podminka, "a.Nazev1 LIKE ?");
                IndNazev = idx++;
            }

            SQL.Append(Podminka);

            // razeni
            SQL.Append(" ORDER BY a.Nazev1, a.Pobocka, a.Kod");

            SqlCeDataAdapter mDataAdapter = new SqlCeDataAdapter(SQL.ToString(), MainForm.Hlavni.Db.Connection);
            if (IndKod >= 0)
            {
                mDataAdapter.SelectCommand.Parameters.Add("@KodJmena", SqlDbType.NVarChar, 8, "KodJmena");
                // The code is uppercased and matched as a prefix, e.g. "ab" becomes "AB%".
                mDataAdapter.SelectCommand.Parameters[IndKod].Value = eHlKod.Text.Trim().ToUpper() + "%";
            }
            if (IndNazev >= 0)
            {
                mDataAdapter.SelectCommand.Parameters.Add("@HlNazev", SqlDbType.NVarChar, 500, "HlNazev");
                // The name is matched anywhere in Nazev1, e.g. "kol" becomes "%KOL%"; if only the
                // name is filled, IndNazev is 0.
                mDataAdapter.SelectCommand.Parameters[IndNazev].Value = "%" + eHlJmeno.Text.Trim().ToUpper() + "%";
            }
            // Clear before Fill so old rows are not kept alongside the new ones. The grid is unbound
            // meanwhile, or it keeps the rows of the earlier fill.
            grZbozi.DataSource = null;
            ZboziDataSet.Clear();
            // Fill uses the table name "Zbozi", which the grid style created in Zbozi_Load maps
            // to.
            mDataAdapter.Fill(ZboziDataSet, "Zbozi");
            grZbozi.DataSource = ZboziDataSet.Tables["Zbozi"];
            mDataAdapter.SelectCommand.Dispose();
            mDataAdapter.Dispose();
        }

        private void eHlKod_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Shared by both text boxes: a space clears both fields and is swallowed, so no space
            // can be typed into either box.
            if (e.KeyChar == ' ')
            {
                eHlKod.Text = "";
                eHlJmeno.Text = "";
                e.Handled = true;
            }
            // Enter searches only when MaCoHledat allows it; the key is always consumed.
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                if (MaCoHledat())
                {
                    VyhledejZbozi();
                    PrepniFocusPodleVysledku();
                }
            }
            if (e.KeyChar == (char)27)
            {
                e.Handled = true;
                DialogResult = DialogResult.Cancel;
            }
        }

        private void bOK_Click(object sender, System.EventArgs e)
        {
            // The selected row is read in Zbozi_Closing, not here. With no rows nothing is
            // selected and the dialog stays open.
            if ((ZboziDataSet.Tables.Count > 0) && (grZbozi.CurrentRowIndex >= 0) && (ZboziDataSet.Tables[0].Rows.Count > 0))
                DialogResult = DialogResult.OK;
        }

        private void Zbozi_Load(object sender, EventArgs e)
        {
            // maximalizace pro velmi jemne skupiny
            if (Config.Instance.TypTerminalu == 2)
                WindowState = FormWindowState.Maximized;

            // The style is built once per form instance and kept for later loads.
            if (SloupceGridu == null)
            {
                // nastavovani sloupcu
                SloupceGridu = new DataGridTableStyle();
                SloupceGridu.MappingName = "Zbozi";
                SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Nazev1", "Název 1", 200));
                SloupceGridu.GridColumnStyles.Add(Uni.NewGridColumn("Nazev2", "Název 2", 150));
                grZbozi.TableStyles.Add(SloupceGridu);
            }
        }

        private void grZbozi_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                bOK_Click(sender, null);
            }
            if (e.KeyChar == (char)27)
            {
                e.Handled = true;
                DialogResult = DialogResult.Cancel;
            }
        }

        private void bStorno_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Every close passes through here, so this is where the selection is taken, not only after
        /// OK.
        /// </summary>
        private void Zbozi_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {

            // Any close whose result is not Cancel, with a current row present, takes that row and
            // turns the result into OK.
            if ((DialogResult != DialogResult.Cancel) && (ZboziDataSet.Tables.Count > 0) && (grZbozi.CurrentRowIndex >= 0)
                  && (ZboziDataSet.Tables[0].Rows.Count > 0))
            {
                DataRow row = ZboziDataSet.Tables[0].Rows[grZbozi.CurrentRowIndex];
                vyb_ZboziPobocka = (short)row["Pobocka"];
                vyb_ZboziKod = (int)row["Kod"];
                DialogResult = DialogResult.OK;
            }

            }
            catch(Exception exc)
            {
            Uni.Nahlas(exc.ToString());
            // A failure while reading the row cancels the close, so the dialog stays open after
            // the message.
            e.Cancel = true;
            }
        }
    }

}
