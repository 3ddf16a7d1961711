using System;
using System.Drawing;
using System.Windows.Forms;

namespace Belriren
{
	public class OAplikaciForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label eVerze;
		private System.Windows.Forms.Label eDatum;
		private System.Windows.Forms.Button bZavrit;
		private System.Windows.Forms.Label eAdresa;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label eCopyright;
		private System.Windows.Forms.Label label1;

		public OAplikaciForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			eVerze.Text = Config.Verze;
			eDatum.Text = Config.VerzeDatum;
			// The address is read when the object is constructed, so it is not refreshed if the
			// same instance is shown again later.
			eAdresa.Text = Uni.ZjistiIpAdresu();
			eCopyright.Text = Config.Copyright;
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OAplikaciForm));
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.eCopyright = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.eVerze = new System.Windows.Forms.Label();
            this.eDatum = new System.Windows.Forms.Label();
            this.bZavrit = new System.Windows.Forms.Button();
            this.eAdresa = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold);
            this.label1.ForeColor = System.Drawing.Color.Green;
            this.label1.Location = new System.Drawing.Point(54, 12);
            this.label1.Size = new System.Drawing.Size(127, 40);
            this.label1.Text = "Plant-IS CE";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(77, 52);
            this.pictureBox1.Size = new System.Drawing.Size(80, 40);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // eCopyright
            // 
            this.eCopyright.Location = new System.Drawing.Point(8, 170);
            this.eCopyright.Size = new System.Drawing.Size(160, 16);
            this.eCopyright.Text = "(C) Belriren...";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 104);
            this.label3.Size = new System.Drawing.Size(100, 16);
            this.label3.Text = "Verze:";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 120);
            this.label4.Size = new System.Drawing.Size(100, 16);
            this.label4.Text = "Sestaveno:";
            // 
            // eVerze
            // 
            this.eVerze.Location = new System.Drawing.Point(120, 104);
            this.eVerze.Size = new System.Drawing.Size(100, 16);
            // 
            // eDatum
            // 
            this.eDatum.Location = new System.Drawing.Point(120, 120);
            this.eDatum.Size = new System.Drawing.Size(100, 16);
            // 
            // bZavrit
            // 
            this.bZavrit.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.bZavrit.Location = new System.Drawing.Point(69, 224);
            this.bZavrit.Size = new System.Drawing.Size(96, 40);
            this.bZavrit.Text = "Zavřít";
            this.bZavrit.Click += new System.EventHandler(this.bZavrit_Click);
            // 
            // eAdresa
            // 
            this.eAdresa.Location = new System.Drawing.Point(120, 136);
            this.eAdresa.Size = new System.Drawing.Size(100, 16);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(8, 136);
            this.label6.Size = new System.Drawing.Size(100, 16);
            this.label6.Text = "IP adresa:";
            // 
            // label5
            // 
            this.label5.ForeColor = System.Drawing.Color.Blue;
            this.label5.Location = new System.Drawing.Point(8, 188);
            this.label5.Size = new System.Drawing.Size(144, 16);
            this.label5.Text = "www.belriren.example";
            // 
            // OAplikaciForm
            // 
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(234, 275);
            this.Controls.Add(this.eAdresa);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.bZavrit);
            this.Controls.Add(this.eDatum);
            this.Controls.Add(this.eVerze);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.eCopyright);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "O aplikaci";

		}
		#endregion

		private void bZavrit_Click(object sender, System.EventArgs e)
		{
			// Close has no DialogResult set, so the form offers nothing for a caller to inspect.
			Close();
		}
	}
}
