/*
 * Static helpers for the forms: message boxes, "y"/"n" text for booleans, null-safe reads from
 * SqlCeDataReader, mapping of column type names to SqlDbType and then to the ftb codes at the end
 * of the class, and text helpers for conditions, headings, line endings and ASCII conversion.
 * DbNazevTypuPole2InterniTyp chains the two type mappings, so a name becomes an SqlDbType first
 * and an ftb code second. The HTTP helpers and UpravPosunKomponent read credentials and offsets
 * from Config.Instance, so it must be ready before they run. FocusHandling takes a form plus the
 * sender and arguments of a KeyPress event.
 */
namespace Belriren
{
	using System;
	using System.IO;
	using System.Data;
	using System.Data.SqlServerCe;
	using System.Windows.Forms;
	using System.Net;

	public class Uni
	{
		public static void Nahlas(string aText)
		{
			MessageBox.Show(aText,"Informace",MessageBoxButtons.OK,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Offers Yes, No and Cancel, so callers must handle DialogResult.Cancel as well as Yes and
		/// No; the caller picks which button is preselected.
		/// </summary>
		public static DialogResult Ptejse(string aText,MessageBoxDefaultButton aVychoziTlacitko)
		{
			return MessageBox.Show(aText,"Dotaz",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question,aVychoziTlacitko);
		}

		/// <summary>
		/// Preselects the first button, which is Yes.
		/// </summary>
		public static DialogResult Ptejse(string aText)
		{
			return Uni.Ptejse(aText,MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Pairs with Char2Boolean, so a value stored as "y" or "n" reads back unchanged.
		/// </summary>
		public static string Boolean2Char(bool aHodnota)
		{
			if (aHodnota)
			{
				return "y";
			}
			else
			{
				return "n";
			}
		}

		/// <summary>
		/// Only the exact lowercase "y" gives true; "Y", "", "n" and null all give false without
		/// throwing.
		/// </summary>
		public static bool Char2Boolean(string aHodnota)
		{
			if (aHodnota == "y")
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// A database NULL comes back as "", so callers cannot tell NULL from an empty stored
		/// string.
		/// </summary>
		public static string ReaderGetString(SqlCeDataReader aReader,int aPoradi)
		{
			if (aReader.IsDBNull(aPoradi))
			{
				return "";
			}
			else
			{
				return aReader.GetString(aPoradi);
			}
		}

		/// <summary>
		/// A database NULL comes back as 0, the same as a stored zero.
		/// </summary>
		public static decimal ReaderGetDecimal(SqlCeDataReader aReader,int aPoradi)
		{
			if (aReader.IsDBNull(aPoradi))
			{
				return 0;
			}
			else
			{
				return aReader.GetDecimal(aPoradi);
			}
		}

		/// <summary>
		/// MappingName must match a column name of the bound table for the column to show data; the
		/// width is in pixels.
		/// </summary>
		public static DataGridTextBoxColumn NewGridColumn(string aJmenoPole,string aNadpis,int aSirka)
		{
			DataGridTextBoxColumn rc = new DataGridTextBoxColumn();
			rc.MappingName = aJmenoPole;
			rc.HeaderText = aNadpis;
			rc.Width = aSirka;
			return rc;
		}

		/// <summary>
		/// Pair with CrNormal after the long operation, which restores the default cursor and hides
		/// it again.
		/// </summary>
		public static void CrHodiny()
		{
			Cursor.Current = Cursors.WaitCursor;
			Cursor.Show();
		}

		public static void CrNormal()
		{
			Cursor.Current = Cursors.Default;
			Cursor.Hide();
		}

		/// <summary>
		/// Names must match exactly, case included; "Numeric" maps to Decimal. Any other name shows
		/// a warning captioned with the name and falls back to NVarChar, so the caller carries on
		/// treating the field as text.
		/// </summary>
		public static SqlDbType DbNazevTypuPole2Typ(string aTyp)
		{
			switch (aTyp)
			{
				case "SmallInt": return SqlDbType.SmallInt;
				case "Int": return SqlDbType.Int;
				case "Numeric": return SqlDbType.Decimal;
				case "NVarChar": return SqlDbType.NVarChar;
				case "NChar": return SqlDbType.NChar;
				case "NText": return SqlDbType.NText;
				case "DateTime": return SqlDbType.DateTime;
				default:
				{
					MessageBox.Show("Neznámý datový typ",aTyp,MessageBoxButtons.OK,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1);
					return SqlDbType.NVarChar;
				}					
			}
		}

		/// <summary>
		/// Numeric columns map to the internal double type. An unknown type shows a warning and
		/// returns ftbUnknown.
		/// </summary>
		public static short DbTypPole2InterniTyp(SqlDbType aTyp)
		{
			// All three text types collapse to ftbString; ftbBinary is never returned here.
			if	    (aTyp == SqlDbType.SmallInt) return ftbSmallint;
			else if (aTyp == SqlDbType.Int)		   return ftbInteger;
			else if (aTyp == SqlDbType.Decimal)		   return ftbDouble;
			else if (aTyp == SqlDbType.NVarChar)   return ftbString;
			else if (aTyp == SqlDbType.NChar)   return ftbString;
			else if (aTyp == SqlDbType.NText)	   return ftbString;
			else if (aTyp == SqlDbType.DateTime)   return ftbDateTime;
			else
			{
				MessageBox.Show("Neznámý datový typ",Convert.ToString (aTyp),MessageBoxButtons.OK,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1);
				return ftbUnknown;					
			}
		}

		/// <summary>
		/// Example: "Numeric" gives Decimal, then ftbDouble. An unknown name warns once in the
		/// first step and becomes NVarChar, which then maps to ftbString, so this path never yields
		/// ftbUnknown.
		/// </summary>
		public static short DbNazevTypuPole2InterniTyp(string aTyp)
		{
			return DbTypPole2InterniTyp(DbNazevTypuPole2Typ(aTyp));
		}

		/// <summary>
		/// Joins conditions with "and", each in parentheses, and inserts the text as given.
		/// Example: starting from "", adding "a=1" gives "(a=1)", then adding "b=2" gives
		/// "(a=1)and(b=2)".
		/// </summary>
		public static void PridejPodminku(ref string Podminka,string NovaPodminka)
		{
			if (Podminka == "")
			{
				Podminka = "("+NovaPodminka+")";
			}
			else
			{
				Podminka += "and("+NovaPodminka+")";
			}
		}

		/// <summary>
		/// Zjisti ip adresu PDA
		/// </summary>
		public static string ZjistiIpAdresu()
		{
			string jmeno = System.Net.Dns.GetHostName();
			System.Net.IPHostEntry info = Dns.GetHostByName(jmeno);

			// Takes the first resolved address only; if the host resolves to no address, indexing
			// the empty list throws IndexOutOfRangeException.
			return info.AddressList[0].ToString();
		}


		/// <summary>
		/// This function implements client-side of "multipart/form-data" HTTP POST method, which is
		/// widely used for file upload via HTML forms. It uploads one file with one POST connection
		/// to server. Note, that web-server must support "multipart/form-data" POST method.
		/// </summary>
		/// <param name="aLocalFile">Path local file to upload</param>
		/// <param name="aUploadUrl">Target URL. http://server.example/script.php</param>
		/// <returns>Text response from server</returns>
		public static string HttpUploadFile(string aLocalFile, string aUploadUrl)
		{
			// Uses the upload credentials from Config.Instance; the local path goes in as text
			// field Nazev before being passed to WriteFile under Soubor, and the server's reply
			// text is returned from SendRequest.
			MyHttpPost thePost = new MyHttpPost(aUploadUrl,Config.Instance.WebUploadUserName,Config.Instance.WebUploadPassword);
			thePost.WriteText("Nazev", aLocalFile);
			thePost.WriteFile("Soubor", aLocalFile,"application/octet-stream");
			return thePost.SendRequest();		
		}

		/// <summary>
		/// Stáhne uvedená URL
		/// </summary>
		public static string HttpDownloadFile(string aUrl)
		{
			const int	KBUFSIZE = 2048;
			System.Text.StringBuilder rc = new System.Text.StringBuilder (KBUFSIZE);
				
			// Uses the download credentials; KeepAlive false closes the connection after this
			// single request.
			System.Net.HttpWebRequest webrequest = (System.Net.HttpWebRequest) System.Net.WebRequest.Create (aUrl);
			webrequest.Credentials = new System.Net.NetworkCredential (Config.Instance.WebDownloadUserName,Config.Instance.WebDownloadPassword);
			webrequest.KeepAlive = false;

			System.Net.HttpWebResponse webresponse = (System.Net.HttpWebResponse) webrequest.GetResponse();
			System.IO.Stream datastream = webresponse.GetResponseStream();
			System.IO.StreamReader reader = new System.IO.StreamReader (datastream);
			// Reads text in 2048-character chunks until Read returns 0; StreamReader with no
			// encoding given reads UTF-8 unless a byte order mark says otherwise.
			char[] data = new char[KBUFSIZE];
			int ReadCount = reader.Read (data, 0, data.Length);
			while(ReadCount > 0) 
			{
				rc.Append(new string(data, 0, ReadCount));
				ReadCount = reader.Read (data, 0, data.Length);
			}
			datastream.Close();
			reader.Close();			
			webresponse.Close();

			return rc.ToString ();
		}

		/// <summary>
		/// Stáhne uvedenou URL
		/// </summary>
		public static void HttpDownloadFileToStream(string aUrl,Stream aCil)
		{
			// Same request setup as HttpDownloadFile, but raw bytes are copied in 8192-byte blocks
			// straight into aCil, with no text decoding.
			HttpWebRequest webrequest = (HttpWebRequest) System.Net.WebRequest.Create (aUrl);
			webrequest.Credentials = new System.Net.NetworkCredential (Config.Instance.WebDownloadUserName,Config.Instance.WebDownloadPassword);
			webrequest.KeepAlive = false;

			HttpWebResponse webresponse = (HttpWebResponse) webrequest.GetResponse();
			Stream datastream = webresponse.GetResponseStream();
			byte[] data = new byte[8192];
			int ReadCount;
			// aCil is written from its current position and is neither closed nor rewound here;
			// that stays with the caller.
			while((ReadCount = datastream.Read(data, 0, data.Length)) > 0)
			{
				aCil.Write(data,0,ReadCount);
			}
			datastream.Close();
			webresponse.Close();
		}

		/// <summary>
		/// Odstraní závorku na konci nadpisu a mezery před ní
		/// </summary>
		public static string OdstranNadpis(string aNadpis)
		{
			// Cuts at the first " " followed by "(", then trims. Example: "Saw  (X)" gives "Saw".
			// Without that pair the text comes back untouched and untrimmed, and a "(" with no
			// space before it is not cut.
			int Pozice = aNadpis.IndexOf(" (");

			// Neni zavorka nalezena
			if (Pozice < 0)
			{
				return aNadpis;
			}
			else
			{
				return (aNadpis.Substring(0,Pozice)).Trim();
			}
		}

		/// <summary>
		/// Přidá na konec nadpisu komponenty naformátovaný vstup
		/// </summary>
		/// <param name="aNadpis">Nadpis</param>
		/// <param name="aPridat">"" nebo Stihl nebo Viking nebo Stihl,Viking</param>
		/// <returns>Nový nadpis</returns>
		public static string PridejNadpis(string aNadpis,string aPridat)
		{
			// The old suffix is stripped first, so repeated calls replace it rather than stack.
			// Example: "Saw (A)" with "B" gives "Saw (B)"; with "" it gives "Saw".
			aNadpis = OdstranNadpis(aNadpis);

			if (aPridat != "")
			{
				return aNadpis+" ("+aPridat+")";
			}
			else
			{
				return aNadpis;
			}
		}

		/// <summary>
		/// Čistí text ne retezec, na kterem se da testovat vyskyt substringu
		/// </summary>
		public static string OdstranEntryNaKonci(string aText)
		{
			int delka = aText.Length;
			// Drops any mix of trailing CR (13) and LF (10). Example: "abc\r\n\r\n" gives "abc";
			// an empty string stays empty.
			while ((delka > 0) && (aText[delka - 1] == 13 | aText[delka - 1] == 10))
			{
				delka--;
			}
			return aText.Substring(0,delka);
		}

		/// <summary>
		/// Odstraní diakritiku z textu
		/// </summary>
		public static string OdstranDiakritiku(string aText)
		{
			// Each listed accented letter maps to its base letter and a non-breaking space to a
			// plain space; every other character passes through to the ASCII check below.
			string	Vysledek = "";

			foreach (char r in aText)
			{
				char NewChar = r;

				switch (r)
				{
					case 'Á':
					case 'Â':
					case 'Ä':
					case 'Ă':
					case 'Ą':
						NewChar = 'A';
						break;
					case 'á':
					case 'â':
					case 'ä':
					case 'ă':
					case 'ą':
						NewChar = 'a';
						break;
					case 'Ç':
					case 'Ć':
					case 'Č':
						NewChar = 'C';
						break;
					case 'ç':
					case 'ć':
					case 'č':
						NewChar = 'c';
						break;
					case 'Ď':
					case 'Đ':
						NewChar = 'D';
						break;
					case 'ď':
					case 'đ':
						NewChar = 'd';
						break;
					case 'É':
					case 'Ë':
					case 'Ę':
					case 'Ě':
						NewChar = 'E';
						break;
					case 'é':
					case 'ë':
					case 'ę':
					case 'ě':
						NewChar = 'e';
						break;
					case 'Í':
					case 'Î':
						NewChar = 'I';
						break;
					case 'í':
					case 'î':
						NewChar = 'i';
						break;
					case 'Ĺ':
					case 'Ľ':
					case 'Ł':
						NewChar = 'L';
						break;
					case 'ĺ':
					case 'ľ':
					case 'ł':
						NewChar = 'l';
						break;
					case 'Ń':
					case 'Ň':
						NewChar = 'N';
						break;
					case 'ń':
					case 'ň':
						NewChar = 'n';
						break;
					case 'Ó':
					case 'Ô':
					case 'Ö':
					case 'Ő':
						NewChar = 'O';
						break;
					case 'ó':
					case 'ô':
					case 'ö':
					case 'ő':
						NewChar = 'o';
						break;
					case 'Ŕ':
					case 'Ř':
						NewChar = 'R';
						break;
					case 'ŕ':
					case 'ř':
						NewChar = 'r';
						break;
					case 'Ś':
					case 'Ş':
					case 'Š':
						NewChar = 'S';
						break;
					case 'ś':
					case 'ş':
					case 'š':
						NewChar = 's';
						break;
					case 'Ţ':
					case 'Ť':
						NewChar = 'T';
						break;
					case 'ţ':
					case 'ť':
						NewChar = 't';
						break;
					case 'Ú':
					case 'Ü':
					case 'Ů':
					case 'Ű':
						NewChar = 'U';
						break;
					case 'ú':
					case 'ü':
					case 'ů':
					case 'ű':
						NewChar = 'u';
						break;
					case 'Ý':
						NewChar = 'Y';
						break;
					case 'ý':
						NewChar = 'y';
						break;
					case 'Ź':
					case 'Ż':
					case 'Ž':
						NewChar = 'Z';
						break;
					case 'ź':
					case 'ż':
					case 'ž':
						NewChar = 'z';
						break;
					case (char)0xA0: // Non-Breaking Space
						NewChar = ' ';
						break;
				}

				// ASCII only
				if (NewChar > 0x7F)
				{
					// Catches anything the switch left above ASCII, e.g. 'ß' or '€' become '?', so
					// "Čaj ß" gives "Caj ?".
					NewChar = '?';
				}

				Vysledek += NewChar;
			}

			return Vysledek;
		}


		public static void DebugInfo(string s)
		{
		}

		public static void DebugInfo(string s,object o)
		{
		}

		public static void DebugInfo(string s,object o1, object o2)
		{
		}

		public static bool AdresaJeLokalni(string aAdresa)
		{
			// Plain text prefix test on the string; the address is not parsed, and the "|"
			// operator evaluates all three StartsWith calls.
			return aAdresa.StartsWith("192.168.")
				| aAdresa.StartsWith("172.17.")
				| aAdresa.StartsWith("169.254.");
		}

		/// <summary>
		/// "M" for true, "V" for false.
		/// </summary>
		public static string RozliseniProdeje(bool aMaloobchodni)
		{
			if (aMaloobchodni)
			{
				return "M";
			}
			else
			{
				return "V";
			}
		}

		public static string RozliseniProdeje(string PuvodniText,bool aMaloobchodni)
		{
			// Example: "Doklad" with true gives "Doklad [M]".
			return string.Format("{0} [{1}]",PuvodniText,RozliseniProdeje(aMaloobchodni));
		}

		/// <summary>
		/// Moves only the direct children down by Config.Instance.PosunKomponent, not nested
		/// controls; each call shifts again, so it must run once per form.
		/// </summary>
		public static void UpravPosunKomponent(Control Kde)
		{
			foreach (Control jc in Kde.Controls)
			{
				jc.Top = jc.Top + Config.Instance.PosunKomponent;
			}
		}

		/// <summary>
		/// Returns the first aDelka characters, e.g. "abcdef" with 3 gives "abc"; a length at or
		/// above the text length returns it whole, and a negative length throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static string Orizni(string aText,int aDelka)
		{
			if (aDelka > aText.Length)
			{
				return aText;
			}
			else
			{
				return aText.Substring(0,aDelka);
			}
		}

		public static void PridejRadek(ref string aKam,string aPridat)
		{
			// Every added line ends with CR LF, including the last.
			aKam += aPridat + '\r'+'\n';
		}

		public static string DejSouborKTisku(string aJmenoSouboru,string aCisloDokladu)
		{
			string[] Nahrazovana = {"DATE","TIME","NUMBER"};
			// The "/" in the date format is replaced by the current culture's date separator, so
			// output differs by locale.
			string[] Nahradni = {String.Format("{0:d/M/yyyy}", System.DateTime.Today),String.Format("{0:HH:mm:ss}", System.DateTime.Now),aCisloDokladu};

			string	Vysledek;

			// A missing or unreadable file yields an empty result instead of an exception.
			try
			{
				using (StreamReader sr = new StreamReader(aJmenoSouboru))
				{
					Vysledek = sr.ReadToEnd();
				}
			} 
			catch {Vysledek = "";}

			// Replaces $DATE, $TIME and $NUMBER in that order; matching is case-sensitive.
			for (int i=0;i<=2;i++)
			{
				Vysledek = Vysledek.Replace("$"+Nahrazovana[i],Nahradni[i]);
			}

			return Vysledek;
		}

		
		/// <summary>
		/// Acts only on Enter; it moves focus to the next enabled, visible control in
		/// aForm.Controls order, not in tab order.
		/// </summary>
		public static void FocusHandling(Form aForm,object sender,KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				// A sender that is not a direct child of the form, such as one inside a panel,
				// gives -1 and nothing happens.
				int IndexPole = aForm.Controls.IndexOf(sender as Control);
				if (IndexPole < 0)
				{
					return;
				}
				int VychoziIndex = IndexPole;

				// Prejde na dalsi dostupne pole
				do
				{
					// Wraps to index 0; the loop ends on reaching the start index, so if nothing
					// else qualifies the sender itself is checked last and refocused.
					IndexPole++;
					if (IndexPole >= aForm.Controls.Count)
					{
						IndexPole = 0;
					}

					try
					{
						// An exception from a control is swallowed and the search moves to the
						// next one; a TextBox gets its text selected, and Handled stops further
						// processing of Enter.
						if(aForm.Controls[IndexPole].Enabled & aForm.Controls[IndexPole].Visible)
						{
							aForm.Controls[IndexPole].Focus();
							// pokud je to textbox, vybere text
							if (aForm.Controls[IndexPole] as TextBox != null)
							{
								((TextBox)aForm.Controls[IndexPole]).SelectAll();
							}
							e.Handled = true;
							break;
						}
					}
					catch {}
				}
				while (IndexPole != VychoziIndex);
			}
		}
		/// <summary>
		/// Internal field type codes returned as short by DbTypPole2InterniTyp.
		/// </summary>
		public const int ftbUnknown    = 0;
		public const int ftbSmallint   = 1;
		public const int ftbInteger    = 2;
		public const int ftbDouble     = 3;
		public const int ftbString     = 4;
		public const int ftbDateTime   = 5;
		public const int ftbBinary     = 6;
	}
}
