// Stand-in for the Serial port library of the original handheld, which no registry serves: only
// the members the program calls. Port writes the bytes given to Output to the file its port name
// names (a serial device file or a plain file), so the receipt printer's port is that file.
using System;
using System.IO;

namespace Serial
{
	public class DetailedPortSettings
	{
	}

	public class HandshakeNone : DetailedPortSettings
	{
	}

	public class HandshakeXonXoff : DetailedPortSettings
	{
	}

	public class HandshakeCtsRts : DetailedPortSettings
	{
	}

	public class HandshakeDsrDtr : DetailedPortSettings
	{
	}

	public class Port
	{
		public int RThreshold;
		public int InputLen;
		public int SThreshold;
		private readonly string fJmeno;
		private Stream fProud;

		public Port(string aJmeno, DetailedPortSettings aNastaveni)
		{
			fJmeno = aJmeno;
		}

		public void Open()
		{
			fProud = new FileStream(fJmeno, FileMode.Append, FileAccess.Write);
		}

		public byte[] Output
		{
			set { fProud.Write(value, 0, value.Length); }
		}

		public void Flush()
		{
			fProud.Flush();
		}

		public void Close()
		{
			fProud.Close();
		}
	}
}
