/*
 * Upload dialog for exported data. On Load it picks the intranet or internet server address from
 * Config according to whether the device IP is local, and reports a missing network when the IP is
 * loopback. Start sends every "Term*" file in Config.Instance.UploadDir to the address plus
 * "upload-put.php", logging each server reply and the totals. Only files whose reply begins with
 * "OK" are deleted. The wait cursor set at the start is always restored in the finally block.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace Belriren
{
	public class OdesilaniDatForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button bStart;
		private System.Windows.Forms.TextBox eLog;
		private System.Windows.Forms.TextBox eCil;
		private System.Windows.Forms.Button bStorno;

		public OdesilaniDatForm()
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
            this.eCil = new System.Windows.Forms.TextBox();
            this.eLog = new System.Windows.Forms.TextBox();
            this.bStart = new System.Windows.Forms.Button();
            this.bStorno = new System.Windows.Forms.Button();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(2, 2);
            this.label1.Size = new System.Drawing.Size(200, 16);
            this.label1.Text = "Přenést exportovaná data na adresu:";
            // 
            // eCil
            // 
            this.eCil.Location = new System.Drawing.Point(2, 20);
            this.eCil.Size = new System.Drawing.Size(230, 20);
            this.eCil.Text = "http://203.0.113.14:81/psion/";
            // 
            // eLog
            // 
            this.eLog.BackColor = System.Drawing.Color.LightYellow;
            this.eLog.Location = new System.Drawing.Point(2, 42);
            this.eLog.Multiline = true;
            this.eLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.eLog.Size = new System.Drawing.Size(230, 174);
            this.eLog.Text = "";
            this.eLog.WordWrap = false;
            // 
            // bStart
            // 
            this.bStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.bStart.Location = new System.Drawing.Point(24, 226);
            this.bStart.Size = new System.Drawing.Size(80, 40);
            this.bStart.Text = "Start";
            this.bStart.Click += new System.EventHandler(this.bStart_Click);
            // 
            // bStorno
            // 
            this.bStorno.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.bStorno.Location = new System.Drawing.Point(128, 226);
            this.bStorno.Size = new System.Drawing.Size(80, 40);
            this.bStorno.Text = "Storno";
            this.bStorno.Click += new System.EventHandler(this.bStorno_Click);
            // 
            // OdesilaniDatForm
            // 
            this.ClientSize = new System.Drawing.Size(234, 275);
            this.ControlBox = false;
            this.Controls.Add(this.bStorno);
            this.Controls.Add(this.bStart);
            this.Controls.Add(this.eLog);
            this.Controls.Add(this.eCil);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "Odesílání dat";
            this.Load += new System.EventHandler(this.OdesilaniDatForm_Load);

		}
		#endregion

		private void bStart_Click(object sender, System.EventArgs e)
		{
			Uni.CrHodiny();
			try 
			{ 
				eLog.Focus();
				eLog.Text += $"Začátek přenosu v {DateTime.Now}...\r\n";
				eLog.SelectionStart = eLog.Text.Length;
				eLog.ScrollToCaret();
				string Vysledek;
				int OK = 0;
				int Chyba = 0;
				try 
				{
					// An exception ends the loop; files already handled keep their outcome, the
					// rest stay on disk, and the totals below are still written.
					foreach (string fn in Directory.GetFiles(Config.Instance.UploadDir,"Term*"))
					{
						// The file name is appended directly, so the address in eCil must end with
						// "/".
						Vysledek = Uni.HttpUploadFile(fn, eCil.Text.Trim() + "upload-put.php");
						
						if (Vysledek.StartsWith("OK"))
						{
							OK++;
							// Files that are not acknowledged are kept, so they are sent again on
							// the next Start.
							File.Delete(fn);
						}
						else
						{
							Chyba++;
						}
						eLog.Text += $"{fn}: {Uni.OdstranEntryNaKonci(Vysledek)}\r\n"; 
						eLog.SelectionStart = eLog.Text.Length;
						eLog.ScrollToCaret();
					}
				}
				catch (Exception ex)
				{
					eLog.Text += ex.ToString() + "\r\n";
					Uni.Nahlas($"Chyba: {ex}");
				}
				eLog.Text += "---\r\n";
				if (OK > 0)
				{
					eLog.Text += $"Úspěšně přeneseno: {OK}\r\n"; 
				}
				if (Chyba > 0)
				{
					eLog.Text += $"Chybné přenosy: {Chyba}\r\n"; 
				}
				eLog.Text += $"Konec přenosu v {DateTime.Now}.\r\n";
				eLog.SelectionStart = eLog.Text.Length;
				eLog.ScrollToCaret();
				// After a run the cancel button is relabelled with Config.xxZavrit, and Start
				// stays available for another attempt.
				bStorno.Text = Config.xxZavrit;
				bStorno.Focus();
			}
			finally
			{
				Uni.CrNormal();
			}
		}

		private void bStorno_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void OdesilaniDatForm_Load(object sender, System.EventArgs e)
		{
			eLog.Text = "";
			string IPAdresa = Uni.ZjistiIpAdresu();
			Text = Uni.PridejNadpis(Text, IPAdresa);
			if (Uni.AdresaJeLokalni(IPAdresa))
			{
				eCil.Text = Config.Instance.WebServerIntranet;
			}
			else
			{
				eCil.Text = Config.Instance.WebServerInternet;			
			}

			// A loopback address means no network; Start stays enabled, but focus goes to Storno.
			if (IPAdresa.StartsWith("127."))
			{
				eLog.Text = "Není k dispozici síťové připojení.";
				bStorno.Focus();				
			}
			else
			{
				bStart.Focus();
			}
		}
	}
}
