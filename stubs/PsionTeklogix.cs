// Stand-in for the Psion Teklogix barcode and LED libraries of the original handheld, which no
// registry serves: only the members the program calls. Nothing scans on this machine, so
// Scanner.Sejmi delivers a scanned text by raising ScanCompleteEvent, and there are no LEDs.
using System;

namespace PsionTeklogix.Barcode
{
	public delegate void ScanCompleteEventHandler(object sender, ScanCompleteEventArgs e);

	public class ScanCompleteEventArgs : EventArgs
	{
		public readonly string Text;

		public ScanCompleteEventArgs(string aText)
		{
			Text = aText;
		}
	}

	public class Scanner : System.ComponentModel.Component
	{
		public ScannerServices.ScannerServicesDriver Driver;
		public event ScanCompleteEventHandler ScanCompleteEvent;

		/// <summary>
		/// Delivers a scanned code as the scanner's driver would.
		/// </summary>
		public void Sejmi(string aText)
		{
			if (ScanCompleteEvent != null) ScanCompleteEvent(this, new ScanCompleteEventArgs(aText));
		}
	}
}

namespace PsionTeklogix.Barcode.ScannerServices
{
	public class ScannerServicesDriver : System.ComponentModel.Component
	{
		public bool ScanIndicator;
		public bool ScanResult;
	}
}

namespace PsionTeklogix.Indicators
{
	public class LED
	{
		public static string[] EnumerateLEDs()
		{
			return new string[0];
		}

		public static LED GetLEDInstance(string aName)
		{
			return new LED();
		}

		public void Pulse(string aColor, int aMilliseconds, bool aRepeat, bool aSound)
		{
		}
	}
}
