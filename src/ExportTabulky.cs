using System;
using System.Collections;
using System.IO;
using System.Data;
using System.Text;
using System.Data.SqlServerCe;

namespace Belriren
{
	// Toto je trida, ktera zajistuje prevod celych dat v tabulce do jednoho binarniho souboru.
	// V druhe faze se binarni soubor muze pouzit pro vymenu dat s jinym zarizenim.

	// Format binarniho souboru obsahuje
	//		verzi formatu
	//		pocet sloupcu
	//		informace o kazdem sloupci (jmeno + datovy typ - podle toho jestli se bude jednat o integer, char, date)
	//		postupne jednotliva data, kazdy zaznam je oznacen delkou aby se dal preskocit (napr. pri reindexovani)

	public class MyBinaryWriter : BinaryWriter
	{
		public MyBinaryWriter( Stream input ) : base( input ) {}
		public void Write7BitEncodedInt( int Value ) { base.Write7BitEncodedInt( Value ); }
	}

	public class ExportTabulky
	{
		public const int Dataset2BinaryVersion = 1;
		protected	const int BufSize = 4096;

		// Parametry
		protected	UniDb					Db;                     // Database ktera obsahuje vstupni tabulku
		protected	MyBinaryWriter			fVystup;                 // Vystupni soubor
		protected	string					JmenoSouboru;           // Jmeno vystupniho souboru (vcetne cesty)
		protected	string					Tabulka;                // Jmeno tabulky, odkud se ma export provadet

		protected	SqlCeCommand			qSelect;					// Objekt s pripraveny dotazem na vypsani kompletu informaci
		protected	byte[]					NulovaPole;				// Pomocna pole pro pridelovani policek s informaci o tom, ktere casti jsou null
		protected	byte[]					Buf;						// Pro prevod pres stream

	
		protected	string Podminky;
		protected	string Propojeni;


		// Pomocne promenne
		public	struct InformaceOPoli
		{
			public	int		Poradi;
			public	short	Typ;

			public InformaceOPoli( int aPoradi, short aTyp )
			{
				Poradi	= aPoradi;
				Typ		= aTyp;
			}
		}
		protected	ArrayList				ExportovanaPole;        // Zde jsou polozky typu InformaceOPoli
		protected	SqlCeCommand			qZdroj;						// Dotaz, jehoz vysledek budeme prevadet
		protected	SqlCeDataReader			qReader;					// Reader pro date z dotazu
		protected	bool					ExportProveden;			// Aby neprobehl odstranovac, kdyz neproblehl export

		// Inicializace
		public ExportTabulky( UniDb aDb, string aJmenoSouboru, string aTabulka, string aPropojeni, string aPodminky )
		{
			Db				= aDb;
			JmenoSouboru	= aJmenoSouboru;
			Tabulka			= aTabulka;
			Propojeni		= aPropojeni;
			Podminky		= aPodminky;
		}


		// Vlastni akce komponenty - Export do souboru
		public	int		ProvedExport()
		{
			int	Vystup;
			// Priprav pomocna pole
			Buf						= new byte[BufSize];
			ExportovanaPole			= new ArrayList( );
			// CreateNew throws if the file already exists, so an earlier export is never
			// overwritten.
			Stream	Proud = new FileStream( JmenoSouboru, FileMode.CreateNew );
			try
			{
				fVystup	= new MyBinaryWriter( Proud );

				// Priprav Sql
				PripravSql();
				PripravSeznamPoli();

				// Zapis vystup
				ZapisVerzi();
				ZapisSeznamPoli();
				// Only the row count decides whether the file is kept; with zero rows the
				// just-written file is deleted.
				Vystup		= ZapisZaznamy();
				// Set only when every step succeeded, so a failed export leaves the flag false.
				ExportProveden	= true;
			}
			finally
			{
				// The reader is closed on an error too; ZapisZaznamy closes it on success.
				if ( qReader != null )
					qReader.Close( );
				Proud.Close( );
			}
			if (Vystup <= 0)
				File.Delete( JmenoSouboru );
			return Vystup;
		}

		// Aby bylo mozno provest udrzbu i tak, ze se nasledne zobrazi vse, lze smazat vse urcene k exportu

		// -- Lze pouzit dle potreby
		public void OdstranExportovane()
		{
			StringBuilder sb = new StringBuilder( "DELETE FROM " + Tabulka, 1000 );
			if ( Propojeni != "" )
				sb.Append( ' ' + Propojeni );
			// The select aliases the table as "a", but DELETE has no alias here, so every "a."
			// prefix in the conditions is stripped; this also strips any "a." inside other
			// identifiers or literals.
			string Podm = Podminky.Replace("a.", "");
			if ( Podm != "" )
				sb.Append( " WHERE " + Podm );

			SqlCeCommand Dotaz = new SqlCeCommand( sb.ToString(), MainForm.Hlavni.Db.Connection );
			Dotaz.ExecuteNonQuery();
		}

		// -- Priprava dotazu
		public void PripravSql( )
		{
			StringBuilder	sb;

			// Dotaz zdrojovych dat
			sb	= new StringBuilder( "SELECT a.* FROM " + Tabulka + " a", 1000 );
			if ( Propojeni != "" )
				sb.Append( ' ' + Propojeni );
			if ( Podminky != "" )
				sb.Append( " WHERE " + Podminky );
			qZdroj		= new SqlCeCommand( sb.ToString(), Db.Connection );

			// Kurzor s daty
			qReader		= qZdroj.ExecuteReader();
		}

		// -- Priprava seznamu poli k exportu
		public void PripravSeznamPoli( )
		{
			// Vyprazdni seznam exportovanych poli
			ExportovanaPole.Clear( );

			// Pridej vsechna pole dotazu do seznamu.
			InformaceOPoli	Pole;
			for ( int i = 0; i < qReader.FieldCount; i++ )
			{
				// Column order of the reader is kept as the field order in the file; the header
				// and every record rely on it.
				Pole	= new InformaceOPoli( i, Uni.DbNazevTypuPole2InterniTyp( qReader.GetDataTypeName( i ) ) );
				ExportovanaPole.Add( Pole );
			}

			// Vhodna velikost pro nuly.
			NulovaPole = new byte[(ExportovanaPole.Count+7)/8];
		}

