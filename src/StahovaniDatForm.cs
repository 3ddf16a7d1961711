/*
 * Downloads a set of files from a web server into the configured download directory. On load it
 * picks the intranet or internet source by the terminal's address. Start fetches a listing of file
 * names with server timestamps, skips names that would leave the directory, and downloads only
 * files whose local write time is older than the server's, writing an empty flag file beside each.
 * Each downloaded file gets the server's timestamp so the next run sees it as current, and
 * progress, errors and total kilobytes go to the log box.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Belriren
{
	/// <summary>
	/// Formulář slouží pro potvrzení celkového začátku přenosu dat do terminálu.
	/// </summary>
	public class StahovaniDatForm : System.Windows.Forms.Form
	{
		private Button bStorno;
		private Button bStart;
		private TextBox eLog;
		private TextBox eZdroj;
		private Label label1;

		#region Konstrukce/destrukce
		public StahovaniDatForm()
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
		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.bStorno = new System.Windows.Forms.Button();
			this.bStart = new System.Windows.Forms.Button();
			this.eLog = new System.Windows.Forms.TextBox();
			this.eZdroj = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			// 
			// bStorno
			// 
			this.bStorno.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.bStorno.Location = new System.Drawing.Point(128, 226);
			this.bStorno.Size = new System.Drawing.Size(80, 40);
			this.bStorno.Text = "Storno";
			this.bStorno.Click += new System.EventHandler(this.bStorno_Click);
			// 
			// bStart
			// 
			this.bStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.bStart.Location = new System.Drawing.Point(24, 226);
			this.bStart.Size = new System.Drawing.Size(80, 40);
			this.bStart.Text = "Start";
			this.bStart.Click += new System.EventHandler(this.bStart_Click);
			// 
			// eLog
			// 
			this.eLog.BackColor = System.Drawing.Color.LightGreen;
			this.eLog.Location = new System.Drawing.Point(2, 42);
			this.eLog.Multiline = true;
			this.eLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.eLog.Size = new System.Drawing.Size(230, 174);
			this.eLog.Text = "";
			this.eLog.WordWrap = false;
			// 
			// eZdroj
			// 
			this.eZdroj.Location = new System.Drawing.Point(2, 20);
			this.eZdroj.Size = new System.Drawing.Size(230, 20);
			this.eZdroj.Text = "http://intranet.example:81/psion/";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(2, 2);
			this.label1.Size = new System.Drawing.Size(200, 16);
			this.label1.Text = "Stáhnout data z adresy:";
			// 
			// StahovaniDatForm
			// 
			this.ClientSize = new System.Drawing.Size(234, 275);
			this.ControlBox = false;
			this.Controls.Add(this.bStorno);
			this.Controls.Add(this.bStart);
			this.Controls.Add(this.eLog);
			this.Controls.Add(this.eZdroj);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Stahování dat";
			this.Load += new System.EventHandler(this.StahovaniDatForm_Load);

		}
		#endregion

		#region Události

		private void StahovaniDatForm_Load(object sender, EventArgs e)
		{
			eLog.Text="";

			//vypis do titulku okna ip
			string ip=Uni.ZjistiIpAdresu();
			this.Text=Uni.PridejNadpis(this.Text,ip);

			// Which configured server is shown depends on Uni.AdresaJeLokalni; the user can still
			// edit the address before pressing Start.
			if (Uni.AdresaJeLokalni(ip))
			{
				//zdroj na intranetu
				eZdroj.Text=Config.Instance.WebServerIntranet;
			}else{
				//zdroj na Internetu
				eZdroj.Text=Config.Instance.WebServerInternet;
			}

			// A loopback address means no network connection, so focus goes to Storno instead of
			// Start.
			if (ip.StartsWith("127."))
			{
				eLog.Text="Není k dispozici síťové připojení.";
				bStorno.Focus();
			}else{
				bStart.Focus();
			}
		}

		/// <summary>
		/// Start.
		/// </summary>
		private void bStart_Click(object sender, System.EventArgs e)
		{
			long celkemStazeno=0;

			eLog.Focus();
			// This is undone by the call in the finally block, so it is reset even when an
			// exception leaves this method.
			Uni.CrHodiny();
			try
			{
				#region Stahování

				eLog.Text+=String.Format("Začátek přenosu v {0}...\r\n",DateTime.Now);
				eLog.SelectionStart=eLog.Text.Length;
				eLog.ScrollToCaret();

				try
				{
					//stáhni seznam souborů s datem a časem:
					string seznam=Uni.HttpDownloadFile(eZdroj.Text.Trim()+"download-list.php?showtime=1");
					// Splitting on both CR and LF leaves empty entries between them, which the
					// check below skips.
					string[] soubory=seznam.Split(new char[]{'\r','\n'});
					foreach (string x0 in soubory)
					{
						string x=x0.Trim();

						#region Zpracování jednoho souboru
						if (x!="")
						{
							// Each line must be a name, a space and a timestamp. A line without a
							// space makes p[1] throw, and the outer catch logs the error and stops
							// the remaining files.
							string[] p=x.Split(' ');
							string soubor=p[0].Trim();
							string datDleServeru=p[1].Trim();
							if (!JeNazevVAdresari(soubor))
							{
								eLog.Text+=String.Format("Neplatný název souboru: {0}\r\n",soubor);
								eLog.SelectionStart=eLog.Text.Length;
								eLog.ScrollToCaret();
								continue;
							}
							string datVPsionu=ZjistiDatumSouboru(soubor);
							// Both sides use the fixed-width form produced by ZjistiDatumSouboru,
							// so string order matches time order. A missing local file gives an
							// empty string, which sorts before any timestamp and forces a
							// download.
							if (datVPsionu.CompareTo(datDleServeru)<0)
							{
								//Stahni soubor metodou download pro velke soubory
								string cil=Config.Instance.DownloadDir + "\\"+ soubor;
								// FileMode.Create truncates any older local copy before the new
								// content is written.
								using (System.IO.FileStream f=new System.IO.FileStream(cil,System.IO.FileMode.Create))
								{
									// The empty .flg file is created only after this download call
									// returns. A file that did not come whole is deleted: with the
									// current time it would look newer than the server's copy and
									// never be fetched again.
									try
									{
										Uni.HttpDownloadFileToStream(eZdroj.Text.Trim()+"/download-get.php?filename="+soubor,f);
									}
									catch
									{
										f.Close();
										System.IO.File.Delete(cil);
										throw;
									}
									f.Close();
									//vytvoř nulový flag soubor
                                    using (System.IO.FileStream fl=new System.IO.FileStream(cil+Config.ImportFlag,System.IO.FileMode.Create))
									{
										fl.Close();
									}
								}

								//nastav datum a cas podle puvodniho souboru v PC
								OpenNETCF.IO.FileEx.SetLastWriteTime(cil,RozlozDatumSouboru(datDleServeru));
								OpenNETCF.IO.FileEx.SetLastAccessTime(cil,RozlozDatumSouboru(datDleServeru));
								OpenNETCF.IO.FileEx.SetCreationTime(cil,RozlozDatumSouboru(datDleServeru));

								//detekuj velikost souboru
								System.IO.FileInfo fi=new System.IO.FileInfo(cil);
								// The size is read back from disk after the stream is closed.
								celkemStazeno+=fi.Length;

								//zapiš summary
								eLog.Text+=x+"\r\n";
								eLog.SelectionStart=eLog.Text.Length;
								eLog.ScrollToCaret();
							}
						}
						#endregion
					}
				}
				catch (Exception ex)
				{
					// An exception from any file ends the loop, but the end time and byte total
					// below are still logged.
					eLog.Text+=ex.ToString()+"\r\n";
					Uni.Nahlas(string.Format("Chyba: {0}",ex.ToString()));
				}

				eLog.Text+=String.Format("Konec přenosu v {0}.\r\n",DateTime.Now);
				// This rounds to the nearest kilobyte: 1536 bytes give (1536+512)/1024 = 2.
				eLog.Text+=String.Format("Staženo: {0} kB",(celkemStazeno	+512)/1024)+"\r\n";
				eLog.SelectionStart=eLog.Text.Length;
				eLog.ScrollToCaret();

				// After a transfer the cancel button carries the configured close caption.
				bStorno.Text=Config.xxZavrit;
				bStorno.Focus();

				#endregion
			}
			finally
			{
			  Uni.CrNormal();
			}
		}

		/// <summary>
		/// Ověří, že název souboru zůstává uvnitř adresáře pro stahování.
		/// </summary>
		private static bool JeNazevVAdresari(string aSoubor)
		{
			// Empty names, any colon and rooted paths are rejected before the segments are
			// checked.
			if (aSoubor.Length==0 || aSoubor.IndexOf(':')>=0 || System.IO.Path.IsPathRooted(aSoubor))
			{return false;}
			foreach (string cast in aSoubor.Split(new char[]{'\\','/'}))
			{
				string c=cast.Trim();
				// A segment is refused only when it contains two dots and has nothing but dots and
				// spaces, so ".." and " ... " fail while "a..b" passes.
				if (c.IndexOf("..")>=0 && c.Trim(' ','.').Length==0)
				{return false;}
			}
			return true;
		}

		/// <summary>
		/// Vrátí datum zapsaného souboru formatovaný jako rrrrmmdd-hhmmss.
		/// </summary>
		private string ZjistiDatumSouboru(string aSoubor)
		{
			string f=Config.Instance.DownloadDir + "\\"+ aSoubor;
            if (!System.IO.File.Exists(f))
			{return "";}
			// Only the write time is compared, and bStart_Click sets that time after each
			// download.
			DateTime dt=System.IO.File.GetLastWriteTime(f);
			return String.Format("{0:d4}{1:d2}{2:d2}-{3:d2}{4:d2}{5:d2}",dt.Year,dt.Month,dt.Day,dt.Hour,dt.Minute,dt.Second);
		}
		
		/// <summary>
		/// Převede datum formatované jako rrrrmmdd-hhmmss na DateTime.
		/// </summary>
		private DateTime RozlozDatumSouboru(string aDatum)
		{
			aDatum=aDatum.Trim();
			// A string shorter than 13 characters yields the current time. Otherwise the fields
			// are read from fixed offsets, skipping the separator at index 8.
			if (aDatum.Length<13)
			{
				return DateTime.Now;
			}
			return new DateTime(Convert.ToInt32(aDatum.Substring(0,4)),Convert.ToInt32(aDatum.Substring(4,2)),Convert.ToInt32(aDatum.Substring(6,2)),Convert.ToInt32(aDatum.Substring(9,2)),Convert.ToInt32(aDatum.Substring(11,2)),Convert.ToInt32(aDatum.Substring(13,2)));
		}

		/// <summary>
		/// Storno.
		/// </summary>
		private void bStorno_Click(object sender, System.EventArgs e)
		{
			// The Cancel result closes the dialog whether or not a transfer has run.
			this.DialogResult=DialogResult.Cancel;
		}
		#endregion
	}
}
