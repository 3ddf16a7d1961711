using System;
using System.Windows.Forms;

namespace Belriren
{
	/// <summary>
	/// Testovací formulář s inicializací skeneru.
	/// </summary>
	public class TestForm : Form
	{
		private Button bZavrit;
		private PsionTeklogix.Barcode.Scanner Scanner;
		private PsionTeklogix.Barcode.ScannerServices.ScannerServicesDriver scannerServicesDriver; // Supports driver framework use

		/// <summary>
		/// Only type 1 creates the scanner driver.
		/// </summary>
		int TypTerminalu; //1-standalone;2-emb.

		#region Konstrukce/destrukce

		public TestForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The constructor fixes the type at 1, so the type 1 branch is the one that runs.
			TypTerminalu=1;

			#region inicializace pro skener
			try 
			{
				if (TypTerminalu==1)
				{
					scannerServicesDriver = new PsionTeklogix.Barcode.ScannerServices.ScannerServicesDriver(); // Supports driver framework use
					// Both flags are off, so the scanner prints neither the prefix code nor the
					// whole scanned code.
					scannerServicesDriver.ScanIndicator=false;  // FALSE = nevytiskne příslušný prefixový kód
					scannerServicesDriver.ScanResult=false;  // FALSE = nevytiskne celý kód	
					Scanner = new PsionTeklogix.Barcode.Scanner();
					Scanner.Driver=scannerServicesDriver;
				}
				
			}
			catch (Exception ex) 
			{
				// If scanner setup fails, the error is reported and the form still opens, with
				// Scanner possibly left null.
				Uni.Nahlas(string.Format("Chyba: {0}",ex.ToString()));
			}
			#endregion
					
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The scanner and its driver are released with the form.
			if (disposing && Scanner!=null)
			{
				Scanner.Dispose();
				scannerServicesDriver.Dispose();
			}
			base.Dispose( disposing );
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
			// 
			// bZavrit
			// 
			this.bZavrit.Location = new System.Drawing.Point(64, 152);
			this.bZavrit.Size = new System.Drawing.Size(104, 40);
			this.bZavrit.Text = "Zavřít";
			this.bZavrit.Click += new System.EventHandler(this.bZavrit_Click);
			// 
			// TestForm
			// 
			this.ClientSize = new System.Drawing.Size(234, 275);
			this.Controls.Add(this.bZavrit);
			this.Text="TestForm";
		}
		#endregion

		#region Události

		private void bZavrit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		#endregion
	}
}