		// -- Priprav data jednoho zaznamu k zapisu
		public void PripravZaznam( BinaryWriter aCil )
		{
			// Priprav pamet na jeden zaznam
			MemoryStream	Pamet		= new MemoryStream( );
			BinaryWriter	Vystup		= new BinaryWriter( Pamet );

			// Priprav nulove flagy
			int	i;
			for ( i = 0; i < NulovaPole.Length; i++ )
				NulovaPole[ i ]	= 0;

			// Napln Pole s pravdami a nepravdami
			int	Znak		= 1;
			for ( i = 0; i < ExportovanaPole.Count; i++ )
			{
				if ((null == qReader[((InformaceOPoli)ExportovanaPole[i]).Poradi]) || (qReader[((InformaceOPoli)ExportovanaPole[i]).Poradi] is DBNull))
					NulovaPole[i/8]	= (byte)(NulovaPole[i/8] | Znak);
				Znak	<<= 1;
				// Compared after the shift, so the value 0x100 is caught and reset to 1 for the
				// next byte.
				if (Znak > 0x0080)
					Znak	= 1;
			}

			// Zapis nulove klice
			aCil.Write( NulovaPole, 0, NulovaPole.Length );

			// Projdi pole a zapis data
			for ( i = 0; i < qReader.FieldCount; i++ )
				if ((null != qReader[((InformaceOPoli)ExportovanaPole[i]).Poradi]) && !(qReader[((InformaceOPoli)ExportovanaPole[i]).Poradi] is DBNull))
					ZapisJednoPole( i, Vystup );

			// Hash zaznamu je jeho dvojice int32
			// It is computed from the record's null flags and bytes, so the same row always gives
			// the same hash.
			int		Hash	= 0;
			foreach ( byte Bajt in NulovaPole )
				Hash	= Hash * 31 + Bajt;
			foreach ( byte Bajt in Pamet.ToArray() )
				Hash	= Hash * 31 + Bajt;
			aCil.Write( Hash );

			// Priprav data pro zapis
			Pamet.Seek( 0, SeekOrigin.Begin );
			int		nPouzito;
			while ( ( nPouzito = Pamet.Read( Buf, 0, Buf.Length ) ) > 0 )
				aCil.Write( Buf, 0, nPouzito );

			// V nasem pameti je ulozena jedna obsahujici jeden zaznam. aby se dalo s hodnotou NULL nejak narvat, kazdy sloupec ukladat s priznajem
			// ze je prazdny, cimz se priroda moc nenafoukne, akorat se zvetsi soubor.
		}

		// -- Zapis jednoho pole dat na vystup
		public void ZapisJednoPole( int aPoradi, BinaryWriter aCil )
		{
			InformaceOPoli	Pole	= (InformaceOPoli)ExportovanaPole[aPoradi];

			switch ( Pole.Typ )
			{
				// Type codes come from Uni.DbNazevTypuPole2InterniTyp; every code without its own
				// case, including ftbString and ftbBinary, is written as a length-prefixed string.
				case Uni.ftbSmallint:
					aCil.Write( qReader.GetInt16( Pole.Poradi ) );
					break;
				case Uni.ftbInteger:
					aCil.Write( qReader.GetInt32( Pole.Poradi ) );
					break;
				case Uni.ftbDouble:
					// Decimal is stored as a double, so values beyond double precision lose
					// digits; the importer converts back to decimal.
					aCil.Write( Convert.ToDouble( qReader.GetDecimal( Pole.Poradi ) ) );
					break;
				case Uni.ftbDateTime:
					// Dates travel as raw tick counts, with no time zone information.
					aCil.Write( qReader.GetDateTime( Pole.Poradi ).Ticks );
					break;
				default:
					aCil.Write( qReader.GetString( Pole.Poradi ) );
					break;
			}
		}

		// -- Zapis seznam poli
		public void ZapisSeznamPoli( )
		{
			// Zapis informace o poctu exportovanych poli
			fVystup.Write7BitEncodedInt( ExportovanaPole.Count );

			// Zapis informace o informaci o jednotlivych polich
			InformaceOPoli	Pole;
			for ( int i = 0; i < ExportovanaPole.Count; i++ )
			{
				Pole = (InformaceOPoli)ExportovanaPole[i];

				string	Jmeno = qReader.GetName( Pole.Poradi );
				fVystup.Write( Jmeno );
				fVystup.Write7BitEncodedInt( Uni.DbNazevTypuPole2InterniTyp( qReader.GetDataTypeName( Pole.Poradi ) ) );
			}
		}

		// -- Zapiseme informaci o verzi formatu datoveho souboru
		public void ZapisVerzi( )
		{
			// Written as a fixed 4-byte int, not 7-bit encoded; the importer reads it with
			// ReadInt32.
			fVystup.Write( Dataset2BinaryVersion );
		}
		
		// -- Zapis zaznamy
		public int ZapisZaznamy( )
		{
			// Projdi postupne jednotlive zaznamy v poradi, jak byly nalezeny ve vstupni tabulce a zapis je v tomtez poradi na disk.
			int		Pocet		= 0;
			int		i;
			// Priprav pamet na jeden zaznam
			MemoryStream	Pamet		= new MemoryStream();
			BinaryWriter	Cil2		= new BinaryWriter( Pamet );

			// Iteruj pres zaznamy
			while ( qReader.Read() )
			{
				// Smaz predchozi obsah
				Pamet.SetLength( 0 );

				// Priprav zaznam
				PripravZaznam( Cil2 );

				// Napln pole Buf blokem dat.
				Pamet.Seek( 0, SeekOrigin.Begin );
				// Na zacatku umisti Velikost tohoto bloku
				fVystup.Write7BitEncodedInt( Convert.ToInt32( Pamet.Length ) );
				while ( ( i = Pamet.Read( Buf, 0, Buf.Length ) ) > 0 )
					fVystup.Write( Buf, 0, i );

				Pocet++;
			}

			// Odhlas konec dat.
			fVystup.Write7BitEncodedInt( 0 );

			// Uzavri data, aby mela jina aplikace k nim pristup.
			qReader.Close();

			// Stinitko posle predavani informaci, pocet
			return Pocet;
		}
	}

	public class KlicHodnota
	{
		public	object				Klic;
		public	object				Hodnota;

