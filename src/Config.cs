/*
 * Wraps a SQL Server Compact database file, reads and writes key=value settings from a text file,
 * and maps numeric record kinds to table name stems and display names. UniDb builds its file path
 * from Config.HomeDir and opens one shared connection on first use of Connection, which most of
 * its query helpers reuse. A fresh database is made by deleting the file, creating an empty one
 * and running a script file statement by statement. Record headers are written to the table whose
 * name is the stem from UniDoklad.DruhDokladu2Tabulka plus "1". Config is normally reached through
 * Instance, whose constructor reads the settings file at once.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Belriren
{
	#region DATABÁZE
	
	public class UniDb
	{
		/// <summary>
		/// Opened by the Connection getter on first access and then kept open and shared by every
		/// helper that uses Connection; nothing in UniDb closes it.
		/// </summary>
		protected SqlCeConnection fConnection;

		public string DatabaseName;
		/// <summary>
		/// Five prepared commands, one per EAN column, created once by PripravHledaniDleEanu and
		/// reused for every 13-character code.
		/// </summary>
		protected SqlCeCommand[] qHledaniEan;
		/// <summary>
		/// These defaults of 1 stay in effect until NactiDbNastaveni finds a ConfigLocal row.
		/// </summary>
		public short StdPobocka = 1;
		public short StdLokace = 1;
		public short Terminal = 1;
		public short VerzeDat = 1;

		/// <summary>
		/// Has no WHERE clause, so every ConfigLocal row gets the values. VerzeDat is read by
		/// NactiDbNastaveni but not written here. It runs through MainForm.Hlavni.Db, not through
		/// this instance.
		/// </summary>
		public void ZapisDbNastaveni()
		{
			MainForm.Hlavni.Db.QueryExecute(String.Format("UPDATE ConfigLocal SET AktPobocka={0},AktLokace={1},Terminal={2}",StdPobocka,StdLokace,Terminal));
		}

		/// <summary>
		/// Only the first row is read, and an empty ConfigLocal leaves the fields as they were. The
		/// ordinals 0 to 3 must follow the column order of the SELECT, and GetInt16 throws on a
		/// NULL column.
		/// </summary>
		public void NactiDbNastaveni()
		{
			SqlCeCommand CmdQuery = new SqlCeCommand("SELECT AktPobocka,AktLokace,Terminal,VerzeDat FROM ConfigLocal",Connection);
			SqlCeDataReader reader = CmdQuery.ExecuteReader();
			try
			{
				if(reader.Read())
				{
					StdPobocka = reader.GetInt16(0);
					StdLokace = reader.GetInt16(1);
					Terminal = reader.GetInt16(2);
					VerzeDat = reader.GetInt16(3);
				}
			}
			finally
			{
				reader.Close();
			}
		}

		/// <summary>
		/// Rebuilt from DatabaseName on each read, so changing DatabaseName after Connection has
		/// opened does not affect fConnection.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				return "Data Source = "+DatabaseName;
			}
		}
		
		public UniDb()
		{
			DatabaseName = Config.HomeDir+Config.DatabaseFileName;
		}

		/// <summary>
		/// The first access creates and opens the connection. Later accesses return that same
		/// object without checking its state.
		/// </summary>
		public SqlCeConnection Connection
		{
			get
			{
				if(fConnection==null)
				{
					fConnection = new SqlCeConnection(ConnectionString);
					fConnection.Open();
				}
				return fConnection;
			}
		}

		/// <summary>
		/// Uses its own connection, not fConnection, and closes it when done. Nonblank lines are
		/// collected and run as one statement as soon as the collected text ends with a semicolon
		/// at the end of a line. For example, "CREATE TABLE A (" and "x int);" become "CREATE TABLE
		/// A (\nx int);\n" and run once. Text after the last such semicolon is never run. A failing
		/// statement throws out of the loop.
		/// </summary>
		public void VytvorStrukturuDatabaze()
		{
			SqlCeConnection DbConnection = new SqlCeConnection(ConnectionString);
			SqlCeCommand Query = new SqlCeCommand();
			Query.Connection = DbConnection;
			DbConnection.Open();
			StreamReader sr = null;
			try
			{
				String line;
				String data="";
				int positionOfCommentStart, positionOfCommentEnd;
				sr = new StreamReader(Config.HomeDir+Config.DbScript);

				while((line = sr.ReadLine())!=null)
				{
				
					
					// Remove comments

					line = line.Trim();
					positionOfCommentStart = line.IndexOf("/*");
					positionOfCommentEnd = line.LastIndexOf("*/");
					if ((positionOfCommentStart >= 0 ) & (positionOfCommentEnd > positionOfCommentStart))
					{
						// The +2 keeps the two closing characters inside the removed range. For
						// example, start 2 and end 5 remove 5 characters, indices 2 to 6.
						line = line.Remove(positionOfCommentStart, positionOfCommentEnd-positionOfCommentStart+2);
						line = line.Trim();
					}
					
					// Append the line for command
					if (line != "")
					{
						data = data + line + "\n";
					}

					
					// This is command string, exec ...
					if (data.EndsWith(";\n"))
					{
						Query.CommandText = data;
						Uni.DebugInfo(data);
						Query.ExecuteNonQuery();
						data = "";
					}

				}
			}
			finally
			{
				// The script is closed when a statement fails too.
				if (sr != null) sr.Close();
				DbConnection.Close();
			}
		}

		/// <summary>
		/// The file is deleted first because CreateDatabase needs the file to be absent. It must
		/// then exist before VytvorStrukturuDatabaze opens its connection, so the order of these
		/// three steps matters.
		/// </summary>
		public void ZalozDatabazi()
		{
			// smaž pokud existuje
			if (File.Exists(DatabaseName))
			{
				File.Delete(DatabaseName);
			}
			// vytvoř prázdnou databázi
			new SqlCeEngine(ConnectionString).CreateDatabase();
			// vytvoř strukturu
			VytvorStrukturuDatabaze();
			MessageBox.Show("Založena prázdná databáze. Nezapomeňte zkontrolovat nastavení databáze (číslo terminálu atd.)...");
		}

		public bool DatabazeExistuje()
		{
			return File.Exists(DatabaseName);
		}

		/// <summary>
		/// Returns the stored MinuleCislo plus one for the terminal and kind pair, or 1 when no row
		/// exists. For example, a stored 41 gives 42. Nothing is written here;
		/// ZapisPouziteCisloDokladu stores a number.
		/// </summary>
		public int ZjistiVolneCisloDokladu(short aDruhDokladu, short aTerminal)
		{
			SqlCeCommand CmdQuery = new SqlCeCommand(String.Format("SELECT MinuleCislo FROM PouzitaCisla WHERE (Terminal={0})and(Kod={1})",aTerminal,aDruhDokladu),Connection);
			SqlCeDataReader reader = CmdQuery.ExecuteReader();
			try
			{
				if(reader.Read())
				{
					return reader.GetInt32(0)+1;
				}
				return 1;
			}
			finally
			{
				reader.Close();
			}
		}
		
		/// <summary>
		/// Joins columns 0, 4 and 2 in that order, each after ", " and skipped when NULL. Jmeno2
		/// and Psc are selected but not used. For example, Jmeno1 "X", Mesto "Y" and a NULL Ulice
		/// give "X, Y". With a NULL Jmeno1 the result starts with ", ". Returns "" when no row
		/// matches.
		/// </summary>
		public string ZjistiUdajeOOdberateli(short aOdberatelPobocka, Int32 aOdberatelKod)
		{
			SqlCeCommand CmdQuery = new SqlCeCommand(String.Format("SELECT a.Jmeno1, a.Jmeno2, a.Ulice, a.Psc, a.Mesto FROM Odberat a WHERE (a.Pobocka={0})and(a.Kod={1})",aOdberatelPobocka,aOdberatelKod),Connection);
			SqlCeDataReader reader = CmdQuery.ExecuteReader();
			try
			{
				if(reader.Read())
				{
					return (reader.IsDBNull(0) ?"" : reader.GetString(0))+(reader.IsDBNull(4) ?"" : ", "+reader.GetString(4))+(reader.IsDBNull(2) ?"" : ", "+reader.GetString(2));
				}
				return "";
			}
			finally
			{
				reader.Close();
			}
		}

		/// <summary>
		/// Tries the update first and inserts only when no row was affected, so the first use of a
		/// terminal and kind pair creates its row. The given number is stored as is, without
		/// comparing it to the current value.
		/// </summary>
		public void ZapisPouziteCisloDokladu(short aDruhDokladu, short aTerminal, int aPouziteCislo)
		{
			SqlCeCommand CmdQuery = new SqlCeCommand(String.Format("UPDATE PouzitaCisla SET MinuleCislo={2} WHERE (Terminal={0})and(Kod={1})",aTerminal,aDruhDokladu,aPouziteCislo),Connection);
			if(CmdQuery.ExecuteNonQuery()<=0)
			{
				SqlCeCommand CmdQuery2 = new SqlCeCommand(String.Format("INSERT INTO PouzitaCisla (Terminal, Kod, MinuleCislo) VALUES ({0},{1},{2})",aTerminal,aDruhDokladu,aPouziteCislo),Connection);
				CmdQuery2.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Targets the stem table with the suffix "1". An unknown kind gives an empty stem, so the
		/// name becomes just "1".
		/// </summary>
		public void NastavStavDokladu(short aDruhDokladu,int aTerminal,int aCisloDokladu,short aStav)
		{
			SqlCeCommand CmdQuery = new SqlCeCommand(String.Format("UPDATE {0}1 SET Status={1} WHERE (Terminal={2})and(Kod={3})",UniDoklad.DruhDokladu2Tabulka(aDruhDokladu),aStav,aTerminal,aCisloDokladu),Connection);
			CmdQuery.ExecuteNonQuery();
		}

		/// <summary>
		/// Deletes only from the "1" table for that kind.
		/// </summary>
		public void ZrusCelyDoklad(short aDruhDokladu,short aTerminal,int aCisloDokladu)
		{
			SqlCeCommand CmdQuery = new SqlCeCommand(String.Format("DELETE FROM {0}1 WHERE (Terminal={1})and(Kod={2})",UniDoklad.DruhDokladu2Tabulka(aDruhDokladu),aTerminal,aCisloDokladu),Connection);
			CmdQuery.ExecuteNonQuery();
		}

		/// <summary>
		/// First stores CisloDokladu through ZapisPouziteCisloDokladu, then inserts the header row
		/// with Status 1. Kinds 1, 2 and 5 also carry customer, discount and Maloobchodni, while
		/// kinds 3, 4 and 6 carry only user, date and description. Any other kind stores the number
		/// but inserts no row.
		/// </summary>
		public void VytvorDoklad(short aDruhDokladu, short aTerminal, DokladHlavickaForm aHlavicka)
		{
			ZapisPouziteCisloDokladu(aDruhDokladu,MainForm.Hlavni.Db.Terminal,aHlavicka.CisloDokladu);

			switch(aDruhDokladu)
			{
				case Config.tdProdej:
				case Config.tdObjednavka:
				case Config.tdNabidka:
					// Terminal and Kod are formatted into the text and the rest are positional ?
					// markers. The order of Parameters.Add below must therefore follow the VALUES
					// list, because values are then set by index.
					String qInsDoklad = String.Format("INSERT INTO {0} (Terminal, Kod, UserPobocka, UserKod, OdberatelPobocka, OdberatelKod, Datum, Popis, Status, SlevaProcent, Maloobchodni) VALUES ({1},{2}, ?, ?, ?, ?, ?, ?, 1, ?, ?)",UniDoklad.DruhDokladu2Tabulka(aDruhDokladu)+"1",aTerminal,aHlavicka.CisloDokladu);
					SqlCeCommand CmdInsDoklad = new SqlCeCommand(qInsDoklad,MainForm.Hlavni.Db.Connection);
					CmdInsDoklad.Parameters.Add("UserPobocka",SqlDbType.SmallInt);
					CmdInsDoklad.Parameters.Add("UserKod",SqlDbType.SmallInt);
					CmdInsDoklad.Parameters.Add("OdberatelPobocka",SqlDbType.SmallInt);
					CmdInsDoklad.Parameters.Add("OdberatelKod",SqlDbType.Int);
					CmdInsDoklad.Parameters.Add("Datum",SqlDbType.DateTime);
					CmdInsDoklad.Parameters.Add("Popis",SqlDbType.NVarChar,50);
					CmdInsDoklad.Parameters.Add("SlevaProcent",SqlDbType.Decimal);
					CmdInsDoklad.Parameters.Add("Maloobchodni",SqlDbType.NVarChar,1);
					// A user of 0 and 0 is stored as NULL in both columns. A nonzero value in
					// either field stores both as they are.
					if(MainForm.Hlavni.UserPobocka>0 || MainForm.Hlavni.UserKod>0)
					{
						CmdInsDoklad.Parameters[0].Value = MainForm.Hlavni.UserPobocka;
						CmdInsDoklad.Parameters[1].Value = MainForm.Hlavni.UserKod;
					}
					else
					{
						CmdInsDoklad.Parameters[0].Value = DBNull.Value;
						CmdInsDoklad.Parameters[1].Value = DBNull.Value;
					}
					// The same rule applies to the customer: both zero give NULL.
					if(aHlavicka.OdberatelPobocka>0 || aHlavicka.OdberatelKod>0)
					{
						CmdInsDoklad.Parameters[2].Value = aHlavicka.OdberatelPobocka;
						CmdInsDoklad.Parameters[3].Value = aHlavicka.OdberatelKod;
					}
					else
					{
						CmdInsDoklad.Parameters[2].Value = DBNull.Value;
						CmdInsDoklad.Parameters[3].Value = DBNull.Value;
					}
					CmdInsDoklad.Parameters[4].Value = aHlavicka.Datum;
					CmdInsDoklad.Parameters[5].Value = aHlavicka.Popis;
					CmdInsDoklad.Parameters[6].Value = aHlavicka.Sleva;
					CmdInsDoklad.Parameters[7].Value = aHlavicka.Maloobchodni;
					CmdInsDoklad.Prepare();
					CmdInsDoklad.ExecuteNonQuery();
					break;
				case Config.tdInventura:
				case Config.tdLikvidace:
				case Config.tdVydejka:
					String qInsDoklad2 = String.Format("INSERT INTO {0} (Terminal, Kod, UserPobocka, UserKod, Datum, Popis, Status) VALUES ({1},{2}, ?, ?, ?, ?, 1)",UniDoklad.DruhDokladu2Tabulka(aDruhDokladu)+"1",aTerminal,aHlavicka.CisloDokladu);
					SqlCeCommand CmdInsDoklad2 = new SqlCeCommand(qInsDoklad2,MainForm.Hlavni.Db.Connection);
					CmdInsDoklad2.Parameters.Add("UserPobocka",SqlDbType.SmallInt);
					CmdInsDoklad2.Parameters.Add("UserKod",SqlDbType.SmallInt);
					CmdInsDoklad2.Parameters.Add("Datum",SqlDbType.DateTime);
					CmdInsDoklad2.Parameters.Add("Popis",SqlDbType.NVarChar,50);
					if(MainForm.Hlavni.UserPobocka>0 || MainForm.Hlavni.UserKod>0)
					{
						CmdInsDoklad2.Parameters[0].Value = MainForm.Hlavni.UserPobocka;
						CmdInsDoklad2.Parameters[1].Value = MainForm.Hlavni.UserKod;
					}
					else
					{
						CmdInsDoklad2.Parameters[0].Value = DBNull.Value;
						CmdInsDoklad2.Parameters[1].Value = DBNull.Value;
					}
					CmdInsDoklad2.Parameters[2].Value = aHlavicka.Datum;
					CmdInsDoklad2.Parameters[3].Value = aHlavicka.Popis;
					CmdInsDoklad2.Prepare();
					CmdInsDoklad2.ExecuteNonQuery();
					break;
			}
		}
		
		/// <summary>
		/// Builds the commands on the first call only. For i from 0 to 4 the columns are EAN, EAN2,
		/// EAN3, EAN4 and EAN5. They are bound to MainForm.Hlavni.Db.Connection.
		/// </summary>
		private void PripravHledaniDleEanu()
		{
			if(qHledaniEan==null)
			{
				qHledaniEan = new SqlCeCommand[5];
				for(int i=0;i<5;i++)
				{
					qHledaniEan[i] = new SqlCeCommand(String.Format("SELECT Pobocka, Kod FROM ZboziDet WHERE (EAN{0}=?)",i==0?"":Convert.ToString(i+1)),MainForm.Hlavni.Db.Connection);
					qHledaniEan[i].Parameters.Add("Ean",SqlDbType.NVarChar,13);
					qHledaniEan[i].Prepare();
				}
			}
		}


		/// <summary>
		/// Looks only at column 0 of the first row and returns "" both for no rows and for NULL.
		/// GetString throws if that column is not a string.
		/// </summary>
		public string QueryString(string aQuery)
		{
			SqlCeCommand CmdQuery = new SqlCeCommand(aQuery,Connection);
			SqlCeDataReader reader = CmdQuery.ExecuteReader();
			try
			{
				if(reader.Read())
				{
					if(reader.IsDBNull(0))
						return "";
					else
						return reader.GetString(0);
				}
				return "";
			}
			finally
			{
				reader.Close();
			}
		}


		/// <summary>
		/// Same pattern as QueryString, returning 0 for no rows or NULL. The column must be
		/// smallint, because GetInt16 does not convert an int column.
		/// </summary>
		public short QueryShort(string aQuery)
		{
			SqlCeCommand CmdQuery = new SqlCeCommand(aQuery,Connection);
			SqlCeDataReader reader = CmdQuery.ExecuteReader();
			try
			{
				if(reader.Read())
				{
					if(reader.IsDBNull(0))
						return 0;
					else
						return reader.GetInt16(0);
				}
				return 0;
			}
			finally
			{
				reader.Close();
			}
		}

		/// <summary>
		/// Same pattern; the column must be int.
		/// </summary>
		public int QueryInt(string aQuery)
		{
			SqlCeCommand CmdQuery = new SqlCeCommand(aQuery,Connection);
			SqlCeDataReader reader = CmdQuery.ExecuteReader();
			try
			{
				if(reader.Read())
				{
					if(reader.IsDBNull(0))
						return 0;
					else
						return reader.GetInt32(0);
				}
				return 0;
			}
			finally
			{
				reader.Close();
			}
		}

		/// <summary>
		/// Same pattern; the column must be decimal.
		/// </summary>
		public decimal QueryDecimal(string aQuery)
		{
			SqlCeCommand CmdQuery = new SqlCeCommand(aQuery,Connection);
			SqlCeDataReader reader = CmdQuery.ExecuteReader();
			try
			{
				if(reader.Read())
				{
					if(reader.IsDBNull(0))
						return 0;
					else
						return reader.GetDecimal(0);
				}
				return 0;
			}
			finally
			{
				reader.Close();
			}
		}

		/// <summary>
		/// Returns the affected row count reported by ExecuteNonQuery.
		/// </summary>
		public int QueryExecute(string aQuery)
		{
			SqlCeCommand CmdQuery = new SqlCeCommand(aQuery,Connection);
			return CmdQuery.ExecuteNonQuery();
		}
		
		/// <summary>
		/// Returns "" when no row matches aPobocka.
		/// </summary>
		public string DejJmenoPobocky(short aPobocka)
		{
			return QueryString(String.Format("SELECT Pobocka FROM Pobocky WHERE (Kod={0})",aPobocka));
		}

		/// <summary>
		/// Returns "" when no row matches the pair.
		/// </summary>
		public string DejJmenoLokace(short aPobocka, short aLokace)
		{
			return QueryString(String.Format("SELECT Lokace FROM Lokace WHERE (Pobocka={0})and(Kod={1})",aPobocka,aLokace));
		}

		/// <summary>
		/// The outputs are set to -1 before the query, so they are defined when false is returned.
		/// Only the first matching row is used.
		/// </summary>
		public bool NajdiZboziKDetailu(short ZboziDetPobocka, int ZboziDetKod, out short ZboziPobocka, out int ZboziKod)
		{
			ZboziPobocka = -1;ZboziKod = -1;
			SqlCeCommand CmdQuery = new SqlCeCommand(String.Format("SELECT a.ZboziPobocka,a.ZboziKod FROM ZboziDet a WHERE (a.Pobocka={0})and(a.Kod={1})",ZboziDetPobocka,ZboziDetKod),Connection);
			SqlCeDataReader reader = CmdQuery.ExecuteReader();
			try
			{
				if(reader.Read())
				{
					ZboziPobocka = reader.GetInt16(0);
					ZboziKod = reader.GetInt32(1);
					return true;
				}
				return false;
			}
			finally
			{
				reader.Close();
			}
		}

		/// <summary>
		/// Prepared on the first call of PocetVyskytuDetailuVZasobe and reused, with only the
		/// parameter values changed on later calls.
		/// </summary>
		private SqlCeCommand qHledaniZasoby;

		/// <summary>
		/// Returns 0, 1 or 2, where 2 means at least two matching rows, not an exact count. The
		/// outputs come from the first row. Column 0 is selected but not read. On 0 all three
		/// outputs are -1.
		/// </summary>
		public int PocetVyskytuDetailuVZasobe(short ZboziDetPobocka, int ZboziDetKod, short KdePobocka, out short KdeLokace, out short PartiePobocka, out int PartieKod)
		{
			if(qHledaniZasoby==null)
			{
				qHledaniZasoby = new SqlCeCommand(String.Format("SELECT a.KdePobocka,a.KdeLokace,a.PartiePobocka,a.PartieKod FROM Zasoba a WHERE (a.ZboziDetPobocka=?)and(a.ZboziDetKod=?)and(a.KdePobocka=?)",ZboziDetPobocka,ZboziDetKod,KdePobocka),Connection);
				qHledaniZasoby.Parameters.Add("ZboziDetPobocka",SqlDbType.SmallInt);
				qHledaniZasoby.Parameters.Add("ZboziDetKod",SqlDbType.Int);
				qHledaniZasoby.Parameters.Add("KdePobocka",SqlDbType.SmallInt);
				qHledaniZasoby.Prepare();
			}
			qHledaniZasoby.Parameters[0].Value = ZboziDetPobocka;
			qHledaniZasoby.Parameters[1].Value = ZboziDetKod; 
			qHledaniZasoby.Parameters[2].Value = KdePobocka;
			SqlCeDataReader reader = qHledaniZasoby.ExecuteReader();
			try
			{
				if(reader.Read())
				{
					KdeLokace = reader.GetInt16(1);
					PartiePobocka = reader.GetInt16(2);
					PartieKod = reader.GetInt32(3);
					if(reader.Read())
						return 2;
					else
						return 1;
				}
				KdeLokace = -1;
				PartiePobocka = -1;
				PartieKod = -1;
				return 0;
			}
			finally
			{
				reader.Close();
			}
		}
		

		/// <summary>
		/// Chooses the parsing by code length. With 6 characters, the first digit goes to
		/// ZboziDetPobocka and the next five to ZboziDetKod, so "123456" gives 1 and 23456. With 12
		/// characters it does the same, and characters 6–8 and 9–11 go to KdePobocka and KdeLokace,
		/// so "123456007012" also gives 7 and 12. With 13 characters the five EAN columns are
		/// searched in order and the first hit wins. PartiePobocka and PartieKod are never
		/// assigned. Other lengths, or 13 characters with no hit, return false. Non-digit text
		/// makes Convert throw.
		/// </summary>
		public bool NajdiZboziDetPodleKodu(string aKod, ref short ZboziDetPobocka, ref int ZboziDetKod, ref short PartiePobocka, ref int PartieKod, ref short KdePobocka, ref short KdeLokace)
		{
			if(aKod.Length==6)
			{
				ZboziDetPobocka = Convert.ToInt16(aKod.Substring(0,1));
				ZboziDetKod = Convert.ToInt32(aKod.Substring(1,5));
				return true;
			}
			else if(aKod.Length==12)
			{
				ZboziDetPobocka = Convert.ToInt16(aKod.Substring(0,1));
				ZboziDetKod = Convert.ToInt32(aKod.Substring(1,5));
				KdePobocka = Convert.ToInt16(aKod.Substring(6,3));
				KdeLokace = Convert.ToInt16(aKod.Substring(9,3));
				return true;
			}
			else if(aKod.Length==13)
			{
				PripravHledaniDleEanu();
				for(int i=0;i<5;i++)
				{
					qHledaniEan[i].Parameters[0].Value = aKod;
					SqlCeDataReader reader = qHledaniEan[i].ExecuteReader();
					try
					{
						if(reader.Read())
						{
							ZboziDetPobocka = reader.GetInt16(0);
							ZboziDetKod = reader.GetInt32(1);
							return true;
						}
					}
					finally
					{
						reader.Close();
					}
				}
			}
			return false;
		}

	}
	#endregion
	
	#region KONFIGURACE
	// ********************************************************************************
	//			Struktura a obsluha programu ke konfiguraci...
	// ********************************************************************************
	

	public class Config
	{
		#region Údaje o programu a datech
		public const string DatabaseFileName = "Plantis.sdf";
		public const string ConfigFileName = "Plantis.ini";
		public const string DbScript = "PlantisCE.sql";
		public const string Verze = "1.12";
		public const string VerzeDatum = "27.8.2015";
		public const string Copyright = "(C) Belriren, 2005, 2015";
		public const string ImportFlag = ".flg";
		public const string xxZavrit = "Zavřít";
		public const short tdProdej = 1;
		public const short tdObjednavka = 2;
		public const short tdInventura = 3;
		public const short tdLikvidace = 4;
		public const short tdNabidka = 5;
		public const short tdVydejka = 6;
		public const short tdDProdej = 100;
		#endregion //Údaje o programu a datech

		#region Servery a url
		// ----------- servery  -------------------------------------------------------
		
		public string WebServerIntranet = "http://203.0.113.2:81/psion/";
		public string WebServerInternet = "http://intranet.company.example:81/psion/";
		#endregion

		#region Adresáře
		// ----------- adresáře  ------------------------------------------------------

		public string UploadDir = @"\Flash Disk\Plantis\Upload";
		public string DownloadDir = @"\Program Files\Plantis\Download";

		#endregion

		#region Uživatelská jména a hesla

		// ----------- uživatelská jména a hesla  -------------------------------------
		
		public string WebUploadUserName = "PlantisNet";
		public string WebUploadPassword = "UPLOAD_PASSWORD";

		public string WebDownloadUserName = "PlantisNet";
		public string WebDownloadPassword = "DOWNLOAD_PASSWORD";

		#endregion

		#region Terminál
		public int TypTerminalu = 1;
		public int ZadanyPosunKomponent = -1;
		public int PosunKomponent = 0;
		public bool AutomatickyDoplnovatLokaciPodleZasoby = true;
		#endregion //Terminál

		#region Tiskárna
		public string PortTiskarny = "COM8:";
		public int PortTiskarnyRizeni = 2;
		public long PortTiskarnyRychlost = 19200;
		#endregion //Tiskárna

		#region Zásoba
		public bool ZasobaSpec1 = true;
		public bool ZasobaSpec2 = true;
		public bool ZasobaSpec3 = true;
		public bool ZasobaPobocka = true;
		public bool ZasobaRaditPodleVelikosti = false;
		#endregion //Zásoba

		#region Klávesy
		public int Tlacitko1Funkce = 1;
		public int Tlacitko2Funkce = 0;
		#endregion

		/// <summary>
		/// Backing field for Instance, created on the first read of Instance.
		/// </summary>
		private static Config fInstance;

		/// <summary>
		/// Recomputed on every access. It ends with a backslash so that file names can be appended
		/// directly.
		/// </summary>
		public static string HomeDir
		{
			get
			{
				return Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName)+@"\";
			}
		}

		/// <summary>
		/// True for kinds 1, 2 and 5, the same kinds for which VytvorDoklad writes the Maloobchodni
		/// column.
		/// </summary>
		public bool DokladRozlisovatMaloobchodni(int DruhDokladu)
		{
			if((DruhDokladu == tdProdej) || (DruhDokladu == tdObjednavka) || (DruhDokladu == tdNabidka))
				return true;
			else 
				return false;
		}
		
		/// <summary>
		/// Every construction reads the file again; Instance keeps a single object.
		/// </summary>
		public Config()
		{
			NactiNastaveni();
		}
		

		/// <summary>
		/// Creates the object on the first access. The check has no locking.
		/// </summary>
		public static Config Instance
		{
			get
			{
				if(fInstance==null)
				{
					fInstance = new Config();
				}
				return fInstance;
			}
		}
		
		public static string CfgFile()
		{	
			return HomeDir + ConfigFileName;
		}

		/// <summary>
		/// Type 1 gives -18 and any other type gives 0. ZadanyPosunKomponent, read from the file,
		/// is not used here.
		/// </summary>
		public void NastavPosunDleTypuTerminalu()
		{
			if(TypTerminalu == 1)
				PosunKomponent = -18;
			else
				PosunKomponent = 0;
		}

		/// <summary>
		/// Maps 0, 1 and 2 to labels; any other value gives "?".
		/// </summary>
		public string NazevTlacitka(int TlacitkoFunkce)
		{
			switch(TlacitkoFunkce)
			{
				case 0:
					return "Prodej";
				case 1:
					return "Objednávka";
				case 2:
					return "Maloprodej";
				default:
					return "?";
			}
		}

		/// <summary>
		/// If the file is missing, all defaults stay. Keys are uppercased, so their case does not
		/// matter, while values are trimmed but keep their case. Lines without "=" or starting with
		/// "=" are skipped and unknown keys are ignored. A key that appears twice keeps its last
		/// value. A bad number or boolean makes Convert throw, leaving the fields set before it
		/// changed. The method always ends by recomputing PosunKomponent from TypTerminalu.
		/// </summary>
		public void NactiNastaveni()
		{
			string soubor = CfgFile();
			if (File.Exists(soubor))
			{
				using(StreamReader sr = new StreamReader(soubor))
				{
					string s;
					string nazev, hodnota;
					// projdeme všechny řádky z ini-souboru
					while ((s = sr.ReadLine()) != null)
					{
						s = s.Trim();
						int index = s.IndexOf("=");
						// pokud se jedná o klíč
						if (index > 0)
						{
							nazev = s.Substring(0, index).ToUpper().Trim();
							// Splits at the first "=", so the value may itself contain "=". For
							// example, "A=b=c" gives the key "A" and the value "b=c".
							hodnota = s.Substring(index+1, s.Length-index-1).Trim();
							// pokud existuje daný klíč v Config
							switch(nazev)
							{
								case "WEBSERVERINTRANET":
									WebServerIntranet = hodnota;
									break;
								case "WEBSERVERINTERNET":
									WebServerInternet = hodnota;
									break;
								case "UPLOADDIR":
									UploadDir = hodnota;
									break;
								case "DOWNLOADDIR":
									DownloadDir = hodnota;
									break;
								case "WEBUPLOADUSERNAME":
									WebUploadUserName = hodnota;
									break;
								case "WEBUPLOADPASSWORD":
									WebUploadPassword = hodnota;
									break;
								case "WEBDOWNLOADUSERNAME":
									WebDownloadUserName = hodnota;
									break;
								case "WEBDOWNLOADPASSWORD":
									WebDownloadPassword = hodnota;
									break;
								case "TYPTERMINALU":
									// Parsed as Int16, so values outside the short range throw
									// even though the field is int.
									TypTerminalu = (Convert.ToInt16(hodnota));
									break;
								case "TLACITKO1FUNKCE":
									Tlacitko1Funkce = (Convert.ToInt16(hodnota));
									break;
								case "TLACITKO2FUNKCE":
									Tlacitko2Funkce = (Convert.ToInt16(hodnota));
									break;
								case "POSUNKOMPONENT":
									// Stored apart from PosunKomponent, which
									// NastavPosunDleTypuTerminalu sets.
									ZadanyPosunKomponent = Convert.ToInt16(hodnota);
									break;
								case "LOKACIAUTOMATICKY":
									AutomatickyDoplnovatLokaciPodleZasoby = Convert.ToBoolean(hodnota);
									break; 
								case "ZASOBARADITPODLEVELIKOSTI":
									ZasobaRaditPodleVelikosti = Convert.ToBoolean(hodnota);
									break; 
								case "PORTTISKARNY":
									PortTiskarny = hodnota;
									break;
								case "PORTTISKARNYRIZENI":
									PortTiskarnyRizeni = Convert.ToInt16(hodnota);
									break;
								case "PORTTISKARNYRYCHLOST":
									// Parsed as Int32, although the field is long.
									PortTiskarnyRychlost = Convert.ToInt32(hodnota);
									break;
								case "ZASOBASPEC1":
									ZasobaSpec1 = Convert.ToBoolean(hodnota);
									break;
								case "ZASOBASPEC2":
									ZasobaSpec2 = Convert.ToBoolean(hodnota);
									break;
								case "ZASOBASPEC3":
									ZasobaSpec3 = Convert.ToBoolean(hodnota);
									break;
								case "ZASOBAPOBOCKA":
									ZasobaPobocka = Convert.ToBoolean(hodnota);
									break;
								default:
									break;
							}
						}
					}
					sr.Close();
				}
			}
			NastavPosunDleTypuTerminalu();
		}

		
		/// <summary>
		/// Recreates the whole file on each call. Every key written matches a case in
		/// NactiNastaveni once it is uppercased. The PosunKomponent key writes
		/// ZadanyPosunKomponent, not the computed shift, so the file value survives a save and
		/// reload. Booleans are written as True or False, which Convert.ToBoolean reads back.
		/// </summary>
		public void UlozNastaveni()
		{
			string soubor = CfgFile();
			StreamWriter sw = new StreamWriter(soubor);
			try
			{
				sw.WriteLine("WebServerIntranet="+WebServerIntranet);
				sw.WriteLine("WebServerInternet="+WebServerInternet);
				sw.WriteLine("UploadDir="+UploadDir);
				sw.WriteLine("DownloadDir="+DownloadDir);
				sw.WriteLine("WebUploadUserName="+WebUploadUserName);
				sw.WriteLine("WebUploadPassword="+WebUploadPassword);
				sw.WriteLine("WebDownloadUserName="+WebDownloadUserName);
				sw.WriteLine("WebDownloadPassword="+WebDownloadPassword);
				sw.WriteLine("TypTerminalu="+TypTerminalu);
				sw.WriteLine("PosunKomponent="+ZadanyPosunKomponent);
				sw.WriteLine("LokaciAutomaticky="+AutomatickyDoplnovatLokaciPodleZasoby);
				sw.WriteLine("ZasobaRaditPodleVelikosti="+ZasobaRaditPodleVelikosti);
				sw.WriteLine("PortTiskarny="+PortTiskarny);
				sw.WriteLine("PortTiskarnyRizeni="+PortTiskarnyRizeni);
				sw.WriteLine("PortTiskarnyRychlost="+PortTiskarnyRychlost);
				sw.WriteLine("ZasobaSpec1="+ZasobaSpec1);
				sw.WriteLine("ZasobaSpec2="+ZasobaSpec2);
				sw.WriteLine("ZasobaSpec3="+ZasobaSpec3);
				sw.WriteLine("ZasobaPobocka="+ZasobaPobocka);
				sw.WriteLine("Tlacitko1Funkce="+Tlacitko1Funkce);
				sw.WriteLine("Tlacitko2Funkce="+Tlacitko2Funkce);
			}
			finally
			{
				sw.Close();
			}
			NastavPosunDleTypuTerminalu();
		}
	}
	#endregion

	#region DOKLADY
	/// <summary>
	/// Holds one record kind code, used by the instance overload of DruhDokladu2Tabulka.
	/// </summary>
	public class UniDoklad
	{
		protected short DruhDokladu;

		public UniDoklad(short aDruhDokladu)
		{
			DruhDokladu = aDruhDokladu;
		}
		
		/// <summary>
		/// Returns the table name stem, and callers append "1". Any unlisted kind, including
		/// tdDProdej (100), returns "".
		/// </summary>
		static public string DruhDokladu2Tabulka(short aDruhDokladu)
		{
			switch(aDruhDokladu)
			{
				case Config.tdProdej:
					return "Prodej";
				case Config.tdObjednavka:
					return "Objed";
				case Config.tdInventura:
					return "Invent";
				case Config.tdLikvidace:
					return "Likvid";
				case Config.tdNabidka:
					return "Nabid";
				case Config.tdVydejka:
					return "Vydejka";
				default:
					return "";
			}
		}

		public string DruhDokladu2Tabulka()
		{
			return DruhDokladu2Tabulka(DruhDokladu);
		}

		/// <summary>
		/// Display names for the same six kinds; any other code returns "".
		/// </summary>
		static public string DruhDokladu2Nazev(short aDruhDokladu)
		{
			switch(aDruhDokladu)
			{
				case Config.tdProdej:
					return "Prodej";
				case Config.tdObjednavka:
					return "Objednávka";
				case Config.tdInventura:
					return "Inventura";
				case Config.tdLikvidace:
					return "Likvidace";
				case Config.tdNabidka:
					return "Nabídka";
				case Config.tdVydejka:
					return "Výdejka";
				default:
					return "";
			}
		}
		

	}

	#endregion

}