		public KlicHodnota( object aKlic, object aHodnota )
		{
			Klic	= aKlic;
			Hodnota	= aHodnota;
		}
	}

	public class KlicHodnotaComparer : IComparer
	{
		int IComparer.Compare( object x, object y )
		{
			// Keys are compared case-insensitively; sorting and binary search in ImportTabulky
			// both use this comparer, so they must stay the same.
			return new CaseInsensitiveComparer().Compare( ( x as KlicHodnota ).Klic, (y as KlicHodnota).Klic );
		}
	}

	public class MyBinaryReader : BinaryReader
	{
		public MyBinaryReader( Stream input ) : base( input ) {}
		public int Read7BitEncodedInt( ) { return base.Read7BitEncodedInt(); }
	}
	public class ImportTabulky
	{
		// Konstanty
		public const string				HashField = "Hash";		// Jmeno pole obsahujici jednoduchou hashovaci hodnotu.

		// Jmena slouzi pro nalezeni klice v datech v Db v databazi, pokud nebudou nalezeny, bude pouzita celkova hodnota.
		// Pokud jich bude vic, budou se prohledavat vsechny. Toto je nastaveno v konstruktoru (parsujeme jmena)

		// Objekty
		protected	UniDb					Db;						// Objekt manipulujici s daty
		protected	string					JmenoSouboru;			// Jmeno souboru slouzici jako zdroj dat
		protected	string					Tabulka;				// Jmeno tabulky, do ktere se bude prevadet, je pouzito v sql dotazech
		protected	string[]				JmenaKlicu;				// Nazvy poli s klicovymi daty

		protected	SqlCeCommand			qInsert;					// Insert - vlozi novy zaznam do databaze
		protected	SqlCeCommand			qUpdate;					// Update - modifikuje existujici data v databazi
		protected	SqlCeCommand			qDelete;					// Dotaz slouzici pro odstraneni dat na konci zpracovani
		protected	int						SqlPocetDatovychParametruUpdate;

		protected	SqlDbType[]				DbPoleTypy;
		protected	string[]				DbPole;					// Datovy typ kazdeho pole v Db je ulozen, neprovadi se konverze, ktera by mohla jit obratit
		protected	bool[]					DbPolePrimarniKlic;		// Priznak, zda ma pole parovany protejsek do primarniho klice
		protected	int[]					DbPouzitaPoleInsert;	// Nam nejsou zajimava vsechna pole z Db tabulky. Pro konstrukci dotazu Insert se pouziva toto pole
		protected	int[]					DbPouzitaPoleUpdate;	// Pole pouzitych poli pro Update se lisi, protoze z nej staci vynechat ta, using jsou soucasti PK.
																// Pouzije se pri vazani udaju na sloupce SQL dotazu, kdy pouzivame pole, ktera jsou se sloupci dle DbPouzitaPoleXxxx sparovana.

		// Vstup
		protected	int						Verze;					// Verze datoveho formatu na disku
		protected	string[]				VstupniPole;			// Jmena poli v importu
		protected	int[]					VstupniPoleTypy;		// Typy poli v importu
		protected	int[]					VstupniPole2DbPole;		// Pro kazde pole na vstupu, droby protejsek v Db tabulce.
		protected	ArrayList				VstupniPoleParametryInsert;	// Poradi poli na vstupu, ktere nas zajimaj pro Insert dotaz. Obsahuje Integerova cisla ukazujici do pole VstupniPole
		protected	ArrayList				VstupniPoleParametryUpdate;	// Poradi poli na vstupu, ktere nas zajimaj pro Update dotaz. Obsahuje Integerova cisla ukazujici do pole VstupniPole
		protected	int						VstupniPoleHash2DbPole;							// Jedno pole na vstupu (index do VstupniPole) cimz se hledaji v databazi pole, s hodnotou na vstupu.
		protected	int						VstupniPoleHashIndexDoDb;						// Pozice VstupniPoleHodnota v seznamu s klici a hashama v databazi.
		protected	int						VstupniPoleNacistVPrvniFazi;					// Poradi do VstupniPole, kde koncic posledni pole s klicovou informaci.
		protected	int						VstupniPolePocetCelkem;							// Pocet poli na vstupu
		protected	bool[]					VstupniPoleNull;                    // Priznak null pole pro vstupni data - protoze nevim jak funguje prevod speciani hodnoty jsem ji zanesl do vstupnich dat
		protected	int						VstupniHash;						                // Kontrolni soucet zaznamu pro ulehceni hledani
		protected	object[]				VstupniPoleData;					                // Aktualni data, slouzi pro sestaveni klice, modifikaci a vlozeni.
		protected	int[]					VstupniPoleIndexyKlicu;				// Pri prevodu dat se hledani klice provadi pres 1.. hodnot a ne prez nazvy poli, pro pocatecni inicializaci se zjisti pole indexy
		protected	int						AdresaDalsihoZaznamu;

		// Pomocny seznam do ktereho se nacitaji data z databaze pri importu (hodnoty obsazene v tabulce na HDD, stejne se prevadi jeste jednou do pameti)
		// Tato data jsou modifikovana pri importu, vsechny pouzite se preskochi, nepouzite se Odstrani z databaze.
		// Vstupem modifikace je seznam klicu a v nemz je ulozena hodnota hashe. Vystup je reprezentovan prazdnym seznamem. Vsestranna konverze je dost slozita,
		//	prejde se do meho seznamu s daty.

		// Vystup
		protected	int						PocetNactenychPoli;                 // Pri iteraci del poli na vstupu je nutno vedet, kolik se jich jiz nacetlo.
		protected	bool					ImportProveden;						// Vlajka zabranujici provedeni odstraneni pokud se nepodari export (direk odstraneni vsech dat v databazi).
		protected	ArrayList				AktualniData;						// Data, nez obsahuji hodnotu ve formatu KlicHodnota.
		protected	MyBinaryReader			Reader;								// Pouzivame, protoze metoda Read( ..) bere jeden znak navic.

		protected KlicHodnotaComparer Comparer	= new KlicHodnotaComparer( );

	    // Pozice se nastavi pri kazdem nacteni zaznamu ze vstupu. Slouzi k jejimu preskoceni.
		protected	void PripravNaNovyZaznam( )
		{
			PocetNactenychPoli		= 0;
		}

		// Konstruktor
		public ImportTabulky( UniDb aDb, string aJmenoSouboru, string aTabulka, string aJmenaKlicu )
		{
			Db				= aDb;
			JmenoSouboru	= aJmenoSouboru;
			Tabulka			= aTabulka;
			// Key names may be separated by semicolon or comma; the order given here is the order
			// of parts in the composite key.
			JmenaKlicu		= aJmenaKlicu.Split( ';', ',' );

			// Novy prazdny seznam pro data ze vstupu
			AktualniData =  new ArrayList( );
			AktualniData.Capacity =  500; // Aby to bylo trochu rychlejsi na pocatku
		}

		// Pomocne funkce
        private int DbPole_NajdiPoradiPole( string aPole )
        {
            aPole   = aPole.ToUpper();
            for ( int i = 0; i < DbPole.Length; i++  )
                if ( DbPole[i].ToUpper() == aPole )
                    return i;
            return -1;
        }

        private int VstupniPole_NajdiPoradiPole( string aPole )
        {
            aPole   = aPole.ToUpper();
            for  ( int i = 0; i < VstupniPole.Length; i++  )
                if ( VstupniPole[i] == aPole )
                    return i;
            return -1;
        }

		// Nacte data z databaze, v datech obsazenych v tomto objektu se i udrzuji natrvalo
		public void NactiDataZDatabaze( )
		{
			// Vyprazdni pomocny seznam
			AktualniData.Clear();

			// Priprav data pro dotaz do databaze (jmena klicu)
			StringBuilder	sb	= new StringBuilder( "SELECT ", 1000 );
			int				i;
			for ( i = 0; i < JmenaKlicu.Length; i++ )
			{
				if ( i > 0 )
					sb.Append( "+'|'+" );
				// Each key column is turned into nvarchar and joined with '|', which must give the
				// same text as SestavAktualniKlic builds from file values, or every row looks new.
				sb.Append( "CONVERT(nvarchar," + JmenaKlicu[i] + ")" );
			}
			// Assumes the table has a Hash column readable as Int32; its value is compared with
			// the hash stored in each file record.
			sb.Append( ", Hash FROM " + Tabulka );

			// Priprav SQL dotaz pro nazvy jmen a pro Hash
			SqlCeCommand		Dotaz	= new SqlCeCommand( sb.ToString(), Db.Connection );
			SqlCeDataReader		Cursor	= Dotaz.ExecuteReader();

			// Projdi zdrojova data a ziskej je do meho seznamu
			KlicHodnota	KH;
			try
			{
				while ( Cursor.Read() )
				{
					KH		= new KlicHodnota( Cursor.GetString( 0 ), Cursor.GetInt32( 1 ) );
					AktualniData.Add( KH );
				}
			}
			finally
			{
				Cursor.Close();
			}

			// Prent do seznamu se provadi postupne, proto je potreba provest razeni
			// BinarySearch in StavAktualnihoZaznamu needs the list sorted with the same comparer.
			AktualniData.Sort( Comparer );
		}

		// Funkce pro cteni komponent ze vstupu
		// -- Nacte verzi datoveho souboru
		protected	void	NactiVerzi( )
		{
			Verze	= Reader.ReadInt32();
		}

		// -- Nacte seznam poli ve vstupu
		protected	void	NactiSeznamPoliVImportu( )
		{
			// Precti seznam poli
			int		i;
			// Zde si zakoduj tabulku poli, pro kazde pole uloz jeho index do '0-1'. To je take index do Db v souboru '0-2'
			VstupniPolePocetCelkem	= Reader.Read7BitEncodedInt();
			VstupniPole				= new string [ VstupniPolePocetCelkem ];
			VstupniPoleTypy			= new int [ VstupniPolePocetCelkem ];
			VstupniPoleData			= new object [ VstupniPolePocetCelkem ];
			VstupniPoleNull			= new bool[ VstupniPolePocetCelkem ];
			VstupniPole2DbPole		= new int [ VstupniPolePocetCelkem ];

			VstupniPoleParametryInsert	= new ArrayList();
			VstupniPoleParametryUpdate	= new ArrayList();

			// Nasledujici nenajde hash pak nastava chyba.
			VstupniPoleHashIndexDoDb	= -1;
			for ( i = 0; i < VstupniPolePocetCelkem; i++ )
            {
				// Names are upper-cased once here; later lookups compare against upper-case names
				// without converting VstupniPole again.
				VstupniPole[ i ]		= Reader.ReadString().ToUpper();
				VstupniPoleTypy[ i ]	= Reader.Read7BitEncodedInt();
				VstupniPole2DbPole[ i ]	= -1;
			}
		}

		// -- Pripravi data pro pole pro import
		protected void	PripravObjektyProPoleVImportu( )
		{
			for ( int i = 0; i < VstupniPolePocetCelkem; i++  )
				switch ( VstupniPoleTypy[ i ] )
				{
					case Uni.ftbSmallint:
						VstupniPoleData[ i ]	= (Int16)0;
						break;
					case Uni.ftbInteger:
						VstupniPoleData[ i ]	= 0;
						break;
					case Uni.ftbDouble:
						VstupniPoleData[ i ]	= 0.0;
						break;
					case Uni.ftbString:
						VstupniPoleData[ i ]	= "";
						break;
					case Uni.ftbDateTime:
						VstupniPoleData[ i ]	= new DateTime();
						break;
					case Uni.ftbBinary:
						VstupniPoleData[ i ]	= "";
						break;
					default:
						VstupniPoleData[ i ]	= "";
						break;
				}
		}

		// -- Najde pole klicu na vstupu.
		protected void	NajdiIndexyKlicuNaVstupu( )
		{
			VstupniPoleIndexyKlicu	= new int [ JmenaKlicu.Length ];

			for ( int i = 0; i < JmenaKlicu.Length; i++ )
			{
				string	Klic	= JmenaKlicu[i].ToUpper();
				// A key name not found in the file falls back to index 0, the first field.
				int		Index	= 0;
				for ( int j = 0; j < VstupniPole.Length; j++ )
					if ( VstupniPole[j] == Klic )
					{
						Index	= j;
						break;
					}
				VstupniPoleIndexyKlicu[i]	= Index;
			}
		}

		// Metody pro udrzbu v databazi (provadi se pred naplnenim pole s daty
		// -- Najde pole klicu v databazi (vznikaji v ni indexy, ktere mozna nejsou na vstupu)
		protected	void	DbNajdiPolePrimarnihoKlice( )
		{
			int			i, j;
			string		Klic;

			for ( i = 0; i < DbPolePrimarniKlic.Length; i++ )
				DbPolePrimarniKlic[ i ] = false;
			for ( i = 0; i < VstupniPoleIndexyKlicu.Length; i++ )
			{
				Klic	= VstupniPole[ VstupniPoleIndexyKlicu[i] ].ToUpper();
				for ( j = 0; j < DbPole.Length; j++ )
					if ( DbPole[j] != null && Klic == DbPole[j].ToUpper() )
					{
						DbPolePrimarniKlic[j] = true;
						break;
					}
			}
		}

		// -- Analyzuje tabulku k importu a najde jejiho protejsku na vstupu
		protected	void	DbAnalyzujTabulku( )
		{
			// Provedeme dotaz na vystupni tabulku a ziskame z toho strukturu sloupcu
			string				Sql		= "SELECT * FROM " + Tabulka;
			SqlCeCommand		qTable	= new SqlCeCommand( Sql, Db.Connection );
			SqlCeDataReader		qReader	= qTable.ExecuteReader();

			DbPole					= new string[ qReader.FieldCount ];
			DbPolePrimarniKlic		= new bool[ qReader.FieldCount ];
			DbPoleTypy				= new SqlDbType[ qReader.FieldCount ];

			// Projed pole a urci kterymi z nich se bude provadet export
			string		HashUpper	= HashField.ToUpper();
			bool		Duplicitni;
			string		FldUpper;
			for ( int i = 0; i < qReader.FieldCount; i++ )
			{
				// Only columns present in the file, plus the Hash column, get a name in DbPole;
				// all others stay null and are left out of every query.
				FldUpper	= qReader.GetName( i ).ToUpper();
				if ( FldUpper == HashUpper )
				{
					Duplicitni					= true;
					VstupniPoleHash2DbPole		= i;
				}
				else
				{
					Duplicitni					= false;
					for ( int j = 0; j < VstupniPole.Length; j++ )
						if ( VstupniPole[j] == FldUpper )
						{
							Duplicitni					= true;
							VstupniPole2DbPole[j]		= i;
							break;
						}
				}

				// Pokud je dobre na danem miste nalezeno pole, pak ulozime do DbPole.
				if ( Duplicitni )
				{
					DbPole[i]	= qReader.GetName( i );
					DbPoleTypy[ i ]	= Uni.DbNazevTypuPole2Typ( qReader.GetDataTypeName( i ) );
				}
				else
				{
					DbPole[i]				= null;
					DbPoleTypy[ i ]			= SqlDbType.NVarChar;
				}
			}
			// Nemame o tuto tabulku zajem, nechame na CLR, at se o ni stara
			qReader.Close();

			// Najdi pole, ktere je indexem ci klicem vstupniho delmu
			DbNajdiPolePrimarnihoKlice();
		}

		// Pokud nebudeme schopni pouzit nove ulozeny kus (index zaznamu ve vstupnich datech, ktery je posunut), pak provedeme dotaz na jejich nove
		// vlozeni, projdou stejnym postupem, akorat budou nove projimany ve vlastni metode.
		// Opodstatneni vraceni noveho vstupu s nastavenym VstupniPole2Db hodnoty nastaveni (-1) je v tom, ze pokud pole nebude nalezeno (bude se jednat
		// o novou tabulku na vystupu), pak se nemusi delat ledne dotazovani. A asi si uspore i nejake cykly (bude cist po indexu).
		// -- Pripravi SQL dotazy
		protected	void	PripravSql( )
		{
			// Najdi pole, ktera se budou exportovat a pro ne provedeme select, jinak me nezajimaj.
			VstupniPoleHashIndexDoDb	= -1;

			// Priprav dotaz na insert tj. pole, ktera se vkladaji musime propojit s cili
			// Pole jsou Vstupni, ktera se ridi podle DbPouzitaPole, protoze vstupni pole potrebuji znat podle navazaneho typu
			DbPouzitaPoleInsert		= new int[DbPole.Length];
			DbPouzitaPoleUpdate		= new int[DbPole.Length];

			string			Jmeno;
			StringBuilder	sbInsert		= new StringBuilder( "INSERT INTO " );
			sbInsert.Append( Tabulka );
			sbInsert.Append( " (" );

			StringBuilder	sbUpdate		= new StringBuilder( "UPDATE " );
			sbUpdate.Append( Tabulka );
			sbUpdate.Append( " SET " );

			StringBuilder	sbDelete		= new StringBuilder( "DELETE FROM " );
			sbDelete.Append( Tabulka );

			int				iInsPouzitoPoli	= 0;		// Pocty pouzitych poli pro dotazy Inster a Update
			int				iUpdPouzitoPoli	= 0;
			int				i, iPole;

			for ( i = 0; i < DbPole.Length; i++ )				// Pozor, v DbPole muzou byt NULL
				if ( ( DbPole[i] != null ) && ( DbPole[i].ToUpper()	== HashField.ToUpper() ) )
				{
					// Hash is placed first in both insert and update; its input index is -1 when
					// the file has no Hash field, which the binding code maps to the table's Hash
					// column and fills from the record hash.
					VstupniPoleHashIndexDoDb	= 0;
					sbInsert.Append( HashField );
					sbUpdate.Append( "Hash=?" );

					iPole						= DbPole_NajdiPoradiPole( HashField );
					DbPouzitaPoleInsert[ iInsPouzitoPoli ]	= iPole;
					DbPouzitaPoleUpdate[ iUpdPouzitoPoli ]	= iPole;

					iPole						= VstupniPole_NajdiPoradiPole( HashField );
					VstupniPoleParametryInsert.Add( iPole );
					VstupniPoleParametryUpdate.Add( iPole );

					iInsPouzitoPoli++;
					iUpdPouzitoPoli++;
					break;
				}

			// Vkladejme pouze takove sloupce, ktere byly nalezeny ve vystupni tabulce.
			for ( i = 0; i < DbPole.Length; i++ )
				if ( DbPole[i] != null )
				{
					Jmeno		= DbPole[i].ToUpper();

					if  ( Jmeno	!= HashField.ToUpper() ) // Chronime si ho na nejvyssi pozici
					{
						iPole	= VstupniPole_NajdiPoradiPole( Jmeno );
						if ( iInsPouzitoPoli > 0 )
							sbInsert.Append( ',' );
						sbInsert.Append( DbPole[i] );
						DbPouzitaPoleInsert[ iInsPouzitoPoli ]	= i;
						VstupniPoleParametryInsert.Add( iPole );
						iInsPouzitoPoli++;

						// Key columns are left out of SET because they appear in the WHERE clause.
						if ( ! DbPolePrimarniKlic[i] )
						{
							if ( iUpdPouzitoPoli > 0 )
								sbUpdate.Append( ',' );
							sbUpdate.Append( DbPole[i] + "=?" );
							DbPouzitaPoleUpdate[ iUpdPouzitoPoli ]	= i;
							VstupniPoleParametryUpdate.Add( iPole );
							iUpdPouzitoPoli++;
						}
					}
				}

			// Zapamatuj si pocet datovych parametru
			SqlPocetDatovychParametruUpdate	= iUpdPouzitoPoli;

			// Uzavri dotaz pro inserty
			sbInsert.Append( ") VALUES (" );
			sbUpdate.Append( " WHERE " );
			sbDelete.Append( " WHERE " );

			// Dopln tolik hodnot, kolik je poli
			for ( i = 0; i < iInsPouzitoPoli; i++ )
			{
				if ( i > 0 )
					sbInsert.Append( ',' );
				sbInsert.Append('?');
			}

			// Uzavri dotaz
			sbInsert.Append( ')' );

			// Nastaveni podle klicu
			for ( i = 0; i < VstupniPoleIndexyKlicu.Length; i++ )
			{
				if ( i > 0 )
				{
					// "and" has no surrounding spaces; the parentheses around each condition keep
					// the SQL well formed.
					sbUpdate.Append( "and" );
					sbDelete.Append( "and" );
				}
				sbUpdate.Append( string.Format( "({0}=?)", DbPole[VstupniPole2DbPole[VstupniPoleIndexyKlicu[i] ] ] ) );
				sbDelete.Append( string.Format( "({0}=?)", DbPole[VstupniPole2DbPole[VstupniPoleIndexyKlicu[i] ] ] ) );
				// Key parameters come after the SET parameters, matching the placeholder order of
				// the finished UPDATE text.
				VstupniPoleParametryUpdate.Add( VstupniPoleIndexyKlicu[i] );		// Hodnota, kterou bude treba bindnout z klice
			}

			// Pripravime dotazy pro Insert, Update a odstraneni
			qInsert			= new SqlCeCommand( sbInsert.ToString(), Db.Connection );

			// Postupne pouzij vsechna pole k navazani dat
			for ( i = 0; i < VstupniPoleParametryInsert.Count; i++ ) {
				iPole	= (int)VstupniPoleParametryInsert[i];
				iPole	= ( iPole < 0 ) ? VstupniPoleHash2DbPole : VstupniPole2DbPole[ iPole ];

				qInsert.Parameters.Add( DbPole[iPole], DbPoleTypy[iPole] );
				qInsert.Parameters[i].Value	= DBNull.Value; // Bindovani hodnoty - bude se menit, bude nastavovana
				if ( DbPoleTypy[ iPole ]	== SqlDbType.NVarChar )
					qInsert.Parameters[i].Size	= 4000;		// Nejdelsi nvarchar, zadny text se neorizne
			}
			qInsert.Prepare();

			qUpdate	= new SqlCeCommand( sbUpdate.ToString(), Db.Connection );
			for ( i = 0; i < VstupniPoleParametryUpdate.Count; i++ )
			{
				iPole	= (int)VstupniPoleParametryUpdate[i];
				iPole	= ( iPole < 0 ) ? VstupniPoleHash2DbPole : VstupniPole2DbPole[ iPole ];

				qUpdate.Parameters.Add( DbPole[ iPole ], DbPoleTypy[ iPole ] );
				qUpdate.Parameters[i].Value	= DBNull.Value; // Bindovani hodnoty - bude se menit, bude nastavovana
				if ( DbPoleTypy[ iPole ]	== SqlDbType.NVarChar )
					qUpdate.Parameters[i].Size	= 4000;
			}
			qUpdate.Prepare();

			qDelete	= new SqlCeCommand( sbDelete.ToString(), Db.Connection );
			for ( i = 0; i < VstupniPoleIndexyKlicu.Length; i++ )
			{
				iPole	= VstupniPole2DbPole[ VstupniPoleIndexyKlicu[i] ];
				qDelete.Parameters.Add( DbPole[ iPole ], DbPoleTypy[ iPole ] );
				qDelete.Parameters[i].Value	= DBNull.Value;
				if ( DbPoleTypy[ iPole ]	== SqlDbType.NVarChar )
					qDelete.Parameters[i].Size	= 4000;
			}
			qDelete.Prepare();
		}

		// -- Urci pozice klicovych poli pro rychlost cteni dat. Napocitava pozice zacatku dat
		protected	void UrciPoziceKlicovychPoli( )
		{
			int		Maximum;
			int		Pozice;
			int		i, j;
			string	Klic;

			Maximum		= 0;
			for ( i = 0; i < JmenaKlicu.Length; i++ )
			{
				Klic	= JmenaKlicu[i].ToUpper();
				Pozice	= -1;
				for ( j = 0; j < VstupniPole.Length; j++ )
					if ( VstupniPole[j] == Klic )
					{
						Pozice	= j;
						break;
					}
				Maximum	= Math.Max( Maximum, Pozice );
			}
			// Number of leading fields that must be read to build the key; e.g. keys at positions
			// 0 and 2 give 3, so the rest can be skipped for unchanged rows.
			VstupniPoleNacistVPrvniFazi	= Maximum+1;
		}


		// Funkce pro cteni dat
		// -- Nacte jedno pole ze vstupu. VYstupni data se vkladaji do aVystup
		public void NactiJednoPole( ref object aVystup, int aTyp )
		{
			long		MyTimeTicks;
			switch ( aTyp )
			{
				case Uni.ftbSmallint:
					aVystup	= Reader.ReadInt16();
					break;
				case Uni.ftbInteger:
					aVystup	= Reader.ReadInt32();
					break;
				case Uni.ftbDouble:
					aVystup	= Convert.ToDecimal( Reader.ReadDouble() );
					break;
				case Uni.ftbString:
					aVystup	= Reader.ReadString();
					break;
				case Uni.ftbDateTime:
					MyTimeTicks	= Reader.ReadInt64();
					// Tick counts below this bound are raised to it, so any smaller date read from
					// the file becomes that minimum date.
					if (MyTimeTicks < 599264352000000000L)
						aVystup = new DateTime(599264352000000000L);
					else
						aVystup	= new DateTime( MyTimeTicks );
					break;
				case Uni.ftbBinary:
					aVystup	= Reader.ReadString();
					break;
				default:
					aVystup	= Reader.ReadString();
					break;
			}
		}

		// -- Metoda nacte zaznam ze vstupu.
		// -- Informace: Vnitrni metoda NactiZaznam nacita p pole, dokud postupne nacte vice nez jsou na vstupu. Tyto informace pouzije k update,
		// ale to je pri rozsireni polozek nezajimavy. Proto pokud nacte vetsi pocet poli, nez je pouzito na vstupu, preskoci se zbytek zaznamu
		// a nezpracuje se, jelikoz to nema zadne smysl.

		public void NactiZaznam_Uvod( )
		{
			// Nacist bitove pole NULL, ktere je uvedeno na zacatku zaznamu.
			int				BytuNullovychPoli	= (VstupniPole.Length+7)/8;
			byte[]			BytyNullovychPoli	= new byte[BytuNullovychPoli];
            int             Znak                = 1;

			// Reads the bitmap in one call; the byte count must equal the exporter's (field count
			// + 7) / 8.
			Reader.Read( BytyNullovychPoli, 0, BytuNullovychPoli );

			for ( int i = 0; i < VstupniPole.Length; i++ )
			{
				byte	NullovyByte	= BytyNullovychPoli[ i/8 ];
				VstupniPoleNull[ i ]	= ! ( ( NullovyByte & Znak ) == 0 );			// Trochu negovani jsou to vypnute bity, ja chci, aby byly zapnute
                // Walks the null bitmap least significant bit first, wrapping after bit 0x80 every
                // 8 fields, which is the order the exporter sets the bits in.
                if ( Znak >= 0x0080 )
                    Znak            = 0x0001;
                else
                    Znak          <<= 1;
			}
			VstupniHash				= Reader.ReadInt32();			// Ze vstupu se nacte hash
		}

		public void NactiZaznam_Pole( int aMaxPozice )
		{
			int			Maximum	= Math.Min( aMaxPozice, VstupniPole.Length );

			// Continues from the fields already read, so calling first with the key bound and
			// later with the full count reads each field only once.
			for ( int i = PocetNactenychPoli; i < Maximum; i++ ) {
				// Null fields have no bytes in the record; their previous value is left in
				// VstupniPoleData and the null flag decides what gets bound.
				if (!VstupniPoleNull[ i ])
					NactiJednoPole( ref VstupniPoleData[ i ], VstupniPoleTypy[ i ] );
			}
			PocetNactenychPoli	= Maximum;
		}

		// -- Sestavi klic ze zdrojovych poli
		protected	string	SestavAktualniKlic( )
		{
			StringBuilder	sb	= new StringBuilder(  );
			for ( int i = 0; i < VstupniPoleIndexyKlicu.Length; i++ )
			{
				if ( i > 0 )
					sb.Append( '|' );
				// Uses each value's ToString, which must match the text CONVERT(nvarchar, ...)
				// gives in NactiDataZDatabaze for keys to match.
				sb.Append( VstupniPoleData[ VstupniPoleIndexyKlicu[i] ].ToString() );
			}
			return sb.ToString();
		}

		// -- Rozlozi klic, ktery byl nalezen v existujicich datech. Slouzi pro SQL dotazy DELETE, kdy provadim bindovani jeho poli
		protected	void	RozlozKlic( string aKlic )
		{
			string[]	Pole	= aKlic.Split( '|' );

			for ( int i = 0; i < VstupniPoleIndexyKlicu.Length; i++ )
				// Each part goes back to the type of its key field, which may be text or a date.
				VstupniPoleData[ VstupniPoleIndexyKlicu[ i ] ]	= Convert.ChangeType( Pole[ i ], VstupniPoleData[ VstupniPoleIndexyKlicu[ i ] ].GetType(), null );
        }

		// Funkce pro manipulaci v Db a na vstupu k dispozici
		// -- Dotaz na stav zaznamu v databazi (jestli existuje, je hash stejny ci ne)

		protected	int StavAktualnihoZaznamu( ref bool Existuje, ref bool ShodujeSe )
		{
			KlicHodnota	Hledany	= new KlicHodnota( SestavAktualniKlic(), VstupniHash );

			// Zkontroluj zda je ve vstupnich datech s nasim klicem shoda
			int	Pozice	= AktualniData.BinarySearch( 0, AktualniData.Count, Hledany, Comparer );

			Existuje	= ( Pozice >= 0 );
			if ( Existuje )
				ShodujeSe	= Hledany.Hodnota.Equals( ( AktualniData[Pozice] as KlicHodnota ).Hodnota );
			else
				ShodujeSe	= false;

			return Pozice;
		}

		// -- Zjisti delku aktualniho zaznamu
		public int ZjistiDelkuZaznamu( )
		{
			int		Delka	= Reader.Read7BitEncodedInt();
			// Position is taken after the length prefix, so this is the offset where the next
			// record starts.
			AdresaDalsihoZaznamu	= Delka + (int)Reader.BaseStream.Position;
			return Delka;
        }

		// -- Preskoc zbytek zaznamu po nacteni klice
		public void NactiZaznam_PreskocZbytek( )
		{
			Reader.BaseStream.Seek( AdresaDalsihoZaznamu, SeekOrigin.Begin );
		}

		// -- Zpracovany zaznam se vyradi ze seznamu k odstraneni
		public void Zaznam_JizExistuje( int aPozice )
		{
			// Removing a matched entry leaves only rows missing from the file in AktualniData,
			// ready for ProvedOdstraneni; indexes after aPozice move down by one.
			AktualniData.RemoveAt( aPozice );
		}

		// -- Prevede update prikazem z ohranicenych VstupniPole ziskanych hodnot na Db
		public void Zaznam_Uprav( int aPozice )
		{
			int		iPole;
			for ( int i = 0; i < VstupniPoleParametryUpdate.Count; i++ )
			{
				iPole		= (int)VstupniPoleParametryUpdate[ i ];
				if ( iPole >= 0 )
				{
					if ( VstupniPoleNull[ iPole ] )
						qUpdate.Parameters[ i ].Value	= DBNull.Value;
					else
						qUpdate.Parameters[ i ].Value	= VstupniPoleData[ iPole ];
				}
				else
					qUpdate.Parameters[ i ].Value	= VstupniHash;
			}
			qUpdate.ExecuteNonQuery();

			// Odstran aktualni Info, protoze zaznam uz v Db je
			AktualniData.RemoveAt( aPozice );
		}

		// -- Prida novou polozku ze vstupu
		public void Zaznam_PridejNovy( )
		{
			int		iPole;
			for ( int i = 0; i < VstupniPoleParametryInsert.Count; i++ )
			{
				iPole		= (int)VstupniPoleParametryInsert[ i ];
				if ( iPole >= 0 )
				{
					if ( VstupniPoleNull[ iPole ] )
						qInsert.Parameters[ i ].Value	= DBNull.Value;
					else
						qInsert.Parameters[ i ].Value	= VstupniPoleData[ iPole ];
				}
				else
					qInsert.Parameters[ i ].Value	= VstupniHash;
			}
			qInsert.ExecuteNonQuery();
		}

		// -- Odstran aktualni zaznam
		public void Zaznam_Odstran( int aPozice )
		{
			// Odstran aktualni zaznam databaze, naplni hodnoty.
			RozlozKlic( ( AktualniData[aPozice] as KlicHodnota ).Klic.ToString() );

            for ( int i = 0; i < VstupniPoleIndexyKlicu.Length; i++ )
				qDelete.Parameters[ i ].Value	= VstupniPoleData[ VstupniPoleIndexyKlicu[ i ] ];

			qDelete.ExecuteNonQuery();
		}

		public void ProvedOdstraneni( )
		{
			// Muzeme odstranit soubor jen kdyz se podari jeho nacteni.
			if ( ImportProveden )
				try
				{
					// Odstran aktualni zaznam databaze, naplni hodnoty.
					for (int i = 0; i < AktualniData.Count; i++ )
						Zaznam_Odstran( i );
				}
				finally
				{
					// Cleared even when a delete throws, so a second call does not try the same
					// rows again.
					AktualniData.Clear();
				}
		}

		// --  Provede cely import
		public void ProvedImport( )
		{
			int			Delka;				// Delka behem cteni
			int			ZjistenaPozice;
			int			Celkem			= 0;
			int			Pridano			= 0;
			int			Upraveno		= 0;
			int			Preskoceno		= 0;
			bool		JizExistuje		= false;
			bool		NeniRozdilne	= false;

			if ( ! File.Exists( JmenoSouboru ) )
				return;

			Stream	Proud = new FileStream( JmenoSouboru, FileMode.Open );
			try
			{
				Uni.DebugInfo( "{0}", DateTime.Now );
				// Nacti data z databaze
				NactiDataZDatabaze();
				// Otevri vstupni soubor

				Reader					= new MyBinaryReader( Proud );

				// Nacti verzi datoveho souboru, prizpusob se mu
				NactiVerzi();

				// Nacti seznam poli na vstupu.
				NactiSeznamPoliVImportu();

				// Priprav data pro nacteni hodnot ze vstupu
				PripravObjektyProPoleVImportu();

				// Priprav klicova pole
				NajdiIndexyKlicuNaVstupu();

				// Najdi pozici klicovych poli na vstupu
				UrciPoziceKlicovychPoli();

				// Pro namapovani polozek mezi sebou v databazi
				DbAnalyzujTabulku();

				// Priprav SQL
				PripravSql();

				Uni.DebugInfo( "{0}", DateTime.Now );
				// A length of 0 marks the end of data written by the exporter.
				for ( Delka = ZjistiDelkuZaznamu(); Delka > 0; Delka = ZjistiDelkuZaznamu() )
				{
					PripravNaNovyZaznam();

					// Precti zaznam az po hashovaci pole
					NactiZaznam_Uvod();
					// Reads only up to the last key field, enough to find the row and compare
					// hashes.
					NactiZaznam_Pole( VstupniPoleNacistVPrvniFazi );

					Celkem++;

					// Precti status zaznamu
					ZjistenaPozice	= StavAktualnihoZaznamu( ref JizExistuje, ref NeniRozdilne );
					
					if ( JizExistuje )
					{
						if ( NeniRozdilne )
						{
							// Jumps past the unread fields using the address stored by
							// ZjistiDelkuZaznamu.
							NactiZaznam_PreskocZbytek();
							Preskoceno++;

							//...nemusi delat nic je vse v poradku
							Zaznam_JizExistuje( ZjistenaPozice );
						}
						else
						{
							// Nacti zbytek zaznamu
							NactiZaznam_Pole( VstupniPolePocetCelkem );
							Upraveno++;

							// ...musi provest update ....
							Zaznam_Uprav( ZjistenaPozice );
						}
					}
					else
					{
						NactiZaznam_Pole( VstupniPolePocetCelkem );
						Pridano++;

						// ...zaznam musi vlozit
						Zaznam_PridejNovy();
					}
				}
				Uni.DebugInfo( "{0}", DateTime.Now );

				Uni.DebugInfo( "Pridano: {0}", Pridano );
				Uni.DebugInfo( "Upraveno: {0}", Upraveno );
				Uni.DebugInfo( "K odstraneni: {0}", AktualniData.Count );
				Uni.DebugInfo( "Preskoceno: {0}", Preskoceno );

				// Set only after every record is processed; ProvedOdstraneni checks it before
				// deleting leftovers.
				ImportProveden	= true;
				// Nezbyle udaje v aktualni datove strukture je treba odstranit z databaze
			}

			finally
			{
				Proud.Close( );
			}
		}
	}
}
